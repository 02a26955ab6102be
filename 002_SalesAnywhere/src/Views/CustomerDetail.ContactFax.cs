/*
 * Trims fax numbers when their entries lose focus. Each handler reads the entry that lost focus,
 * removes surrounding whitespace, and writes the result into a named fax field, or an empty string
 * if there is no text.
 */
using System;
using SignaturePad.Forms;
using Xamarin.Forms;

namespace SalesAnywhere.Views
{
    public partial class CustomerDetail : ContentPage
    {
		/// <summary>
		/// Both sender and e.VisualElement are cast to Entry, so attaching this to any other
		/// control throws InvalidCastException.
		/// </summary>
		private void ContactFax1Unfocused(object sender, FocusEventArgs e)
		{
			Entry txt = ((Entry)sender);
			// The handler stays detached while the text is written and is reattached below.
			txt.Unfocused -= ContactFax1Unfocused;
			// Null and empty text both end as string.Empty, while "  5550100 " becomes "5550100".
			if (!string.IsNullOrEmpty(((Entry)e.VisualElement).Text))
				ContactFax1.Text = ((Entry)e.VisualElement).Text.Trim();
			else
				ContactFax1.Text = string.Empty;
			txt.Unfocused += ContactFax1Unfocused;
		}

		private void ContactFax2Unfocused(object sender, FocusEventArgs e)
		{
			Entry txt = ((Entry)sender);
			txt.Unfocused -= ContactFax2Unfocused;
			if (!string.IsNullOrEmpty(((Entry)e.VisualElement).Text))
				ContactFax2.Text = ((Entry)e.VisualElement).Text.Trim();
			else
				ContactFax2.Text = string.Empty;
			txt.Unfocused += ContactFax2Unfocused;
		}

		private void ContactFax3Unfocused(object sender, FocusEventArgs e)
		{
			Entry txt = ((Entry)sender);
			txt.Unfocused -= ContactFax3Unfocused;
			if (!string.IsNullOrEmpty(((Entry)e.VisualElement).Text))
				ContactFax3.Text = ((Entry)e.VisualElement).Text.Trim();
			else
				ContactFax3.Text = string.Empty;
			txt.Unfocused += ContactFax3Unfocused;
		}
		/// <summary>
		/// Targets Cust_ContactFax instead of a numbered fax field.
		/// </summary>
		private void ContactFaxFullUnfocused(object sender, FocusEventArgs e)
		{
			Entry txt = ((Entry)sender);
			txt.Unfocused -= ContactFaxFullUnfocused;
			if (!string.IsNullOrEmpty(((Entry)e.VisualElement).Text))
				Cust_ContactFax.Text = ((Entry)e.VisualElement).Text.Trim();
			else
				Cust_ContactFax.Text = string.Empty;
			txt.Unfocused += ContactFaxFullUnfocused;
		}
	}
}
