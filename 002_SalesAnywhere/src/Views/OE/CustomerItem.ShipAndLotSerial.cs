/*
 * Drives three parts of the customer item page that share Utility.saleItemCollection and the
 * selected customer: the customer info popup, shipping order lines, and automatic lot and serial
 * assignment. Tapping the customer info fetches the customer's open AR documents online, copies
 * salesperson codes, names and percentages from the first row onto the selected customer, and
 * shows them in a popup. The ship-all button and the per-line ship switches set each line's
 * quantity to zero or to its outstanding quantity, clear lot and serial assignments when
 * unshipping, and then recalculate tax and totals. Auto-assign fills or trims each tracked line's
 * serial list and lot quantities against what the web service reports as available, recording each
 * change in Utility's assigned caches. FullyAssignLotSerial is rechecked after each of these
 * actions to decide whether the auto-assign button stays enabled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SalesAnywhere.Model.Functional;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Model.Class;
using Xamarin.Forms;

namespace SalesAnywhere.Views.OE
{
    public partial class CustomerItem : Object.CustContentPage
    {
        /// <summary>
        /// For tapping on customer info to figure out history sales.
        /// </summary>
        private async void CustomerInfo_Tapped(object sender, EventArgs e)
        {
            // Continues only when the customizations contain "CREATIVE" or the web service version
            // compares at least equal to WS.Ver6900; the same condition gates the ship-all handler
            // and the auto-assign visibility check below.
            if(!WS.customizations.Contains("CREATIVE") && Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) < 0)
            {
                return;
            }

            // Phones other than UWP return here without showing anything.
            if (Device.Idiom != TargetIdiom.Tablet && !Device.RuntimePlatform.Equals("UWP")) //pop is no need for phone cause it is contentpage
            {
                return;
            }

            // When any popup is already on the stack, a further tap does nothing, so customer
            // detail popups never stack on each other.
            if (PopupNavigation.Instance.PopupStack != null && PopupNavigation.Instance.PopupStack.Count > 0)
            {
                return;
            }

            // Assumes the sender is a StackLayout whose first recognizer is a
            // TapGestureRecognizer; these casts sit before the try, so a different sender throws
            // out of the async void handler.
            var iGR = ((StackLayout)sender).GestureRecognizers[0];

            ((TapGestureRecognizer)iGR).Tapped -= CustomerInfo_Tapped;

            // cust is the shared selected customer object, so the salesperson fields written below
            // change it for every other reader, not only for the popup.
            Model.Class.Customer cust = Model.Functional.Utility.selectedCustomer;

            // Starts as an empty table so the offline path still hands the popup a valid table
            // with no rows.
            DataTable tableArDocs = new DataTable("CustARDocs");

            try
            {
                if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                {
                    // Documents are fetched only online; offline the popup opens with the empty
                    // table.
                    if (!GetofflineOrOnlineData.getoffline())
                    {
                        // The web service takes its arguments as a one-row table;
                        // includedFullyPaid is passed as the string "0", not a number.
                        DataTable parameters = new DataTable("parameters")
                        {
                            Columns = { { "custID", typeof(string) }, { "includedFullyPaid", typeof(string) } }
                        };

                        DataRow paraRow = parameters.NewRow();
                        paraRow["custID"] = cust.customerId;
                        paraRow["includedFullyPaid"] = "0";

                        parameters.Rows.Add(paraRow);

                        // Rows[0] is read below only when the result has rows, so an empty result
                        // still opens the popup with no documents.
                        tableArDocs = await SalesAnywhere.Model.Functional.WS.GetCustARDocs(parameters, WS.currentDBID, WS.currentCompanyName);

                        //after dmo version 2.2.2.8 GetCustARDocDetail WS add co and rep and gp
                        if (tableArDocs.Rows.Count > 0 && tableArDocs.Columns.Contains("CODESLSP1"))
                        {
                            // Only the presence of CODESLSP1 is checked, so the other four code,
                            // name and percentage columns are expected to come with it; all five
                            // codes and names overwrite the customer's values even when blank.
                            cust.salesPersonCode1 = tableArDocs.Rows[0]["CODESLSP1"].ToString().Trim();
                            cust.salesPersonCode2 = tableArDocs.Rows[0]["CODESLSP2"].ToString().Trim();
                            cust.salesPersonCode3 = tableArDocs.Rows[0]["CODESLSP3"].ToString().Trim();
                            cust.salesPersonCode4 = tableArDocs.Rows[0]["CODESLSP4"].ToString().Trim();
                            cust.salesPersonCode5 = tableArDocs.Rows[0]["CODESLSP5"].ToString().Trim();

                            cust.salesPersonName1 = tableArDocs.Rows[0]["NAMESLSP1"].ToString().Trim();
                            cust.salesPersonName2 = tableArDocs.Rows[0]["NAMESLSP2"].ToString().Trim();
                            cust.salesPersonName3 = tableArDocs.Rows[0]["NAMESLSP3"].ToString().Trim();
                            cust.salesPersonName4 = tableArDocs.Rows[0]["NAMESLSP4"].ToString().Trim();
                            cust.salesPersonName5 = tableArDocs.Rows[0]["NAMESLSP5"].ToString().Trim();

                            if (!string.IsNullOrEmpty(tableArDocs.Rows[0]["PCTSASPLT1"].ToString()))
                            {
                                cust.salesPersonPCT1 = Convert.ToDouble(tableArDocs.Rows[0]["PCTSASPLT1"].ToString());
                            }

                            if (!string.IsNullOrEmpty(tableArDocs.Rows[0]["PCTSASPLT2"].ToString()))
                            {
                                cust.salesPersonPCT2 = Convert.ToDouble(tableArDocs.Rows[0]["PCTSASPLT2"].ToString());
                            }

                            if (!string.IsNullOrEmpty(tableArDocs.Rows[0]["PCTSASPLT3"].ToString()))
                            {
                                cust.salesPersonPCT3 = Convert.ToDouble(tableArDocs.Rows[0]["PCTSASPLT3"].ToString());
                            }

                            if (!string.IsNullOrEmpty(tableArDocs.Rows[0]["PCTSASPLT4"].ToString()))
                            {
                                cust.salesPersonPCT4 = Convert.ToDouble(tableArDocs.Rows[0]["PCTSASPLT4"].ToString());
                            }

                            if (!string.IsNullOrEmpty(tableArDocs.Rows[0]["PCTSASPLT5"].ToString()))
                            {
                                cust.salesPersonPCT5 = Convert.ToDouble(tableArDocs.Rows[0]["PCTSASPLT5"].ToString());
                            }
                        }

                        //backward compatible
                        if (tableArDocs.Rows.Count > 0 && string.IsNullOrEmpty(tableArDocs.Rows[0]["TRXTYPETXT"].ToString().Trim()))
                        {
                            // Only row 0 is tested and removed, and this must come after the
                            // salesperson fields above are read from that same row.
                            tableArDocs.Rows.RemoveAt(0);
                        }
                    }
                }

                // The popup gets the possibly modified customer and the table, which may be empty.
                await PopupNavigation.Instance.PushAsync(new PosCustDtlPage(cust, tableArDocs), true);
            }
            catch (Exception ex)
            {
                // Any failure ends as an alert; finally still
                // reattaches the tap handler.
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            finally
            {
                ((TapGestureRecognizer)iGR).Tapped += CustomerInfo_Tapped;
            }
        }

        /// <summary>
        /// Click ShipAll or UnShipAll button for shipping all items.
        /// </summary>
        private async void ShipUnshipAll_Clicked(object sender, System.EventArgs e)
        {
            // The body acts only for order documents whose next post stage is ship or
            // ship-and-invoice; for anything else the finally block still recalculates tax and
            // totals.
            try
            {
                if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                {
                    if (Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                    {
                        if (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP)
                        {
                            // shipAllClicked stays true only while this handler runs; the finally
                            // block clears it.
                            Sale.hasEdit = true;
                            this.shipAllClicked = true;

                            // The button's text doubles as its state: when it reads UnshipAll,
                            // this click unships every line.
                            if (ShipAllButton.Text == StringResources.lbl_UnshipAll)//unShip all
                            {
                                // Looks for any lot or serial line that already holds an assigned
                                // lot or serial, stopping at the first one found.
                                bool LotSerialDetailExist = false;
                                if (Utility.saleItemCollection != null)
                                {
                                    foreach (var item in Utility.saleItemCollection.Where(x => x.hasLot || x.hasSerial).ToList())
                                    {

                                        if (item.lotNo.Count > 0 || item.serialNo.Count > 0)
                                        {
                                            LotSerialDetailExist = true;
                                            break;
                                        }
                                    }

                                    bool unShipAll = false;

                                    // The warning appears only when assignments would be lost;
                                    // cancelling leaves every line as it was, though tax and
                                    // totals are still recalculated.
                                    if (LotSerialDetailExist)
                                    {
                                        unShipAll = await DisplayAlert(StringResources.prompt_warn, StringResources.warn_unShipAllremoveAllLotSerialInfo, StringResources.prompt_ok, StringResources.prompt_cancel);
                                    }

                                    if (!LotSerialDetailExist || unShipAll)
                                    {

                                        // Only lines with itemType "1" are reset, each to quantity
                                        // 0 with ShipAll off and its lot list, lot total and
                                        // serial list replaced by new empty ones.
                                        foreach (SaleItem item in Utility.saleItemCollection.Where(x => x.itemType == "1").ToList())
                                        {
                                            item.ShipAll = false;
                                            item.quantity = 0;

                                            if (item.hasLot || item.hasSerial)
                                            {
                                                if (item.hasLot)
                                                {
                                                    item.lotNo = new List<LotItem>();
                                                    item.lotTotal = 0;
                                                }

                                                if (item.hasSerial)
                                                {
                                                    item.serialNo = new List<string>();
                                                }
                                            }
                                        }

                                        // Both assigned caches are replaced whole, so every cached
                                        // assignment is dropped, including ones for lines not
                                        // reset above.
                                        Utility.serialCacheAssignedDictionary = new Dictionary<string, Dictionary<string, List<string>>>();
                                        Utility.lotCacheAssignedDictionary = new Dictionary<string, Dictionary<string, List<LotItem>>>();
                                        ShipAllButton.Text = StringResources.lbl_ShipAll;
                                    }

                                }

                                AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
                            }
                            else //ship all
                            {
                                // Each itemType "1" line ships its full outstanding quantity;
                                // existing lot and serial assignments are kept, so a line may now
                                // be short, and the button state below reflects that.
                                if (Utility.saleItemCollection != null)
                                {
                                    foreach (SaleItem item in Utility.saleItemCollection.Where(x => x.itemType == "1").ToList())
                                    {
                                        item.ShipAll = true;
                                        item.quantity = item.outStandingQty;
                                    }

                                    // The text flips to UnshipAll only when the collection exists.
                                    ShipAllButton.Text = StringResources.lbl_UnshipAll;
                                }

                                AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
                            }

                            AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            finally
            {
                // This runs after errors and after ineligible clicks alike, so tax, totals and the
                // auto-calc tax tap state always match the line quantities.
                await CalcDocTax(false);
                UpdateOrderTotals();
                SetAutoCalcTaxTapped();
                shipAllClicked = false;
            }
        }

        /// <summary>
        /// Set ShipAll switch value to determine Ship Quantity
        /// </summary>
        private async void ShipSwitchChange(object sender, ToggledEventArgs e)
        {
            // The handler reads the toggled switch's BindingContext, so the switch must be bound
            // to a SaleItem.
            Switch isToggledOrNot = (Switch)sender;
            // The binding also toggles the switch of a row being bound or unbound; only a shown switch ships or unships.
            if (!((isToggledOrNot.BindingContext as SaleItem)?.isShipAllToggle ?? false))
                return;

            // Detached while ShipSwitchChanged awaits its prompt and recalculation, so a toggle
            // raised in the meantime does not start a second run; it is attached again afterwards.
            isToggledOrNot.Toggled -= ShipSwitchChange;

            SaleItem tappedtItem = (isToggledOrNot).BindingContext as SaleItem;

            // With OnappearingTime at 1 or below, or during post processing, toggling does not
            // mark the sale as edited.
            bool IshasEditChanged = (!isAfterPostedProcessing && OnappearingTime > 1);
            await ShipSwitchChanged(isToggledOrNot.IsToggled, tappedtItem, IshasEditChanged);

            isToggledOrNot.Toggled += ShipSwitchChange;

        }

        /// <summary>
        /// Applies one line's ship switch: on ships the outstanding quantity, off unships it, and
        /// either way the ship-all text, button state, tax and totals are refreshed.
        /// </summary>
        private async System.Threading.Tasks.Task ShipSwitchChanged(bool SwitchIsToggled, SaleItem tappedtItem, bool IshasEditChanged)
        {
            try
            {
                if (IshasEditChanged)
                    Sale.hasEdit = true;
                if (!SwitchIsToggled)
                {
                    // A line with no assigned lots or serials unships straight away; otherwise the
                    // user must confirm, and cancelling leaves quantity, ShipAll and assignments
                    // unchanged.
                    if ((tappedtItem.lotNo.Count == 0 && tappedtItem.serialNo.Count == 0) ||
                        await DisplayAlert(StringResources.prompt_warn, StringResources.warn_unShipLine, StringResources.prompt_ok, StringResources.prompt_cancel))
                    {
                        // The line's lot and serial lists are replaced, but Utility's assigned
                        // cache dictionaries are not touched here, unlike in unship-all.
                        tappedtItem.quantity = 0;
                        tappedtItem.ShipAll = false;
                        if (tappedtItem.hasLot)
                        {
                            tappedtItem.lotNo = new List<LotItem>();
                            tappedtItem.lotTotal = 0;
                        }
                        if (tappedtItem.hasSerial)
                            tappedtItem.serialNo = new List<string>();
                    }
                }
                else
                {
                    // Turning the switch on keeps any existing lot or serial assignments, which
                    // may then no longer match the new quantity.
                    tappedtItem.quantity = tappedtItem.outStandingQty;
                    tappedtItem.ShipAll = true;
                }
                // UnshipAll shows only when every line in the collection, whatever its item type,
                // is ShipAll at its full outstanding quantity; one line at 3 of 5 flips it to
                // ShipAll, and an empty collection gives UnshipAll.
                ShipAllButton.Text = Utility.saleItemCollection.All(x => x.ShipAll && x.quantity == x.outStandingQty) ? StringResources.lbl_UnshipAll : StringResources.lbl_ShipAll;
                AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            finally
            {
                await CalcDocTax(false);
                UpdateOrderTotals();
                SetAutoCalcTaxTapped();
            }
        }

        /// <summary>
        /// Decides whether auto lot and serial assignment applies, from the document stage, the
        /// next post stage, the customer's credit and hold state, and the sale's edit mode.
        /// </summary>
        private bool IsAutoAssignLotSerialVisible()
        {
            bool hasOnHoldMsg = false;

            // Exceeding the limit counts only when a limit is set, and a balance equal to the
            // limit is not over it.
            bool hasOverCrdLmt = Utility.selectedCustomer.hasSetCreditLimit && Utility.selectedCustomer.amtOfBalance > Utility.selectedCustomer.amtOfCreditLimit;
            bool hasOnHold = Utility.selectedCustomer.onHold;
            // Only an existing Sale.invoice contributes its own hold flag; with no invoice it
            // stays false.
            bool hasInvOnHold = false; //same logic return for credit note (parameter is same as invoice)

            if (Sale.invoice != null)
            {
                hasInvOnHold = Sale.invoice.onHold;
            }

            if (hasOverCrdLmt || hasOnHold || hasInvOnHold)
            {
                hasOnHoldMsg = true;
            }


            // True in four cases: document type -1 posting to shipment or invoice, or to order
            // when WS.LALCQTYORD or WS.SALCQTYORD is set and nothing is on hold; a quotation or
            // order posting to ship or ship-and-invoice while not editing; a quotation posting to
            // order while not editing and not on hold; or an order being edited and not on hold.
            bool UseLotSerialAssignment =
                    (Sale.currentDocType == -1 && (Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT || Utility.nextPostDocType == Utility.SALE_STAGE_INVOICE ||
                        (Utility.nextPostDocType == Utility.SALE_STAGE_ORDER && (WS.LALCQTYORD || WS.SALCQTYORD) && !hasOnHoldMsg))) ||
                    ((Sale.currentDocType == Utility.SALE_STAGE_QUOTATION || Sale.currentDocType == Utility.SALE_STAGE_ORDER) &&
                        (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE) && Sale.isEdit == false) ||
                    (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && Utility.nextPostDocType == Utility.INQ_STAGE_ORDER && Sale.isEdit == false && !hasOnHoldMsg) ||
                    ((Sale.currentDocType == Utility.SALE_STAGE_ORDER) && Sale.isEdit == true && !hasOnHoldMsg);

            if (UseLotSerialAssignment)
            {
                if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                {
                    // Even when assignment applies, the version gate must pass and at least one
                    // sale line must exist.
                    return (Utility.saleItemCollection != null && Utility.saleItemCollection.Count >= 1);
                }
            }

            return false;
        }

        /// <summary>
        /// Auto Assign Lot Serial by slect ltem with lot or serial order by only lot first and only serial second and lot and serial third. Otherwise,return slectDetailLSPage.
        /// </summary>
        private async void AutoAssignLotSerial_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                try
                {
                    // The progress indicator and disabled button cover the prompt and all web
                    // calls; the outer finally restores both, recomputing the button from
                    // FullyAssignLotSerial rather than re-enabling it.
                    progress.On();
                    AutoAssignLotSerialButton.IsEnabled = false;

                    bool assignAll = await DisplayAlert(StringResources.prompt_warn, StringResources.msg_QstForAutoAssignAllLotSerialItem, StringResources.prompt_ok, StringResources.prompt_cancel);

                    if (assignAll)
                    {
                        // Default target set: every line that tracks lots or serials.
                        IEnumerable<SaleItem> lotOrSerialItem = Utility.saleItemCollection.Where(x => x.hasLot || x.hasSerial);

                        //for POS account to POS order need stock and numbering
                        if (Sale.currentDocType == -1 && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER
                           || (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER
                               || Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit == true)
                           )
                        {
                            lotOrSerialItem = Utility.saleItemCollection.Where(x => (x.hasLot && !x.hasSerial && WS.LALCQTYORD) || (!x.hasLot && x.hasSerial && WS.SALCQTYORD) || (x.hasLot && x.hasSerial && WS.LALCQTYORD && WS.SALCQTYORD));
                        }


                        // Lines are processed in collection order; a line short on stock shows its
                        // own error and the loop goes on to the next line.
                        foreach (SaleItem item in lotOrSerialItem)
                        {
                            //assign serial
                            if (item.hasSerial && item.quantity * item.convertFactor != item.serialNo.Count)
                            {
                                if (item.serialNo.Count < item.quantity * item.convertFactor)
                                {
                                    // Fetches the server's serial list for the item and location,
                                    // then narrows it to the serials still available for this
                                    // line.
                                    var serialDetailList = await WS.CheckSerialList(item.itemNo, item.location, Model.Functional.WS.currentCompanyName, Model.Functional.WS.currentDBID);

                                    List<SerialItem> serialListAvailable = Utility.CheckSerialVaildList(item.itemNo, item.location, serialDetailList, item);

                                    var NeedAssignSerial = item.quantity * item.convertFactor - item.serialNo.Count;

                                    // Assignment is all or nothing: with fewer available serials
                                    // than needed, none are assigned and an error names the
                                    // location, 1-based line number and item.
                                    if (serialListAvailable.Count >= NeedAssignSerial)
                                    {
                                        // Takes serials from the front of the available list,
                                        // recording each in the cache and on the line; with 20
                                        // assigned and 24 needed it runs 4 times.
                                        for (var loop = NeedAssignSerial; loop > 0; loop--)
                                        {
                                            Utility.AddToSerialAssignedCacheDictionary(serialListAvailable[0].Serial, item.itemNo, item.location);
                                            item.serialNo.Add(serialListAvailable[0].Serial);
                                            serialListAvailable.RemoveAt(0);
                                        }
                                    }
                                    else
                                    {
                                        // The line number in the message is the line's zero-based
                                        // position plus one.
                                        int num = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection.Where(x => x == item).First()) + 1;

                                        await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_notEnoughSerialToAssign, item.location, num.ToString(), item.itemNo), StringResources.prompt_ok);
                                    }
                                }
                                else //serial over assigned, need remove at once
                                {
                                    // Over-assigned serials are released from the end of the list,
                                    // each also cleared from the cache; 26 assigned against a
                                    // target of 24 removes the last 2.
                                    for (var loop = item.serialNo.Count - item.quantity * item.convertFactor; loop > 0; loop--)
                                    {
                                        Utility.ClearSpecificSerial(item.serialNo[item.serialNo.Count - 1], item.itemNo, item.location);
                                        item.serialNo.RemoveAt(item.serialNo.Count - 1);
                                    }
                                }
                            }

                            // Lot totals are compared with the same quantity times convertFactor
                            // target, using exact equality on the numeric totals.
                            if (item.hasLot && item.quantity * item.convertFactor != item.lotTotal)
                            {
                                if (item.lotTotal < item.quantity * item.convertFactor)
                                {
                                    var lotDetailList = await WS.CheckLotList(item.itemNo, item.location, Model.Functional.WS.currentCompanyName, Model.Functional.WS.currentDBID);

                                    var LotListAvailable = Utility.CheckLotVaildList(item.itemNo, item.location, lotDetailList, item);

                                    // As with serials, lots are assigned only when the summed
                                    // availability covers the whole shortfall.
                                    var totalLotAvailable = LotListAvailable.Sum(x => x.qtyAvail);
                                    var NeedAssignLot = item.quantity * item.convertFactor - item.lotTotal;

                                    if (totalLotAvailable >= NeedAssignLot)
                                    {
                                        // Greedy from the front of the list: a lot smaller than
                                        // the remaining need is taken whole and dropped, otherwise
                                        // only the remainder is taken; needing 10 from lots A with
                                        // 6 and B with 8 takes all of A, then 4 of B, leaving B
                                        // with 4.
                                        while (NeedAssignLot > 0)
                                        {
                                            if (NeedAssignLot > LotListAvailable[0].qtyAvail)
                                            {
                                                Utility.AddTolotAssignedCacheDictionary(LotListAvailable[0].lot, item.location, LotListAvailable[0].qtyAvail, item.itemNo);

                                                // When the line already holds this lot, its quantity
                                                // is increased instead of adding a second entry for
                                                // the same lot.
                                                var lot = item.lotNo.Where(x => x.lot == LotListAvailable[0].lot).ToList();

                                                if (lot.Count == 0)
                                                {
                                                    item.lotNo.Add(new LotItem(LotListAvailable[0].lot, LotListAvailable[0].qtyAvail));
                                                    item.lotTotal += LotListAvailable[0].qtyAvail;
                                                }
                                                else
                                                {
                                                    int lotIndex = item.lotNo.IndexOf(lot.FirstOrDefault());
                                                    double lotQtyAssigned = item.lotNo[lotIndex].quantity + LotListAvailable[0].qtyAvail;

                                                    item.lotNo[lotIndex].quantity = lotQtyAssigned;
                                                    item.lotTotal += LotListAvailable[0].qtyAvail;
                                                }

                                                NeedAssignLot -= LotListAvailable[0].qtyAvail;
                                                LotListAvailable.RemoveAt(0);
                                            }
                                            else
                                            {
                                                Utility.AddTolotAssignedCacheDictionary(LotListAvailable[0].lot, item.location, NeedAssignLot, item.itemNo);

                                                var lot = item.lotNo.Where(x => x.lot == LotListAvailable[0].lot).ToList();

                                                if (lot.Count == 0)
                                                {
                                                    item.lotNo.Add(new LotItem(LotListAvailable[0].lot, NeedAssignLot));
                                                    item.lotTotal += NeedAssignLot;
                                                }
                                                else
                                                {
                                                    int lotIndex = item.lotNo.IndexOf(lot.FirstOrDefault());
                                                    double lotQtyAssigned = item.lotNo[lotIndex].quantity + NeedAssignLot;

                                                    item.lotNo[lotIndex].quantity = lotQtyAssigned;
                                                    item.lotTotal += NeedAssignLot;
                                                }

                                                // The taken amount is also subtracted from the local
                                                // availability list, and a lot left at zero or below
                                                // is removed.
                                                LotListAvailable[0].qtyAvail -= NeedAssignLot;

                                                if (LotListAvailable[0].qtyAvail <= 0)
                                                {
                                                    LotListAvailable.RemoveAt(0);
                                                }

                                                NeedAssignLot = 0;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        int num = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection.Where(x => x == item).First()) + 1;

                                        await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_notEnoughLotToAssign, item.location, num.ToString(), item.itemNo), StringResources.prompt_ok);
                                    }
                                }
                                else //Lot over assigned, need remove at once
                                {
                                    // Surplus is trimmed from the last lot entry backwards: with a
                                    // total of 30 against a target of 24 and the last entry
                                    // holding 4, that entry is cleared whole, leaving 2 to take
                                    // off the entry before it.
                                    var QtyLotOver = item.lotTotal - item.quantity * item.convertFactor;

                                    while (QtyLotOver > 0)
                                    {
                                        if (QtyLotOver > item.lotNo[item.lotNo.Count - 1].quantity)
                                        {
                                            // The entry's quantity is read for the cache, the
                                            // total and the surplus before RemoveAt, so these
                                            // statements must stay in this order.
                                            Utility.ClearSpecificLot(item.itemNo, item.location, item.lotNo[item.lotNo.Count - 1].lot,item.lotNo[item.lotNo.Count - 1].quantity);
                                            item.lotTotal -= item.lotNo[item.lotNo.Count - 1].quantity;
                                            QtyLotOver -= item.lotNo[item.lotNo.Count - 1].quantity;
                                            item.lotNo.RemoveAt(item.lotNo.Count - 1);
                                        }
                                        else
                                        {
                                            Utility.ClearSpecificLot(item.itemNo, item.location, item.lotNo[item.lotNo.Count - 1].lot, QtyLotOver);
                                            item.lotTotal -= QtyLotOver;
                                            item.lotNo[item.lotNo.Count - 1].quantity -= QtyLotOver;

                                            // An entry cut exactly to zero, as when the surplus
                                            // equals its quantity, is removed rather than kept at
                                            // zero.
                                            if (item.lotNo[item.lotNo.Count - 1].quantity <= 0)
                                            {
                                                item.lotNo.RemoveAt(item.lotNo.Count - 1);
                                            }
                                            QtyLotOver = 0;
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Lines finished before a failure keep their new assignments; the alert
                    // reports the error and the finally block still restores the button and
                    // progress.
                    await DisplayAlert(StringResources.prompt_error, SalesAnywhere.Model.Functional.Utility.ParseError(ex), StringResources.prompt_ok);
                }
            }
            finally
            {
                AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
                progress.Off();
            }
        }

        /// <summary>
        /// Determine lot or serial item is fully assigned lot or serial
        /// </summary>
        private bool FullyAssignLotSerial()
        {
            // Uses the same target set and order-bound filter as auto-assign.
            IEnumerable<SaleItem> lotOrSerialItem = Utility.saleItemCollection.Where(x => x.hasLot || x.hasSerial);

            //for POS account to POS order need stock and numbering
            if (Sale.currentDocType == -1 && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER
               || (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER
                   || Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit == true)
               )
            {
                lotOrSerialItem = Utility.saleItemCollection.Where(x => (x.hasLot && !x.hasSerial && WS.LALCQTYORD) || (!x.hasLot && x.hasSerial && WS.SALCQTYORD) || (x.hasLot && x.hasSerial && WS.LALCQTYORD && WS.SALCQTYORD));
            }


            // Returns false at the first line whose serial count or lot total is under or over
            // quantity times convertFactor; true when none differ, including when no line is
            // tracked, which disables the auto-assign button.
            foreach (SaleItem item in lotOrSerialItem)
            {
                //assign serial
                if (item.hasSerial && item.quantity * item.convertFactor != item.serialNo.Count)
                {
                    return false;
                }

                if (item.hasLot && item.quantity * item.convertFactor != item.lotTotal)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
