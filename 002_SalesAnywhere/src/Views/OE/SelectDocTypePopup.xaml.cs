/*
 * Shows a popup for choosing document types and keeps the checkboxes in a chain: Order, then
 * Shipment, then Invoice. Setting IsChecked inside a handler raises the other box's handler, so
 * one change can ripple along the chain.
 */
using SalesAnywhere.Model.Functional;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;

namespace SalesAnywhere.Views.OE
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectDocTypePopup : PopupPage
	{
		private ProgressHelper progress;

		private string IncomingPage;
		
		public SelectDocTypePopup(string incomingPage)
		{
			InitializeComponent();
			progress = new ProgressHelper(this);
			IncomingPage = incomingPage;
		}    

		private void OK_Clicked(object sender, System.EventArgs e)
		{
		}

		private void QuotationCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
		{
		}

		private void OrderCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
		{
            // Clearing Order clears both later types, so neither stays checked without it.
            if (!e.Value)
            {
                ShipmentCheckbox.IsChecked = false;
                InvoiceCheckbox.IsChecked = false;
            }
		}

		private void ShipmentCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
		{
			if (e.Value)
                OrderCheckbox.IsChecked = true;
            else
                InvoiceCheckbox.IsChecked = false;
		}

		private void InvoiceCheckbox_CheckedChanged(object sender, CheckedChangedEventArgs e)
		{
			// Checking Invoice checks Shipment, whose handler then checks Order.
			if (e.Value)
                ShipmentCheckbox.IsChecked = true;
		}
    }
}
