/*
 * Popup page whose button handler closes it through the shared popup navigation stack.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesHistoryPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public SalesHistoryPopup()
        {
            InitializeComponent();
        }


        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Pops whichever popup is on top, which closes this one when it is topmost.
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
