/*
 * Handles the point-of-sale page's UI events and builds a cached total of ordered and committed
 * quantity for each item and location. GetRightQtyAndCommitQty walks Utility.saleItemCollection
 * twice. The first pass creates one zero entry per item/location pair, expanding kitting items
 * into their components through kit definitions cached in tempKittingItems. The second pass adds
 * each line's quantities in base units. Several tap and focus handlers detach themselves before
 * awaiting a popup or stock lookup and reattach afterwards, so a second event raised during the
 * await is not handled.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Control;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Model;
using Xamarin.Essentials;
using SalesAnywhere.ViewModel;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : CustContentPage
    {
        /// <summary>
        /// Computes only while RightQtyAndCommitQty is null; otherwise the existing list is
        /// returned unchanged, so each entry holds totals from the first call's snapshot of the
        /// sale lines.
        /// </summary>
        async Task<List<itemSameLocation>> GetRightQtyAndCommitQty()
        {
            if (RightQtyAndCommitQty == null)
            {
                // The first pass only creates zeroed keys; it must finish before the second pass,
                // whose First() calls expect an entry for every item/location it touches.
                RightQtyAndCommitQty = new List<itemSameLocation>();
                foreach (SaleItem item in Utility.saleItemCollection)
                {
                    // Only lines with itemType "1" take part; every other type, such as "2", is
                    // left out of both passes.
                    if (item.itemType == "1")
                    {
                        if (!item.IsKittingItem)
                        {
                            // Two lines for the same item at the same location share one entry, so
                            // their quantities are summed in the second pass.
                            if (RightQtyAndCommitQty.Where(x => x.itemNo == item.itemNo && x.location == item.location).ToList().Count <= 0)
                            {
                                itemSameLocation a = new itemSameLocation();
                                a.itemNo = item.itemNo;
                                a.location = item.location;
                                RightQtyAndCommitQty.Add(a);
                            }
                        }
                        else
                        {
                            //it's kitting item
                            if (tempKittingItems.Where(x=>x.ItemNo==item.itemNo).Count() == 0)
                            {
                                // A kit definition is fetched once per item number and cached only
                                // when Kits is not null; an item whose Kits is null is looked up
                                // again for each of its lines.
                                KittingItem k = await WS.GetKittingItem(item.itemNo, WS.currentDBID, WS.currentCompanyName);
                                if (k.Kits != null)
                                {
                                    tempKittingItems.Add(k);
                                }
                            }
                            if (!String.IsNullOrEmpty(item.KittingNo) && tempKittingItems.Any(a => a.ItemNo == item.itemNo))
                            {
                                // Lines whose kit was not cached (Kits was null) are skipped.
                                // First() throws if no kit matches KittingNo.
                                var components = tempKittingItems.Where(a => a.ItemNo == item.itemNo).First().Kits.Where(b => b.KittingNo == item.KittingNo).First().Component.ToList();
                                // Components are keyed by their own item number but by the kit
                                // line's location, so a component also sold on its own at that
                                // location shares that entry.
                                foreach (KitComponent component in components)
                                {
                                    if (RightQtyAndCommitQty.Where(x => x.itemNo == component.ItemNo && x.location == item.location).ToList().Count <= 0)
                                    {
                                        itemSameLocation a = new itemSameLocation();
                                        a.itemNo = component.ItemNo;
                                        a.location = item.location;
                                        RightQtyAndCommitQty.Add(a);
                                    }
                                }
                            }
                        }

                    }
                }

                // Iterates a copy of the collection because the loop awaits service calls, and a
                // change to the collection during an await would otherwise break the enumeration.
                foreach (SaleItem item in Utility.saleItemCollection.ToList())
                {
                    if (item.itemType == "1")
                    {
                        if (!item.IsKittingItem)
                        {
                            // Quantity is stored in base units: 3 units at convertFactor 12 add
                            // 36.
                            RightQtyAndCommitQty.Where(x => x.itemNo == item.itemNo && x.location == item.location).First()
                                .quantity += (item.quantity * item.convertFactor);
                            // Lines with lineNo "-1" add their whole commit; other lines add only
                            // the change from originalquantityCommit, each side converted by its
                            // own factor. For example, 5 × 12 minus 2 × 12 adds 36.
                            if(item.lineNo == "-1")
                            {
                                RightQtyAndCommitQty.Where(x => x.itemNo == item.itemNo && x.location == item.location).First()
                                    .quantityCommit += (item.quantityCommit * item.convertFactor);
                            }
                            else
                            {
                                RightQtyAndCommitQty.Where(x => x.itemNo == item.itemNo && x.location == item.location).First()
                                    .quantityCommit += (item.quantityCommit * item.convertFactor) - (item.originalquantityCommit * item.originalconvertFactor); 
                            }
                        }
                        else
                        {
                            if (!String.IsNullOrEmpty(item.KittingNo) && tempKittingItems.Any(a => a.ItemNo == item.itemNo))
                            {
                                var components = tempKittingItems.Where(a => a.ItemNo == item.itemNo).First().Kits.Where(b => b.KittingNo == item.KittingNo).First().Component.ToList();
                                // Collects component item numbers with no entry in WS.OEItems so
                                // that their UoM conversions can be fetched in a single call.
                                List<string> targetoeItemnoquery = new List<string>();
                                foreach (KitComponent component in components)
                                {
                                    if (WS.OEItems.Where(x => x.itemNo == component.ItemNo).Count() == 0)
                                    {
                                        targetoeItemnoquery.Add(component.ItemNo);
                                    }
                                }
                                if (targetoeItemnoquery.Count > 0)
                                {
                                    // Results go into the shared WS.OEItems list, so later kit
                                    // lines and later calls reuse them without another request.
                                    List<OEItemInfo> oelist = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, targetoeItemnoquery);
                                    foreach (OEItemInfo k in oelist)
                                    {
                                        WS.OEItems.Add(k);
                                    }
                                }
                                foreach (KitComponent component in components)
                                {

                                    // Kit quantity × component Qty × the component UoM's
                                    // convertRate; for example, 2 kits × 3 per kit × rate 6 add
                                    // 36. Unit names are compared after Trim.
                                    RightQtyAndCommitQty.Where(x => x.itemNo == component.ItemNo && x.location == item.location).First().quantity
                                        += (item.quantity * Convert.ToDouble(component.Qty)
                                        * WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(y => y.unit.Trim().Equals(component.UoM.Trim())).First().convertRate);
                                    // Follows the same new-line versus delta rule as plain items,
                                    // applied to each component.
                                    if (item.lineNo == "-1")
                                    {
                                        RightQtyAndCommitQty.Where(x => x.itemNo == component.ItemNo && x.location == item.location).First().quantityCommit
                                        += (item.quantityCommit * Convert.ToDouble(component.Qty)
                                        * WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(y => y.unit.Trim().Equals(component.UoM.Trim())).First().convertRate);
                                    }
                                    else
                                    {
                                        // The original commit is taken off using the same
                                        // component UoM rate, so both sides of the delta are in
                                        // base units.
                                        RightQtyAndCommitQty.Where(x => x.itemNo == component.ItemNo && x.location == item.location).First().quantityCommit
                                        += (item.quantityCommit * Convert.ToDouble(component.Qty)
                                        * WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(y => y.unit.Trim().Equals(component.UoM.Trim())).First().convertRate)
                                        - (item.originalquantityCommit * Convert.ToDouble(component.Qty)
                                        * WS.OEItems.Where(x => x.itemNo == component.ItemNo).First().uomListConv.Where(y => y.unit.Trim().Equals(component.UoM.Trim())).First().convertRate);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return RightQtyAndCommitQty;
        }


        #region Button Click Event Handler

        /// <summary>
        /// The handler is detached before the await and reattached after the push completes, so a
        /// second click during the push is ignored.
        /// </summary>
        async void DocComment_Clicked(object sender, EventArgs e)
        {
            ((Button)sender).Clicked -= DocComment_Clicked;
            await PopupNavigation.Instance.PushAsync(new POSCommentPopup(Utility.selectedCustomer.comment));

            //Re-assign back the event
            ((Button)sender).Clicked += DocComment_Clicked;
            ((Button)sender).Unfocus();
        }

        /// <summary>
        /// Ignored entirely while IsQtyDrillDown is set. The handler comes off the grid's first
        /// gesture recognizer, and the finally block reattaches it even on the early return or an
        /// exception.
        /// </summary>
        async void StockInfo_Tapped(object sender, EventArgs e)
        {
            if (!IsQtyDrillDown)
            {
                IGestureRecognizer temp = ((Grid)sender).GestureRecognizers[0];
                try
                {
                    ((TapGestureRecognizer)temp).Tapped -= StockInfo_Tapped;
                    SaleItem TargetItem = null;

                    // With the grid hidden and the switch reading the miscellaneous-charge label,
                    // the item list is showing and LocationItem is used. With the grid visible,
                    // the last focused grid item is used, and the method returns early when there
                    // is none.
                    if (GridViewStack.IsVisible == false && ItemMiscSwitch.Text == StringResources.lbl_miscellaneousCharge)
                    {
                        if (LocationItem != null)
                        {
                            TargetItem = LocationItem;
                        }

                    }
                    else if (GridViewStack.IsVisible == true)
                    {
                        if (GridViewLastFocusedItem == null)
                        {
                            return;
                        }
                        TargetItem = GridViewLastFocusedItem;
                    }
                    if (TargetItem !=null)
                    {

                        // Lines of itemType "2" get no stock popup. Utility.GetStockInfo is called
                        // without awaiting, just before the popup is pushed.
                        if (TargetItem.itemType != "2")
                        {
                            Utility.GetStockInfo(TargetItem.itemNo);
                            await PopupNavigation.Instance.PushAsync(new POSStockInfoPopup(TargetItem));
                        }
                    }
                }
                finally
                {
                    ((TapGestureRecognizer)temp).Tapped += StockInfo_Tapped;
                }
            }
        }

        //Un-Commit the QuantityCommit field when clicked
        void UnCommitAll_Clicked(object sender, EventArgs e)
        {
            // Clears the commit text on every row of the item list, reading ItemsSource as a
            // collection of SelectItem wrappers.
            if (Item_Listview.ItemsSource == null)
            {
                return;
            }
            ObservableCollection<SelectItem<SaleItem>> TargetSource = Item_Listview.ItemsSource as ObservableCollection<SelectItem<SaleItem>>;
            foreach(SelectItem<SaleItem> temp in TargetSource)
            {
                temp.AnItem.QuantityCommitStr = "";
            }
        }

        /// <summary>
        /// Clears the item list's selection with its handler detached, so that clearing does not
        /// run Item_ListView_Selected.
        /// </summary>
        void SaleItemList_phone_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            Item_Listview.ItemSelected -= Item_ListView_Selected;
            Item_Listview.SelectedItem = null;
            Item_Listview.ItemSelected += Item_ListView_Selected;
        }

        #region Focus/Unfocus Event Handler
        /// <summary>
        /// The binding context differs by view: grid rows bind a SaleItem directly, while list rows
        /// bind a SelectItem wrapper whose AnItem is the sale line.
        /// </summary>
        async void Entry_Focused(object sender, FocusEventArgs e)
        {
            Entry qtyBox = (Entry)sender;
            currentEntry = qtyBox;
            qtyBox.Focused -= Entry_Focused;
            Item_Listview.ItemSelected -= Item_ListView_Selected;
            SaleItem target = null;
            if (GridViewStack.IsVisible == true)
            {
                SaleItem item = (SaleItem)((Entry)sender).BindingContext;
                target = item;
                GridViewLastFocusedItem = item;
            }
            else
            {
                SelectItem<SaleItem> item = (SelectItem<SaleItem>)((Entry)sender).BindingContext;
                // Selects the row of the focused entry while Item_ListView_Selected is detached,
                // so the selection change does not run that handler.
                Item_Listview.SelectedItem = item;
                target = item.AnItem;
            }
            Item_Listview.ItemSelected += Item_ListView_Selected;
            // Focused is reattached only after the stock lookup returns, so refocusing during the
            // lookup does not start another one.
            await GetStockInfo(target);
            qtyBox.Focused += Entry_Focused;
        }

        //Jump to next popup entry
        void Entry_Completed(object sender, EventArgs e)
        {
            ObservableCollection<SelectItem<SaleItem>> TargetSource = Item_Listview.ItemsSource as ObservableCollection<SelectItem<SaleItem>>;

            // Moves the selection to the row after the currently selected one, matched by
            // reference; on the last row the selection stays unchanged.
            for (int i = 0; i < TargetSource.Count(); i++)
            {
                if (Item_Listview.SelectedItem == TargetSource[i])
                {
                    if (i != TargetSource.Count() - 1)
                    {
                        Item_Listview.SelectedItem = TargetSource[i + 1];
                        return;
                    }
                }
            }
        }

        void Commit_Qty_Entry_Focused(object sender, FocusEventArgs e)
        {
            Entry QuantityBox = (Entry)sender;
            // Selects the whole text on focus and keeps the text as it was at that moment in
            // lastCommitQty.
            QuantityBox.CursorPosition = 0;
            QuantityBox.SelectionLength = QuantityBox.Text.Length;
            lastCommitQty = QuantityBox.Text;
        }

        async void ItemMiscSwitch_Clicked(object sender, EventArgs e)
        {
            // Switching is refused while the progress indicator is on and OK is disabled.
            if (progress.IsOn && !OKButton.IsEnabled)
            {
                await DisplayAlert(StringResources.prompt_warn, StringResources.warn_processing, StringResources.prompt_ok);
                return;
            }
            // The button text names the mode to switch to: when it reads the miscellaneous-charge
            // label, the item list is currently showing.
            if (ItemMiscSwitch.Text == StringResources.lbl_miscellaneousCharge)
            {
                //Show miscellaneous listview and change button text
                Item_ListviewStack.IsVisible = false;
                Misc_ListviewStack.IsVisible = true;
                GridViewButton.IsEnabled = false;
                // Each mode keeps its own search texts, which are saved on leaving the mode and
                // restored on returning.
                itemNoSearch = ItemNo.Text;
                itemDescSearch = ItemDes.Text;
                ItemNo.Text = miscItemNoSearch;
                ItemDes.Text = miscItemDescSearch;
                ItemMiscSwitch.Text = StringResources.lbl_item;
                // Entering miscellaneous mode stores the item mode's OK state in OKButtonForItem
                // and enables OK unless the page is payment-only or view-only. Returning to item
                // mode restores OKButtonForItem. After posting, OK is disabled in both directions.
                if (!IsAfterPost())
                {
                    OKButtonForItem = OKButton.IsEnabled;
                    OKButton.IsEnabled = !isPaymentOnly && !isViewOnly;
                }
                else
                {
                    OKButton.IsEnabled = false;
                }
                Item_Listview.SelectedItem = null;
            }
            else
            {
                //Show Item listveiw and change button text
                Item_ListviewStack.IsVisible = true;
                Misc_ListviewStack.IsVisible = false;
                GridViewButton.IsEnabled = true;
                miscItemNoSearch = ItemNo.Text;
                miscItemDescSearch = ItemDes.Text;
                ItemNo.Text = itemNoSearch;
                ItemDes.Text = itemDescSearch;
                ItemMiscSwitch.Text = StringResources.lbl_miscellaneousCharge;
                if (!IsAfterPost())
                {
                    OKButtonForMisc = OKButton.IsEnabled;
                    OKButton.IsEnabled = OKButtonForItem;
                }
                else
                {
                    OKButton.IsEnabled = false;
                }
                Misc_Listview.SelectedItem = null;
            }

            resetLoctaionInfo();
        }

        async Task RefreshSearchMiscListview()
        {
            // A search error is shown in an alert and the method carries on with a null result, so
            // the list is rebound unchanged and progress is still turned off.
            progress.On();
            ObservableCollection<SaleItem> tempMiscCollection = null;
            
            try
            {
                tempMiscCollection = await SearchActivity.SearchMiscellaneousItem(Utility.selectedCustomer.currency,
                lastMiscItem.ToString(), ItemNo.Text, ItemDes.Text);
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            
            if (tempMiscCollection != null && tempMiscCollection.Count > 0)
            {
                foreach (SaleItem tempItem in tempMiscCollection)
                {
                    // Charges already picked, matched by itemNo in tempSelectMiscList, are added
                    // with selectedGridColor so they stand out in the list.
                    SaleItem selectedsalerderline = tempSelectMiscList.Where(x => x.itemNo.Equals(tempItem.itemNo)).FirstOrDefault();
                    if (selectedsalerderline == null)
                    {
                        searchMiscellaneousItemList.Add(new SelectItem<SaleItem>()
                        {
                            AnItem = new SaleItem(tempItem)
                        });
                    }
                    else
                    {
                        searchMiscellaneousItemList.Add(new SelectItem<SaleItem>()
                        {
                            AnItem = new SaleItem(tempItem),
                            GridColor = selectedGridColor
                        });
                    }
                }
            }
            // The list count is stored and passed as a string to the next search, together with
            // the current item number and description texts.
            lastMiscItem = searchMiscellaneousItemList.Count;

            Misc_Listview.ItemsSource = searchMiscellaneousItemList;
            Misc_Listview.SelectedItem = null;
            resetLoctaionInfo();
            progress.Off();
        }

     
        /// <summary>
        /// Tapping the selected line again deselects it. Lines of itemType "2" only reset the
        /// location info and never become DocSelectedItem.
        /// </summary>
        async void SaleItemList_phone_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Item_Listview.SelectedItem = null;
            SaleItem TargetSale = e.Item as SaleItem;

            if (TargetSale != DocSelectedItem)
            {
                if (TargetSale.itemType == "2")
                {
                    resetLoctaionInfo();
                }
                else
                {
                    DocSelectedItem = TargetSale;
                    SaleItemList_phone.SelectedItem = TargetSale;
                    await GetStockInfo(TargetSale);
                }
            }
            else
            {
                DocSelectedItem = null;
                SaleItemList_phone.SelectedItem = null;
                resetLoctaionInfo();
            }
        }

        #endregion
        #endregion

        #region Display the Information on the Stack
        private void UpdateDisplayDocNo(string docNo)
        {
            CurrentDocNo.Text = docNo;
        }
        #endregion
    }
}
