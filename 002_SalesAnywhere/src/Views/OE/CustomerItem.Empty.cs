using SalesAnywhere.Object;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class CustomerItem : CustContentPage
    {
    }
}
