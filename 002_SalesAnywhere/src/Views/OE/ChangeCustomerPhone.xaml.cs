/*
 * Popup page that builds its XAML layout, creates a public progress helper bound to itself, then
 * sets searchCustomerDisplayView's toGo to 7.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeCustomerPhone : PopupPage
    {
        public SalesAnywhere.Model.Functional.ProgressHelper progress;
        public ChangeCustomerPhone()
        {
            InitializeComponent();
            progress = new Model.Functional.ProgressHelper(this);
            searchCustomerDisplayView.toGo = 7;
        }

    }
}
