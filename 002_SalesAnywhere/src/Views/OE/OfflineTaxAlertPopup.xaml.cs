/*
 * Asks whether to enter tax for a sale, keeping the tax string passed to the constructor. Yes
 * opens the TaxInput page with that string, and No sets Sale.noTaxNeeded; both then close the
 * popup. With the checkbox ticked, either button first passes false to
 * PropertyHelper.UpdatePromptTaxAlertProperties.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Views.OE;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfflineTaxAlertPopup : PopupPage
    {
        string Tax;
        public OfflineTaxAlertPopup(string tax)
        {
            InitializeComponent();
            Tax = tax;
        } 

        async void Yes_Clicked(object sender, EventArgs e)
        {
            if(DontShowAgain.IsChecked == true)
            {
                PropertyHelper.UpdatePromptTaxAlertProperties(false);
            }

            // The TaxInput page is pushed first, and the popup is closed only after that push
            // completes.
            await Navigation.PushAsync(new TaxInput(Tax));
            await PopupNavigation.Instance.PopAsync();
        }

        void No_Clicked(object sender, EventArgs e)
        {
            if (DontShowAgain.IsChecked == true)
            {
                PropertyHelper.UpdatePromptTaxAlertProperties(false);
            }

            Sale.noTaxNeeded = true;

            PopupNavigation.Instance.PopAsync();
        }

        private void DontShowAgain_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // The help text is shown only while the checkbox is ticked.
            if (e.Value == true)
            {
                EnableTaxPromptHelpText.IsVisible = true;
            }
            else
            {
                EnableTaxPromptHelpText.IsVisible = false;
            }
        }
        /// <summary>
        /// Tapping the surrounding stack flips the checkbox, which raises CheckedChanged and so
        /// updates the help text.
        /// </summary>
        void DontShowAgain_Stack(System.Object sender, System.EventArgs e)
        {

            if (DontShowAgain.IsChecked == true)
            {
                DontShowAgain.IsChecked = false;
            }
            else
            {
                DontShowAgain.IsChecked = true;
            }

        }
    }
}
