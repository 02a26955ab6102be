using Xamarin.Forms;
using System;

namespace SalesAnywhere.Object
{
    /// <summary>
    /// Button exposing its own Pressed, Released and Clicked events, which the code outside this
    /// class raises through the methods below.
    /// </summary>
    public class CustButton : Button
    {
        public event EventHandler Pressed;
        public event EventHandler Released;

        /// <summary>
        /// Hides Button.Clicked. Handlers attached through a Button-typed reference subscribe to
        /// the base event and are not called by SendClickedCommand.
        /// </summary>
        new public event EventHandler Clicked;

        Color bufferColor;

        /// <summary>
        /// Virtual, so subclasses can add behaviour. An override that skips the base call stops
        /// raising Pressed.
        /// </summary>
        public virtual void OnPressed()
        {
            Pressed?.Invoke(this, EventArgs.Empty);
        }

        public virtual void OnReleased()
        {
            Released?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Programatically clicks the button (send Clicked event)
        /// <para>Does not provide any visual feedback</para>
        /// <para>Note: Use with extreme caution</para>
        /// </summary>
        public void SendClickedCommand()
        {
            // Raises only this class's Clicked event. The base Button.Clicked and Command are not
            // invoked.
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
