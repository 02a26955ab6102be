/*
 * Shows a popup credit card form for one payment and charges the card through Stripe, using a
 * payment intent created before the page opens. The constructor keeps the intent id, client secret
 * and publishable key, and subscribes to the POS page's Appearing event. The card number comes
 * from typing or from a platform card scanner, which CreditCardCaptured reads on appearing and on
 * callbacks. Pressing pay creates a card source with the publishable key and confirms the intent
 * with it. On success, PaymentSuccessful notifies the PaymentPage, detaches the Appearing handler
 * and closes the popup.
 */
using SalesAnywhere.Control;
using SalesAnywhere.Converters;
using SalesAnywhere.Interface;
using SalesAnywhere.Model.Functional;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Services;
using Stripe;
using System;
using System.ComponentModel;

using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Pages;
using SalesAnywhere.ViewModel;

namespace SalesAnywhere.Views
{
    [DesignTimeVisible(false)]
    public partial class CreditCardPage : PopupPage, ICardServiceCallback
    {

        /// <summary>
        /// The intent id and client secret are only used to confirm the intent, and Pk becomes the
        /// Stripe API key before the card source is created.
        /// </summary>
        private string IntentId;
        private string ClientSecret;
        private string Pk;

        /// <summary>
        /// Shows a busy indicator while a payment request runs, and is switched off in the button's
        /// finally block.
        /// </summary>
        ProgressHelper progress;

        private Double Amount;

        private string Currency;

        /// <summary>
        /// Supplies the gateway info, the POS page whose Appearing event is watched, and the
        /// success callback.
        /// </summary>
        PaymentPage paymentPage;

        public CreditCardPage(string intentId, string client_secret, string pk,
            Double amount, string currency, PaymentPage paymentPage)
        {
            InitializeComponent();

            IntentId = intentId;
            ClientSecret = client_secret;
            Pk = pk;


            Amount = amount;
            Currency = currency;

            // CreditCardCaptured and the mask handler cast BindingContext back to this view model,
            // and the pay button reads it through its CommandParameter.
            this.BindingContext = new CreditCardPageViewModel(
                amount, currency);

            progress = new ProgressHelper(this);

            // For example, an amount of 1234.5 in USD displays as "USD 1,234.50" under an English
            // culture, because "n" adds group separators and two decimals.
            DisplayAmount.Text = Currency + " " + string.Format("{0:n}",Amount);

            this.paymentPage = paymentPage;

            if (paymentPage.paymentGatewayInfo.PaymentGateway == "0")
            {
                PoweredByPaymentGatewayLogo.Source = "powered_by_stripe.png";
            }
            // Clears any earlier scanned number so that the first CreditCardCaptured call does not
            // refill the field with it.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                ScanCreditCardButton.IsVisible = true;
                //Initialize ScanCard Callback Service
                DependencyService.Get<ICardService>().Reset();
            }

            // Each time the POS page appears again, the scanned number is pulled in again;
            // OnBackButtonPressed and PaymentSuccessful remove this handler.
            if (paymentPage.PosPage != null) {
                paymentPage.PosPage.Appearing += PosPage_Appearing;
            }
        }

        private async void PosPage_Appearing(object sender, EventArgs e)
        {
            await CreditCardCaptured();
        }

        /// <summary>
        /// The card service can call this through the page passed to StartCapture on iOS; the
        /// refresh starts without being awaited.
        /// </summary>
        public void Captured()
        {
            CreditCardCaptured();
        }

        protected async override void OnAppearing()
        {
            // Inside a popup, wider margins and padding narrow the form.
            if (PopupHelper.IsPopup(this))
            {
                topView.Margin=new Thickness(200,20);
                creditCardDisplayView.Padding = new Thickness(100, 0);
            }
            await CreditCardCaptured();
        }

        public async Task CreditCardCaptured()
        {
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                //if credit card scanned, run here
                string cardNumber = DependencyService.Get<ICardService>().GetCardNumber();

                // When neither a scanned nor a typed number exists, the number field gets focus
                // and nothing else happens.
                if (String.IsNullOrWhiteSpace(cardNumber) && String.IsNullOrWhiteSpace(((CreditCardPageViewModel)this.BindingContext).CardNumber))
                {
                    await VEHelper.SetFocus(CreditCardNumber);
                    return;
                }
                if (!String.IsNullOrWhiteSpace(cardNumber))
                {
                    CreditCardNumber.Text = "";

                    // Splits the scan into 4-4-4-rest groups, so "4242424242424242" becomes
                    // "4242-4242-4242-4242"; this needs at least 12 characters or Substring
                    // throws.
                    string formattedCardNumber = cardNumber.Substring(0, 4) + "-" +
                        cardNumber.Substring(4, 4) + "-" +
                        cardNumber.Substring(8, 4) + "-" +
                        cardNumber.Substring(12);

                    ((CreditCardPageViewModel)this.BindingContext).CardNumber = formattedCardNumber;

                    ((CreditCardPageViewModel)this.BindingContext).CardNumber = formattedCardNumber;

                    // With the number filled, focus moves on to the expiry field.
                    await VEHelper.SetFocus(ExpiryDate);
                }
            }
        }

        /// <summary>
        /// The payment page is notified first, then the handler is detached and the popup closed.
        /// </summary>
        public async Task PaymentSuccessful()
        {
            await paymentPage.SuccessfulPaymentCallback();

            if (paymentPage.PosPage != null)
            {
                paymentPage.PosPage.Appearing -= PosPage_Appearing;
            }

            await PopupHelper.PopAsync(this);
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            var mi = ((Button)sender);
            // The button stays disabled until the finally block, so a second tap cannot submit the
            // same card twice.
            mi.IsEnabled = false;
            var vm = (CreditCardPageViewModel)mi.CommandParameter;

            // This sets the key globally for the Stripe client, so the source below is created
            // with the publishable key.
            StripeConfiguration.ApiKey = Pk;

            try
            {
                progress.On();


                // Returning here still runs the finally block, which hides the progress indicator
                // and re-enables the button.
                if (String.IsNullOrWhiteSpace(vm.CardNumber) || String.IsNullOrWhiteSpace(vm.CardExpirationDate))
                {
                    await this.DisplayAlert(StringResources.prompt_error,
                        StringResources.prompt_InputAllCreditCardInfo, StringResources.prompt_ok);
                    return;
                }

                SourceService service = new SourceService();

                // The expiry text is read as MM?YY, with the month at positions 0-1 and the year
                // at 3-4. The year gets the current century prefix, so "07/29" in 2025 gives
                // ExpYear 2029. A result below the current year uses the next century prefix
                // instead. The month "07" gives 7. A blank name is sent as null.
                SourceCreateOptions sourceOptions = new SourceCreateOptions
                {
                    Type = SourceType.Card,
                    Card = new CreditCardOptions
                    {
                        Number = vm.CardNumber.Replace("-", ""),
                        ExpYear = (Convert.ToInt32(DateTime.Now.Year.ToString().Substring(0, 2) + vm.CardExpirationDate.Substring(3, 2)) >= DateTime.Now.Year) ?
                            Convert.ToInt32(DateTime.Now.Year.ToString().Substring(0, 2) + Convert.ToInt32(vm.CardExpirationDate.Substring(3, 2)).ToString()) :
                            Convert.ToInt32(Convert.ToInt32(Convert.ToInt32(DateTime.Now.Year.ToString().Substring(0, 2)) + 1).ToString() + vm.CardExpirationDate.Substring(3, 2)),
                        ExpMonth = Convert.ToInt32(vm.CardExpirationDate.Substring(0, 2)),
                        Cvc = vm.CardCvc
                    },
                    Owner = new SourceOwnerOptions
                    {
                        Name = (!String.IsNullOrWhiteSpace(vm.Name)) ? vm.Name : null,
                    }
                };

                PaymentIntentService intentService = new PaymentIntentService();

                // The new source's id confirms the intent; ReturnUrl is where a bank
                // authentication redirect comes back to.
                PaymentIntentConfirmOptions confirmOptions = new PaymentIntentConfirmOptions()
                {
                    ClientSecret = ClientSecret,
                    Source = (await service.CreateAsync(sourceOptions)).Id,
                    ReturnUrl = $"{Setting.BaseUrl}/PaymentReturnPage.html"
                };

                PaymentIntent intent = await intentService.ConfirmAsync(IntentId, confirmOptions);

                // "requires_action" opens the redirect URL in a popup for authentication,
                // "succeeded" opens the popup without one, and any other status leaves the form as
                // it is.
                if (intent.Status == "requires_action")
                {
                    await PopupNavigation.Instance.PushAsync(
                        new CreditCardPopupPage(intent.NextAction.RedirectToUrl.Url,
                            this), true);

                }
                else if (intent.Status == "succeeded")
                {
                    await PopupNavigation.Instance.PushAsync(
                        new CreditCardPopupPage(this), true);
                }
            }
            catch (Exception ex)
            {
                // Any failure from validation parsing or the Stripe calls is shown with its
                // message.
                await this.DisplayAlert(StringResources.prompt_error, ex.Message,
                            StringResources.btn_ok);

            }

            finally
            {
                progress.Off();
                mi.IsEnabled = true;
            }

        }


        /// <summary>
        /// Returning true handles the back press here; the popup is closed without awaiting.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (paymentPage.PosPage != null)
            {
                paymentPage.PosPage.Appearing -= PosPage_Appearing;
            }

            PopupHelper.PopAsync(this);
            return true;
        }

        private void Capture_Card_Number(object sender, EventArgs e)
        {
            // Clears the previous result before a new scan; iOS gets this page as the callback
            // target, while other platforms start capture with no argument.
            DependencyService.Get<ICardService>().Reset();
            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<ICardService>().StartCapture(this);
            }
            else
            {
                DependencyService.Get<ICardService>().StartCapture();
            }
        }

        private void CreditCardNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            CreditCardType currentType = CardNumberToEnumConverter.Convert(((CreditCardPageViewModel)this.BindingContext).CardNumber);


            // Amex numbers use a 4-6-5 mask (15 digits), and all other card types use 4-4-4-4; the
            // mask is only reassigned when it changes.
            if (currentType == CreditCardType.Amex)
            {
                if (CreditCardNumberBehaviour.Mask != "####-######-#####")
                {
                    CreditCardNumberBehaviour.Mask = "####-######-#####";
                }
            }
            else
            {
                if (CreditCardNumberBehaviour.Mask != "####-####-####-####")
                {
                    CreditCardNumberBehaviour.Mask = "####-####-####-####";
                }
            }

        }
    }
}
