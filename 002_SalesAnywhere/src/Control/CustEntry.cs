/*
 * Entry subclass that adds no behavior to the base Entry.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;

namespace SalesAnywhere.Control
{
    public class CustEntry : Entry
    {
        public CustEntry() : base()
        {
        }
    }

}
