using Xamarin.Forms;

namespace SalesAnywhere.Views.OE
{
	public partial class EditItem : ContentPage
	{
	}
}
