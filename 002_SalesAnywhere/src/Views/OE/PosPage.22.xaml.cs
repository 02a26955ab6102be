using SalesAnywhere.Control;
using SalesAnywhere.Object;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : CustContentPage
    {
    }
}
