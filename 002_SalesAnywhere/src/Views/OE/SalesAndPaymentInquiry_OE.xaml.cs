/*
 * Shows the current user's sales total and payment breakdown for a chosen date range, and can
 * fetch a PDF payment report. The constructor sets both pickers to today and starts a search at
 * once. SearchButtonClicked loads a TotalSaleInfo from WS, and refreshView copies it into the
 * labels and list. The date handlers turn down any pick that would put the start after the end and
 * put the picker back. btnView_Clicked asks WS for a report file name, builds its URL, downloads
 * it and opens it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Interface;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Model.Class;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesAndPaymentInquiry_OE : ContentPage
    {
        /// <summary>
        /// Text of the alert shown when the search returns null. Being static, it is shared by
        /// every instance of this page.
        /// </summary>
        public static string errMsg = "";
        private ProgressHelper progress;

        TotalSaleInfo resultInfo = new TotalSaleInfo();

        /// <summary>
        /// Last accepted range. The search reads these fields, not the pickers. Both start at
        /// today, matching initPicker.
        /// </summary>
        DateTime dateFrom = DateTime.Today;
        DateTime dateTo = DateTime.Today;

        /// <summary>
        /// Reports are fetched from this folder, followed by the company name and the file name.
        /// </summary>
        private readonly string pdfDirectory = $"{Setting.BaseUrl}/output";

        IDownloader downloader = DependencyService.Get<IDownloader>();

        public SalesAndPaymentInquiry_OE()
        {
            InitializeComponent();

            progress = new ProgressHelper(this);
            initPicker();
            // Null arguments run the search for today's range. As the method is async void, the
            // constructor does not wait for it.
            SearchButtonClicked(null, null);
        }

        private void initPicker()
        {
            FromPicker.Date = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day);
            ToPicker.Date = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day);
        }

        
        public async void SearchButtonClicked(object sender, EventArgs ev)
        {
            progress.On();

            try
            {
                // Each date is sent as eight digits: year, then zero-padded month and day.
                resultInfo = await WS.CheckOeFuncInvTotWithDateRange(WS.currentCompanyName,
                                                    dateFrom.ToString("yyyyMMdd"),
                                                    dateTo.ToString("yyyyMMdd"),
                                                    WS.currentUser);
                if (resultInfo != null)
                {
                    refreshView();
                }
                else
                {
                    await DisplayAlert(StringResources.prompt_error,
                                    errMsg,                                  
                                    StringResources.prompt_confirm);
                }
            }
            catch (Exception ee)
            {
                await DisplayAlert(StringResources.prompt_error, 
                                    Utility.ParseError(ee), 
                                    StringResources.prompt_ok);
            }

            // Reached after a success, a null result or a caught error, so the spinner is cleared
            // in each case.
            progress.Off();
            
        }

        private void refreshView()
        {
            User_ID.Text = WS.currentUser;
            Total_Sales.Text = resultInfo.totalSales.ToString();
            // The payment total is summed here from the list, and an empty list gives 0.
            PaymentAmount.Text = resultInfo.salePayments.Select(x => x.amount).Sum().ToString();

            // Assigning an empty list first means the next line is always a change of source, even
            // when the same list object is assigned again.
            Payment_List.ItemsSource = new List<TotalSalePayment>();
            Payment_List.ItemsSource = resultInfo.salePayments;

            PaymentAmountCurrency.Text = resultInfo.functionCurrency;
            TotalSalesCurrency.Text = resultInfo.functionCurrency;

            ReceiptAmountHeader.Text = resultInfo.functionCurrency;
        }

        private async void DateFrom_DateSelected(object sender, DateChangedEventArgs e)
        {
            // A positive result means the picked start is later than the accepted end.
            if( DateTime.Compare(FromPicker.Date, dateTo) > 0)
            {
                 await DisplayAlert(StringResources.prompt_error, 
                                    StringResources.err_dateTooLate, 
                                    StringResources.prompt_ok);

                FromPicker.Date = dateFrom;
            }
            else
            {
                dateFrom = FromPicker.Date;
            }
        }

        private async void DateTo_DateSelected(object sender, DateChangedEventArgs e)
        {
            // A negative result means the picked end is earlier than the accepted start.
            if( DateTime.Compare(ToPicker.Date, dateFrom) < 0)
            {
                 await DisplayAlert(StringResources.prompt_error, 
                                    StringResources.err_dateTooEarly, 
                                    StringResources.prompt_ok);

                ToPicker.Date = dateTo;
            }
            else
            {
                dateTo = ToPicker.Date;
            }
        }

        private async void btnView_Clicked(object sender, EventArgs e)
        {
            string userId = WS.currentUser;
            // These locals hide the fields and take the picker values as shown, whether or not
            // they were accepted.
            DateTime dateFrom = FromPicker.Date;
            DateTime dateTo = ToPicker.Date;
            string companyName = WS.currentCompanyName;
            string pdfFullPath = "";
            string pdfFileName;

            progress.On();
            try
            {
                pdfFileName = await WS.PrintPaymentReport(userId, dateFrom, dateTo, companyName);
                pdfFullPath = pdfDirectory + "/" + WS.currentCompanyName + "/" + pdfFileName;
                downloader.DefineFileName = pdfFileName;
                // Removing the handler before adding it keeps one subscription, so repeated clicks
                // do not stack error alerts.
                downloader.OnFileDownloaded -= OnFileDownloaded;
                downloader.OnFileDownloaded += OnFileDownloaded;
                await downloader.DownloadFile(pdfFullPath);
            }
            catch (Exception exc)
            {
                // The spinner is cleared before the alert, and the return skips opening a file.
                progress.Off();
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(exc), StringResources.prompt_ok);
                return;
            }

            string filePath = DependencyService.Get<IFileStore>().GetFilePath(pdfFileName);
            progress.Off();
            // On UWP the remote URL is opened. Other platforms open the local path given by
            // IFileStore.
            DependencyService.Get<IOpenFile>().OpenFilePath((Device.RuntimePlatform == Device.UWP) ? pdfFullPath : filePath);
        }

        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            // The alert is not awaited, so this handler returns at once.
            if (!e.FileSaved)
                { DisplayAlert("Error", "Error Save File", "Close"); }
        }
    }
}
