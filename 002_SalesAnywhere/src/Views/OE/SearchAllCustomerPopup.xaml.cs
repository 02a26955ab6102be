/*
 * Searches customers by ID, name, phone and city and lists them, fetching more results when the
 * last row scrolls into view. A search click sets needRenew so RefreshCustomerListView clears the
 * list and offset; each later call appends the next batch. Paging depends on the web service
 * version meeting WS.VerForCreativeUAT; older services return one batch only.
 */
using Rg.Plugins.Popup.Pages;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchAllCustomerPopup : PopupPage
    {
        /// <summary>
        /// Holds results across all fetched batches and is also the list's ItemsSource.
        /// </summary>
        ObservableCollection<Customer> searchResult;
        bool needRenew;
        /// <summary>
        /// Offset sent to paging services: the number of results already held.
        /// </summary>
        int lastItemNo;
        /// <summary>
        /// Cleared once a fetch returns nothing, or after the single batch from an older service,
        /// so scrolling stops loading until a new search.
        /// </summary>
        bool loadList = true;
        public SearchAllCustomerPopup()
        {
            InitializeComponent();
            Customer_List.ItemAppearing += async (sender, e) =>
            {
                if (searchResult.Count > 0 && e.Item == searchResult[searchResult.Count - 1])
                {
                    await RefreshCustomerListView();
                }
            };
        }

        private async void SearchButtonClicked(object sender, EventArgs e)
        {
            needRenew = true;
            await RefreshCustomerListView();
        }

        private async System.Threading.Tasks.Task RefreshCustomerListView()
        {
            if (needRenew == true)
            {
                loadList = true;
                searchResult = new ObservableCollection<Customer>();
                // Empties the visible list at once, so old rows are not shown while the new search
                // runs.
                Customer_List.ItemsSource = new ObservableCollection<Customer>();
                lastItemNo = 0;
            }

            if (loadList == false)
                return;


            ObservableCollection<Customer> tempCollection = null;

            try
            {
                string custId = Cust_ID?.Text ?? "";
                string custName = Customer_Name?.Text ?? "";
                string phoneNo = Phone_No?.Text ?? "";
                string cityName = City_Name?.Text ?? "";

                string[] paramStr = { custId, custName, phoneNo, cityName };

                // Newer services take six parameters, including the offset, while older ones take
                // four.
                if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCreativeUAT) >= 0)
                    paramStr = new string[] { custId, custName, lastItemNo.ToString(), "1", phoneNo, cityName };

                tempCollection = await SalesAnywhere.Model.Functional.SearchActivity.SearchCustomer(paramStr);
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }

            if (tempCollection != null && tempCollection.Count > 0)
            {
                foreach (Customer cust in tempCollection)
                {
                    // Skips customers already listed, so repeated rows from overlapping batches
                    // are not added twice.
                    if (!searchResult.Contains(cust))
                    {
                        searchResult.Add(cust);
                    }
                }

                if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCreativeUAT) < 0)
                    loadList = false;
            }
            else
                loadList = false;

            // After batches of 20 and 15 unique customers, the next offset becomes 35.
            lastItemNo = searchResult.Count;
            Customer_List.ItemsSource = searchResult;
            needRenew = false;
        }

        private void ClearButtonClicked(object sender, EventArgs e)
        {
            Cust_ID.Text = "";
            Customer_Name.Text = "";
            Phone_No.Text = "";
            City_Name.Text = "";
        }

        private void CustomerIsChosen(object sender, EventArgs e)
        {

        }

        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }
    }
}
