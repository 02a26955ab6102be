/*
 * Lets the user choose which sales document stage to start (quotation, order, shipment or invoice)
 * and for which customer, then writes that choice into the shared Utility and Sale state and
 * resets the PosPage underneath. The constructor hides rows according to the WS rights flags.
 * OnAppearing preselects a default stage and loads a customer into Utility.tempSelectedCustomer,
 * and the checkbox handlers cascade each change so the stages stay consistent with each other.
 * ChangeCustomer_Clicked swaps the document rows for posCustDisplayView, and SelectedCustomer and
 * FinishSelection swap them back. Hold and credit-limit prompts come from
 * CheckCustomerOnHoldOrOverCreditLimit and are shown on the page that sat beneath the popup when
 * it was built.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewPOSDocPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        ProgressHelper progress;
        /// <summary>
        /// When true, tapping the background doesn't dismiss the popup, and OnAppearing shows a
        /// message instead of preselecting a default stage.
        /// </summary>
        public bool EnterPosWithNoDefaultActionRight;

        int contentPageIndex;
        /// <summary>
        /// The top page of the main navigation stack at construction time, used as the host for the
        /// hold and credit-limit prompts instead of the popup itself.
        /// </summary>
        Page currContentPage;

        public NewPOSDocPopup(bool enterPosWithNoDefaultActionRight = false)
        {
            InitializeComponent();

            EnterPosWithNoDefaultActionRight = enterPosWithNoDefaultActionRight;

            CloseWhenBackgroundIsClicked = !enterPosWithNoDefaultActionRight;

            // The main page's navigation stack must hold at least one page here, since Count - 1
            // is the index of its top page.
            contentPageIndex = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
            currContentPage = Application.Current.MainPage.Navigation.NavigationStack[contentPageIndex];

            progress = new ProgressHelper(this);

            title.Text = StringResources.lbl_new;

            posCustDisplayView.toGo = 7;

            // Without the OEQUOT right, the quotation row is hidden.
            if (!WS.OEQUOT)
            {
                QuotationStackLayout.IsVisible = false;
            }

            // Without OEPOORD, only the order row can remain, and only with OEORDAL. With OEPOORD,
            // shipment shows only with OESHIPAL, and invoice is hidden when OEINVAL is missing;
            // otherwise the invoice row keeps its declared visibility.
            if (!WS.OEPOORD)
            {
                if (WS.OEORDAL)
                {
                    OrderStackLayout.IsVisible = true;
                }
                else
                {
                    OrderStackLayout.IsVisible = false;
                }
                ShipmentStackLayout.IsVisible = false;
                InvoiceStackLayout.IsVisible = false;
            }
            else
            {
                if (WS.OESHIPAL)
                {
                    ShipmentStackLayout.IsVisible = true;
                    if (!WS.OEINVAL)
                        InvoiceStackLayout.IsVisible = false;
                }
                else
                {
                    ShipmentStackLayout.IsVisible = false;
                    InvoiceStackLayout.IsVisible = false;
                }
            }
        }

        protected override async void OnAppearing()
        {
            if (EnterPosWithNoDefaultActionRight)
            {
                await DisplayAlert(StringResources.prompt_message, StringResources.msg_NoDefaultActionSettingOrCorrespondingRight, StringResources.prompt_ok);
            }
            else
            {
                // The order handler is detached while defaults are set, so cascades don't prompt
                // yet. For example, with defaultPOSInv, checking invoice checks shipment, which
                // checks order silently; the credit prompt comes later from
                // SetCheckBoxVisibleAndGiveWarmingMessage.
                OrderCheckbox.CheckedChanged -= OrderCheckbox_CheckedChanged;

                // The first matching default wins. A quotation default applies only when every
                // right from order through invoice is held.
                if (WS.defaultPOSQuot && WS.OEORDAL && WS.OEPOORD && WS.OESHIPAL && WS.OEINVAL)
                {
                    QuotationCheckbox.IsChecked = true;
                }
                else if (WS.defaultPOSInv)
                {
                    InvoiceCheckbox.IsChecked = true;
                }
                else if (WS.defaultPOSShip && !WS.defaultPOSInv && WS.OEORDAL && WS.OEPOORD && WS.OESHIPAL)
                {
                    ShipmentCheckbox.IsChecked = true;
                }
                else if (WS.defaultPOSOrder && !WS.defaultPOSShip)
                {
                    // An order default needs at least one of OEORDAL or OEPOORD.
                    if (WS.OEORDAL || WS.OEPOORD)
                    {
                        OrderCheckbox.IsChecked = true;
                    }
                }

                OrderCheckbox.CheckedChanged += OrderCheckbox_CheckedChanged;
            }

            // When a default customer code is configured, Utility.defaultCustomer is offered;
            // otherwise the current selectedCustomer is. Either way the popup works on
            // tempSelectedCustomer until OK commits it.
            if (!string.IsNullOrWhiteSpace(WS.defaultCustomerCode))
            {
                CustId.Text = Utility.defaultCustomer.customerId + " - " + Utility.defaultCustomer.customerName;
                Utility.tempSelectedCustomer = Utility.defaultCustomer;
            }
            else
            {
                CustId.Text = Utility.selectedCustomer.customerId + " - " + Utility.selectedCustomer.customerName;
                Utility.tempSelectedCustomer = Utility.selectedCustomer;
            }

            // Runs after preselection, so a preselected shipment is cleared for a blocked customer
            // and a preselected order gets its prompt.
            await SetCheckBoxVisibleAndGiveWarmingMessage(Utility.tempSelectedCustomer);
        }

        async void OK_Clicked(object sender, EventArgs e)
        {
            // The button is disabled for the whole handler and re-enabled in finally. An exception
            // ends the handler without a message.
            try
            {
                ((Button)sender).IsEnabled = false;
                // While the customer picker is showing, OK clears the sale items and returns to
                // the document view without committing anything.
                if (posCustDisplayView.IsVisible)
                {
                    Utility.saleItemCollection = new ObservableCollection<SaleItem>();
                    FinishSelection();
                }
                else
                {
                    // This warning fires only when the quotation row is hidden and none of the
                    // other three stages is checked.
                    if (!QuotationStackLayout.IsVisible && !OrderCheckbox.IsChecked && !ShipmentCheckbox.IsChecked && !InvoiceCheckbox.IsChecked)
                    {
                        await DisplayAlert(StringResources.prompt_warn, StringResources.msg_selectDocType, StringResources.prompt_ok);
                        return;
                    }

                    if (!QuotationCheckbox.IsChecked && !OrderCheckbox.IsChecked && !ShipmentCheckbox.IsChecked && !InvoiceCheckbox.IsChecked)
                    {
                        await DisplayAlert(StringResources.prompt_error, StringResources.msg_nothingHaveChoose, StringResources.prompt_ok);
                        return;
                    }

                    // Hold status and credit limit are refreshed from the customer before it
                    // replaces Utility.selectedCustomer.
                    Utility.tempSelectedCustomer = await Utility.UpdateCustomerCRLimitAndOnHoldStatus(Utility.tempSelectedCustomer);

                    bool credLimit = (Utility.tempSelectedCustomer.hasSetCreditLimit ? Utility.tempSelectedCustomer.amtOfBalance > Utility.tempSelectedCustomer.amtOfCreditLimit : false);
                    bool IsOnHold = Utility.tempSelectedCustomer.onHold;
                    Utility.selectedCustomer = Utility.tempSelectedCustomer;

                    // defaultCustomer is filled only when a default code is configured and no
                    // default customer has been loaded yet.
                    if (!string.IsNullOrWhiteSpace(WS.defaultCustomerCode))
                    {
                        if(Utility.defaultCustomer == null)
                        {
                            Utility.defaultCustomer = Utility.selectedCustomer;
                        }
                    } 

                    Utility.cachedSelectedCustomer = Utility.selectedCustomer;

                    // Records whether a document type had been set before the reset to -1.
                    // RefreshCustomer receives this value.
                    var loadedDocBefore = Sale.currentDocType != -1;

                    Sale.currentDocType = -1;

                    // A quotation sets the quote type. Otherwise the OE type gets the furthest
                    // checked stage: invoice over shipment over order. For example, order and
                    // shipment checked gives SALE_STAGE_SHIPMENT.
                    if (QuotationCheckbox.IsChecked)
                    {
                        Utility.currentType = Utility.SALE_TYPE_QUOTE;
                        Utility.nextPostDocType = Utility.SALE_STAGE_QUOTATION;
                    }
                    else
                    {
                        Utility.currentType = Utility.SALE_TYPE_OE;
                        if (InvoiceCheckbox.IsChecked)
                        {
                            Utility.nextPostDocType = Utility.SALE_STAGE_INVOICE;
                        }
                        else if (ShipmentCheckbox.IsChecked)
                        {
                            Utility.nextPostDocType = Utility.SALE_STAGE_SHIPMENT;
                        }
                        else if (OrderCheckbox.IsChecked)
                        {
                            Utility.nextPostDocType = Utility.SALE_STAGE_ORDER;
                        }
                    }

                    // The popup only resets the order, closes and clears tempSelectedCustomer when
                    // the top page is a PosPage. Otherwise the state above is still changed, and the
                    // popup stays open with its customer.
                    if (Navigation.NavigationStack != null && Navigation.NavigationStack[Navigation.NavigationStack.Count - 1] is SalesAnywhere.Views.OE.PosPage)
                    {
                        var posPage = (PosPage)Navigation.NavigationStack[Navigation.NavigationStack.Count - 1];

                        // The page's view-only, payment-only and posted flags are cleared before
                        // ResetOrder so the new document starts editable.
                        posPage.isPaymentOnly = false;
                        posPage.isViewOnly = false;
                        posPage.isPosted = false;
                        Sale.isPosted = false;

                        await posPage.ResetOrder(QuotationCheckbox.IsChecked, OrderCheckbox.IsChecked, ShipmentCheckbox.IsChecked, InvoiceCheckbox.IsChecked, false);

                        await posPage.RefreshCustomer(loadedDocBefore);

                        // Document-level discounts are zeroed after the reset and customer
                        // refresh.
                        Sale.docDiscIncludedMisc = false;
                        Sale.docDiscPer = 0;
                        Sale.docDiscAmt = 0;
                        posPage.RetSetKeepQuotation(true);
                        posPage.refreshsummary();
                        posPage.resetLoctaionInfo();
                        // Pops the topmost popup, if any popup is open.
                        if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                        {
                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                        }
                        // Cleared after commit, so the next OnAppearing reloads it from the
                        // default or selected customer.
                        Utility.tempSelectedCustomer = null;
                    }
                }

            }
            catch { }
            finally
            {
                ((Button)sender).IsEnabled = true;
            }
        }

        /// <summary>
        /// Mirrors ChangeCustomer_Clicked. It restores the second button column to star width and
        /// shows the buttons and document rows again.
        /// </summary>
        public void FinishSelection()
        {
            SecondButtonWidth.Width = GridLength.Star;
            OK.IsVisible = true;
            CancelButton.IsVisible = true;
            CustomerStackLayout.IsVisible = true;

            DocTypeSelectionStackLayout.IsVisible = true;

            posCustDisplayView.IsVisible = false;
        }

        /// <summary>
        /// Quotation excludes every other stage. Unchecking it changes nothing else.
        /// </summary>
        void QuotationCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                OrderCheckbox.IsChecked = false;
                ShipmentCheckbox.IsChecked = false;
                InvoiceCheckbox.IsChecked = false;
            }
        }

        /// <summary>
        /// Checking order prompts for an on-hold or over-limit customer. If the user accepts,
        /// quotation is unchecked. If the user declines, order is unchecked again, which re-enters
        /// this handler and clears shipment and invoice.
        /// </summary>
        async void OrderCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                if (await CheckCustomerOnHoldOrOverCreditLimit(Utility.tempSelectedCustomer))
                {
                    QuotationCheckbox.IsChecked = false;
                }
                else
                {
                    OrderCheckbox.IsChecked = false;
                }
            }
            else
            {
                // Shipment and invoice depend on order, so they are dropped with it.
                ShipmentCheckbox.IsChecked = false;
                InvoiceCheckbox.IsChecked = false;
            }
        }

        async void ShipmentCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Detached so that setting IsChecked inside this handler doesn't re-enter it. It is
            // reattached on both exit paths.
            ShipmentCheckbox.CheckedChanged -= ShipmentCheckbox_CheckedChanged;

            if (e.Value)
            {
                // With auto-create invoice, a shipment brings an invoice with it. The invoice
                // handler's own attempt to check shipment doesn't re-enter here while this handler
                // is detached.
                if (WS.isAutoCreateInvoice && WS.OEINVAL)
                {
                    InvoiceCheckbox.IsChecked = true;
                } 

                // Auto-create invoice without the invoice right makes a shipment impossible, so
                // the box is reverted and order is left unchanged.
                if (WS.isAutoCreateInvoice && !WS.OEINVAL)
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.msg_SettingCauseCannotDoShipment, StringResources.prompt_ok);
                    ShipmentCheckbox.IsChecked = false;
                    ShipmentCheckbox.CheckedChanged += ShipmentCheckbox_CheckedChanged;
                    return;
                }
                else
                {
                    // A shipment needs an order, so order is checked, which may raise the hold or
                    // credit prompt.
                    OrderCheckbox.IsChecked = true;
                }
                 
            }
            else
            {
                InvoiceCheckbox.IsChecked = false;
            }

            ShipmentCheckbox.CheckedChanged += ShipmentCheckbox_CheckedChanged;
        }

        void InvoiceCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                // An invoice implies a shipment, which in turn checks order through the shipment
                // handler.
                ShipmentCheckbox.IsChecked = true;
            }
            else
            {
                // Unchecking invoice drops shipment only under auto-create invoice, since a
                // shipment can't exist without an invoice in that mode.
                if (WS.isAutoCreateInvoice)
                {
                    ShipmentCheckbox.IsChecked = false;
                }
            }
        }

        void ChangeCustomer_Clicked(object sender, EventArgs e)
        {
            // Hides OK and Cancel and collapses the second button column to width 0 while
            // posCustDisplayView is shown.
            OK.IsVisible = false;
            CancelButton.IsVisible = false;
            SecondButtonWidth.Width = 0;

            posCustDisplayView.IsVisible = true;
            CustomerStackLayout.IsVisible = false;

            DocTypeSelectionStackLayout.IsVisible = false;
        }

        public void SelectedCustomer()
        {
            FinishSelection();

            // Returns to the document view. The label is updated only when a customer has been
            // chosen.
            if (Utility.tempSelectedCustomer != null)
            {
                CustId.Text = Utility.tempSelectedCustomer.customerId + " - " + Utility.tempSelectedCustomer.customerName;
            }
        }

        /// <summary>
        /// An on-hold or over-limit customer loses the shipment and invoice rows. For other
        /// customers the rows are shown as far as the user's rights allow, as in the constructor.
        /// </summary>
        public async Task SetCheckBoxVisibleAndGiveWarmingMessage(Customer customer)
        {
            // Uses the same hold and over-limit test as CheckCustomerOnHoldOrOverCreditLimit.
            if (customer.onHold || (customer.hasSetCreditLimit && customer.amtOfBalance > customer.amtOfCreditLimit))
            {
                ShipmentCheckbox.IsChecked = false;
                ShipmentStackLayout.IsVisible = false;
                InvoiceStackLayout.IsVisible = false;
            }
            else
            {
                ShipmentStackLayout.IsVisible = WS.OEPOORD && WS.OESHIPAL;
                InvoiceStackLayout.IsVisible = ShipmentStackLayout.IsVisible && WS.OEINVAL;
            }

            if (OrderCheckbox.IsChecked)
            {
                // A checked order is re-confirmed for this customer. Declining unchecks it, which
                // clears shipment and invoice.
                if (!await CheckCustomerOnHoldOrOverCreditLimit(customer))
                    OrderCheckbox.IsChecked = false;
            }

        }

        public async Task<bool> CheckCustomerOnHoldOrOverCreditLimit(Customer customer)
        {
            // Returns true when the customer is neither on hold nor over the limit, or when the
            // user picks continue. On-hold takes precedence, so at most one prompt is shown.
            bool isContinue = true;
            if (customer.onHold)
            {
                isContinue = await currContentPage.DisplayAlert(StringResources.prompt_message, StringResources.msg_customerOnHold, StringResources.prompt_continue, StringResources.prompt_cancel);
            }
            else if ((customer.hasSetCreditLimit && customer.amtOfBalance > customer.amtOfCreditLimit))
            {
                isContinue = await currContentPage.DisplayAlert(StringResources.prompt_message, StringResources.msg_CusCreditLimitExceeded, StringResources.prompt_continue, StringResources.prompt_cancel);
            }

            return isContinue;
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
        }

        async void CancelButton_Clicked(object sender, EventArgs e)
        {
            // Closes without committing. Utility.tempSelectedCustomer keeps whatever the popup
            // last set.
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
