/*
 * Lets the user split the quantity of one sale line, held in Utility.temp_selectedItem, across lot
 * numbers until the lots add up to quantity times convertFactor. The item's lotNo list holds the
 * assigned lots: each change edits lotNo, rebuilds LotCollect with one SelectLot wrapper per lot
 * and rebinds Lot_List. Every add, edit or removal also adjusts the shared lot-assigned cache
 * through Utility.AddTolotAssignedCacheDictionary or Utility.ClearSpecificLot, keyed by item,
 * location and lot. Cancel reverses that by clearing the working lots and serials and re-adding
 * those of the saved line at Utility.saleItemCollection[selectedIndex]. Most handlers end with
 * ClearSelected, RefreshEntryButton and UpdateQtyLabel, so selection, button state, tempTotal and
 * the label follow lotNo.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SalesAnywhere.Model.Functional;
using SalesAnywhere.Model.Class;
using SalesAnywhere.ViewModel;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LotPage : ContentPage
    {
        /// <summary>
        /// Busy indicator, switched on around the awaited lot lookups and off again before any
        /// alert is shown.
        /// </summary>
        ProgressHelper progress;
        /// <summary>
        /// Running sum of assigned lot quantities. RefreshEntryButton recomputes it from lotNo,
        /// AddLot raises it tentatively and takes the amount back on each rejection, and restore
        /// rebuilds it from zero.
        /// </summary>
        double tempTotal;
        /// <summary>
        /// Index of the saved line in Utility.saleItemCollection. Cancel, restore and inline edits
        /// read that line's itemNo, location, lots and serials from it.
        /// </summary>
        int selectedIndex;

        /// <summary>
        /// Rows bound to Lot_List. Rebuilds replace the whole collection rather than editing it, so
        /// Lot_List.ItemsSource has to be reassigned after each one.
        /// </summary>
        ObservableCollection<SelectLot<LotItem>> LotCollect;
        Scanner scanner;
        /// <summary>
        /// Set once in the constructor. While true, every entry and action control stays disabled
        /// and the page is read-only.
        /// </summary>
        bool disableEdit = false;
        /// <summary>
        /// Lots picked by tapping rows in OnGridClicked. Delete_Button_Clicked consumes them, and
        /// ClearSelected empties the list.
        /// </summary>
        List<LotItem> tempSelectList = new List<LotItem>();
        /// <summary>
        /// Highlight for tapped rows. ClearSelected finds selected rows by comparing GridColor with
        /// this value, so the same value must be used for setting and testing.
        /// </summary>
        Color selectedGridColor = Color.FromHex("9999c9ef");
        /// <summary>
        /// Chooses 4 decimals (true) or 0 decimals (false) in UpdateQtyLabel.
        /// </summary>
        bool AllowFractional;
        public LotPage()
        {
            InitializeComponent();

            // Fractional display needs the company-wide WS.ICALLOWFRACQTY setting and an item
            // without serial numbers. A serial item is always shown in whole numbers.
            AllowFractional = WS.ICALLOWFRACQTY && Utility.temp_selectedItem.hasSerial == false;
            // The scanner raises ScanResult after CameraItemButtonClicked starts a scan, and the
            // handler only fills Lot_Entry.
            scanner = new Scanner(this);
            scanner.ScanResult += Scanner_ScanResult;

            // An item whose itemType is "1" at a location missing from WS.CanAccessLocation
            // becomes read-only for this page.
            if(Utility.temp_selectedItem.itemType == "1" && !WS.CanAccessLocation.Contains(Utility.temp_selectedItem.location))
            {
                disableEdit = true;
            }

            // These three buttons are enabled only here. The entry controls are toggled each time
            // by RefreshEntryButton.
            Clear_Button.IsEnabled = !disableEdit;
            Cancel_Button.IsEnabled = !disableEdit;
            restore_Button.IsEnabled = !disableEdit;

            progress = new ProgressHelper(this);

            selectedIndex = Utility.temp_selectedItemIndex;

            ItemDes.Text = Utility.temp_selectedItem.description;

            LotCollect = new ObservableCollection<SelectLot<LotItem>>();

            // Fills the list from the lots already on the item and resyncs lotTotal with their
            // sum. With no lots, ItemsSource stays unset until OnAppearing binds an empty
            // collection.
            if(Utility.temp_selectedItem.lotNo.Count > 0)
            {
                double total = 0;
                foreach(var lotInfo in Utility.temp_selectedItem.lotNo)
                {
                    total += lotInfo.quantity;
                    LotCollect.Add(new SelectLot<LotItem>() { AnItem = new LotItem(lotInfo) });
                }

                Utility.temp_selectedItem.lotTotal = total;

                Lot_List.ItemsSource = LotCollect;
            }

            // Restore is offered only when the line has original lot info, the sale is at the
            // order stage, and the next post is ship, ship-and-invoice, or the sale is being
            // edited.
            restore_Button.IsVisible = Utility.temp_selectedItem.originLotInfo.Count != 0
                && Sale.currentDocType == Utility.SALE_STAGE_ORDER
                && (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE || Sale.isEdit);
        }

        /// <summary>
        /// Runs every time the page appears, including on return from Lot_Select_Page. The list is
        /// rebuilt from lotNo, so changes made to lotNo while another page was on top show up here.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
               

                // The rebuild and the follow-up calls are queued on the main thread because they
                // touch bound controls.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    LotCollect = new ObservableCollection<SelectLot<LotItem>>();

                    if (Utility.temp_selectedItem.lotNo.Count > 0)
                    {
                        double total = 0;
                        foreach (var lotInfo in Utility.temp_selectedItem.lotNo)
                        {
                            total += lotInfo.quantity;
                            LotCollect.Add(new SelectLot<LotItem>() { AnItem = new LotItem(lotInfo) });
                        }

                        // Keeps lotTotal equal to the sum of lotNo quantities, which the label and
                        // the Save check both read.
                        Utility.temp_selectedItem.lotTotal = total;

                        
                    }

                    // Bound even when lotNo is empty, so the list then shows no rows instead of
                    // stale ones.
                    Lot_List.ItemsSource = LotCollect;

                    // Order matters: RefreshEntryButton recomputes tempTotal from lotNo before
                    // UpdateQtyLabel reads lotTotal, and focus goes to Lot_Entry last so the user
                    // can type or scan at once.
                    ClearSelected();
                    RefreshEntryButton();
                    UpdateQtyLabel();
                    await VEHelper.SetFocus(Lot_Entry);

                });
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error,Utility.ParseError(ex), StringResources.prompt_ok);
            }
        }

        /// <summary>
        /// Shows assigned lotTotal against the required stocking quantity, quantity times
        /// convertFactor. Example: quantity 3 with convertFactor 12 needs 36, and lots of 20 and 4
        /// show 24 against 36, with 4 decimals only when AllowFractional is true.
        /// </summary>
        void UpdateQtyLabel()
        {
            if (AllowFractional)
            {
                Quantity_Label.Text = string.Format(StringResources.lbl_qty_over_total,Utility.GetFormatedQty(Utility.temp_selectedItem.lotTotal,4),Utility.GetFormatedQty( Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.convertFactor,4));
            }
            else
            {
                    Quantity_Label.Text = string.Format(StringResources.lbl_qty_over_total,Utility.GetFormatedQty(Utility.temp_selectedItem.lotTotal,0),Utility.GetFormatedQty(Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.convertFactor,0));

            }
        }

        /// <summary>
        /// Recomputes tempTotal from lotNo and enables entry only while the lots fall short of
        /// quantity times convertFactor. A null lotNo is replaced by an empty list, so later code
        /// can iterate it.
        /// </summary>
        void RefreshEntryButton()
        {
            tempTotal = 0;
            if (Utility.temp_selectedItem.lotNo != null)
            {
                foreach(var lotInfo in Utility.temp_selectedItem.lotNo)
                {
                    tempTotal += lotInfo.quantity;
                }
            }
            else
            {
                Utility.temp_selectedItem.lotNo = new List<LotItem>();
            }

            // Example: required 36 with lots of 20 and 16 gives tempTotal 36, which is not less
            // than 36, so all five controls are disabled. With 20 alone they follow disableEdit.
            if (tempTotal < Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.convertFactor)
            {
                Lot_Entry.IsEnabled = !disableEdit;
                Quantity_Entry.IsEnabled = !disableEdit;
                Add_Button.IsEnabled = !disableEdit;
                SelectLot.IsEnabled = !disableEdit;
                cameraButton.IsEnabled = !disableEdit;
            }
            else
            {
                Lot_Entry.IsEnabled = false;
                Quantity_Entry.IsEnabled = false;
                Add_Button.IsEnabled = false;
                SelectLot.IsEnabled = false;
                cameraButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Adds the typed lot and quantity. It validates the input, looks up the lot and its
        /// availability, checks the line total and stock, records the amount in the assigned cache,
        /// then merges the lot into lotNo and rebuilds the list.
        /// </summary>
        async void AddLot(object sender, EventArgs e)
        {
            try
            {
                // Both the lot and the quantity must be typed before any lookup is made.
                if (string.IsNullOrEmpty(Quantity_Entry.Text) || string.IsNullOrEmpty(Lot_Entry.Text))
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_emptyEntry_lot, StringResources.prompt_ok);
                    return;
                }

                // Utility.IsAllowedQty is given hasSerial, and the error message is chosen by the
                // same flag.
                if (!Utility.IsAllowedQty(Quantity_Entry.Text, Utility.temp_selectedItem.hasSerial))
                {
                    if (Utility.temp_selectedItem.hasSerial)
                    {
                        await DisplayAlert(StringResources.prompt_error, StringResources.err_qtyNotIntForSerialItem, StringResources.prompt_ok);
                    }
                    else
                    {
                        await DisplayAlert(StringResources.prompt_error, StringResources.err_qtyNotInt, StringResources.prompt_ok);
                    }
                    Quantity_Entry.Text = "";
                    Quantity_Entry.Focus();
                    progress.Off();
                    return;
                }

                // Runs after the format check, so the text parses here. Zero and negative amounts
                // are refused.
                if(Convert.ToDouble(Quantity_Entry.Text) <= 0)
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_NegativeOrZeroNotAllowed, StringResources.prompt_ok);
                    Quantity_Entry.Text = "";
                    Quantity_Entry.Focus();
                    progress.Off();
                    return;
                }

                progress.On();

                LotItem tempLot = new LotItem();

                // The returned lot string replaces Lot_Entry.Text from here on. A result
                // containing "Error" is treated as a failure message and shown as-is below.
                var checkLot = await WS.CheckLotForIssue(Lot_Entry.Text, Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, WS.currentCompanyName);

                // The lot list is filtered by Utility.CheckLotVaildList before availability is
                // read.
                var lotInfoFromWeb = await WS.CheckLotList(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, WS.currentCompanyName,WS.currentDBID);

                var lotInfoFromWebValid = Utility.CheckLotVaildList(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, lotInfoFromWeb, Utility.temp_selectedItem);

                // Available stock is the qtyAvail of the matching valid lot. A lot missing from
                // the valid list leaves 0, so any positive amount counts as over stock.
                double totalAvail = 0;
                if (lotInfoFromWebValid.Where(x => x.lot == checkLot).Count() > 0)
                {
                    totalAvail = lotInfoFromWebValid.Where(x => x.lot == checkLot).First().qtyAvail;
                }

                progress.Off();
                if (checkLot.Contains("Error"))
                {
                    await DisplayAlert(StringResources.prompt_error, checkLot, StringResources.prompt_ok);
                    Lot_Entry.Text = "";
                    Quantity_Entry.Text = "";
                    return;
                }

                tempLot.lot = checkLot;
                tempLot.quantity = double.Parse(Quantity_Entry.Text);

                // tempTotal is raised before the checks, and each rejection path below subtracts
                // the amount again before returning.
                tempTotal += tempLot.quantity;

                // Example: required 36 with 30 already assigned; entering 10 makes 40, which
                // exceeds 36, so it is refused and tempTotal drops back to 30.
                if (tempTotal > Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.convertFactor)
                {
                    tempTotal -= tempLot.quantity;
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_lot_overRequired, StringResources.prompt_ok);
                    Lot_Entry.Text = "";
                    Quantity_Entry.Text = "";
                    return;
                }

                // Over stock is a hard error unless the item has AllowNegative, in which case the
                // user may confirm and continue.
                if (tempLot.quantity > totalAvail)
                {
                    if (!Utility.temp_selectedItem.AllowNegative)
                    {
                        tempTotal -= tempLot.quantity;
                        await DisplayAlert(StringResources.prompt_error, StringResources.err_lot_overStock, StringResources.prompt_ok);
                        Lot_Entry.Text = "";
                        Quantity_Entry.Text = "";
                        return;
                    }
                    else
                    {
                        var confirm = await DisplayAlert(StringResources.prompt_warn, StringResources.warn_lot_overStock, StringResources.prompt_ok, StringResources.prompt_cancel);
                        if (!confirm)
                        {
                            tempTotal -= tempLot.quantity;
                            Lot_Entry.Text = "";
                            Quantity_Entry.Text = "";
                            return;
                        }
                    }
                }

                // Reserves the entered amount in the assigned cache under this item and location
                // before the lot reaches lotNo.
                Utility.AddTolotAssignedCacheDictionary(tempLot.lot, Utility.temp_selectedItem.location, tempLot.quantity,Utility.temp_selectedItem.itemNo);

                // Lots are matched by exact string equality, so an existing entry for the same lot
                // is found and its quantity is increased.
                var lotNo = Utility.temp_selectedItem.lotNo.Where(x => x.lot == tempLot.lot).ToList();


                Utility.temp_selectedItem.lotTotal = tempTotal;

                // A new lot is appended. Otherwise the amount is added to the existing entry, so
                // lot A at 5 plus another 3 of A becomes one entry of 8.
                if (lotNo.Count == 0)
                {
                    Utility.temp_selectedItem.lotNo.Add(tempLot);

                    LotCollect = new ObservableCollection<SelectLot<LotItem>>();

                    if (Utility.temp_selectedItem.lotNo.Count > 0)
                    {
                        double total = 0;
                        foreach (var lotInfo in Utility.temp_selectedItem.lotNo)
                        {
                            total += lotInfo.quantity;
                            LotCollect.Add(new SelectLot<LotItem>() { AnItem = new LotItem(lotInfo) });
                        }

                        // The sum recomputed from lotNo overrides the tempTotal written just
                        // above.
                        Utility.temp_selectedItem.lotTotal = total;

                        Lot_List.ItemsSource = LotCollect;
                    }

                    // ItemsSource is switched through an empty collection before LotCollect is
                    // bound again, so the list ends bound to the rebuilt rows.
                    Lot_List.ItemsSource = new ObservableCollection<SelectLot<LotItem>>();
                    Lot_List.ItemsSource = LotCollect;

                    Lot_Entry.Text = "";
                    Quantity_Entry.Text = "";
                    // The return still runs the finally block, which refreshes selection, buttons
                    // and label.
                    return;
                }
                else
                {
                    // Position of the first lotNo entry with this lot; its quantity is raised in
                    // place.
                    var soItemListIndex = Utility.temp_selectedItem.lotNo.IndexOf(lotNo.FirstOrDefault());
                    var total = Utility.temp_selectedItem.lotNo[soItemListIndex].quantity + tempLot.quantity;

                    Utility.temp_selectedItem.lotNo[soItemListIndex].quantity = total;

                    LotCollect = new ObservableCollection<SelectLot<LotItem>>();

                    if (Utility.temp_selectedItem.lotNo.Count > 0)
                    {
                        double total2 = 0;
                        foreach (var lotInfo in Utility.temp_selectedItem.lotNo)
                        {
                            total2 += lotInfo.quantity;
                            LotCollect.Add(new SelectLot<LotItem>() { AnItem = new LotItem(lotInfo) });
                        }

                        Utility.temp_selectedItem.lotTotal = total2;

                        Lot_List.ItemsSource = LotCollect;
                    }

                    Lot_List.ItemsSource = new ObservableCollection<SelectLot<LotItem>>();
                    Lot_List.ItemsSource = LotCollect;

                    Lot_Entry.Text = "";
                    Quantity_Entry.Text = "";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error,Utility.ParseError(ex), StringResources.prompt_ok);
            }
            finally
            {
                // Runs after success, after each early return and after an error, so tempTotal is
                // always recomputed from lotNo and the entry state matches what was actually
                // stored.
                progress.Off();
                ClearSelected();
                RefreshEntryButton();
                UpdateQtyLabel();
                await VEHelper.SetFocus(Lot_Entry);
            }

        }

        /// <summary>
        /// Leaves the page only when the lots cover the required quantity. An equal total passes.
        /// The lots stay on Utility.temp_selectedItem for the edit page.
        /// </summary>
        private async void SaveButtonClicked(object sender, EventArgs ev)
        {
            // Compares lotTotal with quantity times convertFactor, in stocking units.
            if (Utility.temp_selectedItem.lotTotal < Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.convertFactor)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_lotAssignedIncompletely, StringResources.prompt_ok);
                return;
            }

            // Goes back to an EditItem page already on the navigation stack, or opens one with the
            // working item and its index.
            var editItemPage = Navigation.NavigationStack.Where(a => a is EditItem);

            if (editItemPage.Count() > 0)
                await Navigation.PopAsync();
            else
                Utility.App.GotoEditPage(Utility.temp_selectedItem,Utility.temp_selectedItemIndex);


        }

        /// <summary>
        /// After a yes, releases each lot's quantity from the assigned cache and empties the item's
        /// lots. The selection reset, refresh and focus run whether or not the user confirms.
        /// </summary>
        async void ClearButtonClicked(object sender, EventArgs ev)
        {
            var action = await DisplayAlert(StringResources.prompt_warn, StringResources.prompt_clearLot, StringResources.prompt_yes, StringResources.prompt_no);
            if (action)
            {
                foreach (var lotInfo in Utility.temp_selectedItem.lotNo)
                {
                    Utility.ClearSpecificLot(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, lotInfo.lot, lotInfo.quantity);
                }

                tempTotal = 0;
                // lotTotal and tempTotal go to zero together, so the label and entry state agree
                // before RefreshEntryButton runs.
                Utility.temp_selectedItem.lotTotal = 0;
                // A new empty list is assigned to lotNo instead of clearing the existing one.
                Utility.temp_selectedItem.lotNo = new List<LotItem>();
                Lot_List.ItemsSource = new ObservableCollection<SelectLot<LotItem>>();

                Lot_List.SelectedItem = null; 
            }

            tempSelectList = new List<LotItem>();
            ClearSelected();
            RefreshEntryButton();
            UpdateQtyLabel();
            await VEHelper.SetFocus(Lot_Entry);
        }

        /// <summary>
        /// Removes the lots chosen by row taps. Each one is released from the cache and its first
        /// matching lotNo entry is removed, then the list and lotTotal are rebuilt from what
        /// remains.
        /// </summary>
        async void Delete_Button_Clicked(object sender, EventArgs e)
        {
            // At least one row must be selected through OnGridClicked.
            if (tempSelectList.Count == 0)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.msg_noLotItemSelect, StringResources.prompt_ok);
                return;
            }

            var confirm = await DisplayAlert(StringResources.prompt_warn, StringResources.msg_confirmDeleteLot, StringResources.prompt_yes, StringResources.prompt_no);
            if (confirm)
            {
                foreach (var lotInfo in tempSelectList)
                {
                    Utility.ClearSpecificLot(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, lotInfo.lot, lotInfo.quantity);
                    Utility.temp_selectedItem.lotTotal -= lotInfo.quantity;
                    // The selected lots came from rows built from lotNo, which is where a match is
                    // looked for.
                    var index = Utility.temp_selectedItem.lotNo.IndexOf(Utility.temp_selectedItem.lotNo.Where(x => x.lot == lotInfo.lot).First());
                    Utility.temp_selectedItem.lotNo.RemoveAt(index);
                }

                LotCollect = new ObservableCollection<SelectLot<LotItem>>();
                double total = 0;
                foreach (var lotInfo in Utility.temp_selectedItem.lotNo)
                {
                    total += lotInfo.quantity;
                    LotCollect.Add(new SelectLot<LotItem>() { AnItem = new LotItem(lotInfo) });
                }

                // Overrides the per-lot subtractions with a fresh sum. Example: lots A 10 and B 6,
                // delete B, and lotTotal becomes 10.
                Utility.temp_selectedItem.lotTotal = total;

                Lot_List.ItemsSource = LotCollect;

                Lot_List.SelectedItem = null;
            }

            ClearSelected();
            RefreshEntryButton();
            UpdateQtyLabel();
            await VEHelper.SetFocus(Lot_Entry);
        }

        /// <summary>
        /// Returning true keeps the system back action from popping the page; CANCEL_Button_Clicked
        /// decides whether to leave after its prompt.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            CANCEL_Button_Clicked(null, null);
            return true;
        }

        /// <summary>
        /// After a yes, puts the assigned cache back in line with the saved line. It clears the
        /// serials and lots of the working item, then re-adds those of
        /// saleItemCollection[selectedIndex], and pops the page.
        /// </summary>
        async void CANCEL_Button_Clicked(object sender, EventArgs e)
        {
            var confirm = await DisplayAlert(StringResources.prompt_warn, StringResources.prompt_cancelEdit, StringResources.prompt_yes, StringResources.prompt_no);
            if (confirm)
            {
                // Serials are restored the same way, by clearing the working item's serials before
                // re-adding the saved ones.
                foreach (var serialInfo in Utility.temp_selectedItem.serialNo)
                {
                    Utility.ClearSpecificSerial(serialInfo, Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location);
                }

                foreach (var serialInfo in Utility.saleItemCollection[selectedIndex].serialNo)
                {
                    Utility.AddToSerialAssignedCacheDictionary(serialInfo, Utility.saleItemCollection[selectedIndex].itemNo, Utility.saleItemCollection[selectedIndex].location);
                }

                // Clears the lot quantities this page may have changed before the saved line's
                // lots are added back.
                foreach (var lotInfo in Utility.temp_selectedItem.lotNo)
                {
                    Utility.ClearSpecificLot(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, lotInfo.lot, lotInfo.quantity);
                }

                foreach (var lotInfo in Utility.saleItemCollection[selectedIndex].lotNo)
                {
                    Utility.AddTolotAssignedCacheDictionary(lotInfo.lot, Utility.saleItemCollection[selectedIndex].location, lotInfo.quantity, Utility.saleItemCollection[selectedIndex].itemNo);
                }

                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Starts a camera scan; the result comes back through Scanner_ScanResult.
        /// </summary>
        void CameraItemButtonClicked(object sender, EventArgs e)
        {
            scanner.IsAccelOn = true;
            scanner.Scan();

        }

        /// <summary>
        /// A scan only fills Lot_Entry. The quantity still has to be typed and Add pressed. No data
        /// gives an error alert.
        /// </summary>
        private async void Scanner_ScanResult(object sender, ScannerEventArgs e)
        {
            ScannedData _d = new ScannedData(e.Result);

            var TextResult = _d.Data;
            if (TextResult != null)
            {
                Lot_Entry.Text = TextResult;
            }
            else
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_scanFailed_LotNo, StringResources.prompt_ok);
            }
        }

        /// <summary>
        /// Public entry point that re-runs the enablement and label logic after the line quantity
        /// changes elsewhere. It does not rebuild the list.
        /// </summary>
        public void UpdateQtyFromEditItem()
        {
            RefreshEntryButton();
            UpdateQtyLabel();
        }

        /// <summary>
        /// Opens the lot picker. When it is popped, OnAppearing rebuilds the list from lotNo.
        /// </summary>
        async void SelectLotClick(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Lot_Select_Page());
        }

        /// <summary>
        /// Cancels the list's own selection; rows are selected by tapping their grid and shown
        /// through GridColor.
        /// </summary>
        void Lot_List_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            Lot_List.SelectedItem = null;
        }

        /// <summary>
        /// Toggles one row in the delete selection: an unselected lot is highlighted and added to
        /// tempSelectList, and a selected one is unhighlighted and removed. Rows are matched by lot
        /// string.
        /// </summary>
        void OnGridClicked(object sender, EventArgs e)
        {
            progress.On();
            Grid grid = (Grid)sender;
            var selectedItems = new SelectLot<LotItem>();
            selectedItems = (SelectLot<LotItem>)grid.BindingContext;

            // Looks the lot up in tempSelectList to decide whether this tap selects or deselects.
            if (tempSelectList.Where(a => a.lot.Equals(selectedItems.AnItem.lot)).ToList().Count == 0)
            {
                var index = LotCollect.IndexOf(LotCollect.Where(a => a.AnItem.lot.Equals(selectedItems.AnItem.lot)).FirstOrDefault());

                if (index >= 0)
                    LotCollect[index].GridColor = selectedGridColor;
                tempSelectList.Add(LotCollect[index].AnItem);

            }
            else
            {
                var index = LotCollect.IndexOf(LotCollect.Where(a => a.AnItem.lot.Equals(selectedItems.AnItem.lot)).FirstOrDefault());

                if (index >= 0)
                {
                    LotCollect[index].GridColor = Color.Transparent;
                    var indexForRemove = tempSelectList.IndexOf(tempSelectList.Where(x => x.lot.Equals(LotCollect[index].AnItem.lot)).FirstOrDefault());
                    tempSelectList.RemoveAt(indexForRemove);
                }
            }

            Lot_List.SelectedItem = null;
            progress.Off();
        }

        /// <summary>
        /// After confirmation, removes every current lot, then re-assigns the line's original lots
        /// from originLotInfo. Amounts come from the original data, the lot quantity model or the
        /// saved line, until the required quantity is covered.
        /// </summary>
        async void Restore_Button_Clicked(object sender, EventArgs e)
        {
            var confirm = await DisplayAlert(StringResources.prompt_warn, StringResources.prompt_restoreOrginLot, StringResources.prompt_yes, StringResources.prompt_no);

            if (confirm)
            {
                progress.On();
                try
                {
                // Fetches lot data for the line quantity, item and location, filtered by
                // Utility.CheckLotVaildList to decide which original lots are the line's own.
                var data = await WS.RetrieveLotItems(Utility.temp_selectedItem.quantity.ToString(),
                    Utility.temp_selectedItem.location,
                    Utility.temp_selectedItem.itemNo,
                    WS.currentCompanyName,WS.currentDBID);

                var list = Utility.CheckLotVaildList(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, data, Utility.temp_selectedItem);

                
                progress.Off();
                // Iterates a ToList snapshot because RemoveAt changes lotNo inside the loop, and
                // changing a List while enumerating it throws.
                foreach (var lotInfo in Utility.temp_selectedItem.lotNo.ToList())
                {
                    Utility.ClearSpecificLot(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, lotInfo.lot, lotInfo.quantity);
                    Utility.temp_selectedItem.lotTotal -= lotInfo.quantity;
                    var index = Utility.temp_selectedItem.lotNo.IndexOf(Utility.temp_selectedItem.lotNo.Where(x => x.lot == lotInfo.lot).First());
                    Utility.temp_selectedItem.lotNo.RemoveAt(index);
                }

                // Any row selection refers to lots just removed, so it is dropped.
                tempSelectList = new List<LotItem>();

                #region add origin lot
                // Restart the running sum; it grows with each original lot that gets a positive
                // quantity.
                tempTotal = 0;
                foreach (var lotInfo in Utility.temp_selectedItem.originLotInfo)
                {
                    // isOwnLot is taken from the fetched data for this lot and stays false when
                    // the lot is missing there.
                    bool isOwnLot = false;

                    if (list.Where(x => x.lot == lotInfo.lot).Count() > 0)
                    {
                        isOwnLot = list.Where(x => x.lot == lotInfo.lot).First().isOwnLot;
                    }

                    var temp = new LotItem();
                    // current must be non-empty for an own lot to keep its original quantity.
                    var current = Utility.IsLotValid(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, lotInfo.lot);

                    // A fresh lot list is fetched for each original lot.
                    var lotInfoFromWeb = await WS.CheckLotList(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, WS.currentCompanyName,WS.currentDBID);

                    var lotInfoFromWebValid = Utility.CheckLotVaildList(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, lotInfoFromWeb, Utility.temp_selectedItem);

                    // Cached entries for the same lot, item and location. Item and location are
                    // compared after ToUpper and Trim, while the lot is compared exactly.
                    List<LotItem> ExistingLotInfos = Utility.lotInfoWebCache.Where(x => x.lot == lotInfo.lot
                        && x.itemno.ToUpper().Trim() == Utility.temp_selectedItem.itemNo.ToUpper().Trim()
                        && x.location.ToUpper().Trim() == Utility.temp_selectedItem.location.ToUpper().Trim()).ToList();

                    var lotInfoFromWebOrigin = Utility.CheckLotVaildList(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location,ExistingLotInfos, Utility.temp_selectedItem);

                    // When the cache has no valid entry for this lot but the lookup returned valid
                    // ones, the first valid lookup entry is added to Utility.lotInfoWebCache.
                    if(lotInfoFromWebOrigin.Count == 0 && lotInfoFromWebValid.Count > 0)
                    {
                        Utility.lotInfoWebCache.Add(lotInfoFromWebValid.First());
                    }


                    temp.lot = lotInfo.lot;
                    double quantity = 0;

                    // An own, valid lot keeps its original quantity. Once the sum reaches the
                    // requirement the loop ends, so later origin lots are skipped. Example:
                    // required 20, lot A 20 is added, then B stops the loop.
                    if (isOwnLot && current.Count > 0)
                    {
                        if (tempTotal >= Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.convertFactor)
                            break;

                        quantity = lotInfo.quantity;
                    }
                    else
                    {
                        // With lot quantity model "1", the other lots take whatever is still
                        // needed, computed from quantity times convertFactor. Otherwise the
                        // quantity comes from the edit copy of the saved line, falling back to
                        // that line's lotTotal.
                        if (WS.lotQtyModel == "1")
                        {
                            // Example: required 36 with 20 already restored gives 16 for this lot.
                            // With 36 already restored it gives 0, and that lot is skipped below.
                            quantity = Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.convertFactor - tempTotal;
                        }
                        else
                        {
                            if(Utility.saleItemCollection[selectedIndex].itemLotDictionaryEDITCopy.Count == 0)
                            {
                                quantity = Utility.saleItemCollection[selectedIndex].lotTotal;
                            }
                            else
                            {
                            // The edit copy is keyed by itemNo, " _ " and location, and the lot's
                            // saved quantity is read from the matching entry.
                            var currentLocationLotWithQty = Utility.saleItemCollection[selectedIndex].itemLotDictionaryEDITCopy.Where(x => x.Key == (Utility.temp_selectedItem.itemNo + " _ " + Utility.temp_selectedItem.location)).First();

                            var origCurrentLotWithQty = currentLocationLotWithQty.Value.Where(x => x.lot == lotInfo.lot);

                            if (origCurrentLotWithQty.Count() > 0)
                                quantity = origCurrentLotWithQty.FirstOrDefault().quantity;
                            else
                                quantity = Utility.saleItemCollection[selectedIndex].lotTotal;

                            }
                        }
                    }

                    // Only positive amounts are reserved in the cache and added to lotNo. They are
                    // recorded under the saved line's location and item number.
                    if (quantity > 0)
                    {
                        tempTotal += quantity;

                        Utility.AddTolotAssignedCacheDictionary(lotInfo.lot, Utility.saleItemCollection[selectedIndex].location, quantity, Utility.saleItemCollection[selectedIndex].itemNo);

                        temp.quantity = quantity;

                        Utility.temp_selectedItem.lotNo.Add(temp);
                    }
                }

                Utility.temp_selectedItem.lotTotal = tempTotal;
                LotCollect = new ObservableCollection<SelectLot<LotItem>>();

                if (Utility.temp_selectedItem.lotNo.Count > 0)
                {
                    double total = 0;
                    foreach (var lotInfo in Utility.temp_selectedItem.lotNo)
                    {
                        total += lotInfo.quantity;
                        LotCollect.Add(new SelectLot<LotItem>() { AnItem = new LotItem(lotInfo) });
                    }

                    // The sum recomputed from lotNo overrides the tempTotal written just above.
                    Utility.temp_selectedItem.lotTotal = total;

                    Lot_List.ItemsSource = LotCollect;
                }

                Lot_List.ItemsSource = new ObservableCollection<SelectLot<LotItem>>();
                Lot_List.ItemsSource = LotCollect;
                #endregion
                }
                catch (Exception ex)
                {
                    // On a failed lookup the indicator is turned off before the alert. The lots
                    // already removed stay removed.
                    progress.Off();
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }
            }
            // Runs whether or not the restore was confirmed or succeeded, so buttons and label
            // follow the resulting lotNo.
            ClearSelected();
            RefreshEntryButton();
            UpdateQtyLabel();
            await VEHelper.SetFocus(Lot_Entry);
        }

        /// <summary>
        /// Removes the highlight from every row that has selectedGridColor and empties
        /// tempSelectList. Rows are located by lot string.
        /// </summary>
        void ClearSelected()
        {
            foreach (var selected in LotCollect.Where(a => a.GridColor == selectedGridColor).ToList())
            {
                var index = LotCollect.IndexOf(LotCollect.Where(a => a.AnItem.lot.Equals(selected.AnItem.lot)).First());

                if (index >= 0)
                    LotCollect[index].GridColor = Color.Transparent;
            }


            tempSelectList = new List<LotItem>();
        }

        /// <summary>
        /// Applies a quantity typed into a row when its entry loses focus. Invalid or refused input
        /// puts the old amount back through quantityFMT. Accepted changes update the row, the
        /// matching lotNo entry, lotTotal and the assigned cache by the difference.
        /// </summary>
        async void QtyEntryUnfoucused(object sender, FocusEventArgs e)
        {
            try
            {
                // orgQty is the row's stored quantity before this edit; all checks and cache
                // adjustments are relative to it.
                var orgQty = ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.quantity;

                // An empty entry is handled in the else branch as zero: the whole orgQty is
                // released and the lot stays in lotNo with quantity 0.
                if (!string.IsNullOrEmpty(((Entry)e.VisualElement).Text))
                {

                    double temp_qty;
                    try
                    {
                        // Text that does not parse restores the previous amount.
                        temp_qty = Convert.ToDouble(((Entry)e.VisualElement).Text);
                    }
                    catch
                    {
                        await DisplayAlert(StringResources.prompt_error, StringResources.err_inputNotNumber, StringResources.prompt_ok);
                        ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.quantityFMT = orgQty.ToString();
                        return;
                    }


                    // An unchanged value skips all checks, and only the finally block runs.
                    if (orgQty != temp_qty)
                    {
                        if (!Utility.IsAllowedQty(((Entry)e.VisualElement).Text, Utility.temp_selectedItem.hasSerial))
                        {
                            if (Utility.temp_selectedItem.hasSerial)
                            {
                                await DisplayAlert(StringResources.prompt_error, StringResources.err_qtyNotIntForSerialItem, StringResources.prompt_ok);
                            }
                            else
                            {
                                await DisplayAlert(StringResources.prompt_error, StringResources.err_qtyNotInt, StringResources.prompt_ok);
                            }

                            ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.quantityFMT = orgQty.ToString();
                            return;
                        }

                        // Zero is accepted here, unlike in AddLot, so an inline edit can bring a
                        // lot down to nothing.
                        if (temp_qty < 0)
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_negativeEntry, StringResources.prompt_ok);

                            ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.quantityFMT = orgQty.ToString();
                            return;
                        }

                        double totalAvailMinusOrgSelectedQuantity = 0;

                        foreach(var lotInfo in Utility.temp_selectedItem.lotNo)
                        {
                            if (!lotInfo.lot.Equals(((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.lot))
                            {
                                totalAvailMinusOrgSelectedQuantity += lotInfo.quantity;
                            }
                        }

                        // The most this lot may hold is the requirement minus all other lots.
                        // Example: required 36 with other lots at 20 allows up to 16 here, so 18
                        // is refused.
                        var realRequiredTotal = Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.convertFactor - totalAvailMinusOrgSelectedQuantity;

                        if (temp_qty > realRequiredTotal)
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_exceedQtyremained, StringResources.prompt_ok);

                            ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.quantityFMT = orgQty.ToString();

                            return;
                        }

                        // A decrease needs no stock check; only the difference is released from
                        // the cache.
                        if (temp_qty < orgQty)
                        {
                            Utility.ClearSpecificLot(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.lot, orgQty - temp_qty);

                            ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.quantity = temp_qty;

                            Utility.temp_selectedItem.lotNo.Where(x => x.lot == ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.lot).First().quantity = temp_qty;

                            Utility.temp_selectedItem.lotTotal -= (orgQty - temp_qty);
                        }
                        else
                        {
                            var lotInfoFromWeb = await WS.CheckLotList(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, WS.currentCompanyName, WS.currentDBID);

                            var lotInfoFromWebValid = Utility.CheckLotVaildList(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, lotInfoFromWeb, Utility.temp_selectedItem);

                            double totalAvail = 0;
                            if (lotInfoFromWebValid.Where(x => x.lot == ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.lot).Count() > 0)
                            {
                                // Stock for this lot is qtyAvail plus orgQty, because orgQty is
                                // already assigned here. Example: qtyAvail 4 with orgQty 10 allows
                                // up to 14. A lot outside the valid list allows only orgQty.
                                totalAvail = lotInfoFromWebValid.Where(x => x.lot == ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.lot).First().qtyAvail + orgQty;
                            }
                            else
                            {
                                totalAvail = orgQty;
                            }

                            if (temp_qty <= totalAvail)
                            {
                                // Only the increase, temp_qty minus orgQty, is reserved, under the
                                // saved line's location and item number.
                                Utility.AddTolotAssignedCacheDictionary(((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.lot, Utility.saleItemCollection[selectedIndex].location, (temp_qty - orgQty), Utility.saleItemCollection[selectedIndex].itemNo);

                                ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.quantity = temp_qty;

                                Utility.temp_selectedItem.lotNo.Where(x => x.lot == ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.lot).First().quantity = temp_qty;

                                Utility.temp_selectedItem.lotTotal += (temp_qty - orgQty);
                            }
                            else
                            {
                                // Same over-stock rule as AddLot: an error without AllowNegative,
                                // otherwise a confirmation.
                                if (!Utility.temp_selectedItem.AllowNegative)
                                {
                                    await DisplayAlert(StringResources.prompt_error, StringResources.err_lot_overStock, StringResources.prompt_ok);

                                    ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.quantityFMT = orgQty.ToString();
                                    return;
                                }
                                else
                                {
                                    var confirm = await DisplayAlert(StringResources.prompt_warn, StringResources.warn_lot_overStock, StringResources.prompt_ok, StringResources.prompt_cancel);
                                    if (!confirm)
                                    {
                                        ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.quantityFMT = orgQty.ToString();
                                        return;
                                    }

                                    Utility.AddTolotAssignedCacheDictionary(((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.lot, Utility.saleItemCollection[selectedIndex].location, (temp_qty - orgQty), Utility.saleItemCollection[selectedIndex].itemNo);

                                    ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.quantity = temp_qty;

                                    Utility.temp_selectedItem.lotNo.Where(x => x.lot == ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.lot).First().quantity = temp_qty;

                                    Utility.temp_selectedItem.lotTotal += (temp_qty - orgQty);
                                }

                            }
                        }
                    }

                }
                else
                {
                    // The lot stays in lotNo at quantity 0, and its full former amount is released
                    // from the cache.
                    Utility.ClearSpecificLot(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.lot, orgQty);

                    ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.quantity = 0;

                    Utility.temp_selectedItem.lotNo.Where(x => x.lot == ((SelectLot<LotItem>)((Entry)e.VisualElement).BindingContext).AnItem.lot).First().quantity = 0;

                    Utility.temp_selectedItem.lotTotal -= orgQty;

                }
            }
            finally
            {
                // Runs on every exit, so tempTotal, the entry controls and the label follow the
                // edited lotNo. The rows are not rebuilt, because the edited row was updated
                // directly.
                RefreshEntryButton();
                UpdateQtyLabel();
            }
            
        }
    }
}
