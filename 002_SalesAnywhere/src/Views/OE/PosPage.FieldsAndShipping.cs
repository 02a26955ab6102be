/*
 * Manages the POS page's order-line shipping: a bulk Ship All / Unship All toggle, a ship switch
 * on each line, and automatic lot and serial assignment so that each tracked line's assignments
 * match its quantity times its convertFactor. All of it works on the shared
 * Utility.saleItemCollection and on Utility's assigned-lot and assigned-serial caches. Shipping
 * changes only take effect when the "CREATIVE" customization is present or the web service version
 * is at least WS.Ver6900, and only for an order that is about to be shipped or shipped and
 * invoiced. After each change, the document tax and totals are recalculated. The auto-assign
 * button stays enabled only while FullyAssignLotSerial still finds a line that is not fully
 * assigned. The shipAllClicked flag lets the bulk toggle run per-line logic without repeating the
 * rebinding and tax work for every line.
 */
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : CustContentPage
    {
        public bool isEdit = false;
        public bool loadingInqDoc;
        /// <summary>
        /// Set only while ShipUnshipAll_Clicked runs, and cleared in its finally block. While it is
        /// set, ShipSwitchChanged skips rebinding the list and recalculating tax, so the bulk
        /// action does that work once.
        /// </summary>
        bool shipAllClicked = false;
        /// <summary>
        /// Set to true just before ShipSwitchChanged rebinds SaleItems. ShipSwitchChange reads it
        /// so that toggles raised by the freshly bound rows do not mark the sale as edited.
        /// </summary>
        bool isAfterPostedProcessing = false;
        public bool isViewOnly = false;
        public bool isPaymentOnly = false;
        public bool isPosted = false;
        public bool clickedPaymentButton = false;
        public bool SearchingItem = false;
        // The POS page only enters orders and quotations.
        bool isOE = true;
        bool needRenew = true;
        bool check_download = false;
        bool isGetDocShipViaBefore = false;
        bool keepDisablePostButton = false;
        bool AllItemsLoadedforImageView = false;
        bool IsQtyDrillDown = false;
        bool OKButtonForItem, OKButtonForMisc;
        bool scanItemtoRight, scanItemtoSearch, scanProcessing;
        /// <summary>
        /// When set, the next unfocus of a grid tile's quantity entry runs OKButton_Clicked once.
        /// Entry_Unfocused clears the flag first.
        /// </summary>
        bool passToEntryUnfocused = false;
        int pendingChecking = 0;
        int SearchCount = 0;
        int lastItemKey = 0;
        int lastMiscItem = 0;
        decimal qtyInLocation = 0;
        string lastCommitQty;
        string searchItemID = "", searchItemDesc = "";
        SaleItemGroup searchItemGroup;
        string pdfFileName, pdfFullPath, reportFilePathOnLocal;
        Interface.IOpenFile openfile;
        Interface.IShare share;
        Scanner scanner, Docscanner;
        Entry currentEntry;
        SaleItem DocSelectedItem, LocationItem, GridViewLastFocusedItem;
        System.Collections.ObjectModel.ObservableCollection<string> actionPicker;
        System.Collections.ObjectModel.ObservableCollection<ViewModel.SelectItemGroup<SaleItemGroup>> itemGroupList;
        /// <summary>
        /// Created with the page rather than on first search, so ClearSearchItem can call Clear on
        /// it before any search has run.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<ViewModel.SelectItem<SaleItem>> salePageDisplayItem = new System.Collections.ObjectModel.ObservableCollection<ViewModel.SelectItem<SaleItem>>();

        /// <summary>
        /// Empties the item search fields and the item list.
        /// </summary>
        void ClearSearchItem()
        {
            ItemNo.Text = "";
            ItemDes.Text = "";
            salePageDisplayItem.Clear();
            Item_Listview.ItemsSource = null;
        }

        /// <summary>
        /// Unship All when every line ships its whole outstanding quantity, Ship All otherwise.
        /// </summary>
        void UpdateShipAllButtonText()
        {
            // Checks every line in the collection, not only lines of itemType "1". All returns
            // true on an empty collection, so an empty order shows Unship All. For example, two
            // lines that both have ShipAll set and quantity 5 of 5 outstanding give Unship All; if
            // one of them has quantity 3, the text becomes Ship All.
            ShipAllButton.Text = Utility.saleItemCollection.All(x => x.ShipAll && x.quantity == x.outStandingQty) ? StringResources.lbl_UnshipAll : StringResources.lbl_ShipAll;
        }

        /// <summary>
        /// A grid tile's quantity lost focus: an add that OK passed on meanwhile goes on from here.
        /// </summary>
        void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            if (passToEntryUnfocused)
            {
                // The flag is cleared before the call, so the pending add runs exactly once even
                // if another unfocus follows.
                passToEntryUnfocused = false;
                OKButton_Clicked(OKButton, EventArgs.Empty);
            }
        }

        private async void AutoAssignLotSerial_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The button stays disabled while assignment runs. The finally block re-enables it
                // only if some line is still not fully assigned.
                progress.On();
                AutoAssignLotSerialButton.IsEnabled = false;
                if (await DisplayAlert(StringResources.prompt_warn, StringResources.msg_QstForAutoAssignAllLotSerialItem, StringResources.prompt_ok, StringResources.prompt_cancel))
                {
                    // By default, every line that tracks lots or serials is a candidate.
                    IEnumerable<SaleItem> saleOrderLotSerialItems = Utility.saleItemCollection.Where(x => x.hasLot || x.hasSerial);
                    // For a new document going to an order, a quotation becoming an order, or an
                    // order being edited, the candidates narrow by flag. Lot-only lines need
                    // WS.LALCQTYORD, serial-only lines need WS.SALCQTYORD, and lines with both
                    // need both flags. FullyAssignLotSerial applies the same rule, and the two
                    // must stay identical or the button state will disagree with what this method
                    // assigns.
                    if ((Sale.currentDocType == -1 && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER) ||
                        ((Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER)
                        || (Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit)
                        ))
                        saleOrderLotSerialItems = Utility.saleItemCollection.Where(x => (x.hasLot && !x.hasSerial && WS.LALCQTYORD) || (!x.hasLot && x.hasSerial && WS.SALCQTYORD) || (x.hasLot && x.hasSerial && WS.LALCQTYORD && WS.SALCQTYORD));
                    
                    foreach (var item in saleOrderLotSerialItems)
                    {
                        // The required serial count is quantity × convertFactor. For example,
                        // quantity 2 with a factor of 12 needs 24 serials. If 20 are assigned, 4
                        // more are taken; if 26 are assigned, 2 are released.
                        if (item.hasSerial && item.quantity * item.convertFactor != item.serialNo.Count)
                        {
                            if (item.serialNo.Count < item.quantity * item.convertFactor)
                            {
                                // Available serials for the item and location are fetched, then
                                // filtered through Utility.CheckSerialVaildList for this line.
                                List<SerialItem> serialListAvailable = await WS.CheckSerialList(item.itemNo, item.location, WS.currentCompanyName, WS.currentDBID);
                                List<SerialItem> currentLocationSerialVaildList = Utility.CheckSerialVaildList(item.itemNo, item.location, serialListAvailable, item);
                                double serialToAssign = item.quantity * item.convertFactor - item.serialNo.Count;
                                // Assignment is all or nothing. If the valid list cannot cover the
                                // whole shortfall, no serial is added and an error is shown
                                // instead.
                                if (currentLocationSerialVaildList.Count >= serialToAssign)
                                {
                                    for (double i = serialToAssign; i > 0; i--)
                                    {
                                        // Each serial is recorded in the assigned cache before it
                                        // joins the line. It is then removed from the local list,
                                        // so the next pass takes the next one.
                                        Utility.AddToSerialAssignedCacheDictionary(currentLocationSerialVaildList[0].Serial, item.itemNo, item.location);
                                        item.serialNo.Add(currentLocationSerialVaildList[0].Serial);
                                        currentLocationSerialVaildList.RemoveAt(0);
                                    }
                                }
                                else
                                {
                                    // Converts the line's position in the collection into a
                                    // 1-based line number for the error message.
                                    int ItemLine = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection.Where(x => x == item).First()) + 1;
                                    await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_notEnoughSerialToAssign, item.location, ItemLine.ToString(), item.itemNo), StringResources.prompt_ok);
                                }
                            }
                            else
                            {
                                // Surplus serials are removed from the end of the list. Each one
                                // is released through ClearSpecificSerial so its cache entry is
                                // freed.
                                for (double i = item.serialNo.Count - item.quantity * item.convertFactor; i > 0; i--)
                                {
                                    Utility.ClearSpecificSerial(item.serialNo[item.serialNo.Count - 1], item.itemNo, item.location);
                                    item.serialNo.RemoveAt(item.serialNo.Count - 1);
                                }
                            }
                        }

                        if (item.hasLot && item.quantity * item.convertFactor != item.lotTotal)
                        {//not fully assigned lot

                            // The lot is short of quantity × convertFactor, so more is allocated.
                            // Otherwise the else branch returns the excess.
                            if (item.lotTotal < item.quantity * item.convertFactor)
                            {
                                List<LotItem> lotListAvailable = await WS.CheckLotList(item.itemNo, item.location, WS.currentCompanyName, WS.currentDBID);
                                List<LotItem> LotListAvailable = Utility.CheckLotVaildList(item.itemNo, item.location, lotListAvailable, item);
                                // The combined qtyAvail of all valid lots must cover the whole
                                // shortfall, or nothing is assigned and an error is shown.
                                double totalAvailableQty = LotListAvailable.Sum(x => x.qtyAvail);
                                double lotToAssign = item.quantity * item.convertFactor - item.lotTotal;
                                if (totalAvailableQty >= lotToAssign)
                                {
                                    // This is a greedy fill from the first remaining lot. A lot
                                    // smaller than the remaining need is taken whole and dropped;
                                    // otherwise only the remainder is taken. For example, a need
                                    // of 10 with lots A=6 and B=8 takes all 6 of A, then 4 of B,
                                    // leaving B with 4.
                                    while (lotToAssign > 0)
                                    {
                                        if (lotToAssign > LotListAvailable[0].qtyAvail)
                                        {
                                            Utility.AddTolotAssignedCacheDictionary(LotListAvailable[0].lot, item.location, LotListAvailable[0].qtyAvail, item.itemNo);
                                            // If the lot is already on the line, its quantity is
                                            // added to the existing entry instead of adding a
                                            // second entry for the same lot.
                                            var searchLotItemExist = item.lotNo.Where(x => x.lot == LotListAvailable[0].lot).ToList();
                                            if (searchLotItemExist.Count == 0)
                                            {
                                                item.lotNo.Add(new LotItem(LotListAvailable[0].lot, LotListAvailable[0].qtyAvail));
                                                item.lotTotal = item.lotTotal + LotListAvailable[0].qtyAvail;
                                            }
                                            else
                                            {
                                                var LotItemIndex = item.lotNo.IndexOf(searchLotItemExist.FirstOrDefault());
                                                double assignQty = item.lotNo[LotItemIndex].quantity + LotListAvailable[0].qtyAvail;
                                                item.lotNo[LotItemIndex].quantity = assignQty;
                                                item.lotTotal = item.lotTotal + LotListAvailable[0].qtyAvail;
                                            }
                                            lotToAssign = lotToAssign - LotListAvailable[0].qtyAvail;
                                            LotListAvailable.RemoveAt(0);
                                        }
                                        else
                                        {
                                            // Only the remaining need is cached and assigned from
                                            // this lot, and that need is then fully met.
                                            Utility.AddTolotAssignedCacheDictionary(LotListAvailable[0].lot, item.location, lotToAssign, item.itemNo);
                                            var searchLotItemExist = item.lotNo.Where(x => x.lot == LotListAvailable[0].lot).ToList();
                                            if (searchLotItemExist.Count == 0)
                                            {
                                                item.lotNo.Add(new LotItem(LotListAvailable[0].lot, lotToAssign));
                                                item.lotTotal = item.lotTotal + lotToAssign;
                                            }
                                            else
                                            {
                                                var LotItemIndex = item.lotNo.IndexOf(searchLotItemExist.FirstOrDefault());
                                                double assignQty = item.lotNo[LotItemIndex].quantity +  lotToAssign;
                                                item.lotNo[LotItemIndex].quantity =assignQty;
                                                item.lotTotal = item.lotTotal +  lotToAssign;
                                            }
                                            // The lot's local qtyAvail is reduced, and the lot is
                                            // dropped once nothing is left. The loop ends here
                                            // because lotToAssign becomes 0.
                                            LotListAvailable[0].qtyAvail = LotListAvailable[0].qtyAvail - lotToAssign;

                                            if (LotListAvailable[0].qtyAvail <= 0)
                                            {
                                                LotListAvailable.RemoveAt(0);
                                            }
                                            lotToAssign = 0;
                                        }
                                    }
                                }
                                else
                                {
                                    int ItemLine = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection.Where(x => x == item).First()) + 1;
                                    await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_notEnoughLotToAssign, item.location, ItemLine.ToString(), item.itemNo), StringResources.prompt_ok);
                                }
                            }
                            else
                            {
                                // Excess lot quantity is returned from the last lot backwards. For
                                // example, lotTotal 15 against a need of 10, with lots [A=8, B=3],
                                // removes B entirely (3), then takes 2 from A, leaving A=6.
                                double LotToReturn=item.lotTotal- item.quantity * item.convertFactor;
                                while (LotToReturn > 0)
                                {
                                    // The comparison is strict, so a lot exactly equal to the
                                    // remaining excess goes to the else branch. There its quantity
                                    // drops to 0 and the lot is removed.
                                    if (LotToReturn > item.lotNo[item.lotNo.Count - 1].quantity)
                                    {
                                        Utility.ClearSpecificLot(item.itemNo, item.location, item.lotNo[item.lotNo.Count - 1].lot, item.lotNo[item.lotNo.Count - 1].quantity);
                                        item.lotTotal = item.lotTotal - item.lotNo[item.lotNo.Count - 1].quantity;
                                        LotToReturn = LotToReturn - item.lotNo[item.lotNo.Count - 1].quantity;
                                        item.lotNo.RemoveAt(item.lotNo.Count - 1);
                                    }
                                    else
                                    {
                                        // Only the remaining excess is released from the cache,
                                        // and the last lot keeps the rest of its quantity.
                                        Utility.ClearSpecificLot(item.itemNo, item.location, item.lotNo[item.lotNo.Count - 1].lot, LotToReturn);
                                        item.lotTotal = item.lotTotal - LotToReturn;
                                        item.lotNo[item.lotNo.Count - 1].quantity = item.lotNo[item.lotNo.Count - 1].quantity - LotToReturn;
                                        if (item.lotNo[item.lotNo.Count - 1].quantity <= 0)
                                            item.lotNo.RemoveAt(item.lotNo.Count - 1);
                                        LotToReturn = 0;
                                    }
                                }

                            }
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
                AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
                progress.Off();
            }
        }

        /// <summary>
        /// Uses the same candidate selection as AutoAssignLotSerial_Clicked. It returns false at
        /// the first line whose serial count or lot total differs from quantity × convertFactor. It
        /// returns true when no candidate line differs, including when there are no candidates.
        /// </summary>
        bool FullyAssignLotSerial()
        {
            IEnumerable<SaleItem> saleOrderLotSerialItems = Utility.saleItemCollection.Where(x => x.hasLot || x.hasSerial);
            if ((Sale.currentDocType == -1 && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER) ||
                        ((Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER)
                        || (Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit)
                        ))
                saleOrderLotSerialItems = Utility.saleItemCollection.Where(x => (x.hasLot && !x.hasSerial && WS.LALCQTYORD) || (!x.hasLot && x.hasSerial && WS.SALCQTYORD) || (x.hasLot && x.hasSerial && WS.LALCQTYORD && WS.SALCQTYORD));
           
            foreach (var item in saleOrderLotSerialItems)
            {
                if (item.hasSerial && item.quantity * item.convertFactor != item.serialNo.Count)
                    return false;
                if (item.hasLot && item.quantity * item.convertFactor != item.lotTotal)
                    return false;
            }
            return true;
        }
        private async void ShipUnshipAll_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Shipping changes are gated on the customization or on web service version
                // WS.Ver6900 or later. Otherwise nothing changes, but the finally block still
                // recalculates tax and totals.
                if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                {
                    // Only an order that is about to be shipped, or shipped and invoiced, can have
                    // its ship quantities changed.
                    if (Sale.currentDocType == Utility.SALE_STAGE_ORDER && (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP))
                    {
                        Sale.hasEdit = true;
                        // Signals ShipSwitchChanged to skip rebinding and tax recalculation while
                        // lines change in bulk.
                        shipAllClicked = true;
                        // The button's current text decides the direction. Unship All clears the
                        // lines, and Ship All fills them.
                        if (ShipAllButton.Text == StringResources.lbl_UnshipAll)
                        {
                            // Confirmation is asked only when some lot or serial line already has
                            // assignments, because unshipping discards them.
                            bool LotSerialDetailExist = false;
                            if (Utility.saleItemCollection != null)
                            {
                                foreach (var item in Utility.saleItemCollection.Where(x => x.hasLot == true || x.hasSerial == true).ToList())
                                {
                                    if (item.lotNo.Count > 0 || item.serialNo.Count > 0)
                                    {
                                        LotSerialDetailExist = true;
                                        break;
                                    }
                                }
                                bool confirmation = false;
                                if (LotSerialDetailExist)
                                {
                                    confirmation = await DisplayAlert(StringResources.prompt_warn, StringResources.warn_unShipAllremoveAllLotSerialInfo, StringResources.prompt_ok, StringResources.prompt_cancel);
                                }
                                if (!LotSerialDetailExist || confirmation)
                                {
                                    // Only lines of itemType "1" are unshipped. Their quantity
                                    // drops to 0 and any lot and serial lists are replaced with
                                    // empty ones.
                                    foreach (var item in Utility.saleItemCollection.Where(x => x.itemType == "1").ToList())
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
                                    // Both assigned caches are replaced with empty dictionaries,
                                    // which drops every recorded assignment rather than releasing
                                    // them one by one.
                                    Utility.serialCacheAssignedDictionary = new Dictionary<string, System.Collections.Generic.Dictionary<string, List<string>>>();
                                    Utility.lotCacheAssignedDictionary = new Dictionary<string, System.Collections.Generic.Dictionary<string, List<LotItem>>>();
                                    ShipAllButton.Text = StringResources.lbl_ShipAll;
                                }
                            }
                            // Re-evaluated whether or not the user confirmed, since cancelling
                            // leaves the lines as they were.
                            AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
                        }
                        else // change ship all to unship all
                        {
                            if (Utility.saleItemCollection != null)
                            {
                                // Each itemType "1" line ships its whole outstanding quantity.
                                // Existing lot and serial assignments are kept, so the line may
                                // now be short, and the auto-assign button is re-evaluated.
                                foreach (var item in Utility.saleItemCollection.Where(x => x.itemType == "1").ToList())
                                {
                                    item.ShipAll = true;
                                    item.quantity = item.outStandingQty;
                                }
                            }
                            ShipAllButton.Text = StringResources.lbl_UnshipAll;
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
                // Runs on every path, including the gated-out and error paths. The flag is cleared
                // only after the recalculation awaits finish.
                await CalcDocTax(false);
                UpdateOrderTotals();
                SetAutoCalcTaxTapped();
                shipAllClicked = false;
            }
        }

        private async void ShipSwitchChange(object sender, ToggledEventArgs e)
        {
            var isToggledOrNot = (Switch)sender;
            // The handler detaches from this switch while the awaited work runs, so any change to
            // the switch in that time does not re-enter it. It reattaches at the end.
            isToggledOrNot.Toggled -= ShipSwitchChange;
            var tappedtItem = isToggledOrNot.BindingContext as SaleItem;
            // The sale is marked edited only for user toggles, not while an inquiry document loads
            // or after a rebind has set isAfterPostedProcessing.
            bool IshasEditChanged = !isAfterPostedProcessing && !loadingInqDoc;
            // A row being unbound (its list rebound) turns its switch off with no line behind it.
            if (tappedtItem != null)
                await ShipSwitchChanged(isToggledOrNot.IsToggled, tappedtItem, IshasEditChanged);
            isToggledOrNot.Toggled += ShipSwitchChange;
        }

        private async Task ShipSwitchChanged(bool SwitchIsToggled, SaleItem tappedtItem, bool IshasEditChanged = true)
        {
            try
            {
                if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                {
                    if (Sale.currentDocType == Utility.SALE_STAGE_ORDER && (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP))
                    {
                        if (IshasEditChanged)
                            Sale.hasEdit = true;
                        // Switch turned off. A line with no lot or serial detail only loses
                        // ShipAll and keeps its quantity. A line with detail is zeroed and
                        // cleared, but only after confirmation; cancelling leaves it unchanged.
                        if (!SwitchIsToggled)
                        {
                            if (tappedtItem.lotNo.Count > 0 || tappedtItem.serialNo.Count > 0)
                            {
                                bool confirmation = await DisplayAlert(StringResources.prompt_warn, StringResources.warn_unShipLine, StringResources.prompt_ok, StringResources.prompt_cancel);
                                if (confirmation)
                                {
                                    tappedtItem.quantity = 0;
                                    tappedtItem.ShipAll = false;
                                    if (tappedtItem.hasLot || tappedtItem.hasSerial)
                                    {
                                        if (tappedtItem.hasLot)
                                        {
                                            tappedtItem.lotNo = new List<LotItem>();
                                            tappedtItem.lotTotal = 0;
                                        }
                                        if (tappedtItem.hasSerial)
                                        {
                                            tappedtItem.serialNo = new List<string>();
                                        }
                                    }
                                    // During a bulk unship, the caller handles refresh and tax.
                                    // Otherwise the list is rebound so the rows show the zeroed
                                    // quantity and cleared detail.
                                    if (!shipAllClicked)
                                    {
                                        // Set before rebinding so the switches of the newly bound
                                        // rows do not count as user edits.
                                        isAfterPostedProcessing = true;
                                        SaleItems.ItemsSource = null;
                                        SaleItems.ItemsSource = Utility.saleItemCollection.Where(x => x.itemType == "1").ToList();
                                    }
                                }
                            }
                            else
                                tappedtItem.ShipAll = false;
                            AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
                        }
                        else
                        {
                            // Switch turned on. The line ships its whole outstanding quantity,
                            // which may leave its lots or serials short, hence the button
                            // re-check.
                            tappedtItem.quantity = tappedtItem.outStandingQty;
                            tappedtItem.ShipAll = true;
                            AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
                        }
                        // Keeps the bulk button's text consistent with the per-line states after
                        // each toggle.
                        UpdateShipAllButtonText();
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            finally
            {
                // During a bulk toggle, ShipUnshipAll_Clicked recalculates once in its own finally
                // block, so the per-line recalculation is skipped here.
                if (!shipAllClicked)
                {
                    await CalcDocTax(false);
                    UpdateOrderTotals();
                    SetAutoCalcTaxTapped();
                }

            }
        }
    }
}
