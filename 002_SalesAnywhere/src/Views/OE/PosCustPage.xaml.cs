/*
 * Hosts a customer display view and hands it the chosen function number. Each time the page
 * appears, it rebuilds the toolbar so the add-customer button shows only when the customization or
 * service version, the WS.ADDCUST flag and the offline state allow it.
 */
using SalesAnywhere.Model;
using SalesAnywhere.Model.Functional;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PosCustPage : ContentPage
    {
        ProgressHelper progress;

        public PosCustPage(int chosenFunction)
        {

            InitializeComponent();
            progress = new ProgressHelper(this);
            this.posCustDisplayView.toGo = chosenFunction;
        }


        public PosCustPage(int chosenFunction, string docnum)
        {

            InitializeComponent();
            progress = new ProgressHelper(this);
            this.posCustDisplayView.toGo = chosenFunction;
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            ResetToolBarItems();
        }
        private async void AddCustButtonClicked(object sender, EventArgs e)
        {
            // The progress indicator stays on until the push of AddCustomer completes, and toGo
            // carries the same function number forward.
            this.progress.On();
            await Navigation.PushAsync(new AddCustomer(this.posCustDisplayView.toGo));
            this.progress.Off();
        }
        private void ResetToolBarItems()
        {
            // Clearing first keeps repeated appearances from adding addCustButton more than once.
            ToolbarItems.Clear();


            // Requires a CREATIVE customization or a service version at or above WS.Ver6900, then
            // WS.ADDCUST true and getoffline() false.
            if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
            {
                if (WS.ADDCUST && !GetofflineOrOnlineData.getoffline())
                {
                    ToolbarItems.Add(addCustButton);
                }
            }
        }


    }
}
