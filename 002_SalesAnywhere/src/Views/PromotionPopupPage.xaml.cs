/*
 * Shows a promotion in a popup whose bindings read from the Promotion object, and hides any text
 * label that ends up blank. When the popup appears, it closes with an error alert if today is
 * outside the promotion's date range or if its ReturnResult is "001" or "002". The Order button
 * saves the promotion to Utility.LastPromotion and then acts according to the page that opened the
 * popup. From TabbedPage_OE it sets the sale flags and opens a customer search; from CustomerItem
 * it closes the popup and loads a quotation or an item on that page.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;

namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PromotionPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Page that opened the popup; Order_Clicked checks its runtime type to choose what to do
        /// next.
        /// </summary>
        Page enteringPage;
        Promotion promotion;
        public PromotionPopupPage(Promotion promotion , Page enteringPage)
        {
            InitializeComponent();
            this.promotion = promotion;
            // The binding context must be set before the checks below, because they read the label
            // text that the bindings fill in.
            this.BindingContext = promotion;
            this.enteringPage = enteringPage;
            if(string.IsNullOrWhiteSpace(Title.Text))
            {
                Title.IsVisible = false;
            }
            if (string.IsNullOrWhiteSpace(Detail1.Text))
            {
                Detail1.IsVisible = false;
            }
            if (string.IsNullOrWhiteSpace(Detail2.Text))
            {
                Detail2.IsVisible = false;
            }
            if (string.IsNullOrWhiteSpace(Detail3.Text))
            {
                Detail3.IsVisible = false;
            }
            if (string.IsNullOrWhiteSpace(Detail4.Text))
            {
                Detail4.IsVisible = false;
            }
        }
        protected async override void OnAppearing()
        {
            // DateTime.Today is midnight, so a range of 1st to 10th accepts both end days when
            // those dates have no time part, and rejects the 11th.
            if (DateTime.Today < promotion.ValidFrom || DateTime.Today > promotion.ValidTo)
            {
                await DisplayAlert(StringResources.prompt_error, string.Format(StringResources.err_PromotionInvalidDate , promotion.ValidFrom.ToString("dd-MMMM-yyyy"), promotion.ValidTo.ToString("dd-MMMM-yyyy")), StringResources.prompt_ok);
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            }
            else if (promotion.ReturnResult=="001")
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.prompt_promotionUseTimeExceeded, StringResources.prompt_ok);
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            }
            else if (promotion.ReturnResult == "002")
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.prompt_customerUseTimeExceeded, StringResources.prompt_ok);
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            }
        }
        private async void Order_Clicked(object sender, EventArgs e)
        {
            try
            {
                Utility.LastPromotion = promotion;

                // The two type checks are independent, so a page of any other type only gets
                // LastPromotion set.
                if (enteringPage is TabbedPage_OE)
                {
                    Utility.isPromotionFromHomePage = true;
                    Utility.currentType = Utility.SALE_TYPE_OE;
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

                    // push next page only if from home page
                    await Navigation.PushAsync(new SearchCustomer_Page(4));
                }
                if (enteringPage is Views.OE.CustomerItem)
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                    // A Type other than "Q" or "I" just closes the popup.
                    if (promotion.Type == "Q")
                    {
                        await ((Views.OE.CustomerItem)enteringPage).LoadScanningQuotation(promotion.QuotationNo);
                    }
                    else
                    if (promotion.Type == "I")
                    {
                        await ((Views.OE.CustomerItem)enteringPage).LoadScanningItem(promotion.ItemNo, true);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
