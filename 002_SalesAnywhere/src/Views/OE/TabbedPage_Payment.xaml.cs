/*
 * Shows locally stored Pending records whose number contains "_P" in a list, reloading them from
 * the SQLite file at Pending.dbpath() each time the page appears. Tapping a row stores its
 * customer through Localfunction and opens PaymentDetails for that pending number. The post-all
 * button is enabled only when GetofflineOrOnlineData.getoffline() returns false. Posting
 * everything, clearing one record and clearing all posted records are handed to Localfunction.
 * After each of those actions OnAppearing is called directly, so the list and the button state are
 * refreshed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Data;
using SQLite;
using SalesAnywhere.Model;
using SalesAnywhere.Model.OfflineClass;
using SalesAnywhere.Model.Functional;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedPage_Payment : ContentPage
    {        
        private SQLiteConnection conn;        
        private ProgressHelper progress;

        public TabbedPage_Payment()
        {
            InitializeComponent();
            progress = new ProgressHelper(this);
            // This is set here and again in OnAppearing, so the button follows the offline flag
            // each time the page is shown.
            postAll.IsEnabled = !GetofflineOrOnlineData.getoffline();
            view.ItemSelected += async (sender, e) => {
                SalesAnywhere.Model.OfflineClass.Pending a = (SalesAnywhere.Model.OfflineClass.Pending)e.SelectedItem;
                // A null selection carries no record, so there is nothing to open.
                if (a == null)
                    return;
                SalesAnywhere.Model.Functional.Localfunction.SetUtilitySelectedCustomer(a.customerNo);
                await Navigation.PushAsync(new PaymentDetails(a.pendingNo,"Payment"));
            };
            string query = "SELECT * FROM Pending";
            SalesAnywhere.Model.OfflineClass.Pending.Query(SalesAnywhere.Model.OfflineClass.Pending.dbpath(), query);
        }

        protected override void OnAppearing()
        {
            postAll.IsEnabled = !GetofflineOrOnlineData.getoffline();
            conn = new SQLiteConnection(Pending.dbpath());
            // CreateTable makes sure the table exists before the query, so a new database file
            // gives an empty list instead of a query on a missing table.
            conn.CreateTable<Pending>();
            var dt = conn.Table<Pending>().Where(x => x.pendingNo.Contains("_P")).ToList();
            view.ItemsSource = dt;          
        }

        public async void OnclickpostAll(object sender, EventArgs e)
        {
            if (await DisplayAlert(StringResources.prompt_message, StringResources.msg_postAllPendDocAndPayment, StringResources.prompt_confirm, StringResources.prompt_cancel))
            {
                this.progress.On();
                string a = await Localfunction.PostAllPendingDocAndPayments();
                // A null or empty result string counts as success; any other text is passed
                // through Utility.ParseError and shown after the generic error message.
                if (string.IsNullOrEmpty(a))
                {
                    await DisplayAlert(StringResources.prompt_message, StringResources.msg_postAllSucc, StringResources.prompt_ok);
                }
                else
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_PostAllDocAndPayment + Environment.NewLine + Utility.ParseError(a), StringResources.prompt_ok);
                }
                this.progress.Off();
                OnAppearing();
            }
        }

        public void Onclickclear(object sender, EventArgs e)
        {
            // The button's CommandParameter is cast to Pending, so each row's button must be bound
            // to its record; the clear and the reload then run on the UI thread.
            Device.BeginInvokeOnMainThread(async () => {
                SalesAnywhere.Model.OfflineClass.Pending param = (SalesAnywhere.Model.OfflineClass.Pending)((Button)sender).CommandParameter;
                await ClearPending(param.pendingNo);
                OnAppearing();
            });
        }

        public async void OnclickclearAll(object sender, EventArgs e)
        {
            if (await DisplayAlert(StringResources.prompt_message, StringResources.msg_ClearAllPosteddocAndPayments, StringResources.prompt_confirm, StringResources.prompt_cancel))
            {
                this.progress.On();
                await Localfunction.ClearAllPostedDocAndPayments();
                this.progress.Off();
                OnAppearing();
            }
        }

        async Task ClearPending(string pendingNo)
        {
            await Localfunction.ClearOneMasterPaymentRecord(pendingNo);
        }

        private async void OnClickErrBtn(object sender, EventArgs e)
        {
            // Shows the post failure text stored on the row's record, formatted by
            // Utility.ParseError.
            Pending param = (Pending)((Button)sender).CommandParameter;
            await DisplayAlert(StringResources.prompt_message, Utility.ParseError(param.PostFailMessage), StringResources.btn_close);
        }
    }
}
