/*
 * Prepares the screen for a customer's sales document (quotation, order, shipment or invoice),
 * mostly by resetting and reading static state on Utility and Sale, not page-local data. The first
 * constructor handles new, edited, copied, view-only and payment-only documents, and filters line
 * items by the locations the user may access. The second constructor opens the page from a
 * quotation number with a smaller setup. Both constructors attach the same scan, list-selection
 * and button handlers, then end with SetDocDiscountLbl. SetDocDiscountLbl in turn calls
 * SetAutoCalcTaxTapped, so the discount label and tax styling are settled last, after the flags
 * they read have been set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Toasts;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Object;
using SalesAnywhere.Functional;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SelectedItemChangedEventArgs = Xamarin.Forms.SelectedItemChangedEventArgs;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerItem : CustContentPage
    {
        public string ReferenceText = "";
        /// <summary>
        /// Built once when the page is created, by appending "/output" to whatever Setting.BaseUrl
        /// holds at that moment.
        /// </summary>
        private readonly string pdfDirectory = string.Format("{0}/output", Setting.BaseUrl);
        /// <summary>
        /// Resolved through DependencyService when the page is created, so the platform project
        /// supplies the implementation.
        /// </summary>
        private Interface.IDownloader downloader = DependencyService.Get<Interface.IDownloader>();
        /// <summary>
        /// Both display flags are true unless the document type is shipment or invoice. Field
        /// initializers run before the constructor body, so they capture Sale.currentDocType at
        /// construction and do not follow later changes.
        /// </summary>
        bool isDisplayExpectedShipDate = !((Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT) || (Sale.currentDocType == Utility.SALE_STAGE_INVOICE));
        bool isDisplayDocShipVia = !((Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT) || (Sale.currentDocType == Utility.SALE_STAGE_INVOICE));
        /// <summary>
        /// Starts true; the first constructor overwrites it, while the quotation-number constructor
        /// leaves it true.
        /// </summary>
        bool isEnableDocShipVia = true;

        List<KittingItem> tempKittingItems = new List<KittingItem>();
        List<SaleItem> tempSaleItemList = new List<SaleItem>();
        /// <summary>
        /// isEdit, isPaymentOnly, isViewOnly and isPortrait are assigned only in the first
        /// constructor; after the second constructor they stay false.
        /// </summary>
        bool isEdit, isPaymentOnly, isViewOnly, isOE, isPortrait;
        bool isAfterPostedProcessing, isGetDocShipViaBefore, scanProcessing, shipAllClicked;
        int OnappearingTime;
        decimal qtyInLocation;
        string quotationNum, currUOM;
        double width, height;
        Scanner scanner, Docscanner;
        ObservableCollection<string> actionPicker;
        List<itemSameLocation> QtyAndCommitQtyinSalesCollection;

        public CustomerItem(Boolean Edit = false, Boolean paymentOnly = false, Boolean copy = false, Boolean viewOnly = false)
        {
            InitializeComponent();
            // Phone and tablet lists share one template instance, whose root points back to this
            // page so each row can reach it.
            SaleItemList_phone.ItemTemplate = SaleItemList_tablet.ItemTemplate = new DataTemplate(new SaleItemRowTemplate { root = this }.LoadDataTemplate);
            // The extra customer controls appear when the customizations include "CREATIVE" or the
            // current web-service version compares at or above Ver6900 (comparison result 0 or
            // more).
            if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
            {
                ChangeCustomerButton_phone.IsVisible = true;

                // On tablets or UWP, both the phone and tablet customer header variants get a blue
                // background, transparent frames, and white borders and text.
                if (Device.Idiom == TargetIdiom.Tablet || Device.RuntimePlatform.Equals("UWP"))
                {
                    CustomerInfoStack_phone.BackgroundColor = Color.FromHex("#5681ba");
                    CustomerCurrencyFrame_phone.BorderColor = Color.White;
                    CustomerCurrencyFrame_phone.BackgroundColor = Color.Transparent;
                    CustomerPriceListFrame_phone.BorderColor = Color.White;
                    CustomerPriceListFrame_phone.BackgroundColor = Color.Transparent;
                    CustomerCurrency_phone.TextColor = Color.White;
                    CustomerPriceList_phone.TextColor = Color.White;

                    CustomerInfoStack_tablet.BackgroundColor = Color.FromHex("#5681ba");
                    CustomerCurrencyFrame_tablet.BorderColor = Color.White;
                    CustomerCurrencyFrame_tablet.BackgroundColor = Color.Transparent;
                    CustomerPriceListFrame_tablet.BorderColor = Color.White;
                    CustomerPriceListFrame_tablet.BackgroundColor = Color.Transparent;
                    CustomerCurrency_tablet.TextColor = Color.White;
                    CustomerPriceList_tablet.TextColor = Color.White;
                }
            }

            Utility.NewLineSwitch = false;
            Utility.UUID = RandomStringGenerator.GetRandString(16);
            isEdit = Edit;
            isPaymentOnly = paymentOnly;
            isViewOnly = viewOnly;
            Sale.isEdit = Edit;
            Sale.TaxEdited = false;
            // The over-discount flag is cleared only for new documents that are not quotations;
            // edits and quotations keep their earlier value.
            if (!Sale.isEdit && Sale.currentDocType != Utility.SALE_STAGE_QUOTATION)
            {
                Sale.disAmtOver = false;
            }
            // enable DocShipVia
            isEnableDocShipVia = Sale.currentDocType != Utility.SALE_STAGE_ORDER || Sale.isEdit;
            progress = new ProgressHelper(this);
            Utility.IsSigned = false;
            Utility.SignString = "";
            Utility.initCacheSerialAndLot();

            actionPicker = new ObservableCollection<String>();

            Utility.removedItemCollection = new ObservableCollection<SaleItem>();
            Utility.addedItemCollection = new ObservableCollection<SaleItem>();

            // hasEdit keeps its earlier value only for a new document (-1) whose next stage is
            // quotation; every other case starts clean.
            if (Sale.currentDocType != -1 || Utility.nextPostDocType != Utility.SALE_STAGE_QUOTATION)
            {
                Sale.hasEdit = false;
            }

            // For documents that are not being edited, stock lines (itemType "1") at locations
            // outside WS.CanAccessLocation are handled differently by stage. A quotation drops
            // such lines, while an order keeps them with quantity 0. Either case marks the
            // document as edited.
            if (!Edit)
            {
                if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION || Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                {
                    if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                    {
                        // The loop iterates over a snapshot, because removing from an
                        // ObservableCollection while enumerating it directly would throw.
                        List<SaleItem> saleItemItemListToRemove = Utility.saleItemCollection.ToList();
                        foreach (SaleItem saleItem in saleItemItemListToRemove)
                        {
                            if (saleItem.itemType == "1")
                            {
                                if (!WS.CanAccessLocation.Contains(saleItem.location))
                                {
                                    // Dropped lines are kept in removedItemCollection so the
                                    // removal can be traced after they leave saleItemCollection.
                                    Utility.removedItemCollection.Add(saleItem);
                                    Utility.saleItemCollection.Remove(saleItem);
                                    Sale.hasEdit = true;
                                }
                            }
                        }
                    }
                    else if (Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                    {
                        foreach (SaleItem saleItem in Utility.saleItemCollection.ToList())
                        {
                            if (saleItem.itemType == "1")
                            {
                                if (!WS.CanAccessLocation.Contains(saleItem.location))
                                {
                                    // Order lines stay in the collection with zero quantity
                                    // instead of being removed, so their position and data remain.
                                    saleItem.quantity = 0;
                                    Sale.hasEdit = true;
                                }
                            }
                        }
                    }
                }
            }

            // Both scanners raise the same handler; the instances are kept separate but share one
            // result path.
            scanner = new Scanner(this);
            scanner.ScanResult += Scanner_ScanResult;
            Docscanner = new Scanner(this);
            Docscanner.ScanResult += Scanner_ScanResult;

            keepQuotCheckBox.IsChecked = false;
            initPicker();

            // Handlers and the customer name are set on both the phone and tablet variants, so
            // either layout works regardless of which one is shown.
            SaleItemList_tablet.ItemSelected += SaleItemList_ItemSelected;
            CustomerName_tablet.Text = Utility.selectedCustomer.customerName;

            SaleItemList_phone.ItemSelected += SaleItemList_ItemSelected;
            CustomerName_phone.Text = Utility.selectedCustomer.customerName;

            PostButton.Clicked += PostButtonClicked;
            ViewButton.Clicked += ViewButtonClicked;
            ShareButton.Clicked += ShareButtonClicked;
            PaymentButton.Clicked += PaymentButtonClicked;
            VoidButton.Clicked += VoidButtonClicked;
            PrintButton.Clicked += PrintButtonClicked;

            // For the quote sale type, only View and Share remain among these actions; Payment,
            // Void and Print are hidden.
            if (Utility.currentType == Utility.SALE_TYPE_QUOTE)
            {
                ViewButton.IsVisible = true;
                ShareButton.IsVisible = true;
                PaymentButton.IsVisible = false;
                VoidButton.IsVisible = false;
                PrintButton.IsVisible = false;
            }

            // A document type of -1 marks a new document. Its document discounts and tax are
            // zeroed, and the document-number label for the current layout is hidden. The other
            // layout's label is not touched.
            if (Sale.currentDocType == -1)
            {
                Sale.docDiscIncludedMisc = false;
                Sale.docDiscPer = 0;
                Sale.docDiscAmt = 0;
                Sale.tax = 0;

                if (Utility.IsPhoneOrPortrait())
                {
                    DocNo_phone.IsVisible = false;
                }
                else
                {
                    DocNo_tablet.IsVisible = false;
                }
            }
            else
            {
                // The order number is shown for orders and quotations, the ship number for
                // shipments and the invoice number for invoices. Any other type leaves the label
                // text as it was.
                if (Sale.currentDocType == Utility.SALE_STAGE_ORDER || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                {
                    DocNo_phone.Text = Sale.invoice.orderNo;
                    DocNo_tablet.Text = Sale.invoice.orderNo;
                }

                if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
                {
                    DocNo_phone.Text = Sale.invoice.shipNo;
                    DocNo_tablet.Text = Sale.invoice.shipNo;
                }
                else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
                {
                    DocNo_phone.Text = Sale.invoice.invoiceNo;
                    DocNo_tablet.Text = Sale.invoice.invoiceNo;
                }
            }

            // A new OE document starts with an empty item list, unless it comes from a home-page
            // promotion or is a copy; those cases keep the prepared items.
            if(Utility.currentType == Utility.SALE_TYPE_OE && Sale.currentDocType == -1 &&
                !Utility.isPromotionFromHomePage && !copy)
            {
                Utility.saleItemCollection = new ObservableCollection<SaleItem>();
            }

            if (this.EnableBackButtonOverride)
            {
                // A back-button press is routed through GoBackWarning instead of leaving the page
                // directly.
                this.CustomBackButtonAction = async () =>
                {
                    await GoBackWarning();
                };
            }

            NewLineSwitch.IsToggled = Utility.NewLineSwitch;

            AutoAssignLotSerialButton.IsVisible = IsAutoAssignLotSerialVisible();
            if (AutoAssignLotSerialButton.IsVisible == true)
            {
                // When shown, the button is enabled only while FullyAssignLotSerial reports that
                // lot and serial assignment is incomplete.
                AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
            }

            isPortrait = Utility.IsPhoneOrPortrait();

            // isOE covers both the order-entry and quote sale types.
            isOE = Utility.currentType == Utility.SALE_TYPE_OE || Utility.currentType == Utility.SALE_TYPE_QUOTE;

            // This call must come after isEdit, isPaymentOnly, isViewOnly and Sale.hasEdit are
            // set, because the label and tax styling read them.
            SetDocDiscountLbl();
        }

        /// <summary>
        /// Unlike the first constructor, this one applies no customization styling and does no
        /// location filtering or discount reset. It always hides the document number for the
        /// current layout and leaves NewLineSwitch and isEnableDocShipVia untouched.
        /// </summary>
        public CustomerItem(String quotationNum)
        {
            InitializeComponent();
            SaleItemList_phone.ItemTemplate = SaleItemList_tablet.ItemTemplate = new DataTemplate(new SaleItemRowTemplate { root = this }.LoadDataTemplate);
            Sale.isEdit = false;
            progress = new ProgressHelper(this);
            Utility.UUID = RandomStringGenerator.GetRandString(16);
            Utility.IsSigned = false;
            Utility.SignString = "";
            Utility.initCacheSerialAndLot();

            this.quotationNum = quotationNum;
            actionPicker = new ObservableCollection<String>();

            Utility.removedItemCollection = new ObservableCollection<SaleItem>();
            Utility.addedItemCollection = new ObservableCollection<SaleItem>();

            // hasEdit is always false here, so SetAutoCalcTaxTapped will show the plain tax label
            // style.
            Sale.hasEdit = false;

            scanner = new Scanner(this);
            scanner.ScanResult += Scanner_ScanResult;
            Docscanner = new Scanner(this);
            Docscanner.ScanResult += Scanner_ScanResult;

            initPicker();
            SaleItemList_tablet.ItemSelected += SaleItemList_ItemSelected;
            CustomerName_tablet.Text = Utility.selectedCustomer.customerName;

            SaleItemList_phone.ItemSelected += SaleItemList_ItemSelected;
            CustomerName_phone.Text = Utility.selectedCustomer.customerName;

            PostButton.Clicked += PostButtonClicked;
            ViewButton.Clicked += ViewButtonClicked;
            ShareButton.Clicked += ShareButtonClicked;
            PaymentButton.Clicked += PaymentButtonClicked;
            VoidButton.Clicked += VoidButtonClicked;
            PrintButton.Clicked += PrintButtonClicked;

            if (Utility.currentType == Utility.SALE_TYPE_QUOTE)
            {
                ViewButton.IsVisible = true;
                ShareButton.IsVisible = true;
                PaymentButton.IsVisible = false;
                VoidButton.IsVisible = false;
                PrintButton.IsVisible = false;
            }


            if (Utility.IsPhoneOrPortrait())
            {
                DocNo_phone.IsVisible = false;
            }
            else
            {
                DocNo_tablet.IsVisible = false;
            }

            if (this.EnableBackButtonOverride)
            {
                this.CustomBackButtonAction = async () =>
                {
                    await GoBackWarning();
                };
            }

            AutoAssignLotSerialButton.IsVisible = IsAutoAssignLotSerialVisible();
            if (AutoAssignLotSerialButton.IsVisible == true)
            {
                AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
            }

            isOE = Utility.currentType == Utility.SALE_TYPE_OE || Utility.currentType == Utility.SALE_TYPE_QUOTE;

            SetDocDiscountLbl();
        }

        /// <summary>
        /// Picks the document-discount caption. A document that is edited, view-only or
        /// payment-only is labelled by its current stage. A new document is labelled by its next
        /// stage using the SALE_STAGE constants. Any other document is labelled by its next stage
        /// using the INQ_STAGE constants. If no branch matches, the caption keeps its XAML text.
        /// Example: not editing, currentDocType -1 and nextPostDocType SALE_STAGE_ORDER give the
        /// order-discount caption.
        /// </summary>
        void SetDocDiscountLbl()
        {
            if (Sale.isEdit || isPaymentOnly || isViewOnly)
            {
                if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                {
                    DocDiscountLbl_phone.Text = StringResources.lbl_QuotDiscount;
                    DocDiscountLbl_tablet.Text = StringResources.lbl_QuotDiscount;
                }
                else if (Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                {
                    DocDiscountLbl_phone.Text = StringResources.lbl_OrderDiscount;
                    DocDiscountLbl_tablet.Text = StringResources.lbl_OrderDiscount;
                }
                else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
                {
                    DocDiscountLbl_phone.Text = StringResources.lbl_ShipDiscount;
                    DocDiscountLbl_tablet.Text = StringResources.lbl_ShipDiscount;
                }
                else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
                {
                    DocDiscountLbl_phone.Text = StringResources.lbl_InvDiscount;
                    DocDiscountLbl_tablet.Text = StringResources.lbl_InvDiscount;
                }
            }
            else
            {
                if (Sale.currentDocType == -1)
                {
                    if (Utility.nextPostDocType == Utility.SALE_STAGE_QUOTATION)
                    {
                        DocDiscountLbl_phone.Text = StringResources.lbl_QuotDiscount;
                        DocDiscountLbl_tablet.Text = StringResources.lbl_QuotDiscount;
                    }
                    else if (Utility.nextPostDocType == Utility.SALE_STAGE_ORDER)
                    {
                        DocDiscountLbl_phone.Text = StringResources.lbl_OrderDiscount;
                        DocDiscountLbl_tablet.Text = StringResources.lbl_OrderDiscount;
                    }
                    else if (Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT)
                    {
                        DocDiscountLbl_phone.Text = StringResources.lbl_ShipDiscount;
                        DocDiscountLbl_tablet.Text = StringResources.lbl_ShipDiscount;
                    }
                    else if (Utility.nextPostDocType == Utility.SALE_STAGE_INVOICE)
                    {
                        DocDiscountLbl_phone.Text = StringResources.lbl_InvDiscount;
                        DocDiscountLbl_tablet.Text = StringResources.lbl_InvDiscount;
                    }
                }
                else
                {
                    // For an existing document opened outside edit mode, the next stage is matched
                    // against the inquiry constants. Both ship-and-invoice and invoice produce the
                    // invoice caption.
                    if (Utility.nextPostDocType == Utility.INQ_STAGE_ORDER)
                    {
                        DocDiscountLbl_phone.Text = StringResources.lbl_OrderDiscount;
                        DocDiscountLbl_tablet.Text = StringResources.lbl_OrderDiscount;
                    }
                    else if (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP)
                    {
                        DocDiscountLbl_phone.Text = StringResources.lbl_ShipDiscount;
                        DocDiscountLbl_tablet.Text = StringResources.lbl_ShipDiscount;
                    }
                    else if (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE || Utility.nextPostDocType == Utility.INQ_STAGE_INVOICE)
                    {
                        DocDiscountLbl_phone.Text = StringResources.lbl_InvDiscount;
                        DocDiscountLbl_tablet.Text = StringResources.lbl_InvDiscount;
                    }
                }
            }
            // Called last so the tax styling reflects the final Sale.hasEdit value.
            SetAutoCalcTaxTapped();
        }

        void SetAutoCalcTaxTapped()
        {
            // The tax area is highlighted with the calc-tax caption only when all three hold: the
            // auto-calculate property is off, the document has been edited and the app is not
            // offline. Otherwise the tax area shows the plain tax caption on a transparent frame.
            if (!PropertyHelper.GetAutoCalcTaxProperties() && Sale.hasEdit && !GetofflineOrOnlineData.getoffline())
            {
                AutoCalcTaxFrame_phone.BorderColor = Color.Black;
                AutoCalcTaxFrame_phone.BackgroundColor = Color.FromHex("#5681ba");
                TaxLabel_phone.Text = StringResources.lbl_CalcTax;
                AutoCalcTaxFrame.BorderColor = Color.Black;
                AutoCalcTaxFrame.BackgroundColor = Color.FromHex("#5681ba");
                TaxLabel.Text = StringResources.lbl_CalcTax;
            }
            else
            {
                AutoCalcTaxFrame_phone.BorderColor = Color.Transparent;
                AutoCalcTaxFrame_phone.BackgroundColor = Color.Transparent;
                TaxLabel_phone.Text = StringResources.lbl_tax;
                AutoCalcTaxFrame.BorderColor = Color.Transparent;
                AutoCalcTaxFrame.BackgroundColor = Color.Transparent;
                TaxLabel.Text = StringResources.lbl_tax;
            }

            // These resets run in both branches: tax text goes black and both tax-status labels
            // are hidden until a tax request shows them again.
            Tax_phone.TextColor = Color.Black;
            Tax_tablet.TextColor = Color.Black;
            Getting_tax_status_phone.TextColor = Color.Black;
            Getting_tax_status_tablet.TextColor = Color.Black;
            Getting_tax_status_phone.IsVisible = false;
            Getting_tax_status_tablet.IsVisible = false;
        }
    }
}
