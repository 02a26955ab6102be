/*
 * Shows the current AR invoice held in the static Sale state: its line items, customer name and
 * formatted totals, plus Payment, Void and Print buttons whose enabled state comes from
 * ButtonController. Opening a payment popup, voiding through the web service and opening customer
 * details all start from user events. After a void, the page sets flags on Sale and re-runs
 * OnAppearing so the totals and button states are read again.
 */
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Interface;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;


namespace SalesAnywhere.Views.AR
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentInquiry_AR : ContentPage
    {
        /// <summary>
        /// Message shown when the void call returns null; this page only reads it.
        /// </summary>
        public static string errMsg = "";

        private readonly string pdfDirectory = string.Format("{0}/{1}", Setting.BaseUrl, "output");
        IDownloader downloader = DependencyService.Get<IDownloader>();

        ProgressHelper progress;

        public DocumentInquiry_AR()
        {
            InitializeComponent();

            progress = new ProgressHelper(this);
            // Dereferences Sale.invoice, so the constructor needs it set before the page is
            // created.
            CustomerName.Text = Sale.invoice.custName;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            SaleItemList.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<SaleItem>();
            SaleItemList.ItemsSource = Utility.saleItemCollection;

            // Recomputes the Sale totals before the formatted strings below are read.
            Sale.updateInfo();

            Total_Qty.Text = Sale.totalQtyFMTAR;
            Sub_Total.Text = Sale.subtotalFMT;
            Tax.Text = Sale.taxFMT;
            Total.Text = Sale.totalFMT;
            Balance.Text = Sale.balanceFMT;

            Payment_Button.IsEnabled = ButtonController.CheckEnable_DocInqAR(ButtonController.GetBTN_PAYMENT());
            Void_Button.IsEnabled = ButtonController.CheckEnable_DocInqAR(ButtonController.GetBTN_VOID());
            Print_Button.IsEnabled = ButtonController.CheckEnable_DocInqAR(ButtonController.GetBTN_PRINT());

            // The toolbar is emptied only when an invoice is loaded.
            if (Sale.invoice != null)
            {
                ToolbarItems.Clear();
            }
                

            SaleItemList.ItemSelected += DummyEvent;
        }

        /// <summary>
        /// Clears the selection at once, so tapping a row leaves no item selected.
        /// </summary>
        private void DummyEvent(object sender, EventArgs ev)
        {
            SaleItemList.SelectedItem = null;
        }

        private void Print_ButtonClicked(object sender, EventArgs ev)
        {
        }

        private async void PaymentButtonClicked(object sender, EventArgs e)
        {
            // Phones and UWP pass true as the third argument; other targets pass false.
            if (Device.Idiom == TargetIdiom.Phone || Device.RuntimePlatform.Equals("UWP"))
            {
                await PopupHelper.PushAsync(this, new PaymentPage(), true);
            }
            else
            {
                await PopupHelper.PushAsync(this, new PaymentPage(), false);
            }

        }

        async void VoidButton_Clicked(object sender, EventArgs e)
        {
            // The progress indicator is on before the confirmation prompt, and both the confirm
            // and the cancel paths reach progress.Off.
            progress.On();

            if (await DisplayAlert(StringResources.prompt_warn,
                                    StringResources.warn_voidInv,
                                    StringResources.prompt_ok, StringResources.prompt_no))
            {

                try
                {
                    var temp = await WS.VoidARInvoice(Utility.selectedCustomer.customerId, Utility.saleItemCollection, Sale.invoice.invoiceNo, WS.currentCompanyName);

                    if (temp != null)
                    {
                        // The non-null result is appended to the success message.
                        await DisplayAlert(StringResources.prompt_message, StringResources.msg_voidSucc + temp, StringResources.prompt_confirm);

                        Sale.invInfo.creditNoteFlag = true;
                        Sale.isVoided = true;
                    }
                    else
                    {
                        // A null result shows the static errMsg text.
                        await DisplayAlert(StringResources.prompt_error, errMsg, StringResources.prompt_confirm);
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }
            }

            progress.Off();
            // Reloads the totals and button states so they reflect the changed Sale flags.
            OnAppearing();
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            progress.On();
            await Navigation.PushAsync(new CustomerDetail(false));
            progress.Off();
        }
    }
}
