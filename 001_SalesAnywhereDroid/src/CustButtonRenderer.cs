/*
 * Connects an Android button to a CustButton element. A touch down calls OnPressed, a touch up
 * calls OnReleased, and a click sends the element's command. Each time the element changes, the
 * handlers move from the old native control to the current Control.
 */
using System;
using Android.Views;
using SalesAnywhere.Droid;
using SalesAnywhere.Object;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SalesAnywhere.Droid
{
    public class CustButtonRenderer : ButtonRenderer
    {
        Android.Widget.Button thisButton;
        CustButton customButton;

        public CustButtonRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            if (thisButton != null)
            {
                thisButton.Touch -= ThisButton_Touch;
                thisButton.Click -= HandleButtonClicked;
            }

            thisButton = Control;

            // Kept for the touch handler. The cast gives null when the new element is not a
            // CustButton.
            customButton = e.NewElement as CustButton;

            // Handlers from a previous element change are detached above, so a reused renderer
            // keeps a single subscription.
            thisButton.Touch += ThisButton_Touch;

            thisButton.Click += HandleButtonClicked;
        }

        void ThisButton_Touch(object sender, Android.Views.View.TouchEventArgs evt)
        {
            // Leaving the touch unhandled lets the native button still process it, so its Click
            // event and HandleButtonClicked still fire.
            evt.Handled = false; // false to propagate events further
            // Only Down and Up are forwarded. Move, Cancel and other actions do nothing here.
            if (evt.Event.Action == MotionEventActions.Down)
            {
                customButton.OnPressed();
            }
            else if (evt.Event.Action == MotionEventActions.Up)
            {
                customButton.OnReleased();
            }
        }

        void HandleButtonClicked(object sender, EventArgs e)
        {
            // Element is read when the click happens, because the renderer may have been detached
            // from it since the subscription.
            if (Element != null && Element is CustButton)
            {
                var theElement = Element as CustButton;
                theElement.SendClickedCommand();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (thisButton != null) { thisButton.Click -= HandleButtonClicked; }

            base.Dispose(disposing);
        }
    }
}
