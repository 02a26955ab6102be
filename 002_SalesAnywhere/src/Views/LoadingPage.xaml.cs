/*
 * Shows a progress indicator from construction until the page disappears, then turns it off and
 * drops the page from navigation.
 */
using SalesAnywhere.Model.Functional;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPage : ContentPage
    {
        private ProgressHelper progress;
        public LoadingPage()
        {
            InitializeComponent();
            progress = new ProgressHelper(this);
            progress.On();
        }
        protected override void OnDisappearing(){
            base.OnDisappearing();
            progress.Off();
            // Removing itself from the navigation stack keeps back navigation from returning to
            // this page.
            Navigation.RemovePage(this);
        }
    }
}
