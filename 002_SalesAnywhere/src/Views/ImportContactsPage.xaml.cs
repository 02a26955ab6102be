/*
 * Lists phone contacts and, when one is tapped, stores it in the static Utility.selectedContact
 * and pops this page, with a progress indicator shown meanwhile.
 */
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImportContactsPage : ContentPage
    {
        ProgressHelper progress;
        ObservableCollection<PhoneContact> ContactCollection;

        /// <summary>
        /// Leaves ContactCollection null and the list without items.
        /// </summary>
        public ImportContactsPage()
        {
            InitializeComponent();
            progress = new ProgressHelper(this);
        }

        public ImportContactsPage(ObservableCollection<PhoneContact> contactCollection)
        {
            InitializeComponent();
            progress = new ProgressHelper(this);
            ContactCollection = contactCollection;
            // Binding the caller's collection instance means later adds or removes on it update
            // the list.
            Contact_ListView.ItemsSource = ContactCollection;
        }

        private async void Contact_ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            progress.On();
            await Task.Delay(0);
            // A null SelectedItem casts to null and is stored as such.
            Utility.selectedContact = (PhoneContact)e.SelectedItem;
            await Navigation.PopAsync();
            // Runs only after the pop finishes.
            progress.Off();
        }
    }
}
