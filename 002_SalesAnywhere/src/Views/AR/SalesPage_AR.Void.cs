/*
 * Voids the current AR invoice after the user confirms, sending the selected customer, sale items,
 * invoice number and company name to the web service, and marks the sale as voided when the
 * service returns a result.
 */
using System;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.AR
{
    public partial class SalesPage_AR : CustContentPage
    {
        private async void OnVoidBtnClicked(object sender, EventArgs e) 
        { 
            progress.On();

            // Declining the prompt skips the service call and goes straight to cleanup.
            bool ans = await DisplayAlert(StringResources.prompt_warn, StringResources.warn_voidInv, StringResources.prompt_ok, StringResources.prompt_no);
            if (ans)
            {
                try
                {
                    string result = await WS.VoidARInvoice(Utility.selectedCustomer.customerId, Utility.saleItemCollection, Sale.invoice.invoiceNo, WS.currentCompanyName);

                    // Only a null result counts as failure; any returned text is appended to the
                    // success message.
                    if (result != null)
                    {
                        await DisplayAlert(StringResources.prompt_message, StringResources.msg_voidSucc + result, StringResources.prompt_confirm);
                        // The sale's flags change only after a successful void, so a cancelled,
                        // failed or throwing call leaves them untouched.
                        Sale.invInfo.creditNoteFlag = true;
                        Sale.isVoided = true;
                    }
                    else
                        await DisplayAlert(StringResources.prompt_error, errMsg, StringResources.prompt_confirm);
                }
                catch (Exception ex)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }

            }

            // Every path reaches here, so the progress indicator is always cleared and the page's
            // appearing logic re-runs against the current Sale flags.
            progress.Off();
            OnAppearing();
        }
    }
}
