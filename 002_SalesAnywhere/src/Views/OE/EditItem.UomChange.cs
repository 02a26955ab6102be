/*
 * Handles a unit-of-measure change on the item being edited, which is held in
 * Utility.temp_selectedItem. It first checks stock for the line quantity and then for the
 * committed quantity, for either the item itself or each component of its kit. A shortfall blocks
 * the change, or asks for confirmation when the item allows negative stock. Only when both checks
 * pass does it update the unit, optionally reload the price, enforce customization discount
 * limits, and recompute the discount amount, line amount and conversion factor. Otherwise it puts
 * the picker back on the current unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SalesAnywhere.Model.Functional.Sale;
using static SalesAnywhere.Model.Functional.Utility;
using static SalesAnywhere.Model.Functional.WS;

namespace SalesAnywhere.Views.OE
{
    public partial class EditItem : ContentPage
    {
        async void UOMChanged(object sender, EventArgs e)
        {
            // The picker handler is detached for the whole run so that resetting
            // UOMPicker.SelectedItem on the cancel path does not fire this method again; the
            // finally block reattaches it.
            progress.On();
            UOMPicker.SelectedIndexChanged -= UOMChanged;
            try
            {
                // newUom is trimmed, while the unit later stored on the item at the assignment
                // step is the untrimmed picker entry.
                String newUom = Utility.temp_selectedItem.oeUomList[UOMPicker.SelectedIndex].Trim();
                double tempConvert = 0;
                // First() throws if no conversion entry matches the trimmed unit; the outer catch
                // then shows the error and the finally block still runs.
                double newConvert = Utility.temp_selectedItem.oeuomListConv.Where(n => n.unit.Trim() == newUom).First().convertRate;
                bool CheckQty = false;
                // True only for a real document type (not -1) whose next posting stage is ship or
                // ship-and-invoice, when not editing an existing document; in that case the stock
                // checks also receive the converted committed quantity.
                bool OE_OrderToShipOrShipInv = Sale.currentDocType != -1 && (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE) && !Sale.isEdit;
                

                //check single item qty
                if (Utility.temp_selectedItem.IsKittingItem == false)
                {
                    // Quantity converted with the new unit's rate, e.g. quantity 3 with a
                    // newConvert of 12 gives 36.
                    decimal ConvQty = (decimal)(Utility.temp_selectedItem.quantity * newConvert);
                    //Check quantity

                    Tuple<bool, Decimal> validation = new Tuple<bool, decimal>(false, decimal.Zero);
                    if (OE_OrderToShipOrShipInv == false)
                    {
                        validation = await HasEnoughQtyInLocation(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, ConvQty);
                    }
                    else
                    {
                        decimal ConvCommitQty = (decimal)(Utility.temp_selectedItem.quantityCommit * newConvert);
                        validation = await HasEnoughQtyInLocation(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, ConvQty, ConvCommitQty);
                    }

                    // On a shortfall, an item that disallows negative stock just gets an error and
                    // CheckQty stays false, which sends control to the cancel branch. Otherwise
                    // the user may accept going below zero.
                    if (validation.Item1 == false)
                    {
                        if (Utility.temp_selectedItem.AllowNegative == false)
                        {
                            // The message uses the qtyInLocation field and the unit of the item's
                            // current uom, not the newly picked one. That lookup compares without
                            // trimming.
                            await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_notEnoughStock, Utility.temp_selectedItem.itemNo, qtyInLocation.ToString(), Utility.temp_selectedItem.oeuomListConv.Where(n => n.unit == Utility.temp_selectedItem.uom).First().unit), StringResources.prompt_ok);
                        }
                        else
                        {
                            if (await DisplayAlert(StringResources.prompt_warn, StringResources.warn_ShipItemQtyBelowZero, StringResources.prompt_ok, StringResources.prompt_cancel) == true)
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
                    //Check kit component qty
                    if (!String.IsNullOrEmpty(Utility.temp_selectedItem.KittingNo) && tempKittingItem.Kits != null)
                    {
                        // A kit item with an empty KittingNo or no loaded Kits skips this block
                        // entirely, so CheckQty stays false and the change is cancelled.
                        List<KitComponent> components = tempKittingItem.Kits.Where(x => x.KittingNo == Utility.temp_selectedItem.KittingNo).First().Component.ToList();
                        List<String> missingIC = new List<String>();

                        foreach (KitComponent component in components)
                        {
                            // Components not yet cached in WS.OEItems are collected so they can be
                            // fetched in one service call.
                            if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).Count() == 0)
                            {
                                missingIC.Add(component.ItemNo);
                            }
                        }
                        if (missingIC.Count > 0)
                        {
                            List<OEItemInfo> list = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, missingIC);
                            foreach (OEItemInfo info in list)
                            {
                                // Caching the fetched items is needed because the loops below look
                                // each component up in WS.OEItems with First(); a component the
                                // service does not return makes that lookup throw.
                                WS.OEItems.Add(info);
                            }
                        }
                        List<Tuple<string, decimal>> componentNotEnoughStock = new List<Tuple<string, decimal>>();

                        foreach (KitComponent component in components)
                        {
                            // Components whose own item allows negative stock are not checked at
                            // all.
                            if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().allowNegative == false)
                            {

                                // Component quantity is line quantity times new rate times
                                // component quantity per kit times the component's rate for the
                                // item's current uom. For example, 2 × 12 × 3 × 1 gives 72.
                                decimal ConvQty = (Convert.ToDecimal(Utility.temp_selectedItem.quantity) * Convert.ToDecimal(newConvert) * Convert.ToDecimal(component.Qty) * (decimal)(WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(i => i.unit == Utility.temp_selectedItem.uom).First().convertRate));

                                Tuple<bool, Decimal> validation = new Tuple<bool, decimal>(false, decimal.Zero);
                                if (OE_OrderToShipOrShipInv == false)
                                {
                                    validation = await HasEnoughQtyInLocation(component.ItemNo, Utility.temp_selectedItem.location, ConvQty);
                                }
                                else
                                {
                                    decimal ConvCommitQty = (Convert.ToDecimal(Utility.temp_selectedItem.quantityCommit) * Convert.ToDecimal(newConvert) * Convert.ToDecimal(component.Qty) * (decimal)(WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(i => i.unit == Utility.temp_selectedItem.uom).First().convertRate));
                                    validation = await HasEnoughQtyInLocation(component.ItemNo, Utility.temp_selectedItem.location, ConvQty, ConvCommitQty);
                                }

                                if (validation.Item1 == false)
                                {
                                    // Each failing component is kept with the decimal returned by
                                    // the check, which the message below prints before the unit
                                    // name.
                                    componentNotEnoughStock.Add(new Tuple<string, decimal>(component.ItemNo, validation.Item2));
                                }
                            }
                        }

                        if (componentNotEnoughStock.Count > 0)
                        {
                            // Builds one message listing every short component on its own line.
                            String stockNotEnoughString = String.Format(StringResources.msg_componentNotEnoughStock, Utility.temp_selectedItem.itemNo);

                            foreach (Tuple<string, decimal> componentFail in componentNotEnoughStock)
                            {
                                stockNotEnoughString = stockNotEnoughString + Environment.NewLine + String.Format(StringResources.msg_componentInStock, componentFail.Item2.ToString() + WS.OEItems.Where(x => x.itemNo == componentFail.Item1).First().uomListConv.Where(i => i.unit == Utility.temp_selectedItem.uom).First().unit, componentFail.Item1);
                            }
                            // The parent item's AllowNegative decides between a blocking error and
                            // a confirmable warning, even though components were filtered by their
                            // own flags.
                            if (Utility.temp_selectedItem.AllowNegative == false)
                            {
                                await DisplayAlert(StringResources.prompt_error, stockNotEnoughString, StringResources.prompt_ok);
                            }
                            else
                            {
                                stockNotEnoughString = stockNotEnoughString + Environment.NewLine + StringResources.msg_itemsStockWillBeNegative;
                                if (await DisplayAlert(StringResources.prompt_warn, stockNotEnoughString, StringResources.prompt_ok, StringResources.prompt_cancel) == true)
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
                }

                // The second pass validates the committed quantity and must also succeed before
                // the unit is changed.
                bool CheckCommitQty = false;

                if (Utility.temp_selectedItem.IsKittingItem == false)
                {
                    decimal ConvQty = (decimal)(Utility.temp_selectedItem.quantityCommit * newConvert);
                    // The original committed quantity is expressed with the original conversion
                    // factor. Together with the original location, it lets the commit check
                    // compare against what the line held before.
                    decimal orgQty = (decimal)(Utility.temp_selectedItem.originalquantityCommit * Utility.temp_selectedItem.originalconvertFactor);
                    Tuple<bool, Decimal> validation = await HasEnoughCommitQtyInLocation(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, ConvQty, Utility.temp_selectedItem.originallocation, orgQty);

                    if (validation.Item1 == false)
                    {
                        if (Utility.temp_selectedItem.AllowNegative == false)
                        {
                            // Same message as the first pass, again using qtyInLocation and the
                            // current unit.
                            await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_notEnoughStock, Utility.temp_selectedItem.itemNo, qtyInLocation.ToString(), Utility.temp_selectedItem.oeuomListConv.Where(n => n.unit == Utility.temp_selectedItem.uom).First().unit), StringResources.prompt_ok);
                        }
                        else
                        {
                            if (await DisplayAlert(StringResources.prompt_warn, StringResources.warn_ShipItemQtyBelowZero, StringResources.prompt_ok, StringResources.prompt_cancel) == true)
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
                    //Check kit component qty
                    if (!String.IsNullOrEmpty(Utility.temp_selectedItem.KittingNo) && tempKittingItem.Kits != null)
                    {
                        // Same component loading and lookup as the first pass, repeated here
                        // because this pass may run with a cache filled by it.
                        List<KitComponent> components = tempKittingItem.Kits.Where(x => x.KittingNo == Utility.temp_selectedItem.KittingNo).First().Component.ToList();
                        List<String> missingIC = new List<String>();

                        foreach (KitComponent component in components)
                        {
                            if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).Count() == 0)
                            {
                                missingIC.Add(component.ItemNo);
                            }
                        }
                        if (missingIC.Count > 0)
                        {
                            List<OEItemInfo> list = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, missingIC);
                            foreach (OEItemInfo info in list)
                            {
                                WS.OEItems.Add(info);
                            }
                        }
                        List<Tuple<string, decimal>> componentNotEnoughStock = new List<Tuple<string, decimal>>();

                        foreach (KitComponent component in components)
                        {
                            if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().allowNegative == false)
                            {

                                // Uses committed quantity instead of line quantity, with the same
                                // chain of factors as the first pass.
                                decimal ConvQty = (Convert.ToDecimal(Utility.temp_selectedItem.quantityCommit) * Convert.ToDecimal(newConvert) * Convert.ToDecimal(component.Qty) * (decimal)(WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(i => i.unit == Utility.temp_selectedItem.uom).First().convertRate));
                                // Original component quantity is built from the original committed
                                // quantity and original factor, times component quantity and the
                                // component's rate for the current uom.
                                decimal origQty = (decimal)(Utility.temp_selectedItem.originalquantityCommit * Utility.temp_selectedItem.originalconvertFactor * Convert.ToDouble(component.Qty) * WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(i => i.unit == Utility.temp_selectedItem.uom).First().convertRate);

                                // The check gets both the new and the original location and
                                // quantity for each component.
                                Tuple<bool, Decimal> validation = await HasEnoughCommitQtyInLocation(component.ItemNo, Utility.temp_selectedItem.location, ConvQty, Utility.temp_selectedItem.originallocation, origQty);

                                if (validation.Item1 == false)
                                {
                                    componentNotEnoughStock.Add(new Tuple<string, decimal>(component.ItemNo, validation.Item2));
                                }
                            }
                        }

                        if (componentNotEnoughStock.Count > 0)
                        {
                            String stockNotEnoughString = String.Format(StringResources.msg_componentNotEnoughStock, Utility.temp_selectedItem.itemNo);

                            foreach (Tuple<string, decimal> componentFail in componentNotEnoughStock)
                            {
                                stockNotEnoughString = stockNotEnoughString + Environment.NewLine + String.Format(StringResources.msg_componentInStock, componentFail.Item2.ToString() + WS.OEItems.Where(x => x.itemNo == componentFail.Item1).First().uomListConv.Where(i => i.unit == Utility.temp_selectedItem.uom).First().unit, componentFail.Item1);
                            }
                            // As in the first pass, the parent item's flag picks error or
                            // confirmation.
                            if (Utility.temp_selectedItem.AllowNegative == false)
                            {
                                await DisplayAlert(StringResources.prompt_error, stockNotEnoughString, StringResources.prompt_ok);
                            }
                            else
                            {
                                stockNotEnoughString = stockNotEnoughString + Environment.NewLine + StringResources.msg_itemsStockWillBeNegative;
                                if (await DisplayAlert(StringResources.prompt_warn, stockNotEnoughString, StringResources.prompt_ok, StringResources.prompt_cancel) == true)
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
                }

                // Both checks must pass; a declined confirmation or any error leaves one flag
                // false and leads to the cancel branch.
                if (CheckQty == true && CheckCommitQty == true)
                {
                    // Applies only when adding a line to a sales order and the picked unit differs
                    // from the outstanding unit.
                    if ((Sale.currentDocType == SALE_STAGE_ORDER) && (Sale.isEdit == false) && (newUom != Utility.temp_selectedItem.outStandingUom.Trim()))//Only when add new order line
                    {
                        if (await DisplayAlert(StringResources.prompt_warn, String.Format(StringResources.warn_ShipmentChangeUomWarning, newUom, Utility.temp_selectedItem.outStandingUom.Trim()), StringResources.prompt_yes, StringResources.prompt_no) == false)
                        {
                            // Returning here leaves the item's uom and amounts untouched; the
                            // finally block still refreshes and reattaches the handler.
                            return;
                        }
                        // Compares both quantities in base units. For example, 2 at rate 12 (24)
                        // against an outstanding 20 at rate 1 (20) exceeds it and triggers the
                        // warning.
                        if (Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.oeuomListConv.Where(n => n.unit.Trim() == newUom).First().convertRate > Utility.temp_selectedItem.outStandingQty * Utility.temp_selectedItem.oeuomListConv.Where(n => n.unit.Trim() == Utility.temp_selectedItem.outStandingUom.Trim()).First().convertRate)
                        {
                            //At this point Qty > OutstandingQty
                            if (await DisplayAlert(StringResources.prompt_warn, StringResources.warn_qtyShippedexceeded, StringResources.prompt_ok, StringResources.prompt_cancel) == false)
                            {
                                return;
                            }
                        }
                    }

                    // Saves the old factor before anything changes, because the serial/lot check
                    // below compares it with newConvert.
                    tempConvert = Utility.temp_selectedItem.convertFactor;
                    // The line discount is captured before LoadPrice so the limit checks can judge
                    // the discount the user already had.
                    double org_Discount = Convert.ToDouble(Utility.temp_selectedItem.discount);
                    Utility.temp_selectedItem.uom = Utility.temp_selectedItem.oeUomList[UOMPicker.SelectedIndex];
                    // Price is reloaded only when the unit price is not flagged as editable and
                    // NeedtoLoadPrice is set. A failure inside is shown, and the recalculation
                    // below still runs with the existing price.
                    if (Utility.temp_selectedItem.editUnitPrice == false && NeedtoLoadPrice == true)
                    {
                        try
                        {
                            await Utility.temp_selectedItem.LoadPrice(Utility.currentType, Utility.selectedCustomer, false);

                            //Customization-specific discount limits
                            if (WS.customizations.Contains("SYVOBEX") || WS.customizations.Contains("CREATIVE"))
                            {
                                if (WS.OENOCONST == false)
                                {
                                    // A nonzero pricelistDisper means the price list carries its
                                    // own discount, so any existing line or document discount is
                                    // removed with a warning.
                                    if (Utility.temp_selectedItem.pricelistDisper != 0)
                                    { //That means a line discount/Doc Disc pcnt then apply pricelistDisper and show warning msg

                                        if (org_Discount > 0 || Sale.docDiscPer > 0)
                                        {
                                            //current both line and doc disc then convert
                                            if (Utility.temp_selectedItem.pricelistDisper != 0 && (org_Discount > 0 || Sale.docDiscPer > 0) || (org_Discount > 0) && (Sale.docDiscPer > 0))
                                            {
                                                if (org_Discount > 0)
                                                {
                                                    await DisplayAlert(StringResources.prompt_warn, String.Format(StringResources.warn_LineDiscwillRemove, org_Discount), StringResources.prompt_ok);
                                                    // The line discount is cleared as the string "0",
                                                    // the same form the amount calculation below
                                                    // converts from.
                                                    Utility.temp_selectedItem.discount = "0";
                                                }
                                                if (Sale.docDiscPer > 0)
                                                {
                                                    await DisplayAlert(StringResources.prompt_warn, String.Format(StringResources.warn_DocDiscwillRemove, Sale.docDiscPer), StringResources.prompt_ok);
                                                    // This method only sets removeDocDisc; it does not
                                                    // change Sale.docDiscPer itself.
                                                    removeDocDisc = true;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without a price-list discount, each discount is compared
                                        // with its own limit and removed only if it is over that
                                        // limit.
                                        if (org_Discount > 0 || Sale.docDiscPer > 0)
                                        {
                                            if (org_Discount > WS.OEITLDISTM || Convert.ToDouble(Sale.docDiscPer) > WS.OEDOCDISTM)
                                            {
                                                if (org_Discount > WS.OEITLDISTM)
                                                {
                                                    // The warning shows both the current line discount
                                                    // and the WS.OEITLDISTM limit it exceeds.
                                                    await DisplayAlert(StringResources.prompt_warn, String.Format(StringResources.warn_LineDiscwillRemoveExceedlimit, org_Discount, WS.OEITLDISTM), StringResources.prompt_ok);
                                                    Utility.temp_selectedItem.discount = "0";
                                                }
                                                if (Convert.ToDouble(Sale.docDiscPer) > WS.OEDOCDISTM)
                                                {
                                                    // Same for the document discount against
                                                    // WS.OEDOCDISTM, which again is only flagged via
                                                    // removeDocDisc.
                                                    await DisplayAlert(StringResources.prompt_warn, String.Format(StringResources.warn_DocDiscwillRemoveExceedlimit, Sale.docDiscPer, WS.OEDOCDISTM), StringResources.prompt_ok);
                                                    removeDocDisc = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        catch (Exception t)
                        {
                            await DisplayAlert(StringResources.prompt_error, Utility.ParseError(t), StringResources.prompt_ok);
                        }
                    }

                    // Runs only when the conversion factor actually changes.
                    if (tempConvert != newConvert)
                    {
                        // Applies to serial-tracked or lot-tracked items when the document is an
                        // invoice or shipment, or a new or edited order with allocation enabled
                        // for that tracking type (WS.SALCQTYORD or WS.LALCQTYORD).
                        if ((Utility.temp_selectedItem.hasSerial && (sale_invoiceOrShipment || docInq_invoiceOrShipmentFromOrderOrQuotation || (newOredit_Order && WS.SALCQTYORD == true))) || (Utility.temp_selectedItem.hasLot && (sale_invoiceOrShipment || docInq_invoiceOrShipmentFromOrderOrQuotation || (newOredit_Order && WS.LALCQTYORD == true))))
                        {
                            if (Utility.temp_selectedItem.lotNo.Count != 0 || Utility.temp_selectedItem.serialNo.Count != 0)
                            {
                                // Only informs the user; assigned lot and serial numbers are left
                                // as they are.
                                await DisplayAlert(StringResources.prompt_message, StringResources.prompt_changeUOM, StringResources.prompt_ok);
                            }
                        }

                    }

                    // Discount amount is the gross amount in price units times the discount
                    // percent, rounded to the customer's decimals. For example, 3 × 5.00 × 12 / 12
                    // = 15.00 and 10% gives 1.50.
                    Utility.temp_selectedItem.discountAmt = Utility.GetFormatedNumber(Math.Round(Convert.ToDecimal((Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.unitPrice * newConvert) / Utility.temp_selectedItem.puomConvertRatio) * Convert.ToDecimal(Utility.temp_selectedItem.discount) / 100, Convert.ToInt32(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero));
                    // Line amount uses the same gross figure rounded the same way, minus the
                    // discount amount; with the numbers above it is 15.00 − 1.50 = 13.50.
                    Utility.temp_selectedItem.amount = Math.Round(Utility.temp_selectedItem.unitPrice * Utility.temp_selectedItem.quantity * newConvert / Utility.temp_selectedItem.puomConvertRatio, Convert.ToInt32(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero) - Convert.ToDouble(Utility.temp_selectedItem.discountAmt);
                    // The new factor is stored only after the amounts are computed, so nothing
                    // above reads a half-updated item.
                    Utility.temp_selectedItem.convertFactor = newConvert;
                    // Resets the line-discount-override flag because the amounts were just
                    // recalculated.
                    Utility.temp_selectedItem.lineDisAmtOver = false;
                }
                else
                {
                    //Cancel

                    UOMPicker.SelectedItem = Utility.temp_selectedItem.uom;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed First() lookup or a service error, is reported
                // here, and the uom may be left partly updated depending on where it was thrown.
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            finally
            {
                // Refreshes the page on every path, including the early returns, before the
                // handler is reattached.
                refreshAll();
                UOMPicker.SelectedIndexChanged += UOMChanged;
                progress.Off();
            }
        }
    }
}
