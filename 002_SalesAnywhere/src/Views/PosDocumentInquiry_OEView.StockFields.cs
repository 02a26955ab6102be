using System.Collections.Generic;

using FFImageLoading.Work;

using Rg.Plugins.Popup.Extensions;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace SalesAnywhere.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class PosDocumentInquiry_OEView : StackLayout
    {
        /// <summary>
        /// Source of cached stock summary load data
        /// </summary>
        LoadSource loadSourceOfStockSummary = LoadSource.Unknown;

        /// <summary>
        /// Stock summary of the item (if has selected any)
        /// </summary>
        List<StockSummaryClass> StockBalance = new List<StockSummaryClass>();

        /// <summary>
        /// Selected Item Details
        /// </summary>
        List<ProductsClass> ListItemDetails = new List<ProductsClass>();
    }
}
