/*
 * Lists the names of paired Bluetooth devices and sends a byte buffer to one of them over an
 * RFCOMM socket. Print checks for an adapter, checks that Bluetooth is on and finds the device by
 * name, throwing a plain Exception at the first check that fails. It then runs the blocking
 * connect and write on the thread pool and appends a fixed three-byte trailer three times after
 * the payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth;
using SalesAnywhere.Interface;
using Java.Util;

namespace SalesAnywhere.Droid.Platform
{
    public class AndroidBlueToothService : IBlueToothService
    {
        public IList<String> GetDeviceList()
        {
            using (BluetoothAdapter bluetoothAdapter = BluetoothAdapter.DefaultAdapter)
            {
                // Returns null when the device has no Bluetooth adapter, and a list of names,
                // possibly with repeats, otherwise.
                return bluetoothAdapter?.BondedDevices.Select(i => i.Name).ToList();
            }
        }

        public async Task Print(String deviceName, Byte[] buffer)
        {

            using (BluetoothAdapter bluetoothAdapter = BluetoothAdapter.DefaultAdapter)
            {
                if (bluetoothAdapter == null)
                {
                    throw new Exception("No default adapter");
                }

                if (!bluetoothAdapter.IsEnabled)
                {
                    throw new Exception("Bluetooth not enabled");
                }
                // Names are compared exactly and case-sensitively; if two paired devices share a
                // name, the first one enumerated is used.
                var device = bluetoothAdapter?.BondedDevices.Where(bd => bd?.Name == deviceName).FirstOrDefault();
                
                if (device == null)
                {
                    throw new Exception(deviceName + " device not found.");
                }
                // Connect and Write block, so they run on a pool thread, and any exception inside
                // reaches the caller through the await.
                await Task.Run(() =>
                {
                    try
                    {
                        // This UUID is the standard Serial Port Profile service UUID.
                        using (var socket = device?.CreateRfcommSocketToServiceRecord(UUID.FromString("00001101-0000-1000-8000-00805f9b34fb")))
                        {
                            socket?.Connect();
                            var stream = socket?.OutputStream;
                            stream.Write(buffer, 0, buffer.Length);

                            // After the payload, the endBytes trailer is sent three times before
                            // the stream is flushed and closed.
                            stream.Write(endBytes, 0, endBytes.Length);
                            stream.Write(endBytes, 0, endBytes.Length);
                            stream.Write(endBytes, 0, endBytes.Length);

                            stream.Flush();
                            stream.Close();
                            socket.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                });
            }
        }

        /// <summary>
        /// A fixed trailer written after every print buffer.
        /// </summary>
        private Byte[] endBytes = new Byte[]
        {
            27, 100, 2
        };

    }
}
