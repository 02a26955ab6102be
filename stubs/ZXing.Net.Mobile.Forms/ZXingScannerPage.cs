// Stand-in for ZXing.Net.Mobile.Forms (package not served here): the scanner page and its options. There is
// no camera: a host delivers what the camera would read with DeliverScan, which raises OnScanResult with a
// ZXing.Result (ZXing.Net) while the page is scanning.
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool TryHarder { get; set; }
        public bool AssumeGS1 { get; set; }
        public bool UseCode39ExtendedMode { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        public ZXingScannerPage(MobileBarcodeScanningOptions options)
        {
            Options = options;
        }

        public MobileBarcodeScanningOptions Options { get; }
        public bool IsScanning { get; set; }
        public bool IsAnalyzing { get; set; }

        public event ScanResultDelegate OnScanResult;

        /// <summary>What the camera would report on reading a code; false when the page is not scanning.</summary>
        public bool DeliverScan(string text, BarcodeFormat format = BarcodeFormat.QR_CODE)
        {
            if (!IsScanning)
                return false;
            OnScanResult?.Invoke(new Result(text, null, null, format));
            return true;
        }
    }
}
