/*
 * Shared static state and async wrappers for web service calls. Version thresholds, sort settings,
 * cached item lists and timeout values live in static fields, and each method hands its arguments
 * to the IWSInterface instance resolved through DependencyService. Most wrappers return the
 * service result as it comes and pass SOAP and other exceptions on to the caller. A few reshape
 * data on the way: GetKittingItem groups flat rows into kits, CalcDocTax turns sale items into a
 * row table before sending it, and LoadCcyItemPriceList trims each name. CalcDocTax and
 * PrintSalesHistory switch the shared timeout to the long value for their requests.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Data;
using System.Threading.Tasks;
using SalesAnywhere.Model.Class;

namespace SalesAnywhere.Model.Functional
{
    public static partial class WS
    {
        /// <summary>
        /// Version thresholds are dotted four-part strings held in public fields that are not
        /// readonly, so any code can reassign them. OfflineCompatibleVer and
        /// minVerAutoAssignLotSerialAsSage hold the same value.
        /// </summary>
        public static string OfflineCompatibleVer = "6.8.1.6";
        public static string VersionUnknown = "0.0.0.0";
        public static string minVerforPriceDiscountSecuritySplit = "6.8.0.1";
        public static string minVerforTaxAndOffline = "6.8.1.0";
        public static string minVerforOnHold = "6.8.0.4";
        public static string minVerNewDocInquiry = "6.8.1.4";
        public static string minVerAutoAssignLotSerialAsSage = "6.8.1.6";
        public static string VerForCyroTor = "6.8.1.7";
        public static string VerForCreativeUAT = "6.8.1.8";
        public static string VerForWifiPrinter = "6.8.1.9";
        public static string VerForUpdateCustomer = "6.8.1.10";
        public static string Ver6900 = "6.9.0.0";
        /// <summary>
        /// Starts empty and is a public list shared by every user of WS.
        /// </summary>
        public static List<string> CanAccessLocation = new List<string>();

        /// <summary>
        /// Sort settings shared across the app: both sort values start at 3 and both first values
        /// start at 1.
        /// </summary>
        public static int LSORTBY { get; set; } = 3;
        public static int SSORTBY { get; set; } = 3;
        public static int LFIRST { get; set; } = 1;
        public static int SFIRST { get; set; } = 1;

        /// <summary>
        /// gotServerVersion starts false and serverVersion starts at VersionUnknown, so any read
        /// made before a version is stored sees that value.
        /// </summary>
        private static bool gotServerVersion = false;
        public static string serverVersion = VersionUnknown;
        /// <summary>
        /// A single SessionInfo created when the type is initialized and shared by all static
        /// members.
        /// </summary>
        private static SessionInfo session = new SessionInfo();

        /// <summary>
        /// LongTimeOut is six times ShortTimeOut. CalcDocTax and PrintSalesHistory call
        /// SetLongTimeOut before their requests.
        /// </summary>
        public static readonly int LongTimeOut = 120000;
        public static readonly int ShortTimeOut = 20000;

        /// <summary>
        /// OEItems starts as an empty list but ARItems starts null, so code that reads ARItems has
        /// to handle null until it is assigned.
        /// </summary>
        public static List<OEItemInfo> OEItems = new List<OEItemInfo>();
        public static Dictionary<string, List<UomItemInfo>> ARItems = null;
        public static string errMessage = "";

        /// <summary>
        /// Looked up only once, when the class is first initialized, and every wrapper below calls
        /// through this instance. DependencyService therefore has to be able to supply an
        /// IWSInterface implementation by the time WS is first touched, because the lookup is not
        /// repeated.
        /// </summary>
        private static IWSInterface WSInterface = DependencyService.Get<IWSInterface>();

        private static bool hasServerIsHttps = false;
        private static bool serverIsHttps = false;

        #region Document Inquiry
        #region For Document History Inquiry
        /// <summary>
        /// The document, its lot and serial tables, the encoded picture, the ship-to fields and the
        /// comment all go to the service as given, and the result table comes straight back.
        /// </summary>
        public static async Task<DataTable> PostOffInqDocSign(string strShipNo, string strORDNo, string strCustNo, string strcmpName, int PostFlag, string strClientID, DataTable datLotItem, DataTable datSerialItem, string encodedPic, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string reference)
        {
            try
            {
                return await WSInterface.PostOffInqDocSign(strShipNo, strORDNo, strCustNo, strcmpName, PostFlag, strClientID, datLotItem, datSerialItem, encodedPic, shiptoname, 
                    shiptoaddr1, shiptoaddr2, shiptoaddr3, shiptoaddr4, shiptocity, shiptostate, shiptopostal, shiptocountry, strOEComment, reference);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                // Both catch blocks rethrow the caught exception, so callers see SOAP faults and
                // other failures with their original types. The same pattern repeats in the
                // wrappers below.
                throw e;
            }
            catch (Exception ee)
            {
                throw ee;
            }
        }

        /// <summary>
        /// Same call as PostOffInqDocSign without the picture, ship-to or comment data.
        /// </summary>
        public static async Task<DataTable> PostOffInqDoc(string strShipNo, string strORDNo, string strCustNo, string strcmpName, int PostFlag, string strClientID, DataTable datLotItem, DataTable datSerialItem, string reference)
        {
            try
            {
                return await WSInterface.PostOffInqDoc(strShipNo, strORDNo, strCustNo, strcmpName, PostFlag, strClientID, datLotItem, datSerialItem, reference);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception ee)
            {
                throw ee;
            }
        }
        #endregion

        #region Notification
        /// <summary>
        /// The token, the list of Uuids and the alwaysPushLast flag go to the service as given, and
        /// its boolean reply is returned.
        /// </summary>
        public static async Task<bool> UpdateTokenRecord(string NewToken, List<string> Uuids, string cmpName, string strUser, bool alwaysPushLast)
        {
            try
            {
                return await WSInterface.UpdateTokenRecord(NewToken, Uuids, cmpName, strUser, alwaysPushLast);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception ee)
            {
                throw ee;
            }
        }

        public static async Task<bool> NotificationRcvd(string Uuid, string cmpName, string strUser)
        {
            try
            {
                return await WSInterface.NotificationRcvd(Uuid, cmpName, strUser);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception ee)
            {
                throw ee;
            }
        }
        #region zip
        /// <summary>
        /// Reports one downloaded zip by Uuid, together with the Uuids listed for deletion, and
        /// returns the service's boolean.
        /// </summary>
        public static async Task<bool> ZipDownloaded(string Uuid, List<string> UuidsToBeDeleted, string cmpName, string strUser)
        {
            try
            {
                return await WSInterface.ZipDownloaded(Uuid, UuidsToBeDeleted, cmpName, strUser);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception ee)
            {
                throw ee;
            }
        }
        /// <summary>
        /// Returns the service's integer status for the Uuid without interpreting its codes.
        /// </summary>
        public static async Task<int> CheckOffDBStatus(string Uuid, string cmpName, string strUser)
        {
            try
            {
                return await WSInterface.CheckOffDBStatus(Uuid, cmpName, strUser);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception ee)
            {
                throw ee;
            }
        }
        /// <summary>
        /// Takes several Uuids at once and returns the service's string reply as it is.
        /// </summary>
        public static async Task<string> CheckDBCanDownload(List<string> Uuids, string cmpName, string strUser)
        {
            try
            {
                return await WSInterface.CheckDBCanDownload(Uuids, cmpName, strUser);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception ee)
            {
                throw ee;
            }
        }
        #endregion zip
        #endregion notification

        #region Kitting
        /// <summary>
        /// Builds a KittingItem from flat rows, one row per kit component, with kit fields repeated
        /// on each row. Components are collected into the current kit, and the kit is closed when
        /// the KittingNo of the next row differs or when the last row is reached. The item-level
        /// fields are filled in only while handling the last row.
        /// </summary>
        public static async Task<KittingItem> GetKittingItem(string itemNo, string db, string companyName)
        {
            try
            {
                // Returned as is when the table is null or has no rows, so callers get a
                // KittingItem whose ItemNo, Kits and DefaultKittingNo were never set here.
                KittingItem kittingItem = new KittingItem();

                // The rows are read through GetofflineOrOnlineData, not directly from WSInterface.
                DataTable dt = await GetofflineOrOnlineData.GetKittingItem(itemNo, db, companyName);
                if (dt != null)
                {
                    ObservableCollection<Kit> kitsList = new ObservableCollection<Kit>();

                    Kit kit = new Kit();

                    ObservableCollection<KitComponent> kitcomponentsList = new ObservableCollection<KitComponent>();

                    // Rows must arrive grouped by KittingNo, because a kit is closed as soon as
                    // the next row differs. For example, rows K1, K1, K2 give kit K1 with two
                    // components and kit K2 with one, while rows K1, K2, K1 give three kits with
                    // K1 appearing twice.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Every row except the last adds its component and then looks one row
                        // ahead. i + 1 stays in range because this branch never runs on the final
                        // row.
                        if (i != dt.Rows.Count - 1)
                        {
                            DataRow dr = dt.Rows[i];
                            KitComponent component = new KitComponent();

                            component.ItemNo = dr["Component_ItemNo"].ToString().Trim();
                            component.Description = dr["Component_Desc"].ToString().Trim();
                            component.Qty = dr["Component_Qty"].ToString().Trim();
                            component.UoM = dr["Component_UoM"].ToString().Trim();

                            kitcomponentsList.Add(component);

                            // The comparison uses untrimmed values while the stored KittingNo is
                            // trimmed, so two values that differ only in padding still start
                            // separate kits.
                            if (dr["KittingNo"].ToString() != dt.Rows[i + 1]["KittingNo"].ToString())
                            {
                                kit.KittingNo = dr["KittingNo"].ToString().Trim();
                                kit.KitDescription = dr["KitDescription"].ToString().Trim();
                                kit.Component = kitcomponentsList;

                                kitsList.Add(kit);

                                // A fresh kit and component list for the next group, so the closed
                                // kit keeps its own list.
                                kit = new Kit();
                                kitcomponentsList = new ObservableCollection<KitComponent>();
                            }
                        }
                        else
                        {
                            // The last row always closes the current kit. It either finishes the
                            // running group or forms a one-component kit of its own.
                            DataRow dr = dt.Rows[i];

                            kit.KittingNo = dr["KittingNo"].ToString().Trim();
                            kit.KitDescription = dr["KitDescription"].ToString().Trim();

                            KitComponent component = new KitComponent();

                            component.ItemNo = dr["Component_ItemNo"].ToString().Trim();
                            component.Description = dr["Component_Desc"].ToString().Trim();
                            component.Qty = dr["Component_Qty"].ToString().Trim();
                            component.UoM = dr["Component_UoM"].ToString().Trim();

                            kitcomponentsList.Add(component);

                            kit.Component = kitcomponentsList;

                            kitsList.Add(kit);

                            kit = new Kit();
                            kitcomponentsList = new ObservableCollection<KitComponent>();

                            // These fields are set only from the last row, so DefaultKittingNo is
                            // whatever that row's column holds.
                            kittingItem.ItemNo = itemNo;
                            kittingItem.Kits = kitsList;
                            kittingItem.DefaultKittingNo = dr["DefaultKittingNo"].ToString().Trim();
                        }

                    }
                }

                return kittingItem;
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
        }
        #endregion

        #region Misc
        /// <summary>
        /// All five arguments go to the service as given, and its table is returned as it comes.
        /// </summary>
        public static async Task<DataTable> GetMiscellaneousItem(string currency, string lastItemNo, string cmpName, string sItem, string sDesc)
        {
            try
            {
                return await WSInterface.GetMiscellaneousItem(currency, lastItemNo, cmpName, sItem, sDesc);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception ee)
            {
                throw ee;
            }
        }
        #endregion

        #region PriceList
        /// <summary>
        /// Returns the service's price list names trimmed and in their original order, duplicates
        /// included.
        /// </summary>
        public static async Task<List<string>> LoadCcyItemPriceList(string dbID, string ccy, string item)
        {
            List<string> priceListCollection = new List<string>();

            try
            {
                var list = await WSInterface.LoadCcyItemPriceList(dbID, ccy, item);
                // A null list from the service gives an empty list instead of null.
                if (list != null)
                {
                    foreach (string s in list)
                    {
                        priceListCollection.Add(s.Trim());
                    }
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception ee)
            {
                throw ee;
            }

            return priceListCollection;
        }

        /// <summary>
        /// Unlike LoadCcyItemPriceList, this returns the table without trimming any values.
        /// </summary>
        public static async Task<DataTable> LoadCcyItemListPriceList(string dbID, string ccy, List<string> items)
        {
            try
            {
                return await WSInterface.LoadCcyItemListPriceList(dbID, ccy, items);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception ee)
            {
                throw ee;
            }
        }
        #endregion

        #region Tax
        public static async Task<double> CalcDocTax(DataTable headerTable, ObservableCollection<SaleItem> items, string cmpName, string user, string dbname)
        {
            // With no items there is no service call and no timeout change, and the tax is 0.
            if (items.Count == 0)
            {
                return 0;
            }

            // The shared timeout is switched to the long value before the table is built and sent,
            // and it is set back to the short value after the service returns.
            SetLongTimeOut();

            double postTax = 0;
            // Each item's list is passed along with oeSalesCols and oeSalesTypes, so the order in
            // which values are added below has to stay in step with those column lists.
            DataTable itemsTable = DataTableHelper.CreateTable("PresalesList", PostConfig.oeSalesCols, PostConfig.oeSalesTypes);

            foreach (SaleItem item in items)
            {
                var index = items.IndexOf(item);
                List<string> list = new List<string>();
                list.Add(item.itemNo);
                list.Add(item.description);
                list.Add(item.location);
                list.Add(item.uom);
                list.Add(item.puom);
                list.Add(item.quantity.ToString());
                list.Add(item.discount);
                list.Add(item.discountAmt);
                list.Add(item.discount);
                list.Add(item.unitPrice.ToString());
                list.Add(item.amount.ToString());
                // Lot and serial flags are sent as "1" or "0", while Override below is sent as
                // "true" or "false".
                if (item.hasLot)
                {
                    list.Add("1");
                }
                else
                {
                    list.Add("0");
                }
                if (item.hasSerial)
                {
                    list.Add("1");
                }
                else
                {
                    list.Add("0");
                }
                list.Add(item.convertFactor.ToString());
                if (item.Override)  
                {
                    list.Add("true");
                }
                else
                {
                    list.Add("false");
                }
                list.Add(item.ori_u_px.ToString());
                list.Add(item.comment);

                // An empty or null line price list falls back to price_list from the first header
                // row, so headerTable needs at least one row whenever an item has no price list of
                // its own.
                list.Add(string.IsNullOrEmpty(item.LinePriceList) ? headerTable.Rows[0]["price_list"].ToString() : item.LinePriceList);

                list.Add(item.KittingNo);
                list.Add(item.itemType);
                // The expected ship date is formatted with SageDateFormat.
                list.Add(item.lineExpectedShipDate.ToString(SageDateFormat));
                list.Add(item.lineShipVia);
                list.Add(item.quantityCommit.ToString());
                list.Add(item.lineDisAmtOver ? "1" : "0");

                // The returned table is kept, so each row is added to the table produced by the
                // previous pass.
                itemsTable = DataTableHelper.AddRowToTable(itemsTable, PostConfig.oeSalesCols, PostConfig.oeSalesTypes, list);
            }

            try
            {
                postTax = await WSInterface.CalcDocTax(headerTable, itemsTable, cmpName, user, dbname);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception ee)
            {
                throw ee;
            }

            // Reached only after the service has returned a tax value.
            SetShortTimeOut();
            return postTax;
        }
        #endregion
        #endregion

        #region Sales History
        public static async Task<DataTable> SearchSalesHistory(DataTable parameters, string cmpName)
        {

            // This empty table is replaced by whatever the service returns.
            DataTable table = new DataTable();

            try
            {
                table = await WSInterface.SearchSalesHistory(parameters, cmpName);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception ee)
            {
                // Failures other than SOAP ones are replaced by the exception nested two levels
                // inside them, when there is one.
                throw ee.InnerException?.InnerException ?? ee;
            }

            return table;
        }

        public static async Task<DataTable> GetInvoiceSerialLot(DataTable parameters, string cmpName)
        {

            DataTable table = new DataTable();

            try
            {
                table = await WSInterface.GetInvoiceSerialLot(parameters, cmpName);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception ee)
            {
                // Uses the same unwrapping as SearchSalesHistory. For example, a failure wrapping
                // X, which in turn wraps Y, is rethrown as Y, while a failure nested less than two
                // levels deep is rethrown as itself.
                throw ee.InnerException?.InnerException ?? ee;
            }

            return table;
        }

        public static async Task<string> PrintSalesHistory(DataTable parameters, string cmpName)
        {
            try
            {
                // Sets the shared timeout to the long value before the request. Nothing in this
                // method sets it back, so later calls keep the long timeout until something else
                // changes it.
                WS.SetLongTimeOut();
                return await WSInterface.PrintSalesHistory(parameters, cmpName);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception ee)
            {
                throw ee;
            }
        }

        public static async Task<DataTable> GetSalesHistoryDropDown(DataTable parameters, string cmpName)
        {

            DataTable table = new DataTable();

            try
            {
                table = await WSInterface.GetSalesHistoryDropDown(parameters, cmpName);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception ee)
            {
                // Same two-level unwrapping as the other sales history lookups.
                throw ee.InnerException?.InnerException ?? ee;
            }

            return table;
        }
        #endregion
    }
}
