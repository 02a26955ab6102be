/*
 * Searches the selected customer's sale items, shows them page by page and lets the user mark
 * several rows, then adds the marked items to the shared sale item collection and returns.
 * RefreshSearchListview serves the first load, the search button and endless scrolling: needRenew
 * starts a fresh list with the current search text, lastItemNo is the offset of the next page, and
 * loadList stops paging once a page comes back empty. tempSelectList keeps the selection by itemNo
 * across searches and decides which rows are tinted. MutiSelected_Button_Clicked fills WS.ARItems,
 * fetches each of its items and merges them into Utility.saleItemCollection before popping the
 * page.
 */
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.AR
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchItem_AR : ContentPage
    {
        /// <summary>
        /// The selected index of this list is passed to the search as the sort mode.
        /// </summary>
        List<string> sortPickerSource = new List<string>{ StringResources.item_picker_0, StringResources.item_picker_1, StringResources.item_picker_2 };

        ObservableCollection<SelectItem<SaleItem>> searchItemList;
        /// <summary>
        /// Created only in the constructor, so the selection survives new searches and reloaded
        /// rows can be tinted again.
        /// </summary>
        List<SaleItem> tempSelectList;

        /// <summary>
        /// Set to false when a page returns no rows, which blocks further paging until needRenew
        /// resets it.
        /// </summary>
        bool loadList = true;
        /// <summary>
        /// Rows loaded so far, sent as the offset of the next request; after pages of 20 and 20
        /// rows it is 40.
        /// </summary>
        int lastItemNo;
        bool isOE;
        bool needRenew;
        /// <summary>
        /// Captured when a fresh search starts, so later pages keep the same filter even if the
        /// user edits the fields meanwhile.
        /// </summary>
        string searchItemID;
        string searchItemDesc;
        Color selectedGridColor = Color.FromRgb(254, 240, 158);
        ProgressHelper progress;

        public SearchItem_AR()
        {
            InitializeComponent();
            progress = new ProgressHelper(this);
            needRenew = true;
            tempSelectList = new List<SaleItem>();
            isOE = Utility.currentType == Utility.SALE_TYPE_OE || Utility.currentType == Utility.SALE_TYPE_QUOTE;
            initPicker();
            // Runs after initPicker, so the first load uses sort index 0.
            RefreshSearchListview();
            // Endless scrolling: when the last row appears, the next page is requested; the flow
            // layout below does the same.
            Item_Listview.ItemAppearing += (sender, e) =>
            {
                if (e.Item == searchItemList[searchItemList.Count - 1])
                {
                    RefreshSearchListview();
                }
            };

            Item_Listview_Layout.FlowItemAppearing += (sender, e) =>
            {
                if (e.Item == searchItemList[searchItemList.Count - 1])
                {
                    RefreshSearchListview();
                }
            };
        }

        private void initPicker()
        {
            Picker_sort.ItemsSource = sortPickerSource;
            Picker_sort.SelectedIndex = 0;
        }

        /// <summary>
        /// With needRenew set it starts over with a new list and offset 0; otherwise it appends the
        /// next page to the current list.
        /// </summary>
        private async void RefreshSearchListview()
        {
            progress.On();
            if (needRenew)
            {
                loadList = true;
                searchItemList = new ObservableCollection<SelectItem<SaleItem>>();
                // Falls back to an empty string when the control or its text is null.
                searchItemID = ItemNo?.Text ?? "";
                searchItemDesc = ItemDes?.Text ?? "";
                lastItemNo = 0;
            }

            if (!loadList)
            {
                progress.Off();
                return;
            }

            ObservableCollection<SaleItem> tempCollection = null;
            var sortMode = this.Picker_sort.SelectedIndex;

            try
            {
                // On failure the error is shown and tempCollection stays null, which the check
                // below treats like an empty page.
                tempCollection = await SearchActivity.SearchSaleItem(
                        Utility.selectedCustomer.customerId,
                        lastItemNo.ToString(),
                        sortMode,
                        searchItemID,
                        searchItemDesc,
                        false,
                        "");
            }
            catch (Exception ex) { await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok); }

            //handle not find
            if (tempCollection != null && tempCollection.Count > 0)
            {
                foreach (SaleItem tempItem in tempCollection)
                {
                    // Rows whose itemNo is already selected get the highlight colour, so the
                    // selection stays visible after a reload.
                    if (tempSelectList.Where(x => x.itemNo.Equals(tempItem.itemNo)).FirstOrDefault() == null)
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
                // An empty or failed page ends paging for this search.
                loadList = false;
            }
            // The offset counts rows in the list, so it also includes rows from earlier pages.
            lastItemNo = searchItemList.Count;

            //set the list view when queries not stopped
            Item_Listview.ItemsSource = searchItemList;
            // Both views share one collection, so switching views keeps the loaded rows and their
            // colours.
            Item_Listview_Layout.FlowItemsSource = searchItemList;
            needRenew = false;
            progress.Off();
        }

        private void Change_Display_Button_Clicked(object sender, EventArgs e)
        {

        }

        private void Search_Button_Clicked(object sender, EventArgs e)
        {
            this.needRenew = true;
            // Empties both views right away while the new search is still loading.
            this.Item_Listview.ItemsSource = new ObservableCollection<SelectItem<SaleItem>>();
            this.Item_Listview_Layout.FlowItemsSource = new ObservableCollection<SelectItem<SaleItem>>();
            RefreshSearchListview();
        }

        private async void Cancel_Button_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }


        /// <summary>
        /// Switches between the list view and the flow layout, so that just one of them is visible.
        /// </summary>
        private void changeView_Clicked(object sender, EventArgs e)
        {
            if (this.Item_Listview.IsVisible)
            {
                this.Item_Listview.IsVisible = false;
                this.Item_Listview_Layout.IsVisible = true;
            }
            else
            {
                this.Item_Listview.IsVisible = true;
                this.Item_Listview_Layout.IsVisible = false;
            }
        }

        private async void MutiSelected_Button_Clicked(object sender, EventArgs e)
        {
            Exception err = null;
            bool hasInvalidItem = false;

            progress.On();
            // With nothing selected, only a warning is shown and no request is made.
            if (tempSelectList == null || tempSelectList.Count == 0)
            {
                progress.Off();
                await DisplayAlert(StringResources.prompt_warn, StringResources.err_noItemSelected, StringResources.prompt_ok);
                return;
            }

            List<string> selectedItemNo = new List<string>();
            foreach (SaleItem tempItem in tempSelectList)
            {
                selectedItemNo.Add(tempItem.itemNo);
            }

            try
            {
                // The keys of this result drive the loop below; if the call fails, nothing is
                // added and the page stays open.
                WS.ARItems = await WS.GetDefaultUOMAndItemDescList(selectedItemNo, Utility.selectedCustomer.customerId, WS.currentCompanyName);
            }
            catch (Exception ex)
            {
                err = ex;
            }

            if (err != null)
            {
                progress.Off();
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(err), StringResources.prompt_ok);
                return;
            }

            err = null;
            //loop with all selected sale item without price

            var tempKeys = WS.ARItems.Keys;
            // A failure for one item is shown and the loop moves on to the next item.
            foreach (var itemNo in tempKeys)
            {
                SaleItem tempItem = null;
                try
                {
                    tempItem = await WS.GetARSaleItem(itemNo);
                }
                catch (Exception ex)
                {
                    err = ex;
                }

                if (err != null)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(err), StringResources.prompt_ok);
                }

                err = null;
                // A missing item is only flagged; one message for all of them follows after the
                // loop.
                if (tempItem == null)
                {
                    hasInvalidItem = true;
                    continue;
                }

                // Matches on both itemNo and uom. A match gets one more unit and a price reload,
                // so a line at quantity 2 becomes 3; otherwise the fetched item is added as a new
                // line.
                var index = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection.Where(x => x.itemNo.Equals(tempItem.itemNo) && x.uom.Equals(tempItem.uom)).FirstOrDefault());
                var index2 = searchItemList.IndexOf(searchItemList.Where(x => x.AnItem.itemNo.Equals(tempItem.itemNo)).FirstOrDefault());
                if (index >= 0)
                {
                    Utility.saleItemCollection[index].quantity += 1;
                    //put down select item price
                    try
                    {
                        await Utility.saleItemCollection[index].LoadPrice(Utility.currentType, Utility.selectedCustomer, false);
                    }
                    catch (Exception ex)
                    {
                        err = ex;
                    }

                    if (err != null)
                    {
                        await DisplayAlert(StringResources.prompt_error, Utility.ParseError(err), StringResources.prompt_ok);
                    }

                    err = null;
                }
                else
                {
                    Utility.saleItemCollection.Add(tempItem);
                }
            }

            if (hasInvalidItem)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_addItem_noPricing, StringResources.prompt_ok);
            }

            //back to sale item page
            await Navigation.PopAsync();

            // Turned off only after the page has been popped.
            progress.Off();
        }

        /// <summary>
        /// Tapping a row toggles it: an unselected itemNo is tinted and added to tempSelectList, a
        /// selected one loses its tint and is removed.
        /// </summary>
        private void OnGridClicked(object sender, EventArgs e)
        {
            Grid buf = (Grid)sender;
            SelectItem<SaleItem> selectedItems = new SelectItem<SaleItem>();
            selectedItems = (SelectItem<SaleItem>)buf.BindingContext;

            //if variable not in list add it to list
            if (tempSelectList.Where(a => a.itemNo.Equals(selectedItems.AnItem.itemNo)).ToList().Count == 0)
            {
                int index = searchItemList.IndexOf(searchItemList.Where(a => a.AnItem.itemNo.Equals(selectedItems.AnItem.itemNo)).FirstOrDefault());
                if (index >= 0)
                {
                    searchItemList[index].GridColor = selectedGridColor;
                }
                this.tempSelectList.Add(searchItemList[index].AnItem);
            }
            else //else remove it from list
            {
                int buffer = searchItemList.IndexOf(searchItemList.Where(a => a.AnItem.itemNo.Equals(selectedItems.AnItem.itemNo)).FirstOrDefault());
                if (buffer >= 0)
                {
                    searchItemList[buffer].GridColor = Color.Transparent;
                    // Finds the selection entry with the same itemNo as the tapped row.
                    var index = tempSelectList.IndexOf(tempSelectList.Where(x => x.itemNo.Equals(searchItemList[buffer].AnItem.itemNo)).FirstOrDefault());
                    this.tempSelectList.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Clears only the search fields; the list and the selection stay until the next search.
        /// </summary>
        private void Clear_Button_Clicked(object sender, EventArgs e)
        {
            ItemNo.Text = "";
            ItemDes.Text = "";
        }
    }
}
