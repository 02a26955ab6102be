/*
 * Validates a newly picked kit for the line item being edited and then either adopts it or puts
 * the picker back on the line's current kit. Item details for any kit component not yet in the
 * shared WS.OEItems list are fetched first, because every later lookup takes the first match by
 * item number. Stock is then checked twice for each component that does not allow negative stock:
 * once against the line quantity and once against the committed quantity. Each pass ends in an
 * error, a warning the user may accept, or a rollback. While this runs, the handler is detached
 * and the controls are disabled; the finally block restores them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;

namespace SalesAnywhere.Views.OE
{
    public partial class EditItem : ContentPage
    {
        /// <summary>
        /// Runs whenever the kit picker's selection changes, and also when this method resets the
        /// selection during a rollback.
        /// </summary>
        private async void kitPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Detaching first keeps the rollback assignments to SelectedItem below from running
            // this handler again while the first call is still awaiting.
            kitPicker.SelectedIndexChanged -= kitPicker_SelectedIndexChanged;
            kitPicker.IsEnabled = false;
            OKButton.IsEnabled = false;
            // The flag is read once at the start. When it is true, a rollback returns at once and
            // the kit stays as it was. When it is false, processing goes on after a rollback, and
            // the final step adopts whatever the picker then shows.
            bool KitInited = IsInitKittingItem;
            try
            {
                // If the selection is not a Kit, tempKit is null and the next line throws. The
                // catch block below reports that error.
                Kit tempKit = ((Picker)sender).SelectedItem as Kit;
                ObservableCollection<KitComponent> components = tempKit.Component;

                // Gathers the missing item numbers so they can all be requested in one call
                // instead of one call per component.
                List<string> ComponentNotInReceiveControl = new List<string>();
                foreach (KitComponent component in components)
                {
                    if (WS.OEItems.Where(a => a.itemNo == component.ItemNo).Count() == 0)
                    {
                        ComponentNotInReceiveControl.Add(component.ItemNo);
                    }
                }

                if (ComponentNotInReceiveControl.Count > 0)
                {
                    // The fetched items are added to the shared WS.OEItems list, so other code
                    // that reads that list sees them too.
                    foreach (OEItemInfo item in await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, ComponentNotInReceiveControl))
                    {
                        WS.OEItems.Add(item);
                    }
                }

                // This becomes true only when the quantity pass finds no shortage or the user
                // accepts negative stock.
                bool CheckQty = false;

                List<Tuple<String, decimal>> componentNotEnoughStock = new List<Tuple<String, decimal>>();

                // True only when a document type is set, the next posting stage is ship or
                // ship-and-invoice, and the order is not being edited. Only in that case is the
                // reserved quantity passed to the location check.
                bool OE_OrderToShipOrShipInv = Sale.currentDocType != -1 && (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE) && !Sale.isEdit;
                foreach (KitComponent component in components)
                {
                    // Components whose item allows negative stock are never checked.
                    if (!WS.OEItems.Where(a => a.itemNo == component.ItemNo).First().allowNegative) // negative check
                    {                        
                        // Converts the line quantity into the component's base units. For example,
                        // a line quantity of 2 in a unit with rate 12 and a component quantity of
                        // 3 in a unit with rate 1 gives 2 × 12 × 3 × 1 = 72.
                        decimal requirement = Convert.ToDecimal(Utility.temp_selectedItem.quantity) * (decimal)Utility.temp_selectedItem.oeuomListConv.Where(r => r.unit == Utility.temp_selectedItem.uom).First().convertRate
                                               * Convert.ToDecimal(component.Qty) * (decimal)WS.OEItems.Where(a => a.itemNo == component.ItemNo).First().uomListConv.Where(u => u.unit == component.UoM).First().convertRate;

                        Tuple<bool, decimal> hasEnoughQty = new Tuple<bool, decimal>(false, decimal.Zero);
                        // IC will handle negative stock issue if not SHIP or SHIPINVOICE
                        
                        if (!OE_OrderToShipOrShipInv)
                        {
                            hasEnoughQty = await HasEnoughQtyInLocation(component.ItemNo, Utility.temp_selectedItem.location, requirement);
                        }
                        else // handle negative stock here
                        {
                            // Uses the same formula as the requirement, but with the committed
                            // quantity, so that 72 would become 36 if the committed quantity were
                            // 1.
                            decimal reserving = Convert.ToDecimal(Utility.temp_selectedItem.quantityCommit) * (decimal)Utility.temp_selectedItem.oeuomListConv.Where(r => r.unit == Utility.temp_selectedItem.uom).First().convertRate
                                               * Convert.ToDecimal(component.Qty) * (decimal)WS.OEItems.Where(a => a.itemNo == component.ItemNo).First().uomListConv.Where(u => u.unit == component.UoM).First().convertRate;
                            hasEnoughQty = await HasEnoughQtyInLocation(component.ItemNo, Utility.temp_selectedItem.location, requirement, reserving);
                        }

                        if (!hasEnoughQty.Item1)
                        {
                            // Item2 is the quantity the check reports for the location. It is
                            // shown in the message that follows.
                            componentNotEnoughStock.Add(new Tuple<string, decimal>(component.ItemNo, hasEnoughQty.Item2));
                        }
                    }
                }

                if (componentNotEnoughStock.Count > 0)
                {
                    // Builds one message that names the parent item and then adds one line for
                    // each component that is short.
                    string prompt1 = string.Format(StringResources.msg_componentNotEnoughStock, Utility.temp_selectedItem.itemNo);
                    foreach (Tuple<String, decimal> componentFail in componentNotEnoughStock)
                    {
                        // The quantity in stock is in the component's stock unit, so that unit
                        // is shown with it.
                        prompt1 += Environment.NewLine + string.Format(StringResources.msg_componentInStock, componentFail.Item2.ToString() + WS.OEItems.Where(a => a.itemNo == componentFail.Item1).First().puom, componentFail.Item1);
                    }

                    // The line item's own AllowNegative setting decides the outcome. If it is
                    // false, the user gets a plain error and a rollback. If it is true, the user
                    // may accept with OK.
                    if (!Utility.temp_selectedItem.AllowNegative)
                    {
                        await DisplayAlert(StringResources.prompt_error, prompt1, StringResources.prompt_ok);

                        // roll back
                        kitPicker.SelectedItem = tempKittingItem.Kits.Where(k => k.KittingNo == Utility.temp_selectedItem.KittingNo).First();
                        // Returning skips the committed-quantity pass and the final adoption, so
                        // the earlier kit is kept. The finally block still re-attaches the
                        // handler.
                        if (KitInited)
                        {
                            return; // 逃跑
                        }                        
                    }
                    else
                    {
                        // Adds a warning that stock will go negative before the user is asked to
                        // choose.
                        prompt1 += Environment.NewLine + StringResources.msg_itemsStockWillBeNegative;
                        if (await DisplayAlert(StringResources.prompt_warn, prompt1, StringResources.prompt_ok, StringResources.prompt_cancel))
                        {
                            // Clicking OK means the user accepts negative stock for this pass.
                            CheckQty = true;
                        }
                        else
                        {
                            // roll back
                            kitPicker.SelectedItem = tempKittingItem.Kits.Where(k => k.KittingNo == Utility.temp_selectedItem.KittingNo).First();
                            if (KitInited)
                            {
                                return; // 逃跑
                            }
                        }
                    }
                }
                else
                {
                    // No component was short, so this pass succeeds without asking the user.
                    CheckQty = true;
                }

                // This becomes true only when the committed-quantity pass finds no shortage or the
                // user accepts negative stock.
                bool CheckCommitQty = false;



                // A new list keeps shortages found in the first pass from appearing in the second
                // message.
                componentNotEnoughStock = new List<Tuple<String, decimal>>();
                foreach (KitComponent component in components)
                {
                    if (!WS.OEItems.Where(a => a.itemNo == component.ItemNo).First().allowNegative) // negative check
                    {
                        // In this pass, the requirement comes from the committed quantity alone.
                        decimal requirement = Convert.ToDecimal(Utility.temp_selectedItem.quantityCommit) * (decimal)Utility.temp_selectedItem.oeuomListConv.Where(r => r.unit == Utility.temp_selectedItem.uom).First().convertRate
                                               * Convert.ToDecimal(component.Qty) * (decimal)WS.OEItems.Where(a => a.itemNo == component.ItemNo).First().uomListConv.Where(u => u.unit == component.UoM).First().convertRate;

                        // Works out what the line already reserved, using the original committed
                        // quantity and the original conversion factor. The math is done in double
                        // and then cast to decimal. The call passes it with the original location
                        // so the check can allow for the line's own earlier reservation.
                        decimal oldreserving = (decimal)((Utility.temp_selectedItem.originalquantityCommit * Utility.temp_selectedItem.originalconvertFactor) * Convert.ToDouble(component.Qty)
                            * WS.OEItems.Where(a => a.itemNo == component.ItemNo).First().uomListConv.Where(u => u.unit == component.UoM).First().convertRate);

                        // available + reserving - requirement
                        Tuple<bool, decimal> hasEnoughQty = await HasEnoughCommitQtyInLocation(component.ItemNo, Utility.temp_selectedItem.location, requirement, Utility.temp_selectedItem.originallocation, oldreserving);

                        if (!hasEnoughQty.Item1)
                        {
                            componentNotEnoughStock.Add(new Tuple<string, decimal>(component.ItemNo, hasEnoughQty.Item2));
                        }
                    }
                }

                if (componentNotEnoughStock.Count > 0)
                {
                    string prompt2 = string.Format(StringResources.msg_componentNotEnoughStock, Utility.temp_selectedItem.itemNo);
                    foreach (Tuple<String, decimal> componentFail in componentNotEnoughStock)
                    {
                        prompt2 += Environment.NewLine + string.Format(StringResources.msg_componentInStock, componentFail.Item2.ToString() + WS.OEItems.Where(a => a.itemNo == componentFail.Item1).First().puom, componentFail.Item1);
                    }

                    // Follows the same rules as the first pass: an error and rollback, or a
                    // warning the user may accept.
                    if (!Utility.temp_selectedItem.AllowNegative)
                    {
                        await DisplayAlert(StringResources.prompt_error, prompt2, StringResources.prompt_ok);

                        // roll back
                        kitPicker.SelectedItem = tempKittingItem.Kits.Where(k => k.KittingNo == Utility.temp_selectedItem.KittingNo).First();
                        if (KitInited)
                        {
                            return; // 逃跑
                        }
                    }
                    else
                    {
                        prompt2 += Environment.NewLine + StringResources.msg_itemsStockWillBeNegative;
                        // Clicking OK accepts negative committed stock.
                        if (await DisplayAlert(StringResources.prompt_warn, prompt2, StringResources.prompt_ok, StringResources.prompt_cancel))
                        {
                            CheckCommitQty = true;
                        }
                        else
                        {
                            // roll back
                            kitPicker.SelectedItem = tempKittingItem.Kits.Where(k => k.KittingNo == Utility.temp_selectedItem.KittingNo).First();
                            if (KitInited)
                            {
                                return; // 逃跑
                            }
                        }
                    }
                }
                else
                {
                    // No component was short on committed quantity, so this pass succeeds.
                    CheckCommitQty = true;
                }

                // The && binds before the ||, so the kit is adopted when both passes succeeded, or
                // in any case when not initialised. In that second case, a rolled-back picker
                // already shows the previous kit.
                if (CheckQty && CheckCommitQty || !KitInited)
                {
                    currentKit = ((Picker)sender).SelectedItem as Kit;
                    // The chosen kit number is written back to the shared line item, so that later
                    // rollbacks use it.
                    Utility.temp_selectedItem.KittingNo = currentKit.KittingNo;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a First() call that finds no match, is shown as an error.
                // The finally block then still restores the picker.
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            finally
            {
                // The display is refreshed whether the kit was adopted, rolled back or failed.
                refreshAll();
                // The handler is re-attached and the controls are enabled again after all of this
                // method's own selection changes have been made.
                Device.BeginInvokeOnMainThread(() =>
                {
                    kitPicker.SelectedIndexChanged += kitPicker_SelectedIndexChanged;
                    OKButton.IsEnabled = true;
                    kitPicker.IsEnabled = true;
                });
            }
        }

        /// <summary>
        /// Records the price shown when the unit price field gets focus, so later code can compare
        /// against it.
        /// </summary>
        private async void UnitPricefocuse(object sender, EventArgs e)
        {
            // Text that is not a number throws a FormatException here. No catch is present.
            OriginalPrice = Convert.ToDouble(Unit_Price.Text);
        }
    }
}
