/*
 * Popup page that wraps an inquiry view, sets that view's toGo to 2 when built, closes from its
 * button only while toGo is still 2, and passes order deletions through to the view.
 */
using System;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadCustDtlPage : PopupPage
    {
        public LoadCustDtlPage()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates the view field.
            posDocumentInquiry_OEView.toGo = 2;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            if (posDocumentInquiry_OEView.toGo == 2)
            {
                // Pops the topmost popup only when the stack is non-null and non-empty.
                if (PopupNavigation.Instance.PopupStack != null && PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await PopupNavigation.Instance.PopAsync();
                }
            }
        }

        public void DeleteListItem(string OrderNum)
        {
            posDocumentInquiry_OEView.DeleteListItem(OrderNum);
        }
    }
}
