/*
 * Handles the point-of-sale page's checkbox for whether the document discount includes
 * miscellaneous charges, and reloads customer-dependent page state. The checkbox handler detaches
 * itself while it runs, checks the current discount against the base without miscellaneous
 * charges, then stores the choice, recalculates document tax and refreshes the summary.
 * ReloadCustomer refreshes the customer and clears the item search and group lists. When the
 * collection price update returns true, it marks the sale edited and reruns the page's appearing
 * logic.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.ViewModel;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage
    {
        async void DiscIncludedOnChecked(object sender, CheckedChangedEventArgs ea)
        {
            // Unsubscribing first means setting IsChecked back to true below does not re-enter
            // this handler; each exit path subscribes it again.
            DiscIncludedMiscCheckBox_phone.CheckedChanged -= new EventHandler<CheckedChangedEventArgs>(DiscIncludedOnChecked);
            // Unticking removes miscellaneous charges from the discount base, so the check runs
            // only then, and only when Sale.disAmtOver is set.
            if (Sale.disAmtOver && !((CheckBox)sender).IsChecked)
            {
                if (!WS.OENOCONST)
                {
                    // Example: subtotal 1000, misc 200, OEDOCDISTM 10 gives a limit of
                    // (1000-200)*10/100 = 80, so a discount of 100 is rejected and the box is
                    // re-ticked.
                    if (Sale.docDiscAmt > (Sale.subTotalBeforeDisc - Sale.MiscTotalAmt)
                        * Convert.ToDecimal(WS.OEDOCDISTM) / 100)
                    {
                        await DisplayAlert(StringResources.prompt_error,
                                           string.Format(StringResources.err_disPerOverMax, WS.OEDOCDISTM),
                                           StringResources.prompt_ok);
                        ((CheckBox)sender).IsChecked = true;
                        refreshsummary();
                        DiscIncludedMiscCheckBox_phone.CheckedChanged += new EventHandler<CheckedChangedEventArgs>(DiscIncludedOnChecked);
                        return;
                    }
                }
                else
                {
                    // With WS.OENOCONST set there is no percentage cap, but the discount still may
                    // not exceed the subtotal minus miscellaneous charges.
                    if (Sale.docDiscAmt > (Sale.subTotalBeforeDisc - Sale.MiscTotalAmt))
                    {
                        await DisplayAlert(StringResources.prompt_error, StringResources.err_disPerOver,
                                           StringResources.prompt_ok);
                        ((CheckBox)sender).IsChecked = true;
                        refreshsummary();
                        DiscIncludedMiscCheckBox_phone.CheckedChanged += new EventHandler<CheckedChangedEventArgs>(DiscIncludedOnChecked);
                        return;
                    }
                }
            }

            // Toggles made while an inquired document is loading do not count as user edits.
            if (!loadingInqDoc) Sale.hasEdit = true;
            if (((CheckBox)sender).IsChecked)
            {
                Sale.docDiscIncludedMisc = true;
            }
            else
            {
                Sale.docDiscIncludedMisc = false;
            }
            // Tax is recalculated before the summary refresh so the summary reflects the new
            // discount base.
            await CalcDocTax(false);
            SetAutoCalcTaxTapped();
            Device.BeginInvokeOnMainThread(() =>
            {
                refreshsummary();
            });
            DiscIncludedMiscCheckBox_phone.CheckedChanged += new EventHandler<CheckedChangedEventArgs>(DiscIncludedOnChecked);
        }

        public async Task<bool> ReloadCustomer()
        {
            bool done = true;
            try
            {
                // Passes true when a document type is already selected, that is when
                // currentDocType is not -1.
                await RefreshCustomer(Sale.currentDocType != -1);
                ReloadLeftPane();
                searchItemList = new ObservableCollection<SelectItem<SaleItem>>();
                searchMiscellaneousItemList = new ObservableCollection<SelectItem<SaleItem>>();
                itemGroupList = new ObservableCollection<SelectItemGroup<SaleItemGroup>>();
                resetLoctaionInfo();

                var result = await SalesAnywhere.Model.Functional.Utility.UpdateUtilityCollectionPrice(true);
                if (result)
                {
                    Sale.hasEdit = true;
                    SetAutoCalcTaxTapped();
                    OnAppearing();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Returns true whenever no exception escapes.
            return done;
        }
    }
}
