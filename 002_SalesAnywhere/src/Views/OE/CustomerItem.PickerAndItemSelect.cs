/*
 * Builds the list of actions offered in the sales document's stage picker and picks a default
 * entry, then handles taps on sale items and the buttons that open other pages. The actions depend
 * on the sale type (OE or quote), the current document stage in Sale.currentDocType, the mode
 * flags (payment only, edit, view only), the WS permission flags and the selected customer's
 * credit status. A tapped item passes several guards, has its serial and lot lists sorted, and is
 * copied into Utility.temp_selectedItem, with its index in temp_selectedItemIndex, before
 * Lot_Serial_TabbedPage is pushed. The second initPicker overload rebuilds the list with looser
 * rules and reselects a given entry by value.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Object;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using static SalesAnywhere.Model.Functional.Utility;
using static SalesAnywhere.Model.Functional.Sale;

namespace SalesAnywhere.Views.OE
{
    public partial class CustomerItem : CustContentPage
    {
            /// <summary>
            /// Because this is async void, callers cannot await it and carry on as soon as
            /// GetVersion first yields, so the picker contents and dates are set only after that
            /// call completes.
            /// </summary>
            public async void initPicker()
            {
                // Awaited before any WS flag is read, so every permission check below runs after
                // GetVersion has finished.
                await WS.GetVersion();

                // A new collection replaces the old one on each call instead of clearing it, so
                // the picker always receives a fresh ItemsSource below.
                actionPicker = new ObservableCollection<string>();

                // A sale type that is neither OE nor quote adds nothing here and ends up with only
                // the read-only entry from the fallback further down.
                if (Utility.currentType == Utility.SALE_TYPE_OE)
                {
                    // In every OE stage the mode flags are tested in a fixed order (payment only,
                    // then edit, then view only), and only the first flag that is true adds its
                    // single entry; the stage's own options appear only when none of them is set.
                    if (SalesAnywhere.Model.Functional.Sale.currentDocType == -1)
                    {
                        if (isPaymentOnly)
                        { 
                            actionPicker.Add(StringResources.sale_picker_paymentOnly);
                        }
                        else if (isEdit) 
                        {
                            actionPicker.Add(StringResources.sale_picker_edit);    
                        }
                        else if (isViewOnly)
                        {
                            actionPicker.Add(StringResources.sale_picker_readonly);
                        }
                        else 
                        {
                            // True when the customer has a credit limit and the balance is
                            // strictly above it, or when the customer is on hold. Example: limit
                            // 1000 and balance 1200 gives true, but a balance of exactly 1000
                            // gives false; without a set limit only onHold counts.
                            bool isOverCreditLimit = (SalesAnywhere.Model.Functional.Utility.selectedCustomer.hasSetCreditLimit && SalesAnywhere.Model.Functional.Utility.selectedCustomer.amtOfBalance > SalesAnywhere.Model.Functional.Utility.selectedCustomer.amtOfCreditLimit) || SalesAnywhere.Model.Functional.Utility.selectedCustomer.onHold;
                            // The plain order option needs either OEORDAL or OEPOORD, while the
                            // combined options below need OEPOORD itself. Example: OEORDAL true
                            // and OEPOORD false offers only the order entry.
                            if (SalesAnywhere.Model.Functional.WS.OEORDAL || SalesAnywhere.Model.Functional.WS.OEPOORD)
                            {
                                actionPicker.Add(StringResources.sale_picker_o); //Save
                            }
                            // An over-limit or on-hold customer can still save an order but never
                            // gets the order-and-ship or order-ship-invoice options.
                            if (SalesAnywhere.Model.Functional.WS.OEPOORD && SalesAnywhere.Model.Functional.WS.OESHIPAL && !isOverCreditLimit)
                            {
                                actionPicker.Add(StringResources.sale_picker_os); //Save
                            }
                            if (SalesAnywhere.Model.Functional.WS.OEPOORD && SalesAnywhere.Model.Functional.WS.OESHIPAL && SalesAnywhere.Model.Functional.WS.OEINVAL && !isOverCreditLimit)
                            {
                                actionPicker.Add(StringResources.sale_picker_osi); 
                            }
                        }
                       
        }
                    else if (SalesAnywhere.Model.Functional.Sale.currentDocType == SalesAnywhere.Model.Functional.Utility.SALE_STAGE_ORDER) //SO
                    {
                        // At the order stage the ship options depend only on permission flags; no
                        // credit check is made here.
                        if (isPaymentOnly)
                        {
                            actionPicker.Add(StringResources.sale_picker_paymentOnly);
                        }
                        else if (isEdit)
                        {
                            actionPicker.Add(StringResources.sale_picker_edit);
                        }
                        else if (isViewOnly)
                        {
                            actionPicker.Add(StringResources.sale_picker_readonly);
                        }
                        else
                        {
                            if (SalesAnywhere.Model.Functional.WS.OESHIPAL)
                            {
                                actionPicker.Add(StringResources.sale_picker_s); 
                            }
                            // Ship-and-invoice needs both the ship and the invoice permission.
                            if (SalesAnywhere.Model.Functional.WS.OESHIPAL && SalesAnywhere.Model.Functional.WS.OEINVAL)
                            {
                                actionPicker.Add(StringResources.sale_picker_si);
                            }
                        }
                    }
                    else if (SalesAnywhere.Model.Functional.Sale.currentDocType == SalesAnywhere.Model.Functional.Utility.SALE_STAGE_SHIPMENT)
                    {
                        // This stage has no isEdit branch, so an editing session at the shipment
                        // stage reaches the else branch and gets the invoice option if OEINVAL is
                        // set.
                        if (isPaymentOnly)
                        {
                            actionPicker.Add(StringResources.sale_picker_paymentOnly);
                        }
                        else if (isViewOnly)
                        {
                            actionPicker.Add(StringResources.sale_picker_readonly);
                        }
                        else
                        {
                            if (SalesAnywhere.Model.Functional.WS.OEINVAL)
                            {
                                actionPicker.Add(StringResources.sale_picker_i);
                            }
                        }
                        
                    }
                    else if (SalesAnywhere.Model.Functional.Sale.currentDocType == SalesAnywhere.Model.Functional.Utility.SALE_STAGE_INVOICE)
                    {
                        // At the invoice stage, a document in neither payment-only nor view-only
                        // mode adds nothing here and gets the read-only entry from the empty-list
                        // fallback.
                        if (isPaymentOnly)
                        {
                            actionPicker.Add(StringResources.sale_picker_paymentOnly);
                        }
                        else if (isViewOnly)
                        {
                            actionPicker.Add(StringResources.sale_picker_readonly);
                        }
                    }

                }
                else if (Utility.currentType == Utility.SALE_TYPE_QUOTE)
                {
                    // For quotes the mode flags are checked before the stage, the reverse of the
                    // OE branch.
                    if (isPaymentOnly)
                    {
                        actionPicker.Add(StringResources.sale_picker_paymentOnly);
                    }
                    else if (isEdit)
                    {
                        actionPicker.Add(StringResources.sale_picker_edit);
                    }
                    else if (isViewOnly)
                    {
                        actionPicker.Add(StringResources.sale_picker_readonly);
                    }
                    else
                    {
                        // A -1 stage can only be saved as a quotation. Any other stage is offered
                        // conversion with the same permission and credit rules as the -1 OE case
                        // above.
                        if (SalesAnywhere.Model.Functional.Sale.currentDocType == -1)
                        {
                            actionPicker.Add(StringResources.sale_picker_quo);
                        }
                        else
                        {
                            bool isOverCreditLimit = (SalesAnywhere.Model.Functional.Utility.selectedCustomer.hasSetCreditLimit && SalesAnywhere.Model.Functional.Utility.selectedCustomer.amtOfBalance > SalesAnywhere.Model.Functional.Utility.selectedCustomer.amtOfCreditLimit) || SalesAnywhere.Model.Functional.Utility.selectedCustomer.onHold;
                            if (SalesAnywhere.Model.Functional.WS.OEORDAL || SalesAnywhere.Model.Functional.WS.OEPOORD)
                            {
                                actionPicker.Add(StringResources.sale_picker_o); //Convert to order
                            }
                            if (SalesAnywhere.Model.Functional.WS.OEPOORD && SalesAnywhere.Model.Functional.WS.OESHIPAL && !isOverCreditLimit)
                            {
                                actionPicker.Add(StringResources.sale_picker_os); //convert to order and shipment
                            }
                            if (SalesAnywhere.Model.Functional.WS.OEPOORD && SalesAnywhere.Model.Functional.WS.OESHIPAL && SalesAnywhere.Model.Functional.WS.OEINVAL && !isOverCreditLimit)
                            {
                                actionPicker.Add(StringResources.sale_picker_osi);

                            }
                        }
                    }

                }

                // Keeps the list non-empty, so SelectedIndex = 0 below always points at a real
                // entry. Example: an OE invoice-stage document in normal mode reaches here with
                // zero entries and gets read-only.
                if (actionPicker.Count == 0)
                {
                    actionPicker.Add(StringResources.sale_picker_readonly);
                }

                // Detaching before ItemsSource is replaced keeps setStage from firing while the
                // picker resets its selection. Reattaching afterwards lets the selection made
                // below raise it, and removing first keeps repeated calls from stacking
                // subscriptions. Removal with a new delegate works because delegates compare equal
                // by target and method.
                picker.SelectedIndexChanged -= new EventHandler(setStage);
                picker.ItemsSource = actionPicker;
                picker.SelectedIndexChanged += new EventHandler(setStage);

                // A stage passed in from a previous step wins. Otherwise the "CYROTOR"
                // customization may preselect the fullest allowed stage, but only if the
                // permission checks have put it in the list. In every other case the first entry
                // is selected.
                if (string.IsNullOrEmpty(nextAction))
                {
                if (WS.customizations.Contains("CYROTOR"))
                {
                    // The full order-ship-invoice default needs defaultPOSInv plus all four order,
                    // ship and invoice permissions; the ship default is tried only when
                    // defaultPOSInv is off.
                    if (WS.defaultPOSInv && WS.OEORDAL && WS.OEPOORD && WS.OESHIPAL && WS.OEINVAL)
                    {
                        // Checking Contains first falls back to the first entry when
                        // credit status has dropped this option.
                        if (picker.ItemsSource.Contains(StringResources.sale_picker_osi))
                            picker.SelectedItem = StringResources.sale_picker_osi;
                        else
                            picker.SelectedIndex = 0;
                    }
                    else if (WS.defaultPOSShip && !WS.defaultPOSInv && WS.OEORDAL && WS.OEPOORD && WS.OESHIPAL)
                    {
                        // Same Contains check as above, applied to the order-and-ship entry.
                        if (picker.ItemsSource.Contains(StringResources.sale_picker_os))
                            picker.SelectedItem = StringResources.sale_picker_os;
                        else
                            picker.SelectedIndex = 0;
                    }
                    else
                    {
                        picker.SelectedIndex = 0;
                    }
                }
                else
                {
                    picker.SelectedIndex = 0;
                }
            } else
                {
                    // Selection is by string value, so nextAction must equal one of the
                    // StringResources entries added above to select anything.
                    picker.SelectedItem = nextAction;
                }
                
                // The date pickers are refreshed from the shared Sale values on every call, after
                // the stage selection is made.
                expectedShipDate.Date = SalesAnywhere.Model.Functional.Sale.expectedShipDate;
                docShipDate.Date = SalesAnywhere.Model.Functional.Sale.docShipDate;

            }

            /// <summary>
            /// Unlike the overload above, this one does not call GetVersion, does not detach
            /// setStage, applies no credit check and adds no read-only fallback. If setStage is
            /// already subscribed, both assignments at the end can raise it.
            /// </summary>
            private void initPicker(string selectedItem)
            {
                actionPicker = new ObservableCollection<string>();
                if (SalesAnywhere.Model.Functional.Utility.currentType == SalesAnywhere.Model.Functional.Utility.SALE_TYPE_OE)
                {
                    // Here a quotation-stage document is handled together with the -1 case and
                    // offered the order options directly.
                    if (SalesAnywhere.Model.Functional.Sale.currentDocType == -1 || SalesAnywhere.Model.Functional.Sale.currentDocType == SalesAnywhere.Model.Functional.Utility.SALE_STAGE_QUOTATION) //Q
                    {
                        if (isPaymentOnly)
                        {
                            actionPicker.Add(StringResources.sale_picker_paymentOnly);
                        }
                        else if (isEdit)
                        {
                            actionPicker.Add(StringResources.sale_picker_edit);
                        }
                        else if (isViewOnly)
                        {
                            actionPicker.Add(StringResources.sale_picker_readonly);
                        }
                        else
                        {
                            // The order entry is added with no permission check in this overload.
                            actionPicker.Add(StringResources.sale_picker_o); //Save
                            if (SalesAnywhere.Model.Functional.WS.OESHIPAL)
                            {
                                actionPicker.Add(StringResources.sale_picker_os); //Save
                            }
                            // In this overload order-ship-invoice needs only OEINVAL, not OESHIPAL
                            // as well.
                            if (SalesAnywhere.Model.Functional.WS.OEINVAL)
                            {
                                actionPicker.Add(StringResources.sale_picker_osi);
                            }
                        }

                    }
                    else if (SalesAnywhere.Model.Functional.Sale.currentDocType == SalesAnywhere.Model.Functional.Utility.SALE_STAGE_ORDER) //SO
                    {
                        if (isPaymentOnly)
                        {
                            actionPicker.Add(StringResources.sale_picker_paymentOnly);
                        }
                        else if (isEdit)
                        {
                            actionPicker.Add(StringResources.sale_picker_edit);
                        }
                        else if (isViewOnly)
                        {
                            actionPicker.Add(StringResources.sale_picker_readonly);
                        }
                        else
                        {
                            if (SalesAnywhere.Model.Functional.WS.OESHIPAL)
                            {
                                actionPicker.Add(StringResources.sale_picker_s); //Save
                            }
                            // Ship-and-invoice likewise depends on OEINVAL alone here.
                            if (SalesAnywhere.Model.Functional.WS.OEINVAL)
                            {
                                actionPicker.Add(StringResources.sale_picker_si);
                            }
                        }
                    }
                    else if (SalesAnywhere.Model.Functional.Sale.currentDocType == SalesAnywhere.Model.Functional.Utility.SALE_STAGE_SHIPMENT)
                    {
                        if (isPaymentOnly)
                        {
                            actionPicker.Add(StringResources.sale_picker_paymentOnly);
                        }
                        else if (isViewOnly)
                        {
                            actionPicker.Add(StringResources.sale_picker_readonly);
                        }
                        else
                        {
                            if (SalesAnywhere.Model.Functional.WS.OEINVAL)
                            {
                                actionPicker.Add(StringResources.sale_picker_i);
                            }
                        }
                    }
                    else if (SalesAnywhere.Model.Functional.Sale.currentDocType == SalesAnywhere.Model.Functional.Utility.SALE_STAGE_INVOICE)
                    {
                        if (isPaymentOnly)
                        {
                            actionPicker.Add(StringResources.sale_picker_paymentOnly);
                        }
                        else if (isViewOnly)
                        {
                            actionPicker.Add(StringResources.sale_picker_readonly);
                        }
                        else
                        {
                            // Unlike the first overload, the invoice stage offers the invoice
                            // entry in normal mode.
                            actionPicker.Add(StringResources.sale_picker_i);
                        }
                    }

                }
                else if (SalesAnywhere.Model.Functional.Utility.currentType == SalesAnywhere.Model.Functional.Utility.SALE_TYPE_QUOTE)
                {
                    // For quotes this overload ignores the mode flags and always offers only the
                    // quotation entry.
                    actionPicker.Add(StringResources.sale_picker_quo);
                }


                picker.ItemsSource = actionPicker;

                // The entry passed in is reselected by value after the list is rebuilt.
                picker.SelectedItem = selectedItem;
            }

            #region ItemSelect
            async void SaleItemList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
            {
                // Clearing SelectedItem further down raises this event again with a null item;
                // this return ends that second call.
                if (e.SelectedItem == null)
                    return;

                // Clearing the selection removes the row highlight so the same row can be tapped
                // again, while nothing is opened. Progress is not on yet, so these early returns
                // need no Off.
                if (isPaymentOnly)
                {
                    ((ListView)sender).SelectedItem = null;
                    return;
                }

                if(isViewOnly)
                {
                    ((ListView)sender).SelectedItem = null;
                    return;
                }

                // In offline mode the local database must pass DBVaild before an item can be
                // opened. This return leaves the row selected.
                if (GetofflineOrOnlineData.getoffline())
                {

                    if (!Localfunction.DBVaild())
                    {
                        await DisplayAlert(StringResources.prompt_message, StringResources.msg_OfflineItemPriceNotVaild, StringResources.prompt_ok);
                        return;
                    }
                }

                //Not editable approved item for SO
                //Not editable for fully Invoiced of SI
                if (SalesAnywhere.Model.Functional.Sale.invInfo != null)
                {
                    // With invInfo present, the item is blocked when the stage equals
                    // INQ_STAGE_INVOICE and its itemType is not "2", or when currentDocType is 2.
                    if ((SalesAnywhere.Model.Functional.Sale.currentDocType == SalesAnywhere.Model.Functional.Utility.INQ_STAGE_INVOICE && (e.SelectedItem as SaleItem).itemType != "2") ||
                        (SalesAnywhere.Model.Functional.Sale.currentDocType == 2))
                    {
                        ((ListView)sender).SelectedItem = null;
                        return;
                    }
                }


                // From here on, every exit path must call progress.Off, as each of the returns
                // below does.
                progress.On();
                int idx = 0;

                // The index comes from whichever list is showing and is then used directly on
                // Utility.saleItemCollection, so that list must hold the same items in the same
                // order.
                if (SalesAnywhere.Model.Functional.Utility.IsPhoneOrPortrait())
                {
                    idx = (SaleItemList_phone.ItemsSource as ObservableCollection<SaleItem>).IndexOf(e.SelectedItem as SaleItem);

                    // Completed items are not opened; the selection is cleared and progress
                    // stopped before returning.
                    if (SalesAnywhere.Model.Functional.Utility.saleItemCollection[idx].isCompleted)
                    {
                        SaleItemList_phone.SelectedItem = null;
                        progress.Off();
                        return;
                    }
                }
                else
                {
                    idx = (SaleItemList_tablet.ItemsSource as ObservableCollection<SaleItem>).IndexOf(e.SelectedItem as SaleItem);

                    if (SalesAnywhere.Model.Functional.Utility.saleItemCollection[idx].isCompleted)
                    {
                        SaleItemList_tablet.SelectedItem = null;
                        progress.Off();
                        return;
                    }
                }

                // Stored together with the copy made below, so the selected item and its position
                // are both available from Utility.
                SalesAnywhere.Model.Functional.Utility.temp_selectedItemIndex = idx;

                //sort
                if (SalesAnywhere.Model.Functional.Utility.saleItemCollection[idx].serialNo.Count > 0)
                {
                    // The sorted list replaces the one on the collection's item itself, not only
                    // on the copy. Example: serials "B", "A" become "A", "B".
                    SalesAnywhere.Model.Functional.Utility.saleItemCollection[idx].serialNo = SalesAnywhere.Model.Functional.Utility.saleItemCollection[idx].serialNo.OrderBy(o => o).ToList();
                }

                if (SalesAnywhere.Model.Functional.Utility.saleItemCollection[idx].lotNo.Count > 0)
                {
                    SalesAnywhere.Model.Functional.Utility.saleItemCollection[idx].lotNo = SalesAnywhere.Model.Functional.Utility.saleItemCollection[idx].lotNo.OrderBy(o => o.lot).ToList();
                }

                // The item is copied with the SaleItem copy constructor, so
                // Utility.temp_selectedItem holds a separate SaleItem object from the one in the
                // collection.
                SalesAnywhere.Model.Functional.Utility.temp_selectedItem = new SaleItem(SalesAnywhere.Model.Functional.Utility.saleItemCollection[idx]);

                // Stays false unless both the stage condition and the lot-or-serial condition
                // below hold.
                bool isOverCreditLimit = false;

                //editting/viewing sales doc or create new sales doc lot & serial check
                if ((Utility.nextPostDocType == SALE_STAGE_ORDER && currentDocType == -1) ||
                    (currentDocType == SALE_STAGE_QUOTATION && Utility.nextPostDocType == INQ_STAGE_ORDER) ||
                    (currentDocType == SALE_STAGE_ORDER && SalesAnywhere.Model.Functional.Sale.isEdit))
                {
               
                    if (Utility.temp_selectedItem.hasLot || Utility.temp_selectedItem.hasSerial)
                    {

                        // The flag becomes true if the customer is over the limit or on hold, or
                        // if the current invoice is on hold; a null invoice skips the invoice
                        // check.
                        bool isOverCreditLimit1 = (Utility.selectedCustomer.hasSetCreditLimit && Utility.selectedCustomer.amtOfBalance > Utility.selectedCustomer.amtOfCreditLimit) || Utility.selectedCustomer.onHold;
                        bool isOverCreditLimit2 = Utility.selectedCustomer.onHold;
                        bool isOverCreditLimit3 = false;
                        if (invoice != null)
                        {
                            isOverCreditLimit3 = invoice.onHold;
                        }
                        if (isOverCreditLimit1 || isOverCreditLimit2 || isOverCreditLimit3)
                        {
                            isOverCreditLimit = true;
                        }
                        
                    }
                }
                // PushAsync completes once the page is pushed, not when it closes, so the
                // selection is cleared and progress stopped while the lot/serial page is still
                // showing.
                await Navigation.PushAsync(new Lot_Serial_TabbedPage(isEdit, isOverCreditLimit));
                ((ListView)sender).SelectedItem = null;

                progress.Off();
            }
        #endregion
      
            private async void AddItemButtonClicked(object sender, EventArgs e)
            {
                progress.On();
                
                // The flag is true only when an invoice object exists and the document is neither
                // a quotation nor an order being edited. Example: order stage with isEdit true
                // gives false, and with isEdit false and an invoice present gives true.
                await Navigation.PushAsync(new SearchItem(invoice != null && (currentDocType != Utility.SALE_STAGE_QUOTATION && (currentDocType != Utility.SALE_STAGE_ORDER || !isEdit))));

                progress.Off();
            }

            private void CameraItemButtonClicked(object sender, EventArgs e)
            {
                // IsAccelOn is set before Scan starts. The scan result is not read in this method.
                scanner.IsAccelOn = true;
                scanner.Scan();
            }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            progress.On();
            // The customer detail page gets true whenever this document is view-only or
            // payment-only.
            await Navigation.PushAsync(new CustomerDetail(isViewOnly || isPaymentOnly));

            progress.Off();
        }

        private async void TaxAmount_Tapped(object sender, EventArgs e)
        {
            // The tax amount tap has an effect only in offline mode. The current Tax_phone text is
            // passed to the input page as its starting value.
            if (GetofflineOrOnlineData.getoffline())
            {

                progress.On();
                await Navigation.PushAsync(new TaxInput(Tax_phone.Text));
                progress.Off();
            }
        }
    }
}
