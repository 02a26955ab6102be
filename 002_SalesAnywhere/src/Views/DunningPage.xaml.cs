/*
 * A Xamarin.Forms page for the selected customer's dunning letter, listing the overdue invoices
 * held in the shared Utility.SelectedDunningCollection. The user picks a due date that is not in
 * the past and may add a comment. Posting joins the invoice numbers and sends them to
 * WS.PrintDunning, which returns the generated file's name. That name sets the server path the
 * View button downloads and opens, and View in turn stores the local path that Share needs. After
 * a successful post, DunnPosted locks the date and comment and removes the toolbar button that
 * adds items.
 */
using SalesAnywhere.Interface;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DunningPage : ContentPage
    {
		/// <summary>
		/// Shows a busy indicator; each handler calls On at the start and Off before it returns.
		/// </summary>
		private ProgressHelper progress;
        /// <summary>
        /// Shown when posting returns no file name; this page only reads it.
        /// </summary>
        public static string errMsg = "";
        /// <summary>
        /// Static, so the constructor resets it for each new page; once true, ResetToolbarItems
        /// leaves out the add-item button.
        /// </summary>
        public static bool DunnPosted = false; //已印客戶催帳單
        string DunningFileName;
        string completeFilePath;
        private IDownloader downloader = DependencyService.Get<IDownloader>();
        /// <summary>
        /// Base of the download URL; with company C1 and file a.pdf, PostButtonClicked builds
        /// {BaseUrl}/output/C1/a.pdf.
        /// </summary>
        private readonly string pdfDirectory = $"{Setting.BaseUrl}/output";
        IOpenFile openfile;
        IShare share;
        private string reportFilePathOnLocal;
        /// <summary>
        /// Last accepted due date, used to roll the picker back when a past date is chosen.
        /// </summary>
        private DateTime selectedDueDate;        

        public DunningPage()
        {
            InitializeComponent();
            // Every new page starts with an empty shared collection, which refreshList binds to
            // the list.
            Utility.SelectedDunningCollection = new ObservableCollection<DunningInfo>();
            selectedDueDate = DateTime.Today; 
			DunnPosted = false;
            Title = StringResources.title_dunning;
            CustomerName.Text = Utility.selectedCustomer.customerName;
			progress = new ProgressHelper(this);
            newDueDatePicker.Date = DateTime.Today;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Rebinding on each appearance shows items added to the shared collection while
            // another page was on top.
            refreshList();
            Payment_listview.ItemSelected += dummyEvent;
        }

        #region page operation functions
        /// <summary>
        /// 刷新畫面
        /// </summary>
        private void refreshList()
        {
            // Assigning a throwaway list first makes the ListView rebind even though the same
            // collection instance is assigned again.
            Payment_listview.ItemsSource = new List<DunningInfo>();
            Payment_listview.ItemsSource = Utility.SelectedDunningCollection;

            // An empty collection keeps Post disabled, which PostButtonClicked relies on when it
            // reads item [0].
            if (Utility.SelectedDunningCollection.Count == 0)
            {
                PostButton.IsEnabled = false;
            }
            else
            {                
                PostButton.IsEnabled = ButtonController.CheckEnable_Dunn(ButtonController.GetBTN_POST());
            }
            ViewButton.IsEnabled = ButtonController.CheckEnable_Dunn(ButtonController.GetBTN_VIEW());     
            ShareButton.IsEnabled = ButtonController.CheckEnable_Dunn(ButtonController.GetBTN_SHARE());
        }

        private async void PostButtonClicked(object sender, EventArgs e)
        {
			progress.On();
            int tmp = 0;

            string invoiceNos = "";

            // Joins invoice numbers with commas, with no leading comma: A1, B2 and C3 give
            // "A1,B2,C3"; tmp only marks the first item.
            foreach (DunningInfo item in Utility.SelectedDunningCollection)
            {
                if (tmp == 0)
                {
                    invoiceNos += item.invoiceNo;
                }
                else
                {
                    invoiceNos = invoiceNos + "," + item.invoiceNo;
                }
                tmp++;
            }
            string comment = CommentEntry.Text ?? "";
            // The age sent is taken from the first item only, and its ageSeq must parse as an
            // integer.
            int age = int.Parse(Utility.SelectedDunningCollection[0].ageSeq);
               
            try
            {
                // The due date is sent as eight digits, year then month then day.
                DunningFileName = await WS.PrintDunning(age,   // Dunn 選擇age
                    invoiceNos,  // 單號(逗號隔開)
                    selectedDueDate.ToString("yyyyMMdd"),  // Due date
                    Utility.selectedCustomer.customerId,  // 客戶代號 
                    WS.currentCompanyName,   // 企業代號
                    comment);  // comment                
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }

            // A returned file name means success; date and comment are then disabled so they
            // cannot change after posting.
            if (DunningFileName != null)
            {
                completeFilePath = $"{pdfDirectory}/{WS.currentCompanyName}/{DunningFileName}";
                await DisplayAlert(StringResources.prompt_message, StringResources.msg_DunnSucc, StringResources.prompt_confirm);
                DunnPosted = true;
                newDueDatePicker.IsEnabled = false;
                CommentEntry.IsEnabled = false;
            }
            else
            {
                await DisplayAlert(StringResources.prompt_error, errMsg, StringResources.prompt_ok);
            }

            refreshList();
            progress.Off();
            // Runs after posting so the add-item button disappears once DunnPosted is true.
            ResetToolbarItems();
        }

        #region ToolbarItems
        /// <summary>
        /// 刷新ToolbarItem
        /// </summary>
        private void ResetToolbarItems()
        {
            // Clears and rebuilds rather than toggling, so the add button is never added twice.
            ToolbarItems.Clear();
            if (!DunnPosted)
            {
                ToolbarItems.Add(addItemButton);
            }
        }

        #endregion

        /// <summary>
        /// 觀看催帳單
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ViewButtonClicked(object sender, EventArgs e)
        {
			progress.On();
            // The downloader and IFileStore both use this file name, so the local path below
            // matches the downloaded copy.
            downloader.DefineFileName = DunningFileName;
            try
            {
                await downloader.DownloadFile(completeFilePath);
                downloader.OnFileDownloaded += OnFileDownloaded;
                reportFilePathOnLocal = DependencyService.Get<IFileStore>().GetFilePath(DunningFileName);
                openfile = DependencyService.Get<IOpenFile>();
                // On UWP the server URL is opened directly; other platforms open the local copy.
                openfile.OpenFilePath(Device.RuntimePlatform == "UWP" ? completeFilePath : reportFilePathOnLocal);
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);                
            }
            progress.Off();
            ResetToolbarItems();
        }

        /// <summary>
        /// 分享催帳單
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ShareButtonClicked(object sender, EventArgs e)
        {
			progress.On();
            share = DependencyService.Get<IShare>();
            string title = "";
            List<string> additional_paths = new List<string>();
            // reportFilePathOnLocal is set only by the view button, so sharing before viewing
            // does nothing.
            if (reportFilePathOnLocal == null)
            {
                progress.Off();
                return;
            }
            additional_paths.Add(reportFilePathOnLocal);
            // The local file from the last View is passed as the only attachment.
            await share.Show("Title", "", "", title, additional_paths);
            progress.Off();
            ResetToolbarItems();
        }

        /// <summary>
        /// 開啟逾期帳款頁面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void AddItemButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new OverdueTabbedPage());
        }

        /// <summary>
        /// Reports a download that finished without saving the file.
        /// </summary>
        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            if (!e.FileSaved)
            {
                DisplayAlert("Error", "Error Sasve File", "Close");
            }
        }
        #endregion

        private async void NewDueDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Dates before today are rejected and the picker reverts; today or later is accepted.
            if (DateTime.Compare(newDueDatePicker.Date, DateTime.Today) < 0 )
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_invalidDueDate, StringResources.btn_ok);
                newDueDatePicker.Date = selectedDueDate;
            }
            else
                selectedDueDate = newDueDatePicker.Date;
        }

        /// <summary>
        /// Clears any selection at once, so tapping a row leaves no item selected.
        /// </summary>
        private void dummyEvent(object sender, EventArgs e)
        {
            if (Payment_listview.SelectedItem != null)
            {
                Payment_listview.SelectedItem = null;
            }
        }
    }
}
