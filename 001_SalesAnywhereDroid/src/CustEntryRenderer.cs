/*
 * Gives each Entry drawn by this renderer a transparent background, which replaces the default
 * native background drawable.
 */
using Android.Graphics.Drawables;
using SalesAnywhere.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;


namespace SalesAnywhere.Droid
{
    public class CustEntryRenderer : EntryRenderer
    {
        public CustEntryRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // A plain drawable with a transparent fill, used in place of the native
                // background.
                GradientDrawable gd = new GradientDrawable();
                gd.SetColor((int)Color.Transparent);
                Control.SetBackgroundDrawable(gd);
            }
        }
    }
}
