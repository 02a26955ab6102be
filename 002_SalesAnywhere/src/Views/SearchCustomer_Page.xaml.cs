/*
 * Shows a customer search page whose embedded display view receives the caller's function code
 * and, for the second constructor, a document number. Each time the page appears, its toolbar is
 * rebuilt, offering an add-customer button only when conditions allow. That button opens the
 * add-customer page with the same function code, under a progress indicator.
 */
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchCustomer_Page : ContentPage
    {
        public const int toQuotation_OE = 3;
        public const int toSales_OE = 4;
        public const int fromChangeCustPhone = 7;
        public const int toSales_AR = 8;

        public int toGo;
        public ProgressHelper progress;

        ObservableCollection<Customer> searchResult;

        string QuoteNumebr = "";

        bool needRenew;
        bool loadList = true;
        int lastItemNo;



        public SearchCustomer_Page(int chosenFunction)
        {
            InitializeComponent();
            // The code is stored on the display view, and the add-customer handler reads it back
            // from there.
            searchCustomerDisplayView.toGo = chosenFunction;
            progress = new ProgressHelper(this);
        }

        public SearchCustomer_Page(int chosenFunction, string docnum)
        {
            InitializeComponent();
            searchCustomerDisplayView.toGo = chosenFunction;
            searchCustomerDisplayView.QuoteNumebr = docnum;
            progress = new ProgressHelper(this);
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            ResetToolBarItems();

        }
        public void ResetToolBarItems()
        {
            // Clearing first keeps repeated appearances from adding the button twice.
            ToolbarItems.Clear();

            if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
            {
                // The button needs the customization or version check above, plus ADDCUST enabled,
                // online mode, and a sale type other than AR.
                if (WS.ADDCUST && !GetofflineOrOnlineData.getoffline() && Utility.currentType != Utility.SALE_TYPE_AR)
                {
                    ToolbarItems.Add(addCustButton);
                }
            }

        }


        async void AddCustButtonClicked(object sender, System.EventArgs e)
        {
            progress.On();

            // Passes the task given to the search view, as PosCustPage does.
            await Navigation.PushAsync(new AddCustomer(searchCustomerDisplayView.toGo));

            // This runs once the push has finished.
            progress.Off();
        }
    }

}
