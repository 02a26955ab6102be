/*
 * Drives the sales page's document-stage controls and refreshes its on-screen fields from the
 * shared static state in Sale and Utility. The action picker is rebuilt from Utility.currentType,
 * currentDocType and the WS.OESHIPAL and WS.OEINVAL flags. The add and load buttons open their
 * popups only after the user confirms whenever PostButton is enabled. refreshview and
 * refreshsummary copy Sale and Utility values into the header inputs and the totals panel.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using MonkeyCache;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using ZXing;
using static SalesAnywhere.Model.Functional.Sale;
using static SalesAnywhere.Model.Functional.Utility;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : CustContentPage
    {
        /// <summary>
        /// Passing true unchecks the box first, and this happens even when the box is then hidden.
        /// The label and checkbox are shown only at the quotation stage when Sale.isEdit and
        /// isPosted are both false; otherwise both are hidden.
        /// </summary>
        public void RetSetKeepQuotation(bool ClearClick = false)
        {
            if (ClearClick) //if FAB clear click, keepQuotation to be false
            {
                keepQuotCheckBox.IsChecked = false;
            }
            //Quote keep quotation
            if (currentDocType == Utility.SALE_STAGE_QUOTATION && !Sale.isEdit && !isPosted)
            {
                keepQuotLbl.IsVisible = true;
                keepQuotCheckBox.IsVisible = true;
            }
            else { keepQuotLbl.IsVisible = false; keepQuotCheckBox.IsVisible = false; }
        }

        /// <summary>
        /// Each call builds a fresh list of the actions allowed from the current stage. For
        /// example, at the order stage with WS.OESHIPAL true and WS.OEINVAL false, the list holds
        /// only sale_picker_s. Any stage not matched here, or a type other than OE or quote, leaves
        /// the list empty.
        /// </summary>
        private void initPicker()
        {
            actionPicker = new ObservableCollection<string>();
            if (Utility.currentType == Utility.SALE_TYPE_OE)
            {
                if (currentDocType == -1 || currentDocType == Utility.SALE_STAGE_QUOTATION)
                {
                    actionPicker.Add(StringResources.sale_picker_o);
                    if (WS.OESHIPAL)
                        actionPicker.Add(StringResources.sale_picker_os);
                    if (WS.OEINVAL)
                        actionPicker.Add(StringResources.sale_picker_osi);
                }
                else if (currentDocType == Utility.SALE_STAGE_ORDER)
                {
                    if (WS.OESHIPAL)
                        actionPicker.Add(StringResources.sale_picker_s);
                    if (WS.OEINVAL)
                        actionPicker.Add(StringResources.sale_picker_si);
                }
                else if (currentDocType == Utility.SALE_STAGE_SHIPMENT)
                {
                    if (WS.OEINVAL)
                        actionPicker.Add(StringResources.sale_picker_i);
                }
                else if (currentDocType == Utility.SALE_STAGE_INVOICE)
                {
                    // The invoice stage adds its entry without checking WS.OEINVAL, unlike the
                    // shipment stage.
                    actionPicker.Add(StringResources.sale_picker_i);
                }
            }
            else if (Utility.currentType == Utility.SALE_TYPE_QUOTE)
            {
                actionPicker.Add(StringResources.sale_picker_quo);
            }

            picker.ItemsSource = actionPicker;
            // Only this overload disables the picker; the indexed overload leaves IsEnabled as it
            // was.
            picker.IsEnabled = false;
        }

        /// <summary>
        /// Builds the same list as the parameterless overload, then selects by position in the
        /// rebuilt list. For example, index 2 at the quotation stage points to sale_picker_osi only
        /// when both WS flags are true.
        /// </summary>
        private void initPicker(int selectedPickerIndex)
        {
            actionPicker = new ObservableCollection<string>();
            if (Utility.currentType == Utility.SALE_TYPE_OE)
            {
                if (currentDocType == -1 || currentDocType == Utility.SALE_STAGE_QUOTATION)
                {
                    actionPicker.Add(StringResources.sale_picker_o);
                    if (WS.OESHIPAL)
                        actionPicker.Add(StringResources.sale_picker_os);
                    if (WS.OEINVAL)
                        actionPicker.Add(StringResources.sale_picker_osi);
                }
                else if (currentDocType == Utility.SALE_STAGE_ORDER)
                {
                    if (WS.OESHIPAL)
                        actionPicker.Add(StringResources.sale_picker_s);
                    if (WS.OEINVAL)
                        actionPicker.Add(StringResources.sale_picker_si);
                }
                else if (currentDocType == Utility.SALE_STAGE_SHIPMENT)
                {
                    if (WS.OEINVAL)
                        actionPicker.Add(StringResources.sale_picker_i);
                }
                else if (currentDocType == Utility.SALE_STAGE_INVOICE)
                {
                    actionPicker.Add(StringResources.sale_picker_i);
                }
            }
            else if (Utility.currentType == Utility.SALE_TYPE_QUOTE)
            {
                actionPicker.Add(StringResources.sale_picker_quo);
            }

            picker.ItemsSource = actionPicker;
            picker.SelectedIndex = selectedPickerIndex;
        }

        async void AddItemButtonClicked(object sender, EventArgs e)
        {
            try
            {
                bool confirm = true;
                // An enabled PostButton triggers the reset-order prompt. Cancelling leaves the
                // page unchanged, and any exception from the alert or the popup push is discarded.
                if (PostButton.IsEnabled)
                {
                    confirm = await DisplayAlert(StringResources.prompt_warn, StringResources.prompt_resetOrder, StringResources.prompt_confirm, StringResources.prompt_cancel);
                }
                if (confirm)
                    await PopupNavigation.Instance.PushAsync(new NewPOSDocPopup(false));
            }
            catch (Exception) { }
        }
        async void LoadDocButtonClicked(object sender, EventArgs e)
        {
            try
            {
                bool confirm = true;
                // Uses the same confirmation rule as AddItemButtonClicked before opening
                // LoadCustDtlPage.
                if (PostButton.IsEnabled)
                {
                    confirm = await DisplayAlert(StringResources.prompt_warn, StringResources.prompt_resetOrder, StringResources.prompt_confirm, StringResources.prompt_cancel);
                }
                if (confirm)
                    await PopupNavigation.Instance.PushAsync(new LoadCustDtlPage());
            }
            catch (Exception) { }
        }

        void CameraItemButtonClicked(object sender, EventArgs e)
        {
            // Scanning is started only while IsAfterPost returns false. scanItemtoRight is set
            // after Scan() has been called.
            if (!IsAfterPost())
            {
                scanner.IsAccelOn = true;
                scanner.Scan();
                scanItemtoRight = true;
            }
        }

        public void refreshview()
        {
            poNoInput.Text = poNumber;
            referenceInput.Text = reference;
            CommentEditor.Text = Utility.selectedCustomer.comment;
            expectedShipDate.Date = Sale.expectedShipDate;
            docShipDate.Date = Sale.docShipDate;
            // OnAppearing runs again only after the inputs are filled. The customer display and
            // ship-via setup are reloaded after it.
            OnAppearing();
            //Cust Details
            ReloadCustDisplay();
            //Ship Via
            initSetShipVia();
        }
        
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The label text is compared against the exact string lbl_Action + " • " +
            // prompt_error, so only that text blocks opening the customer details.
            if (ActionLabel.Text != StringResources.lbl_Action + " • " + StringResources.prompt_error)
            {
                progress.On();
                // The customer page gets true when either isViewOnly or isPaymentOnly is set. The
                // progress indicator covers the navigation.
                await Navigation.PushAsync(new CustomerDetail(isViewOnly || isPaymentOnly));
                progress.Off();
            }
        }

        public void refreshsummary()
        {
            // This is the number of entries in saleItemCollection, not a sum of their quantities.
            Total_Qty_phone.Text = Utility.saleItemCollection.Count().ToString();

            Sub_Total_phone.Text = subtotalFMT;
            Sub_Total_BeforeDisc_phone.Text = subTotalBeforeDiscFMT;
            Tax_phone.Text = Sale.taxFMT;
            Total_phone.Text = Sale.totalFMT;
            Balance_phone.Text = Sale.balanceFMT;
            // The handler is detached so that setting IsChecked from Sale.docDiscIncludedMisc does
            // not run DiscIncludedOnChecked as if the user had toggled it. It is attached again
            // right after.
            DiscIncludedMiscCheckBox_phone.CheckedChanged -= DiscIncludedOnChecked;
            DiscIncludedMiscCheckBox_phone.IsChecked = Sale.docDiscIncludedMisc;
            DiscIncludedMiscCheckBox_phone.CheckedChanged += DiscIncludedOnChecked;
            Doc_Disc_Per_phone.Text = Sale.docDiscPer.ToString();
            Doc_Disc_Amt_phone.Text = docDiscAmtFMT;
        }
    }
}
