/*
 * Builds the point-of-sale order entry page and sets up its controls from static state shared
 * through Sale, Utility and WS. The constructor reads the customization list, the web-service
 * version, permission flags and the current document type. From these it picks which document
 * stage a post will create, wires the button, list and scanner handlers, and finally binds the
 * page to itself. Helper methods then relabel the document discount, style the tax frame, enable
 * or hide the document detail fields, refresh the customer header and preselect the ship-via.
 * These helpers read Sale.isEdit, Sale.currentDocType and Utility.nextPostDocType, so those values
 * must be set before the helpers run, as the constructor does.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SalesAnywhere.Functional;
using SalesAnywhere.Interface;
using SalesAnywhere.Model;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using SalesAnywhere.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PropertyHelper = SalesAnywhere.Model.Functional.PropertyHelper;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PosPage : CustContentPage
    {
        ObservableCollection<SelectItem<SaleItem>> searchItemList = new ObservableCollection<SelectItem<SaleItem>>();
        List<SaleItem> tempSelectList = new List<SaleItem>();
        bool loadList = true;
        Color selectedGridColor = Color.FromRgb(254, 240, 158);
        /// <summary>
        /// Built as the base URL, a slash and the word output, so a base URL of B gives B/output.
        /// </summary>
        readonly string pdfDirectory = string.Format("{0}/{1}", Setting.BaseUrl, "output");
        /// <summary>
        /// Resolved once per page through the Xamarin.Forms DependencyService, which returns null
        /// when no platform implementation is registered.
        /// </summary>
        IDownloader downloader = DependencyService.Get<IDownloader>();
        ObservableCollection<string> ShipViaList = new ObservableCollection<string>();
        ObservableCollection<SelectItem<SaleItem>> searchMiscellaneousItemList = new ObservableCollection<SelectItem<SaleItem>>();
        List<SaleItem> tempSelectMiscList = new List<SaleItem>();
        /// <summary>
        /// The search texts for item number, item description and the miscellaneous equivalents
        /// start as empty strings rather than null.
        /// </summary>
        string itemNoSearch = "";
        string itemDescSearch = "";
        string miscItemNoSearch = "";
        string miscItemDescSearch = "";
        List<KittingItem> tempKittingItems = new List<KittingItem>();
        List<SaleItem> tempSaleItemList = new List<SaleItem>();
        // to store the result of the image view
        List<Tuple<string, ObservableCollection<SaleItem>>> ImageViewResults = new List<Tuple<string, ObservableCollection<SaleItem>>>();
        //End: Image view
        string leftToRightNoKitNoItem = String.Empty;
        string scanneddata = "";
        /// <summary>
        /// Each flag is stored on the page, and Edit is also copied into the static Sale.isEdit,
        /// which the helper methods read. Calling with no arguments leaves all four modes false.
        /// </summary>
        public PosPage(bool Edit = false, bool paymentOnly = false, bool copy = false, bool viewOnly = false)
		{
			InitializeComponent();
			// The item list reuses the template of PosTransListing, while the miscellaneous list
			// and the group grid get templates built in code.
			Item_Listview.ItemTemplate = PosTransListing.ItemTemplate;
			Misc_Listview.ItemTemplate = CreateItemRowTemplate();
			GridViewItemGroup.ItemTemplate = CreateItemGroupTemplate();
            // When the customization list contains this flag, or the web-service version compares
            // at or above WS.Ver6900, the page shows the drill-down, sales history and
            // change-customer buttons and recolours the customer header with white text. The same
            // test later gates Ship All and the change-customer button.
            if(WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >=0)
            {
                ChangeCustomerButton.IsVisible = true;
                SalesHistoryButton.IsVisible = true;
                CurQtySalesOrderDrillDownButton.IsVisible = true;
                CurQtyPurchaseOrderDrillDownButton.IsVisible = true;
                CurQtyCommittedDrillDownButton.IsVisible = true;
                AllQtySalesOrderDrillDownButton.IsVisible = true;
                AllQtyPurchaseOrderDrillDownButton.IsVisible = true;
                AllQtyCommittedDrillDownButton.IsVisible = true;
                CustomerInfoStack.BackgroundColor = Color.FromHex("#5681ba");
                CustomerCurrencyFrame.BorderColor = Color.White;
                CustomerCurrencyFrame.BackgroundColor = Color.Transparent;
                CustomerPriceListFrame.BorderColor = Color.White;
                CustomerPriceListFrame.BackgroundColor = Color.Transparent;

                CustomerCurrency_phone.TextColor = Color.White;
                CustomerPriceList.TextColor = Color.White;
            }

            // A new 16-character random string is stored in the shared Utility.UUID each time this
            // page is constructed, so every new page replaces the previous value.
            Utility.UUID = RandomStringGenerator.GetRandString(16);

            // A second customization flag hides the standard unit price header and shows an
            // alternative base price header in its place.
            if(WS.customizations.Contains("SYVOBEX"))
            {
                StandardUnitPriceHeader.IsVisible = false;
                SYVOBEXBasePriceHeaderCus.IsVisible = true;
            }

            // The sales history button's enabled state follows WS.SALESHIST directly, even when
            // the button was made visible above.
            if (WS.SALESHIST)
            {
                SalesHistoryButton.IsEnabled = true;
            }
            else
            {
                SalesHistoryButton.IsEnabled = false;
            }

            isEdit = Edit;
            isPaymentOnly = paymentOnly;
            isViewOnly = viewOnly;
            Sale.isEdit = Edit;

            // A currentDocType of -1 marks a document that has not been saved yet. Only in that
            // case are the document discount settings zeroed, so an edited or viewed document
            // keeps its stored discount.
            if (Sale.currentDocType == -1)
            {
                Sale.docDiscIncludedMisc = false;
                Sale.docDiscPer = 0;
                Sale.docDiscAmt = 0;
            }
            
            progress = new ProgressHelper(this);

            progress.DisableToolbarItems = false;
            needRenew = true;
            WS.OEItems = new List<OEItemInfo>();

            // Computed from the type in effect on entry, before the posting-path selection below
            // overwrites Utility.currentType.
            isOE = (Utility.currentType == Utility.SALE_TYPE_OE || Utility.currentType == Utility.SALE_TYPE_QUOTE);

            Item_Listview.ItemSelected += Item_ListView_Selected;
            SizeChanged += ScreenRotated;

            // Signature state is cleared so that each page starts unsigned.
            Utility.IsSigned = false;
            Utility.SignString = "";

            //create cache list for lot/serial no placeholder
            Utility.initCacheSerialAndLot();
            // Fresh collections replace the shared static ones for removed and added items, and
            // the edit flag is cleared, so tracking starts empty for this page.
            actionPicker = new ObservableCollection<string>();
            Utility.removedItemCollection = new ObservableCollection<SaleItem>();
            Utility.addedItemCollection = new ObservableCollection<SaleItem>();
            Sale.hasEdit = false;

            // Both scanner instances raise the same Scanner_ScanResult handler, so item scans and
            // document scans arrive at one place.
            scanner = new Scanner(this);
            scanner.ScanResult += Scanner_ScanResult;
            Docscanner = new Scanner(this);
            Docscanner.ScanResult += Scanner_ScanResult;
            
            CustomerName_phone.Text = Utility.selectedCustomer.customerName;
            PostButton.Clicked += PostButton_Clicked;
            ViewButton.Clicked += ViewButtonClicked;
            ShareButton.Clicked += ShareButtonClicked;
            PaymentButton.Clicked += PaymentButtonClicked;
            VoidButton.Clicked += VoidButtonClicked;
            PrintButton.Clicked += PrintButtonClicked;


            // A loaded document shows its number from the field matching its stage: the order
            // number for orders and quotations, the shipment number for shipments, and the invoice
            // number for invoices.
            if (Sale.currentDocType != -1)
            {
                if(Sale.currentDocType == Utility.SALE_STAGE_ORDER || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                {
                    DocNo_phone.Text = Sale.invoice.orderNo;
                }
                if(Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
                {
                    DocNo_phone.Text = Sale.invoice.shipNo;
                }
                else if(Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
                {
                    DocNo_phone.Text = Sale.invoice.invoiceNo;
                }
            }
            // Only a new OE sale starts with an empty shared item collection. Quotes and loaded
            // documents keep whatever Utility.saleItemCollection already holds.
            if (Utility.currentType == Utility.SALE_TYPE_OE && Sale.currentDocType == -1)
            {
                Utility.saleItemCollection = new ObservableCollection<SaleItem>();
            }

            // When the override is on, the back action awaits GoBackWarning instead of leaving the
            // page directly.
            if (EnableBackButtonOverride)
            {
                CustomBackButtonAction = async () =>
                {
                    await GoBackWarning();
                    return;
                };
            }

            Title = String.Format(StringResources.title_pos_user, WS.currentUser);

            Utility.IsPosMode = true;
            Utility.PosFullSale = true;
            // Picks the stage a post will produce, in this order of priority: quotation, then
            // order-ship-invoice, then order-ship, then order only. For example, with
            // defaultPOSInv true but OESHIPAL false, the invoice branch fails and the shipment
            // branch fails because it needs defaultPOSInv false. The order branch is then taken
            // only if defaultPOSOrder is set, defaultPOSShip is not, and OEORDAL holds; otherwise
            // the error branch runs.
            if (WS.defaultPOSQuot && WS.OEQUOT)
            {
                Utility.currentType = Utility.SALE_TYPE_QUOTE;
                Utility.nextPostDocType = Utility.SALE_STAGE_QUOTATION;
                ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.lbl_quotation;
            }
            else if (WS.defaultPOSInv && WS.OEORDAL && WS.OEPOORD && WS.OESHIPAL && WS.OEINVAL)
            {
                Utility.currentType = Utility.SALE_TYPE_OE;
                Utility.nextPostDocType = Utility.SALE_STAGE_INVOICE;
                ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.lbl_Order + " ▸ " + StringResources.lbl_shipment + " ▸ " + StringResources.lbl_inv;
            }
            else if (WS.defaultPOSShip && !WS.defaultPOSInv && WS.OEORDAL && WS.OEPOORD && WS.OESHIPAL)
            {
                Utility.currentType = Utility.SALE_TYPE_OE;
                Utility.nextPostDocType = Utility.SALE_STAGE_SHIPMENT;
                ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.lbl_Order + " ▸ " + StringResources.lbl_shipment;
            }
            else if (WS.defaultPOSOrder && !WS.defaultPOSShip && WS.OEORDAL)
            {
                Utility.currentType = Utility.SALE_TYPE_OE;
                Utility.nextPostDocType = Utility.SALE_STAGE_ORDER;
                ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.lbl_Order;
            }
            else
            {
                // When no branch matches, both the type and the next stage get the value 99, and
                // the action label shows the error prompt instead of a stage path.
                Utility.currentType = 99;
                Utility.nextPostDocType = 99;
                ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.prompt_error;
            }
            // Print, void and payment buttons always start hidden on a newly built page.
            PrintButton.IsVisible = false;
            VoidButton.IsVisible = false;
            PaymentButton.IsVisible = false;
            // Uncommit-all copies the enabled state of commit-all, so the two become usable
            // together.
            CommitAllButton.IsEnabled = IsLeftCommitEnable();
            UnCommitAllButton.IsEnabled = CommitAllButton.IsEnabled;
            RightCommitButton.IsVisible = IsRightCommitVisible();
            AutoAssignLotSerialButton.IsVisible = IsAutoAssignLotSerialVisible();
            // The auto-assign button is enabled only while FullyAssignLotSerial reports that
            // assignment is incomplete. Its enabled state is left untouched when the button is
            // hidden.
            if (AutoAssignLotSerialButton.IsVisible)
            {
                AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
            }
            

            // This runs after nextPostDocType is settled above, because the discount label for a
            // new document is chosen from it.
            SetDocDiscountLbl();

            RetSetKeepQuotation(true);

            ResetRightButtonEnabled();
            // Set last, after every control and flag above has its starting value.
            BindingContext = this;
            
        }

        /// <summary>
        /// Three cases decide which value picks the label. An edited, payment-only or view-only
        /// document uses its own currentDocType. A new document (-1) uses the stage a post will
        /// create, compared with the SALE_STAGE constants. Any other loaded document compares
        /// nextPostDocType with the INQ_STAGE constants. If no constant matches, the label keeps
        /// its previous text. Every path ends by restyling the tax frame.
        /// </summary>
        void SetDocDiscountLbl()
        {
            if (Sale.isEdit || isPaymentOnly || isViewOnly)
            {
                if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                {
                    DocDiscountLbl_phone.Text = StringResources.lbl_QuotDiscount;
                }
                else if (Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                {
                    DocDiscountLbl_phone.Text = StringResources.lbl_OrderDiscount;
                }
                else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
                {
                    DocDiscountLbl_phone.Text = StringResources.lbl_ShipDiscount;
                }
                else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
                {
                    DocDiscountLbl_phone.Text = StringResources.lbl_InvDiscount;
                }
            }
            else if (Sale.currentDocType == -1)
            {
                if (Utility.nextPostDocType == Utility.SALE_STAGE_QUOTATION)
                {
                    DocDiscountLbl_phone.Text = StringResources.lbl_QuotDiscount;
                }
                else if (Utility.nextPostDocType == Utility.SALE_STAGE_ORDER)
                {
                    DocDiscountLbl_phone.Text = StringResources.lbl_OrderDiscount;
                }
                else if (Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT)
                {
                    DocDiscountLbl_phone.Text = StringResources.lbl_ShipDiscount;
                }
                else if (Utility.nextPostDocType == Utility.SALE_STAGE_INVOICE)
                {
                    DocDiscountLbl_phone.Text = StringResources.lbl_InvDiscount;
                }
            }
            else
            {
                // For an existing document both the ship-invoice and the invoice posting stages
                // show the invoice discount label.
                if (Utility.nextPostDocType == Utility.INQ_STAGE_ORDER)
                {
                    DocDiscountLbl_phone.Text = StringResources.lbl_OrderDiscount;
                }
                else if (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP)
                {
                    DocDiscountLbl_phone.Text = StringResources.lbl_ShipDiscount;
                }
                else if (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE || Utility.nextPostDocType == Utility.INQ_STAGE_INVOICE)
                {
                    DocDiscountLbl_phone.Text = StringResources.lbl_InvDiscount;
                }
            }
            SetAutoCalcTaxTapped();
        }

        /// <summary>
        /// The frame shows the highlighted calculate-tax style when getoffline returns true, or
        /// when auto-calc is off, the document is unposted and Sale.hasEdit is true. The plain tax
        /// label on a transparent frame appears only when getoffline returns false and at least one
        /// of these holds: auto-calc is on, the document is posted, or there are no edits.
        /// </summary>
        void SetAutoCalcTaxTapped()
        {

            if (PropertyHelper.GetAutoCalcTaxProperties() || isPosted || !Sale.hasEdit)
            {
                if (!GetofflineOrOnlineData.getoffline())
                {
                    AutoCalcTaxFrame.BorderColor = Color.Transparent;
                    AutoCalcTaxFrame.BackgroundColor = Color.Transparent;
                    TaxLabel.Text = StringResources.lbl_tax;
                }
                else
                {
                    AutoCalcTaxFrame.BorderColor = Color.Black;
                    AutoCalcTaxFrame.BackgroundColor = Color.FromHex("#5681ba");
                    TaxLabel.Text = StringResources.lbl_CalcTax;
                }
            }
            else
            {
                AutoCalcTaxFrame.BorderColor = Color.Black;
                AutoCalcTaxFrame.BackgroundColor = Color.FromHex("#5681ba");
                TaxLabel.Text = StringResources.lbl_CalcTax;
            }
            // Every call resets the tax text colours and hides the tax status indicator.
            Tax_phone.TextColor = Color.Black;
            Getting_tax_status.TextColor = Color.Black;
            Getting_tax_status.IsVisible = false;


        }

        /// <summary>
        /// Computes each flag once and then applies it to the matching label and control.
        /// Payment-only and view-only modes disable every editable field set here, and a shipment
        /// document also locks its ship dates, ship-via picker and PO field.
        /// </summary>
        void SetDocDetailFeildsVisbleAndEnable()
        {
            bool isExpectShipDateVisible = Sale.currentDocType != Utility.SALE_STAGE_INVOICE;
            bool isExpectShipDateEnable = !isPaymentOnly && !isViewOnly && Sale.currentDocType != Utility.SALE_STAGE_SHIPMENT;
            // Visible for a new document posting to a shipment, or for a loaded shipment that is
            // being edited, paid or viewed. Tracing an invoice that is being edited: the first
            // clause fails, the negated clause is false because isEdit is set, and the last clause
            // fails because the type is not a shipment, so the field is hidden.
            bool isDocShipDateVisible = (Sale.currentDocType == -1 && Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT) ||
                !(Sale.isEdit || isPaymentOnly || isViewOnly || Sale.currentDocType == -1 || Sale.currentDocType == Utility.SALE_STAGE_INVOICE || Utility.nextPostDocType == Utility.INQ_STAGE_ORDER) ||
                ((Sale.isEdit || isPaymentOnly || isViewOnly) && Sale.currentDocType != -1 && Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT);
            bool isDocShipDateEnable = !isPaymentOnly && !isViewOnly && Sale.currentDocType != Utility.SALE_STAGE_SHIPMENT;
            bool isShipVIaVisble = Sale.currentDocType != Utility.SALE_STAGE_INVOICE;
            bool isAddressEnable = !isPaymentOnly && !isViewOnly && Sale.currentDocType != Utility.SALE_STAGE_SHIPMENT;
            // An existing order allows PO editing only in edit mode. For a loaded order with
            // isEdit false the middle clause is false and the field is disabled, while a new
            // document (-1) passes that clause.
            bool isPoEnable = !isPaymentOnly && !isViewOnly && (Sale.currentDocType != Utility.SALE_STAGE_ORDER || Sale.isEdit) && Sale.currentDocType != Utility.SALE_STAGE_SHIPMENT && Sale.currentDocType != Utility.SALE_STAGE_INVOICE;
            bool isRefEnable = !isPaymentOnly && !isViewOnly && Sale.currentDocType != Utility.SALE_STAGE_INVOICE;
            bool isCommentEnable = !isPaymentOnly && !isViewOnly && Sale.currentDocType != Utility.SALE_STAGE_INVOICE;


            expectedShipDateLbl.IsVisible = isExpectShipDateVisible;
            expectedShipDate.IsVisible = isExpectShipDateVisible;
            expectedShipDate.IsEnabled = isExpectShipDateEnable;

            docShipDateLbl.IsVisible = isDocShipDateVisible;
            docShipDate.IsVisible = isDocShipDateVisible;
            docShipDate.IsEnabled = isDocShipDateEnable;

            shipViaLbl.IsVisible = isShipVIaVisble;
            shipViaPicker.IsVisible = isShipVIaVisble;
            // The ship-via picker uses the address rule, so it is locked for shipments and in
            // payment-only or view-only modes.
            shipViaPicker.IsEnabled = isAddressEnable;
           
            poNoInput.IsEnabled = isPoEnable;
            referenceInput.IsEnabled = isRefEnable;
            CommentEditor.IsEnabled = isCommentEnable;

            // The document discount fields need the OENOCONST or OEDOCDIST permission, and they
            // also need the page to be outside payment-only and view-only modes.
            Doc_Disc_Per_phone.IsEnabled = (WS.OENOCONST || WS.OEDOCDIST) && (!isPaymentOnly && !isViewOnly);
            Doc_Disc_Amt_phone.IsEnabled = (WS.OENOCONST || WS.OEDOCDIST) && (!isPaymentOnly && !isViewOnly);
            DiscIncludedMiscCheckBox_phone.IsEnabled = !isPaymentOnly && !isViewOnly;
            keepQuotCheckBox.IsEnabled = !isPaymentOnly && !isViewOnly;
            // Ship All is offered only for an existing order that will post to a shipment or a
            // shipment-invoice, and only while it is neither being edited nor posted; every other
            // path hides the button.
            if(WS.customizations.Contains("CREATIVE") ||
                Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
            {
                if(Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                {
                    if(Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE ||
                        Utility.nextPostDocType == Utility.INQ_STAGE_SHIP)
                    {
                        if(!Sale.isEdit && !isPosted)
                        {
                            ShipAllButton.IsVisible = true;
                            ShipAllButton.IsEnabled = true;
                            ShipTotal.Text = StringResources.lbl_ShipAll + Environment.NewLine + StringResources.lbl_total;
                            // The button reads Unship All only when every line has ShipAll set and
                            // a quantity equal to outStandingQty. The first line failing either
                            // test switches the text to Ship All and ends the loop. For example,
                            // with a second line of quantity 3 against 5 outstanding, the text
                            // ends as Ship All. With no lines, the text is left as it was.
                            foreach (var item in Utility.saleItemCollection)
                            {
                                if (!item.ShipAll || item.quantity != item.outStandingQty)
                                {
                                    ShipAllButton.Text = StringResources.lbl_ShipAll;
                                    break;
                                }
                                else
                                    ShipAllButton.Text = StringResources.lbl_UnshipAll;
                            }
                        }
                        else
                            ShipAllButton.IsVisible = false;
                    }
                    else
                        ShipAllButton.IsVisible = false;
                }
                else
                    ShipAllButton.IsVisible = false;
            }
            else
                ShipAllButton.IsVisible = false;


        }

        /// <summary>
        /// Copies the current Utility.selectedCustomer into the header labels and hides each detail
        /// frame whose text is null, empty or whitespace.
        /// </summary>
        void ReloadCustDisplay()
        {
            CusInfo.Text = StringResources.lbl_Terms + ": " + Utility.selectedCustomer.terms + " • " +
                StringResources.lbl_creditAvail + ": " + Utility.selectedCustomer.CreditAvailableFMT;

            CustomerPriceList.Text = Utility.selectedCustomer.getPriceList();
            CustomerCurrency_phone.Text = Utility.selectedCustomer.currency;
            LocationLabel.Text = Utility.defaultLocation;
            CustomerName_phone.Text = Utility.selectedCustomer.customerName;
            CustomerType_phone.Text = Utility.selectedCustomer.custTypeFMT;


            CustomerCurrencyFrame.IsVisible = !string.IsNullOrWhiteSpace(CustomerCurrency_phone.Text);
            CustomerPriceListFrame.IsVisible = !string.IsNullOrWhiteSpace(CustomerPriceList.Text);
            CustomerTypeFrame.IsVisible = !string.IsNullOrWhiteSpace(CustomerType_phone.Text);

            // Changing the customer is allowed only for a new document that will post as a
            // quotation or an order, and only under the same customization or version test as the
            // constructor. The cover is shown whenever the button is disabled.
            if(WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
            {
                if (Sale.currentDocType == -1)
                {
                    if (Utility.nextPostDocType == Utility.SALE_STAGE_QUOTATION || Utility.nextPostDocType == Utility.SALE_STAGE_ORDER)
                    {
                        ChangeCustomerButton.IsEnabled = true;
                        ChangeCustomerButtonCover.IsVisible = false;
                    }
                    else
                    {
                        ChangeCustomerButton.IsEnabled = false;
                        ChangeCustomerButtonCover.IsVisible = true;
                    }
                }
                else
                {
                    ChangeCustomerButton.IsEnabled = false;
                    ChangeCustomerButtonCover.IsVisible = true;
                }
            }
            else
            {
                ChangeCustomerButton.IsEnabled = false;
                ChangeCustomerButtonCover.IsVisible = true;
            }

            

        }

        /// <summary>
        /// A new document preselects the customer's default ship-via and then lets
        /// SetCustomDefaultShipVia adjust it, while a loaded document uses Sale.shipVia. An empty
        /// code clears the selection.
        /// </summary>
        void initSetShipVia()
        {
            if (Sale.currentDocType == -1)
            {
                if (!string.IsNullOrEmpty(Utility.selectedCustomer.defShipVia))
                {
                    // The ItemsSource must be a List<ShipVia> holding an entry with this code,
                    // because First throws InvalidOperationException when nothing matches.
                    shipViaPicker.SelectedItem = (shipViaPicker.ItemsSource as List<ShipVia>).Where(a => a.Code == Utility.selectedCustomer.defShipVia).First();
                }
                else
                {
                    shipViaPicker.SelectedItem = null;
                }
                SetCustomDefaultShipVia();
            }
            else
            {
                if (!string.IsNullOrEmpty(Sale.shipVia))
                {
                    shipViaPicker.SelectedItem = (shipViaPicker.ItemsSource as List<ShipVia>).Where(a => a.Code == Sale.shipVia).First();
                }
                else
                {
                    shipViaPicker.SelectedItem = null;
                }
            }
        }
    }
}
