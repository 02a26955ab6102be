/*
 * Handles three actions on the AR sales page: removing a line from the shared
 * Utility.saleItemCollection, adding or incrementing a line from a barcode scan, and posting the
 * collection as an invoice. Posting stores the result in Sale.invoice, and a non-null Sale.invoice
 * makes the remove action refuse changes. The progress indicator is turned on while work runs and
 * off before the handlers finish, and successful paths refresh the page by calling OnAppearing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using ZXing;

namespace SalesAnywhere.Views.AR
{
    public partial class SalesPage_AR : CustContentPage
    {
        public static string errMsg = "";
        private async void ARRemove_Clicked(object sender, EventArgs e)
        {
            progress.On();
            await Task.Delay(0);
            // Once an invoice has been posted the sale is read-only, so removal is refused and the
            // progress indicator is turned off before returning.
            if (Sale.invoice != null)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_cannotEdit, StringResources.prompt_ok);
                progress.Off();
                return;
            }

            // The context menu item carries the SaleItem row it was opened on, and that same
            // object is what gets removed from the shared collection.
            SaleItem tempItem = (SaleItem)((MenuItem)sender).CommandParameter;
            SalesAnywhere.Model.Functional.Utility.saleItemCollection.Remove(tempItem);
            progress.Off();
            OnAppearing();
        }

        private async void On_Scanned(object sender, ScannerEventArgs e)
        {
            progress.On();
            ScannedData result = new ScannedData(e.Result);
            string itemNo = result.Data;
            int index = 0;
            try
            {
                // The scanned number must first match a sale item for the selected customer; an
                // empty search shows the number in the error and stops before any further lookup.
                if ((await SearchActivity.SearchSaleItem(Utility.selectedCustomer.customerId, "0", 0, itemNo, "", false, "")).Count == 0)
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_scanFailed_itemNo + itemNo, StringResources.prompt_ok);
                    progress.Off();
                    return;
                }
                WS.ARItems = await WS.GetDefaultUOMAndItemDescList(new List<string> { itemNo }, Utility.selectedCustomer.customerId, WS.currentCompanyName);
                if (WS.ARItems != null) //found
                {
                    SaleItem tempItem = await WS.GetARSaleItem(itemNo);
                    // Lines match on both itemNo and uom, so the same item in another unit becomes
                    // a separate line; when nothing matches, FirstOrDefault gives null and IndexOf
                    // returns -1, sending control to the add branch.
                    index = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection.Where(x => x.itemNo.Equals(tempItem.itemNo) && x.uom.Equals(tempItem.uom)).FirstOrDefault());
                    if (index >= 0)
                    {
                        // For example, rescanning an item already on a line with quantity 2 in the
                        // same unit makes it 3.
                        Utility.saleItemCollection[index].quantity += 1; //add scan qty
                        // The line is repriced for the current type and customer after its
                        // quantity changes.
                        await Utility.saleItemCollection[index].LoadPrice(Utility.currentType, Utility.selectedCustomer, false);
                    }
                    else
                    {
                        Utility.saleItemCollection.Add(tempItem);
                    }
                }
                else
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_scanFailed_itemInfo, StringResources.prompt_ok);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            progress.Off();
            OnAppearing();
        }

        private async void Post_Clicked(object sender, EventArgs e)
        {
            bool ans = await DisplayAlert(StringResources.prompt_message, StringResources.msg_proceedPost, StringResources.prompt_confirm, StringResources.prompt_cancel);
            if (ans)
            {
                try
                {
                    progress.On();
                    // The whole collection is posted in one call, and the returned invoice is kept
                    // in Sale.invoice.
                    Sale.invoice = await WS.msPostInvoice(Utility.selectedCustomer.customerId, Utility.saleItemCollection, WS.currentUser, WS.currentCompanyName);
                    if (Sale.invoice != null)
                    {
                        await DisplayAlert(StringResources.prompt_message, string.Format(StringResources.prompt_successPost_ord, Sale.invoice.invoiceNo), StringResources.prompt_ok);
                        pdfFileName = Sale.invoice.invoiceNo + ".PDF";
                        // For example, invoice number 123 under company C gives
                        // pdfDirectory/C/123.PDF.
                        pdfFullPath = pdfDirectory + "/" + WS.currentCompanyName + "/" + pdfFileName;
                    }
                    Sale.updateInfo();
                }
                catch (Exception ex)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                    // On failure the finally block still turns progress off, and the page stays
                    // open without refreshing.
                    return;
                }
                finally
                {
                    progress.Off();
                }

                Sale.invInfo.invoiceNo = Sale.invoice.invoiceNo;
                OnAppearing();
                // NavigationStack[Count - 2] is the page just below this one, so removing it makes
                // Back skip over it.
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
            }
        }
    }
}
