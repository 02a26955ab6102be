/*
 * Lists the locally stored pending records whose number contains "_I", and lets the user open,
 * post or clear them. OnAppearing reopens the SQLite table and rebinds the list. Every action
 * handler calls OnAppearing again afterwards, so the list shows the database as it is after the
 * action. Posting all is disabled whenever getoffline() returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Object;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Model.OfflineClass;
using SQLite;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedPage_Invoice : ContentPage
    {
        /// <summary>
        /// A new connection is assigned on each OnAppearing call.
        /// </summary>
        SQLiteConnection conn;
        ProgressHelper progress;

        public TabbedPage_Invoice()
        {
            InitializeComponent();
            progress = new ProgressHelper(this);
            // The same check is repeated in OnAppearing, so the button state refreshes whenever
            // the page is shown again.
            postAll.IsEnabled = !GetofflineOrOnlineData.getoffline();

            view.ItemSelected += async (object sender, SelectedItemChangedEventArgs e) =>
            {
                var pending = (Pending)e.SelectedItem;
                // The selection can be null, for example when it is cleared, so this return keeps
                // pending.customerNo from being read on null.
                if (pending == null)
                    return;
                
                //Set Customer of Selected Pending
                Localfunction.SetUtilitySelectedCustomer(pending.customerNo);

                await Navigation.PushAsync(new PendingDetails(pending.pendingNo,"Invoice"));
            };
        }
        protected override void OnAppearing()
        {
            postAll.IsEnabled = !GetofflineOrOnlineData.getoffline();
            conn = new SQLiteConnection(Pending.dbpath(), true);
            // CreateTable makes sure the table exists before it is queried.
            conn.CreateTable<Pending>();
            // The match is a substring test, not a suffix test, so a number such as "A_I7" is
            // listed as well.
            List<Pending> list_pend = conn.Table<Pending>().Where(x => x.pendingNo.Contains("_I")).ToList();
            view.ItemsSource = list_pend;
        }
        public async void OnclickpostAll(object sender, EventArgs e)
        {
            if(await DisplayAlert(StringResources.prompt_message,StringResources.msg_postAllPendDocAndPayment,StringResources.prompt_confirm,StringResources.prompt_cancel))
            {
                progress.On();
                string res = await Localfunction.PostAllPendingDocAndPayments();
                // A null or empty result means success; any other text is passed through
                // Utility.ParseError and shown.
                if (string.IsNullOrEmpty(res))
                {
                    await DisplayAlert(StringResources.prompt_message, StringResources.msg_postAllSucc, StringResources.prompt_ok);
                }
                else
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_PostAllDocAndPayment + Environment.NewLine + Utility.ParseError(res), StringResources.prompt_ok);
                }
                // The indicator is turned off only after the alert is dismissed, and then the list
                // is reloaded.
                progress.Off();
                OnAppearing();
            }
        }
        public void Onclickclear(object sender, EventArgs e) 
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The row's Pending comes from the tapped button's CommandParameter.
                var item = (Pending)((Button)sender).CommandParameter;
                await ClearPending(item.pendingNo);
                // The list reloads even when the user cancels the confirmation.
                OnAppearing();
            });            
        }
        public async void OnclickclearAll(object sender, EventArgs e)
        {
            if (await DisplayAlert(StringResources.prompt_message, StringResources.msg_ClearAllPosteddocAndPayments, StringResources.prompt_confirm, StringResources.prompt_cancel))
            {
                progress.On();
                await Localfunction.ClearAllPostedDocAndPayments();
                progress.Off();
                OnAppearing();
            }
        }
        private async Task ClearPending(string pendingNo)
        {
            // Nothing is cleared unless the user confirms.
            if (await DisplayAlert(StringResources.prompt_message, StringResources.msg_ClearPostedDocAndRelatedPayment, StringResources.prompt_confirm, StringResources.prompt_cancel))
            {
                await Localfunction.ClearOnePendingDocAndRelatedPayment(pendingNo);
            }
        }
        async void OnClickErrBtn(object sender, EventArgs e)
        {
            var item = (Pending)((Button)sender).CommandParameter;
            // Shows the record's stored failure text after parsing it with Utility.ParseError.
            await this.DisplayAlert(StringResources.prompt_message, Utility.ParseError(item.PostFailMessage), StringResources.btn_close);
        }
    }
}
