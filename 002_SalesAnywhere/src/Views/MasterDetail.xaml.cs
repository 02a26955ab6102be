/*
 * Builds a master-detail shell whose drawer lists A/R and O/E navigation entries and whose detail
 * area starts on HomePage inside a NavigationPage. Selecting a drawer entry records a sale type in
 * the shared Model.Functional.Utility state (and for some entries Sale.currentDocType), closes the
 * drawer, and pushes a LoadingPage followed by the entry's target page onto the Detail stack. The
 * logout button asks for confirmation, removes the current user through the web service, and on
 * success replaces this page with the login page.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SalesAnywhere.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MasterDetail : MasterDetailPage
	{
        private ObservableCollection<MenuItems.NavigationItems> _menuList;

        /// <summary>
        /// Notifies bindings only when a different collection instance is assigned; assigning the
        /// same instance returns early.
        /// </summary>
        public ObservableCollection<MenuItems.NavigationItems> menuList
        {
            get { return _menuList; }
            set
            {
                if (Equals(menuList, value)) return;
                _menuList = value;
                OnPropertyChanged(nameof(menuList));
            }
        }

        public MasterDetail ()
		{
			InitializeComponent();
			// Hides the bar of any enclosing NavigationPage for this shell page.
			NavigationPage.SetHasNavigationBar(this, false);

			menuList = new ObservableCollection<MenuItems.NavigationItems>();

            // Entries titled "A/R" and "O/E" act as section headers: they target this page type,
            // and OnMenuItemSelected only closes the drawer for them.
            MenuItems.NavigationItems ar = new MenuItems.NavigationItems()
            {
                Title = "A/R",
                TargetType = typeof(MasterDetail)
            };
            MenuItems.NavigationItems documentInquiryAR = new MenuItems.NavigationItems()
            {
                Title = "DocumentInquiry",
                TargetType = typeof(AR.SearchInvoice)
            };
            MenuItems.NavigationItems salesAndPaymentInquiry_AR = new MenuItems.NavigationItems()
            {
                Title = "SalesAndPaymentInquiry",
                TargetType = typeof(AR.SalesAndPaymentInquiry_AR)
            };
            // ToGo becomes the constructor argument of SearchCustomer_Page and picks the sale type
            // set on selection (8 for A/R sales, 4 for O/E sales, 3 for quotations).
            MenuItems.NavigationItems salesPage = new MenuItems.NavigationItems()
            {
                Title = "SalesPage",
                TargetType = typeof(SearchCustomer_Page),
                ToGo = 8
            };

            MenuItems.NavigationItems oe = new MenuItems.NavigationItems()
            {
                Title = "O/E",
                TargetType = typeof(MasterDetail)
            };
            MenuItems.NavigationItems documentInquiryOE = new MenuItems.NavigationItems()
            {
                Title = "DocumentInquiry",
                TargetType = typeof(OE.DocumentInquiry_OE)
            };

            MenuItems.NavigationItems dunningPage = new MenuItems.NavigationItems()
            {
                Title = "Dunning",
                TargetType = typeof(SearchCustomer_Dunning)
            };
            MenuItems.NavigationItems saleOE = new MenuItems.NavigationItems()
            {
                Title = "Sales",
                TargetType = typeof(SearchCustomer_Page),
                ToGo = 4
            };
            MenuItems.NavigationItems quoteOE = new MenuItems.NavigationItems()
            {
                Title = "Quotation",
                TargetType = typeof(SearchCustomer_Page),
                ToGo = 3
            };
            MenuItems.NavigationItems salesAndPaymentInquiry_OE = new MenuItems.NavigationItems()
            {
                Title = "SalesAndPaymentInquiry",
                TargetType = typeof(OE.SalesAndPaymentInquiry_OE)
            };

            // Display order follows the Add order, so headers must be added before their section's
            // entries.
            menuList.Add(ar);
            menuList.Add(documentInquiryAR);
            menuList.Add(salesAndPaymentInquiry_AR);
            menuList.Add(salesPage);

            menuList.Add(dunningPage);

            menuList.Add(oe);
            menuList.Add(documentInquiryOE);
            menuList.Add(dunningPage);
            menuList.Add(saleOE);
            menuList.Add(quoteOE);
            menuList.Add(salesAndPaymentInquiry_OE);

            // Binding context is a Connection object wrapping a logo image address, so bindings in
            // the XAML resolve against that object rather than this page.
            navigationDrawerList.ItemsSource = menuList;
            BindingContext = new Connection<string>("https://images.example/company/logo.png");
			// Wrapping HomePage in a NavigationPage gives Detail a navigation stack for the
			// PushAsync calls in OnMenuItemSelected.
			Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(HomePage)));
		}


        /// <summary>
        /// Handles a drawer selection; a null selection, such as one caused by clearing
        /// SelectedItem, returns at once.
        /// </summary>
        async void OnMenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MenuItems.NavigationItems;
            if (item == null)
                return;
            // Runs for every non-null selection, headers included, so the type assignments below
            // are made after it.
            Model.Functional.Utility.InitGlobalFlagAndObjects();


            if (item.Title.Equals("A/R"))
            {
                var page = item.TargetType;
                IsPresented = false;
            }
            else if (item.Title.Equals("O/E"))
            {
                var page = item.TargetType;
                IsPresented = false;
            }
            else
            {
                var page = item.TargetType;
                // A missing ToGo becomes -1. For example, Quotation has ToGo 3, so check is 3,
                // currentType becomes the quote type, and SearchCustomer_Page(3) is pushed.
                int? type = item.ToGo;
                int check;
                if (type == null) check = -1;
                else check = (int)type;
                if (page == typeof(SearchCustomer_Page))
                {
                    if (type == 4)
                    {
                        Model.Functional.Sale.currentDocType = -1;
                        Model.Functional.Utility.currentType = Model.Functional.Utility.SALE_TYPE_OE;
                    }
                    else if (type == 3)
                    {
                        Model.Functional.Sale.currentDocType = -1;
                        Model.Functional.Utility.currentType = Model.Functional.Utility.SALE_TYPE_QUOTE;
                    }
                    else if (type == 8)
                    {
                        Model.Functional.Utility.currentType = Model.Functional.Utility.SALE_TYPE_AR;
                    }
                    IsPresented = false;
                    // Waits 200 ms after closing the drawer, then pushes a LoadingPage and, 100 ms
                    // later, the target page on top of it, so the LoadingPage stays beneath it in
                    // the Detail stack.
                    await System.Threading.Tasks.Task.Delay(200);
                    await Detail.Navigation.PushAsync(new LoadingPage());
                    await System.Threading.Tasks.Task.Delay(100);
                    await Detail.Navigation.PushAsync(new SearchCustomer_Page(check));
                }
                else
                {
                    if(page == typeof(OE.DocumentInquiry_OE)
                        || page == typeof(OE.SalesAndPaymentInquiry_OE))
                    {
                        Model.Functional.Utility.currentType = Model.Functional.Utility.SALE_TYPE_OE;
                    }else if(page == typeof(AR.SearchInvoice)
                        || page == typeof(AR.DocumentInquiry_AR))
                    {
                        Model.Functional.Utility.currentType = Model.Functional.Utility.SALE_TYPE_AR;
                    }else if(page == typeof(SearchCustomer_Dunning))
                    {
                        Model.Functional.Utility.currentType = Model.Functional.Utility.SALE_TYPE_DUNNING;
                    }
                    IsPresented = false;
                    await System.Threading.Tasks.Task.Delay(200);
                    await Detail.Navigation.PushAsync(new LoadingPage());
                    await System.Threading.Tasks.Task.Delay(100);
                    // Activator.CreateInstance needs a public parameterless constructor on the
                    // target page type.
                    await Detail.Navigation.PushAsync((Page)Activator.CreateInstance(page));
                }
                // Clearing the selection lets the same entry be chosen again; this raises the
                // handler once more with a null item.
                navigationDrawerList.SelectedItem = null;
            }
        }

        /// <summary>
        /// The logout runs only when the user confirms, and the drawer is closed before the service
        /// call.
        /// </summary>
        async void OnButtonClicked(object sender, EventArgs args)
        {
            if (await DisplayAlert(StringResources.prompt_confirm,
                    StringResources.prompt_confirmLogout,
                    StringResources.prompt_yes, StringResources.prompt_cancel))
            {
                
                IsPresented = false;
                // Passes the stored current user and key; the call returns whether the removal
                // succeeded.
                var response = await Model.Functional.WS.RemoveUser(Model.Functional.WS.currentUser, Model.Functional.WS.currentUserKey);
                if (response)
                {
                    await Navigation.PushAsync(new Login_Page());
                    // Removing this page after pushing Login_Page leaves no way to navigate back
                    // into the shell.
                    Navigation.RemovePage(this);
                }
                else
                {
                    // On failure the user stays logged in on this page and sees an error message.
                    await DisplayAlert(StringResources.prompt_error,
                         StringResources.err_logout_failed,
                         StringResources.prompt_ok);
                    return;
                }
            }                
        }
        
        

    }
}
