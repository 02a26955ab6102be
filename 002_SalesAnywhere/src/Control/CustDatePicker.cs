/*
 * Date picker with an Align string property that raises a property-changed notification only when
 * a set actually changes the stored value.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;

namespace SalesAnywhere.Control
{
    public class CustDatePicker : DatePicker
    {

        string _Align;
        public string Align
        {
            get
            {
                return _Align;
            }
            set
            {
                // Ordinal comparison, so values differing only in case count as changes, while
                // setting null over null raises nothing.
                if (string.Equals(_Align, value, StringComparison.Ordinal))
                {
                    // No change
                    return;
                }

                _Align = value;

                OnPropertyChanged("Align");
            }
        }
    }

}
