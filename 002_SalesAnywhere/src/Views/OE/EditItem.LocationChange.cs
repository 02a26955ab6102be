/*
 * Handles a change of the stock location picker on the order-entry line editor and decides whether
 * the edited line may move to the newly chosen location. It asks for confirmation when serial or
 * lot selections would be lost, clears those selections, and then runs two stock checks, one on
 * committed quantity and one on line quantity, either for the item itself or for each component of
 * a kitting item. The line's location is written only when both checks pass, after which prices
 * and discounts may be reloaded and recalculated. All of this reads and writes the shared
 * Utility.temp_selectedItem, and the picker handler is detached for the whole run and reattached
 * at the end.
 */
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class EditItem : ContentPage
    {
        private async void LocationChanged(object sender, EventArgs e)
        {

            // The progress indicator is turned on here and turned off in the finally block, so it
            // is hidden again even when an exception escapes.
            progress.On();
            // The handler is detached so that resetting locationPicker.SelectedItem further down
            // does not fire this method again while it is still running; the finally block
            // reattaches it.
            locationPicker.SelectedIndexChanged -= LocationChanged;
            try
            {


            // Stays true unless the user is asked below and answers no, so items without serial or
            // lot tracking always proceed.
            bool answer = true;

            // The grouping is (serial item and serial allocation applies) or (lot item and lot
            // allocation applies). Allocation applies for sale invoices or shipments, for invoices
            // or shipments made from an order or quotation, or for new or edited orders when the
            // matching WS flag (SALCQTYORD for serials, LALCQTYORD for lots) is on.
            if (((Utility.temp_selectedItem.hasSerial))
                &&
                (sale_invoiceOrShipment || docInq_invoiceOrShipmentFromOrderOrQuotation || (newOredit_Order && WS.SALCQTYORD))
                ||
                (Utility.temp_selectedItem.hasLot &&
                (sale_invoiceOrShipment || docInq_invoiceOrShipmentFromOrderOrQuotation || (newOredit_Order && WS.LALCQTYORD))
                ))
            {
                // The prompt is shown only if lots or serials are already selected; with both
                // lists empty there is nothing to lose and the change goes ahead silently.
                if (Utility.temp_selectedItem.lotNo.Count != 0 || Utility.temp_selectedItem.serialNo.Count != 0)
                {
                    answer = await DisplayAlert(StringResources.prompt_warn, StringResources.prompt_changeLocation, StringResources.prompt_yes, StringResources.prompt_no);
                }
            }

            if (answer)
            {
                // The target location is trimmed for the stock checks, while the assignment
                // further down stores the raw list entry.
                string changeToLocation = Utility.temp_selectedItem.oeLocationList[locationPicker.SelectedIndex].Trim();
                // Each selected serial is released against the current location, which must still
                // be the old one here because the new location is only written after the stock
                // checks.
                if (Utility.temp_selectedItem.hasSerial)
                {
                    foreach (var sn in Utility.temp_selectedItem.serialNo)
                    {
                        Utility.ClearSpecificSerial(sn, Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location);
                    }

                    // A new empty list replaces the old one, so no serials stay selected for the
                    // new location.
                    Utility.temp_selectedItem.serialNo = new List<string>();

                }
                if (Utility.temp_selectedItem.hasLot)
                {
                    foreach (var lot in Utility.temp_selectedItem.lotNo)
                    {
                        // Each lot is released with its own quantity at the old location, matching
                        // how it was allocated.
                        Utility.ClearSpecificLot(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, lot.lot, lot.quantity);
                    }
                    Utility.temp_selectedItem.lotNo = new List<LotItem>();

                    // The lot total is reset together with the list so that the two stay
                    // consistent at zero.
                    Utility.temp_selectedItem.lotTotal = 0;
                }


                // Becomes true only when the committed-quantity check passes or the user accepts a
                // negative stock warning; together with CheckQty it gates the location change.
                bool CheckCommitQty = false;
                //commit qty
                if (!Utility.temp_selectedItem.IsKittingItem)
                {
                    // Converts the committed quantity into stock units through the rate of the
                    // line's current unit; for example, 3 committed in a unit whose rate is 12
                    // gives 36. First() throws if no unit matches, and the outer catch then shows
                    // the error.
                    decimal newStockCommit = (decimal)(Utility.temp_selectedItem.quantityCommit
                        * Utility.temp_selectedItem.oeuomListConv.Where(u => u.unit.Trim() == Utility.temp_selectedItem.uom.Trim()).First().convertRate);

                    // The original commitment is rebuilt from the stored original quantity and
                    // conversion factor and is passed with originallocation, so the check is given
                    // what was committed before the edit.
                    decimal originalStockCommit = (decimal)((Utility.temp_selectedItem.originalquantityCommit) * Utility.temp_selectedItem.originalconvertFactor);

                    if (!(await HasEnoughCommitQtyInLocation(Utility.temp_selectedItem.itemNo,
                          changeToLocation
                        , newStockCommit, Utility.temp_selectedItem.originallocation, originalStockCommit)).Item1)
                    {
                        // With negative stock not allowed the user only sees an error and
                        // CheckCommitQty stays false. Otherwise the user may accept the warning
                        // with OK, which lets the change through.
                        if (!Utility.temp_selectedItem.AllowNegative)
                        {
                            await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_notEnoughStock, Utility.temp_selectedItem.itemNo, qtyInLocation.ToString(), Utility.temp_selectedItem.oeuomListConv.Where(u => u.unit.Trim() == Utility.temp_selectedItem.uom.Trim()).First().unit), StringResources.prompt_ok);
                        }
                        else
                        {
                            if (await DisplayAlert(StringResources.prompt_warn, StringResources.warn_ShipItemQtyBelowZero, StringResources.prompt_ok, StringResources.prompt_cancel))
                            {
                                CheckCommitQty = true;
                            }
                        }
                    }
                    else
                    {
                        CheckCommitQty = true;
                    }
                }
                else
                {
                    // Kitting items without a kit number or without loaded kit data skip the
                    // component check and count as passing.
                    if (!string.IsNullOrEmpty(Utility.temp_selectedItem.KittingNo) && tempKittingItem.Kits != null)
                    {
                        // Takes the first kit definition whose number matches the line's kit; its
                        // component list drives both the item fetch and the stock check below.
                        var components = tempKittingItem.Kits.Where(k => k.KittingNo == Utility.temp_selectedItem.KittingNo).First().Component.ToList();

                        //调研kitting item 信息的时候本地的OEItems是不存在的
                        var newOEItemNeedGet = new List<string>();
                        // Lists the component item numbers that are not yet in WS.OEItems. Without
                        // this step the First() lookups in the next loop would throw for
                        // components that have not been loaded.
                        foreach (KitComponent component in components)
                        {
                            if (WS.OEItems.Where(i => i.itemNo == component.ItemNo).Count() == 0)
                            {
                                newOEItemNeedGet.Add(component.ItemNo);
                            }
                        }
                        if (newOEItemNeedGet.Count > 0)
                        {
                            // Missing items are fetched in one call for the selected customer and
                            // current company and database, and are then appended to the shared
                            // WS.OEItems cache.
                            var newOEItems = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, newOEItemNeedGet);
                            foreach (var newOEItem in newOEItems)
                            {
                                WS.OEItems.Add(newOEItem);
                            }
                        }


                        List<Tuple<string, decimal>> componentNotEnoughStock = new List<Tuple<string, decimal>>();

                        foreach (KitComponent component in components)
                        {

                            // Only components that disallow negative stock are checked; components
                            // that allow it are never reported as short.
                            if (WS.OEItems.Where(i => i.itemNo == component.ItemNo).First().allowNegative == false)
                            {


                                // Component demand is the kit's committed quantity in stock units
                                // times the component quantity per kit times the rate of the
                                // component's unit. For example, 2 kits at rate 12, 3 per kit and
                                // a component unit rate of 1 gives 72.
                                decimal newStockCommit = Convert.ToDecimal(Utility.temp_selectedItem.quantityCommit) * (decimal)Utility.temp_selectedItem.oeuomListConv.Where(u => u.unit.Trim() == Utility.temp_selectedItem.uom.Trim()).First().convertRate
                                    * Convert.ToDecimal(component.Qty)
                                    * (decimal)(WS.OEItems.Where(i => i.itemNo == component.ItemNo).First().uomListConv
                                    .Where(u => u.unit == component.UoM).First().convertRate);


                                // Same product for the original commitment, built from the stored
                                // original quantity and factor; it is computed in double and cast
                                // to decimal at the end.
                                decimal originalStockCommit = (decimal)((Utility.temp_selectedItem.originalquantityCommit) * Utility.temp_selectedItem.originalconvertFactor
                                    * Convert.ToDouble(component.Qty)
                                    * (WS.OEItems.Where(i => i.itemNo == component.ItemNo).First().uomListConv
                                    .Where(u => u.unit == component.UoM).First().convertRate)
                                    );

                                var checkResult = await HasEnoughCommitQtyInLocation(component.ItemNo, changeToLocation, newStockCommit, Utility.temp_selectedItem.originallocation, originalStockCommit);

                                if (!checkResult.Item1)
                                {
                                    // Item2 of the check result is stored with the component
                                    // number for the message built below.
                                    componentNotEnoughStock.Add(new Tuple<string, decimal>(component.ItemNo, checkResult.Item2));

                                }
                            }



                        }

                        if (componentNotEnoughStock.Count > 0)
                        {
                            // The message starts with a header for the kit, followed by one line
                            // per short component showing its reported quantity, suffixed with the
                            // unit that matches the component's puom, and its item number.
                            string errMsg = string.Format(StringResources.msg_componentNotEnoughStock, Utility.temp_selectedItem.itemNo);
                            foreach (var componentFail in componentNotEnoughStock)
                            {
                                errMsg += Environment.NewLine + string.Format(StringResources.msg_componentInStock, componentFail.Item2.ToString() + WS.OEItems.Where(i => i.itemNo == componentFail.Item1).First().uomListConv.Where(u => u.unit == WS.OEItems.Where(i => i.itemNo == componentFail.Item1).First().puom).First().unit, componentFail.Item1);
                            }

                            // Whether the user may override is decided by the kit line's
                            // AllowNegative, not by the component's own flag.
                            if (!Utility.temp_selectedItem.AllowNegative)
                            {
                                await DisplayAlert(StringResources.prompt_error, errMsg, StringResources.prompt_ok);
                            }
                            else
                            {
                                errMsg += Environment.NewLine + StringResources.msg_itemsStockWillBeNegative;
                                if (await DisplayAlert(StringResources.prompt_warn, errMsg, StringResources.prompt_ok, StringResources.prompt_cancel))
                                {
                                    CheckCommitQty = true;
                                }
                            }
                        }
                        else
                        {
                            CheckCommitQty = true;
                        }

                    }
                    else
                    {
                        // A kitting line with no kit number or no kit data passes the
                        // committed-quantity check without any stock lookup.
                        CheckCommitQty = true;
                    }
                }



                // Result of the line-quantity check; it must also be true for the location to
                // change.
                bool CheckQty = false;

                // True when a document type is set, the next posting stage is ship or
                // ship-and-invoice, and the sale is not being edited. In that case the quantity
                // checks below also receive the committed quantity.
                bool OE_OrderToShipOrShipInv = (Sale.currentDocType != -1
                    && (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP
                    || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE)
                    && !Sale.isEdit);

                if (!Utility.temp_selectedItem.IsKittingItem)
                {
                    // Uses the line quantity rather than the committed quantity, converted to
                    // stock units the same way; for example, 5 at rate 12 gives 60.
                    decimal newStock = (decimal)(Utility.temp_selectedItem.quantity *
                        Utility.temp_selectedItem.oeuomListConv.Where(u => u.unit.Trim() == Utility.temp_selectedItem.uom.Trim()).First().convertRate);
                    // Placeholder only; both branches below replace it with the real check result.
                    Tuple<bool, decimal> hasStockResult = new Tuple<bool, decimal>(false, 0);
                    if (!OE_OrderToShipOrShipInv)
                    {
                        hasStockResult = await HasEnoughQtyInLocation(Utility.temp_selectedItem.itemNo, changeToLocation
                            , newStock);

                    }
                    else
                    {
                        // The committed quantity in the current unit is passed as the extra
                        // argument in the order-to-ship case.
                        decimal originaltock = (decimal)(Utility.temp_selectedItem.quantityCommit *
                        Utility.temp_selectedItem.oeuomListConv.Where(u => u.unit.Trim() == Utility.temp_selectedItem.uom.Trim()).First().convertRate);
                        hasStockResult = await HasEnoughQtyInLocation(Utility.temp_selectedItem.itemNo, changeToLocation
                        , newStock, originaltock);

                    }

                    // Same decision rules as the committed-quantity check: a plain error when
                    // negatives are disallowed, otherwise an OK or Cancel warning.
                    if (!hasStockResult.Item1)
                    {
                        if (!Utility.temp_selectedItem.AllowNegative)
                        {
                            await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_notEnoughStock, Utility.temp_selectedItem.itemNo, qtyInLocation.ToString(), Utility.temp_selectedItem.oeuomListConv.Where(u => u.unit.Trim() == Utility.temp_selectedItem.uom.Trim()).First().unit), StringResources.prompt_ok);
                        }
                        else
                        {
                            if (await DisplayAlert(StringResources.prompt_warn, StringResources.warn_ShipItemQtyBelowZero, StringResources.prompt_ok, StringResources.prompt_cancel))
                            {
                                CheckQty = true;
                            }
                        }
                    }
                    else
                    {
                        CheckQty = true;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(Utility.temp_selectedItem.KittingNo) && tempKittingItem.Kits != null)
                    {
                        // The kit lookup and fetch of missing component items repeat the
                        // committed-quantity pass, because the quantity pass can also run on its
                        // own path with items not yet cached.
                        var components = tempKittingItem.Kits.Where(k => k.KittingNo == Utility.temp_selectedItem.KittingNo).First().Component.ToList();

                        List<string> newOEItemNeedGet = new List<string>();
                        foreach (KitComponent component in components)
                        {
                            if (WS.OEItems.Where(i => i.itemNo == component.ItemNo).Count() == 0)
                            {
                                newOEItemNeedGet.Add(component.ItemNo);
                            }
                        }
                        if (newOEItemNeedGet.Count > 0)
                        {
                            var newOEItems = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, newOEItemNeedGet);
                            foreach (var newOEItem in newOEItems)
                            {
                                WS.OEItems.Add(newOEItem);
                            }
                        }


                        List<Tuple<string, decimal>> componentNotEnoughStock = new List<Tuple<string, decimal>>();
                        foreach (KitComponent component in components)
                        {
                        
                            if (WS.OEItems.Where(i => i.itemNo == component.ItemNo).First().allowNegative == false)
                            {
                                // Component demand for the line quantity: kit quantity times unit
                                // rate times component quantity times component unit rate, the
                                // same chain as the committed-quantity check but using quantity.
                                decimal newStock = Convert.ToDecimal(Utility.temp_selectedItem.quantity) * (decimal)Utility.temp_selectedItem.oeuomListConv.Where(u => u.unit.Trim() == Utility.temp_selectedItem.uom.Trim()).First().convertRate
                                    * Convert.ToDecimal(component.Qty)
                                    * (decimal)(WS.OEItems.Where(i => i.itemNo == component.ItemNo).First().uomListConv
                                    .Where(u => u.unit == component.UoM).First().convertRate);
                                Tuple<bool, decimal> hasStockResult = new Tuple<bool, decimal>(false, 0);

                                if (!OE_OrderToShipOrShipInv)
                                {
                                    hasStockResult = await HasEnoughQtyInLocation(component.ItemNo, changeToLocation
                                        , newStock);
                                }
                                else
                                {
                                    // For the order-to-ship case the component's committed demand
                                    // is built with the same chain, starting from quantityCommit.
                                    decimal originalStock = (decimal)Utility.temp_selectedItem.quantityCommit
                                    * (decimal)Utility.temp_selectedItem.oeuomListConv.Where(u => u.unit.Trim() == Utility.temp_selectedItem.uom.Trim()).First().convertRate
                                    * Convert.ToDecimal(component.Qty)
                                    * (decimal)(WS.OEItems.Where(i => i.itemNo == component.ItemNo).First().uomListConv
                                    .Where(u => u.unit == component.UoM).First().convertRate);

                                    hasStockResult = await HasEnoughQtyInLocation(component.ItemNo, changeToLocation
                                        , newStock, originalStock);
                                }

                                if (!hasStockResult.Item1)
                                {
                                    componentNotEnoughStock.Add(new Tuple<string, decimal>(component.ItemNo, hasStockResult.Item2));

                                }
                            }
                        }

                        // The message and the override rules follow the committed-quantity pass;
                        // only CheckQty is set here.
                        if (componentNotEnoughStock.Count > 0)
                        {
                            string errMsg = string.Format(StringResources.msg_componentNotEnoughStock, Utility.temp_selectedItem.itemNo);
                            foreach (var componentFail in componentNotEnoughStock)
                            {
                                errMsg += Environment.NewLine + string.Format(StringResources.msg_componentInStock, componentFail.Item2.ToString() + WS.OEItems.Where(i => i.itemNo == componentFail.Item1).First().uomListConv.Where(u => u.unit == WS.OEItems.Where(i => i.itemNo == componentFail.Item1).First().puom).First().unit, componentFail.Item1);
                            }

                            if (!Utility.temp_selectedItem.AllowNegative)
                            {
                                await DisplayAlert(StringResources.prompt_error, errMsg, StringResources.prompt_ok);
                            }
                            else
                            {
                                errMsg += Environment.NewLine + StringResources.msg_itemsStockWillBeNegative;
                                if (await DisplayAlert(StringResources.prompt_warn, errMsg, StringResources.prompt_ok, StringResources.prompt_cancel))
                                {
                                    CheckQty = true;
                                }
                            }
                        }
                        else
                        {
                            CheckQty = true;
                        }

                    }
                    else
                    {
                        // As in the committed-quantity pass, a kitting line without kit data
                        // counts as passing.
                        CheckQty = true;
                    }
                }
                 

                

                // The line's location is replaced only when both checks passed. If either failed,
                // the stored location stays as it was.
                if (CheckQty && CheckCommitQty)
                {
                    Utility.temp_selectedItem.location = Utility.temp_selectedItem.oeLocationList[locationPicker.SelectedIndex];
                  
                        // The line discount is captured before LoadPrice, so the warnings below
                        // quote the discount the user had before prices were reloaded.
                        double org_Discount = Convert.ToDouble(Utility.temp_selectedItem.discount);

                        // Prices are reloaded only when the unit price was not entered by hand and
                        // the NeedtoLoadPrice flag is set; otherwise amounts are left unchanged.
                        if (Utility.temp_selectedItem.editUnitPrice == false)
                        {
                            if (NeedtoLoadPrice)
                            {
                                try
                                {
                                    await Utility.temp_selectedItem.LoadPrice(Utility.currentType, Utility.selectedCustomer, false);
                                    // The discount rules below apply only when either of these two
                                    // customization codes is present and the OENOCONST flag is
                                    // off.
                                    if (WS.customizations.Contains("BAASS") || WS.customizations.Contains("CREATIVE"))
                                    {
                                        if (!WS.OENOCONST)
                                        {


                                            // Evaluates as (price-list discount present and either
                                            // a line or document discount present) or (both a line
                                            // and a document discount present). For example, a
                                            // price-list discount of 5 with a document discount of
                                            // 2 matches, while a line discount of 3 with no other
                                            // discount goes to the limit checks.
                                            if (
                                                Utility.temp_selectedItem.pricelistDisper != 0 && ((org_Discount > 0) || (Sale.docDiscPer > 0)) || (org_Discount > 0 && Sale.docDiscPer > 0))
                                            {
                                                if (org_Discount > 0)
                                                {
                                                    await DisplayAlert(StringResources.prompt_warn, string.Format(StringResources.warn_LineDiscwillRemove, org_Discount), StringResources.prompt_ok);
                                                    // The line discount is kept as a string, so it is
                                                    // reset to "0"; the amount calculations below then
                                                    // use zero.
                                                    Utility.temp_selectedItem.discount = "0";

                                                }
                                                if (Sale.docDiscPer > 0)
                                                {
                                                    await DisplayAlert(StringResources.prompt_warn, string.Format(StringResources.warn_DocDiscwillRemove, Sale.docDiscPer), StringResources.prompt_ok);
                                                    // Only the removeDocDisc flag is set here; the
                                                    // document discount itself is not changed in this
                                                    // method.
                                                    removeDocDisc = true;
                                                }
                                            }
                                            else
                                            {
                                                // Discounts are compared with the configured line
                                                // limit OEITLDISTM and document limit OEDOCDISTM;
                                                // for example, a line discount of 15 with a limit of
                                                // 10 is warned about and reset to "0".
                                                if (org_Discount > WS.OEITLDISTM || Convert.ToDouble(Sale.docDiscPer) > WS.OEDOCDISTM)
                                                {
                                                    if (org_Discount > WS.OEITLDISTM)
                                                    {
                                                        await DisplayAlert(StringResources.prompt_warn, string.Format(StringResources.warn_LineDiscwillRemoveExceedlimit, org_Discount, WS.OEITLDISTM), StringResources.prompt_ok);
                                                        Utility.temp_selectedItem.discount = "0";
                                                    }

                                                    if (Convert.ToDouble(Sale.docDiscPer) > WS.OEDOCDISTM)
                                                    {
                                                        await DisplayAlert(StringResources.prompt_warn, String.Format(StringResources.warn_DocDiscwillRemoveExceedlimit, Sale.docDiscPer, WS.OEDOCDISTM), StringResources.prompt_ok);
                                                        removeDocDisc = true;
                                                    }
                                                }

                                            }




                                        }
                                    }






                                    // The discount amount is the extended price times the discount
                                    // percentage over 100, rounded away from zero to the
                                    // customer's decimal places and then formatted. For example,
                                    // quantity 2, price 10, factor 12 and ratio 1 give 240, and 5
                                    // percent gives 12.
                                    Utility.temp_selectedItem.discountAmt = Utility.GetFormatedNumber(Math.Round(
                                    Convert.ToDecimal(Utility.temp_selectedItem.quantity *
                                    Utility.temp_selectedItem.unitPrice
                                    * Utility.temp_selectedItem.convertFactor
                                    / Utility.temp_selectedItem.puomConvertRatio)
                                    * Convert.ToDecimal(Utility.temp_selectedItem.discount) / 100, Convert.ToInt32(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero));



                                    // The line amount is the extended price, rounded the same way,
                                    // minus the discount amount just computed; in the example
                                    // above, 240 minus 12 gives 228.
                                    Utility.temp_selectedItem.amount = Math.Round(Utility.temp_selectedItem.unitPrice * Utility.temp_selectedItem.quantity
                                        * Utility.temp_selectedItem.convertFactor / Utility.temp_selectedItem.puomConvertRatio, Convert.ToInt32(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero) - Convert.ToDouble(Utility.temp_selectedItem.discountAmt);


                                    // The over-limit marker is cleared because the discount amount
                                    // has just been recomputed from the current discount.
                                    Utility.temp_selectedItem.lineDisAmtOver = false;
                                }
                                catch (Exception ex)
                                {
                                    // Errors from the price reload or the recalculation are shown
                                    // here and do not stop the method, so refreshAll still runs.
                                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                                }
                            }
                        }

                }
                

                // Runs whenever the user went ahead with the change, whether or not the stock
                // checks passed.
                refreshAll();
            }
            else
            {
                // The user declined, so the picker is set back to the stored location. The handler
                // is detached at this point, so this does not start another location change.
                locationPicker.SelectedItem = Utility.temp_selectedItem.location;
            }
            }
            catch (Exception ex)
            {
                // Catches any other failure, including First() calls that find no matching unit,
                // kit or item, and shows it to the user.
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            finally
            {
                // Reattaching in finally keeps the picker active after early errors; the progress
                // indicator is switched off with it.
                locationPicker.SelectedIndexChanged += LocationChanged;
                progress.Off();
            }
        }
    } 
}
