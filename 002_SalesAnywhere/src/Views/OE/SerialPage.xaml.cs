/*
 * Lets the user edit the serial numbers assigned to the sale item held in
 * Utility.temp_selectedItem. Typed or scanned serials are checked against the web service's serial
 * list before they are added both to the item's serialNo list and to the assigned-serial cache.
 * SerialCollect mirrors serialNo for the list view and is rebuilt and rebound whenever serialNo
 * changes. Tapping rows marks them in tempSelectList for deletion, and the clear, delete, restore
 * and cancel actions release or re-add cache entries so the cache follows the item's serials.
 * Entry controls switch off once the serial count reaches quantity × convertFactor, or when
 * editing is locked for the item's location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.ViewModel;
using System.Collections.ObjectModel;
using SalesAnywhere.Model.Class;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SerialPage : ContentPage
    {
        /// <summary>
        /// Shows and hides a busy overlay around web calls and long UI work; each On here is
        /// matched by an Off on both the success and the exception path.
        /// </summary>
        ProgressHelper progress;
        /// <summary>
        /// Index into Utility.saleItemCollection, captured once at construction; cancel reads the
        /// entry at this index to put the cache back to its saved state.
        /// </summary>
        int selectedIndex;
        Scanner scanner;
        /// <summary>
        /// Row models bound to SerialListView; each carries a serial in AnItem and a GridColor used
        /// as the selection highlight.
        /// </summary>
        ObservableCollection<SelectString<string>> SerialCollect;
        /// <summary>
        /// Serial strings the user has tapped for deletion; kept in step with the rows whose
        /// GridColor equals selectedGridColor.
        /// </summary>
        List<string> tempSelectList = new List<string>();
        /// <summary>
        /// Set only in the constructor; when true the page is view-only and Save just pops the
        /// page.
        /// </summary>
        bool disableEdit = false;
        /// <summary>
        /// ClearSelected finds highlighted rows by comparing GridColor with this exact value, so
        /// highlighting must always use this field.
        /// </summary>
        Color selectedGridColor = Color.FromHex("9999c9ef");

        public SerialPage()
        {
            InitializeComponent();
            progress = new ProgressHelper(this);
            // Captured before any other page can change Utility.temp_selectedItemIndex while this
            // page is open.
            selectedIndex = Utility.temp_selectedItemIndex;
            scanner = new Scanner(this);
            scanner.ScanResult += Scanner_ScanResult;
            // Editing is locked only when itemType is "1" and the item's location is missing from
            // WS.CanAccessLocation; other item types stay editable.
            if (Utility.temp_selectedItem.itemType == "1" &&
                !WS.CanAccessLocation.Contains(Utility.temp_selectedItem.location))
            {
                disableEdit = true;
            }
            Clear_Button.IsEnabled = !disableEdit;
            Cancel_Button.IsEnabled = !disableEdit;
            restore_Button.IsEnabled = !disableEdit;

            ItemDes.Text = Utility.temp_selectedItem.description;
            // Guarantees a list exists, because the Count, Add and foreach calls throughout the
            // page assume serialNo is not null.
            if (Utility.temp_selectedItem.serialNo == null)
            {
                Utility.temp_selectedItem.serialNo = new List<string>();
            }
            SerialCollect = new ObservableCollection<SelectString<string>>();
            foreach (string temp in Utility.temp_selectedItem.serialNo)
            {
                SerialCollect.Add(new SelectString<string>() { AnItem = temp });
            }
            SerialListView.ItemsSource = SerialCollect;
            // Restore is offered only when original serial info exists, the document is at the
            // order stage, and the next stage is shipping (with or without invoice) or the order
            // is being edited.
            restore_Button.IsVisible =
                Utility.temp_selectedItem.originSerialInfo.Count != 0 &&
                Sale.currentDocType == Utility.SALE_STAGE_ORDER && (
                    Utility.nextPostDocType == Utility.INQ_STAGE_SHIP ||
                    Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE ||
                    Sale.isEdit);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Rebuilds the list from serialNo each time the page appears, so serials picked on
                // Serial_Select_Page show up after it is popped.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    SerialCollect = new ObservableCollection<SelectString<string>>();
                    foreach (string temp in Utility.temp_selectedItem.serialNo)
                    {
                        SerialCollect.Add(new SelectString<string>() { AnItem = temp });
                    }
                    // Binding an empty collection first makes the list view drop its old rows
                    // before the new collection is attached.
                    SerialListView.ItemsSource = new ObservableCollection<SelectString<string>>();

                    SerialListView.ItemsSource = SerialCollect;
                    // The rebuilt rows are new objects with no highlight, so the old selection
                    // list is discarded to match.
                    ClearSelected();
                    RefreshEntryButton();
                    UpdateQtyLabel();
                    await VEHelper.SetFocus(Serial);
                });
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
        }

        private void UpdateQtyLabel()
        {
            // Shows assigned count against the required total; for example 3 serials with quantity
            // 2 and convertFactor 5 formats as 3 over 10.
            Quantity.Text = String.Format(StringResources.lbl_qty_over_total, Utility.temp_selectedItem.serialNo.Count
                                                                                       , Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.convertFactor);
        }

        private void RefreshEntryButton()
        {
            // Exact equality with quantity × convertFactor; with quantity 2 and convertFactor 5,
            // entry closes at 10 serials. Below or above that count, the controls follow
            // disableEdit instead.
            if (Utility.temp_selectedItem.serialNo.Count == Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.convertFactor)
            {
                Add_Button.IsEnabled = false;
                Serial.IsEnabled = false;
                SelectSerial.IsEnabled = false;
                cameraButton.IsEnabled = false;
            }
            else
            {
                Add_Button.IsEnabled = !disableEdit;
                Serial.IsEnabled = !disableEdit;
                SelectSerial.IsEnabled = !disableEdit;
                cameraButton.IsEnabled = !disableEdit;

            }
        }
        async void AddSerial(object sender, EventArgs e)
        {
            try
            {
                // Empty input is rejected before any web call is made.
                if (string.IsNullOrEmpty(Serial.Text))
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_emptyEntry_serial, StringResources.prompt_ok);
                    return;
                }

                // The web list is fetched first, then CheckSerialVaildList narrows it to serials
                // still available for this item and location.
                progress.On();
                string checkSerial = string.Empty;
                //---get serial current on webservice
                List<SerialItem> SerialListWeb = await WS.CheckSerialList(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, WS.currentCompanyName, WS.currentDBID);
                //----get serial available----
                List<SerialItem> AvailableSerial = Utility.CheckSerialVaildList(
                                                                        Utility.temp_selectedItem.itemNo
                                                                        , Utility.temp_selectedItem.location
                                                                        , SerialListWeb, Utility.temp_selectedItem);
                // The typed text is normalised by the service; the result, or a message containing
                // "Error", becomes checkSerial.
                checkSerial = await WS.GetSerialFmt(Serial.Text, Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location,WS.currentCompanyName);
                // A formatted serial missing from the available list gets a second check: if the
                // web list lacks it entirely, CheckSerialForIssue decides; if the web list has it,
                // it counts as already taken.
                if (!checkSerial.Contains("Error") && AvailableSerial.Where(x => x.Serial == checkSerial).Count() == 0)
                {
                    //----if serial not in available list
                    if (SerialListWeb.Where(x => x.Serial == checkSerial).Count() == 0)
                    {
                        checkSerial = await WS.CheckSerialForIssue(Serial.Text, Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, WS.currentCompanyName);
                    }
                    else
                    {
                        checkSerial = String.Format(StringResources.err_SerialAlreadySelected, Serial.Text.Trim());
                    }
                }

                progress.Off();
                // Any of the three calls can yield a string containing "Error"; that text is shown
                // and the entry cleared, and the finally block still runs after the return.
                if (checkSerial.Contains("Error"))
                {
                    await DisplayAlert(StringResources.prompt_error, checkSerial, StringResources.prompt_ok);
                    Serial.Text = "";
                    return;
                }
                // Recorded in the assigned cache before the duplicate test below, so the cache
                // entry is written even when this item already holds the serial.
                Utility.AddToSerialAssignedCacheDictionary(checkSerial, Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location);

                // A serial already in this item's list is refused with err_enteredSerial instead
                // of being added twice.
                if (!Utility.temp_selectedItem.serialNo.Contains(checkSerial))
                {
                    Utility.temp_selectedItem.serialNo.Add(checkSerial);
                    SerialCollect.Add(new SelectString<string>() { AnItem = checkSerial });
                    SerialListView.ItemsSource = new ObservableCollection<SelectString<string>>();

                    SerialListView.ItemsSource = SerialCollect;
                    Serial.Text = "";
                }
                else
                {
                    await DisplayAlert(StringResources.prompt_error, StringResources.err_enteredSerial, StringResources.prompt_ok);
                    Serial.Text = "";
                }

            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                // Turns the overlay off here because the exception may come from between
                // progress.On and progress.Off.
                progress.Off();
            }
            finally
            {
                // Runs on every path, including the early returns, so highlight, entry state and
                // the count label always reflect serialNo.
                ClearSelected();
                RefreshEntryButton();
                UpdateQtyLabel();
                await VEHelper.SetFocus(Serial);
            }
        }

        async void SaveButtonClicked(object sender, EventArgs ev)
        {
            // A locked page saves nothing and only navigates back.
            if (!disableEdit)
            {

                // New document (currentDocType -1) heading to invoice or shipment.
                bool isConfirmDocType = Sale.currentDocType == -1 &&
                                          (Utility.nextPostDocType == Utility.SALE_STAGE_INVOICE ||
                                            Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT);

                // Existing document heading to shipping or ship-and-invoice, but not in edit mode.
                bool isDirectDocType = Sale.currentDocType != -1 &&
                                       (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP ||
                                        Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE) && !Sale.isEdit;
                // New order, or an existing order being edited.
                bool isOrder = (Sale.currentDocType == -1 && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER) ||
                                (Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit);
                //------check lot
                bool checkLot = Utility.temp_selectedItem.hasLot && (isConfirmDocType || isDirectDocType || isOrder && WS.LALCQTYORD);
                // The save logic lives on the sibling EditItem tab of the parent TabbedPage, so
                // this page must be hosted in one.
                var getEditItem = ((TabbedPage)Parent).Children.Where(a => (a is EditItem));
                progress.On();
                // Lot quantities must add up to quantity × convertFactor; on a mismatch the user
                // can jump to the third tab to finish lots or continue saving.
                if (checkLot && (Utility.temp_selectedItem.lotTotal != Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.convertFactor))
                {
                    if (await DisplayAlert(StringResources.prompt_message, StringResources.prompt_Lot_notFinished, StringResources.prompt_ok, StringResources.prompt_no))
                    {
                        ((TabbedPage)Parent).CurrentPage = ((TabbedPage)Parent).Children[2];
                        progress.Off();
                        return;
                    }
                    else
                    {
                        if (getEditItem.Any())
                        {
                            await ((EditItem)getEditItem.First()).SaveThisPage();
                        }
                        progress.Off();
                    }
                }
                if (getEditItem.Any())
                {
                    await ((EditItem)getEditItem.First()).SaveThisPage();
                }
                progress.Off();
            }
            else
            {
                await Navigation.PopAsync();
            }
        }

        async void ClearButtonClicked(object sender, EventArgs ev)
        {
            if ((await DisplayAlert(StringResources.prompt_warn, StringResources.prompt_clearSerial, StringResources.prompt_yes, StringResources.prompt_no)))
            {
                // Each serial is released from the assigned cache before the list is discarded, so
                // other rows can pick those serials again.
                foreach (string delItem in Utility.temp_selectedItem.serialNo)
                {
                    Utility.ClearSpecificSerial(delItem, Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location);
                }

                Utility.temp_selectedItem.serialNo = new List<string>();

                SerialListView.ItemsSource = new ObservableCollection<SelectString<string>>();
                SerialCollect = new ObservableCollection<SelectString<string>>();
                SerialListView.ItemsSource = SerialCollect;

                // Enabled directly here, then RefreshEntryButton below reapplies disableEdit and
                // the quantity limit.
                Serial.IsEnabled = true;
                Add_Button.IsEnabled = true;
                SelectSerial.IsEnabled = true;
                SerialListView.SelectedItem = null;
            }
            // Selection is reset whether or not the user confirmed the clear.
            tempSelectList = new List<string>();
            ClearSelected();
            RefreshEntryButton();
            UpdateQtyLabel();
            await VEHelper.SetFocus(Serial);
        }

        async void Delete_Button_Clicked(object sender, EventArgs e)
        {
            // Deletion works on tapped rows only, so nothing happens without at least one
            // highlighted serial.
            if (tempSelectList.Count == 0)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.msg_noSerialnoSelect, StringResources.prompt_ok);
                return;
            }
            if ((await DisplayAlert(StringResources.prompt_warn, StringResources.msg_confirmDeleteSerial, StringResources.prompt_yes, StringResources.prompt_no)))
            {
                // Each tapped serial is released from the cache and removed from serialNo, then
                // the list is rebuilt from what remains.
                foreach (string delItem in tempSelectList)
                {
                    Utility.ClearSpecificSerial(delItem, Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location);
                    Utility.temp_selectedItem.serialNo.Remove(delItem);
                }
                SerialCollect = new ObservableCollection<SelectString<string>>();
                foreach (string temp in Utility.temp_selectedItem.serialNo)
                {
                    SerialCollect.Add(new SelectString<string>() { AnItem = temp });
                }

                SerialListView.ItemsSource = new ObservableCollection<SelectString<string>>();
                SerialListView.ItemsSource = SerialCollect;
                SerialListView.SelectedItem = null;
                Serial.IsEnabled = true;
                Add_Button.IsEnabled = true;
                SelectSerial.IsEnabled = true;
            }
            ClearSelected();
            RefreshEntryButton();
            UpdateQtyLabel();
            await VEHelper.SetFocus(Serial);
        }

        protected override bool OnBackButtonPressed()
        {
            // Routes the hardware back button through the cancel confirmation; returning true
            // stops the default pop, so the page leaves only if the user confirms.
            CANCEL_Button_Clicked(null, null);
            return true;
        }

        async void CANCEL_Button_Clicked(object sender, EventArgs e)
        {
            // Treats saleItemCollection[selectedIndex] as the saved state: cache entries for the
            // working serials and lots are released, then those of the saved entry are re-added.
            if ((await DisplayAlert(StringResources.prompt_warn, StringResources.prompt_cancelEdit, StringResources.prompt_yes, StringResources.prompt_no)))
            {
                //---get back  origin serial
                foreach (string delItem in Utility.temp_selectedItem.serialNo)
                {
                    Utility.ClearSpecificSerial(delItem, Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location);
                }
                //---save selected items to cache
                foreach (string x in Utility.saleItemCollection[selectedIndex].serialNo)
                {
                    Utility.AddToSerialAssignedCacheDictionary(x, Utility.saleItemCollection[selectedIndex].itemNo, Utility.saleItemCollection[selectedIndex].location);
                }

                //---get back origin lot
                foreach (LotItem delLotItem in Utility.temp_selectedItem.lotNo)
                {
                    // Lots are released with their quantities, matching how they were recorded in
                    // the lot cache.
                    Utility.ClearSpecificLot(
                                            Utility.temp_selectedItem.itemNo
                                            , Utility.temp_selectedItem.location
                                            , delLotItem.lot
                                            , delLotItem.quantity);
                }
                //-----save selected items to cache
                foreach (LotItem lotItem in Utility.saleItemCollection[selectedIndex].lotNo)
                {
                    // This cache call takes lot, location, quantity and then itemNo, an argument
                    // order different from the serial cache call.
                    Utility.AddTolotAssignedCacheDictionary(lotItem.lot, Utility.saleItemCollection[selectedIndex].location, lotItem.quantity, Utility.saleItemCollection[selectedIndex].itemNo);
                }

                await Navigation.PopAsync();
            }
        }

        void CameraItemButtonClicked(object sender, EventArgs e)
        {
            // Turns the scanner's IsAccel option on before each scan.
            scanner.IsAccelOn = true;
            scanner.Scan();
        }

        async void Scanner_ScanResult(object sender, ScannerEventArgs e)
        {
            ScannedData result = new ScannedData(e.Result);
            string resultText = result.Data;

            // A readable scan is placed in the entry and sent through the same AddSerial checks as
            // typed input.
            if (resultText != null)
            {
                Serial.Text = resultText;
                AddSerial(null, null);
            }
            else await DisplayAlert(StringResources.prompt_error, StringResources.err_scanFailed_serialNo, StringResources.prompt_ok);
        }

        /// <summary>
        /// Public so that code outside this page can re-run the limit and label update after
        /// quantity or convertFactor change.
        /// </summary>
        public void UpdateQtyFromEditItem()
        {
            RefreshEntryButton();
            UpdateQtyLabel();
        }

        async void SelectSerialClick(object sender, EventArgs e)
        {
            // Any serials chosen there are picked up by OnAppearing when this page returns.
            await Navigation.PushAsync(new Serial_Select_Page());
        }

        private void SerialListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Native list selection is cancelled at once; selection is tracked through
            // OnGridClicked and GridColor instead.
            SerialListView.SelectedItem = null;
        }

        void OnGridClicked(object sender, EventArgs e)
        {
            //it is temporary solution to avoid clicking grid together with delete button
            progress.On();
            // The tapped grid's BindingContext is the row's SelectString, which gives the serial
            // in AnItem.
            var grid = (Grid)sender;
            var selectedItems = new SalesAnywhere.ViewModel.SelectString<String>();
            selectedItems = (SalesAnywhere.ViewModel.SelectString<String>)(grid.BindingContext);
            // Tapping toggles: an unselected serial is highlighted and added to tempSelectList,
            // and a selected one is unhighlighted and removed, so tapping "A" twice leaves nothing
            // selected.
            if (tempSelectList.Where(a => a.Equals(selectedItems.AnItem)).ToList().Count == 0)
            {
                // The row is found by matching AnItem, so the highlight lands on the first row
                // holding that serial.
                var addTemp = SerialCollect.IndexOf(
                                                SerialCollect.Where(a => a.AnItem.Equals(selectedItems.AnItem)).FirstOrDefault()
                                                );
                if (addTemp >= 0)
                {
                    SerialCollect[addTemp].GridColor = selectedGridColor;
                }
                tempSelectList.Add(SerialCollect[addTemp].AnItem);
            }
            else
            {
                var tt = SerialCollect.IndexOf(
                       SerialCollect.Where(a => a.AnItem.Equals(selectedItems.AnItem)).FirstOrDefault()
                       );
                if (tt >= 0)
                {
                    SerialCollect[tt].GridColor = Color.Transparent;
                    // Removes one matching entry from tempSelectList, keeping it aligned with the
                    // highlighted rows.
                    var kk = tempSelectList.IndexOf(tempSelectList.Where(x => x.Equals(SerialCollect[tt].AnItem)).FirstOrDefault());
                    tempSelectList.RemoveAt(kk);
                }
            }
            SerialListView.SelectedItem = null;
            progress.Off();
        }

        async void Restore_Button_Clicked(object sender, EventArgs e)
        {
            progress.On();
            try
            {
            // Restore needs the current availability, so the web list is fetched and filtered just
            // as in AddSerial.
            List<SerialItem> SerialListWeb = await WS.CheckSerialList(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, WS.currentCompanyName, WS.currentDBID);
            var AvailableSerial = Utility.CheckSerialVaildList(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, SerialListWeb, Utility.temp_selectedItem);
            // Keeps only original serials this item does not already hold; with originals {A,B,C}
            // and current {A,D}, foo becomes {B,C}, and only those must still be available.
            var foo = new List<SerialItem>(Utility.temp_selectedItem.originSerialInfo);
            foreach (string serial in Utility.temp_selectedItem.serialNo)
            {
                if (foo.Where(x => x.Serial == serial).Count() > 0)
                {
                    foo.Remove(foo.Where(x => x.Serial == serial).First());
                }
            }
            bool isAllSerialStillAvailable = true;
            foreach (SerialItem serial in foo)
            {
                // One unavailable original serial is enough to refuse the whole restore.
                if (AvailableSerial.Where(x => x.Serial == serial.Serial).Count() == 0)
                {
                    isAllSerialStillAvailable = false;
                    break;
                }
            }

            if (isAllSerialStillAvailable)
            {
                // The current serials are released from the cache before the original set is
                // assigned and re-cached in their place.
                foreach (string delItem in Utility.temp_selectedItem.serialNo)
                {
                    Utility.ClearSpecificSerial(delItem, Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location);
                }

                Utility.temp_selectedItem.serialNo = new List<string>();
                tempSelectList = new List<string>();

                foreach (SerialItem originItem in Utility.temp_selectedItem.originSerialInfo)
                {
                    Utility.AddToSerialAssignedCacheDictionary(originItem.Serial, Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location);
                    Utility.temp_selectedItem.serialNo.Add(originItem.Serial);
                }

                // Called directly to rebuild the list, highlight, buttons and count label from the
                // restored serialNo.
                OnAppearing();
            }
            else
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_otherRowsAssignedTheSerialOfThisOriginalReserved, StringResources.prompt_ok);
            }
            }
            catch (Exception ex)
            {
                // Turned off before the alert so the overlay does not cover it; the Off after the
                // try runs as well.
                progress.Off();
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            progress.Off();
        }

        private void ClearSelected()
        {
            // ToList takes a snapshot of the highlighted rows before their GridColor is changed
            // inside the loop.
            foreach (var selected in SerialCollect.Where(a => a.GridColor == selectedGridColor).ToList())
            {
                var searT = SerialCollect.IndexOf(
                    SerialCollect.Where(a => a.AnItem.Equals(selected.AnItem)).First()
                    );
                if (searT >= 0)
                {
                    SerialCollect[searT].GridColor = Color.Transparent;
                }
            }
            // Reset together with the highlights so both selection records stay empty at the same
            // time.
            tempSelectList = new List<string>();
        }
    }
}
