/*
 * Runs the POS page's "commit all" action. For each sale line with a positive input quantity, it
 * checks stock at the default location. If there is enough, it copies the input quantity into the
 * line's commit quantity. Plain items are checked directly. Kit items first resolve a kitting
 * number and then check every component of that kit. Each requirement is raised by a running total
 * of base-unit quantities already accepted in this pass, plus the stored committed quantity, so
 * lines sharing stock are counted together. After the loop, shortfalls either block with an error
 * or, when negative stock is allowed, become a warning the user can accept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using SalesAnywhere.Object;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.ViewModel;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Services;
using System.ComponentModel;
using Xamarin.Essentials;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : CustContentPage
    {
        /// <summary>
        /// Handler for the commit-all button. It keeps the button disabled and the progress
        /// indicator on until the finally block, so early returns still restore both.
        /// </summary>
        async private void CommitAll_Clicked(object sender, EventArgs e)
        {
            var thisButton = (Button)sender;
            progress.On();
            try
            {
                thisButton.IsEnabled = false;

                // With no list bound there is nothing to commit. The finally block still
                // re-enables the button.
                if(Item_Listview.ItemsSource == null)
                {
                    return;
                }
                // failList holds plain items short of stock that do not allow negative stock, and
                // warnList holds those that do. The kit lists record kit lines with no kitting
                // number, and kit lines mapped to their short components.
                List<string> failList = new List<string>();
                List<string> warnList = new List<string>();
                List<string> KitItemWithoutKittingNo = new List<string>();
                Dictionary<string, List<string>> KitComponetsNotEnoughStock = new Dictionary<string, List<string>>();
                // TempCommitted is keyed by item number and holds base-unit quantities accepted
                // earlier in this loop. A later line for the same item or component must fit on
                // top of that amount.
                Dictionary<string, double> TempCommitted = new Dictionary<string, double>();
                // Reassigned for every line that reaches the item lookup. The branch taken after
                // the loop therefore follows the last such line.
                bool AllowNegative = false;

                // The committed-quantity table is fetched once and kept in the page field for
                // later presses.
                if (RightQtyAndCommitQty == null)
                {
                    RightQtyAndCommitQty = await GetRightQtyAndCommitQty();
                }
                
                // The loop iterates over a copy of the bound collection.
                foreach (var item in (((ObservableCollection<SelectItem<SaleItem>>)Item_Listview.ItemsSource).ToList()))
                {

                    // Errors are handled per line. Any exception for one line is shown in an alert
                    // and the loop moves on to the next line.
                    try
                    {

                        // Lines with an empty, zero or negative quantity are skipped and their
                        // commit quantity is left as it was. A non-numeric quantity throws here
                        // and is reported by the catch below.
                        if (!string.IsNullOrEmpty(item.AnItem.POSInputQty) && Convert.ToDouble(item.AnItem.POSInputQty) > 0)
                        {
                            if(item.AnItem.IsKittingItem == false)
                            {
                                // Stock information is loaded on demand the first time an item is
                                // seen.
                                if ((Utility.GetStockInfo(item.AnItem.itemNo).Count == 0))
                                {
                                    await Utility.AddStockInfo(item.AnItem.itemNo);
                                }
                                // Item info is fetched from the service only when it is missing
                                // from the shared WS.OEItems cache. The result is appended to that
                                // cache.
                                if (WS.OEItems.Where(x => x.itemNo == item.AnItem.itemNo).Count() == 0)
                                {
                                    List<string> loadList = new List<string>();
                                    loadList.Add(item.AnItem.itemNo);

                                    List<OEItemInfo> temp = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, loadList);
                                    foreach (var tempItem in temp)
                                    {
                                        WS.OEItems.Add(tempItem);
                                    }

                                }

                                // The conversion rate for the line's unit turns the input quantity
                                // into base units. If the item or unit is not found, the member
                                // access throws and the per-line catch reports it.
                                item.AnItem.convertFactor = WS.OEItems.Where(x => x.itemNo == item.AnItem.itemNo).FirstOrDefault().uomListConv.Where(x => x.unit == item.AnItem.puom).FirstOrDefault().convertRate;
                                item.AnItem.AllowNegative = WS.OEItems.Where(x => x.itemNo == item.AnItem.itemNo).FirstOrDefault().allowNegative;
                                AllowNegative = WS.OEItems.Where(x => x.itemNo == item.AnItem.itemNo).FirstOrDefault().allowNegative;

                                // Available quantity comes from the stock entry whose trimmed
                                // location equals the default location. First throws when no such
                                // entry exists.
                                double availableQty = Convert.ToDouble(Utility.GetStockInfo(item.AnItem.itemNo).Where(a => a.location.Trim() == Utility.defaultLocation).First().available_quantity);
                                double requiredQty = Convert.ToDouble(item.AnItem.POSInputQty) * item.AnItem.convertFactor;
                                double committedQty;
                                if (TempCommitted.ContainsKey(item.AnItem.itemNo))
                                {
                                    committedQty = TempCommitted.Where(x => x.Key == item.AnItem.itemNo).First().Value;

                                }
                                else
                                {
                                    committedQty = 0;
                                }

                                // Accept only if available covers this line, plus what this pass
                                // already accepted, plus the stored committed quantity. For
                                // example, input 2 at a factor of 12 needs 24. With 30 available,
                                // 0 accepted so far and 5 committed, 24+0+5=29 fits.
                                if (availableQty >= (requiredQty + committedQty + ((RightQtyAndCommitQty.Where(x => x.itemNo == item.AnItem.itemNo && x.location == Utility.defaultLocation).ToList().Count == 0) ?
                                                                    0 : (RightQtyAndCommitQty.Where(x => x.itemNo == item.AnItem.itemNo && x.location == Utility.defaultLocation).First().quantityCommit))))
                                {
                                    item.AnItem.QuantityCommitStr = item.AnItem.POSInputQty;
                                    // The running total is updated by removing and re-adding the
                                    // entry. With the example above, a second line of 1 then needs
                                    // 12+24+5=41, which exceeds 30 and fails.
                                    if (TempCommitted.ContainsKey(item.AnItem.itemNo))
                                    {
                                        var tempvar = TempCommitted.Where(x => x.Key == item.AnItem.itemNo).First();
                                        var val = tempvar.Value;
                                        TempCommitted.Remove(item.AnItem.itemNo);
                                        TempCommitted.Add(item.AnItem.itemNo, val + (Convert.ToDouble(item.AnItem.POSInputQty) * item.AnItem.convertFactor));
                                    }
                                    else
                                    {
                                        TempCommitted.Add(item.AnItem.itemNo, Convert.ToDouble(item.AnItem.POSInputQty) * item.AnItem.convertFactor);
                                    }


                                }
                                else
                                {
                                    // A line that does not fit gets an empty commit quantity. It
                                    // is routed to the warning or failure list by the item's own
                                    // negative-stock flag.
                                    item.AnItem.QuantityCommitStr = string.Empty;
                                    if (item.AnItem.AllowNegative)
                                    {
                                        warnList.Add(item.AnItem.itemNo);
                                    }
                                    else
                                    {
                                        failList.Add(item.AnItem.itemNo);
                                    }
                                }
                            }
                            else if(item.AnItem.IsKittingItem == true)
                            {
                                // Kit definitions are cached in tempKittingItems and fetched only
                                // once per kit item number.
                                if(tempKittingItems.Where(x => x.ItemNo == item.AnItem.itemNo).Count() == 0)
                                {
                                    var _tempVar = await WS.GetKittingItem(item.AnItem.itemNo, WS.currentDBID, WS.currentCompanyName);
                                    // A kit definition without kits stops the whole handler after
                                    // the alert. Lines already processed keep their commit
                                    // quantities and no summary is shown.
                                    if(_tempVar.Kits == null)
                                    {
                                        await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.prompt_NoKitNumber,item.AnItem.itemNo), StringResources.prompt_ok);
                                        return;
                                    }
                                    tempKittingItems.Add(_tempVar);
                                }

                                // Resolve a missing kitting number. Use the only kit when there is
                                // no default and exactly one kit exists. Otherwise use the default
                                // when one is set. If neither applies, the number stays empty.
                                if (string.IsNullOrEmpty(item.AnItem.KittingNo))
                                {
                                    if (item.AnItem.IsKittingItem && string.IsNullOrWhiteSpace(item.AnItem.DefaultKittingNo) && tempKittingItems.Where(a => a.ItemNo == item.AnItem.itemNo).First().Kits.Count == 1) //only has one kit
                                    {
                                        item.AnItem.KittingNo = tempKittingItems.Where(a => a.ItemNo == item.AnItem.itemNo).First().Kits.First().KittingNo;
                                    }
                                    else if (item.AnItem.IsKittingItem && !string.IsNullOrWhiteSpace(item.AnItem.DefaultKittingNo))
                                    {
                                        item.AnItem.KittingNo = item.AnItem.DefaultKittingNo;
                                    }
                                }

                                // A kit line still without a kitting number is recorded and
                                // skipped, and its commit quantity is left untouched.
                                if (string.IsNullOrEmpty(item.AnItem.KittingNo)) 
                                { 
                                    KitItemWithoutKittingNo.Add(item.AnItem.itemNo); 
                                    continue; 
                                }

                                // The components come from the chosen kit. First throws if the
                                // kitting number matches no kit.
                                List<KitComponent> components = tempKittingItems.Where(a => a.ItemNo == item.AnItem.itemNo).First().Kits.Where(b => b.KittingNo == item.AnItem.KittingNo).First().Component.ToList();
                                List<string> loadList = new List<string>();
                                List<string> temploadList = new List<string>();

                                // temploadList collects every component for the stock refresh.
                                // loadList collects only the components whose item info is not yet
                                // cached.
                                foreach (KitComponent component in components)
                                {
                                    temploadList.Add(component.ItemNo);
                                    if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).Count() == 0)
                                    {
                                        loadList.Add(component.ItemNo);
                                    }
                                }
                                // for both kit component and item stock information
                                if (temploadList.Count > 0)
                                {
                                    await Utility.AddListStockInfo(temploadList);
                                }
                                if (loadList.Count > 0)
                                {
                                    List<OEItemInfo> temp = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, loadList);
                                    foreach (var tempItem in temp)
                                    {
                                        WS.OEItems.Add(tempItem);
                                    }
                                }


                                // The kit item's own unit rate and negative-stock flag are read
                                // the same way as for plain items.
                                item.AnItem.convertFactor = WS.OEItems.Where(x => x.itemNo == item.AnItem.itemNo).FirstOrDefault().uomListConv.Where(x => x.unit == item.AnItem.puom).FirstOrDefault().convertRate;
                                item.AnItem.AllowNegative = WS.OEItems.Where(x => x.itemNo == item.AnItem.itemNo).FirstOrDefault().allowNegative;
                                AllowNegative = WS.OEItems.Where(x => x.itemNo == item.AnItem.itemNo).FirstOrDefault().allowNegative;

                                // Every component is checked before anything is committed. The kit
                                // line commits only if no component is short.
                                List<string> NotEnoughItem = new List<string>();
                                foreach(var component in components)
                                {
                                    double componentConvertRate = WS.OEItems.Where(x => x.itemNo == component.ItemNo).FirstOrDefault().uomListConv.Where(x => x.unit == component.UoM).FirstOrDefault().convertRate;
                                    double availableQty = Convert.ToDouble(Utility.GetStockInfo(component.ItemNo).Where(a => a.location.Trim() == Utility.defaultLocation).First().available_quantity);
                                    // Required component base units equal input × kit factor ×
                                    // component quantity × component unit rate. For example, 2 × 1
                                    // × 3 × 4 = 24.
                                    double requiredQty = Convert.ToDouble(item.AnItem.POSInputQty) * item.AnItem.convertFactor * Convert.ToDouble(component.Qty) * componentConvertRate;
                                    double committedQty;

                                    if (TempCommitted.ContainsKey(component.ItemNo))
                                    {
                                        committedQty = TempCommitted.Where(x => x.Key == component.ItemNo).First().Value;

                                    }
                                    else
                                    {
                                        committedQty = 0;
                                    }

                                    // This uses the same rule as for plain items. Available must
                                    // cover this requirement, plus amounts accepted earlier in
                                    // this pass, plus the stored committed quantity.
                                    if (availableQty < (requiredQty + committedQty + ((RightQtyAndCommitQty.Where(x => x.itemNo == component.ItemNo && x.location == Utility.defaultLocation).ToList().Count == 0) ?
                                                                        0 : (RightQtyAndCommitQty.Where(x => x.itemNo == component.ItemNo && x.location == Utility.defaultLocation).First().quantityCommit))))
                                    {
                                        NotEnoughItem.Add(component.ItemNo);
                                    }
                                }

                                // All components fit, so the kit line is committed and each
                                // component's requirement is added to the running total. Later
                                // lines using the same components then see the reduced stock.
                                if(NotEnoughItem.Count == 0)
                                {
                                    item.AnItem.QuantityCommitStr = item.AnItem.POSInputQty;
                                    foreach (var component in components)
                                    {
                                        var componentRate = WS.OEItems.Where(x => x.itemNo == component.ItemNo).FirstOrDefault().uomListConv.Where(x => x.unit == component.UoM).FirstOrDefault().convertRate;
                                        if (TempCommitted.ContainsKey(component.ItemNo))
                                        {
                                            var tempvar = TempCommitted.Where(x => x.Key == component.ItemNo).First();
                                            var val = tempvar.Value;
                                            TempCommitted.Remove(component.ItemNo);
                                            TempCommitted.Add(component.ItemNo, val + Convert.ToDouble(item.AnItem.POSInputQty) * item.AnItem.convertFactor * Convert.ToDouble(component.Qty) * componentRate);
                                        }
                                        else
                                        {
                                            TempCommitted.Add(component.ItemNo, Convert.ToDouble(item.AnItem.POSInputQty) * item.AnItem.convertFactor * Convert.ToDouble(component.Qty) * componentRate);
                                        }
                                    }
                                }
                                else
                                {

                                    // If a kit item number that has already failed fails again,
                                    // Add throws on the duplicate key and the per-line catch
                                    // reports it.
                                    item.AnItem.QuantityCommitStr = string.Empty;
                                    KitComponetsNotEnoughStock.Add(item.AnItem.itemNo, NotEnoughItem);

                                }

                            }
                            


                        }
                    }
                    catch (Exception g)
                    {
                        await DisplayAlert(StringResources.prompt_error, Utility.ParseError(g), StringResources.prompt_ok);
                    }


                }

                // When negative stock is not allowed, any plain shortfall, missing kitting number
                // or kit component shortfall produces one blocking error.
                if (!AllowNegative)
                {
                    // Sections are appended in a fixed order, separated by blank lines. Each kit
                    // entry lists its short components indented beneath it.
                    string failMsg = string.Empty;
                    
                    if (failList.Count > 0)
                    {
                        failMsg += StringResources.err_CommitQtyExceedAvailableStock + "\n\n";

                        foreach (string fail in failList)
                        {
                            failMsg += fail + "\n";
                        }
                    }
                    
                    if(KitItemWithoutKittingNo.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(failMsg)) { failMsg += "\n\n"; }

                        failMsg += StringResources.err_KitItemNoKittingNo + "\n\n";

                        foreach(string fail in KitItemWithoutKittingNo)
                        {
                            failMsg += fail + "\n";
                        }
                    }

                    if (KitComponetsNotEnoughStock.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(failMsg)) { failMsg += "\n\n"; }

                        failMsg += StringResources.err_KitItemComponentNotEnough + "\n\n";

                        foreach(var item in KitComponetsNotEnoughStock)
                        {
                            failMsg += item.Key + "\n";

                            foreach(var component in item.Value)
                            {
                                failMsg += "  - " + component + "\n";
                            }
                            failMsg += "\n";
                        }
                    }
                    // A non-empty message means at least one problem was found, so the handler
                    // ends after the alert. Lines that passed keep their commit quantities.
                    if (!string.IsNullOrEmpty(failMsg))
                    {
                        await DisplayAlert(StringResources.prompt_error, failMsg, StringResources.prompt_ok);
                        return;
                    }
                }
                else
                {
                    // When negative stock is allowed, missing kitting numbers get their own error
                    // alert, but processing continues to the warning.
                    string failMsg = string.Empty;

                    if (KitItemWithoutKittingNo.Count > 0)
                    {
                        failMsg += StringResources.err_KitItemNoKittingNo + "\n\n";

                        foreach (string fail in KitItemWithoutKittingNo)
                        {
                            failMsg += fail + "\n";
                        }
                        await DisplayAlert(StringResources.prompt_error, failMsg, StringResources.prompt_ok);
                    }

                    // The message is reset so the warning that follows does not repeat the
                    // kitting-number errors.
                    failMsg = string.Empty;

                    // failList is not read on this path. Only warnList and kit component
                    // shortfalls form the warning.
                    if (warnList.Count > 0)
                    {
                        failMsg += StringResources.warn_CommitQtyExceedAvailableStock + "\n\n";

                        foreach (string fail in warnList)
                        {
                            failMsg += fail + "\n";
                        }

                    }

                    if (KitComponetsNotEnoughStock.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(failMsg)) { failMsg += "\n\n"; }

                        failMsg += StringResources.warn_KitItemComponentwillbeNegative + "\n\n";

                        foreach (var item in KitComponetsNotEnoughStock)
                        {
                            failMsg += item.Key + "\n";

                            foreach (var component in item.Value)
                            {
                                failMsg += "  - " + component + "\n";
                            }
                            failMsg += "\n";
                        }
                    }
                    if (!string.IsNullOrEmpty(failMsg))
                    {

                        // This dialog returns true for OK and false for Cancel.
                        bool resultWarn = await DisplayAlert(StringResources.prompt_warn, failMsg, StringResources.prompt_ok, StringResources.prompt_cancel);
                        if (resultWarn)
                        {
                            // On OK, warned plain lines and short kit lines get their input
                            // quantity as the commit quantity, accepting negative stock. The
                            // running total is not updated here.
                            foreach (var item in (((ObservableCollection<SelectItem<SaleItem>>)Item_Listview.ItemsSource).ToList()))
                            {
                                if (warnList.Contains(item.AnItem.itemNo))
                                {
                                    item.AnItem.QuantityCommitStr = item.AnItem.POSInputQty;
                                }
                                if (KitComponetsNotEnoughStock.ContainsKey(item.AnItem.itemNo)) 
                                { 
                                    item.AnItem.QuantityCommitStr = item.AnItem.POSInputQty; 
                                }
                            }
                            // Cancelling falls through instead, leaving those lines with an empty
                            // commit quantity.
                            return;
                        }
                    }
                }
            }
            finally
            {

                // Runs after every return path, including the early returns above, so the button
                // is usable again and the progress indicator is hidden.
                thisButton.IsEnabled = true;
                progress.Off();
            }
        }
    }
}
