/*
 * Checks whether a location holds enough available stock of an item for a requested quantity,
 * returning a flag and the quantity found. Some document stage combinations skip the check. Stock
 * data is loaded on demand when none exists for the item.
 */
using FFImageLoading;
using FFImageLoading.Transformations;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using SalesAnywhere.Model;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SalesAnywhere.Model.Functional.Utility;

namespace SalesAnywhere.Views.OE
{
    public partial class CustomerItem : CustContentPage
    {
        public async Task<Tuple<bool, decimal>> HasEnoughInLocation(string itemNo, string location, decimal quantity)
        {
            try
            {
                // The check is skipped when no document type is set (-1) and the next stage is a
                // sale order or quotation, or when one is set and the next stage is an inquiry
                // order or invoice.
                if ((Model.Functional.Sale.currentDocType == -1) &&
                    (Utility.nextPostDocType == Utility.SALE_STAGE_ORDER || Utility.nextPostDocType == Utility.SALE_STAGE_QUOTATION) ||
                    (Model.Functional.Sale.currentDocType != -1) &&
                    (Utility.nextPostDocType == Utility.INQ_STAGE_ORDER || Utility.nextPostDocType == Utility.INQ_STAGE_INVOICE))
                {
                    return new Tuple<bool, decimal>(true, 0.00M);
                }
                List<StockInfo> stocks = Utility.GetStockInfo(itemNo);
                if (stocks.Count == 0)
                {
                    // After loading, the list is read again and may still be empty.
                    await Utility.AddStockInfo(itemNo);
                    stocks = Utility.GetStockInfo(itemNo);
                }

                // Only the stored location is trimmed; the argument is compared as given,
                // case-sensitively.
                StockInfo stock = stocks.Where(x => x.location.Trim().Equals(location)).FirstOrDefault();

                // A missing location counts as zero; the result is also kept in the qtyInLocation
                // field.
                qtyInLocation = stock == null ? 0.00M : decimal.Parse(stock.available_quantity);

                // An equal quantity is enough: 5 available against 5 requested gives (true, 5).
                if (qtyInLocation < quantity)
                {
                    return new Tuple<bool, decimal>(false, qtyInLocation);
                }
                else
                {
                    return new Tuple<bool, decimal>(true, qtyInLocation);
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
