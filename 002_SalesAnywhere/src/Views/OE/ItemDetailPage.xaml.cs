/*
 * Shows stock details for one item: the constructor fetches the item's stock rows by item number,
 * titles the page with that number, labels it with the description and binds the rows to a list.
 */
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemDetailPage : ContentPage
    {
        List<StockInfo> StockInfoList;
        string itemNo;
        string itemDesc;

        public ItemDetailPage(string itemNo, string itemDesc)
        {
            // Runs first because it creates the XAML controls Name and Item_Detail that are filled
            // below.
            InitializeComponent();
            this.itemNo = itemNo;
            this.itemDesc = itemDesc;
            StockInfoList = Utility.GetStockInfo(itemNo);
            this.Title = itemNo;
            Name.Text = itemDesc;
            Item_Detail.ItemsSource = StockInfoList;
        }
    }
}
