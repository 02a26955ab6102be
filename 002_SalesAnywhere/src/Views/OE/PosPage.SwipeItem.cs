/*
 * Voids the current sale's invoice from a swipe action once the user confirms, passing the invoice
 * number and current company to the web service, then reports the outcome and refreshes the page.
 */
using System;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : CustContentPage
    {
        private async void SwipeItem_Invoked(object sender, EventArgs e)
        {
            progress.On();
            // Declining hides the progress indicator and reruns OnAppearing before returning, the
            // same cleanup done at the end.
            if (!(await DisplayAlert(StringResources.prompt_warn, StringResources.warn_voidInv, StringResources.prompt_ok, StringResources.prompt_no)))
            {
                progress.Off();
                OnAppearing();
                return;
            }
            string voidInvNo = null;
            try
            {
                voidInvNo = await Model.Functional.WS.VoidOEInvoice(Model.Functional.Sale.invoice.invoiceNo, Model.Functional.WS.currentCompanyName);
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            // If the call threw or returned null, the success message is skipped and errMsg is
            // shown only when it is non-empty.
            if (voidInvNo != null)
            {
                await DisplayAlert(StringResources.prompt_message, StringResources.msg_voidSucc+voidInvNo, StringResources.prompt_confirm);
                // After a successful void, the invoice info is flagged as having a credit note.
                Model.Functional.Sale.invInfo.creditNoteFlag = true;
            }
            else if (!string.IsNullOrEmpty(errMsg))
            {
                await DisplayAlert(StringResources.prompt_error, errMsg, StringResources.prompt_confirm);
            }
            progress.Off();
            OnAppearing();
        }
    }
}
