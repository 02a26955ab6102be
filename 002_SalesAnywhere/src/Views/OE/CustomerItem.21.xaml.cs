using SalesAnywhere.Models.Services;
using SalesAnywhere.Object;
using SalesAnywhere.Source;
using SalesAnywhere.Source.Constructors;
using SalesAnywhere.Source.Controllers;
using SalesAnywhere.Source.Database;
using SalesAnywhere.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerItem : CustContentPage
    {
    }
}
