/*
 * Wraps the order-entry document inquiry view: it hands the view the chosen action, reloads
 * documents on every appearance, and passes list deletions through to the view by order number.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PosDocumentInquiry_OE : ContentPage
    {
        public PosDocumentInquiry_OE(int ChoosenAction)
        {
            InitializeComponent();
            this.posDocumentInquiry_OEView.toGo = ChoosenAction;

        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await this.posDocumentInquiry_OEView.loadDoc();
        }
        public void DeleteListItem(string OrderNum)
        {
            this.posDocumentInquiry_OEView.DeleteListItem(OrderNum);

        }

    }
}
