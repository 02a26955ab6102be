/*
 * Popup page that builds its XAML layout, creates a progress helper bound to itself, then sets
 * posCustDisplayView's toGo to 9.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

namespace SalesAnywhere.Views.OE {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeCustomer : PopupPage {
        SalesAnywhere.Model.Functional.ProgressHelper progress;
        public ChangeCustomer() {
            InitializeComponent ();
            progress = new Model.Functional.ProgressHelper(this);
            posCustDisplayView.toGo = 9;
		}
    }
}
