// Stand-in for Android.Bluetooth: one paired printer, "BT-Printer". What is written to its socket is
// appended, as raw bytes, to bluetooth.out in the stand-in's data folder.
using System.Collections.Generic;

namespace Android.Bluetooth
{
    public sealed partial class BluetoothAdapter : Java.Lang.Object
    {
        public static BluetoothAdapter DefaultAdapter => new BluetoothAdapter();
        /// <summary>
        /// IsEnabled is fixed at true in this stub, while Android reports whether Bluetooth is
        /// actually switched on.
        /// </summary>
        public bool IsEnabled => true;
        public ICollection<BluetoothDevice> BondedDevices => new List<BluetoothDevice> { new BluetoothDevice("BT-Printer") };
    }

    public sealed partial class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(string name) { Name = name; }
        public string Name { get; }
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket();
    }

    public sealed partial class BluetoothSocket : Java.Lang.Object
    {
        System.IO.Stream stream;

        public void Connect()
        {
            stream = new System.IO.FileStream(System.IO.Path.Combine(StandInData.Folder, "bluetooth.out"),
                System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read);
        }

        public System.IO.Stream OutputStream => stream;

        public void Close() => stream?.Dispose();

        protected override void Dispose(bool disposing) => Close();
    }
}
