/*
 * Commits or uncommits every stock line of the current sale from one toggle button, and validates
 * the document discount percentage when its entry loses focus. Commit-all runs three passes over
 * Utility.saleItemCollection. The first builds item/location buckets, expanding kit lines into
 * their components through the kit definitions cached in tempKittingItems. The second sums the net
 * base quantity each bucket asks for, and the third compares each bucket with available stock and
 * sets quantityCommit on lines that fit. Shortfalls are reported, and where negative stock is
 * allowed the user may commit them anyway. The discount handler detaches itself while it
 * validates, re-attaches on each return path, and recalculates tax only when the value actually
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SalesAnywhere.Model.Functional.Utility;

namespace SalesAnywhere.Views.OE
{
    public partial class CustomerItem : CustContentPage
    {
        /// <summary>
        /// The button's own text is the toggle state: if it reads the commit-all label this run
        /// commits, otherwise it uncommits. The button is disabled and the progress indicator is
        /// shown, and the finally block restores both even when the method returns early.
        /// </summary>
        private async void RightCommitAll_Clicked(object sender, EventArgs e)
        {
            var thisButton = (Button)sender;
            progress.On();
            try
            {
                thisButton.IsEnabled = false;
                // Stays true only if no stock line, kit or plain, has AllowNegative false. A
                // single such line turns any shortfall into a blocking error for the whole
                // document instead of a warning.
                bool allowNegative = true;
                if (RightCommitButton.Text == StringResources.lbl_commitAll)
                {
                    //check quantity commit if > stock
                    List<string[]> failList = new List<string[]>();

                    List<String> KitItemWithoutKittingNo = new List<string>();
                    HashSet<string[]> itemNotCommited = new HashSet<string[]>();
                    Dictionary<string, Dictionary<string, List<string>>> KitItemNotCommited = new Dictionary<string, Dictionary<string, List<string>>>();

                    //loop to add all item that must be check
                    List<itemSameLocation> itemsSameLocation = new List<itemSameLocation>();
                    // First pass: creates one bucket per distinct item number and location, with
                    // no quantity yet. Two lines of item A at W1 and one at W2 give two buckets.
                    // Kit lines add buckets for their components at the kit line's location, not
                    // for the kit item itself.
                    foreach (SaleItem item in Utility.saleItemCollection)
                    {
                        // Lines whose itemType is not "1" are skipped here and in every later
                        // pass, so they are never checked or committed by this handler.
                        if (item.itemType == "1")
                        {
                            if (!item.IsKittingItem)
                            {
                                if (itemsSameLocation.Where(x => x.itemNo == item.itemNo && x.location == item.location).Count() == 0)
                                {
                                    itemSameLocation it = new itemSameLocation();
                                    it.itemNo = item.itemNo;
                                    it.location = item.location;
                                    itemsSameLocation.Add(it);
                                }
                                if (!item.AllowNegative)
                                {
                                    allowNegative = false;
                                }
                            }
                            else
                            {
                                // Kit definitions are fetched once per kit item number and kept in
                                // tempKittingItems for the later passes. If the fetched definition
                                // has no Kits, the alert is shown and the method returns before
                                // any line is committed.
                                if (tempKittingItems.Where(x=>x.ItemNo  == item.itemNo).Count()==0)
                                {
                                    KittingItem ki = await WS.GetKittingItem(item.itemNo, WS.currentDBID, WS.currentCompanyName);
                                    if (ki.Kits == null){
                                        await DisplayAlert(StringResources.prompt_error, String.Format(StringResources.prompt_NoKitNumber, item.itemNo), StringResources.prompt_ok);
                                        return;
                                    }
                                    else
                                    {
                                        tempKittingItems.Add(ki);
                                    }
                                }
                                // Lines without a kitting number are collected instead of stopping
                                // at once, so a single alert can list them all.
                                if (string.IsNullOrEmpty(item.KittingNo))
                                {
                                    KitItemWithoutKittingNo.Add(item.itemNo);
                                }
                                else
                                {
                                    // The cached definition must contain a kit whose KittingNo
                                    // matches the line, because First() is used on both lookups.
                                    // The same lookup is repeated in the second and third passes.
                                    foreach(KitComponent component in tempKittingItems.Where(a => a.ItemNo == item.itemNo).First().Kits.Where(b=>b.KittingNo == item.KittingNo).First().Component.ToList())
                                    {
                                        if (itemsSameLocation.Where(x => x.itemNo == component.ItemNo && x.location == item.location).Count() == 0)
                                        {
                                            itemSameLocation it = new itemSameLocation();
                                            it.itemNo = component.ItemNo;
                                            it.location = item.location;
                                            itemsSameLocation.Add(it);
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

                    #region check if item not commit available
                    // Any kit line without a kitting number blocks the whole operation. Bucket
                    // quantities are still zero at this point, so returning here leaves every
                    // quantityCommit as it was.
                    if (KitItemWithoutKittingNo.Count>0)
                    {
                        string items = string.Empty;
                        foreach(String i in KitItemWithoutKittingNo)
                        {
                            items += i + "\n";
                        }
                        await DisplayAlert(StringResources.prompt_error, String.Format(StringResources.prompt_NoKitNumber, items), StringResources.prompt_ok);
                        return;
                    }

                    //loop to sum each item and location 
                    foreach (SaleItem item in Utility.saleItemCollection)
                    {
                        // Second pass: adds each line's requested base quantity to its bucket.
                        // Each bucket looked up here was created in the first pass, so First()
                        // finds it.
                        if (item.itemType == "1")
                        {
                            if (!item.IsKittingItem)
                            {
                                // A new line (lineNo "-1") adds its full base quantity, quantity *
                                // convertFactor. An existing line adds only the change from its
                                // originally committed base quantity. For example, quantity 5 with
                                // factor 12, originally committed as 3 with factor 12, adds 60 -
                                // 36 = 24; a reduced line adds a negative amount.
                                if (item.lineNo == "-1")
                                {
                                    itemsSameLocation.Where(x => x.itemNo == item.itemNo && x.location == item.location).First().quantity += item.quantity * item.convertFactor;
                                }
                                else
                                {
                                    itemsSameLocation.Where(x => x.itemNo == item.itemNo && x.location == item.location).First().quantity += (item.quantity * item.convertFactor - (item.originalquantityCommit * item.originalconvertFactor));
                                }
                            }
                            else
                            {
                                // For a kit, each component bucket gets the kit line's base
                                // quantity (or its change) times the component Qty times that
                                // component unit's conversion rate. For example, a new kit line of
                                // 2 with factor 1, a component Qty of 3 and a unit rate of 6 adds
                                // 2 * 1 * 3 * 6 = 36.
                                List<KitComponent> components = tempKittingItems.Where(a => a.ItemNo == item.itemNo).First().Kits.Where(b => b.KittingNo == item.KittingNo).First().Component.ToList();
                                List<String> loadList = new List<string>();
                                List<String> loadStockList = new List<string>();
                                foreach (KitComponent component in components)
                                {
                                    // Stock info is reloaded for every component of every kit
                                    // line. Item info in WS.OEItems is fetched only for components
                                    // not already cached there.
                                    loadStockList.Add(component.ItemNo);
                                    if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).Count() == 0)
                                    {                    
                                        loadList.Add(component.ItemNo);
                                    }
                                }
                                //load kit stock info
                                if (loadStockList.Count > 0)
                                {
                                    await Utility.AddListStockInfo(loadStockList);
                                }
                                // load kit list info
                                if (loadList.Count > 0)
                                {
                                    List<OEItemInfo> items = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, loadList);
                                    foreach (OEItemInfo i in items)
                                        WS.OEItems.Add(i);
                                }
                                foreach (KitComponent component in components)
                                {
                                    // The conversion rate comes from the cached item's uomListConv
                                    // entry for the component's UoM. This relies on the fetch
                                    // above having added the component to WS.OEItems.
                                    double conFactor = WS.OEItems.Where(x => x.itemNo == component.ItemNo).FirstOrDefault().uomListConv.Where(x => x.unit == component.UoM).FirstOrDefault().convertRate;
                                    if (item.lineNo == "-1")
                                    {
                                        itemsSameLocation.Where(x => x.itemNo == component.ItemNo && x.location == item.location).First().quantity += item.quantity * item.convertFactor * Convert.ToDouble(component.Qty) * conFactor;
                                    }
                                    else
                                    {
                                        itemsSameLocation.Where(x => x.itemNo == component.ItemNo && x.location == item.location).First().quantity += (item.quantity * item.convertFactor - (item.originalquantityCommit * item.originalconvertFactor)) * Convert.ToDouble(component.Qty) * conFactor;
                                    }
                                }
                            }
                        }
                    }

                    //loop to calc if enough qty
                    foreach (itemSameLocation itemcheck in itemsSameLocation)
                    {
                        // An exception for one bucket is swallowed, so that bucket is not added to
                        // failList and its isEnough is not set here. The loop then moves on to the
                        // next bucket.
                        try
                        {
                            // Buckets whose net quantity is zero or below, such as an existing
                            // line that was reduced, count as enough without any stock lookup.
                            if (Convert.ToDouble(itemcheck.quantity) > 0) // 加载存库!!!
                            {
                                // Stock info is loaded on demand only when none is cached for this
                                // item number.
                                if(Utility.GetStockInfo(itemcheck.itemNo).Count == 0)
                                {
                                    await Utility.AddStockInfo(itemcheck.itemNo);
                                }

                                // Locations are trimmed before matching the stock row. The summed
                                // bucket quantity passes when available_quantity is at least equal
                                // to it: available 24 against a need of 24 is enough. A missing
                                // stock row for the location throws and lands in the catch above.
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
                        catch (Exception ex) { }
                    }

                    //set saleitem is check
                    foreach (SaleItem item in saleItemCollection)
                    {
                        // Third pass: sets quantityCommit on lines whose stock suffices and
                        // records the rest for the message.
                        if (item.itemType == "1")
                        {
                            if (!item.IsKittingItem)
                            {
                                // A plain line commits its full quantity only if its bucket was
                                // judged enough. Its partial shortage is not committed.
                                if (itemsSameLocation.Where(x => x.itemNo == item.itemNo && x.location == item.location && x.isEnough == true).ToList().Count > 0)
                                {
                                    item.quantityCommit = item.quantity;
                                }
                                else
                                {
                                    // The HashSet holds string arrays, which it compares by
                                    // reference, so this explicit content check is what keeps each
                                    // item/location pair from being listed twice.
                                    if (itemNotCommited.Where(x => x[0] == item.itemNo && x[1].Trim() == item.location.Trim()).Count() == 0)
                                        itemNotCommited.Add(new string[] { item.itemNo, item.location });
                                }
                            }
                            else
                            {
                                // A kit line commits only when every one of its component buckets
                                // at that location is enough. Otherwise the missing component item
                                // numbers are kept under the kit item number and the trimmed
                                // location.
                                List<string> tempKitItemNotCommited = new List<string>();
                                List<KitComponent> components = tempKittingItems.Where(a => a.ItemNo == item.itemNo).First().Kits.Where(b => b.KittingNo == item.KittingNo).First().Component.ToList();
                                foreach (KitComponent component in components)
                                {
                                    if (itemsSameLocation.Where(x => x.itemNo == component.ItemNo && x.location == item.location && x.isEnough == true).ToList().Count == 0)
                                    {
                                        tempKitItemNotCommited.Add(component.ItemNo);
                                    }
                                }
                                if (tempKitItemNotCommited.Count == 0)
                                {
                                    item.quantityCommit = item.quantity;
                                }
                                else if (KitItemNotCommited.ContainsKey(item.itemNo))
                                {
                                    // When the same kit item and location appear again, the first
                                    // recorded component list is kept and later ones are not
                                    // merged in.
                                    if (!KitItemNotCommited[item.itemNo].ContainsKey(item.location.Trim()))
                                    {
                                        KitItemNotCommited[item.itemNo].Add(item.location.Trim(), tempKitItemNotCommited);
                                    }
                                }
                                else
                                {
                                    Dictionary<string, List<String>> tempDic = new Dictionary<string, List<string>>();
                                    tempDic.Add(item.location.Trim(), tempKitItemNotCommited);
                                    KitItemNotCommited.Add(item.itemNo, tempDic);
                                }
                            }
                        }
                    }
                    #endregion
                    #region Give alert message if not commit available
                    // The message has a plain-item section, then a kit section separated by blank
                    // lines. Each section's heading is an error or a warning depending on
                    // allowNegative.
                    string message = "";
                    if (itemNotCommited.Count > 0)
                    {
                        if (!allowNegative)
                        {
                            message = message + StringResources.err_CommitQtyExceedAvailableStock + "\n\n";
                        }
                        else
                        {
                            message = message + StringResources.warn_CommitQtyExceedAvailableStock + "\n\n";
                        }
                        foreach (String[] i in itemNotCommited)
                        {
                            message = message + StringResources.lbl_ItemLocation + ":   " + i[0] + " - " + i[1] + "\n";
                        }
                    }
                    if (KitItemNotCommited.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(message))
                        {
                            message = message + "\n\n";
                        }
                        if (!allowNegative)
                        {
                            message = message + StringResources.err_KitItemComponentNotEnough + "\n\n"; ;
                        }
                        else
                        {
                            message = message + StringResources.warn_KitItemComponentwillbeNegative + "\n\n";
                        }

                        foreach (KeyValuePair<string, Dictionary<string, List<String>>> kv in KitItemNotCommited)
                        {
                            message = message + kv.Key + "\n";
                            foreach (KeyValuePair<string, List<String>> kv2 in kv.Value)
                            {
                                message = message + StringResources.lbl_InLocation + kv2.Key + "\n";
                                foreach (String str in kv2.Value)
                                {
                                    message = message + "  - " + str + "\n";
                                }
                            }
                            message = message + "\n";
                        }
                    }
                    // When negative stock is not allowed, only the error is shown. Lines that fit
                    // remain committed and the short lines stay uncommitted. Otherwise OK commits
                    // every listed line in full, and Cancel leaves them uncommitted.
                    if(!string.IsNullOrEmpty(message))
                    {                     
                        if (!allowNegative)
                        {
                            await DisplayAlert(StringResources.prompt_error, message, StringResources.prompt_ok);
                            
                        }
                        else
                        {
                            if (await DisplayAlert(StringResources.prompt_warn, message, StringResources.prompt_ok, StringResources.prompt_cancel))
                            {
                                foreach (SaleItem item in Utility.saleItemCollection)
                                {
                                    // Plain lines are matched by item number and trimmed location.
                                    // Kit lines are matched by item number and by the trimmed
                                    // location key stored for that kit.
                                    if (item.IsKittingItem == false && (itemNotCommited.Where(x => x[0] == item.itemNo && x[1].Trim() == item.location.Trim()).Count()) > 0)
                                    {
                                        item.quantityCommit = item.quantity;
                                    }
                                    if (item.IsKittingItem &&  KitItemNotCommited.Where(x => x.Key == item.itemNo && x.Value.ContainsKey(item.location.Trim())).Count() > 0)
                                    {
                                        item.quantityCommit = item.quantity;
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    // The label switches to uncommit only if at least one stock line ends with a
                    // nonzero quantityCommit, including commits already present before this run.
                    // Otherwise it stays on commit-all.
                    bool hasit = false;
                    foreach(SaleItem item in Utility.saleItemCollection.ToList())
                    {
                        if(item.itemType == "1" && item.quantityCommit != 0)
                        {
                            hasit = true;
                        }
                    }
                    if (hasit)
                    {
                        RightCommitButton.Text = StringResources.lbl_unCommitAll;              
                    }
                }
                else // Uncommit all
                {
                    // Uncommit clears quantityCommit on every itemType "1" line with no stock
                    // checks, iterating a ToList snapshot of the collection.
                    foreach (SaleItem item in Utility.saleItemCollection.ToList())
                    {
                        if (item.itemType == "1")
                            item.quantityCommit = 0;
                    }
                    RightCommitButton.Text = StringResources.lbl_commitAll;
                }
            }
            finally
            {
                progress.Off();
                thisButton.IsEnabled = true;
            }
        }

        // focus out 分领折扣率
        async void DocDiscPerUnfocused(object sender, FocusEventArgs e) 
        {
            // Both phone and tablet entries are unsubscribed so the handler cannot run again while
            // it awaits alerts or the tax recalculation. Each return path below subscribes them
            // again.
            Doc_Disc_Per_phone.Unfocused -= this.DocDiscPerUnfocused;
            Doc_Disc_Per_tablet.Unfocused -= this.DocDiscPerUnfocused;

            decimal discount = 0.0M;
            // The value is read from the entry that matches the current layout. A failed parse
            // leaves discount at 0, which then passes the range checks.
            if (Utility.IsPhoneOrPortrait())
                decimal.TryParse(Doc_Disc_Per_phone.Text, out discount);
            else
                decimal.TryParse(Doc_Disc_Per_tablet.Text, out discount);

            // When OENOCONST is false, the customization rule and the OEDOCDISTM maximum apply.
            // Otherwise the only upper limit is 100.
            if (!WS.OENOCONST)
            {
                if (WS.customizations.Contains("SYVOBEX") || WS.customizations.Contains("CREATIVE"))           // 如果本单已经有单品行折扣，禁用客户折扣功能
                {
                    string lines = string.Empty;
                    int rownumber = 1;
                    foreach (SaleItem item in Utility.saleItemCollection)
                    {
                        if (item.pricelistDisper > 0 || Convert.ToDouble(item.discount) > 0)
                        {
                            lines += "Line " + rownumber.ToString() + " - " + item.itemNo + System.Environment.NewLine;
                        }

                        rownumber++;
                    }

                    if (!string.IsNullOrEmpty(lines))
                    {
                        await DisplayAlert(StringResources.prompt_error, StringResources.err_itemLineHaveDiscount + System.Environment.NewLine + lines, StringResources.prompt_ok);

                        Doc_Disc_Per_phone.Unfocused += this.DocDiscPerUnfocused;
                        Doc_Disc_Per_tablet.Unfocused += this.DocDiscPerUnfocused;

                        // Each rejection subscribes both entries again and refreshes the summary
                        // before returning, leaving Sale.docDiscPer unchanged.
                        refreshsummary();
                        return;
                    }
                }                

                // OEDOCDISTM is converted to decimal before comparing, and a value equal to the
                // maximum is accepted.
                if (discount > Convert.ToDecimal(WS.OEDOCDISTM))
                {
                    await DisplayAlert(StringResources.prompt_error, String.Format(StringResources.err_disPerOverMax, WS.OEDOCDISTM), StringResources.prompt_ok);

                    Doc_Disc_Per_phone.Unfocused += this.DocDiscPerUnfocused;
                    Doc_Disc_Per_tablet.Unfocused += this.DocDiscPerUnfocused;

                    refreshsummary();
                    return;
                }
            }            
            else
            {
                if (discount > 100)
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_disPerOver, StringResources.prompt_ok);

                    Doc_Disc_Per_phone.Unfocused += this.DocDiscPerUnfocused;
                    Doc_Disc_Per_tablet.Unfocused += this.DocDiscPerUnfocused;

                    refreshsummary();
                    return;
                }
            }

            // The negative check runs after either upper-limit check, so it applies to both
            // branches.
            if (discount < 0)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_negativeEntry, StringResources.prompt_ok);

                Doc_Disc_Per_phone.Unfocused += this.DocDiscPerUnfocused;
                Doc_Disc_Per_tablet.Unfocused += this.DocDiscPerUnfocused;

                refreshsummary();
                return;
            }

            // An unchanged value skips all recalculation. A new value marks the sale edited,
            // clears disAmtOver, stores the percentage and recalculates tax before the summary
            // updates.
            if (discount != Sale.docDiscPer) //更改新值时
            {
                Sale.hasEdit = true;
                Sale.disAmtOver = false;  //reset 价税合计大于额度
                Sale.docDiscPer = discount;
                await CalcDocTax(false);
                SetAutoCalcTaxTapped();                
                
                // Sale.updateInfo and refreshsummary are queued on the main thread, so they run
                // after the tax recalculation above has finished.
                Device.BeginInvokeOnMainThread(new Action(delegate
                {
                    Sale.updateInfo();
                    refreshsummary();
                }));
            }

            // The normal exit path subscribes both entries again, the same as each rejection path.
            Doc_Disc_Per_phone.Unfocused += this.DocDiscPerUnfocused;
            Doc_Disc_Per_tablet.Unfocused += this.DocDiscPerUnfocused;
        }
    }
}
