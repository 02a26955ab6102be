using SalesAnywhere.Control;
using SalesAnywhere.Object;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PosPage : CustContentPage
    {
    }
}
