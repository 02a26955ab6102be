/*
 * Sets which posting stage the sale document will go to next, checks lines before posting, and
 * handles deleting lines, opening line details and scanned input on the customer item page.
 * setStage turns Sale.currentDocType and the picker text into Utility.nextPostDocType, and
 * CheckSerialAndLot then reads that value to choose which serial and lot rules apply.
 * CheckSerialAndLot and CheckKitting walk Utility.saleItemCollection and stop at the first failing
 * line. For that line they store its index and a new SaleItem built from it in
 * Utility.temp_selectedItemIndex and Utility.temp_selectedItem, push a Lot_Serial_TabbedPage and
 * return false. Deleting a line updates the shared added and removed collections. A scanned string
 * is tried as a promotion first and loaded as an item otherwise, and quotation lines are merged
 * into Utility.addedItemCollection.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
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
using ZXing;

namespace SalesAnywhere.Views.OE
{
    public partial class CustomerItem : CustContentPage
    {
        #region Methods

        /// <summary>
        /// Picks Utility.nextPostDocType from the current document type and the picker text. For
        /// example, with currentDocType -1, a non-quote currentType and the picker showing
        /// sale_picker_os, the result is SALE_STAGE_SHIPMENT. A currentDocType matching no branch
        /// leaves the previous value in place.
        /// </summary>
        void setStage(object sender, EventArgs e)
        {
            if (Sale.currentDocType == -1)
            {
                if (Utility.currentType != Utility.SALE_TYPE_QUOTE)
                {
                    // Any picker text other than the two order texts falls through to the invoice
                    // stage.
                    if (picker.SelectedItem.ToString() == StringResources.sale_picker_o)
                        Utility.nextPostDocType = Utility.SALE_STAGE_ORDER;
                    else if (picker.SelectedItem.ToString() == StringResources.sale_picker_os)
                        Utility.nextPostDocType = Utility.SALE_STAGE_SHIPMENT;
                    else
                        Utility.nextPostDocType = Utility.SALE_STAGE_INVOICE;
                }
                else if (Utility.currentType == Utility.SALE_TYPE_QUOTE)
                {
                    // A quote-type sale always targets the quotation stage here, whatever the
                    // picker shows.
                    Utility.nextPostDocType = Utility.SALE_STAGE_QUOTATION;
                }
            }
            else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
            {
                // Shipment and invoice documents both move to INQ_STAGE_INVOICE, so the picker is
                // not read for them.
                Utility.nextPostDocType = Utility.INQ_STAGE_INVOICE;
            }
            else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
            {
                Utility.nextPostDocType = Utility.INQ_STAGE_INVOICE;
            }
            else if (Sale.currentDocType == Utility.SALE_STAGE_ORDER)
            {
                // If the picker text matches neither shipment text, nextPostDocType keeps whatever
                // value it had before.
                if (picker.SelectedItem.ToString() == StringResources.sale_picker_s)
                    Utility.nextPostDocType = Utility.INQ_STAGE_SHIP;
                else if (picker.SelectedItem.ToString() == StringResources.sale_picker_si)
                    Utility.nextPostDocType = Utility.INQ_STAGE_SHIP_INVOICE;
            }
            else if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
            {
                // Converting a quotation uses the same picker texts as the -1 branch, but maps
                // them to INQ stages.
                if (picker.SelectedItem.ToString() == StringResources.sale_picker_o)
                    Utility.nextPostDocType = Utility.INQ_STAGE_ORDER;
                else if (picker.SelectedItem.ToString() == StringResources.sale_picker_os)
                    Utility.nextPostDocType = Utility.INQ_STAGE_SHIP;
                else
                    Utility.nextPostDocType = Utility.INQ_STAGE_SHIP_INVOICE;

                // Converting a quotation also forces currentType to quote, so later checks of
                // currentType see a quote sale.
                Utility.currentType = Utility.SALE_TYPE_QUOTE;
            }

            // Commit quantities survive only in two cases: when the -1 branch targets
            // SALE_STAGE_ORDER, or when the document is already an order. In every other
            // combination, for example currentDocType SHIPMENT, quantityCommit is set to 0 on
            // every line.
            if (!(Sale.currentDocType == -1 && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER)
                && Sale.currentDocType != Utility.SALE_STAGE_ORDER)
            {
                foreach (SaleItem item in Utility.saleItemCollection)
                {
                    item.quantityCommit = 0;
                }
            }

            // The button label and the display refreshes run after every branch, including the
            // ones that leave nextPostDocType unchanged.
            RightCommitButton.Text = StringResources.lbl_commitAll;
            ReloadCustDisplay();
            SetDocDiscountLbl();
            SetDocDetailFeildsVisbleAndEnable();
        }

        /// <summary>
        /// Returns true when the stage needs no serial or lot check, or when every line passes.
        /// Otherwise it opens the editor for the first failing line and returns false, so it has to
        /// be called again once that line is fixed.
        /// </summary>
        private async Task<bool> CheckSerialAndLot()
        {
            bool result = true;

            //check if serial and lot number is valid
            if ((Sale.currentDocType == -1 && (Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT || Utility.nextPostDocType == Utility.SALE_STAGE_INVOICE))
                || (Sale.currentDocType != -1 && (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE) && !Sale.isEdit)
                || (Sale.currentDocType == -1 && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER)
                || (Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit))
            {
                // i is the position of the current item in Utility.saleItemCollection, used to
                // sort and copy that exact entry. It is incremented only when a line passes.
                int i = 0;
                SaleItem tempItem;

                if ((Sale.currentDocType == -1 && (Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT || Utility.nextPostDocType == Utility.SALE_STAGE_INVOICE))
                    || (Sale.currentDocType != -1 && (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE) && !Sale.isEdit))
                {
                    foreach (SaleItem item in Utility.saleItemCollection)
                    {
                        tempItem = item;
                        // A line fails when its serial count differs from quantity times
                        // convertFactor, or, if it has lots, when lotTotal differs from that
                        // product. Example: quantity 2 with convertFactor 12 needs exactly 24
                        // serials.
                        if ((tempItem.serialNo == null
                                || tempItem.serialNo.Count != (tempItem.quantity * tempItem.convertFactor))
                                || (tempItem.lotTotal != (tempItem.quantity * tempItem.convertFactor)
                                && tempItem.hasLot))
                        {
                            if (tempItem.serialNo == null
                                || tempItem.serialNo.Count != (tempItem.quantity * tempItem.convertFactor))
                            {
                                // A serial mismatch blocks posting only for items that have
                                // serials; otherwise control falls through to the lot check for
                                // the same line.
                                if (tempItem.hasSerial)
                                {
                                    await DisplayAlert(StringResources.prompt_message, StringResources.err_serialNotMatch, StringResources.prompt_ok);
                                    Utility.temp_selectedItemIndex = i;
                                    // The stored serial and lot lists are sorted in place before
                                    // the copy is made, so the copy carries the sorted order.
                                    if (Utility.saleItemCollection[i].serialNo != null && Utility.saleItemCollection[i].serialNo.Count > 0)
                                    {
                                        Utility.saleItemCollection[i].serialNo = Utility.saleItemCollection[i].serialNo.OrderBy(o => o).ToList();
                                    }
                                    if (Utility.saleItemCollection[i].lotNo.Count > 0)
                                    {
                                        Utility.saleItemCollection[i].lotNo = Utility.saleItemCollection[i].lotNo.OrderBy(o => o.lot).ToList();
                                    }
                                    Utility.temp_selectedItem = new SaleItem(Utility.saleItemCollection[i]);

                                    // The second page argument is 1 when the item has no lots and
                                    // -1 when it has both lots and serials.
                                    if (!tempItem.hasLot)
                                        await Navigation.PushAsync(new Lot_Serial_TabbedPage(1, 1));
                                    else
                                        await Navigation.PushAsync(new Lot_Serial_TabbedPage(1, -1));

                                    // Stops at the first failing line; later lines are not
                                    // examined until the check runs again.
                                    return false;
                                }
                            }

                            if (tempItem.lotTotal != (tempItem.quantity * tempItem.convertFactor)
                                && tempItem.hasLot)
                            {
                                // The lot branch mirrors the serial branch, but uses page
                                // arguments 2 with 2, or 2 with -1 when the item also has serials.
                                await DisplayAlert(StringResources.prompt_message, StringResources.err_lotNotMatch, StringResources.prompt_ok);
                                Utility.temp_selectedItemIndex = i;
                                if (Utility.saleItemCollection[i].serialNo.Count > 0)
                                {
                                    Utility.saleItemCollection[i].serialNo = Utility.saleItemCollection[i].serialNo.OrderBy(o => o).ToList();
                                }
                                if (Utility.saleItemCollection[i].lotNo.Count > 0)
                                {
                                    Utility.saleItemCollection[i].lotNo = Utility.saleItemCollection[i].lotNo.OrderBy(o => o.lot).ToList();
                                }
                                Utility.temp_selectedItem = new SaleItem(Utility.saleItemCollection[i]);

                                if (!tempItem.hasSerial)
                                    await Navigation.PushAsync(new Lot_Serial_TabbedPage(2, 2));
                                else
                                    await Navigation.PushAsync(new Lot_Serial_TabbedPage(2, -1));

                                return false;
                            }
                        }
                        i++;
                    }
                }

                // For orders, only over-allocation fails; fewer serials or lots than needed pass.
                // Example: quantity 3 with convertFactor 1 passes with 2 serials and fails with 4.
                if (Sale.currentDocType == -1 && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER
                    || Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit)
                {
                    foreach (SaleItem item in Utility.saleItemCollection)
                    {
                        tempItem = item;
                        // The serial test runs before the lot test, so a line failing both opens
                        // the serial view.
                        if (tempItem.hasSerial && tempItem.serialNo.Count > (tempItem.quantity * tempItem.convertFactor))
                        {
                            await DisplayAlert(StringResources.prompt_message, StringResources.err_serialNotMatch, StringResources.prompt_ok);
                            Utility.temp_selectedItemIndex = i;
                            if (Utility.saleItemCollection[i].serialNo.Count > 0)
                            {
                                Utility.saleItemCollection[i].serialNo = Utility.saleItemCollection[i].serialNo.OrderBy(o => o).ToList();
                            }
                            if (Utility.saleItemCollection[i].lotNo.Count > 0)
                            {
                                Utility.saleItemCollection[i].lotNo = Utility.saleItemCollection[i].lotNo.OrderBy(o => o.lot).ToList();
                            }
                            Utility.temp_selectedItem = new SaleItem(Utility.saleItemCollection[i]);

                            if (!tempItem.hasLot)
                                await Navigation.PushAsync(new Lot_Serial_TabbedPage(1, 1));
                            else
                                await Navigation.PushAsync(new Lot_Serial_TabbedPage(1, -1));

                            return false;
                        }

                        if (tempItem.hasLot && tempItem.lotTotal > (tempItem.quantity * tempItem.convertFactor))
                        {
                            await DisplayAlert(StringResources.prompt_message, StringResources.err_lotNotMatch, StringResources.prompt_ok);
                            Utility.temp_selectedItemIndex = i;
                            if (Utility.saleItemCollection[i].serialNo.Count > 0)
                            {
                                Utility.saleItemCollection[i].serialNo = Utility.saleItemCollection[i].serialNo.OrderBy(o => o).ToList();
                            }
                            if (Utility.saleItemCollection[i].lotNo.Count > 0)
                            {
                                Utility.saleItemCollection[i].lotNo = Utility.saleItemCollection[i].lotNo.OrderBy(o => o.lot).ToList();
                            }
                            Utility.temp_selectedItem = new SaleItem(Utility.saleItemCollection[i]);

                            if (!tempItem.hasSerial)
                                await Navigation.PushAsync(new Lot_Serial_TabbedPage(2, 2));
                            else
                                await Navigation.PushAsync(new Lot_Serial_TabbedPage(2, -1));

                            return false;
                        }
                        i++;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Requires a non-empty KittingNo on every kitting item. The first line without one is
        /// sorted, copied and opened with page arguments 0 and 3, and the method returns false.
        /// </summary>
        private async Task<bool> CheckKitting()
        {
            bool result = true;
            int i = 0;
            foreach (SaleItem item in Utility.saleItemCollection)
            {
                if (item.IsKittingItem && string.IsNullOrEmpty(item.KittingNo))
                {
                    await DisplayAlert(StringResources.prompt_message, StringResources.err_kittingNoMissing, StringResources.prompt_ok);
                    Utility.temp_selectedItemIndex = i;
                    // The same sort-then-copy steps as in CheckSerialAndLot, so the editor
                    // receives ordered serial and lot lists.
                    if (Utility.saleItemCollection[i].serialNo.Count > 0)
                    {
                        Utility.saleItemCollection[i].serialNo = Utility.saleItemCollection[i].serialNo.OrderBy(o => o).ToList();
                    }
                    if (Utility.saleItemCollection[i].lotNo.Count > 0)
                    {
                        Utility.saleItemCollection[i].lotNo = Utility.saleItemCollection[i].lotNo.OrderBy(o => o.lot).ToList();
                    }
                    Utility.temp_selectedItem = new SaleItem(Utility.saleItemCollection[i]);

                    await Navigation.PushAsync(new Lot_Serial_TabbedPage(0, 3));
                    return false;
                }
                i++;
            }
            return result;
        }

        //Delete and Detail

        public async void OnDelete(object sender, EventArgs e)
        {
            progress.On();
            await Task.Delay(0);
            MenuItem mi = ((MenuItem)sender);
            SaleItem item = (SaleItem)mi.CommandParameter;

            try
            {
                // Lines with itemType "1" can only be deleted by a user who has access to their
                // location; the location is trimmed before it is compared.
                if (item.itemType == "1"
                    && !WS.CanAccessLocation.Contains(item.location.Trim()))
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_cantDeleteLineNoLocationAccessRight, StringResources.prompt_ok);
                    return;
                }

                // Because && binds tighter than ||, the second group reads as shipment-to-invoice,
                // or payment-only, or view-only. In these modes, and when moving an order to
                // shipment, only lines with lineNo "-1" can be deleted.
                if ((Sale.currentDocType == Utility.SALE_STAGE_ORDER
                    && (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP
                    || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE))
                    ||
                    (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT
                    && Utility.nextPostDocType == Utility.INQ_STAGE_INVOICE
                    || isPaymentOnly || isViewOnly))
                {
                    if (item.lineNo != "-1")
                    {
                        await DisplayAlert(StringResources.prompt_error, StringResources.err_cantDeleteItemForOrderToShipAndShipToInvAndPayOnly, StringResources.prompt_ok);
                        return;
                    }
                }

                // Once the invoice has a shipNo, lines that have a lineNo other than "-1" stay
                // locked.
                if (Sale.invoice != null
                    && !string.IsNullOrEmpty(Sale.invoice.shipNo) && item.lineNo != "-1")
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_cantDeleteItemForOrderShippedSomeItem, StringResources.prompt_ok);
                    return;
                }

                // With both accept and cancel buttons, DisplayAlert returns true only on OK; the
                // line is deleted only then.
                if (await DisplayAlert(StringResources.prompt_message, string.Format(StringResources.msg_DeleteItemLine, item.itemNo), StringResources.prompt_ok, StringResources.prompt_cancel))
                {
                    DeleteItemLine(item);
                }

                // Every early return and any exception still go through finally, which always
                // turns off progress and resets the toolbar.
                return;
            }
            catch
            { return; }
            finally
            { progress.Off(); ResetToolBarItems(); }
        }

        /// <summary>
        /// Calls ClearSpecificLot for each lot with its quantity and ClearSpecificSerial for each
        /// serial before removing the line. If the collection becomes empty, the document discount
        /// percent and amount are zeroed and the summary is refreshed.
        /// </summary>
        private void DeleteItemLine(SaleItem saleItem)
        {
            SaleItem item = saleItem;

            if (item.hasLot && item.lotNo.Count > 0)
            {
                foreach (LotItem lot in item.lotNo)
                {
                    Utility.ClearSpecificLot(item.itemNo, item.location, lot.lot, lot.quantity);
                }
            }

            if (item.hasSerial && item.serialNo.Count > 0)
            {
                foreach (string serial in item.serialNo)
                {
                    Utility.ClearSpecificSerial(serial, item.itemNo, item.location);
                }
            }

            Utility.saleItemCollection.Remove(item);
            if (Utility.saleItemCollection.Count == 0)
            {
                Sale.docDiscPer = 0;
                Sale.docDiscAmt = 0;
                refreshsummary();
            }

            // For an existing document, a line that matches an entry in addedItemCollection by
            // itemNo, location and uom removes only the first such entry. Otherwise, a line with
            // an ordUniq or a lineNo other than "-1" is recorded in removedItemCollection. A line
            // that matches neither case is not tracked.
            if (Sale.currentDocType != -1)
            {
                int indx = Utility.addedItemCollection.IndexOf(
                                            Utility.addedItemCollection.Where(x =>
                                                x.itemNo.Equals(item.itemNo) &&
                                                x.location.Equals(item.location) &&
                                                x.uom.Equals(item.uom)).FirstOrDefault());

                // When nothing matches, FirstOrDefault yields null and the index check fails, so
                // control moves on to the removed-items branch.
                if (indx >= 0)
                {
                    Utility.addedItemCollection.RemoveAt(indx);
                }
                else if (!string.IsNullOrEmpty(item.ordUniq)
                    || item.lineNo != "-1")
                {
                    Utility.removedItemCollection.Add(item);
                }
            }

            Sale.hasEdit = true;

            // OnAppearing is called directly so the page rebuilds from the updated collections.
            OnAppearing();
        }

        /// <summary>
        /// Opens ItemDetailPage with the line's itemNo and description. Lines with itemType "2" are
        /// refused with an error, and progress is turned off on both paths.
        /// </summary>
        public async void OnDetail(object sender, EventArgs e)
        {
            progress.On();

            MenuItem mi = ((MenuItem)sender);
            SaleItem item = (SaleItem)mi.CommandParameter;

            if (item.itemType.Equals("2"))
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_detailMiscellaneous, StringResources.prompt_ok);
                progress.Off();
                return;
            }

            await Navigation.PushAsync(new ItemDetailPage(item.itemNo, item.description));

            progress.Off();
        }

        #endregion Methods

        #region Event

        private void BtnDocScanClicked(object sender, EventArgs e)
        {
            // Starts a document scan through Docscanner.
            Docscanner.Scan();
        }

        /// <summary>
        /// scanProcessing stays true until the promotion or item handling finishes. The flag is
        /// cleared in finally, so it is reset even when the promotion lookup fails.
        /// </summary>
        private async void Scanner_ScanResult(object sender, ScannerEventArgs e)
        {
            scanProcessing = true;
            string scannedString;

            ScannedData scanData = new ScannedData(e.Result);
            scannedString = scanData.Data;

            bool isPromotion = false;
            try
            {
                // If GetPromotion or the popup push throws, isPromotion stays false and the
                // exception is swallowed, so the same string is then loaded as an item.
                Promotion promotion = await Utility.GetPromotion(scannedString);
                await PopupNavigation.Instance.PushAsync(new PromotionPopupPage(promotion, this), true);
                isPromotion = true;
            }
            catch (Exception) { }
            finally
            {
                if (!isPromotion)
                {
                    await LoadScanningItem(scannedString, false);
                }
                scanProcessing = false;
                progress.Off();
            }
        }

        /// <summary>
        /// Loads the quotation numbered DocNo with transaction type 3 and merges its lines into the
        /// current sale. Every line's location is overwritten with the default location before the
        /// location rights check.
        /// </summary>
        public async Task LoadScanningQuotation(string DocNo)
        {
            try
            {
                progress.On();
                InvoiceInfo returnedInfo = await WS.GetCusAndOECommentInvoiceInfoWithTRANTP(DocNo, 3, string.Empty, false, WS.currentCompanyName, WS.currentDBID);

                foreach(SaleItem item in returnedInfo.saleItems)
                {
                    item.location = Utility.defaultLocation;
                }

                // If any line fails the location rights check, cancelling returns at once.
                // Accepting drops the lines whose location is not in CanAccessLocation, iterating
                // over a ToList snapshot so the list can be changed inside the loop.
                if (!Utility.CheckDtlLocationsRight(returnedInfo.saleItems))
                {
                    if (!await DisplayAlert(StringResources.prompt_warn, StringResources.warn_ItemLineLocationRightNotLoadLine, StringResources.prompt_ok, StringResources.prompt_cancel))
                    {
                        // This return skips the OnAppearing call after the try block, but finally
                        // still turns progress off.
                        return;
                    }

                    foreach (SaleItem item in returnedInfo.saleItems.ToList())
                    {
                        if (!WS.CanAccessLocation.Contains(item.location))
                        {
                            returnedInfo.saleItems.Remove(item);
                        }
                    }
                }

                await Utility.PrepareDocumentInfo(returnedInfo, true);

                List<SaleItem> itemsWithPromotionApplied = returnedInfo.saleItems;

                // Each line is tagged with Utility.LastPromotion, takes its current quantity as
                // MinQtyForPromotion, and has its location reset to the default again after
                // PrepareDocumentInfo.
                itemsWithPromotionApplied.ForEach(a => 
                {
                    a.UsedPromotion = Utility.LastPromotion;
                    a.MinQtyForPromotion = a.quantity;
                    a.location = Utility.defaultLocation;

                });

                List<SaleItem> existingList = null;
                // Lines whose itemNo already appears in saleItemCollection with the same promotion
                // ID are collected in existingList and taken out of the new lines. Those existing
                // lines are re-priced instead of duplicated.
                IEnumerable<SaleItem> test = itemsWithPromotionApplied.Where(a => Utility.saleItemCollection.Where(b => b.itemNo == a.itemNo && b.UsedPromotion != null && b.UsedPromotion.ID == a.UsedPromotion.ID).Any());
                if (test.Any())
                {
                    existingList = test.ToList();
                }

                itemsWithPromotionApplied.RemoveAll(a=>Utility.saleItemCollection.Where(b => b.itemNo == a.itemNo && b.UsedPromotion != null && b.UsedPromotion.ID == a.UsedPromotion.ID).Any());

                // Only the remaining new lines get stock info, are marked isNew and are added to
                // addedItemCollection, and each one sets hasEdit.
                foreach (SaleItem item in itemsWithPromotionApplied)
                {
                    await Utility.AddStockInfo(item.itemNo);
                    item.isNew = true;
                    Utility.addedItemCollection.Add(item);
                    Sale.hasEdit = true;
                }

                if(existingList != null)
                {
                    // For every existing line that matches an item in existingList and has
                    // UsedPromotionExists, LoadPrice is called again with the current sale type
                    // and customer.
                    foreach (var item in Utility.saleItemCollection)
                    {
                        foreach(var b in existingList)
                        {
                            if (item.itemNo==b.itemNo && item.UsedPromotionExists)
                            {
                                await item.LoadPrice(Utility.currentType, Utility.selectedCustomer, true);
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                progress.Off();
            }

            // This call sits after the try block, so it runs after a swallowed exception but not
            // after the cancel return.
            OnAppearing();
        }
        #endregion Event
    }
}
