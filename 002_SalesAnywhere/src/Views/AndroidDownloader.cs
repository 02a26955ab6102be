/*
 * Declares an internal class with no fields and an empty constructor, so creating an instance has
 * no effect.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLiteNetExtensions;
using System.Web.Services;
using System.Runtime;
using SQLite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MonkeyCache.FileStore;
using SalesAnywhere.Object;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace SalesAnywhere.Views
{
	internal class AndroidDownloader
    {

        public AndroidDownloader()
        {

        }

    }

}
