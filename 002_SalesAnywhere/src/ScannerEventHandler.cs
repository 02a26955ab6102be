/*
 * Delegate type for scanner event handlers that receive ScannerEventArgs.
 */
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;

namespace SalesAnywhere
{
    public delegate void ScannerEventHandler(object sender, ScannerEventArgs e);
}
