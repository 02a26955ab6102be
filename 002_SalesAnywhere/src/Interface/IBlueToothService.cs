using System.Collections.Generic;
using System.Threading.Tasks;

namespace SalesAnywhere.Interface
{
    /// <summary>
    /// Bluetooth Service
    /// </summary>
    public interface IBlueToothService
    {
        // get the device list
        IList<string> GetDeviceList();

        // print the byte buffer to the device (async nature)   
        Task Print(string deviceName, byte[] buffer);
    }
}
