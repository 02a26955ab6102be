/*
 * Lists posted AR invoices matching a customer number, customer name or invoice number, and opens
 * the chosen one in DocumentInquiry_AR. The constructor loads a first list from three empty
 * inputs, and the search button reloads it from the entered fields. Both paths go through
 * refreshDocumentListView, which replaces the list's ItemsSource. Selecting a row fetches customer
 * and invoice data for the current company, prepares the document and pushes the inquiry page,
 * with ProgressHelper shown around each step.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.AR
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchInvoice : ContentPage
    {
        public static string errMsg = "";
        ObservableCollection<PostedInvoice> searchResult;
        ProgressHelper progress;

        public SearchInvoice()
        {
            InitializeComponent();

            progress = new ProgressHelper(this);
            errMsg = "";
            progress.On();

            string[] userInputs = { "", "", "" };
            // The call is not awaited, so the constructor and progress.Off finish before the
            // results arrive.
            refreshDocumentListView(userInputs);

            progress.Off();

            //add select event
            Invoice_List.ItemSelected += Invoice_List_ItemSelected;
        }

        async void Invoice_List_ItemSelected(object sender, SelectedItemChangedEventArgs ev)
        {
            progress.On();

            // Clearing SelectedItem at the end of this handler raises ItemSelected again with
            // null, and this branch ends that second call after hiding progress.
            if (ev.SelectedItem == null)
            {
                progress.Off();
                return;
            }

            var item = (PostedInvoice)ev.SelectedItem;

            try
            {
                var invInfo = await WS.GetCusInfoAndInvInfo(item.invoiceNo, WS.currentCompanyName);
                if (invInfo != null)
                {
                    // The page opens only when preparation succeeds; a null invInfo leaves this
                    // page in place without a message.
                    if (await Utility.PrepareDocumentInfo(invInfo, false))
                        await Navigation.PushAsync(new DocumentInquiry_AR());
                }
            }
            catch (Exception e)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
            }

            ((ListView)sender).SelectedItem = null;

            progress.Off();
        }

        async Task refreshDocumentListView(string[] userInputs)
        {
            // Errors are shown inside this method, so callers never receive them.
            try
            {
                searchResult = await SearchActivity.SearchARDocument(userInputs);

                //because fastlistview binding very complicated, I force show it 
                Invoice_List.ItemsSource = new ObservableCollection<PostedInvoice>();
                Invoice_List.ItemsSource = searchResult;
            }
            catch (Exception e)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
            }
        }

        private async void Cancel_Button_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private async void Search_Button_Clicked(object sender, EventArgs e)
        {
            progress.On();

            // Text stays null until the user types, so each field falls back to "", and the array
            // keeps the order customer number, name, invoice number.
            string custNo = Customer_No?.Text ?? "";
            string custName = Customer_Name?.Text ?? "";
            string invoiceNo = Invoice_No?.Text ?? "";
            string[] userInputs = { custNo, custName, invoiceNo };

            //search
            try
            {
                searchResult = await SearchActivity.SearchARDocument(userInputs);
                await refreshDocumentListView(userInputs);
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }

            progress.Off();
        }

        /// <summary>
        /// Only the input fields are cleared; the listed results stay until the next search.
        /// </summary>
        private void Clear_Button_Clicked(object sender, EventArgs e)
        {
            Customer_No.Text = "";
            Customer_Name.Text = "";
            Invoice_No.Text = "";
        }
    }
}
