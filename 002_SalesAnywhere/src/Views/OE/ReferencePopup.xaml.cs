/*
 * Popup for editing a reference text, prefilled from the constructor argument. On save the text
 * goes to the topmost page of the main navigation stack, if that page is a CustomerItem, and to
 * Sale.reference, and the popup then closes itself.
 */
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Model.Functional;
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReferencePopup : Rg.Plugins.Popup.Pages.PopupPage, INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        public ReferencePopup(string referenceText)
        {
            InitializeComponent();
            SaveButton.Clicked += SaveClicked;
            ReferenceEditor.Text = referenceText;
        }

        async void OnClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        async void SaveClicked(object sender, EventArgs e)
        {
            try {
                // The last entry of the navigation stack is the page on top. If it is not a
                // CustomerItem, neither value is written.
                if (Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 1] is CustomerItem current){
                    current.ReferenceText = ReferenceEditor.Text;
                    Sale.reference = ReferenceEditor.Text;
                }
            } catch(Exception){
            } finally {
                // Runs even when the lookup throws, for example on an empty stack where the index
                // is -1, so the popup always closes.
                await PopupNavigation.Instance.PopAsync();
            }
        }
    }
}
