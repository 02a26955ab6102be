/*
 * Commits or un-commits stock quantities on every stock-type sale line from the POS page's
 * right-hand button, whose label both picks the branch and records the current state. To commit,
 * it first sums demand per item and location in base units, expanding kit lines into their
 * components through cached kit definitions. It then checks each total against available stock
 * fetched through Utility and WS. Lines whose totals fit are committed at once. The rest are
 * reported, and are either left uncommitted when any stock line forbids negative stock or
 * committed after the user accepts a warning.
 */
using DLToolkit.Forms.Controls;
using SalesAnywhere.Interface;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : Object.CustContentPage
    {
        /// <summary>
        /// On is called before the try and Off in the finally block, so the indicator is hidden
        /// again on every exit path, including the early returns.
        /// </summary>
        public Model.Functional.ProgressHelper progress;
        /// <summary>
        /// Nothing in this handler reads this; its finally block only sets it to null.
        /// </summary>
        private List<itemSameLocation> RightQtyAndCommitQty;

        private async void RightCommitAll_Clicked(object sender, EventArgs e)
        {
            // The button stays disabled while the awaits run, so a second tap cannot start an
            // overlapping commit; the finally block enables it again.
            Button thisButton = (Button)sender;
            progress.On();
            try
            {
                thisButton.IsEnabled = false;
                // Starts permissive. Any stock line, plain or kit, with AllowNegative false turns
                // the final report into a blocking error instead of a warning the user can accept.
                bool allowNegative = true;
                // When the label reads "commit all", this branch commits; any other label runs the
                // else branch, which clears every commit.
                if (RightCommitButton.Text == StringResources.lbl_commitAll)
                {
                    // Resets each displayed row's commit text before the quantities are
                    // recomputed; ToList iterates over a snapshot of the bound collection.
                    if (Item_Listview.ItemsSource != null)
                    {
                        var tempItemCollection = Item_Listview.ItemsSource as ObservableCollection<SelectItem<SaleItem>>;
                        foreach (SelectItem<SaleItem> imv in tempItemCollection.ToList())
                        {
                            imv.AnItem.QuantityCommitStr = string.Empty;
                        }
                    }

                    // itemNotCommited holds [itemNo, location] pairs for plain lines that could
                    // not be committed. KitItemNotCommited maps kit item number to trimmed
                    // location to the component numbers that fell short.
                    var failList = new List<string[]>();
                    var KitItemWithoutKittingNo = new List<string>();
                    // HashSet of string arrays compares the arrays by reference, so duplicate
                    // pairs are kept out by the explicit Where check before each Add, not by the
                    // set itself.
                    var itemNotCommited = new HashSet<string[]>();
                    var KitItemNotCommited = new Dictionary<string, Dictionary<string, List<string>>>();

                    // One entry per distinct item number and location. Quantities from plain lines
                    // and kit components at the same location are summed into it, so stock is
                    // checked against combined demand.
                    var itemsSameLocation = new List<itemSameLocation>();

                    // The first pass only creates aggregation keys and loads kit definitions.
                    // Quantities are added in the second pass, after every kit line is known to
                    // have a kitting number.
                    foreach (var item in Utility.saleItemCollection)
                    {
                        // Only lines of type "1" take part in committing; every pass skips other
                        // lines.
                        if (item.itemType == "1")
                        {
                            if (!item.IsKittingItem)
                            {
                                if (itemsSameLocation.Where(x => x.itemNo == item.itemNo && x.location == item.location).Count() == 0)
                                {
                                    var tempiem = new itemSameLocation();
                                    tempiem.itemNo = item.itemNo;
                                    tempiem.location = item.location;
                                    itemsSameLocation.Add(tempiem);
                                }
                                if (!item.AllowNegative)
                                {
                                    allowNegative = false;
                                }
                            }
                            else
                            {
                                // Kit definitions are fetched once per kit item number and kept in
                                // tempKittingItems, which the later passes read with First.
                                if (tempKittingItems.Where(x => x.ItemNo == item.itemNo).Count() == 0)
                                {
                                    var tempKittingItem = await WS.GetKittingItem(item.itemNo, WS.currentDBID, WS.currentCompanyName);
                                    // A kit item with no kits aborts the whole operation before
                                    // anything is committed.
                                    if (tempKittingItem.Kits == null)
                                    {
                                        await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.prompt_NoKitNumber, item.itemNo), StringResources.prompt_ok);
                                        return;
                                    }
                                    else
                                    {
                                        tempKittingItems.Add(tempKittingItem);
                                    }
                                }

                                // A kit line without a chosen kitting number cannot be expanded
                                // into components. It is collected and reported after the pass.
                                if (string.IsNullOrEmpty(item.KittingNo))
                                {
                                    KitItemWithoutKittingNo.Add(item.itemNo);
                                }
                                else
                                {
                                    // Components of the chosen kit are registered at the kit
                                    // line's own location, so a component also sold as a plain
                                    // line there shares the same entry. First requires that the
                                    // line's kitting number exists among the fetched kits.
                                    foreach (var component in tempKittingItems.Where(a => a.ItemNo == item.itemNo).First().Kits.Where(b => b.KittingNo == item.KittingNo).First().Component.ToList())
                                    {
                                        if (itemsSameLocation.Where(x => x.itemNo == component.ItemNo && x.location == item.location).Count() == 0)
                                        {
                                            var tempItemSameLocation = new itemSameLocation();
                                            tempItemSameLocation.itemNo = component.ItemNo;
                                            tempItemSameLocation.location = item.location;
                                            itemsSameLocation.Add(tempItemSameLocation);
                                        }
                                    }
                                }
                                if (!item.AllowNegative)
                                {
                                    allowNegative = false;
                                }
                            }

                        }
                    }

                    // All kit lines missing a kitting number are listed one per row in a single
                    // alert, and nothing is committed.
                    if (KitItemWithoutKittingNo.Count > 0)
                    {
                        var message = string.Empty;
                        foreach (var imv in KitItemWithoutKittingNo)
                        {
                            message += imv + "\n";
                        }
                        await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.prompt_NoKitNumber, message), StringResources.prompt_ok);
                        return;
                    }

                    // The second pass adds demand in base units, which is quantity times
                    // convertFactor.
                    foreach (var item in Utility.saleItemCollection)
                    {
                        if (item.itemType == "1")
                        {
                            if (!item.IsKittingItem)
                            {
                                // A lineNo of "-1" marks a line with no previously committed
                                // quantity, so its full quantity counts as demand.
                                if (item.lineNo == "-1")
                                {
                                    itemsSameLocation.Where(x => x.itemNo == item.itemNo && x.location == item.location).First().quantity += item.quantity * item.convertFactor;
                                }
                                else
                                {
                                    // Only the change over the earlier commit counts. For example,
                                    // quantity 5 × factor 12 = 60, minus originalquantityCommit 2
                                    // × 12 = 24, adds 36. A reduced line adds a negative amount.
                                    itemsSameLocation.Where(x => x.itemNo == item.itemNo && x.location == item.location).First().quantity += (item.quantity * item.convertFactor) - (item.originalquantityCommit * item.originalconvertFactor);
                                }
                            }
                            else
                            {
                                var components = tempKittingItems
                                        .Where(a => a.ItemNo == item.itemNo)
                                        .First()
                                        .Kits
                                        .Where(b => b.KittingNo == item.KittingNo)
                                        .First()
                                        .Component
                                        .ToList();

                                // list holds every component number. loadList holds only those not
                                // yet in WS.OEItems, so item info is fetched just for the missing
                                // ones.
                                var loadList = new List<string>();
                                var list = new List<string>();
                                foreach (var component in components)
                                {
                                    list.Add(component.ItemNo);
                                    if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).Count() == 0)
                                    {
                                        loadList.Add(component.ItemNo);
                                    }
                                }
                                if (list.Count > 0)
                                {
                                    await Utility.AddListStockInfo(list);
                                }
                                if (loadList.Count > 0)
                                {
                                    // Fetched item info is appended to WS.OEItems so the unit
                                    // conversion below can find each component.
                                    foreach (OEItemInfo tempItemInfo in await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, loadList))
                                    {
                                        WS.OEItems.Add(tempItemInfo);
                                    }
                                }

                                foreach (var component in components)
                                {
                                    // convertRate of the component's own unit of measure turns the
                                    // kit's component Qty into base units of that component.
                                    var uomconvert = WS.OEItems
                                        .Where(x => x.itemNo == component.ItemNo)
                                        .FirstOrDefault()
                                        .uomListConv
                                        .Where(x => x.unit == component.UoM).FirstOrDefault().convertRate;

                                    if (item.lineNo == "-1")
                                    {
                                        // For example, kit quantity 2 × convertFactor 1 ×
                                        // component Qty "3" × convertRate 6 adds 36 base units of
                                        // that component.
                                        itemsSameLocation.Where(x => x.itemNo == component.ItemNo && x.location == item.location).First().quantity += item.quantity * item.convertFactor * Convert.ToDouble(component.Qty) * uomconvert;
                                    }
                                    else
                                    {
                                        // For an existing kit line, only the change in kit base
                                        // units is multiplied out, so a reduced kit lowers
                                        // component demand.
                                        itemsSameLocation.Where(x => x.itemNo == component.ItemNo && x.location == item.location).First().quantity += ((item.quantity * item.convertFactor) - (item.originalquantityCommit * item.originalconvertFactor)) * Convert.ToDouble(component.Qty) * uomconvert;
                                    }
                                }
                            }
                        }
                    }

                    // The third pass marks each aggregated entry as enough or not enough against
                    // available stock.
                    foreach (var itemcheck in itemsSameLocation)
                    {
                        // An exception while checking one entry is swallowed. That entry's
                        // isEnough is not set here, and the loop moves on to the next entry.
                        try
                        {
                            // Zero or negative net demand needs no extra stock, so it counts as
                            // enough without a lookup.
                            if (Convert.ToDouble(itemcheck.quantity) > 0)
                            {
                                // Stock info is loaded only when none is held yet for this item.
                                if (Utility.GetStockInfo(itemcheck.itemNo).Count == 0)
                                {
                                    await Utility.AddStockInfo(itemcheck.itemNo);
                                }
                                // Locations are compared after trimming. If no stock row matches,
                                // First throws, and the catch below leaves the entry unset.
                                if (Convert.ToDouble(Utility.GetStockInfo(itemcheck.itemNo).Where(a => a.location.Trim() == itemcheck.location.Trim()).First().available_quantity) >= itemcheck.quantity)
                                {
                                    itemcheck.isEnough = true;
                                }
                                else
                                {
                                    itemcheck.isEnough = false;
                                    failList.Add(new string[] { itemcheck.itemNo, itemcheck.location });
                                }
                            }
                            else
                            {
                                itemcheck.isEnough = true;
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }

                    // The fourth pass commits lines whose entries are enough. Entries are matched
                    // on the untrimmed location, as they were when created.
                    foreach (var item in Utility.saleItemCollection)
                    {
                        if (item.itemType == "1")
                        {
                            if (!item.IsKittingItem)
                            {
                                if (itemsSameLocation.Where(x => x.itemNo == item.itemNo && x.location == item.location && x.isEnough).ToList().Count > 0)
                                {
                                    // The whole line is committed in the line's own unit, not in
                                    // base units.
                                    item.quantityCommit = item.quantity;
                                }
                                else
                                {
                                    if (itemNotCommited.Where(x => x[0] == item.itemNo && x[1].Trim() == item.location.Trim()).Count() == 0)
                                    {
                                        itemNotCommited.Add(new string[] { item.itemNo, item.location });
                                    }
                                }
                            }
                            else
                            {
                                // list gathers the components without a sufficient entry. The kit
                                // line is committed only when every component passes.
                                var list = new List<string>();
                                foreach (var component in tempKittingItems
                                        .Where(a => a.ItemNo == item.itemNo)
                                        .First()
                                        .Kits
                                        .Where(b => b.KittingNo == item.KittingNo)
                                        .First()
                                        .Component
                                        .ToList())
                                {
                                    if (itemsSameLocation.Where(x => x.itemNo == component.ItemNo && x.location == item.location && x.isEnough).ToList().Count == 0)
                                    {
                                        list.Add(component.ItemNo);
                                    }
                                }
                                if (list.Count == 0)
                                {
                                    item.quantityCommit = item.quantity;
                                }
                                else
                                {
                                    // Only the first failing line per kit item and trimmed
                                    // location is recorded in the report. The override below still
                                    // matches later lines of that pair by item and location.
                                    if (KitItemNotCommited.ContainsKey(item.itemNo))
                                    {
                                        if (!KitItemNotCommited[item.itemNo].ContainsKey(item.location.Trim()))
                                        {
                                            KitItemNotCommited[item.itemNo].Add(item.location.Trim(), list);
                                        }
                                    }
                                    else
                                    {
                                        var tempDict = new Dictionary<string, List<string>>();
                                        tempDict.Add(item.location.Trim(), list);
                                        KitItemNotCommited.Add(item.itemNo, tempDict);
                                    }
                                }
                            }
                        }
                    }

                    // The report text has one block for plain lines and one for kits. Each block's
                    // heading depends on allowNegative: an error when negative stock is forbidden,
                    // a warning otherwise.
                    string text = "";
                    if (itemNotCommited.Count > 0)
                    {
                        if (!allowNegative)
                        {
                            text += StringResources.err_CommitQtyExceedAvailableStock + "\n\n";
                        }
                        else
                        {
                            text += StringResources.warn_CommitQtyExceedAvailableStock + "\n\n";
                        }
                        foreach (string[] imv in itemNotCommited)
                        {
                            text += StringResources.lbl_ItemLocation + ":   " + imv[0] + " - " + imv[1] + "\n";
                        }
                    }

                    if (KitItemNotCommited.Count > 0)
                    {
                        // A blank gap separates the kit block from the plain-line block only when
                        // the plain block exists.
                        if (!string.IsNullOrEmpty(text))
                        {
                            text += "\n\n";
                        }

                        if (!allowNegative)
                        {
                            text += StringResources.err_KitItemComponentNotEnough + "\n\n";
                        }
                        else
                        {
                            text += StringResources.warn_KitItemComponentwillbeNegative + "\n\n";
                        }
                        // Each kit is listed by item number, then each location, then the
                        // components that were short there.
                        foreach (var imv in KitItemNotCommited)
                        {
                            text += imv.Key + "\n";
                            foreach (var iml in imv.Value)
                            {
                                text += StringResources.lbl_InLocation + iml.Key + "\n";
                                foreach (var imn in iml.Value)
                                {
                                    text += "  - " + imn + "\n";
                                }
                            }
                            text += "\n";
                        }
                    }

                    // Empty text means every stock line was committed, so no prompt is shown.
                    if (!string.IsNullOrEmpty(text))
                    {
                        // A blocking error leaves the reported lines uncommitted, while lines that
                        // passed stay committed.
                        if (!allowNegative)
                        {
                            await DisplayAlert(StringResources.prompt_error, text, StringResources.prompt_ok);
                        }
                        else
                        {
                            // Accepting the warning commits the reported lines anyway, which can
                            // drive stock negative. Cancel leaves them uncommitted.
                            if (await DisplayAlert(StringResources.prompt_warn, text, StringResources.prompt_ok, StringResources.prompt_cancel))
                            {
                                foreach (SaleItem item in Utility.saleItemCollection)
                                {
                                    if (!item.IsKittingItem && itemNotCommited.Where(x => x[0] == item.itemNo && x[1].Trim() == item.location.Trim()).Count() > 0)
                                    {
                                        item.quantityCommit = item.quantity;
                                    }
                                    // Kit lines are matched by item number and trimmed location,
                                    // so every line of a recorded pair is committed, not only the
                                    // first.
                                    if (item.IsKittingItem && KitItemNotCommited.Where(x => x.Key == item.itemNo && x.Value.ContainsKey(item.location.Trim())).Count() > 0)
                                    {
                                        item.quantityCommit = item.quantity;
                                    }
                                }
                            }
                        }
                    }

                    // The label flips to "uncommit all" only when at least one stock line ends
                    // with a nonzero commit. If nothing was committed, it stays "commit all" so
                    // the user can try again.
                    bool notChange = true;
                    foreach (var item in Utility.saleItemCollection.ToList())
                    {
                        if (item.itemType == "1" && item.quantityCommit != 0)
                        {
                            notChange = false;
                        }
                    }
                    if (!notChange)
                    {
                        RightCommitButton.Text = StringResources.lbl_unCommitAll;
                    }

                }
                else
                {
                    // The un-commit branch sets every stock line's commit to zero and restores the
                    // "commit all" label, with no stock checks.
                    foreach (var item in Utility.saleItemCollection.ToList())
                    {
                        if (item.itemType == "1")
                        {
                            item.quantityCommit = 0;
                        }
                    }
                    RightCommitButton.Text = StringResources.lbl_commitAll;
                }
            }
            finally
            {
                // Runs after the early returns too, so the indicator and the button are always
                // restored.
                progress.Off();
                RightQtyAndCommitQty = null;
                thisButton.IsEnabled = true;
            }
            return;
        }
    }
}
