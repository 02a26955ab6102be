/*
 * Shows the components of the kit being edited on a sibling EditItem tab, and on cancel puts the
 * serial and lot cache assignments back before leaving. When the page appears, it finds the
 * EditItem child of its Lot_Serial_TabbedPage parent and binds the page and the Component list to
 * that page's currentKit. If no kit is set, it shows an alert and switches to the EditItem tab
 * instead. The hardware back button and the cancel button share one confirmation path. The
 * selected index is read from Utility.temp_selectedItemIndex in the constructor, so that value
 * must be set before the page is created.
 */
using System;
using System.Linq;
using System.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Model;
using SalesAnywhere.Model.Functional;
using Xamarin.Essentials;
using SalesAnywhere.Model.Class;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Extensions;
using static Rg.Plugins.Popup.Extensions.NavigationExtension;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KitComponentPage : ContentPage
    {
        /// <summary>
        /// Index into Utility.saleItemCollection of the line being edited. It is fixed at
        /// construction and reused by the cancel handler.
        /// </summary>
        private int selectedItemIndex;
        public KitComponentPage()
        {
            InitializeComponent();
            this.selectedItemIndex = Utility.temp_selectedItemIndex;

        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await UpdateView();
        }

        public async System.Threading.Tasks.Task UpdateView()
        {
            // Needs the parent to be a Lot_Serial_TabbedPage with at least one EditItem child. The
            // cast fails or First throws otherwise.
            EditItem editPage = ((Lot_Serial_TabbedPage)this.Parent).Children.Where(
                  a => a.GetType() == typeof(EditItem)
              ).First() as EditItem;

            Kit currentKit = editPage.currentKit;
            if (currentKit == null)
            {
                // No kit has been chosen yet, so the user is sent back to the EditItem tab to
                // enter a kitting number.
                await DisplayAlert(StringResources.prompt_error, StringResources.msg_InputKittingNo, StringResources.btn_ok);
                ((TabbedPage)this.Parent).CurrentPage = editPage;
            }
            else
            {
                this.BindingContext = currentKit;
                this.Component.ItemsSource = currentKit.Component;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            CANCEL_Button_Clicked(null, null);
            // Returning true stops the default back navigation, so the cancel handler alone
            // decides whether to pop.
            return true;
        }

        private async void CANCEL_Button_Clicked(object sender, EventArgs e)
        {
            // True when a sale document is moving to invoice or shipment and Sale.currentDocType
            // is -1.
            var sale_invoiceOrShipment = (Utility.nextPostDocType == Utility.SALE_STAGE_INVOICE || Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT) && Sale.currentDocType == -1;
            // True for an inquiry stage that posts an invoice or shipment from a document that is
            // not already a shipment or invoice.
            var docInq_invoiceOrShipmentFromOrderOrQuotation = (Utility.nextPostDocType == Utility.INQ_STAGE_INVOICE || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP) && (Sale.currentDocType != Utility.SALE_STAGE_SHIPMENT && Sale.currentDocType != Utility.SALE_STAGE_INVOICE);


            if (await DisplayAlert(StringResources.prompt_warn, StringResources.prompt_cancelEdit, StringResources.prompt_yes, StringResources.prompt_no))
            {
                if (sale_invoiceOrShipment || docInq_invoiceOrShipmentFromOrderOrQuotation)
                {
                    // Serial Number
                    if (!Utility.saleItemCollection[selectedItemIndex].serialNo.Equals(Utility.temp_selectedItem.serialNo))
                    {
                        foreach (string serial in Utility.temp_selectedItem.serialNo)
                        {
                            Utility.ClearSpecificSerial(serial, Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location);

                        }
                        foreach (string serial in Utility.saleItemCollection[selectedItemIndex].serialNo)
                        {
                            Utility.AddToSerialAssignedCacheDictionary(serial, Utility.saleItemCollection[selectedItemIndex].itemNo, Utility.saleItemCollection[selectedItemIndex].location);
                        }
                    }
                    // LOT
                    if (!Utility.saleItemCollection[selectedItemIndex].lotNo.Equals(Utility.temp_selectedItem.lotNo))
                    {
                        foreach (LotItem lot in Utility.temp_selectedItem.lotNo)
                        {
                            Utility.ClearSpecificLot(Utility.temp_selectedItem.itemNo, Utility.temp_selectedItem.location, lot.lot, lot.quantity);

                        }
                        foreach (LotItem lot in Utility.saleItemCollection[selectedItemIndex].lotNo)
                        {
                            Utility.AddTolotAssignedCacheDictionary(lot.lot, Utility.saleItemCollection[selectedItemIndex].location, lot.quantity, Utility.saleItemCollection[selectedItemIndex].itemNo);
                        }
                    }
                }
                // Pops only after the user confirms. Answering no leaves the page open and the
                // caches untouched.
                await Navigation.PopAsync();
            }
        }
    }
}
