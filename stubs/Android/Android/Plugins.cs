// Stand-in for the Android-only parts of plugins that 001_SalesAnywhereDroid calls: Card.IO (the card
// scanner activity: there is no camera, so starting it only records the intent), Xamarin.Essentials'
// Platform hooks, Rg.Plugins.Popup's and FFImageLoading's Android Init calls.
namespace Card.IO
{
    public partial class CardIOActivity : Android.App.Activity
    {
        public const string ExtraRequireCvv = "io.card.payment.requireCVV";
        public const string ExtraRequireExpiry = "io.card.payment.requireExpiry";
        public const string ExtraRequirePostalCode = "io.card.payment.requirePostalCode";
        public const string ExtraScanExpiry = "io.card.payment.scanExpiry";
        public const string ExtraScanResult = "io.card.payment.scanResult";
        public const string ExtraUseCardioLogo = "io.card.payment.useCardIOLogo";
    }

    public partial class CreditCard : Java.Lang.Object, Android.OS.IParcelable
    {
        public string CardNumber { get; set; }
        public string CardholderName { get; set; }
    }
}

namespace Xamarin.Essentials
{
    /// <summary>The Android hooks of Xamarin.Essentials (its netstandard build has no Platform class).</summary>
    public static partial class Platform
    {
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) { }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }
}

namespace Rg.Plugins.Popup
{
    public static partial class Popup
    {
        /// <summary>The popup stack needs no Android set-up here.</summary>
        public static void Init(Android.Content.Context context, Android.OS.Bundle bundle) { }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public partial class CachedImageRenderer
    {
        /// <summary>Images need no Android set-up here.</summary>
        public static void Init(bool? enableFastRenderer) { }
    }
}
