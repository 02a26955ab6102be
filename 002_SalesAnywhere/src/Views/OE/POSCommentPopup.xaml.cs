/*
 * Edits a comment in a popup and writes it back when Save is clicked. The object constructor casts
 * its argument to SaleItem and preloads that item's comment. The string constructor preloads the
 * given text and leaves SaleItem null, so saving writes to Utility.selectedCustomer.comment
 * instead.
 */
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class POSCommentPopup : Rg.Plugins.Popup.Pages.PopupPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Null when built from the string constructor; SaveClicked checks this to pick where the
        /// edited text is stored.
        /// </summary>
        SaleItem SaleItem;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public POSCommentPopup(object saleItem)
        {
            InitializeComponent();
            SaveButton.Clicked += SaveClicked;
            // A non-SaleItem argument makes this cast throw InvalidCastException before the editor
            // is filled.
            SaleItem = (SaleItem)saleItem;
            CommentEditor.Text = SaleItem.comment;
        }

        public POSCommentPopup(string docComment)
        {
            InitializeComponent();

            SaveButton.Clicked += SaveClicked;
            CommentEditor.Text = docComment;
        }

        private async void OnClose(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }

        private async void SaveClicked(object sender, EventArgs e)
        {
            try
            {
                if (SaleItem != null)
                    SaleItem.comment = CommentEditor.Text;
                else Utility.selectedCustomer.comment = CommentEditor.Text;

            }
            catch (Exception) { }
            finally
            {
                // Because this runs in finally, the popup closes even when storing the comment
                // throws.
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            }
        }

    }
}
