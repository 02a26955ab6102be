/*
 * Shows an entry for an order's tax amount, checks it against the shared Sale subtotal and writes
 * it back to Sale. When the entry loses focus, it refreshes Sale and then warns about a negative
 * or over-subtotal amount. The user's answer to the over-subtotal warning is kept in a field,
 * which the save handler reads.
 */
using System;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

using SalesAnywhere.Object;
using SalesAnywhere.Model.Functional;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaxInput : ContentPage
    {
        /// <summary>
        /// Set only by the over-subtotal warning and kept until that warning is answered again.
        /// </summary>
        bool answer;
        public TaxInput(string TaxString)
        {
            InitializeComponent();
            TaxAmount.Text = TaxString;
        }

        public async void Save_Tax_Clicked(object sender, EventArgs e)
        {
            // Text that does not parse counts as zero, which passes the range check, so the tax
            // saves as 0.
            if (!Double.TryParse(TaxAmount.Text, out double amount))
            {
                amount = 0.0;
            }

            // With subtotal 100: 50 saves, and 120 saves only if confirmed or already equal to
            // Sale.tax. A negative amount never saves, and the page stays open.
            if ((amount >= 0.0 && amount <= (double)Sale.subtotal) || (amount > (double)Sale.subtotal && (answer || (double)Sale.tax == amount)))
            {
                Sale.hasEdit = false;
                Sale.TaxEdited = true;
                Sale.tax = Convert.ToDecimal(amount);
                await Navigation.PopAsync();
            }
        }

        async void EntryUnfocused(object sender, FocusEventArgs e)
        {
            // Refreshing first means the comparisons below use the current subtotal.
            SalesAnywhere.Model.Functional.Sale.updateInfo();

            if (!Double.TryParse(TaxAmount.Text, out Double tax))
            {
                tax = 0.0;
            }

            if (tax < 0.0)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_taxAmountisNegative, StringResources.prompt_ok);
                TaxAmount.Text = String.Empty;
            }
            else if (tax > (double)Sale.subtotal)
            {
                answer = await DisplayAlert(StringResources.prompt_warn, StringResources.warn_taxOver100Percent, StringResources.prompt_confirm, StringResources.prompt_cancel);
                if (!answer)
                {
                    TaxAmount.Text = String.Empty;
                }
            }
        }
    }
}
