/*
 * Handles cancelling an item edit, checking stock and committed quantities against a location, and
 * changing a line's price list on the edit page. The page works on a working copy,
 * Utility.temp_selectedItem, while Utility.saleItemCollection[selectedItemIndex] holds the stored
 * line; cancel uses the difference between them to restore serial and lot cache assignments before
 * popping the page. The stock checks read cached per-item stock rows, fetching them with
 * Utility.AddStockInfo when the cache has none, and compare the trimmed location's available
 * quantity with the requested amount. Two of them add other committed amounts from
 * QtyAndCommitQtyNotIncludedThis, which is loaded on the first call that needs it and then reused.
 * Each check also writes its parsed figure to the qtyInLocation field. The price list handler
 * reloads the price, may ask to drop line or document discounts, reverts the snapshot if the user
 * declines, and then recomputes the discount amount and line amount.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Model.Class;
using System.Threading.Tasks;
using System.Linq;

namespace SalesAnywhere.Views.OE
{
    public partial class EditItem : ContentPage
    {
        /// <summary>
        /// Returns true at the first field that differs and false only if every check passes, since
        /// anyChanged is never set. Serial and lot lists are compared without regard to order:
        /// {A,B} against {B,A} has equal counts and every element contained, so it counts as
        /// unchanged.
        /// </summary>
        bool CompareHaveAnythingChanged(SaleItem itemA, SaleItem itemB)
        {
            bool anyChanged = false;

            // The kitting number is compared only when both lines are kitting items, so a
            // difference in kitting status alone is not caught here.
            if (itemA.IsKittingItem && itemB.IsKittingItem && itemA.KittingNo != itemB.KittingNo)
                return true;

            if (itemA.location != itemB.location)
                return true;

            if (itemA.uom != itemB.uom)
                return true;

            if (itemA.puom != itemB.puom)
                return true;

            if (itemA.quantity != itemB.quantity)
                return true;

            if (itemA.quantityCommit != itemB.quantityCommit)
                return true;

            if (itemA.unitPrice != itemB.unitPrice)
                return true;

            if (itemA.LinePriceList != itemB.LinePriceList)
                return true;

            if (itemA.discount != itemB.discount)
                return true;

            if (itemA.discountAmt != itemB.discountAmt)
                return true;

            if (itemA.amount != itemB.amount)
                return true;

            if (itemA.lineExpectedShipDate != itemB.lineExpectedShipDate)
                return true;

            if (itemA.comment != itemB.comment)
                return true;

            if (itemA.lineShipVia != itemB.lineShipVia)
                return true;

            // Serials are compared only when both lines track serials, and lots likewise below; if
            // only one side has them, no difference is reported from these lists.
            if (itemA.hasSerial && itemB.hasSerial)
            {
                if (itemA.serialNo.Count != itemB.serialNo.Count || !itemA.serialNo.All(itemB.serialNo.Contains))
                    return true;
            }

            if (itemA.hasLot && itemB.hasLot)
            {
                if (itemA.lotNo.Count != itemB.lotNo.Count || !itemA.lotNo.All(itemB.lotNo.Contains))
                    return true;
            }

            return anyChanged;
        }

        /// <summary>
        /// Routes the hardware back button through the same confirm-and-restore path as the Cancel
        /// button. Returning true marks the press as handled, so the page is popped only by
        /// CANCEL_Button_Clicked after the user confirms.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            CANCEL_Button_Clicked(null, null);

            return true;
        }

        private async void CANCEL_Button_Clicked(object sender, EventArgs e)
        {
            // A new sale (currentDocType -1) whose next posting stage is invoice or shipment.
            bool sale_invoiceOrShipment = (Utility.nextPostDocType == Utility.SALE_STAGE_INVOICE || Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT) && Sale.currentDocType == -1;
            // An inquiry document moving to invoice, ship-and-invoice or ship, where the current
            // document is neither a shipment nor an invoice.
            bool docInq_invoiceOrShipmentFromOrderOrQuotation = (Utility.nextPostDocType == Utility.INQ_STAGE_INVOICE || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP) && Sale.currentDocType != Utility.SALE_STAGE_SHIPMENT && !(Sale.currentDocType == Utility.SALE_STAGE_INVOICE); 


            if (await DisplayAlert(StringResources.prompt_warn, StringResources.prompt_cancelEdit, StringResources.prompt_yes, StringResources.prompt_no))
            {
                // Only in these two flows are serial and lot assignments kept in the caches, so
                // only here must they be put back to match the stored line.
                if (sale_invoiceOrShipment || docInq_invoiceOrShipmentFromOrderOrQuotation)
                {
                    // Clearing the working copy's serials must come before re-adding the stored
                    // line's serials; in the reverse order, a serial present in both lists would
                    // be added and then cleared, leaving it unassigned.
                    if (!Utility.saleItemCollection[selectedItemIndex].serialNo.Equals(Utility.temp_selectedItem.serialNo))
                    {
                        foreach (var item in Utility.temp_selectedItem.serialNo)
                        {
                            Utility.ClearSpecificSerial(item, Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location);
                        }

                        foreach (var item in Utility.saleItemCollection[selectedItemIndex].serialNo)
                        {
                            Utility.AddToSerialAssignedCacheDictionary(item, Utility.saleItemCollection[selectedItemIndex].itemNo, Utility.saleItemCollection[selectedItemIndex].location);
                        }
                    }

                    // Same restore for lots, except that each lot carries a quantity that is both
                    // released and re-reserved.
                    if (!Utility.saleItemCollection[selectedItemIndex].lotNo.Equals(Utility.temp_selectedItem.lotNo))
                    {
                        foreach (var item in Utility.temp_selectedItem.lotNo)
                        {
                            Utility.ClearSpecificLot(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, item.lot, item.quantity);
                        }
                        foreach (var item in Utility.saleItemCollection[selectedItemIndex].lotNo)
                        {
                            Utility.AddTolotAssignedCacheDictionary(item.lot, Utility.saleItemCollection[selectedItemIndex].location, item.quantity, Utility.saleItemCollection[selectedItemIndex].itemNo);
                        }
                    }
                }
                // The page is popped only when the user answers yes; answering no leaves the edit
                // open with no cache changes.
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Checks whether a location can supply the requested quantity on top of what other
        /// documents have taken. New-sale orders or quotations, inquiry-to-order and any edit skip
        /// the check and report success with zero. Otherwise it fails when available &lt; quantity
        /// + other quantity: available 10, requested 4, other 7 gives 10 &lt; 11, so (false, 10).
        /// </summary>
        public async Task<Tuple<bool, decimal>> HasEnoughQtyInLocation(string itemNo, string location, decimal quantity)
        {
            try
            {
                if ((Sale.currentDocType == -1 && (Utility.nextPostDocType == Utility.SALE_STAGE_ORDER || Utility.nextPostDocType == Utility.SALE_STAGE_QUOTATION))
                    || (Sale.currentDocType != -1 && Utility.nextPostDocType == Utility.INQ_STAGE_ORDER)
                    || Sale.isEdit
                    ) //if from or order to order, ignore checking qty
                {
                    return new Tuple<bool, decimal>(true, 0.00M);
                }
            
                

                var result = Utility.GetStockInfo(itemNo);
                // An empty result means the item is not in the stock cache, so it is fetched and
                // read again; if the fetch still yields nothing, the location resolves to zero
                // below.
                if (result.Count == 0)//this itemNo no longer stored in qty cache
                {
                    await Utility.AddStockInfo(itemNo);
                    result = Utility.GetStockInfo(itemNo);
                }
                 
                // The location comparison trims both sides. FirstOrDefault returns null when the
                // location is missing from the stock info, and the quantity is then taken as zero.
                qtyInLocation = decimal.Parse(result.Where(x => x.location.Trim().Equals(location.Trim())).FirstOrDefault()?.available_quantity ?? "0");


                //get max qty which not include real time this commit qty
                if(QtyAndCommitQtyNotIncludedThis == null)
                {
                    // Loaded once per page and then reused, so later checks do not see commitments
                    // that change while the page is open.
                    QtyAndCommitQtyNotIncludedThis = await GetQtyAndCommitQtyNotIncludedThis();
                }

                // With no matching itemNo and location entry nothing extra is added, and the check
                // is against available quantity alone.
                if (qtyInLocation < quantity + (decimal)(QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == itemNo && x.location == location).ToList().Count == 0 ? 0.00 :    //if all docs are postted, no need to all commit qty anymore
                                                     (QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == itemNo && x.location == location).First().quantity)))
                {
                    return new Tuple<bool, decimal>(false, qtyInLocation);
                }
                else
                {
                    return new Tuple<bool, decimal>(true, qtyInLocation);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Simpler overload with no doc-type shortcut and no other documents' commitments. It fails
        /// when nothing is available or when available &lt; quantity − qtycommitted: available 3,
        /// quantity 5, committed 2 gives 3 &lt; 3 false, so (true, 3). With available 0 it fails
        /// even if quantity does not exceed the committed amount.
        /// </summary>
        public async Task<Tuple<bool, decimal>> HasEnoughQtyInLocation(string itemNo, string location, decimal quantity, decimal qtycommitted)
        {
            try
            {
                var result = Utility.GetStockInfo(itemNo);
                if (result.Count == 0)//this itemNo no longer stored in qty cache
                {
                    await Utility.AddStockInfo(itemNo);
                    result = Utility.GetStockInfo(itemNo);
                }
                qtyInLocation = decimal.Parse(result.Where(x => x.location.Trim().Equals(location.Trim())).FirstOrDefault()?.available_quantity ?? "0");

                if (qtyInLocation <= 0 || qtyInLocation < quantity - qtycommitted)
                {
                    return new Tuple<bool, decimal>(false, qtyInLocation);
                }
                else
                {
                    return new Tuple<bool, decimal>(true, qtyInLocation);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Checks a committed quantity against the location, using the quantityCommit of other
        /// documents rather than their quantity. When the CommitQuantity control is disabled there
        /// is nothing to commit, so it reports success with zero.
        /// </summary>
        public async Task<Tuple<bool, decimal>> HasEnoughCommitQtyInLocation(string itemNo, string location, decimal quantity, string originalLoc, decimal originalqty)
        {
            try
            {
                if (!CommitQuantity.IsEnabled)
                {
                    return new Tuple<bool, decimal>(true, 0.00M);
                }

                var result = Utility.GetStockInfo(itemNo);
                if (result.Count == 0)//this itemNo no longer stored in qty cache
                {
                    await Utility.AddStockInfo(itemNo);
                    result = Utility.GetStockInfo(itemNo);
                }
                qtyInLocation = decimal.Parse(result.Where(x => x.location.Trim().Equals(location.Trim())).FirstOrDefault()?.available_quantity ?? "0");

                //get max qty which not include real time this commit qty
                if (QtyAndCommitQtyNotIncludedThis == null)
                {
                    QtyAndCommitQtyNotIncludedThis = await GetQtyAndCommitQtyNotIncludedThis();
                }

                //Current open doc exist gap between RT qty table and data memory
                //bcz if open doc not posted yet, mobile will get the comqty, unless posted 
                if (Sale.currentDocType != -1 && Sale.isEdit && Sale.invoice != null && Sale.invoice.postFlag == 0)
                {
                    //only adjust original location qty status, others should retain RT result
                    if (!string.IsNullOrEmpty(originalLoc) && location == originalLoc)
                    {
                        // Applies only when editing an existing unposted document at its original
                        // location: originalqty is subtracted because that document's own
                        // commitment is already reflected in the figures. Example: available 5,
                        // new 6, original 3, others 1 gives 6 − 3 + 1 = 4, and 5 < 4 is false, so
                        // it passes.
                        if (qtyInLocation < quantity - originalqty + (decimal)(QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == itemNo && x.location == location).ToList().Count == 0 ? 0.00 :    //if all docs are postted, no need to all commit qty anymore
                                                     (QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == itemNo && x.location == location).First().quantityCommit)))
                        {
                            //edit from no commit qty to comit qty
                            if (quantity > 0)
                            {
                                // A shortfall fails only for a positive commit quantity; zero or
                                // less always passes, so a line can drop its commitment without
                                // enough stock.
                                return new Tuple<bool, decimal>(false, qtyInLocation);
                            }
                            else
                            {
                                return new Tuple<bool, decimal>(true, qtyInLocation);
                            }
                        }
                        else
                        {
                            return new Tuple<bool, decimal>(true, qtyInLocation);
                        }
                    }
                }

                // Any other location, or a new or posted document, counts the full quantity:
                // available 4, quantity 3, others committed 2 gives 4 < 5, so a positive quantity
                // fails.
                if (qtyInLocation < quantity + (decimal)(QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == itemNo && x.location == location).ToList().Count == 0 ? 0.00 :    //if all docs are postted, no need to all commit qty anymore
                                                    (QtyAndCommitQtyNotIncludedThis.Where(x => x.itemNo == itemNo && x.location == location).First().quantityCommit)))
                {

                    //edit from no commit qty to comit qty
                    if (quantity > 0)
                    {
                        return new Tuple<bool, decimal>(false, qtyInLocation);
                    }
                    else
                    {
                        return new Tuple<bool, decimal>(true, qtyInLocation);
                    }
                }
                else
                {
                    return new Tuple<bool, decimal>(true, qtyInLocation);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The progress indicator covers only the push of the detail page and goes off once
        /// navigation completes, not when that page closes.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            progress.On();
            await Navigation.PushAsync(new ItemDetailPage(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.description));
            progress.Off();
        }

        /// <summary>
        /// Applies a new price list to the working copy, asks about discounts under certain
        /// customizations, and recomputes the amounts whether or not an error occurred.
        /// </summary>
        private async void PriceListPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            progress.On();
            // Unhooked for the duration because reverting sets PriceListPicker.SelectedItem, which
            // would otherwise re-enter this handler; it is rehooked just before the progress
            // indicator is turned off.
            PriceListPicker.SelectedIndexChanged -= PriceListPicker_SelectedIndexChanged;
            // Snapshot of every price-related field that LoadPrice may change, so a declined
            // prompt can restore the line exactly.
            var org_puom = Utility.temp_selectedItem.puom;
            var org_unitPrice = Utility.temp_selectedItem.unitPrice;
            var org_LinePriceList = Utility.temp_selectedItem.LinePriceList;
            var org_convertFactor = Utility.temp_selectedItem.convertFactor;
            var org_editUnitPrice = Utility.temp_selectedItem.editUnitPrice;
            var org_pricelistDisper = Utility.temp_selectedItem.pricelistDisper;

            Utility.temp_selectedItem.LinePriceList = PriceListPicker.SelectedItem.ToString().Trim();
            Utility.temp_selectedItem.editUnitPrice = false;

            // Captured before LoadPrice so the prompts compare against the discount the user had,
            // not one recomputed with the new price.
            double org_Discount = Convert.ToDouble(Utility.temp_selectedItem.discount);
            try
            {
                await Utility.temp_selectedItem.LoadPrice(Utility.currentType, Utility.selectedCustomer, Utility.temp_selectedItem.UsedPromotionExists);

                // Discount prompts are shown only for these customizations and when WS.OENOCONST
                // is false; otherwise the new price is kept and discounts are left as they are.
                if (WS.customizations.Contains("BAASS") || WS.customizations.Contains("CREATIVE"))
                {
                    if (!WS.OENOCONST)
                    {
                        // Taken when the new price list carries its own discount percentage and a
                        // line or document discount exists, or when both a line and a document
                        // discount exist.
                        if ((Utility.temp_selectedItem.pricelistDisper != 0 && (org_Discount > 0 || Sale.docDiscPer > 0)) || (org_Discount > 0 && Sale.docDiscPer > 0))
                        {
                            if (org_Discount > 0)
                            {
                                // OK keeps the new price and zeroes the line discount; Cancel
                                // restores the snapshot, including the picker selection.
                                if (!await DisplayAlert(StringResources.prompt_warn, string.Format(StringResources.warn_changePriceListWillResetLineDistToZero, Utility.temp_selectedItem.unitPrice, Utility.temp_selectedItem.LinePriceList, Utility.temp_selectedItem.pricelistDisper), StringResources.prompt_ok, StringResources.prompt_cancel))
                                {
                                    Utility.temp_selectedItem.puom = org_puom;
                                    Utility.temp_selectedItem.unitPrice = org_unitPrice;
                                    Utility.temp_selectedItem.LinePriceList = org_LinePriceList;
                                    PriceListPicker.SelectedItem = Utility.temp_selectedItem.LinePriceList;
                                    Utility.temp_selectedItem.convertFactor = org_convertFactor;
                                    Utility.temp_selectedItem.editUnitPrice = org_editUnitPrice;
                                    Utility.temp_selectedItem.pricelistDisper = org_pricelistDisper;
                                }
                                else
                                {
                                    Utility.temp_selectedItem.discount = "0";
                                }
                            }
                            // Asked independently of the line-discount answer, so after a revert
                            // above the document discount prompt can still appear.
                            if (Sale.docDiscPer > 0)
                            {
                                if (await DisplayAlert(StringResources.prompt_warn, string.Format(StringResources.warn_changePriceListWillResetDocDistToZero, Utility.temp_selectedItem.unitPrice, Utility.temp_selectedItem.LinePriceList, Utility.temp_selectedItem.pricelistDisper), StringResources.prompt_ok, StringResources.prompt_cancel))
                                {
                                    // Only recorded in removeDocDisc; the document discount is not
                                    // changed here.
                                    removeDocDisc = true;
                                }
                                else
                                {
                                    Utility.temp_selectedItem.puom = org_puom;
                                    Utility.temp_selectedItem.unitPrice = org_unitPrice;
                                    Utility.temp_selectedItem.LinePriceList = org_LinePriceList;
                                    PriceListPicker.SelectedItem = Utility.temp_selectedItem.LinePriceList;
                                    Utility.temp_selectedItem.convertFactor = org_convertFactor;
                                    Utility.temp_selectedItem.editUnitPrice = org_editUnitPrice;
                                    Utility.temp_selectedItem.pricelistDisper = org_pricelistDisper;
                                }
                            }
                        }
                        else
                        {
                            // Without the conditions above, prompts appear only for discounts over
                            // the configured limits: a line discount of 15 with a limit of 10
                            // prompts, while 8 passes silently.
                            if (org_Discount > WS.OEITLDISTM || Convert.ToDouble(Sale.docDiscPer) > WS.OEDOCDISTM)
                            {
                                if (org_Discount > WS.OEITLDISTM)
                                {
                                    if (!await DisplayAlert(StringResources.prompt_warn, string.Format(StringResources.warn_LineDiscwillRemoveExceedlimit, org_Discount, WS.OEITLDISTM), StringResources.prompt_ok, StringResources.prompt_cancel))
                                    {
                                        Utility.temp_selectedItem.puom = org_puom;
                                        Utility.temp_selectedItem.unitPrice = org_unitPrice;
                                        Utility.temp_selectedItem.LinePriceList = org_LinePriceList;
                                        PriceListPicker.SelectedItem = Utility.temp_selectedItem.LinePriceList;
                                        Utility.temp_selectedItem.convertFactor = org_convertFactor;
                                        Utility.temp_selectedItem.editUnitPrice = org_editUnitPrice;
                                        Utility.temp_selectedItem.pricelistDisper = org_pricelistDisper;
                                    }
                                    else
                                    {
                                        Utility.temp_selectedItem.discount = "0";
                                    }
                                }
                                if (Convert.ToDouble(Sale.docDiscPer) > WS.OEDOCDISTM)
                                {
                                    if (await DisplayAlert(StringResources.prompt_warn, string.Format(StringResources.warn_DocDiscwillRemoveExceedlimit, Sale.docDiscPer, WS.OEDOCDISTM), StringResources.prompt_ok, StringResources.prompt_cancel))
                                    {
                                        removeDocDisc = true;
                                    }
                                    else
                                    {
                                        Utility.temp_selectedItem.puom = org_puom;
                                        Utility.temp_selectedItem.unitPrice = org_unitPrice;
                                        Utility.temp_selectedItem.LinePriceList = org_LinePriceList;
                                        PriceListPicker.SelectedItem = Utility.temp_selectedItem.LinePriceList;
                                        Utility.temp_selectedItem.convertFactor = org_convertFactor;
                                        Utility.temp_selectedItem.editUnitPrice = org_editUnitPrice;
                                        Utility.temp_selectedItem.pricelistDisper = org_pricelistDisper;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // After an error the recalculation below still runs on whatever state the item
                // reached.
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            Unit_Price.Text = Utility.temp_selectedItem.unitPrice.ToString();
            PUOM.Text = Utility.temp_selectedItem.puom;
            // Discount amount = gross × discount / 100, rounded to the customer's decimals:
            // quantity 2, price 10, convertFactor 1, puomConvertRatio 1 and discount 5 give 20 × 5
            // / 100 = 1.00.
            Utility.temp_selectedItem.discountAmt = Utility.GetFormatedNumber(Math.Round(Convert.ToDecimal(Utility.temp_selectedItem.quantity *
                                                       Utility.temp_selectedItem.unitPrice *
                                                       Utility.temp_selectedItem.convertFactor / Utility.temp_selectedItem.puomConvertRatio) *
                                                       Convert.ToDecimal(Utility.temp_selectedItem.discount) / 100, Convert.ToInt32(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero));

            // Line amount is the rounded gross less the discount amount; the example above gives
            // 20 − 1.00 = 19.00.
            Utility.temp_selectedItem.amount = Math.Round((Utility.temp_selectedItem.unitPrice *
                                                                Utility.temp_selectedItem.quantity *
                                                                Utility.temp_selectedItem.convertFactor) / Utility.temp_selectedItem.puomConvertRatio, Convert.ToInt32(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero) -
                                                                Convert.ToDouble(Utility.temp_selectedItem.discountAmt);
            Utility.temp_selectedItem.lineDisAmtOver = false;
            NeedtoCheckPrice = true;
            refreshAll();
            // Rehooked only after refreshAll, so control updates made during the refresh do not
            // re-trigger this handler.
            PriceListPicker.SelectedIndexChanged += new EventHandler(PriceListPicker_SelectedIndexChanged);
            progress.Off();
        }
    }
}
