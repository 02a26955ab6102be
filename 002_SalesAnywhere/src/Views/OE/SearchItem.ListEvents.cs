/*
 * Event handlers and helpers for an item search page that switches between a regular item list and
 * a miscellaneous-charge list, and lets the user toggle picks in each. The ItemType button's text
 * names the list it will switch to, so handlers read that text to tell which list is on screen.
 * Tapping a row adds its item to, or removes it from, tempSelectList or tempSelectMiscList, and
 * recolors the row to match. GetSaleCollectionQtyAndCommitQty totals the ordered and committed
 * quantities already in the sale, grouped by item number and location. It expands kit lines into
 * their components and fetches kit and unit data from WS when they are not yet cached.
 */
using DLToolkit.Forms.Controls;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SalesAnywhere.Views.OE
{
    public partial class SearchItem : Object.CustContentPage
    {
        /// <summary>
        /// Toggles the tapped row's item in the selection list that belongs to the visible list;
        /// progress is shown while the lists are searched and updated.
        /// </summary>
        private void OnGridClicked(object sender, EventArgs e)
        {
            progress.On();
            Grid o = (Grid)sender;
            SelectItem<SaleItem> selectedItems = new SelectItem<SaleItem>();
            selectedItems = (SelectItem<SaleItem>)o.BindingContext;
            // The button reading lbl_miscellaneousCharge means the regular item list is showing,
            // so searchItemList and tempSelectList are used here; the lbl_item branch below does
            // the same for the miscellaneous lists.
            if (ItemType.Text == StringResources.lbl_miscellaneousCharge)
            {
                // Membership is decided by itemNo alone, so a tap on an unpicked item selects it
                // and a second tap deselects it; the row is found again in the backing collection
                // by itemNo so its GridColor can be changed.
                if (tempSelectList.Where(a => a.itemNo.Equals(selectedItems.AnItem.itemNo)).ToList().Count == 0)
                {
                    int selectedItemPosition = searchItemList.IndexOf(searchItemList.Where(a => a.AnItem.itemNo.Equals(selectedItems.AnItem.itemNo)).FirstOrDefault());
                    if (selectedItemPosition >= 0)
                    {
                        searchItemList[selectedItemPosition].GridColor = selectedGridColor;
                    }
                    tempSelectList.Add(searchItemList[selectedItemPosition].AnItem);
                }
                else
                {
                    int selectedItemPosition = searchItemList.IndexOf(searchItemList.Where(a => a.AnItem.itemNo.Equals(selectedItems.AnItem.itemNo)).FirstOrDefault());
                    if (selectedItemPosition >= 0)
                    {
                        searchItemList[selectedItemPosition].GridColor = Color.Transparent;
                        // The picked item is located by itemNo rather than by reference, so
                        // removal works even if the stored object differs from the row's current
                        // AnItem.
                        var tempSelectedItemPosition = tempSelectList.IndexOf(tempSelectList.Where(x => x.itemNo.Equals(searchItemList[selectedItemPosition].AnItem.itemNo)).FirstOrDefault());
                        tempSelectList.RemoveAt(tempSelectedItemPosition);
                    }
                }
                // Clearing the ListView selection keeps the native highlight from competing with
                // the GridColor used to show picks.
                Item_Listview.SelectedItem = null;
            }
            else if (ItemType.Text == StringResources.lbl_item)
            {
                if (tempSelectMiscList.Where(a => a.itemNo.Equals(selectedItems.AnItem.itemNo)).ToList().Count == 0)
                {
                    int selectedItemPosition = searchMiscellaneousItemList.IndexOf(searchMiscellaneousItemList.Where(a => a.AnItem.itemNo.Equals(selectedItems.AnItem.itemNo)).FirstOrDefault());
                    if (selectedItemPosition >= 0)
                    {
                        searchMiscellaneousItemList[selectedItemPosition].GridColor = selectedGridColor;
                    }
                    tempSelectMiscList.Add(searchMiscellaneousItemList[selectedItemPosition].AnItem);
                }
                else
                {
                    int selectedItemPosition = searchMiscellaneousItemList.IndexOf(searchMiscellaneousItemList.Where(a => a.AnItem.itemNo.Equals(selectedItems.AnItem.itemNo)).FirstOrDefault());
                    if (selectedItemPosition >= 0)
                    {
                        searchMiscellaneousItemList[selectedItemPosition].GridColor = Color.Transparent;
                        var tempSelectedItemPosition = tempSelectMiscList.IndexOf(tempSelectMiscList.Where(x => x.itemNo.Equals(searchMiscellaneousItemList[selectedItemPosition].AnItem.itemNo)).FirstOrDefault());
                        tempSelectMiscList.RemoveAt(tempSelectedItemPosition);
                    }
                }
                Misc_Listview.SelectedItem = null;
            }
            progress.Off();
        }

        /// <summary>
        /// Swaps the visible list and clears both search fields so a filter typed for one list is
        /// not carried into the other.
        /// </summary>
        private void ItemType_Clicked(object sender, EventArgs e)
        {
            ItemNo.Text = "";
            ItemDes.Text = "";
            if (ItemType.Text == StringResources.lbl_miscellaneousCharge)
            {
                // lastMiscItem is reset each time the miscellaneous list is opened.
                lastMiscItem = 0;
                ChangeToMisc();
            }
            else if (ItemType.Text == StringResources.lbl_item)
            {
                // Going back to items restores the label that points to miscellaneous charges, and
                // shows the list or the grid layout according to IsListView.
                ItemType.Text = StringResources.lbl_miscellaneousCharge;
                if (IsListView)
                {
                    Item_Listview.IsVisible = true;
                }
                else
                {
                    Item_Listview_Layout.IsVisible = true;
                }
                Misc_Listview.IsVisible = false;
                Picker_sort.IsEnabled = true;
                changeView.IsEnabled = true;
                Title = StringResources.title_items;
            }
        }

        /// <summary>
        /// Shows the miscellaneous list, hides both item views, and disables sorting and view
        /// switching while it is shown; the label now points back to items.
        /// </summary>
        private void ChangeToMisc()
        {
            ItemType.Text = StringResources.lbl_item;
            Item_Listview.IsVisible = false;
            Item_Listview_Layout.IsVisible = false;
            Misc_Listview.IsVisible = true;
            Picker_sort.IsEnabled = false;
            changeView.IsEnabled = false;
            Title = StringResources.title_MiscellaneousCharges;
        }

        /// <summary>
        /// Two passes over the sale lines: the first creates one zero entry per distinct item and
        /// location pair, and the second adds quantities to those entries. The second pass finds
        /// entries with First(), so it relies on the first pass having created each pair. Only
        /// lines with itemType "1" are counted.
        /// </summary>
        private async Task<List<itemSameLocation>> GetSaleCollectionQtyAndCommitQty()
        {
            List<itemSameLocation> SaleCollectionQtyAndCommitQty = new List<itemSameLocation>();

            foreach (var item in Utility.saleItemCollection)
            {
                if (item.itemType == "1")
                {
                    if (!item.IsKittingItem)
                    {
                        if (SaleCollectionQtyAndCommitQty.Where(x => x.itemNo == item.itemNo && x.location == item.location).ToList().Count > 0)
                        {
                            //similar item & location
                        }
                        else
                        {
                            var newItem = new itemSameLocation();
                            newItem.itemNo = item.itemNo;
                            newItem.location = item.location;
                            SaleCollectionQtyAndCommitQty.Add(newItem);
                        }
                    }
                    else
                    {
                        // A kit definition is fetched once per item number and cached in
                        // tempKittingItems; a result with null Kits is not cached, so its
                        // components are skipped in both passes.
                        if (tempKittingItems.Where(x => x.ItemNo == item.itemNo).Count() == 0)
                        {
                            //get from web service
                            var tempItem = await WS.GetKittingItem(item.itemNo, WS.currentDBID, WS.currentCompanyName);

                            if (tempItem.Kits != null)
                                tempKittingItems.Add(tempItem);
                        }

                        // A kit line contributes entries only when it names a KittingNo and its
                        // definition is cached; each component gets an entry at the kit line's
                        // location.
                        if (!String.IsNullOrEmpty(item.KittingNo) && tempKittingItems.Any(a => a.ItemNo == item.itemNo))
                        {
                            var components = tempKittingItems.Where(a => a.ItemNo == item.itemNo).First().Kits.Where(b => b.KittingNo == item.KittingNo).First().Component.ToList();

                            foreach (var component in components)
                            {
                                if (SaleCollectionQtyAndCommitQty.Where(x => x.itemNo == component.ItemNo && x.location == item.location).ToList().Count > 0)
                                {
                                }
                                else
                                {
                                    var newItem = new itemSameLocation();
                                    newItem.itemNo = component.ItemNo;
                                    newItem.location = item.location;
                                    SaleCollectionQtyAndCommitQty.Add(newItem);
                                }
                            }
                        }
                    }
                }
            }

            // Enumerates a copy of the collection, so the list being walked cannot change across
            // the awaits in this loop.
            foreach (var item in Utility.saleItemCollection.ToList())
            {
                if (item.itemType == "1")
                {
                    if (!item.IsKittingItem)
                    {
                        // A plain line adds its quantity scaled by convertFactor, e.g. quantity 5
                        // with convertFactor 12 adds 60 to the pair's total.
                        SaleCollectionQtyAndCommitQty.Where(x => x.itemNo == item.itemNo && x.location == item.location).First().quantity += item.quantity * item.convertFactor;
                        SaleCollectionQtyAndCommitQty.Where(x => x.itemNo == item.itemNo && x.location == item.location).First().quantityCommit += item.quantityCommit * item.convertFactor;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(item.KittingNo) && tempKittingItems.Any(a => a.ItemNo == item.itemNo))
                        {
                            var components = tempKittingItems.Where(a => a.ItemNo == item.itemNo).First().Kits.Where(b => b.KittingNo == item.KittingNo).First().Component.ToList();
                            // Component item numbers missing from WS.OEItems are gathered and
                            // fetched in a single request, so the unit conversion lookup below can
                            // find every component.
                            var requestBuffer = new List<string>();

                            foreach (var component in components)
                            {
                                if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).Count() == 0)
                                {
                                    requestBuffer.Add(component.ItemNo);
                                }
                            }

                            if (requestBuffer.Count > 0)
                            {
                                var iCItems = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, requestBuffer);
                                foreach (var iCItem in iCItems)
                                {
                                    WS.OEItems.Add(iCItem);
                                }
                            }

                            foreach (var component in components)
                            {
                                // A component's share is the kit line quantity times the component
                                // Qty times the conversion rate of the component's unit, with unit
                                // names matched after trimming; e.g. 2 kits × Qty "3" × rate 12
                                // adds 72. The committed quantity on the next line is computed the
                                // same way.
                                SaleCollectionQtyAndCommitQty.Where(x => x.itemNo == component.ItemNo && x.location == item.location).First().quantity += item.quantity * System.Convert.ToDouble(component.Qty) * WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(y => y.unit.Trim().Equals(component.UoM.Trim())).First().convertRate;
                                SaleCollectionQtyAndCommitQty.Where(x => x.itemNo == component.ItemNo && x.location == item.location).First().quantityCommit += item.quantityCommit * System.Convert.ToDouble(component.Qty) * WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(y => y.unit.Trim().Equals(component.UoM.Trim())).First().convertRate;
                            }

                        }
                    }


                }
            }
            // Each entry holds the summed quantity and quantityCommit for one item number and
            // location across all counted lines.
            return SaleCollectionQtyAndCommitQty;
        }

        /// <summary>
        /// Clears the selection at once, so tapping a row leaves no native highlight.
        /// </summary>
        void Item_Listview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            Item_Listview.SelectedItem = null;
        }

        private void Clear_Button_Clicked(object sender, EventArgs e)
        {
            ItemNo.Text = "";
            ItemDes.Text = "";
        }

        /// <summary>
        /// Picks the column count of the flow grid from its width: wider than 500 gives 3 columns,
        /// and exactly 500 or less gives 2.
        /// </summary>
        private void Item_Listview_Layout_SizeChanged(object sender, EventArgs e)
        {
            var layout = (FlowListView)sender;

            if (layout.Bounds.Width > 500)
            {
                layout.FlowColumnCount = 3;
            }
            else
            {
                layout.FlowColumnCount = 2;
            }
        }
    }
}
