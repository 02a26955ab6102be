/*
 * A popup page that passes an order number, a transaction type, a list of posted invoices and a
 * chosen function code to its embedded list view, then starts that view's loading.
 */
namespace SalesAnywhere.Views.OE
{
    #region

    using System.Collections.Generic;
    using System.ComponentModel;
    using Rg.Plugins.Popup.Services;
    using SalesAnywhere.Model.Class;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    #endregion

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShipOrInvList : Rg.Plugins.Popup.Pages.PopupPage, INotifyPropertyChanged
    {
        public ShipOrInvList(List<PostedInvoice> docs, string orderno, int trantp, int chosenFunction)
        {
            // This must run first, because it builds shipOrInvListView from the XAML and the field
            // is null before that.
            InitializeComponent();
            this.shipOrInvListView.orderNum = orderno;
            this.shipOrInvListView.trantpNum = trantp;
            this.shipOrInvListView.docs      = docs;
            // OnAppearing runs before toGo is assigned, so it sees toGo's earlier value.
            this.shipOrInvListView.OnAppearing();
            this.shipOrInvListView.toGo = chosenFunction;
        }
    }
}
