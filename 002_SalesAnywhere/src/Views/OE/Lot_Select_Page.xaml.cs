/*
 * Splits the quantity of the order line held in the static Utility.temp_selectedItem across lots,
 * so that item must be set before this page is built. Each time the page appears, lot availability
 * is fetched from the web service, filtered by Utility.CheckLotVaildList and bound to the list.
 * Each lot's quantity is checked when its entry loses focus, and the running total label is
 * refreshed. AutoAssign fills lots in list order. AddLot merges the nonzero entries into the
 * item's lotNo list, its lotTotal and an assigned-lot cache, then pops the page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Lot_Select_Page : CustContentPage
    {
        /// <summary>
        /// Fractional display applies only when the web-service setting allows fractional
        /// quantities and the item is not serial-tracked. It sets whether the total label shows 4
        /// decimal places or 0.
        /// </summary>
        bool AllowFractional;

        public Lot_Select_Page()
        {
            InitializeComponent();
            AllowFractional = WS.ICALLOWFRACQTY && !Utility.temp_selectedItem.hasSerial;
            // An empty collection keeps the loops over ItemsSource working before OnAppearing
            // binds the fetched lots.
            SelectLotList.ItemsSource = new ObservableCollection<LotItem>();
            lbl_ItemNo.Text = Utility.temp_selectedItem.itemNo;

            SelectLotList.ItemSelected += LotList_ItemSelected;

            // Back navigation is routed through GoBackWarning, which pops the page without asking,
            // so entries not saved by AddLot are discarded.
            if (EnableBackButtonOverride)
            {
                CustomBackButtonAction = async () => { await GoBackWarning(); return; };
            }
        }

        private void LotList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection keeps rows from staying highlighted. Rows are edited through
            // their entries, not selected.
            SelectLotList.SelectedItem = null;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // The list is fetched again on every appearance, which replaces any quantities typed
            // earlier but not saved with AddLot.
            var checkLotList = await WS.CheckLotList(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, WS.currentCompanyName, WS.currentDBID);
            SelectLotList.ItemsSource = Utility.CheckLotVaildList(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, checkLotList, Utility.temp_selectedItem);
            refreshQty();
        }

        private async Task GoBackWarning()
        {
            await Navigation.PopAsync(true);
        }

        private void refreshQty()
        {
            // The label shows lots already saved (lotTotal) plus entries on this page, against the
            // line quantity in stocking units. For example, quantity 2, convertFactor 12, lotTotal
            // 5 and entries 3 and 4 display 12 against 24.
            double TQty = 0;
            foreach (LotItem temp_item in SelectLotList.ItemsSource)
            {
                TQty += temp_item.quantity;
            }
            if (AllowFractional)
            {
                lbl_Qty.Text = StringResources.lbl_qty + ": " + String.Format(StringResources.lbl_qty_over_total, Utility.GetFormatedQty(Utility.temp_selectedItem.lotTotal + TQty, 4), Utility.GetFormatedQty(Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.convertFactor, 4));
            }
            else
            {
                lbl_Qty.Text = StringResources.lbl_qty + ": " + String.Format(StringResources.lbl_qty_over_total, Utility.GetFormatedQty(Utility.temp_selectedItem.lotTotal + TQty, 0), Utility.GetFormatedQty(Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.convertFactor, 0));
            }
        }

        /// <summary>
        /// Checks run in this order: number format, allowed-quantity rule, sign, lot availability,
        /// then remaining line quantity. Each failure puts the row's previous quantity back into
        /// quantityFMT and returns. A blank entry becomes "0".
        /// </summary>
        async void QtyUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                if (!String.IsNullOrEmpty(((Entry)sender).Text))
                {
                    double orgQty = ((LotItem)((Entry)sender).BindingContext).quantity;
                    double temp_avail = ((LotItem)((Entry)sender).BindingContext).qtyAvail;
                    double temp_qty;
                    try
                    {
                        // Parsing uses the current culture, and any parse failure is reported as
                        // non-numeric input.
                        temp_qty = double.Parse(((Entry)sender).Text);
                    }
                    catch
                    {
                        await DisplayAlert(StringResources.prompt_error, StringResources.err_inputNotNumber, StringResources.prompt_ok);
                        ((LotItem)((Entry)sender).BindingContext).quantityFMT = orgQty.ToString();
                        return;
                    }
                    // The raw text is tested here, with the serial flag deciding both the rule and
                    // which error message is shown.
                    if (!Utility.IsAllowedQty(((Entry)sender).Text, Utility.temp_selectedItem.hasSerial))
                    {
                        if (Utility.temp_selectedItem.hasSerial)
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_qtyNotIntForSerialItem, StringResources.prompt_ok);
                        }
                        else
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_qtyNotInt, StringResources.prompt_ok);
                        }
                        ((LotItem)((Entry)sender).BindingContext).quantityFMT = orgQty.ToString();
                        return;
                    }
                    if (temp_qty < 0)
                    {
                        await DisplayAlert(StringResources.prompt_error, StringResources.err_negativeEntry, StringResources.prompt_ok);
                        ((LotItem)((Entry)sender).BindingContext).quantityFMT = orgQty.ToString();
                        return;
                    }
                    // Going above the lot's available quantity is refused unless the item allows
                    // negative stock. In that case the user must confirm the overstock warning to
                    // keep the value.
                    if (temp_qty > temp_avail)
                    {
                        if (!Utility.temp_selectedItem.AllowNegative)
                        {
                            await DisplayAlert(StringResources.prompt_error, StringResources.err_exceedQtyAvail, StringResources.prompt_ok);
                            ((LotItem)((Entry)sender).BindingContext).quantityFMT = orgQty.ToString();
                            return;
                        }
                        else
                        {
                            if (!await DisplayAlert(StringResources.prompt_warn, StringResources.warn_lot_overStock, StringResources.prompt_ok, StringResources.prompt_cancel))
                            {
                                ((LotItem)((Entry)sender).BindingContext).quantityFMT = orgQty.ToString();
                                return;
                            }
                        }
                    }
                    // Only the other rows are summed, so the edited row's old value is not counted
                    // against its new one.
                    double Assigned = 0;
                    foreach (LotItem temp_lot in SelectLotList.ItemsSource)
                    {
                        if (temp_lot != (LotItem)((Entry)sender).BindingContext)
                        {
                            Assigned += temp_lot.quantity;
                        }
                    }
                    // For example, quantity 10 with convertFactor 1, lotTotal 4 and other rows
                    // holding 3 leaves Remain 3. Entering 5 is rejected, while entering 3 is
                    // accepted.
                    double Remain = Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.convertFactor - Utility.temp_selectedItem.lotTotal - Assigned;
                    if (temp_qty > Remain)
                    {
                        await DisplayAlert(StringResources.prompt_error, StringResources.err_exceedQtyremained, StringResources.prompt_ok);
                        ((LotItem)((Entry)sender).BindingContext).quantityFMT = orgQty.ToString();
                        return;
                    }
                    else
                    {
                        ((LotItem)((Entry)sender).BindingContext).quantityFMT = temp_qty.ToString();
                        return;
                    }
                }
                ((LotItem)((Entry)sender).BindingContext).quantityFMT = "0";
            }
            finally
            {
                // The finally block runs on every early return as well, so the total label always
                // reflects the restored or accepted value.
                refreshQty();
            }
        }

        /// <summary>
        /// Only rows with a nonzero quantity are saved, and lotTotal grows by each row's quantity
        /// in either branch. For example, if lotNo already holds lot A with 2 and this page adds 3
        /// to A, the existing entry becomes 5 rather than a duplicate row being added. On an
        /// exception an error is shown and the page stays open.
        /// </summary>
        async void AddLot(object sender, EventArgs e)
        {
            try
            {
                foreach (LotItem temp_lot in SelectLotList.ItemsSource)
                {
                    if (temp_lot.quantity != 0)
                    {
                        // The cache is updated for each saved row, keyed by lot, the line's
                        // location and the item number.
                        Utility.AddTolotAssignedCacheDictionary(temp_lot.lot, Utility.temp_selectedItem.location, temp_lot.quantity, Utility.temp_selectedItem.itemNo);
                        var tempAssigned = Utility.temp_selectedItem.lotNo.Where(x => x.lot == temp_lot.lot).ToList();
                        if (tempAssigned.Count == 0)
                        {
                            Utility.temp_selectedItem.lotNo.Add(new LotItem(temp_lot.lot, temp_lot.quantity));
                            Utility.temp_selectedItem.lotTotal += temp_lot.quantity;
                        }
                        else
                        {
                            // IndexOf locates the first entry matching this lot, which is then
                            // updated in place.
                            var tempIndex = Utility.temp_selectedItem.lotNo.IndexOf(tempAssigned.FirstOrDefault());
                            var tempQty = Utility.temp_selectedItem.lotNo[tempIndex].quantity + temp_lot.quantity;
                            Utility.temp_selectedItem.lotNo[tempIndex].quantity = tempQty;
                            Utility.temp_selectedItem.lotTotal += temp_lot.quantity;
                        }
                    }
                }
                await Navigation.PopAsync();
            }
            catch (Exception er)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(er), StringResources.prompt_ok);
            }
        }
        /// <summary>
        /// Every entry is cleared, then lots are filled greedily in list order from the quantity
        /// not yet covered by lotTotal. For example, Remain 10 with lots holding 4, 3 and 8 assigns
        /// 4, 3 and 3.
        /// </summary>
        void AutoAssign(object sender, EventArgs e)
        {
            foreach (LotItem item in SelectLotList.ItemsSource)
            {
                item.quantity = 0;
            }
            double Remain = Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.convertFactor - Utility.temp_selectedItem.lotTotal;
            foreach (LotItem item in SelectLotList.ItemsSource)
            {
                // Once the need is met, the remaining lots keep the zero set above.
                if (Remain <= 0)
                {
                    break;
                }
                if (item.qtyAvail < Remain)
                {
                    item.quantity = item.qtyAvail;
                    Remain = Remain - item.qtyAvail;
                }
                else
                {
                    // This lot covers the rest, so Remain drops to 0 and the next iteration stops.
                    item.quantity = Remain;
                    Remain = Remain - item.quantity;
                }
            }
            refreshQty();
        }

        async void AutoAssignInfo_Clicked(object sender, EventArgs e)
        {
            // The help text shown depends on whether Utility.currentVersion is at or above the
            // minimum version for the alternative auto-assign behaviour kept in WS.
            if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.minVerAutoAssignLotSerialAsSage) >= 0)
            {
                await DisplayAlert(StringResources.prompt_message, StringResources.prompt_AutoAssignLotInfoAsSage, StringResources.prompt_ok);
            }
            else
            {
                await DisplayAlert(StringResources.prompt_message, StringResources.prompt_AutoAssignLotInfo, StringResources.prompt_ok);
            }
        }
    }
}
