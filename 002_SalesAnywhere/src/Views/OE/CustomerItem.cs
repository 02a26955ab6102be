/*
 * Loads the CustomerItem page's XAML at runtime and stores each named control in a field of the
 * page, so other code in the class can reach those controls through the fields. The controls come
 * in parallel phone and tablet sets: a customer header, an item list, a row of document buttons
 * and a totals block for each, plus a separate button grid for quotations on tablet. Alongside
 * them sit shared controls such as the scan entry, the document detail inputs and the toolbar
 * items. The XAML must be loaded before any lookup, because the names only become findable once
 * the markup has been parsed into this page.
 */
using System.Runtime.CompilerServices;
using System.Web.Services.Description;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Control;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using SalesAnywhere.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class CustomerItem : CustContentPage
    {
        /// <summary>
        /// Public and static, so one value is shared by every CustomerItem instance and can be read
        /// or changed from any code; within this method it is only declared with its empty starting
        /// value.
        /// </summary>
        public static string errMsg = "";

        /// <summary>
        /// Every lookup runs after the single LoadFromXaml call, so the method must run before any
        /// code touches these fields; until then they hold their default null.
        /// </summary>
        void __InitComponentRuntime()
        {
            // Parses the XAML tied to this type and builds the page's visual tree, registering
            // each x:Name; every FindByName below depends on that registration.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(CustomerItem));
            // Each lookup casts the found element to the stated type, so the type given here has
            // to match the element declared in the XAML under that name.
            cameraButton = this.FindByName<ToolbarItem>("cameraButton");
            addItemButton = this.FindByName<ToolbarItem>("addItemButton");
            // Phone customer header: name label, change-customer button with its covering stack,
            // and frames holding currency and price-list labels, mirrored later by the tablet set.
            CustomerName_phone = this.FindByName<Label>("CustomerName_phone");
            ChangeCustomerButton_phone = this.FindByName<Button>("ChangeCustomerButton_phone");
            ChangeCustomerButtonCover_phone = this.FindByName<StackLayout>("ChangeCustomerButtonCover_phone");
            CustomerInfoStack_phone = this.FindByName<StackLayout>("CustomerInfoStack_phone");
            CustomerCurrencyFrame_phone = this.FindByName<Frame>("CustomerCurrencyFrame_phone");
            CustomerCurrency_phone = this.FindByName<Label>("CustomerCurrency_phone");
            CustomerPriceListFrame_phone = this.FindByName<Frame>("CustomerPriceListFrame_phone");
            CustomerPriceList_phone = this.FindByName<Label>("CustomerPriceList_phone");
            // Controls shared by both layouts come next: the document number label, the scan entry
            // and its overlay box, and the custom action buttons.
            CurrentDocNo = this.FindByName<Label>("CurrentDocNo");
            entScan = this.FindByName<Entry>("entScan");
            entScanOverlay = this.FindByName<BoxView>("entScanOverlay");
            ShipAllButton = this.FindByName<CustButton>("ShipAllButton");
            RightCommitButton = this.FindByName<CustButton>("RightCommitButton");
            AutoAssignLotSerialButton = this.FindByName<CustButton>("AutoAssignLotSerialButton");
            keepQuotLbl = this.FindByName<Label>("keepQuotLbl");
            keepQuotCheckBox = this.FindByName<CheckBox>("keepQuotCheckBox");
            // MyPicker, CustButton and CustDatePicker are custom control types, so their XAML
            // elements must be of those types, not the base Xamarin.Forms controls.
            picker = this.FindByName<MyPicker>("picker");
            CustomerTypeFrame = this.FindByName<Frame>("CustomerTypeFrame");
            CustomerType_phone = this.FindByName<Label>("CustomerType_phone");
            NewLineSwitch = this.FindByName<Switch>("NewLineSwitch");
            ItemTotalTabLabel = this.FindByName<Label>("ItemTotalTabLabel");
            DocDetailTabLabel = this.FindByName<Label>("DocDetailTabLabel");
            TotalTabHeader = this.FindByName<StackLayout>("TotalTabHeader");
            TotalTabLabel = this.FindByName<Label>("TotalTabLabel");
            ItemTotalStack = this.FindByName<StackLayout>("ItemTotalStack");
            // Root stack of the phone layout, followed by its document number, item list, item-tab
            // totals and action buttons.
            Phone_Layout = this.FindByName<StackLayout>("Phone_Layout");
            DocNo_phone = this.FindByName<Label>("DocNo_phone");
            SaleItemList_phone = this.FindByName<ListView>("SaleItemList_phone");
            phone_item_tab_total = this.FindByName<StackLayout>("phone_item_tab_total");
            boxLine = this.FindByName<BoxView>("boxLine");
            Total_Qty_phone_Item_Tab = this.FindByName<Label>("Total_Qty_phone_Item_Tab");
            Sub_Total_BeforeDisc_phone_Item_Tab = this.FindByName<Label>("Sub_Total_BeforeDisc_phone_Item_Tab");
            // The phone action buttons sit in a StackLayout even though the field is named
            // ButtonGrid, while the tablet action buttons below sit in real Grid elements.
            ButtonGrid = this.FindByName<StackLayout>("ButtonGrid");
            PostButton = this.FindByName<Button>("PostButton");
            ViewButton = this.FindByName<Button>("ViewButton");
            ShareButton = this.FindByName<Button>("ShareButton");
            PaymentButton = this.FindByName<Button>("PaymentButton");
            PrintButton = this.FindByName<Button>("PrintButton");
            VoidButton = this.FindByName<Button>("VoidButton");
            // Root stack of the tablet layout; its header and item list repeat the phone fields
            // with a _tablet suffix, so a change to one header usually needs the same change in
            // the other.
            Tablet_Layout = this.FindByName<StackLayout>("Tablet_Layout");
            DocNo_tablet = this.FindByName<Label>("DocNo_tablet");
            CustomerName_tablet = this.FindByName<Label>("CustomerName_tablet");
            ChangeCustomerButton_tablet = this.FindByName<Button>("ChangeCustomerButton_tablet");
            ChangeCustomerButtonCover_tablet = this.FindByName<StackLayout>("ChangeCustomerButtonCover_tablet");
            CustomerInfoStack_tablet = this.FindByName<StackLayout>("CustomerInfoStack_tablet");
            CustomerCurrencyFrame_tablet = this.FindByName<Frame>("CustomerCurrencyFrame_tablet");
            CustomerCurrency_tablet = this.FindByName<Label>("CustomerCurrency_tablet");
            CustomerPriceListFrame_tablet = this.FindByName<Frame>("CustomerPriceListFrame_tablet");
            CustomerPriceList_tablet = this.FindByName<Label>("CustomerPriceList_tablet");
            SaleItemList_tablet = this.FindByName<ListView>("SaleItemList_tablet");
            // Six tablet buttons (post, view, share, payment, void, print) match the six phone
            // buttons bound above.
            Tablet_ButtonGrid = this.FindByName<Grid>("Tablet_ButtonGrid");
            Tablet_PostButton = this.FindByName<Button>("Tablet_PostButton");
            Tablet_ViewButton = this.FindByName<Button>("Tablet_ViewButton");
            Tablet_ShareButton = this.FindByName<Button>("Tablet_ShareButton");
            Tablet_PaymentButton = this.FindByName<Button>("Tablet_PaymentButton");
            Tablet_VoidButton = this.FindByName<Button>("Tablet_VoidButton");
            Tablet_PrintButton = this.FindByName<Button>("Tablet_PrintButton");
            // A separate tablet grid holding only post, view and share buttons, kept apart from
            // the six-button grid.
            Tablet_Quo_ButtonGrid = this.FindByName<Grid>("Tablet_Quo_ButtonGrid");
            Tablet_Quo_PostButton = this.FindByName<Button>("Tablet_Quo_PostButton");
            Tablet_Quo_ViewButton = this.FindByName<Button>("Tablet_Quo_ViewButton");
            Tablet_Quo_ShareButton = this.FindByName<Button>("Tablet_Quo_ShareButton");
            // Document detail inputs shared by both layouts: two ship dates, a ship-via picker,
            // reference and PO entries, and a comment editor.
            DocDetailStack = this.FindByName<StackLayout>("DocDetailStack");
            expectedShipDateLbl = this.FindByName<Label>("expectedShipDateLbl");
            expectedShipDate = this.FindByName<CustDatePicker>("expectedShipDate");
            shipDateStack = this.FindByName<StackLayout>("shipDateStack");
            docShipDateLbl = this.FindByName<Label>("docShipDateLbl");
            docShipDate = this.FindByName<CustDatePicker>("docShipDate");
            shipViaLbl = this.FindByName<Label>("shipViaLbl");
            shipViaPicker = this.FindByName<Picker>("shipViaPicker");
            ReferenceEntry = this.FindByName<Entry>("ReferenceEntry");
            poNoInput = this.FindByName<Entry>("poNoInput");
            CommentEditor = this.FindByName<Editor>("CommentEditor");
            // Phone totals block: quantity, subtotal before discount, a discount-includes-misc
            // check box, percent and amount discount entries, subtotal, tax with its status label,
            // total and balance.
            TotalStack = this.FindByName<StackLayout>("TotalStack");
            Total_Qty_phone = this.FindByName<Label>("Total_Qty_phone");
            Sub_Total_BeforeDisc_phone = this.FindByName<Label>("Sub_Total_BeforeDisc_phone");
            DiscIncludedMiscCheckBox_phone = this.FindByName<CheckBox>("DiscIncludedMiscCheckBox_phone");
            DocDiscountLbl_phone = this.FindByName<Label>("DocDiscountLbl_phone");
            Doc_Disc_Per_phone = this.FindByName<Entry>("Doc_Disc_Per_phone");
            Doc_Disc_Amt_phone = this.FindByName<Entry>("Doc_Disc_Amt_phone");
            Sub_Total_phone = this.FindByName<Label>("Sub_Total_phone");
            AutoCalcTaxFrame_phone = this.FindByName<Frame>("AutoCalcTaxFrame_phone");
            TaxLabel_phone = this.FindByName<Label>("TaxLabel_phone");
            Getting_tax_status_phone = this.FindByName<Label>("Getting_tax_status_phone");
            Tax_phone = this.FindByName<Label>("Tax_phone");
            Total_phone = this.FindByName<Label>("Total_phone");
            lbl_balance_phone = this.FindByName<Label>("lbl_balance_phone");
            Balance_phone = this.FindByName<Label>("Balance_phone");
            // The tablet totals block binds the same set of controls with a _tablet suffix, apart
            // from the auto-tax frame and tax label, which carry no suffix here, unlike their
            // _phone pairs.
            tablet_totals = this.FindByName<StackLayout>("tablet_totals");
            Total_Qty_tablet = this.FindByName<Label>("Total_Qty_tablet");
            Sub_Total_BeforeDisc_tablet = this.FindByName<Label>("Sub_Total_BeforeDisc_tablet");
            DiscIncludedMiscCheckBox_tablet = this.FindByName<CheckBox>("DiscIncludedMiscCheckBox_tablet");
            DocDiscountLbl_tablet = this.FindByName<Label>("DocDiscountLbl_tablet");
            Doc_Disc_Per_tablet = this.FindByName<Entry>("Doc_Disc_Per_tablet");
            Doc_Disc_Amt_tablet = this.FindByName<Entry>("Doc_Disc_Amt_tablet");
            Sub_Total_tablet = this.FindByName<Label>("Sub_Total_tablet");
            AutoCalcTaxFrame = this.FindByName<Frame>("AutoCalcTaxFrame");
            TaxLabel = this.FindByName<Label>("TaxLabel");
            Getting_tax_status_tablet = this.FindByName<Label>("Getting_tax_status_tablet");
            Tax_tablet = this.FindByName<Label>("Tax_tablet");
            Total_tablet = this.FindByName<Label>("Total_tablet");
            lbl_balance_tablet = this.FindByName<Label>("lbl_balance_tablet");
            // Last lookup; the phone and tablet totals each end with a balance caption label
            // followed by the balance value label.
            Balance_tablet = this.FindByName<Label>("Balance_tablet");
        }
    }
}
