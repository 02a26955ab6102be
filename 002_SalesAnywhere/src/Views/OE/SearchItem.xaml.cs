/*
 * Lets the user search sale items or miscellaneous charge items for the selected customer and add
 * result pages as the last visible row appears. Each refresh method fetches a page starting at an
 * offset equal to the rows already held and appends the results to an observable collection. Rows
 * whose item number is already in the matching selection list get a highlight colour. The Search
 * button resets a list before refilling it, and the progress indicator blocks back and cancel
 * navigation while a fetch runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SalesAnywhere.ViewModel;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Object;
using SalesAnywhere.Model.Functional;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchItem : CustContentPage
    {
        /// <summary>
        /// Created lazily by the first RefreshSearchListview call and replaced whenever needRenew
        /// is set. Both the list view and the flow layout are bound to it.
        /// </summary>
        private ObservableCollection<SelectItem<SaleItem>> searchItemList;
        /// <summary>
        /// Paging offset for the next item query. It equals the number of rows already loaded.
        /// </summary>
        private int lastItemNo = 0;
        private bool isOE = false;
        /// <summary>
        /// When true, the next RefreshSearchListview discards the current rows, rereads the search
        /// boxes and starts again from offset zero.
        /// </summary>
        private bool needRenew = true;
        List<SaleItem> tempSelectList = new List<SaleItem>();
        /// <summary>
        /// Turns false once a query returns nothing or fails. Scroll-triggered refreshes then stop
        /// until needRenew resets the list.
        /// </summary>
        private bool loadList = true;
        private string searchItemID;
        private string searchItemDesc;
        private int InsertPosition;
        private SaleItem InsertBasedOnItem;
        /// <summary>
        /// Background colour given to result rows whose itemNo already appears in the matching
        /// selection list.
        /// </summary>
        private Color selectedGridColor = Color.FromHex("9999c9ef");

        private ObservableCollection<SelectItem<SaleItem>> searchMiscellaneousItemList = new ObservableCollection<SelectItem<SaleItem>>();
        private int lastMiscItem = 0;
        List<SaleItem> tempSelectMiscList = new List<SaleItem>();

        private ProgressHelper progress;

        List<KittingItem> tempKittingItems = new List<KittingItem>();
        private bool isSearching = false;
        private bool IsListView = true;

        protected override bool OnBackButtonPressed()
        {
            // Always returns true, so the platform never handles back itself. The page is popped
            // only while no progress indicator is shown.
            if(!progress.IsOn)
                Navigation.PopAsync();
            return true;
        }

        public SearchItem(bool MiscFirst = false)
        {
            InitializeComponent();
            Item_Listview.ItemTemplate = new DataTemplate(LoadItemTemplate);
            Misc_Listview.ItemTemplate = new DataTemplate(LoadDataTemplate);

            this.progress = new ProgressHelper(this);

            needRenew = true;
            // OE and quote sale types are both passed to the item search as the same flag.
            isOE = Utility.currentType.Equals(Utility.SALE_TYPE_OE) || Utility.currentType.Equals(Utility.SALE_TYPE_QUOTE);

            initPicker();

            if (MiscFirst)
                ChangeToMisc();

            // Infinite scroll: when the final row of the current collection becomes visible, the
            // next page is fetched and appended.
            Item_Listview.ItemAppearing += async (sender, e) =>
                {
                    //refresh when last item
                    if (searchItemList.Count > 0 && e.Item == searchItemList[searchItemList.Count - 1])
                        await RefreshSearchListview();
                };

            Item_Listview_Layout.FlowItemAppearing += async (sender, e) =>
            {
                //refresh when last item
                if (searchItemList.Count > 0 && e.Item == searchItemList[searchItemList.Count - 1])
                    await RefreshSearchListview();
            };

            Misc_Listview.ItemAppearing += async (sender, e) =>
            {
                //refresh when last item
                if (searchMiscellaneousItemList.Count > 0 && e.Item == searchMiscellaneousItemList[searchMiscellaneousItemList.Count - 1])
                    await RefreshSearchMiscListview();
            };
            
			if (EnableBackButtonOverride)
			{
				// Overriding the back button to take care of a special case where the hardware key is pressed while the spinner is
				// running, causing the operation to complete and the page to navigate
				CustomBackButtonAction = () =>
				{
					// Routes the custom back action through the same progress check as the
					// hardware key.
					OnBackButtonPressed();
				};
			}

            Item_Listview_Layout.FlowTappedBackgroundColor = Color.White;
            Item_Listview_Layout.FlowRowBackgroundColor = Color.White;

            if (MiscFirst)
                this.ItemType.IsVisible = false;

            // Offline, the sort picker is locked at the index set in initPicker.
            if (GetofflineOrOnlineData.getoffline())
            {
                this.Picker_sort.IsEnabled = false;
            }
        }

        public SearchItem(SaleItem item, int insertPosition, bool miscFirst, int lineindex = -1)
            : this(miscFirst)
        {
            InsertBasedOnItem = item;
            InsertPosition = insertPosition;
        }
   
        private void initPicker()
        {
            // The picker's selected index is passed straight to SearchSaleItem as the sort choice.
            Picker_sort.ItemsSource = GetofflineOrOnlineData.searchitempicker();
            Picker_sort.SelectedIndex = 0;
        }

        /// <summary>
        /// Refresh item List view based on search and picker result.
        /// </summary>
        private async Task RefreshSearchListview()
        {
            progress.On();

            // Awaits briefly after progress.On, returning control to the UI loop before the fetch
            // starts.
            await Task.Delay(10);

            if (needRenew)
            {
                loadList = true;
                searchItemList = new ObservableCollection<SelectItem<SaleItem>>();
                // The search terms are captured only on renewal. Later pages reuse them even if
                // the text boxes change while scrolling.
                searchItemID = ItemNo?.Text ?? "";
                searchItemDesc = ItemDes?.Text ?? "";
                lastItemNo = 0;
            }

            // Stops extra fetches once the previous query has ended the list.
            if (!loadList)
            {
                progress.Off();
                return;
            }

            ObservableCollection<SaleItem> tempCollection = null;
            int sel_no = Picker_sort.SelectedIndex;

            string searchCat = "";

            try
            {
                // The offset is sent as a string. For example, after a first page of 20 rows the
                // next call asks from "20".
                tempCollection = await SearchActivity.SearchSaleItem(Utility.selectedCustomer.customerId, lastItemNo.ToString(), sel_no, searchItemID, searchItemDesc, isOE, searchCat);
            }
            catch (Exception e)
            {
                // After a failure tempCollection stays null, so the code below treats the failure
                // as an empty page and stops paging.
                await this.DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
            }

            if (tempCollection != null && tempCollection.Count > 0)
            {
                foreach (var tempItem in tempCollection)
                {
                    // These customisations override the pricing flags on each returned item, and
                    // only when online. SYVOBEX wins if both names are present.
                    if (SalesAnywhere.Model.Functional.WS.customizations.Contains("SYVOBEX") && !GetofflineOrOnlineData.getoffline())
                    {
                        tempItem.StandardPosUnitPrice = false;
                        tempItem.StandardPosUnitPricewithTaxStatus = false;
                        tempItem.SYVOBEXPosBasePriceCus = true;
                    }
                    else if (SalesAnywhere.Model.Functional.WS.customizations.Contains("CREATIVE") && !GetofflineOrOnlineData.getoffline())
                    {
                        tempItem.StandardPosUnitPrice = false;
                        tempItem.StandardPosUnitPricewithTaxStatus = true;
                        tempItem.SYVOBEXPosBasePriceCus = false;
                    }

                    // Linear scan of the selection list for each returned item, matched on itemNo
                    // only.
                    var item = tempSelectList.Where(x => x.itemNo.Equals(tempItem.itemNo)).FirstOrDefault();
                    if (item == null)
                    {
                        searchItemList.Add(new SelectItem<SaleItem>
                        {
                            AnItem = new SaleItem(tempItem)
                        });
                    }
                    else
                    {
                        searchItemList.Add(new SelectItem<SaleItem>
                        {
                            AnItem = new SaleItem(tempItem),
                            GridColor = selectedGridColor
                        });
                    }
                }
            }
            else
            {
                loadList = false;
            }
            // Sets the offset to the total rows held, so the next page starts after them.
            lastItemNo = searchItemList.Count;
            // Rebinding both views keeps the list and grid layouts on one collection, whichever of
            // the two is visible.
            Item_Listview.ItemsSource = searchItemList;
            Item_Listview_Layout.FlowItemsSource = searchItemList;
            // Later scroll-triggered calls now append instead of resetting.
            needRenew = false;
            progress.Off();
        }

        /// <summary>
        /// Unlike the item refresh, this method never resets the collection or offset itself.
        /// Search_Button_Clicked does that before calling it.
        /// </summary>
        private async Task RefreshSearchMiscListview()
        {
            progress.On();

            await Task.Delay(10);


            ObservableCollection<SaleItem> tempMiscCollection = null;
            // Search text is reread on every page here, including scroll-triggered ones.
            searchItemID = ItemNo?.Text ?? "";
            searchItemDesc = ItemDes?.Text ?? "";

            try
            {
                tempMiscCollection = await SearchActivity.SearchMiscellaneousItem(Utility.selectedCustomer.currency, lastMiscItem.ToString(), searchItemID, searchItemDesc);
            }
            catch (Exception e)
            {
                await this.DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
            }
            if (tempMiscCollection != null && tempMiscCollection.Count > 0)
            {
                foreach (SaleItem tempItem in tempMiscCollection)
                {
                    var item = tempSelectMiscList.Where(x => x.itemNo.Equals(tempItem.itemNo)).FirstOrDefault();
                    if (item == null)
                    {
                        searchMiscellaneousItemList.Add(new SelectItem<SaleItem>
                        {
                            AnItem = new SaleItem(tempItem)
                        });
                    }
                    else
                    {
                        searchMiscellaneousItemList.Add(new SelectItem<SaleItem>
                        {
                            AnItem = new SaleItem(tempItem),
                            GridColor = selectedGridColor
                        });
                    }
                }
            }
            // Offset for the next miscellaneous page, equal to the rows held.
            lastMiscItem = searchMiscellaneousItemList.Count;
            Misc_Listview.ItemsSource = searchMiscellaneousItemList;

            progress.Off();
        }
      
        private async void Search_Button_Clicked(object sender, EventArgs e)
        {
            // The handler detaches itself and disables the button for the whole search, so
            // repeated taps cannot start overlapping fetches. It is reattached when the refresh
            // finishes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                ((Button)sender).Clicked -= Search_Button_Clicked;
                ((Button)sender).IsEnabled = false;
                await Task.Delay(10);

                // When the ItemType label shows the miscellaneous-charge text, the regular item
                // list is renewed. Any other label text resets and reloads the miscellaneous list
                // instead.
                if (ItemType.Text == StringResources.lbl_miscellaneousCharge)
                {
                    needRenew = true;
                    // Clears both bound views at once, so old rows disappear before the new first
                    // page arrives.
                    Item_Listview.ItemsSource = new ObservableCollection<SelectItem<SaleItem>>();
                    Item_Listview_Layout.FlowItemsSource = new ObservableCollection<SelectItem<SaleItem>>();
                    await RefreshSearchListview();
                }
                else
                {
                    searchMiscellaneousItemList = new ObservableCollection<SelectItem<SaleItem>>();
                    lastMiscItem = 0;
                    await RefreshSearchMiscListview();
                }

                ((Button)sender).IsEnabled = true;
                ((Button)sender).Clicked += Search_Button_Clicked;
            });
        }

        private async void Cancel_Button_Clicked(object sender, EventArgs e)
        {
            // Cancel is ignored while a fetch is in progress.
            if(!progress.IsOn)
                await Navigation.PopAsync();
        }

        private void changeView_Clicked(object sender, EventArgs e)
        {
            // Switches between the list view and the flow layout. Both stay bound to the same
            // collection, so nothing is fetched again, and IsListView records which one is
            // showing.
            if (Item_Listview.IsVisible)
            {
                Item_Listview.IsVisible = false;
                Item_Listview_Layout.IsVisible = true;
                IsListView = false;
            }
            else
            {
                Item_Listview.IsVisible = true;
                Item_Listview_Layout.IsVisible = false;
                IsListView = true;
            }
        }
    }
}
