/*
 * Decides whether the sale-stage picker may be used. It is locked while editing, paying only or
 * viewing, while Sale.nextAction holds a value, and on an invoice. With no stage chosen yet (-1),
 * it is also locked once the sale has items or the sale type is a quote.
 */
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.OfflineClass;
using SQLite;
using Xamarin.Forms;

namespace SalesAnywhere.Model.Functional
{
    public class PickerController
    {
        public static bool CheckEnabled(bool isEdit = false, bool isPaymentOnly = false, bool isViewOnly = false)
        {
            if (isEdit == true || isPaymentOnly == true || isViewOnly == true || string.IsNullOrEmpty(Sale.nextAction) == false)
            {

                return false;
            }

            //2-  do allow to switch sale stage, if current stage = -1 
            if (Sale.currentDocType != -1)
            {
                if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE || string.IsNullOrEmpty(Sale.nextAction) == false)
                {

                    return false;
                }
            }
            if (Sale.currentDocType == -1)
            {
                if (Utility.saleItemCollection != null && Utility.saleItemCollection.Count > 0)
                {

                    return false;
                }
                else if (Utility.currentType == Utility.SALE_TYPE_QUOTE)
                {

                    return false;
                }

            }
            // All remaining cases, such as an order or shipment with no pending action, leave the
            // picker enabled.
            return true;
        }
    }
}
