/*
 * Popup page that copies a posted invoice's order and customer numbers, plus the caller's trantp,
 * function code and completion flag, into chooseOEOrderActionView, then calls ShowPart once every
 * value is set.
 */
using Rg.Plugins.Popup.Pages;
using SalesAnywhere.Model.Class;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseOEOrderAction : PopupPage
    {
        public ChooseOEOrderAction(PostedInvoice selectdoc, int trantpNum, int chosenFunction, bool isCompleted)
        {
            InitializeComponent();
            this.chooseOEOrderActionView.OrderNum = selectdoc.orderNo;
            this.chooseOEOrderActionView.trantp = trantpNum;
            this.chooseOEOrderActionView.docCustID = selectdoc.custNo;
            this.chooseOEOrderActionView.toGo = chosenFunction;
            this.chooseOEOrderActionView.isCompleted = isCompleted;
            // The invoice's hold state is passed on only when trantpNum is 0; in any other case
            // isOnHold is left as it was.
            if (trantpNum == 0 && selectdoc.onHold)
            {
                this.chooseOEOrderActionView.isOnHold = true;
            }
            this.chooseOEOrderActionView.ShowPart();
        }
    }
}
