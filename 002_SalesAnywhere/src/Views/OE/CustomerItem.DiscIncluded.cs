/*
 * Applies a change to either of the two checkboxes, one for phone and one for tablet, that decide
 * whether the document discount includes miscellaneous charges. Unchecking while Sale.disAmtOver
 * is set first re-checks the discount against a base that leaves out the misc total. A discount
 * that is too large is rejected and the box is checked again. Otherwise the flag is stored, tax is
 * recalculated and the summary is refreshed.
 */
using System;
using FFImageLoading.Forms;
using Plugin.DeviceSensors;
using Rg.Plugins.Popup.Extensions;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using SalesAnywhere.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class CustomerItem : CustContentPage
    {
        private async void DiscIncludedOnChecked(object sender, CheckedChangedEventArgs e)
        {
            // Detach from both boxes so that setting IsChecked in code does not re-enter this
            // handler; every exit path must re-attach.
            DiscIncludedMiscCheckBox_phone.CheckedChanged -= DiscIncludedOnChecked;
            DiscIncludedMiscCheckBox_tablet.CheckedChanged -= DiscIncludedOnChecked;

            if (Sale.disAmtOver == true && ((CheckBox)sender).IsChecked != true)
            {
                if (!WS.OENOCONST)
                {
                    // The discount is capped at OEDOCDISTM percent of the non-misc base: subtotal
                    // 1000, misc 200 and 10 percent give 80, so a discount of 100 is rejected.
                    if (Sale.docDiscAmt > (Sale.subTotalBeforeDisc - Sale.MiscTotalAmt) * Convert.ToDecimal(WS.OEDOCDISTM) / 100)
                    {
                        await DisplayAlert(StringResources.prompt_error,
                            string.Format(StringResources.err_disPerOverMax, WS.OEDOCDISTM),
                            StringResources.prompt_ok);
                        ((CheckBox)sender).IsChecked = true;
                        refreshsummary();
                        // Re-attach before this early return, or the checkboxes would stop
                        // reacting.
                        DiscIncludedMiscCheckBox_phone.CheckedChanged += DiscIncludedOnChecked;
                        DiscIncludedMiscCheckBox_tablet.CheckedChanged += DiscIncludedOnChecked;
                        return;
                    }
                }
                else
                {
                    // With OENOCONST set, the only limit is the non-misc base itself.
                    if (Sale.docDiscAmt > Sale.subTotalBeforeDisc - Sale.MiscTotalAmt)
                    {
                        await DisplayAlert(StringResources.prompt_error,
                        StringResources.err_disPerOver,
                        StringResources.prompt_ok);
                        ((CheckBox)sender).IsChecked = true;
                        refreshsummary();
                        DiscIncludedMiscCheckBox_phone.CheckedChanged += DiscIncludedOnChecked;
                        DiscIncludedMiscCheckBox_tablet.CheckedChanged += DiscIncludedOnChecked;
                        return;
                    }
                }

            }

            Sale.hasEdit = true;

            if (((CheckBox)sender).IsChecked)
            {
                Sale.docDiscIncludedMisc = true;
            }
            else
            {
                Sale.docDiscIncludedMisc = false;
            }

            // Tax is recomputed under the new inclusion flag before the summary shows it.
            await CalcDocTax(false);
            SetAutoCalcTaxTapped();

            Device.BeginInvokeOnMainThread(() =>
            {
                refreshsummary();
            });
            DiscIncludedMiscCheckBox_phone.CheckedChanged += DiscIncludedOnChecked;
            DiscIncludedMiscCheckBox_tablet.CheckedChanged += DiscIncludedOnChecked;

        }
    }
}
