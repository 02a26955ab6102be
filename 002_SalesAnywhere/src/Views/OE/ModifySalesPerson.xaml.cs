/*
 * A popup for choosing which sales people share a record and for splitting percentages among them.
 * The constructor binds the list to new SalesPerson objects built from each entry in
 * Utility.SalesPeople, so edits land on those objects. Entry_Unfocused stores each typed
 * percentage, and SelectedChanged clears it when a box is unchecked. Only OK_Clicked writes
 * results back to Utility.SalesPeople, after checking how many are picked and that the shares add
 * up. It then refreshes the AddCustomer page and closes the popup.
 */
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModifySalesPerson : PopupPage
    {
        ProgressHelper progress;
        /// <summary>
        /// Wrapper list shown by SalesPersonListView; OK_Clicked reads selection and percentages
        /// only from here.
        /// </summary>
        ObservableCollection<SelectItem<SalesPerson>> SalesPeople = new ObservableCollection<SelectItem<SalesPerson>>();
        int contentPageIndex;
        Xamarin.Forms.Page currContentPage;
        public ModifySalesPerson()
        {
            InitializeComponent();

            progress = new ProgressHelper(this);

            foreach (SalesPerson SP in Utility.SalesPeople)
            {
                SalesPeople.Add(new SelectItem<SalesPerson>()
                {
                    AnItem = new SalesPerson(SP),
                });
            }

            SalesPersonListView.ItemsSource = SalesPeople;
        }

        async void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            Entry Percentage = (Entry)sender;
            double percent = 0;
            // A null text shows an error. Empty or unparsable text such as "abc" fails TryParse
            // and leaves the previous PercentageInputed unchanged, with no alert.
            if (Percentage.Text != null)
            {
                if (double.TryParse(Percentage.Text, out percent))
                {
                    (Percentage.BindingContext as SelectItem<SalesPerson>).AnItem.PercentageInputed = percent;
                }
            }
            else
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_invalid_percentage, StringResources.prompt_ok);
            }
        }

        private async void OK_Clicked(object sender, EventArgs e)
        {
            List<SelectItem<SalesPerson>> Checked = SalesPeople.Where(x => x.AnItem.Selected == true).ToList();
            // A lone selection always takes the full share, so a typed 40 becomes 100 before the
            // sum check.
            if (Checked.Count == 1)
            {
                Checked[0].AnItem.PercentageInputed = 100;
            }

            double Percen = 0;
            foreach (SelectItem<SalesPerson> SP in Checked)
            {
                Percen = Percen + SP.AnItem.PercentageInputed;
            }

            // The count limit is checked before the sum. With nothing checked the sum check is
            // skipped, and every sales person is cleared below.
            if (Checked.Count > 5)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_overMaxSalesPerson, StringResources.prompt_ok);
            }
            else if (Percen != 100 && Checked.Count > 0)
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_sumPercentageNotEqualToHundred, StringResources.prompt_ok);
            }
            else
            {
                foreach (SalesPerson sales in Utility.SalesPeople)
                {
                    // Matches by SalesPersonID and uses the first wrapper found with that ID.
                    if (Checked.Where(x => x.AnItem.SalesPersonID == sales.SalesPersonID).Count() > 0)
                    {
                        sales.Percentage = Checked.Where(x => x.AnItem.SalesPersonID == sales.SalesPersonID).First().AnItem.PercentageInputed;
                        // A checked person whose share is 0 is saved as not selected.
                        if (sales.Percentage != 0)
                        {
                            sales.Selected = true;
                        }else
                        {
                            sales.Selected = false;
                        }
                    }
                    else
                    {
                        // Anyone not checked in the popup is reset, so earlier selections don't
                        // carry over.
                        sales.Percentage = 0;
                        sales.Selected = false;
                    }
                }
                
                // The page on top of the main navigation stack decides what happens next. Only an
                // AddCustomer page is refreshed, and only then does the popup close; otherwise it
                // stays open.
                contentPageIndex = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
                currContentPage = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack[contentPageIndex];

                if (currContentPage is AddCustomer)
                {
                    ((AddCustomer)currContentPage).AfterModifySalesPerson();

                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        await PopupNavigation.Instance.PopAsync();
                    }
                }
            }
        }

        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            // Closes without writing anything back, so Utility.SalesPeople keeps its prior
            // percentages.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync();
            }
        }

        private void SelectedChanged(object sender, CheckedChangedEventArgs e)
        {
            CheckBox chk = (CheckBox)sender;
            // The handler is detached while the item is reset and reattached afterwards, so a
            // CheckedChanged raised meanwhile doesn't run this method again.
            chk.CheckedChanged -= SelectedChanged;
            SelectItem<SalesPerson> SP = chk.BindingContext as SelectItem<SalesPerson>;
            if (chk.IsChecked == false)
            {
                // Clearing both the text and the number means an unchecked person adds 0 to the
                // sum in OK_Clicked.
                SP.AnItem.InputPercentage = "";
                SP.AnItem.PercentageInputed = 0;
            }
            chk.CheckedChanged += SelectedChanged;
        }
    }
}
