/*
 * Drives the accounts-receivable menu page. The constructor enables each button from a matching WS
 * flag. Each click handler shows a progress indicator, sets the shared Utility.currentType, pushes
 * the matching page, then hides the indicator. Each time the page reappears, global state is
 * re-initialised through Utility.InitGlobalFlagAndObjects.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Views.AR;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TabbedPage_AR : ContentPage
	{
		private ObservableCollection<string> locationList;
		ProgressHelper progress;
		public ObservableCollection<string> LocationList
		{
			get
			{
				return locationList;
			}
			set
			{
				// Returns early when the same collection is assigned again, so bound views get no
				// redundant LocationList change notification.
				if (Equals(LocationList, value))
					return;
				locationList = value;
				OnPropertyChanged("LocationList");
			}
		}
		public TabbedPage_AR()
		{
			this.InitializeComponent();
			progress = new ProgressHelper(this);
			progress.On();
			salesButton.IsEnabled = WS.ARINVAL;
			salesAndPaymentButton.IsEnabled = WS.ARTOTINQ;
			documentButton.IsEnabled = WS.ARINVINQ;
			DunningButton.IsEnabled = WS.OEDUNN;

            progress.Off();
		}

        private async void Sales_Button_Clicked(System.Object sender, System.EventArgs e)
        {
			progress.On();
            // The brief await lets the UI thread draw the progress indicator before the next page
            // is built.
            await Task.Delay(100);
            Utility.currentType = Utility.SALE_TYPE_AR;
			await Navigation.PushAsync(new SearchCustomer_Page(8));
			progress.Off();
		}
        private async void Document_Button_Clicked(System.Object sender, System.EventArgs e)
        {
			progress.On();
            await Task.Delay(100);
            Utility.currentType = Utility.SALE_TYPE_AR;
            await Navigation.PushAsync(new SearchInvoice());
			progress.Off();

		}


        private async void Sales_And_Payment_Inquiry_Button_Clicked(System.Object sender, System.EventArgs e)
        {
			progress.On();
            await Task.Delay(100);
            Utility.currentType = Utility.SALE_TYPE_AR;
			await Navigation.PushAsync(new SalesAndPaymentInquiry_AR());
			progress.Off();
		}

        protected override void OnAppearing()
		{
			base.OnAppearing();
            // This also runs when the user navigates back from a pushed page, so globals set by
            // the previous flow are re-initialised.
            Utility.InitGlobalFlagAndObjects();
		}

        private async void DunningButton_Clicked(System.Object sender, System.EventArgs e)
        {
			progress.On();
            await Task.Delay(0);
            Utility.currentType = Utility.SALE_TYPE_DUNNING;
            // The aging periods for the current company are stored in shared Utility state before
            // the dunning search page is pushed.
            Utility.agingPeriod = await WS.GetAgingPeriods(WS.currentCompanyName);
            await Navigation.PushAsync(new SearchCustomer_Dunning());
			progress.Off();

		}
	}
}
