/*
 * Sends each data request either to the local store (Localfunction) or to the remote service (the
 * static WS class or the WSInterface implementation). The choice follows an offline flag kept per
 * company and user in the application properties. Each routing method reads that flag through
 * getoffline on every call, so a change to the property takes effect on the next request.
 * Arguments that only the service needs, such as company or database names, are mostly dropped on
 * the local path. The sales history, serial/lot and item enquiry methods at the end have no local
 * path and always call the service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static SalesAnywhere.App;

namespace SalesAnywhere.Model.Functional
{
    class GetofflineOrOnlineData
    {
        /// <summary>
        /// Resolved once, when the class is first used, so the platform's IWSInterface
        /// implementation has to be registered with DependencyService before then.
        /// </summary>
        public static IWSInterface WSInterface = DependencyService.Get<IWSInterface>();
        public static bool getoffline()
        {
            // Example: company "C1" and user "U1" give the key "C1-U1online". A stored "True"
            // means offline despite the suffix, and any other value means online.
            string setting = WS.currentCompanyName + "-" + WS.currentUser + "online";

            // A missing key is created as "False", so a new company and user pair starts online
            // and the read below finds the key. The save is started but not awaited.
            if (!Application.Current.Properties.ContainsKey(setting))
            {
                Application.Current.Properties[setting] = "False";
                Application.Current.SavePropertiesAsync();
                
            }
            // The comparison is exact and case-sensitive, which matches the text that
            // bool.ToString produces.
            if (Application.Current.Properties[setting].ToString() == "True")
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// Most routing methods follow this shape: check the flag once, call one of the two
        /// sources, and return its result unchanged. Failures from either source reach the caller.
        /// </summary>
        public static async Task<DataTable> GetPaymCodes(string cmpName)
        {
            DataTable resultTable = new DataTable();
            if (getoffline())
            {
                resultTable = await Localfunction.GetPaymCodes();
            }
            else
            {
                resultTable = await WSInterface.GetPaymCodes(cmpName);
            }
            return resultTable;
        }
        /// <summary>
        /// The local price lookup gets every pricing input but not the company or database name.
        /// </summary>
        public static async Task<DataTable> GetOEPXInfo(string custNo, string currency, string itemNo, string uom, string priceList, double quantity, string location, string cmpName,string dbName)
        {
            DataTable resultTable = new DataTable();
            if (getoffline())
            {
                resultTable = await Localfunction.GetOEPXInfo(custNo, currency, itemNo, uom, priceList, quantity, location);
            }
            else
            {
                resultTable = await WSInterface.GetOEPXInfo(custNo, currency, itemNo, uom, priceList, quantity, location, cmpName, dbName);
            }
            return resultTable;
        }

        /// <summary>
        /// The local check takes the company name first and the id second, the reverse of the
        /// service call.
        /// </summary>
        public static async Task<bool> IsUserExist(string id, string key, string cmpName)
        {
            bool result;
            if (getoffline())
            {
                result = await Localfunction.IsUserExist(cmpName, id);
            }
            else
            {
                result = await WS.IsUserExist(id, key, cmpName);
            }

            return result;
        }

        /// <summary>
        /// Fills the item search picker. Offline only the first choice is offered and online all
        /// three are, in resource order, so index 0 means the same search either way.
        /// </summary>
        public static List<string> searchitempicker()
        {

            List<string> code = new List<string>();
            if(getoffline())
            {
                
                code.Add(StringResources.item_picker_0);
               
            }
            else
            {
                code.Add(StringResources.item_picker_0);
                code.Add(StringResources.item_picker_1);
                code.Add(StringResources.item_picker_2);
                
            }
            return  code;
        }

        public static async Task<System.Collections.ObjectModel.ObservableCollection<string>> LoadAllPhyLoc(string dbID)
        {
            System.Collections.ObjectModel.ObservableCollection<string> result;
            if (getoffline())
            {
                result = await Localfunction.LoadAllPhyLoc();
            }
            else
            {
                // The online branch reads the database id from WS.currentDBID.
                result = await WS.LoadAllPhyLoc(WS.currentDBID);
            }

            return result;
        }
        /// <summary>
        /// Ship-via data comes back as a DataTable, with the online call going through WSInterface
        /// rather than WS.
        /// </summary>
        public static async Task<DataTable> LoadAllShipVia(string dbID)
        {
            DataTable result;
            if (getoffline())
            {
                result = await Localfunction.LoadAllShipVia();
            }
            else
            {
                result = await WSInterface.LoadAllShipVia(WS.currentDBID);
            }

            return result;
        }
        #region SearchFunc
        /// <summary>
        /// Search arguments pass through unchanged, and only the service call also gets the company
        /// name.
        /// </summary>
        public static async Task<DataTable> SearchFunc(string searchTable, List<string> list_SearchColumns, string[] userInputs, List<string> list_ResultColumns,string cmpName)
        {
            DataTable result;
            if (getoffline())
            {
                result = await Localfunction.SearchFunc(searchTable, list_SearchColumns, userInputs, list_ResultColumns);
            }
            else
            {
                result = await WS.SearchFunc(searchTable, list_SearchColumns, userInputs, list_ResultColumns, cmpName);
            }

            return result;
        }
        /// <summary>
        /// Same as SearchFunc, with the condition and crossView strings passed to both sources.
        /// </summary>
        public static async Task<DataTable> SearchFuncWithCond(string searchTable, List<string> list_SearchColumns,
            string[] userInputs, List<string> list_ResultColumns, string condition, string crossView, string cmpName)
        {
            DataTable result;
            if (getoffline())
            {
                result = await Localfunction.SearchFuncWithCond(searchTable, list_SearchColumns, userInputs, list_ResultColumns, condition, crossView);
            }
            else
            {
                result = await WS.SearchFuncWithCond(searchTable, list_SearchColumns, userInputs, list_ResultColumns, condition, crossView, cmpName);
            }
            return result;
        }
        #endregion
        /// <summary>
        /// Both sources receive the same arguments, including company and user.
        /// </summary>
        public static async Task<List<Model.Class.PostedInvoice>> SearchOrderRelatedDoc(string strOEOrderNo, int trantp, string cmpName, string strUser)
        {
            var result = new List<Model.Class.PostedInvoice>();
            if (getoffline())
            {
                result = await Localfunction.SearchOrderRelatedDoc(strOEOrderNo, trantp, cmpName, strUser);
            }
            else
            {
                result = await WS.SearchOrderRelatedDoc(strOEOrderNo, trantp, cmpName, strUser);
            }
            return result;
        }

        /// <summary>
        /// Offline, the shipment or invoice number and the edit flag are still passed, but the
        /// company and database id are not.
        /// </summary>
        public static async Task<DataTable> GetCusAndOECommentInvoiceInfoWithTRANTP(string invNo, int trantp, string ShipOrInvNum, bool isEdit, string cmpName, string DBID)
        {
            DataTable result;
            if (getoffline())
            {
                result = await Localfunction.GetCusAndOECommentInvoiceInfoWithTRANTP(invNo, trantp, ShipOrInvNum, isEdit);

            }
            else
            {
                result = await WSInterface.GetCusAndOECommentInvoiceInfoWithTRANTP(invNo, trantp, ShipOrInvNum, isEdit, cmpName, DBID);
            }
            return result;
        }

        public static async Task<DataTable> GetItemInfoAndImagewithUomCcy(string custId, string lastItemNo, string cmpName,
         int sortType, string sItem, string sDesc, bool isOE, string location, string itemGroup, string dbName)
        {
            DataTable resultTable;
            if (getoffline())
            {
                // The local item load gets every argument except the database name.
                resultTable = await Localfunction.GetItemInfoAndImagewithUomCcy(custId, lastItemNo, cmpName, sortType, sItem, sDesc, isOE, location, itemGroup);
            }
            else
            {
                resultTable = await WS.GetItemInfoAndImagewithUomCcy(custId, lastItemNo.ToString(), cmpName, sortType, sItem, sDesc, isOE, location, itemGroup, dbName);
            }
            return resultTable;
        }


        /// <summary>
        /// Offline, the list lookup gets an empty string as its third argument and no company or
        /// database id.
        /// </summary>
        public static async Task<DataTable> GetICItemNoInfoList(string custNo, string cmpName, string dbID, List<string> loadList)
        {
            DataTable result;
            if (getoffline())
            {
                result = await Localfunction.GetICItemNoInfoList(custNo, loadList, string.Empty);
            }
            else
            {
                result = await WSInterface.GetICItemNoInfoList(custNo, cmpName, dbID, loadList);
            }

            return result;
        }
        /// <summary>
        /// Lot and serial lists for an item at a location; only the service also gets the company
        /// and database names.
        /// </summary>
        public static async Task<DataTable> CheckLotList(string strItemCode, string Location, string cmpName, string dbName)
        {
            DataTable result;
            if (getoffline())
            {
                result = await Localfunction.CheckLotList(strItemCode, Location);
            }
            else
            {
                result = await WSInterface.CheckLotList(strItemCode, Location, cmpName, dbName);
            }

            return result;
        }
        public static async Task<DataTable> CheckSerialList(string strItemCode, string Location, string cmpName, string dbName)
        {
            DataTable result;
            if (getoffline())
            {
                result = await Localfunction.CheckSerialList(strItemCode, Location);
            }
            else
            {
                result = await WSInterface.CheckSerialList(strItemCode, Location, cmpName, dbName);
            }

            return result;
        }
        /// <summary>
        /// Offline there is no single-item lookup, so the list lookup runs with a one-element list,
        /// and strManuItemUOMPreset is not passed.
        /// </summary>
        public static async Task<DataTable> GetICItemNoInfo(string itemNo, string custNo, string cmpName, string dbID, string strManuItemUOMPreset)
        {
            DataTable result;
            if (getoffline())
            {
                result = await Localfunction.GetICItemNoInfoList(custNo, new List<string>() { itemNo }, string.Empty);
            }
            else
            {
                result = await WSInterface.GetICItemNoInfo(itemNo, custNo, cmpName, dbID, strManuItemUOMPreset);
            }

            return result;
        }

        /// <summary>
        /// Offline, only the customer id is passed to the local store.
        /// </summary>
        public static async Task<DataTable> GetCustomerInfoWithPXList(string customerID, string cmpName, string dbID)
        {
            DataTable result;
            if (getoffline())
            {
                result = await Localfunction.GetCustomerInfoWithPXList(customerID);
            }
            else
            {
                result = await WSInterface.GetCustomerInfoWithPXList(customerID, cmpName, dbID);
            }

            return result;
        }

        public static async Task<DataTable> GetCustomerShipToLocation(string custID, string cmpName, string DBID)
        {
            DataTable result;
            if (getoffline())
            {
                result = await Localfunction.GetCustomerShipToLocation(custID);
            }
            else
            {
                result = await WSInterface.GetCustomerShipToLocation(custID, cmpName, DBID);
            }
            return result;
        }

        /// <summary>
        /// Offline, stock counts are looked up by item number alone.
        /// </summary>
        public static async Task<DataTable> GetStkCntTab(string itemNo, string DBID, string cmpName)
        {
            DataTable result;
            if (getoffline())
            {
                result = await Localfunction.GetStkCntTab(itemNo);
            }
            else
            {
                result = await WSInterface.GetStkCntTab(itemNo, DBID, cmpName);
            }

            return result;
        }

        /// <summary>
        /// Lot stock comes back as a decimal from either source, and the local call leaves out the
        /// company name.
        /// </summary>
        public static async Task<decimal> CheckLotStock(string cmpName, string strLotNum, string itemcode, string loc)
        {
            decimal result;
            if (getoffline())
            {
                result = await Localfunction.CheckLotStock(strLotNum, itemcode, loc);

            }
            else
            {
                result = await WSInterface.CheckLotStock(cmpName, strLotNum, itemcode, loc);

            }
            return result;
        }

        public static async Task<string> CheckLotForIssues(string lotNo, string itemNo, string location, string cmpName)
        {
            string result = "";
            if (getoffline())
            {

                // The local check is synchronous and returns a collection whose first element
                // becomes the result, so an empty collection throws here.
                result = Localfunction.CheckLotForIssues(lotNo, itemNo, location)[0];

            }
            else
            {
                result = await WSInterface.CheckLotForIssues(lotNo, itemNo, location, cmpName);

            }
            return result;
        }
        public static async Task<string> UnitPriceCheck(string sCurrency, string sItemNo, string sPriceList
           , double dbUnitPrice, string sPUOM, string sLocation, string cmpName)
        {
            string result;
            if (getoffline())
            {
                result = await Localfunction.UnitPriceCheck(sCurrency, sItemNo, sPriceList, dbUnitPrice, sPUOM, sLocation, cmpName);

            }
            else
            {
                result = await WSInterface.UnitPriceCheck(sCurrency, sItemNo, sPriceList, dbUnitPrice, sPUOM, sLocation, cmpName);

            }
            return result;
        }
        /// <summary>
        /// Offline, the prepayment goes through the local store with the same arguments, company
        /// and database id included. Service errors are caught and thrown again, so they reach the
        /// caller as in the other routing methods.
        /// </summary>
        public static async Task<System.Collections.Generic.List<string>> NewOEPrepayment(string docNo, string receiptNo, string paymentCode
            , string custCurrency, string custNo, decimal receiptAmt, int postFlag, string user, string cmpName, string DBID)
        {
            System.Collections.Generic.List<string> result;
            if (getoffline())
            {
                result = await Localfunction.NewOEPrepayment(docNo, receiptNo, paymentCode, custCurrency, custNo, receiptAmt, postFlag, user, cmpName, DBID);

            }
            else
            {
                try
                {
                    result = await WSInterface.NewOEPrepayment(docNo, receiptNo, paymentCode, custCurrency, custNo, receiptAmt, postFlag, user, cmpName, DBID);
                }
                catch (Exception e)
                {
                    throw e;
                }

            }
            return result;
        }
        /// <summary>
        /// Posts a receipt through whichever source the flag picks. As with the prepayment, service
        /// errors are thrown on to the caller.
        /// </summary>
        public static async Task<DataTable> MSPostReceipt(string docNo, string paymentCode, string checkReceipt, string custCurrency
            , string custNo, double receiptAmt, string user, int oearFlag, string cmpName)
        {
            DataTable result;
            if (getoffline())
            {
                result = await Localfunction.MSPostReceipt(docNo, paymentCode, checkReceipt, custCurrency, custNo, receiptAmt, user, oearFlag, cmpName);

            }
            else
            {
                try
                {
                    result = await WSInterface.MSPostReceipt(docNo, paymentCode, checkReceipt, custCurrency, custNo, receiptAmt, user, oearFlag, cmpName);

                }
                catch (Exception e)
                {
                    throw e;
                }

            }
            return result;
        }

        public static async Task<string> CheckSerialForIssues(string serialNo, string itemNo,  string cmpName,  string location)
        {
            string result;
            if (getoffline())
            {
                // The local check takes a fixed true flag where the service takes the company
                // name.
                bool isLocalOnly = true;
                result = Localfunction.CheckSerialForIssues(serialNo, itemNo, isLocalOnly, location);
            }
            else
            {
                result = await WSInterface.CheckSerialForIssues(serialNo, itemNo, cmpName, location);

            }
            return result;
        }

        public static async Task<string> GetSerialFmt(string serialNo, string itemNo,string cmpName, string location)
        {
            string result;
            if (getoffline())
            {
              
                // This local call is synchronous, so the offline path ends before the method's
                // first await and the returned task is already complete. The same holds for the
                // kitting, miscellaneous item and price list lookups below.
                result = Localfunction.GetSerialFmt(serialNo, itemNo, location);
            }
            else
            {
                result = await WSInterface.GetSerialFmt(serialNo, itemNo, cmpName, location);

            }
            return result;
        }
        public static async Task<DataTable> GetKittingItem(string itemNo,string dbname, string cmpName)
        {
            DataTable result;
            if (getoffline())
            {
                // Unlike most local calls, the kitting lookup still gets the database and company
                // names.
                result = Localfunction.GetKittingItem(itemNo, dbname, cmpName);
            }
            else
            {
                result = await WSInterface.GetKittingItem(itemNo, dbname, cmpName);

            }

            return result;
        }
        public static async Task<DataTable> GetMiscellaneousItem(string currency, string lastItemNo, string cmpName
                            , string sItem, string sDesc)
        {
            DataTable result;
            if (getoffline())
            {
                result = Localfunction.GetMiscellaneousItem(currency, lastItemNo, cmpName, sItem, sDesc);
            }
            else
            {
                result = await WS.GetMiscellaneousItem(currency, lastItemNo, cmpName, sItem, sDesc);
            }
            return result;
        }
        /// <summary>
        /// The price list for a currency and item comes from either source, and the local call
        /// leaves out the database id.
        /// </summary>
        public static async Task<System.Collections.Generic.List<string>> LoadCcyItemPriceList(string dbID, string ccy, string item)
        {
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
            if (getoffline())
            {
                result = Localfunction.LoadCcyItemPriceList(ccy, item);
            }
            else
            {
                result = await WS.LoadCcyItemPriceList(dbID, ccy, item);
            }
            return result;
        }

        /// <summary>
        /// There is no offline branch: the search always goes to the service, even when the offline
        /// flag is set. The empty table made first is replaced by the service result.
        /// </summary>
        public static async Task<DataTable> SearchSalesHistory(
            DataTable parameters, string cmpName)
        {
            DataTable resultTable = new DataTable();
            resultTable = await WS.SearchSalesHistory(parameters, cmpName);
            return resultTable;
        }

        /// <summary>
        /// Like SearchSalesHistory, this always calls the service through WS.
        /// </summary>
        public static async Task<DataTable> GetInvoiceSerialLot(
            DataTable parameters, string cmpName)
        {
            DataTable resultTable = new DataTable();
            resultTable = await WS.GetInvoiceSerialLot(parameters, cmpName);
            return resultTable;
        }

        public static async Task<DataTable> GetSalesHistoryDropDown(
            DataTable parameters, string cmpName)
        {
            DataTable resultTable = new DataTable();
            resultTable = await WS.GetSalesHistoryDropDown(parameters, cmpName);
            return resultTable;
        }

        /// <summary>
        /// Always calls WSInterface, whatever the offline flag says.
        /// </summary>
        public static async Task<DataTable> ItemEnquiry(
            DataTable parameters, string cmpName, string dbID)
        {
            DataTable resultTable = new DataTable();
            resultTable = await WSInterface.ItemEnquiry(parameters, cmpName, dbID);
            return resultTable;
        }
    }


}
