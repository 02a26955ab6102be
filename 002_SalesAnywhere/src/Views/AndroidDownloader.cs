using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLiteNetExtensions;
using System.Web.Services;
using System.Runtime;
using SalesAnywhere.Controls;
using SalesAnywhere.ViewModels;
using SalesAnywhere.Data;
using SQLite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MonkeyCache.FileStore;
using SalesAnywhere.Object;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Emit.SalesAnywhere.Object;

namespace SalesAnywhere.Views
{
	/// <summary>
	/// Holds no state or members; constructing it has no effect.
	/// </summary>
	internal class AndroidDownloader
    {

        public AndroidDownloader()
        {

        }

    }

}
