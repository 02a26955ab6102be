/*
 * Shows the pending order records kept in a local SQLite table and lets the user post or clear
 * them. OnAppearing loads the rows whose pendingNo contains "_O" into the list, and each action
 * handler calls it again afterwards to reload the list and the post button's state. Tapping a row
 * stores its customer and opens the detail page. Posting and clearing go through Localfunction,
 * and each one needs the user to confirm first.
 */
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Model.OfflineClass;
using SalesAnywhere.Object;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedPage_Order : ContentPage
    {

        /// <summary>
        /// A new connection is assigned on every OnAppearing call and is only used there to load
        /// the list.
        /// </summary>
        SQLiteConnection conn;
        ProgressHelper progress;

        public TabbedPage_Order()
        {
            InitializeComponent();

            progress = new ProgressHelper(this);

            // Posting is disabled while getoffline returns true, and OnAppearing checks this again
            // on each return to the page.
            postAll.IsEnabled = !GetofflineOrOnlineData.getoffline();

            view.ItemSelected += async (sender, e) =>
            {
                // SelectedItem is null when the selection is reset, so nothing is opened then.
                if (e.SelectedItem == null)
                    return;
                // The cast holds because ItemsSource is always a List<Pending>.
                var post = (Pending)e.SelectedItem;
                // The selected customer is set from the tapped row before the detail page is
                // pushed.
                Localfunction.SetUtilitySelectedCustomer(post.customerNo);
                await Navigation.PushAsync(new PendingDetails(post.pendingNo, "Order"));
            };
        }

        protected override void OnAppearing()//OnAppearing also runs when coming back from other pages
        {
            postAll.IsEnabled = !GetofflineOrOnlineData.getoffline();

            conn = new SQLiteConnection(Pending.dbpath());
            // CreateTable makes sure the table exists, so the query below works on a fresh
            // database.
            conn.CreateTable<Pending>();

            // Only keys containing "_O" are kept; for example "A_O1" is listed and "A_P1" is not.
            List<Pending> list = conn.Table<Pending>().Where(x => x.pendingNo.Contains("_O")).ToList();

            view.ItemsSource = list;

        }

        public async void OnclickpostAll(object sender, EventArgs e)
        {
            var confirm = await DisplayAlert(StringResources.prompt_message, StringResources.msg_postAllPendDocAndPayment, StringResources.prompt_confirm, StringResources.prompt_cancel);

            if (confirm)
            {
                progress.On();

                // A null or empty result means the post succeeded, and any other text is parsed
                // into the error alert.
                var resultErrMsg = await Localfunction.PostAllPendingDocAndPayments();

                if (string.IsNullOrEmpty(resultErrMsg))
                {
                    await DisplayAlert(StringResources.prompt_message, StringResources.msg_postAllSucc, StringResources.prompt_ok);
                }
                else
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_PostAllDocAndPayment + Environment.NewLine + Utility.ParseError(resultErrMsg), StringResources.prompt_ok);
                }

                progress.Off();
                // Calling this directly reloads the list, including records whose state has
                // changed.
                OnAppearing();
            }
        }

        public void Onclickclear(object sender, EventArgs e)
        {
            // The confirm dialog and the reload run on the main thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The button's CommandParameter is the row's Pending object.
                var postobj = (Pending)((Button)sender).CommandParameter;
                await ClearPending(postobj.pendingNo);
                OnAppearing();
            });
        }

        public async void OnclickclearAll(object sender, EventArgs e)
        {
            var confirm = await DisplayAlert(StringResources.prompt_message, StringResources.msg_ClearAllPosteddocAndPayments, StringResources.prompt_confirm, StringResources.prompt_cancel);

            if (confirm)
            {
                progress.On();

                await Localfunction.ClearAllPostedDocAndPayments();

                progress.Off();
                OnAppearing();
            }
        }


        /// <summary>
        /// If the user cancels, nothing is cleared, but the caller still reloads the list.
        /// </summary>
        private async System.Threading.Tasks.Task ClearPending(string pendingNo)
        {
            var confirm = await DisplayAlert(StringResources.prompt_message, StringResources.msg_ClearPostedDocAndRelatedPayment, StringResources.prompt_confirm, StringResources.prompt_cancel);

            if (!confirm)
                return;
            else
                await Localfunction.ClearOnePendingDocAndRelatedPayment(pendingNo);

        }

        private async void OnClickErrBtn(object sender, EventArgs e)
        {
            var postobj = (Pending)((Button)sender).CommandParameter;
            // Shows the failure text saved on that row when its post failed.
            await DisplayAlert(StringResources.prompt_message, Utility.ParseError(postobj.PostFailMessage), StringResources.btn_close);
        }
    }
}
