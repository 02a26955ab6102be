/*
 * Edits one sales line from a tabbed page, with the line held in Utility.temp_selectedItem as the
 * object every method reads and changes. The constructor fixes which slot of
 * Utility.saleItemCollection will receive the result. OnAppearing loads stock info, kitting data,
 * prices and price lists, and then calls refreshAll, which writes the line into the controls and
 * decides which controls may be edited. EntryUnfocused takes typed values back into the line and
 * works out its amount again. SaveThisPage stores the line in the remembered slot and pops the
 * page; a save flagged through OKButtonAsUnfocus waits until an unfocus pass has ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditItem : ContentPage
    {
        /// <summary>
        /// Slot of Utility.saleItemCollection that SaveThisPage overwrites; it stays -1 until the
        /// constructor reads Utility.temp_selectedItemIndex.
        /// </summary>
        int selectedItemIndex = -1;

        ProgressHelper progress;
        public static decimal qtyInLocation = 0;
        /// <summary>
        /// The entry held at the slot when the page was built; SaveThisPage replaces the slot, not
        /// this field.
        /// </summary>
        SaleItem originItem;
        double OriginalPrice = 0;
        bool sale_invoiceOrShipment = false;
        bool docInq_invoiceOrShipmentFromOrderOrQuotation = false;
        bool newOredit_Order = false;
        bool bFromQR = false;
        bool IsInitKittingItem = false;
        public Kit currentKit;
        bool NeedtoLoadPrice = false;
        bool NeedtoCheckPrice = false;
        /// <summary>
        /// OnAppearing enables the location picker from this flag; it starts false, so the picker
        /// stays disabled unless the flag is set to true before the page appears.
        /// </summary>
        bool CanLocationChanged = false;
        /// <summary>
        /// When true, the UOM picker is disabled in OnAppearing, and also in refreshAll for QR or
        /// promotion lines.
        /// </summary>
        bool CannotUomChanged = false;
        List<itemSameLocation> QtyAndCommitQtyNotIncludedThis;
        /// <summary>
        /// When this is set at the end of EntryUnfocused, the save runs there, after the typed
        /// values are in the line; it is cleared first so the save runs once.
        /// </summary>
        bool OKButtonAsUnfocus = false;
        /// <summary>
        /// True only while EntryUnfocused is taking the entries and refreshing the controls.
        /// </summary>
        bool InUnfocus = false;
        private List<KittingItem> tempKittingItemsList = new List<KittingItem>();
        /// <summary>
        /// Starts as an empty KittingItem so refreshAll can check its Kits for null before
        /// InitKittingItem has run.
        /// </summary>
        KittingItem tempKittingItem = new KittingItem();
        /// <summary>
        /// When true, OnAppearing disables every input control, and refreshAll keeps the price and
        /// discount entries disabled.
        /// </summary>
        bool disableEdit = false;
        bool removeDocDisc = false;
        /// <summary>
        /// OnAppearing runs each time the page is shown, so this keeps the default base price from
        /// loading more than once per page instance.
        /// </summary>
        bool hasGetDefaultBasePrice = false;

        public EditItem()
        {
            InitializeComponent();
            progress = new ProgressHelper(this);
            // The line being edited is the one the list page copied into temp_selectedItem.
            selectedItemIndex = Utility.temp_selectedItemIndex;
            originItem = Utility.saleItemCollection[selectedItemIndex];
        }

        /// <summary>
        /// Takes the typed quantity, commit quantity, price, discount and comment into the edited
        /// line and works out its amount again; a save asked for meanwhile runs after.
        /// </summary>
        private async void EntryUnfocused(object sender, FocusEventArgs e)
        {
            InUnfocus = true;
            SaleItem item = Utility.temp_selectedItem;
            // Text that fails to parse leaves the old value in the line, and refreshAll then puts
            // that value back into the entry.
            if (double.TryParse(Quantity.Text, out double qty))
                item.quantity = qty;
            if (double.TryParse(CommitQuantity.Text, out double commitQty))
                item.quantityCommit = commitQty;
            if (double.TryParse(Unit_Price.Text, out double price))
                item.unitPrice = price;
            // Only the entry that lost focus sets the discount. A percentage is turned into an
            // amount from price × quantity: price 12.5, quantity 4 and 10% give a discountAmt of
            // 5.00. Typing an amount leaves the stored percentage unchanged.
            if (sender == Discount_Percentage && double.TryParse(Discount_Percentage.Text, out double percent))
            {
                item.discount = percent.ToString();
                item.discountAmt = Math.Round(item.unitPrice * item.quantity * percent / 100, 2).ToString();
            }
            else if (sender == Discount_Amount && double.TryParse(Discount_Amount.Text, out double discountAmt))
                item.discountAmt = discountAmt.ToString();
            item.comment = Comment.Text;
            // discountAmt is kept as text and parsed back here. With the example above, 12.5 × 4 −
            // 5 = 45. If the focus left another entry, the stored discount amount is kept, even
            // when quantity or price changed.
            item.amount = item.unitPrice * item.quantity - Double.Parse(item.discountAmt);
            refreshAll();
            InUnfocus = false;

            // Saving only after the values are taken stops the last typed value from being lost
            // when OK is pressed while an entry still has focus.
            if (OKButtonAsUnfocus)
            {
                OKButtonAsUnfocus = false;
                await SaveThisPage();
            }
        }

        /// <summary>
        /// Puts the edited line back in place of the one it was copied from and leaves the page.
        /// </summary>
        public async Task SaveThisPage()
        {
            Utility.saleItemCollection[selectedItemIndex] = Utility.temp_selectedItem;
            Sale.hasEdit = true;
            await Navigation.PopAsync();
        }

        private async Task InitKittingItem()
        {
            if (Utility.temp_selectedItem.IsKittingItem)
            {
                KittingItemGrid.IsVisible = true;
                // The page must sit directly in a Lot_Serial_TabbedPage. A failed cast or a failed
                // fetch goes up to the try block in OnAppearing and is shown as an alert.
                var tempTab = (Lot_Serial_TabbedPage)this.Parent;
                var kittingItem = await WS.GetKittingItem(Utility.temp_selectedItem.itemNo, WS.currentDBID, WS.currentCompanyName);
                tempTab.kittingItem = kittingItem;
                // tempKittingItem is read back through the tab's kittingItem, and refreshAll later
                // uses it for its Kits.
                tempKittingItem = ((Lot_Serial_TabbedPage)this.Parent).kittingItem;
                kitPicker.ItemsSource = tempKittingItem.Kits;
                if (!string.IsNullOrWhiteSpace(Utility.temp_selectedItem.KittingNo))
                {
                    // First throws if no kit in the list has the line's saved KittingNo.
                    kitPicker.SelectedItem = tempKittingItem.Kits.Where(a => a.KittingNo == Utility.temp_selectedItem.KittingNo).First();
                }
            }
            // This is set for non-kitting lines too, so OnAppearing runs the set-up only once.
            IsInitKittingItem = true;
        }

        private void refreshAll()
        {
            // The handler is removed while the list and selection are set in code, so
            // LocationChanged does not fire. IndexOf gives -1 when the line's location is not in
            // the list, which leaves the picker empty.
            locationPicker.SelectedIndexChanged -= LocationChanged;
            locationPicker.ItemsSource = Utility.temp_selectedItem.oeLocationList;
            locationPicker.SelectedIndex = Utility.temp_selectedItem.oeLocationList.IndexOf(Utility.temp_selectedItem.location);
            locationPicker.SelectedIndexChanged += LocationChanged;

            if (!string.IsNullOrEmpty(Utility.temp_selectedItem.KittingNo))
            {
                // This runs outside the try block below, so a KittingNo that is missing from Kits
                // makes First throw to the caller.
                if (tempKittingItem.Kits != null && kitPicker.IsEnabled)
                {
                    kitPicker.ItemsSource = tempKittingItem.Kits;
                    kitPicker.SelectedIndex = tempKittingItem.Kits.IndexOf(tempKittingItem.Kits.Where(a => a.KittingNo == Utility.temp_selectedItem.KittingNo).First());
                }
            }

            UOMPicker.SelectedIndexChanged -= UOMChanged;
            UOMPicker.ItemsSource = Utility.temp_selectedItem.oeUomList;
            UOMPicker.SelectedIndex = Utility.temp_selectedItem.oeUomList.IndexOf(Utility.temp_selectedItem.uom);
            UOMPicker.SelectedIndexChanged += UOMChanged;

            try
            {
                // The Unfocused handlers are removed while the entries are rewritten and then
                // added again once every field is set.
                Quantity.Unfocused -= EntryUnfocused;
                CommitQuantity.Unfocused -= EntryUnfocused;
                Discount_Percentage.Unfocused -= EntryUnfocused;
                Discount_Amount.Unfocused -= EntryUnfocused;
                Unit_Price.Unfocused -= EntryUnfocused;
                Comment.Unfocused -= EntryUnfocused;

                ItemDes.Text = Utility.temp_selectedItem.description;
                PUOM.Text = Utility.temp_selectedItem.puom;
                Quantity.Text = Utility.temp_selectedItem.quantityFMT;
                OutStanding.Text = Utility.temp_selectedItem.outStandingQtyFMT;
                CommitQuantity.Text = Utility.temp_selectedItem.quantityCommitFMT;
                Discount_Percentage.Text = Utility.temp_selectedItem.discountFMT;
                Discount_Amount.Text = Utility.temp_selectedItem.discountAmtFMT;
                Unit_Price.Text = Utility.temp_selectedItem.unitPriceFMT;
                Base_Price.Text = Utility.temp_selectedItem.dPLbasePriceFMT;
                Ext_Amount.Text = Utility.temp_selectedItem.amountFMT;

                lineExpectedShipDate.Date = Utility.temp_selectedItem.lineExpectedShipDate;
                Comment.Text = Utility.temp_selectedItem.comment;
                bFromQR = Utility.temp_selectedItem.isFromQR;

                Quantity.Unfocused += EntryUnfocused;
                CommitQuantity.Unfocused += EntryUnfocused;
                Discount_Percentage.Unfocused += EntryUnfocused;
                Discount_Amount.Unfocused += EntryUnfocused;
                Unit_Price.Unfocused += EntryUnfocused;
                Comment.Unfocused += EntryUnfocused;

                // On a line from a QR scan or with a promotion, the price and discount fields can
                // be edited only for itemType "2".
                if (bFromQR || Utility.temp_selectedItem.UsedPromotionExists)
                {
                    Discount_Percentage.IsEnabled = Utility.temp_selectedItem.itemType == "2" && !disableEdit;
                    Discount_Amount.IsEnabled = Utility.temp_selectedItem.itemType == "2" && !disableEdit;
                    Unit_Price.IsEnabled = Utility.temp_selectedItem.itemType == "2" && !disableEdit;
                    // && binds tighter than ||, so the UOM is locked when the promotion carries a
                    // quotation number, or whenever CannotUomChanged is set.
                    if (Utility.temp_selectedItem.UsedPromotion != null && !string.IsNullOrEmpty(Utility.temp_selectedItem.UsedPromotion.QuotationNo) || CannotUomChanged)
                    {
                        UOMPicker.IsEnabled = false;
                    }
                }
                else
                {
                    // On other lines, the discount rules depend on WS.PXINSTALLED: when it is set,
                    // only itemType "2" counts; otherwise the OENOCONST and OEITLDIST flags also
                    // allow a discount.
                    if (WS.PXINSTALLED)
                    {
                        Discount_Percentage.IsEnabled = Utility.temp_selectedItem.itemType == "2" && !disableEdit;
                        Discount_Amount.IsEnabled = Utility.temp_selectedItem.itemType == "2" && !disableEdit;
                    }
                    else
                    {
                        Discount_Percentage.IsEnabled = (WS.OENOCONST || WS.OEITLDIST || Utility.temp_selectedItem.itemType == "2") && !disableEdit;
                        Discount_Amount.IsEnabled = (WS.OENOCONST || WS.OEITLDIST || Utility.temp_selectedItem.itemType == "2") && !disableEdit;
                    }
                    
                    Unit_Price.IsEnabled = (WS.OEPXEDIT || Utility.temp_selectedItem.itemType == "2") && !disableEdit;
                }
            }
            catch (Exception)
            {
                // Exceptions from filling the controls end up here, and any control not reached
                // keeps its old text and enabled state.
                Task.Delay(50);
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Stock info for the item is awaited before any of the UI work below is queued.
                await Utility.AddStockInfo(Utility.temp_selectedItem.itemNo);
                // This work is queued and not awaited, so the picker set-up below can run before
                // kitting, prices and refreshAll finish. Errors in here are shown by this block's
                // own try.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                    if (!IsInitKittingItem)
                    {
                        await InitKittingItem();
                    }
                    // The default base price loads only when SYVOBEXBasePriceCus is visible and
                    // the document type is known.
                    if (!hasGetDefaultBasePrice && SYVOBEXBasePriceCus.IsVisible && Sale.currentDocType != Sale.DocType.Unkonw)
                    {
                        await Utility.temp_selectedItem.loadDefaultPriceListBP(Utility.selectedCustomer, Utility.temp_selectedItem.LinePriceList);
                        hasGetDefaultBasePrice = true;
                    }
                    // When the document type is Unkonw, the full price is loaded instead of the
                    // default base price.
                    if (Sale.currentDocType == Sale.DocType.Unkonw)
                    {
                        await Utility.temp_selectedItem.LoadPrice(Utility.currentType, Utility.selectedCustomer, false);
                    }
                    refreshAll();
                    // Focus goes to Quantity for itemType "1" and to Unit_Price for every other
                    // type.
                    if (Utility.temp_selectedItem.itemType == "1")
                    {
                        await VEHelper.SetFocus(Quantity);
                    }
                    else
                    {
                        await VEHelper.SetFocus(Unit_Price);
                    }
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                    }
                });
                // The queued refreshAll may later disable the UOM picker again for QR or promotion
                // lines.
                locationPicker.IsEnabled = CanLocationChanged;
                UOMPicker.IsEnabled = !CannotUomChanged;

                // Lines of itemType "2" do not get a price list, so the price list picker is left
                // unfilled for them.
                if (Utility.temp_selectedItem.itemType != "2")
                {
                    List<string> priceList = await GetofflineOrOnlineData.LoadCcyItemPriceList(WS.currentDBID, Utility.selectedCustomer.currency, Utility.temp_selectedItem.itemNo);
                    // The line's own price list is added when the item's list lacks it, so it can
                    // be shown: [A, B] with a line on C becomes [A, B, C].
                    if (!priceList.Contains(Utility.temp_selectedItem.LinePriceList))
                    {
                        priceList.Add(Utility.temp_selectedItem.LinePriceList);
                    }
                    // The handler is removed so that selecting the line's current list does not
                    // start a price change.
                    PriceListPicker.SelectedIndexChanged -= PriceListPicker_SelectedIndexChanged;
                    PriceListPicker.ItemsSource = priceList;
                    // After the add above, the Contains test always passes, so the selection
                    // depends only on LinePriceList being non-empty; the match compares trimmed
                    // text.
                    if (!string.IsNullOrEmpty(Utility.temp_selectedItem.LinePriceList) && priceList.Contains(Utility.temp_selectedItem.LinePriceList))
                    {
                        PriceListPicker.SelectedItem = priceList.Where(a => a.Trim() == Utility.temp_selectedItem.LinePriceList.Trim()).First();
                    }
                    PriceListPicker.SelectedIndexChanged += PriceListPicker_SelectedIndexChanged;
                }

                // This overrides the enabled states set above, but the queued refreshAll can still
                // change some of them, within its own disableEdit checks.
                if (disableEdit)
                {
                    locationPicker.IsEnabled = false;
                    UOMPicker.IsEnabled = false;
                    Quantity.IsEnabled = false;
                    CommitQuantity.IsEnabled = false;
                    Unit_Price.IsEnabled = false;
                    PriceListPicker.IsEnabled = false;
                    Discount_Percentage.IsEnabled = false;
                    Discount_Amount.IsEnabled = false;
                    lineExpectedShipDate.IsEnabled = false;
                    Comment.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                // Load errors are shown, and the page stays open with whatever controls were
                // already set.
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                return;
            }
        }
    }
}
