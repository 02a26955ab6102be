/*
 * Lets the user pick serial numbers for the item held in Utility.temp_selectedItem. When the page
 * appears it loads that item's serials for its location through WS.CheckSerialList, filters them
 * with Utility.CheckSerialVaildList and shows them. Checkbox changes, auto-assign and the add
 * button all work on the rows' selected flags. The shown count and the enforced limit are the
 * serials already on the item plus the checked rows, set against quantity times convertFactor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Serial_Select_Page : Object.CustContentPage
    {
        public Serial_Select_Page()
        {
            InitializeComponent();

            // OnAppearing replaces this empty placeholder with the loaded list.
            SerialList.ItemsSource = new ObservableCollection<SerialItem>();
            this.lbl_ItemNo.Text = Utility.temp_selectedItem.itemNo;

            SerialList.ItemSelected += SerialList_ItemSelected;
            if (EnableBackButtonOverride)
            {
                CustomBackButtonAction = async () =>
                {
                    await GoBackWarning();
                };
            }
        }

        private void SerialList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection stops a tapped row from staying highlighted, because serials
            // are chosen with the checkboxes instead.
            SerialList.SelectedItem = null;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Auto-assign stays disabled until the loaded list is in place, so it cannot run
                // against the placeholder.
                btn_AutoAssign.IsEnabled = false;
                List<SerialItem> tempserial = await WS.CheckSerialList(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, WS.currentCompanyName, WS.currentDBID);
                // When WS.SSORTBY is 2, the date column header shows the stock date label instead.
                if(WS.SSORTBY == 2)
                {
                    lblExpiryDate.Text = StringResources.lbl_StockDate;
                }
                SerialList.ItemsSource = Utility.CheckSerialVaildList(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, tempserial, Utility.temp_selectedItem);
                refreshQty();
                btn_AutoAssign.IsEnabled = true;
            });
        }

        async Task GoBackWarning()
        {
            await Navigation.PopAsync(true);
        }

        void refreshQty()
        {
            int count = ((List<SerialItem>)SerialList.ItemsSource).Where(x => x._Selected == true).ToList().Count;
            // For example, quantity 2 with convertFactor 6 gives a limit of 12. With 3 serials
            // already assigned and 4 rows checked, the label reads 7 over 12.
            this.lbl_Qty.Text = StringResources.lbl_qty + $": {string.Format(StringResources.lbl_qty_over_total, Utility.GetFormatedQty(Utility.temp_selectedItem.serialNo.Count + count), Utility.GetFormatedQty(Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.convertFactor))}";
        }

        private async void SelectedChanged(object sender, CheckedChangedEventArgs e)
        {
            ((CheckBox)sender).CheckedChanged -= SelectedChanged;
            // The handler is detached while it runs so that unchecking the box does not re-enter
            // it. Reaching the limit exactly is allowed; only going past it is rejected. For
            // example, with a limit of 12 and 10 already assigned, checking a third row gives 13,
            // so that box is unchecked again.
            if (((List<SerialItem>)SerialList.ItemsSource).Where(x => x._Selected == true).ToList().Count + Utility.temp_selectedItem.serialNo.Count > Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.convertFactor)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_serialNoMoreThanQty, StringResources.prompt_ok);
                ((CheckBox)sender).IsChecked = false;
            }
            refreshQty();
            ((CheckBox)sender).CheckedChanged += SelectedChanged;
        }

        private async void AddSerial(object sender, EventArgs e)
        {
            try
            {
                foreach (var tempItem in ((List<SerialItem>)SerialList.ItemsSource).Where(x => x._Selected == true).ToList())
                {
                    // Each checked serial is recorded in the assigned cache under its item number
                    // and location, then appended to the item's own list.
                    Utility.AddToSerialAssignedCacheDictionary(tempItem.Serial, Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location);
                    Utility.temp_selectedItem.serialNo.Add(tempItem.Serial);
                }

                // The page closes only after every checked serial has been added. On an exception
                // it stays open and shows the error.
                await Navigation.PopAsync();
                return;
            }
            catch (Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
        }

        private void AutoAssign(object sender, EventArgs e)
        {
            // All marks are cleared first, so auto-assign replaces any manual picks instead of
            // adding to them.
            foreach (SerialItem serial in SerialList.ItemsSource)
                serial.Selected = false;

            // The remaining count is the limit minus the serials already assigned, for example 12
            // - 3 = 9. The first 9 rows in list order are then checked, and none are checked if
            // the result is zero or less.
            double qty = Utility.temp_selectedItem.quantity * Utility.temp_selectedItem.convertFactor - Utility.temp_selectedItem.serialNo.Count;
            foreach (SerialItem serial in SerialList.ItemsSource)
            {
                if (qty > 0)
                {
                    serial.Selected = true;
                    qty--;
                }
                else
                    break;
            }
            refreshQty();
        }

        private async void AutoAssignInfo_Clicked(object sender, EventArgs e)
        {
            await DisplayAlert(StringResources.prompt_message, StringResources.prompt_AutoAssignSerialInfoSage, StringResources.prompt_ok);
        }

    }
}
