/*
 * Lists locally stored pending quotation documents from the SQLite Pending table and lets the user
 * post all pending documents and payments, clear one or all of them, or read a row's post failure
 * message. OnAppearing reloads the list from the database, and it is called again after each post
 * or clear so the view shows the table's current contents. Tapping a row records its customer and
 * opens a detail page for that pending number. The post-all button is disabled whenever
 * GetofflineOrOnlineData.getoffline() returns true.
 */
using Rg.Plugins.Popup.Services;
using SQLite;
using SalesAnywhere.Model;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Model.OfflineClass;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedPage_Quotation : ContentPage
    {
        /// <summary>
        /// Replaced with a new connection on every OnAppearing call, so it only ever holds the
        /// latest one.
        /// </summary>
        SQLiteConnection conn;

        ProgressHelper progress;
        public TabbedPage_Quotation()
        {
            InitializeComponent();

            progress = new ProgressHelper(this); //add progress bar helper 
            //check user mode 
            postAll.IsEnabled = !Model.Functional.GetofflineOrOnlineData.getoffline();


            view.ItemSelected += async (sender, e) =>
            {
                var item = (Pending)e.SelectedItem;
                // A null selection, such as when the selection is cleared, is ignored.
                if (item == null)
                    return;
                Localfunction.SetUtilitySelectedCustomer(item.customerNo);

                await Navigation.PushAsync(new PendingDetails(item.pendingNo, "Quotaton"));
            };


            String sqlQuerry = "SELECT * FROM Pending";
            Pending.Query(Pending.dbpath(), sqlQuerry);
        }

        protected override void OnAppearing()
        {
            postAll.IsEnabled = !Model.Functional.GetofflineOrOnlineData.getoffline();
            conn = new SQLiteConnection(Pending.dbpath(), true);
            // Creates the table if it is missing, so the query below still works on a new
            // database.
            conn.CreateTable<Pending>();
            // Only rows whose pendingNo contains "_Q" are listed: for example "A_Q1" is shown, but
            // "A_S1" is not.
            List<Pending> posts = conn.Table<Pending>().Where(x => x.pendingNo.Contains("_Q")).ToList();

            view.ItemsSource = posts;
        }

        public async void OnclickpostAll(object sender, System.EventArgs e)
        {

            bool response = await DisplayAlert(StringResources.prompt_message, StringResources.msg_postAllPendDocAndPayment, StringResources.prompt_confirm, StringResources.prompt_cancel);
            if (response)
            {
                progress.On();
                String result = await Localfunction.PostAllPendingDocAndPayments();

                // A null or empty result means success; any other text is treated as error details
                // and passed through Utility.ParseError.
                if (string.IsNullOrEmpty(result))
                {

                    await DisplayAlert(StringResources.prompt_message, StringResources.msg_postAllSucc, StringResources.prompt_ok);
                }
                else
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_PostAllDocAndPayment + System.Environment.NewLine + Utility.ParseError(result), StringResources.prompt_ok);
                }
                // The progress bar is hidden and the list is reloaded after both success and
                // failure.
                progress.Off();
                OnAppearing();
            }
        }


        public void Onclickclear(object sender, System.EventArgs e)
        {

            // Runs the confirmation dialog and the reload on the main thread; the row comes from
            // the button's CommandParameter.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var button = (Button)sender;
                var pending = (Pending)button.CommandParameter;
                await ClearPending(pending.pendingNo);
                OnAppearing();
            });
        }

        public async void OnclickclearAll(object sender, System.EventArgs e)
        {

            bool response = await DisplayAlert(StringResources.prompt_message, StringResources.msg_ClearAllPosteddocAndPayments, StringResources.prompt_confirm, StringResources.prompt_cancel);
            if (response)
            {
                progress.On();
                await Localfunction.ClearAllPostedDocAndPayments();
                progress.Off();
                OnAppearing();
            }
        }

        /// <summary>
        /// Clears only after the user confirms; the caller reloads the list either way.
        /// </summary>
        private async Task ClearPending(string pendingNo)
        {
            bool response = await DisplayAlert(StringResources.prompt_message, StringResources.msg_ClearPostedDocAndRelatedPayment, StringResources.prompt_confirm, StringResources.prompt_cancel);

            if (response)
            {
                await Localfunction.ClearOnePendingDocAndRelatedPayment(pendingNo);

            }
        }

        async void OnClickErrBtn(object sender, EventArgs e)
        {
            var button = (Button)sender;
            var pending = (Pending)button.CommandParameter;
            // Shows the row's stored PostFailMessage after it is passed through
            // Utility.ParseError.
            await DisplayAlert(StringResources.prompt_message, Utility.ParseError(pending.PostFailMessage), StringResources.btn_close);
        }
    }
}
