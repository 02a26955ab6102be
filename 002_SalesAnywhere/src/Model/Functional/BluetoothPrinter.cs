/*
 * Lists the Bluetooth devices reported by the platform's IBlueToothService and sends text or raw
 * bytes to the device named in SelectedDevice. The list is filled once in the constructor. Every
 * print call passes the current SelectedDevice to the service unchanged.
 */
using Xamarin.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SalesAnywhere.Interface;
using System;
using System.Threading.Tasks;

namespace SalesAnywhere.Model.Functional
{
    public class BluetoothPrinter
    {
        private readonly IBlueToothService bluetoothService;
        private IList<string> deviceList;
        private string selectedDevice;

        public IList<string> DeviceList
        {
            get
            {
                // Created on first read, and again after null is assigned, so this getter never
                // returns null.
                if (deviceList == null)
                {
                    this.deviceList = new ObservableCollection<string>();
                }
                return deviceList;
            }
            set
            {
                deviceList = value;
            }
        }

        public string SelectedDevice
        {
            get
            {
                return this.selectedDevice;
            }
            set
            {
                this.selectedDevice = value;
            }
        }


        public BluetoothPrinter()
        {
            bluetoothService = DependencyService.Get<IBlueToothService>();
            BindDeviceList();
        }

        private void BindDeviceList()
        {
            var devices = bluetoothService.GetDeviceList();
            // Clears and refills the same collection instead of replacing it, so anything already
            // holding the list sees the new devices.
            DeviceList.Clear();
            foreach (var device in devices)
            {
                DeviceList.Add(device);
            }
        }

        public async Task Print(string text)
        {
            // The text is encoded as UTF-8 before it is sent.
            await bluetoothService.Print(selectedDevice, System.Text.Encoding.UTF8.GetBytes(text));
        }

        public async Task Print(byte[] data)
        {
            await bluetoothService.Print(selectedDevice, data);
        }
    }
}
