/*
 * Adds code-behind to the customer item page for two actions: voiding the current invoice, and
 * adding a scanned item to the sale lines. Each action shows the progress indicator around its web
 * service calls, reports failures through alerts, and ends by calling OnAppearing to refresh the
 * page. Scan resolves the scanned text into an item number, unit of measure and access flag. It
 * then makes sure the item's info is in the shared WS.OEItems cache before building a one-unit
 * sale line. That line either merges into a matching line or is appended to
 * Utility.saleItemCollection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

using SalesAnywhere.Model.Functional;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Object;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class CustomerItem : CustContentPage
    {
        async void Void(object sender, EventArgs e)
        {
            // The indicator goes on before the confirmation prompt and goes off at the end,
            // whether the user confirms or declines.
            progress.On();
            if(await DisplayAlert(StringResources.prompt_warn, StringResources.warn_voidInv, StringResources.prompt_ok, StringResources.prompt_no))
            {
                // succMsg stays null if the call throws, so that failure path never shows the
                // success alert.
                string succMsg = null;
                try
                {
                    succMsg = await WS.VoidOEInvoice(Sale.invoice.invoiceNo, WS.currentCompanyName);
                }
                catch(Exception ex)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }
                if (succMsg != null)
                {
                    await DisplayAlert(StringResources.prompt_message, StringResources.msg_voidSucc + succMsg, StringResources.prompt_confirm);
                    // The flag is set only after the service returns a message, not when it
                    // throws.
                    Sale.invInfo.creditNoteFlag = true;
                }
                else if (!string.IsNullOrEmpty(errMsg))
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(errMsg), StringResources.prompt_ok);
                }
            }
            progress.Off();
            OnAppearing();
        }

        private async Task Scan(string itemString, bool isPromotion)
        {
            // Item1 is the resolved item number (empty means not found), Item2 is the scanned unit
            // of measure, and Item3 says whether the customer may access the item.
            Tuple<string, string, bool> itemAndUomAndCanAccess = null;
            progress.On();
            try
            {
                itemAndUomAndCanAccess = await WS.ResolveIfMfgItemWithUom(itemString, Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, "");
            }
            catch (Exception ex)
            {
                // Turned off here because the early return skips the later call.
                progress.Off();
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                return;
            }
            progress.Off();
            if (string.IsNullOrEmpty(itemAndUomAndCanAccess.Item1))
                await DisplayAlert(StringResources.prompt_error, StringResources.err_scanFailed_itemNo + itemString, StringResources.prompt_ok);
            else if (!itemAndUomAndCanAccess.Item3)
                await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_itemNotAccessable, itemAndUomAndCanAccess.Item1), StringResources.prompt_ok);
            else
            {
                try
                {
                    progress.On();
                    // Fetches item info only when the cache is missing or has no entry for this
                    // item number, and appends the results so the cache keeps growing.
                    if (WS.OEItems == null || WS.OEItems.Where(p => { return p.itemNo.Equals(itemAndUomAndCanAccess.Item1); }).Count() == 0)
                    {
                        var itemInfoList = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, new List<string>() { itemAndUomAndCanAccess.Item1 });
                        if (WS.OEItems == null)
                            WS.OEItems = new List<OEItemInfo>();
                        foreach (OEItemInfo item in itemInfoList)
                            WS.OEItems.Add(item);
                    }
                    if (WS.OEItems != null && WS.OEItems.Count > 0)
                    {
                        SaleItem tempItem = await WS.GetOESaleItem(itemAndUomAndCanAccess.Item1, isPromotion, null, 1);
                        // If the item cannot be added, the return still runs the finally block but
                        // skips the OnAppearing refresh.
                        if (await CheckCanAddItem(tempItem, 1))
                        {
                            bool uomChanged = false;
                            // The scanned unit overrides the default one from GetOESaleItem, and
                            // the price must then be reloaded for it.
                            if (!tempItem.uom.Equals(itemAndUomAndCanAccess.Item2))
                            {
                                tempItem.uom = itemAndUomAndCanAccess.Item2;
                                uomChanged = true;
                            }
                            // A line matches only on the same item, unit and promotion state. With
                            // no match, FirstOrDefault yields null, which IndexOf does not find,
                            // so the index is negative and a new line is added.
                            int tempItemIndex = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection.Where(p => { return (p.itemNo.Equals(tempItem.itemNo) && p.uom.Equals(tempItem.uom) && p.UsedPromotionExists == isPromotion); }).FirstOrDefault());
                            // When Utility.NewLineSwitch is on, every scan adds a separate line
                            // even if a matching line exists.
                            if (tempItemIndex >= 0 && !Utility.NewLineSwitch)
                            {
                                Utility.saleItemCollection[tempItemIndex].quantity += 1;
                                await Utility.saleItemCollection[tempItemIndex].LoadPrice(Utility.currentType, Utility.selectedCustomer, isPromotion);
                                // Edits are tracked only when a document type is set (not -1).
                                // Offline, tax is reset to zero and the shown tax is refreshed.
                                if (Sale.currentDocType != -1)
                                {
                                    Sale.hasEdit = true;
                                    if (GetofflineOrOnlineData.getoffline())
                                    {
                                        Sale.tax = 0;
                                        this.Tax_phone.Text = Sale.taxFMT;
                                    }
                                }
                            }
                            else
                            {
                                if (uomChanged)
                                {
                                    await tempItem.LoadPrice(Utility.currentType, Utility.selectedCustomer, isPromotion);
                                }
                                if (Sale.currentDocType != -1)
                                {
                                    tempItem.isNew = true;
                                    // Only newly appended lines are recorded in
                                    // addedItemCollection; quantity bumps to existing lines are
                                    // not.
                                    Utility.addedItemCollection.Add(tempItem);
                                    Sale.hasEdit = true;
                                    if (GetofflineOrOnlineData.getoffline())
                                    {
                                        Sale.tax = 0;
                                        this.Tax_phone.Text = Sale.taxFMT;
                                    }
                                }
                                Utility.saleItemCollection.Add(tempItem);
                                await Utility.AddStockInfo(tempItem.itemNo);
                            }
                        }
                        else
                            return;
                    }
                    else
                        await DisplayAlert(StringResources.prompt_error, StringResources.err_scanFailed_itemInfo, StringResources.prompt_ok);
                }
                catch (Exception ex)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }
                finally
                {
                    progress.Off();
                }
                // Runs after the indicator is off, including after a caught exception or the
                // missing-info alert.
                OnAppearing();
            }
        }
    }
}
