/*
 * Customer search page for dunning: it lists customers found by ID, name, phone or city and
 * colours each row by how its average days to pay compares with three aging thresholds. The
 * constructor runs the search once, and the search button runs it again with the current entry
 * fields. Choosing a row loads the customer's full details and ship-to locations, stores them in
 * Utility.selectedCustomer, loads outstanding data, then pushes the dunning pages. ProgressHelper
 * is switched on and off around each async handler.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.ViewModel;

namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchCustomer_Dunning : ContentPage
    {
        ProgressHelper progress;
        /// <summary>
        /// Raw customers returned by the most recent search; each search replaces it before it is
        /// wrapped into CustomerList.
        /// </summary>
        ObservableCollection<Customer> searchResult = null;
        ObservableCollection<DunningCustomer<Customer>> customerList;
        public ObservableCollection<DunningCustomer<Customer>> CustomerList {
            get { return customerList; }
            set {
                // Assigning the same collection instance again returns early, so no change
                // notification is raised.
                if (Equals(CustomerList, value))
                {
                    return;
                }
   
                customerList = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Row highlight colours, from level 4 (furthest past the highest aging threshold) down to
        /// level 1, which is transparent and leaves the row unhighlighted.
        /// </summary>
        Color GridColor_level4 = Color.FromHex("ed9080");
        Color GridColor_level3 = Color.FromHex("f5df8e");
        Color GridColor_level2 = Color.FromHex("76ada8");
        Color GridColor_level1 = Color.Transparent;
           

        public SearchCustomer_Dunning()
        {
            InitializeComponent();
            progress = new ProgressHelper(this);
            progress.On();

            Utility.currentType = Utility.SALE_TYPE_DUNNING;

            Customer_List.ItemSelected += CustomerIsChosen;
            // The search handler switches the progress indicator on and off itself.
            SearchButtonClicked(null, null); 
            // Display all Customer
            
            progress.Off();
        }

        private async void SearchButtonClicked(object sender, EventArgs args)
        {
            progress.On();

            // A null control or null text becomes an empty string, so each criterion is always a
            // non-null string.
            string cust_ID = Cust_ID?.Text ?? "";
            string customer_Name = Customer_Name?.Text ?? "";
            string phone_No = Phone_No?.Text ?? "";
            string city_Name = City_Name?.Text ?? "";

            string[] searchCriteria = { cust_ID, customer_Name, phone_No, city_Name };

            // For web-service versions at or above WS.VerForCreativeUAT, the criteria array has
            // six entries, with two "0" entries after the name, so the position of each value
            // matters.
            if(Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCreativeUAT) >= 0)
                searchCriteria = new string[] {cust_ID, customer_Name, "0", "0", phone_No, city_Name};

            try{
                searchResult = await SearchActivity.SearchCustomer(searchCriteria);
                CustomerList = new ObservableCollection<DunningCustomer<Customer>>();
                foreach (var _customer in searchResult) {
                    // Thresholds are checked from highest to lowest with strict greater-than. For
                    // example, with agingPeriod {30, 60, 90}, 95 days gives level 4, 75 gives
                    // level 3, 45 gives level 2, and exactly 30 gives level 1. A value that
                    // decimal.Parse cannot read throws, so the error alert is shown and the list
                    // on screen is not replaced.
                    if (decimal.Parse(_customer.averageDaysPay) > Utility.agingPeriod[2])
                        CustomerList.Add(new DunningCustomer<Customer>{aCustomer = _customer, GridColor = GridColor_level4});
                    else if (decimal.Parse(_customer.averageDaysPay) > Utility.agingPeriod[1])
                        CustomerList.Add(new DunningCustomer<Customer>{aCustomer = _customer, GridColor = GridColor_level3});
                    else if (decimal.Parse(_customer.averageDaysPay) > Utility.agingPeriod[0])
                        CustomerList.Add(new DunningCustomer<Customer>{aCustomer = _customer, GridColor = GridColor_level2});
                    else
                        CustomerList.Add(new DunningCustomer<Customer>{aCustomer = _customer, GridColor = GridColor_level1});
                }
                Customer_List.ItemsSource = new ObservableCollection<DunningCustomer<Customer>>(); //clean customer-list
                Customer_List.ItemsSource = CustomerList;
            } catch (Exception e) {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
            }
            progress.Off();
        }
		
		private async void CustomerIsChosen(object sender, SelectedItemChangedEventArgs e)       
		{
            progress.On();
            // Setting SelectedItem to null at the end of this handler raises ItemSelected again
            // with no item. This return ends that second call and turns the progress indicator
            // back off.
            if (e.SelectedItem == null)
            {
                progress.Off();
                return;
            }
            Customer selectedCustomer = ((DunningCustomer<Customer>) e.SelectedItem).aCustomer;
            try{
                Customer customerWithInfo = await WS.GetCustomerInfoWithPXList(selectedCustomer.customerId, WS.currentCompanyName);

                //add shipping location to customerWithInfo.shipLocation
                customerWithInfo.shipLocation = await WS.GetCustomerShipToLocation(selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID);
                //default should be first location
                if (customerWithInfo.shipLocation.Count >= 1)
                {
                    // The first ship-to location becomes the default shipment address and contact.
                    // If there are no locations, the shipment fields keep the values the service
                    // returned.
                    customerWithInfo.shipmentAddress1 = customerWithInfo.shipLocation[0].address1;
                    customerWithInfo.shipmentAddress2 = customerWithInfo.shipLocation[0].address2;
                    customerWithInfo.shipmentAddress3 = customerWithInfo.shipLocation[0].address3;
                    customerWithInfo.shipmentAddress4 = customerWithInfo.shipLocation[0].address4;
                    customerWithInfo.shipmentState = customerWithInfo.shipLocation[0].state;
                    customerWithInfo.shipmentCountry = customerWithInfo.shipLocation[0].country;
                    customerWithInfo.shipmentCity = customerWithInfo.shipLocation[0].city;
                    customerWithInfo.shipmentPostal = customerWithInfo.shipLocation[0].postalCode;
                    customerWithInfo.shipmentName = customerWithInfo.shipLocation[0].description;
                    customerWithInfo.shipmentPhone = customerWithInfo.shipLocation[0].telephone;
                    customerWithInfo.shipmentFax = customerWithInfo.shipLocation[0].fax;
                    customerWithInfo.shipmentEmail = customerWithInfo.shipLocation[0].email;
                    customerWithInfo.shipmentContact = customerWithInfo.shipLocation[0].contactName;
                    customerWithInfo.shipmentContactPhone = customerWithInfo.shipLocation[0].contactPhone;
                    customerWithInfo.shipmentContactFax = customerWithInfo.shipLocation[0].contactFax;
                    customerWithInfo.shipmentContactEmail = customerWithInfo.shipLocation[0].contactEmail;
                }

                // The selected customer is stored before the outstanding-data call and before the
                // pages are pushed.
                Utility.selectedCustomer = customerWithInfo;
                
                await WS.GetCustomerWithOutstanding(Utility.selectedCustomer.customerId, WS.currentCompanyName);
                await Navigation.PushAsync(new DunningPage());
                // OverdueTabbedPage is pushed on top of DunningPage, so going back from it lands
                // on DunningPage.
                await Navigation.PushAsync(new OverdueTabbedPage());
            } catch (Exception ex) {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
			
			((ListView)sender).SelectedItem = null;
            progress.Off();
		}
        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
        /// <summary>
        /// Only the entry fields are emptied; the list keeps its current results until the next
        /// search.
        /// </summary>
        private void ClearButtonClicked(object sender, EventArgs e)
        {
            Cust_ID.Text = "";
            Customer_Name.Text = "";
            Phone_No.Text = "";
            City_Name.Text = "";
        }
    }
}
