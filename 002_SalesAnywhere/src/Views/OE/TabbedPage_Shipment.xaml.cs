/*
 * Shows the pending records stored in a local SQLite table whose pendingNo contains "_S", and lets
 * the user post or clear them. Tapping a row opens its details page. The buttons post all, clear
 * one, clear all, or show a row's stored post error. After each action the page calls OnAppearing
 * itself, which reloads the list and rechecks whether posting is allowed.
 */
using System;
using System.Collections.Generic;
using SalesAnywhere.Views.OE;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;
using SalesAnywhere.Model.OfflineClass;
using SalesAnywhere.Object;
using SalesAnywhere.Model.Functional;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedPage_Shipment : ContentPage
    {
        /// <summary>
        /// Replaced with a new connection each time OnAppearing runs.
        /// </summary>
        private SQLiteConnection conn;
        private ProgressHelper progress;
        public TabbedPage_Shipment ()
        {
            InitializeComponent();

            progress = new ProgressHelper(this);
            // Posting is allowed only when getoffline() returns false. OnAppearing checks this
            // again.
            postAll.IsEnabled = !GetofflineOrOnlineData.getoffline();

            view.ItemSelected += async (sender, e) =>
            {
                var data = (Pending)e.SelectedItem;
                // A null selection returns without navigating.
                if (data == null)
                    return;
                // Stores the record's customer before opening its details, which get the pending
                // number and the "Shipment" label.
                Localfunction.SetUtilitySelectedCustomer(data.customerNo);
                await Navigation.PushAsync(new PendingDetails(data.pendingNo, "Shipment"));
            };
        }

        protected override void OnAppearing()
        {
            postAll.IsEnabled = !GetofflineOrOnlineData.getoffline();

            conn = new SQLiteConnection(Pending.dbpath());
            // Creates the table if it is missing, so the query below still works on a new
            // database.
            conn.CreateTable<Pending>();

            // The match is on a substring, so "_S" may appear anywhere in pendingNo.
            List<Pending> data = conn.Table<Pending>().Where(x => x.pendingNo.Contains("_S")).ToList();
            view.ItemsSource = data;
        }

        public async void OnclickpostAll(object sender, EventArgs e)
        {
            if (await DisplayAlert(StringResources.prompt_message, StringResources.msg_postAllPendDocAndPayment, StringResources.prompt_confirm, StringResources.prompt_cancel))
            {
                progress.On();
                string postResult = await Localfunction.PostAllPendingDocAndPayments();
                // A null or empty result means success. Any other text is parsed by
                // Utility.ParseError and shown under the error message.
                if (string.IsNullOrEmpty(postResult))
                {
                    await DisplayAlert(StringResources.prompt_message, StringResources.msg_postAllSucc, StringResources.prompt_ok);
                }
                else
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_PostAllDocAndPayment + Environment.NewLine + Utility.ParseError(postResult), StringResources.prompt_ok);
                }

                progress.Off();
                // Reloads the list so posted records show their new state.
                OnAppearing();
            }
        }

        public void Onclickclear(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () => {
                // The Pending row is taken from the CommandParameter of the pressed button.
                var data = (Pending)((Button)sender).CommandParameter;
                await ClearPending(data.pendingNo);
                // Reloads the list whether the user confirmed or cancelled.
                OnAppearing();
            });
        }

        public async void OnclickclearAll(object sender, EventArgs e)
        {
            if (await DisplayAlert(StringResources.prompt_message, StringResources.msg_ClearAllPosteddocAndPayments, StringResources.prompt_confirm, StringResources.prompt_cancel))
            {
                progress.On();
                // No result is checked here; the list is simply reloaded.
                await Localfunction.ClearAllPostedDocAndPayments();
                progress.Off();
                OnAppearing();

            }
        }

        private async Task ClearPending(string pendingNo)
        {
            // If the user cancels, the record and its payments are left as they are.
            if (await DisplayAlert(StringResources.prompt_message, StringResources.msg_ClearPostedDocAndRelatedPayment, StringResources.prompt_confirm, StringResources.prompt_cancel))
            {
                await Localfunction.ClearOnePendingDocAndRelatedPayment(pendingNo);
            }
        }

        private async void OnClickErrBtn(object sender, EventArgs e)
        {
            var data = (Pending)((Button)sender).CommandParameter;
            // Shows the failure text stored on that row, parsed for display.
            await DisplayAlert(StringResources.prompt_message, Utility.ParseError(data.PostFailMessage), StringResources.btn_close);

        }
    }
}
