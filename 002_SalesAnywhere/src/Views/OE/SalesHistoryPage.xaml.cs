/*
 * Sends one MessagingCenter message allowing landscape and portrait when the page appears and
 * another preventing landscape when it disappears, so orientation is widened only while this page
 * is shown.
 */
using SalesAnywhere.Model.Functional;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesHistoryPage : ContentPage
    {
        public ProgressHelper progress;

        public SalesHistoryPage()
        {
            InitializeComponent();
            // Created after InitializeComponent, passing this page as the helper's owner.
            progress = new ProgressHelper(this);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Send<SalesHistoryPage>(this, "preventLandScape");
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            MessagingCenter.Send<SalesHistoryPage>(this, "allowLandScapePortrait"); ;
        }
    }
}
