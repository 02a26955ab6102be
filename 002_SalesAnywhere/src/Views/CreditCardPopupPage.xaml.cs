/*
 * Hosts a payment redirect in a web view, or opens directly on a success result. When navigation
 * reaches a URL containing PaymentReturnPage, the handler reads the payment_intent and
 * client_secret query values, fetches that PaymentIntent through Stripe, hides the web view and
 * shows a success or failure panel. The close button pops the popup and notifies the given
 * CreditCardPage only when the success image is visible.
 */
using Rg.Plugins.Popup.Services;
using Stripe;
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CreditCardPopupPage : Rg.Plugins.Popup.Pages.PopupPage, INotifyPropertyChanged
	{
		private string ReturnErrorMessage;
		private string paymentIntentId;

		private CreditCardPage creditCardPage;

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		public CreditCardPopupPage(string redirectUrl, CreditCardPage page)
		{
			InitializeComponent();
			creditCardPage = page;
			this.webView.Source = redirectUrl;
		}

		/// <summary>
		/// Opens already in the success state, so closing it calls PaymentSuccessful.
		/// </summary>
		public CreditCardPopupPage(CreditCardPage page)
		{
			InitializeComponent();
			creditCardPage = page;

			this.ShowResult.IsVisible = true;
			this.paymentSuccessImage.IsVisible = true;
			this.PaymentStatus.Text = StringResources.lbl_paymentSuccessful;

			this.webView.IsVisible = false;
		}

		private void webView_Navigated(object sender, WebNavigatedEventArgs e)
		{
			//payment request is with redirect_status with result success or canceled always redirects to PaymentReturnPage
			if (e.Url.Contains("PaymentReturnPage"))
			{
				PaymentIntentService service = new PaymentIntentService();

				//parse PaymentIntent ID and client secret from the return URL query string
				paymentIntentId = e.Url.Split(new[] { "payment_intent=" }, StringSplitOptions.None)[1].Split(new[] { "&" }, StringSplitOptions.None)[0];
				PaymentIntentGetOptions getOptions = new PaymentIntentGetOptions();
				getOptions.ClientSecret = e.Url.Split(new[] { "client_secret=" }, StringSplitOptions.None)[1].Split(new[] { "&" }, StringSplitOptions.None)[0];

				PaymentIntent paymentIntent = null;
				string lookupError = null;
				// A failed lookup leaves paymentIntent null, so the failure branch shows the
				// exception message.
				try
				{
					paymentIntent = service.Get(paymentIntentId, getOptions);
				}
				catch (Exception ex)
				{
					lookupError = ex.Message;
				}

				this.webView.IsVisible = false;
				if (paymentIntent != null && paymentIntent.Status == "succeeded")
				{
					this.paymentSuccessImage.IsVisible = true;
					this.PaymentStatus.Text = StringResources.lbl_paymentSuccessful;
				}
				else
				{
					var lastError = paymentIntent?.LastPaymentError;
					// When the lookup failed, the text is the lookup's exception message.
					ReturnErrorMessage = lookupError ?? (lastError?.Message + "\nError code: " + lastError?.Code);
					this.UnsuccessfulMessage.Text = ReturnErrorMessage;
					this.UnsuccessfulMessage.IsVisible = true;
					this.paymentFailImage.IsVisible = true;
					this.PaymentStatus.Text = StringResources.lbl_paymentUnsuccessful;
				}

				this.ShowResult.IsVisible = true;
			}
		}

		private async void Button_Clicked(object sender, EventArgs e)
		{
			await PopupNavigation.Instance.PopAsync();
			// The success image's visibility is the only record of the outcome.
			if (paymentSuccessImage.IsVisible)
			{
				await creditCardPage.PaymentSuccessful();
			}
		}
	}
}
