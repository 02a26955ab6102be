/*
 * Shows the current user's total sales and payment list for a date range fetched from a web
 * service. The constructor sets both pickers to today and runs a search right away. The date
 * handlers copy a picker value into the fields the search reads only when it keeps the start no
 * later than the end. A search formats both dates as yyyyMMdd and fills the labels and list
 * through refreshView, or shows an error alert on a null result or an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Object;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;

namespace SalesAnywhere.Views.AR
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesAndPaymentInquiry_AR : ContentPage
    {
        ProgressHelper progress;
        public static string errMsg = "";
        TotalSaleInfo resultInfo = new TotalSaleInfo();
        DateTime dateFrom = DateTime.Today;
        DateTime dateTo = DateTime.Today;

        public SalesAndPaymentInquiry_AR()
        {
            InitializeComponent();
            progress = new ProgressHelper(this);
            initPicker();
            // Passing null for both arguments works because the handler reads neither, so the
            // first search covers today only.
            SearchButtonClicked(null, null);
        }

        private void initPicker()
        {
            FromPicker.Date = dateFrom;
            ToPicker.Date = dateTo;
        }

        public async void SearchButtonClicked(object sender, EventArgs ev)
        {
            progress.On();
            try
            {
                resultInfo = await WS.CheckARFuncInvTotWithDateRange(WS.currentCompanyName,
                    dateFrom.ToString("yyyyMMdd"),
                    dateTo.ToString("yyyyMMdd"),
                    WS.currentUser);

                if (resultInfo != null)
                {
                    refreshView();
                }
                else
                    await DisplayAlert(StringResources.prompt_error, errMsg, StringResources.prompt_confirm);
            }
            catch (Exception e)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
            }
            // This runs after either branch's alert, so the progress indicator is switched off
            // after errors too.
            progress.Off();
        }

        private void refreshView()
        {
            User_ID.Text = WS.currentUser;
            Total_Sales.Text = resultInfo.totalSales.ToString();
            // The payment total is the sum of the listed amounts, so payments of 10 and 15 show
            // 25.
            PaymentAmount.Text = resultInfo.salePayments.Select(x => x.amount).Sum().ToString();

            Payment_List.ItemsSource = new List<TotalSalePayment>();
            Payment_List.ItemsSource = resultInfo.salePayments;
            //refresh listView, so the UI sync with the value modified in backend
        }

        async void DateFrom_DateSelected(object sender, DateChangedEventArgs e)
        {
            if (DateTime.Compare(FromPicker.Date, dateTo) > 0)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_dateTooLate, StringResources.prompt_ok);
                // Restoring the old date fires DateSelected again, but that date is not after
                // dateTo, so it is simply kept.
                FromPicker.Date = dateFrom;
            }
            else
            {
                dateFrom = FromPicker.Date;
            }
        }

        async void DateTo_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Equal dates pass this check, so a single-day range is allowed.
            if (DateTime.Compare(ToPicker.Date, dateFrom) < 0)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_dateTooEarly, StringResources.prompt_ok);
                ToPicker.Date = dateTo;
            }
            else
            {
                dateTo = ToPicker.Date;
            }
        }
    }
}
