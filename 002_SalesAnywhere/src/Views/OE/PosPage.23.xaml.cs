using SalesAnywhere.Object;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : SalesAnywhere.Object.CustContentPage
    {
    }
}
