// Stand-in for Rg.Plugins.Popup (package not served here): PopupPage, its XAML animation settings and the
// namespaces the app names. Headless: animations are kept as settings and not played.
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    // `using Rg.Plugins.Popup;` appears in the app; Popup.Init itself is in the Android stand-in.
    internal static class NamespaceMarker { }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions { Center }
}

namespace Rg.Plugins.Popup.Animations
{
    using Rg.Plugins.Popup.Enums;

    public class ScaleAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    using Rg.Plugins.Popup.Animations;
    using Rg.Plugins.Popup.Services;

    /// <summary>A page shown above the navigation stack through PopupNavigation.</summary>
    public class PopupPage : ContentPage
    {
        public ScaleAnimation Animation { get; set; }
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
        public bool HasSystemPadding { get; set; } = true;
        public bool HasKeyboardOffset { get; set; } = true;

        /// <summary>False: the back key is not taken by the page, so the host closes the popup
        /// (Page's own default would try to pop a modal page instead).</summary>
        protected override bool OnBackButtonPressed() => false;

        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

        /// <summary>Called by a host when the area around the popup is tapped; closes the popup when
        /// OnBackgroundClicked says so.</summary>
        public void SendBackgroundClick()
        {
            if (OnBackgroundClicked())
                PopupNavigation.Instance.Remove(this);
        }
    }
}
