/*
 * Sets the horizontal text alignment of the native date picker from a CustDatePicker's Align
 * string, once per element change.
 */
using Android.Views;
using SalesAnywhere.Droid;
using SalesAnywhere.Object;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SalesAnywhere.Droid   
{
    public class CustDatePickerRenderer : DatePickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);
            if (Control != null && e.NewElement is Control.CustDatePicker)
            {
                // Only a CustDatePicker carries an Align value; any other picker, or a null
                // NewElement, keeps the platform default.
                if ((e.NewElement as Control.CustDatePicker).Align == "End")
                {
                    // Assigning Gravity replaces all of the control's gravity flags, vertical ones
                    // included.
                    Control.Gravity = GravityFlags.End;
                }
                else if ((e.NewElement as Control.CustDatePicker).Align == "Center")
                {
                    Control.Gravity = GravityFlags.CenterHorizontal;
                }
                else if ((e.NewElement as Control.CustDatePicker).Align == "Start")
                {
                    Control.Gravity = GravityFlags.Start;
                }
                
            }
        }
    }
}
