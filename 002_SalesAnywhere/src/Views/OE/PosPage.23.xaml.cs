using SalesAnywhere.ApiManagers;
using SalesAnywhere.DBHelpers;
using SalesAnywhere.Helpers;
using SalesAnywhere.Object;
using SalesAnywhere.Object.ApiRequests;
using SalesAnywhere.Object.ApiResponses;
using SalesAnywhere.Object.MergedObjects;
using SalesAnywhere.PopupPage;
using SalesAnywhere.Resources;
using SalesAnywhere.Views.Base;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PosPage : SalesAnywhere.Object.CustContentPage
    {
    }
}
