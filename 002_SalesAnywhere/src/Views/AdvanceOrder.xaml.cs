/*
 * Code-behind for a content page whose only work is loading the layout declared in its XAML when
 * the page is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;
using SQLiteNetExtensions.Extensions;
using Rg.Plugins.Popup.Pages;
using SQLite;
using System.Net.Http;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json;
using MonkeyCache.FileStore;
using FFImageLoading.Forms;
using Xamarin.Forms.PlatformConfiguration.TizenSpecific;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.PlatformConfiguration;
using Plugin.DeviceSensors;
using DLToolkit.Forms.Controls;
using Xamarin.Essentials;

namespace SalesAnywhere.Views
{
    public partial class AdvanceOrder : ContentPage
	{
		public AdvanceOrder ()
		{
			// This builds the controls from the page's XAML, and it has to run before any code
			// uses those named elements.
			InitializeComponent ();
		}
	}
}
