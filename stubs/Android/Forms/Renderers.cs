// Stand-in for the renderer bases of Xamarin.Forms.Platform.Android that the app's renderers derive from.
// Nothing registers the app's renderers here (the headless platform draws nothing), so these only have
// the members those renderers call.
namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : System.EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.View
        where TView : Xamarin.Forms.View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(global::Android.Content.Context context) : base(context) { }
        protected ViewRenderer() { }

        public TNativeView Control { get; protected set; }
        public TView Element { get; protected set; }

        /// <summary>
        /// Empty, and nothing in this stub ever calls it, unlike Xamarin.Forms, where setting a
        /// renderer's element calls it; app overrides of it never run here.
        /// </summary>
        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }
    }

    public class EntryRenderer : ViewRenderer<Entry, global::Android.Widget.EditText>
    {
        public EntryRenderer(global::Android.Content.Context context) : base(context) { }
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(global::Android.Content.Context context) : base(context) { }
    }

    public class DatePickerRenderer : ViewRenderer<DatePicker, global::Android.Widget.EditText>
    {
        public DatePickerRenderer() { }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            new global::Android.Graphics.Color((byte)(self.R * 255), (byte)(self.G * 255), (byte)(self.B * 255), (byte)(self.A * 255));
    }
}

namespace Xamarin.Forms.Platform.Android.FastRenderers
{
    public class FrameRenderer : global::Android.Views.View
    {
        public FrameRenderer(global::Android.Content.Context context) : base(context) { }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Frame> e) { }
    }
}
