/*
 * Refreshes the CustomerItem sales-document page each time it appears and sets which controls show
 * and accept input. OnAppearing rebinds the shared item list, recalculates tax when the web
 * service version and online mode allow it, reloads customer details, the ship-via list and the
 * document number, and then applies the visibility and permission rules. Every rule reads shared
 * static state: Sale.currentDocType (-1 for a new document), Utility.nextPostDocType, the Sale
 * edit flags, WS option flags, and the page's isPaymentOnly and isViewOnly flags. The toolbar and
 * keep-quotation rules run after the field rules.
 */
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class CustomerItem : CustContentPage
    {

        /// <summary>
        /// Sets the button and field states first, then the Ship All button. The Ship All block can
        /// return early, so nothing should be added after it unless it also belongs on those return
        /// paths.
        /// </summary>
        private void SetDocDetailFeildsVisbleAndEnable()
        {     
            // Button
            if (Utility.currentType == Utility.SALE_TYPE_QUOTE || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
            {
                // Quote type or quotation stage hides print, void and payment and shows view and
                // share instead.
                PrintButton.IsVisible = VoidButton.IsVisible = PaymentButton.IsVisible = false;
                ViewButton.IsVisible = ShareButton.IsVisible = true;
            }
            else
            {
                PrintButton.IsVisible = VoidButton.IsVisible = PaymentButton.IsVisible = true;
                ViewButton.IsVisible = ShareButton.IsVisible = false;
            }
            // Makes both print buttons visible when either one is, so a quotation can regain a
            // print button here unless the quote-type check below hides it again.
            if (PrintButton.IsVisible || Tablet_PrintButton.IsVisible)
            {
                PrintButton.IsVisible = Tablet_PrintButton.IsVisible = true;
            }
            if (Utility.currentType == Utility.SALE_TYPE_QUOTE)
            {
                PrintButton.IsVisible = Tablet_PrintButton.IsVisible = false;
            }
            if (actionPicker == null || actionPicker.Count == 0)
            {
                PostButton.IsEnabled = Tablet_PostButton.IsEnabled = Tablet_Quo_PostButton.IsEnabled = picker.IsEnabled = false;
            }
            // Post needs the ButtonController permission and is off on payment-only or view-only
            // pages.
            PostButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_POST()) && !isPaymentOnly && !isViewOnly;
            Tablet_PostButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_POST()) && !isPaymentOnly && !isViewOnly;
            Tablet_Quo_PostButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_POST()) && !isPaymentOnly && !isViewOnly;
            ViewButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_VIEW());
            Tablet_ViewButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_VIEW());
            Tablet_Quo_ViewButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_VIEW());
            ShareButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_SHARE());
            Tablet_ShareButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_SHARE());
            Tablet_Quo_ShareButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_SHARE());

            PaymentButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_PAYMENT()) && !isViewOnly;
            Tablet_PaymentButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_PAYMENT()) && !isViewOnly;
            // While the sale has edits, only the phone payment button is disabled; the tablet one
            // keeps its permission result.
            if (Sale.hasEdit) PaymentButton.IsEnabled = false;

            VoidButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_VOID()) && !isViewOnly;
            Tablet_VoidButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_VOID()) && !isViewOnly;

            PrintButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_PRINT());
            Tablet_PrintButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_PRINT());
            // Text field
            bool expshipdate_isvisible = Sale.currentDocType != Utility.SALE_STAGE_INVOICE;
            // Expected ship date stays visible on shipments but is read-only there.
            bool expshipdate_isenabled = !isPaymentOnly && !isViewOnly && Sale.currentDocType != Utility.SALE_STAGE_SHIPMENT;

            // Visible in three cases. A new document whose next post is a shipment shows it. An
            // existing shipment that is being edited, paid or viewed shows it. Otherwise it shows
            // on a plain open existing document that is not an invoice, unless the next post is
            // INQ_STAGE_ORDER.
            bool docshipdate_isvisible = Sale.currentDocType == -1 && Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT ||
                !(Sale.isEdit || isPaymentOnly || isViewOnly || Sale.currentDocType == -1 || Sale.currentDocType == Utility.SALE_STAGE_INVOICE || Utility.nextPostDocType == Utility.INQ_STAGE_ORDER) ||
                (Sale.isEdit || isPaymentOnly || isViewOnly) && Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT;
            bool docshipdate_isenabled = !isPaymentOnly && !isViewOnly && Sale.currentDocType != Utility.SALE_STAGE_SHIPMENT;

            bool shipvia_isvisible = Sale.currentDocType != Utility.SALE_STAGE_INVOICE;
            bool shipvia_enabled = !isPaymentOnly && !isViewOnly && Sale.currentDocType != Utility.SALE_STAGE_SHIPMENT;

            // PO number is editable only for a document that is neither a shipment nor an invoice;
            // an existing order needs Sale.isEdit as well.
            bool ponoinput_enabled = !isPaymentOnly && !isViewOnly && (Sale.currentDocType != Utility.SALE_STAGE_ORDER || Sale.isEdit) &&
                Sale.currentDocType != Utility.SALE_STAGE_SHIPMENT && Sale.currentDocType != Utility.SALE_STAGE_INVOICE;

            bool ref_enabled = !isPaymentOnly && !isViewOnly && Sale.currentDocType != Utility.SALE_STAGE_INVOICE;
            bool commnt_enabled = !isPaymentOnly && !isViewOnly && Sale.currentDocType != Utility.SALE_STAGE_INVOICE;

            // Document discount needs either the OENOCONST or the OEDOCDIST option, plus an
            // editable page.
            bool dis_enabled = (WS.OENOCONST || WS.OEDOCDIST) && !isPaymentOnly && !isViewOnly;
            bool disperc_enabled = (WS.OENOCONST || WS.OEDOCDIST) && !isPaymentOnly && !isViewOnly; 
            bool chi_enabled = !isPaymentOnly && !isViewOnly;
            bool kqut_enabled = !isPaymentOnly && !isViewOnly;
            bool nline_enabled = !isPaymentOnly && !isViewOnly;
            expectedShipDateLbl.IsVisible = expectedShipDate.IsVisible = expshipdate_isvisible;
            expectedShipDate.IsEnabled = expshipdate_isenabled;

            shipDateStack.IsVisible = docShipDateLbl.IsVisible = docShipDate.IsVisible = docshipdate_isvisible;
            docShipDate.IsEnabled = docshipdate_isenabled;

            shipViaLbl.IsVisible = shipViaPicker.IsVisible = shipvia_isvisible;
            shipViaPicker.IsEnabled = shipvia_enabled;

            poNoInput.IsEnabled = ponoinput_enabled;

            ReferenceEntry.IsEnabled = ref_enabled;
            CommentEditor.IsEnabled = commnt_enabled;

            Doc_Disc_Per_phone.IsEnabled = dis_enabled;
            Doc_Disc_Amt_phone.IsEnabled = disperc_enabled;
            Doc_Disc_Per_tablet.IsEnabled = dis_enabled;
            Doc_Disc_Amt_tablet.IsEnabled = disperc_enabled;

            DiscIncludedMiscCheckBox_phone.IsEnabled = chi_enabled;
            DiscIncludedMiscCheckBox_tablet.IsEnabled = chi_enabled;
            keepQuotCheckBox.IsEnabled = kqut_enabled;

            NewLineSwitch.IsEnabled = nline_enabled;

            // Commit needs one of three cases: a new document going to order, an order being
            // edited, or a quotation moving to order. It also needs at least one item and the
            // OEORDCOM option. The null check short-circuits before Count is read.
            RightCommitButton.IsEnabled = (Sale.currentDocType == -1 && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER || (Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit
                || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && Utility.nextPostDocType == Utility.INQ_STAGE_ORDER))
                && Utility.saleItemCollection != null && Utility.saleItemCollection.Count >= 1 && WS.OEORDCOM;

            // Ship All
            if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
            {
                // Ship All appears only for an existing order that is not being edited and whose
                // next post is a shipment or a shipment with invoice. It also requires the
                // CREATIVE customization or a service version of Ver6900 or later.
                if (Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                {
                    if (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP)
                    {
                        if (!Sale.isEdit)
                        {
                            ShipAllButton.IsVisible = true;
                            // The first item that is not flagged ShipAll, or whose quantity
                            // differs from its outstanding quantity, sets the text to Ship All and
                            // stops the loop. The text becomes Unship All only when every item
                            // matches. Example: with items (flagged, 5 of 5) and then (not
                            // flagged), the text is Unship All after the first item and Ship All
                            // after the second. An empty list leaves the button visible with its
                            // old text.
                            foreach (SaleItem saleItem in Utility.saleItemCollection)
                            {
                                if (saleItem.ShipAll == false || saleItem.quantity != saleItem.outStandingQty)
                                {
                                    ShipAllButton.Text = StringResources.lbl_ShipAll;
                                    return;
                                }
                                else
                                {
                                    ShipAllButton.Text = StringResources.lbl_UnshipAll;
                                }
                            }
                            return;
                        }
                    }
                }
            }
            // Reached by every case the Ship All block does not return from.
            ShipAllButton.IsVisible = false;
        }


        /// <summary>
        /// Copies the selected customer's fields to the phone and tablet labels and hides each
        /// frame whose text is null or whitespace. The customer type exists only on the phone
        /// layout.
        /// </summary>
        private void ReloadCustDisplay()
        {   
            CustomerPriceList_phone.Text = Utility.selectedCustomer.getPriceList();
            CustomerPriceList_tablet.Text = Utility.selectedCustomer.getPriceList();
            CustomerCurrency_phone.Text = Utility.selectedCustomer.currency;
            CustomerCurrency_tablet.Text = Utility.selectedCustomer.currency;
            CustomerName_phone.Text = Utility.selectedCustomer.customerName;
            CustomerName_tablet.Text = Utility.selectedCustomer.customerName;
            CustomerType_phone.Text = Utility.selectedCustomer.custTypeFMT;
            CustomerCurrencyFrame_phone.IsVisible = !string.IsNullOrWhiteSpace(CustomerCurrency_phone.Text);
            CustomerCurrencyFrame_tablet.IsVisible = !string.IsNullOrWhiteSpace(CustomerCurrency_tablet.Text);
            CustomerPriceListFrame_phone.IsVisible = !string.IsNullOrWhiteSpace(CustomerPriceList_phone.Text);
            CustomerPriceListFrame_tablet.IsVisible = !string.IsNullOrWhiteSpace(CustomerPriceList_tablet.Text);
            CustomerTypeFrame.IsVisible = !string.IsNullOrWhiteSpace(CustomerType_phone.Text);

            // Changing the customer is allowed only on a new document whose next post is a
            // quotation or an order, under the same customization or version gate as Ship All. In
            // all other cases the buttons are disabled and covered.
            if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
            {
                if (Sale.currentDocType == -1)
                {
                    if (Utility.nextPostDocType == Utility.SALE_STAGE_QUOTATION || Utility.nextPostDocType == Utility.SALE_STAGE_ORDER)
                    {
                        ChangeCustomerButton_phone.IsEnabled = true;
                        ChangeCustomerButton_tablet.IsEnabled = true;
                        ChangeCustomerButtonCover_phone.IsVisible = false;
                        ChangeCustomerButtonCover_tablet.IsVisible = false;
                        return;
                    }
                }
            }
            ChangeCustomerButton_phone.IsEnabled = false;
            ChangeCustomerButton_tablet.IsEnabled = false;
            ChangeCustomerButtonCover_phone.IsVisible = true;
            ChangeCustomerButtonCover_tablet.IsVisible = true;
        }


        /// <summary>
        /// Any type other than new, shipment or invoice, including quotations and orders, shows the
        /// order number.
        /// </summary>
        private void LoadCurrentDocNo()
        {   
            if (Sale.currentDocType == -1)
            {
                CurrentDocNo.Text = StringResources.lbl_newDocDisplayPos;
            }
            else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
            {
                CurrentDocNo.Text = Sale.invInfo.shipNo;
            }
            else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
            {
                CurrentDocNo.Text = Sale.invInfo.invoiceNo;
            }
            else
            {
                CurrentDocNo.Text = Sale.invInfo.orderNo;
            }
        }

        /// <summary>
        /// OnappearingTime keeps counting appearances while the sale has edits and restarts at 1
        /// otherwise.
        /// </summary>
        protected async override void OnAppearing()
        {   
            base.OnAppearing();

            if (Sale.hasEdit)
            {
                OnappearingTime++;
            }
            else
            {
                OnappearingTime = 1;
            }

            // Setting an empty collection first makes the lists rebind even when the shared
            // collection is the same instance as before. Assigning an equal value to a bindable
            // property raises no change.
            SaleItemList_phone.ItemsSource = new ObservableCollection<SaleItem>();
            SaleItemList_phone.ItemsSource = Utility.saleItemCollection;
            SaleItemList_tablet.ItemsSource = new ObservableCollection<SaleItem>();
            SaleItemList_tablet.ItemsSource = Utility.saleItemCollection;

            CustomerType_phone.Text = Utility.selectedCustomer.custTypeFMT;

            // Tax is recalculated and awaited before the summary refresh is queued. This only
            // happens online and on a service version of at least minVerforTaxAndOffline.
            if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.minVerforTaxAndOffline) >= 0 && !GetofflineOrOnlineData.getoffline())
            {
                await CalcDocTax(false);
            }
            
            // Queued on the main thread so that Sale.updateInfo runs before refreshsummary reads
            // the totals.
            Device.BeginInvokeOnMainThread(() => {
                Sale.updateInfo();
                refreshsummary();
            });
            ReloadCustDisplay();
            // Balance is hidden on every appearance.
            lbl_balance_phone.IsVisible = Balance_phone.IsVisible = false;
            lbl_balance_tablet.IsVisible = Balance_tablet.IsVisible = false;
            picker.IsEnabled = PickerController.CheckEnabled(isEdit, isPaymentOnly, isViewOnly);
            ReferenceEntry.Text = Sale.reference;
            poNoInput.Text = Sale.poNumber;
            CommentEditor.Text = Utility.selectedCustomer.comment;

            expectedShipDate.Date = Sale.expectedShipDate;
            docShipDate.Date = Sale.docShipDate;
            // The ship-via list is fetched from the web service only once per page instance.
            // initSetShipVia needs ItemsSource to be filled before it runs.
            if (!isGetDocShipViaBefore)
            {
                shipViaPicker.ItemsSource = await WS.LoadAllShipVia(WS.currentDBID); // Get Docship via from webservice.
                initSetShipVia();
                isGetDocShipViaBefore = true;
            }

            LoadCurrentDocNo();

            // The same commit rule as in SetDocDetailFeildsVisbleAndEnable, which runs next and
            // computes it again.
            RightCommitButton.IsEnabled = (Sale.currentDocType == -1 && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER || (Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit
                || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && Utility.nextPostDocType == Utility.INQ_STAGE_ORDER))
                && Utility.saleItemCollection != null && Utility.saleItemCollection.Count >= 1 && WS.OEORDCOM;
            SetDocDetailFeildsVisbleAndEnable();
            
            ResetToolBarItems();

            RetSetKeepQuotation();
            SetAutoCalcTaxTapped();

            // On Android, a change of orientation since the last appearance rebuilds the toolbar
            // by removing and re-adding its items.
            if (Device.RuntimePlatform == "Android")
            {
                if (isPortrait != Utility.IsPhoneOrPortrait())
                {
                    Device.BeginInvokeOnMainThread(() => {
                        // The snapshot is required because the loop below would otherwise iterate
                        // the collection that Clear just emptied.
                        var tempList = ToolbarItems.ToList(); // 不要"线程中强制刷新UI" 这错误
                        ToolbarItems.Clear();
                        foreach (var item in tempList)
                            ToolbarItems.Add(item);
                    });
                }
            }

            // Stored after the comparison so that the next appearance can detect a rotation.
            isPortrait = Utility.IsPhoneOrPortrait();
            AutoAssignLotSerialButton.IsVisible = IsAutoAssignLotSerialVisible();
            if (AutoAssignLotSerialButton.IsVisible)
            {
                // Auto-assign stays visible but is disabled once every lot and serial is fully
                // assigned.
                AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
            }
        }

        private void ResetToolBarItems()
        {
            // Without Clear, each appearance would add the camera and add-item buttons again as
            // duplicates.
            ToolbarItems.Clear(); // Add it will not clear

            // Scanning and the camera are allowed for a new document, a quotation, or an order
            // being edited.
            if (Sale.currentDocType == -1 || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION || (Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit))
            {
                entScan.IsEnabled = true;
                ToolbarItems.Add(cameraButton);
            }
            else
            {
                entScan.IsEnabled = false;
            }

            if (!isPaymentOnly && !isViewOnly)
            {
                ToolbarItems.Add(addItemButton);
            }
        }

        public void RetSetKeepQuotation()
        {
            // Keep-quotation shows only for an existing quotation that is not being edited, that
            // is, one being converted onward.
            if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && !Sale.isEdit)
            {
                keepQuotLbl.IsVisible = true;
                keepQuotCheckBox.IsVisible = true;
            }
            else
            {
                keepQuotLbl.IsVisible = false;
                keepQuotCheckBox.IsVisible = false;
            }
        }

    }
}
