/*
 * Shows a popup listing the Bluetooth devices reported by the platform's IBlueToothService and
 * passes the chosen one back to whatever opened it. When an item is selected, the handler checks
 * the page at the top of the navigation stack, which is the page under the popup. For a
 * LoggedInSettingsPage or CustomerItem it calls that page's callback with the item's text. For a
 * PosPage it calls the PosPrintSendPopup just below this popup instead. It then closes itself. The
 * CustomerItem and PosPage paths also save the "use printer without asking" checkbox.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Interface;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Views.OE;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BTPrinterDetail : Rg.Plugins.Popup.Pages.PopupPage
    {
        BluetoothPrinter bluetoothPrinter;
        IBlueToothService _blueToothService;
        ProgressHelper progress;
        /// <summary>
        /// Set only by the two-argument constructor.
        /// </summary>
        private byte[] DocBytes;

        /// <summary>
        /// Unlike the other constructor, this one does not load the saved checkbox preference, so
        /// the checkbox keeps its markup state.
        /// </summary>
        public BTPrinterDetail(BluetoothPrinter BTPrinter , byte[] docBytes)
        {
            InitializeComponent();
            this.bluetoothPrinter = BTPrinter;
            progress = new ProgressHelper(this);

            
            _blueToothService = DependencyService.Get<IBlueToothService>();

            
            // The ToString text of these list items is what DeviceIsChosen hands to the callbacks.
            this.DeviceList.ItemsSource = DependencyService.Get<IBlueToothService>().GetDeviceList();
            NavigationPage.SetHasNavigationBar(this, false);
            DocBytes = docBytes;
        }
        public BTPrinterDetail(BluetoothPrinter BTPrinter)
        {
            InitializeComponent();
            this.bluetoothPrinter = BTPrinter;
            progress = new ProgressHelper(this);


            _blueToothService = DependencyService.Get<IBlueToothService>();


            this.DeviceList.ItemsSource = DependencyService.Get<IBlueToothService>().GetDeviceList();
            NavigationPage.SetHasNavigationBar(this, false);
            // Shows the stored preference, which DeviceIsChosen writes back when a device is
            // picked from a CustomerItem or PosPage.
            this.UsePrinterWithoutAsking.IsChecked = PropertyHelper.GetUsePrinterWithoutAskingProperties();
        }
        private async void DeviceIsChosen(object sender, SelectedItemChangedEventArgs e)
        {

            try
            {
                if (this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 1] is LoggedInSettingsPage)
                {
                    (this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 1] as LoggedInSettingsPage).BluetoothPrinterSetupCallBack(e.SelectedItem.ToString());
                    // On the settings path the checkbox value is not saved.
                    await PopupNavigation.Instance.PopAsync(true);
                }
                else if (this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 1] is OE.CustomerItem)
                {
                    (this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 1] as OE.CustomerItem).BluetoothPrinterSetupCallBack(e.SelectedItem.ToString());

                    PropertyHelper.UpdateUsePrinterWithoutAskingProperties(UsePrinterWithoutAsking.IsChecked);
                    await PopupNavigation.Instance.PopAsync(true);
                }
                else if (this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 1] is PosPage)
                {
                    (PopupNavigation.Instance.PopupStack[PopupNavigation.Instance.PopupStack.Count - 2] as OE.PosPrintSendPopup).BluetoothPrinterSetupCallBack(e.SelectedItem.ToString());

                    // Count - 2 is the popup directly beneath this one, which is on top of the
                    // popup stack.
                    PropertyHelper.UpdateUsePrinterWithoutAskingProperties(UsePrinterWithoutAsking.IsChecked);
                    await PopupNavigation.Instance.PopAsync(true);
                }
            }
            catch (Exception)
            { 
            
            }
        }
        private async void butCancel_Clicked(object sender, EventArgs e)
        {

           

            // Closes without calling any callback or saving the checkbox.
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
