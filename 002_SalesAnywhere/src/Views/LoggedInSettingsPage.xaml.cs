/*
 * Runs the settings page for a logged-in user, covering tax options and how receipts reach a
 * printer. The constructor fills the static printer-type lists, then uses the web-service version
 * to choose which printer controls to show. It also loads each stored setting into its control.
 * Event handlers write every change straight back through PropertyHelper, so nothing needs saving
 * when the page closes. Wi-Fi printers can be checked with a short TCP connect, and on Android a
 * popup lists paired Bluetooth devices to pick from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Model.Functional;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoggedInSettingsPage : ContentPage
    {
        /// <summary>
        /// One entry in the printer-connection picker, holding the localized label that the
        /// handlers compare against.
        /// </summary>
        public class Printer
        {
            public string Type { get; set; }
        }

        /// <summary>
        /// Shared lists of connection choices. The arrays are filled by the page constructor each
        /// time it runs, and the getters return a new List copy on every read.
        /// </summary>
        public static class Printers
        {
            public static Printer[] printerList;
            public static Printer[] mobilePrinterList;


            public static List<Printer> PrinterList
            {
                get
                {
                    return printerList.ToList();
                }
            }

            /// <summary>
            /// Offers Wi-Fi at index 0 and Bluetooth at index 1, and the constructor's index
            /// choices depend on that order.
            /// </summary>
            public static List<Printer> MobilePrinterList
            {
                get
                {
                    return mobilePrinterList.ToList();
                }
            }
        }

        public LoggedInSettingsPage()
        {
            InitializeComponent();

            Printers.printerList = new Printer[] {
                        new Printer
                        {
                            Type = StringResources.lbl_WifiorEthernet
                        }
            };
            Printers.mobilePrinterList = new Printer[]
            {
                        new Printer
                        {
                            Type = StringResources.lbl_WifiorEthernet
                        },
                        new Printer
                        {
                            Type = StringResources.lbl_BlueTooth
                        }
            };

            string currentVer = Utility.currentVersion;

            // A result of zero or more means the current version is at or above the Wi-Fi printer
            // version, so the connection picker stays visible. Below it, the picker is hidden and
            // only the Bluetooth input is shown, and on non-Android platforms the Bluetooth
            // section is also hidden.
            if (Utility.CompareWebServiceVer(currentVer, WS.VerForWifiPrinter) >= 0)
            {
                this.BluetoothSetting.IsVisible = true;
            }
            else
            {
                this.BluetoothSetting.IsVisible = Device.RuntimePlatform == Device.Android;
                this.PrinterConnection.IsVisible = false;  
                this.BlueToothInput.IsVisible = true;
                this.UsePrinterWithoutAskingDisplay.IsVisible = true;
            }

            AutoCalcTax.IsChecked = PropertyHelper.GetAutoCalcTaxProperties();
            PromptTaxAlert.IsChecked = PropertyHelper.GetPromptTaxAlertProperties();

            // The button text is replaced only when a non-blank printer name is stored, so
            // otherwise the label from XAML stays.
            if (!string.IsNullOrWhiteSpace(PropertyHelper.GetBluetoothPrinterProperties()))
            {
                SelectPrinterButton.Text = PropertyHelper.GetBluetoothPrinterProperties();
            }
            UsePrinterWithoutAsking.IsChecked = PropertyHelper.GetUsePrinterWithoutAskingProperties();
          

            // The same version test as above, now deciding whether the stored Wi-Fi address and
            // the saved connection choice are loaded.
            if (Utility.CompareWebServiceVer(currentVer, WS.VerForWifiPrinter) >= 0)
            {
                if (!string.IsNullOrWhiteSpace(PropertyHelper.GetWifiPrinterIPProperties()))
                {
                    IPInput.Text = PropertyHelper.GetWifiPrinterIPProperties();
                }
                if (!string.IsNullOrWhiteSpace(PropertyHelper.GetWifiPrinterPortProperties()))
                {
                    PortInput.Text = PropertyHelper.GetWifiPrinterPortProperties();
                }

                // Android gets both Wi-Fi and Bluetooth choices, and other platforms get only
                // Wi-Fi.
                PrinterConnection.ItemsSource = Device.RuntimePlatform == Device.Android ? Printers.MobilePrinterList : Printers.PrinterList;

                if (!string.IsNullOrWhiteSpace(PropertyHelper.GetSelectPrinterConnection()))
                {
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        // Any stored value other than the Wi-Fi label selects index 1, the
                        // Bluetooth entry.
                        if (PropertyHelper.GetSelectPrinterConnection() == StringResources.lbl_WifiorEthernet)
                        {
                            PrinterConnection.SelectedIndex = 0;
                        }
                        else
                        {
                            PrinterConnection.SelectedIndex = 1;
                        }
                    }
                    else
                    {
                        // Only one choice exists here, so index 0 is selected and its text is
                        // stored, replacing whatever value was saved.
                        PrinterConnection.SelectedIndex = 0;
                        PropertyHelper.UpdateSelectPrinterConnection(PrinterConnection.Items[0]);
                    }
                }    
            }
        }

        void OnPrinterSelectedChanged(object sender, EventArgs e)
        {
            var selectedPrinter = (Printer)PrinterConnection.SelectedItem;


            // The Wi-Fi and Bluetooth inputs are toggled on their own, so each label shows exactly
            // its own section. The "use without asking" option is shown for either choice.
            if (selectedPrinter.Type == StringResources.lbl_WifiorEthernet)
            {
                this.WifiInput.IsVisible = true;
                this.WifiInputButton.IsVisible = true;
            }
            else
            {
                this.WifiInput.IsVisible = false;
                this.WifiInputButton.IsVisible = false;

            }

            if (selectedPrinter.Type == StringResources.lbl_BlueTooth)
            {
                this.BlueToothInput.IsVisible = true;
            }
            else
            {
                this.BlueToothInput.IsVisible = false;

            }
            this.UsePrinterWithoutAskingDisplay.IsVisible = true;


            // Persists the picker's text at the selected index, which the constructor later
            // compares with the Wi-Fi label.
            PropertyHelper.UpdateSelectPrinterConnection((PrinterConnection.Items[PrinterConnection.SelectedIndex]));
        }

        async void SelectPrinter(object sender, EventArgs e)
        {
            // Clears the stored Bluetooth printer before the picker popup opens, so it stays empty
            // until a device is chosen.
            PropertyHelper.UpdateBluetoothPrinterProperties(string.Empty);
            if (Device.RuntimePlatform == Device.Android)
            {
                try
                {
                    BluetoothPrinter printerConnections = new BluetoothPrinter();

                    if (printerConnections != null)
                    {
						// When no devices are found, nothing opens and no message is shown.
						if(printerConnections.DeviceList.Count > 0)
						{
							await PopupNavigation.Instance.PushAsync(new BTPrinterDetail(printerConnections), true);
						}
                        
                    }
                    else
                    {
                        throw new Exception("No default adapter");
                    }
                }
                catch (Exception ex)
                {
                    // Errors raised while listing devices are shown to the user instead of
                    // escaping the async void handler.
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
                }
            }
        }

        private async void WifiPrinterSaveClick(object sender, EventArgs e)
        {
            PropertyHelper.UpdateWifiPrinterIPProperties(IPInput.Text);
            // An empty port is stored as 9100, the same default TestPrinterClick uses.
            PropertyHelper.UpdateWifiPrinterPortProperties(!string.IsNullOrEmpty(PortInput.Text) ? PortInput.Text : "9100");
          
            await DisplayAlert(StringResources.prompt_confirm, StringResources.prompt_UpdatedPrinterSetting, StringResources.prompt_ok);
        }

        /// <summary>
        /// Stores the given printer string and shows it on the select button, so the stored value
        /// and the label match.
        /// </summary>
        public void BluetoothPrinterSetupCallBack(string printerString)
        {
            PropertyHelper.UpdateBluetoothPrinterProperties(printerString);
            SelectPrinterButton.Text = printerString;
        }

        void PromptTaxAlert_CheckedChanged(System.Object sender, Xamarin.Forms.CheckedChangedEventArgs e)
        {
            PropertyHelper.UpdatePromptTaxAlertProperties(PromptTaxAlert.IsChecked);
        }

        void UsePrinterWithoutAsking_CheckedChanged(System.Object sender, Xamarin.Forms.CheckedChangedEventArgs e)
        {
            PropertyHelper.UpdateUsePrinterWithoutAskingProperties(UsePrinterWithoutAsking.IsChecked);
        }

        async void TestPrinterClick(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(IPInput.Text))
                {
                    using (TcpClient client = new TcpClient())
                    {
                        // A port that is not a number makes int.Parse throw, and the catch below
                        // then reports the connection as not OK.
                        int port = !string.IsNullOrEmpty(PortInput.Text) ? int.Parse(PortInput.Text) : 9100;
                        // Waits at most 5000 ms for the connect. If it hasn't finished by then,
                        // Connected is still false and the failure message appears.
                        client.ConnectAsync(IPInput.Text, port).Wait(5000);

                        if (client.Connected)
                        {
                            client.Dispose();
                            await DisplayAlert(StringResources.prompt_message, StringResources.prompt_PrinterConnectionOK, StringResources.prompt_ok);
                        }
                        else
                        {
                            await DisplayAlert(StringResources.prompt_message, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);

                        }
                    }
                }
                else
                {
                    // An empty address is reported as a failed connection without any network
                    // attempt.
                    await DisplayAlert(StringResources.prompt_message, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);
                }
            }
            catch
            {
                await DisplayAlert(StringResources.prompt_message, StringResources.prompt_PrinterConnectionNotOK, StringResources.prompt_ok);
            }
        }

        void AutoCalcTax_CheckedChanged(System.Object sender, CheckedChangedEventArgs e)
        {
            PropertyHelper.UpdateAutoCalcTaxProperties(AutoCalcTax.IsChecked);
        }
    }
}
