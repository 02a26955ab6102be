/*
 * Declares the contract that a remote-service client object must meet: apart from four void,
 * synchronous members, every member returns a Task that callers await. Results come back mostly as
 * System.Data.DataTable, with scalars, string arrays or List<string> for simpler answers. Most
 * members take a cmpName string, and many also take a database identifier under varying names
 * (dbID, DBID, dbName, dbname). Many inputs are plain strings passed by position, so an
 * implementation and its callers must agree on argument order, since the compiler cannot catch
 * swapped string arguments.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;

namespace SalesAnywhere.Model.Functional
{
    public interface IWSInterface
    {
        /// <summary>
        /// SetAuthHeader, NewWS and UpdateConnection take no arguments and return nothing, so their
        /// effect can only show up through side effects on the implementing object or shared state
        /// that later calls depend on.
        /// </summary>
        void SetAuthHeader();
        void NewWS();
        void UpdateConnection();
        Task<DataTable> GetCmpList();
        Task<String> GetDBID(String cmpName);
        Task<DataTable> LoadUser(String userId, String cmpName, String dbID, String userPW);
        /// <summary>
        /// IsUserExistWithNoKey takes only the user id, while IsUserExist adds a key and a company
        /// name; RemoveUserWithNoKey and RemoveUser below differ in the same way, without the
        /// company name.
        /// </summary>
        Task<String> IsUserExistWithNoKey(String userId);
        Task<String> IsUserExist(String userId, String key, string cmpName);
        Task<bool> IsFull();
        Task<String> AddUser(String userId, String cmpName, String dbName, String strPW);
        Task<DataTable> GetPaymCodes(string cmpName);
        Task<DataTable> TrialPermission(string cmpName);
        Task<bool> IsTrial();
        Task<bool> CheckIfExpired();
        Task<bool> RemoveUserWithNoKey(string userID);
        Task<bool> RemoveUser(string userId, string key);
        /// <summary>
        /// The three search members share the same leading parameters: table name, column list,
        /// result map and result-column list. SearchFuncShipViaIsUser adds currUser after cmpName,
        /// and SearchFuncWithCond inserts adCondition and crossView before cmpName. Both of these
        /// are strings, so swapping them still compiles.
        /// </summary>
        Task<DataTable> SearchFunc(string searchTable, List<string> list_Column, string[] resultMap, List<string> list_ResultColumn, string cmpName);
        Task<DataTable> SearchFuncShipViaIsUser(string searchTable, List<string> list_Column, string[] resultMap, List<string> list_ResultColumn, string cmpName, string currUser);
        Task<DataTable> SearchFuncWithCond(string searchTable, List<string> list_column, string[] resultMap, List<string> list_ResultColumn, string adCondition, string crossView, string cmpName);
        /// <summary>
        /// The three item-and-image queries share custId, lastItemNo, cmpName, an int sortType,
        /// search strings and a Boolean isOE. The UomCcy variant appends location, itemGroup and
        /// dbName, and the InGroup variant appends only itemGroup.
        /// </summary>
        Task<DataTable> GetItemInfoAndImage2(String custId, String lastItemNo, String cmpName, int sortType, String sItem, String sDesc, Boolean isOE);
        Task<DataTable> GetItemInfoAndImagewithUomCcy(String custId, String lastItemNo, String cmpName, int sortType, String sItem, String sDesc, Boolean isOE, String location, string itemGroup, string dbName);
        Task<DataTable> GetItemInfoAndImageInGroup(String custId, String lastItemNo, String cmpName, int sortType, String sItem, String sDesc, Boolean isOE, string itemGroup);
        Task<DataTable> GetItemGroupsAndImage(String custId, string cmpName);
        Task<string[]> LoadAllPhyLoc(String dbID);
        Task<DataTable> LoadAllShipVia(String dbID);
        Task<string[]> LoadCcyItemPriceList(String dbID, String ccy, String item);
        /// <summary>
        /// This is the list form of LoadCcyItemPriceList. It accepts many item numbers at once and
        /// returns a DataTable rather than a string array.
        /// </summary>
        Task<DataTable> LoadCcyItemListPriceList(string dbID, String ccy, List<String> items);
        Task<DataTable> GetCustomerInfoWithPXList(string customerID, string cmpName, string dbID);
        Task<DataTable> GetCustomerWithOutstanding(string custID, string cmpName);
        Task<int[]> GetARAgingDates(string cmpName);
        Task<string[]> getCustomizations();
        Task<DataTable> GetSalePersonList(string cmpName);
        Task<DataTable> GetAcctSetList(string cmpName);
        Task<String[]> GetTermsCodeList(string cmpName);
        Task<String[]> GetBillCycleList(string cmpName);
        Task<String[]> GetIntProfileList(string cmpName);
        Task<String[]> GetPriceList(string cmpName);
        Task<DataTable> GetVariousSettingValue(String cmpName);
        Task<DataTable> GetCustomerShipToLocation(string custID, string cmpName, string DBID);
        Task<DataTable> GetStkCntTab(string itemNo, string DBID, string cmpName);
        /// <summary>
        /// GetCustARDocs and the three GetQtyOn members take their inputs as a DataTable. The
        /// column layout is therefore an agreement between caller and implementation that nothing
        /// in the type enforces.
        /// </summary>
        Task<DataTable> GetCustARDocs(DataTable Inputs, string DBID, string cmpName);
        Task<DataTable> GetQtyOnSOdtl(DataTable Inputs, string DBID, string cmpName);
        Task<DataTable> GetQtyOnCommitdtl(DataTable Inputs, string DBID, string cmpName);
        Task<DataTable> GetQtyOnPOdtl(DataTable Inputs, string DBID, string cmpName);
        Task<DataTable> GetListStkCntTab(List<string> itemNos, string DBID, string cmpName);
        Task<DataTable> GetCustomerGroupList(string cmpName);
        Task<DataTable> GetTaxCodeList(string cmpName);
        Task<DataTable> SearchOrderRelatedDoc(string strOEOrderNo, int trantp, string cmpName, string strUser);
        Task<DataTable> GetDefaultUOMAndItemDescList(List<string> itemNOs, string custID, string cmpName);
        Task<DataTable> GetICItemNoInfo(string strICItemNo, string strCusNo, string cmpName, string dbName, string strManuItemUOMPreset);
        Task<DataTable> GetICItemNoInfoList(string custNo, string cmpName, string dbID, List<string> loadList);
        Task<DataTable> CheckLotList(string strItemCode, string Location, string cmpName, string dbName);
        Task<DataTable> CheckUserCustomerGroup(string currUser, string cmpName, string dbName);
        Task<DataTable> CheckSerialList(string strItemCode, string Location, string cmpName, string dbName);
        Task<DataTable> GetOEPXInfo(string custNo, string currency, string itemNo, string uom, string priceList, double quantity, string location, string cmpName, string dbName);
        /// <summary>
        /// The posting members pass an int post flag and, here, the signature as an already encoded
        /// string. Callers must do the encoding before the call, because the parameter type is a
        /// plain string.
        /// </summary>
        Task<DataTable> MSPostOEInvoiceWithHeaders(DataTable headerTable, DataTable datItemList, DataTable datLotItem, DataTable datSerialItem, string cmpName, int PostFlag, string strClientUsr, string encodedSign, string dbname);
        /// <summary>
        /// CalcDocTax returns Double, whereas CheckLotStock returns decimal and NewOEPrepayment
        /// takes a decimal amount. Moving values between them needs explicit casts, and a double
        /// cannot hold every decimal fraction exactly.
        /// </summary>
        Task<Double> CalcDocTax(DataTable headerTable, DataTable datItemList, string cmpName, string strClientUsr, string dbname);
        Task<DataTable> GetPrincingInfo(string custNo, string itemNo, string currency, string uom, string priceList, double quantity, string cmpName);
        Task<string> CheckSerialForIssues(string serialNo, string itemNo, string cmpName, string location);
        Task<string> GetSerialFmt(string serialNo, string itemNo, string cmpName, string location);
        Task<string> CheckLotForIssues(string lotNo, string itemNo, string location, string cmpName);
        Task<string> PrintOEReport(string docNo, int postFlag, string custNo, string cmpName);
        Task<string> PrintOEPickSlip(string docNo, int postFlag, string custNo, string cmpName);
        Task<decimal> CheckLotStock(string cmpName, string strLotNum, string itemcode, string loc);
        Task<bool> isICFracQty(string cmpName);
        Task<DataTable> GetCusAndOECommentInvoiceInfoWithTRANTP(string invNo, int trantp, string ShipOrInvNum, bool isEdit, string cmpName, string DBID);
        /// <summary>
        /// There are four post variants. The Sign form adds an encoded picture, nine ship-to
        /// address fields and a comment. The Partial form instead takes header, item and
        /// to-be-deleted tables plus dbname and has no custNo. PartialSign places encodedPic just
        /// before dbname.
        /// </summary>
        Task<DataTable> MSOEInvInqPostShipOrInv(string shipNo, string orderNo, string custNo, string cmpName, int postFlag, string user, DataTable lotTable, DataTable serialTable);
        Task<DataTable> MSOEInvInqPostShipOrInvSign(string shipNo, string orderNo, string custNo, string cmpName, int postFlag, string user, DataTable lotTable, DataTable serialTable, string encodedPic, string shipToName, string shipToAddr1, string shipToAddr2, string shipToAddr3, string shipToAddr4, string shipToCity, string shipToState, string shipToPostal, string shipToCountry, string OEComment);
        Task<DataTable> MSOEInvInqPostShipOrInvPartial(string shipNo, string orderNo, string cmpName, int postFlag, string user, DataTable headerTable, DataTable datItem, DataTable lotTable, DataTable serialTable, DataTable datToBeDeleted, string dbname);
        Task<DataTable> MSOEInvInqPostShipOrInvPartialSign(string shipNo, string orderNo, string cmpName, int postFlag, string user, DataTable headerTable, DataTable datItem, DataTable lotTable, DataTable serialTable, DataTable datToBeDeleted, string encodedPic, string dbname);
        /// <summary>
        /// EditOrder takes separate tables for deleted and added lines. The two
        /// EditOrderForNewLineHavePosition forms take a header table and have no added-items table,
        /// and the WithLotSerial form adds lot and serial tables before cmpName.
        /// </summary>
        Task<DataTable> EditOrder(string orderNo, DataTable itemTable, DataTable deletedItemTable, DataTable addedItemTable, string cmpName);
        Task<DataTable> EditOrderForNewLineHavePosition(string orderNo, DataTable headerTable, DataTable itemTable, DataTable deletedItemTable, string cmpName, string user, string dbname);
        Task<DataTable> EditOrderForNewLineHavePositionWithLotSerial(string orderNo, DataTable headerTable, DataTable itemTable, DataTable deletedItemTable, DataTable lotTable, DataTable serialTable, string cmpName, string user, string dbname);
        Task<string> VoidOEInvoice(string invoiceNo, string cmpName);
        /// <summary>
        /// NewOEPrepayment returns a List&lt;string&gt; rather than a table, so callers must know
        /// the meaning of each position in that list.
        /// </summary>
        Task<List<string>> NewOEPrepayment(string docNo, string receiptNo, string paymentCode, string custCurrency, string custNo, decimal receiptAmt, int postFlag, string user, string cmpName, string DBID);
        Task<DataTable> MSPostReceipt(string docNo, string paymentCode, string checkReceipt, string custCurrency, string custNo, double receiptAmt, string user, int oearFlag, string cmpName);
        Task<DataTable> CheckOeFuncInvTotWithDateRange(string cmpName, string dateFrom, string dateTo, string user);
        Task<string> PrintDunning(int ageSeq, string invNOs, string newDueDate, string custNo, string cmpName, string comment);
        Task<DataTable> CheckARFuncInvTotWithDateRange(string cmpName, string dateFrom, string dateTo, string user);
        /// <summary>
        /// GetPricingInfo has exactly the same parameter list and return type as GetPrincingInfo
        /// above, so an implementation must supply both members.
        /// </summary>
        Task<DataTable> GetPricingInfo(string custNo, string itemNo, string currency, string uom, string priceList, double quantity, string cmpName);
        Task<DataTable> msPostInvoice(string custNo, DataTable itemTable, string user, string cmpName);
        Task<string> VoidARInvoice(string custNo, DataTable itemTable, string invoiceNo, string cmpName);
        Task<DataTable> GetCusInfoAndInvInfo(string invoiceNo, string cmpName);
        Task<bool> AddCustomer(DataTable custTable, string cmpName);
        Task<bool> UpdateCustomer(DataTable custTable, string cmpName);
        Task<String> GetFMTItemCode(string codeString, string cmpName);
        /// <summary>
        /// The timeout is given as an int count of milliseconds, which caps it at about 24.8 days
        /// (int.MaxValue ms).
        /// </summary>
        void SetTimeOut(int milliSeconds);
        /// <summary>
        /// PrintCrystalReceipt and PrintCrystalReceiptAsPdf take identical arguments but differ in
        /// result: one returns raw bytes and the other returns a string.
        /// </summary>
        Task<Byte[]> PrintCrystalReceipt(string sDocNum, int iPostFlag, string cmpName);
        Task<Byte[]> POSPrintCrystalReceipt(DataTable PrintTable, string cmpName);
        Task<String> POSPrintGetFile(DataTable PrintTable, string cmpName);
        Task<string> PrintCrystalReceiptAsPdf(string sDocNum, int iPostFlag, string cmpName);
        Task<string> UnitPriceCheck(string sCurrency, string sItemNo, string sPriceList, double dbUnitPrice, string sPUOM, string location, string cmpName);
        Task<string> CnName();
        Task<string> CheckARCustomerExist(string custID, string custName, string custTel, string cmpName, string dbName);
        Task<DataTable> GetPaymentGatewayInfo(string cmpName);
        /// <summary>
        /// PaymentRequest sends and receives untyped string lists, so the order and count of
        /// entries are agreements outside the type system.
        /// </summary>
        Task<List<string>> PaymentRequest(List<string> parameters, string cmpName);

        Task<DataTable> GetPromotion(string promotionQRData, string currentUser, string cmpName, string dbName);
        /// <summary>
        /// Promotions are keyed by string id in a Dictionary, so each id appears at most once and
        /// carries one decimal value.
        /// </summary>
        Task<Boolean> InsertPromotionStatistics(Dictionary<string, decimal> promotionIds, string customerNo, string orderNo, string cmpName);

        Task<bool> IsHttps();
        Task<bool> CheckAllowNegative(String cmpName, String stritem);
        Task<bool> DeleteQuotation(string OrderNum, string cmpName);
        Task<string> PrintPaymentReport(string user, string fromDate, string toDate, string cmpName);
        Task<string> GetVersion();
        Task<DataTable> PrepareOfflineData(string strUser, string cmpName, string DBID, int period, string FBToken);

        /// <summary>
        /// PostOffNewDocSign matches PostOffNewDoc except for encodedSign, which sits between
        /// strClientUsr and the reference string.
        /// </summary>
        Task<DataTable> PostOffNewDocSign(string strCustNo, DataTable datItemList, DataTable datLotItem,
        DataTable datSerialItem, string strOEPriceList, string cmpName, int PostFlag, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string strClientUsr, string encodedSign, string referecne);
        Task<DataTable> PostOffNewDoc(string strCustNo, DataTable datItemList, DataTable datLotItem,
        DataTable datSerialItem, string strOEPriceList, string cmpName, int PostFlag, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string strClientUsr, string referecne);
        /// <summary>
        /// Unlike the new-document pair, PostOffInqDoc below does not simply drop the signature. It
        /// also omits the ship-to fields and the comment, and keeps only lot, serial and reference
        /// after the client id.
        /// </summary>
        Task<DataTable> PostOffInqDocSign(string strShipNo, string strORDNo, string strCustNo, string strcmpName, int PostFlag, string strClientID, DataTable datLotItem,
            DataTable datSerialItem, string encodedPic, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string reference);
        Task<DataTable> PostOffInqDoc(string strShipNo, string strORDNo, string strCustNo, string strcmpName, int PostFlag, string strClientID, DataTable datLotItem,
            DataTable datSerialItem, string reference);
        //*****************Notifications*************************//
        Task<bool> UpdateTokenRecord(string newToken, List<string> uuids, string cmpName, string strUser, bool alwayPushLast);
        Task<bool> NotificationRcvd(string Uuid, string cmpName, string strUser);
        /// <summary>
        /// ZipDownloaded takes the uuid that was downloaded plus a separate list of uuids to
        /// delete.
        /// </summary>
        Task<bool> ZipDownloaded(string Uuid, List<string> UuidsToBeDeleted, string cmpName, string strUser);
        /// <summary>
        /// CheckOffDBStatus reports an int status for one uuid, while CheckDBCanDownload checks a
        /// whole list and answers with a string.
        /// </summary>
        Task<int> CheckOffDBStatus(string Uuid, string cmpName, string strUser);
        Task<string> CheckDBCanDownload(List<string> Uuids, string cmpName, string strUser);
        Task<DataTable> GetKittingItem(string itemNo, string dbname, string cmpName);
        Task<DataTable> GetMiscellaneousItem(string currency, string lastItemNo, string cmpName, string sItem, string sDesc);
        /// <summary>
        /// The sales-history members take all their criteria in one DataTable, so the expected
        /// column names are fixed only by agreement with the implementation. ItemEnquiry also adds
        /// a dbID.
        /// </summary>
        Task<DataTable> SearchSalesHistory(DataTable parameters, string cmpName);
        Task<DataTable> GetInvoiceSerialLot(DataTable parameters, string cmpName);
        Task<String> PrintSalesHistory(DataTable parameters, string cmpName);
        Task<DataTable> GetSalesHistoryDropDown(DataTable parameters, string cmpName);
        Task<DataTable> ItemEnquiry(DataTable parameters, string cmpName, string dbID);
    }
}
