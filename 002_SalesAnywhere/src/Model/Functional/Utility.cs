/*
 * Holds the shared state of the sale being built (selected customer, line items, document type,
 * promotion) as static members, plus helpers that load, check and format that state. Copying a
 * document goes through PrepareDocumentInfo or PrepareDocumentItemsOnly. These fetch the customer
 * from WS, rebuild saleItemCollection and push header values into the static Sale fields.
 * initCacheSerialAndLot turns the lines of saleItemCollection into per-item, per-location caches
 * of serials and lots; CheckSerialVaildList and CheckLotVaildList merge those caches with the
 * server's list, and ClearSpecificSerial and ClearSpecificLot release assignments. Stock figures
 * are fetched once per item into StockInfoDict and read back through GetStockInfo, while the
 * number helpers format with current-culture separators and the selected customer's decimal count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SalesAnywhere.Model.Functional
{
    public class Utility
    {
        /// <summary>
        /// Values taken by currentType: AR sale, OE sale, quotation and dunning.
        /// PrepareDocumentInfo switches between the OE and quotation values, and
        /// InitGlobalFlagAndObjects sets currentType to -1 meaning none.
        /// </summary>
        public static readonly int SALE_TYPE_AR = 1;
        public static readonly int SALE_TYPE_OE = 2;
        public static readonly int SALE_TYPE_QUOTE = 3;
        public static readonly int SALE_TYPE_DUNNING = 4;
        // TRANTP codes of an OE document inquiry: order, shipment, invoice, quotation.
        public static readonly int TRAN_ORDER = 0;
        public static readonly int TRAN_SALE = 1;
        public static readonly int TRAN_RETURN = 2;
        public static readonly int TRAN_QUOTE = 3;
        // sortType of SearchActivity.SearchSaleItem (the first item_picker entry).
        public enum SEARCH_BY { ITEM_NO = 0 }

        /// <summary>
        /// Document stages held in Sale.currentDocType, taken from an InvoiceInfo postFlag.
        /// getInvoicePostFlagByPostParam maps onto these. The serial and lot checks treat an order
        /// being edited, or -1, as the case that reads the item/location caches.
        /// </summary>
        public static readonly int SALE_STAGE_ORDER = 0;
        public static readonly int SALE_STAGE_SHIPMENT = 1;
        public static readonly int SALE_STAGE_INVOICE = 2;
        public static readonly int SALE_STAGE_QUOTATION = 3;

        public static readonly int INQ_STAGE_SHIP = 0;
        public static readonly int INQ_STAGE_INVOICE = 1;
        public static readonly int INQ_STAGE_SHIP_INVOICE = 2;
        public static readonly int INQ_STAGE_ORDER = 3;

        public static bool bFromQR = false;
        public static string qrCustomer;

        public static ObservableCollection<DunningInfo> DunningCollection_1;
        public static ObservableCollection<DunningInfo> DunningCollection_2;
        public static ObservableCollection<DunningInfo> DunningCollection_3;
        public static ObservableCollection<DunningInfo> DunningCollection_4;
        public static ObservableCollection<DunningInfo> SelectedDunningCollection;

        public static List<SalesPerson> SalesPeople;

        private static string crlf;

        public static PhoneContact selectedContact;

        public static List<int> agingPeriod = null;

        /// <summary>
        /// Customer of the document in progress. Both copy methods replace it, and the number
        /// helpers read its decimals field, falling back to 2 when it can't be read.
        /// </summary>
        public static Customer selectedCustomer { get; set; } = null;
        public static Customer defaultCustomer { get; set; } = null;
        public static Customer cachedSelectedCustomer { get; set; } = null;
        public static Customer tempSelectedCustomer { get; set; } = null;

        public static string UUID { get; set; } = string.Empty;

        /// <summary>
        /// Lines of the document in progress. initCacheSerialAndLot builds the serial and lot
        /// caches from it, and the copy methods rebuild it as a new collection sorted by
        /// LineNoAsInt.
        /// </summary>
        public static ObservableCollection<SaleItem> saleItemCollection { get; set; } = null;
        public static ObservableCollection<SaleItem> removedItemCollection { get; set; } = null;
        public static ObservableCollection<SaleItem> addedItemCollection { get; set; } = new ObservableCollection<SaleItem>();

        /// <summary>
        /// Serials the loaded document already held, keyed by item number and then location. Only
        /// initCacheSerialAndLot fills it from the lines; CheckSerialVaildList reads it as the
        /// baseline to compare assignments against.
        /// </summary>
        static Dictionary<string, Dictionary<string, List<SerialItem>>> serialCacheOriginDictionary = new Dictionary<string, Dictionary<string, List<SerialItem>>>();
        /// <summary>
        /// Serial codes assigned now, with the same keys as the origin cache. It starts equal to
        /// that cache, and ClearSpecificSerial removes codes from it.
        /// </summary>
        public static Dictionary<string, Dictionary<string, List<string>>> serialCacheAssignedDictionary = new Dictionary<string, Dictionary<string, List<string>>>();
        /// <summary>
        /// Lots the loaded document held, keyed by item number and then location, with one LotItem
        /// per lot code whose quantities are summed when a code repeats.
        /// </summary>
        static Dictionary<string, Dictionary<string, List<LotItem>>> lotCacheOriginDictionary = new Dictionary<string, Dictionary<string, List<LotItem>>>();
        /// <summary>
        /// Lot quantities assigned now, with the same keys. ClearSpecificLot lowers a lot's
        /// quantity but leaves its entry in the list even at zero.
        /// </summary>
        public static Dictionary<string, Dictionary<string, List<LotItem>>> lotCacheAssignedDictionary = new Dictionary<string, Dictionary<string, List<LotItem>>>();
        // Server lots that LotPage's restore found valid, each with its item and location.
        public static List<LotItem> lotInfoWebCache = new List<LotItem>();

        //cache for stock information that related with item
        public static Dictionary<string, List<StockInfo>> StockInfoDict = new Dictionary<string, List<StockInfo>>();
        /// <summary>
        /// One of the SALE_TYPE values, or -1 after InitGlobalFlagAndObjects.
        /// getInvoicePostFlagByPostParam and PrepareDocumentInfo change it as a side effect.
        /// </summary>
        public static int currentType { get; set; }
        public static int nextPostDocType { get; set; }

        public static bool IsSigned = false;

        public static string defaultLocation { get; set; }

        /// <summary>
        /// Line being worked on and its position in the collection; InitGlobalFlagAndObjects clears
        /// the item and uses -1 for no index.
        /// </summary>
        public static SaleItem temp_selectedItem { get; set; }
        public static int temp_selectedItemIndex { get; set; }
        /// <summary>
        /// Application.Current cast to the app's own App class; an explicit cast throws if the
        /// running application is of another type.
        /// </summary>
        public static App App { get { return (App)Application.Current; } }

        public static bool AdjustedIsHttps { get; set; }
        /// <summary>
        /// Promotion stamped on the lines that PrepareDocumentInfo merges in when isPromotion is
        /// set; InitGlobalFlagAndObjects resets it to null.
        /// </summary>
        public static Promotion LastPromotion { get; set; }

        /// <summary>
        /// Dotted web service version that CompareWebServiceVer checks against WS thresholds to
        /// pick request shapes and code paths.
        /// </summary>
        public static string currentVersion { get; set; }

        public static bool DirectToPOS { get; set; } = false;
        public static bool IsPosMode { get; set; } = false;
        public static bool PosFullSale { get; set; } = true;

        public static bool isPromotionFromHomePage = false;

        /// <summary>
        /// Both overloads produce display text through ShowAlert. The string overload wraps the
        /// text in a plain Exception, so the SOAP branch never applies and only the message markers
        /// decide the result.
        /// </summary>
        internal static string ParseError(Exception ex)
        {
            return ShowAlert(ex);
        }

        internal static string ParseError(string msg)
        {
            return ShowAlert(new Exception(msg));
        }

        public static Cache Cache
        {
            get;
            set;
        }

        public static string SignString;

        /// <summary>
        /// Decimal places shown and accepted for quantities when fractional quantities are allowed,
        /// and for AR quantities at any setting.
        /// </summary>
        private static int SAGE_QTY_DECIMALS = 4;


        public static bool NewLineSwitch { get; set; }

        /// <summary>
        /// Rejects a quantity with a fractional part when fractional IC quantities are off, and for
        /// serial items at any setting. E.g. "2.5" gives 2.5 % 1 = 0.5, so it is refused for a
        /// serial item, while "3" gives 0 and passes; Math.Abs makes "-2.5" behave the same.
        /// double.Parse follows the current culture and throws on unreadable text, so callers must
        /// pass a number.
        /// </summary>
        public static bool IsAllowedQty(string input, bool isSerialItem)
        {
            if ((Math.Abs(double.Parse(input) % 1) > double.Epsilon) && (!WS.ICALLOWFRACQTY || isSerialItem))
            {
                return false;
            }

            return true;
        }

        #region "Serial & Lot"

        /// <summary>
        /// Rebuilds all four serial and lot caches from saleItemCollection, so the origin and
        /// assigned caches start out identical. Only lines with itemType "1" that carry serials or
        /// lots contribute, and a null collection leaves every cache empty. ClearSpecificSerial and
        /// ClearSpecificLot later change only the assigned caches, so the origin caches keep what
        /// the document held when this ran.
        /// </summary>
        public static void initCacheSerialAndLot()
        {
            //Serial
            serialCacheOriginDictionary = new Dictionary<string, Dictionary<string, List<SerialItem>>>();
            serialCacheAssignedDictionary = new Dictionary<string, Dictionary<string, List<string>>>();
            if (saleItemCollection != null)
            {
                foreach (SaleItem item in saleItemCollection)
                {
                    // Serial lines feed both caches from originSerialInfo, the serials the line
                    // was loaded with.
                    if (item.itemType == "1" && item.hasSerial && item.originSerialInfo.Count > 0)
                    {
                        foreach (SerialItem tmpSerial in item.originSerialInfo)
                        {
                            // Each loaded serial also counts as assigned, because the document
                            // holds it at this point.
                            AddToSerialOriginCacheDictionary(tmpSerial, item.itemNo, item.location);
                            AddToSerialAssignedCacheDictionary(tmpSerial.Serial, item.itemNo, item.location);
                        }
                    }
                }
            }

            //Lot
            lotCacheOriginDictionary = new Dictionary<string, Dictionary<string, List<LotItem>>>();
            lotCacheAssignedDictionary = new Dictionary<string, Dictionary<string, List<LotItem>>>();
            if (saleItemCollection != null)
            {
                foreach (SaleItem item in saleItemCollection)
                {
                    // Lot lines feed both caches from lotNo; the add methods merge a repeated lot
                    // code within the same item and location into one entry.
                    if (item.itemType == "1" && item.hasLot && item.lotNo.Count > 0)
                    {
                        foreach (LotItem tmpLot in item.lotNo)
                        {
                            AddTolotOriginCacheDictionary(tmpLot.lot, item.location, tmpLot.quantity, item.itemNo);
                            AddTolotAssignedCacheDictionary(tmpLot.lot, item.location, tmpLot.quantity, item.itemNo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends the serial to the list for itemNo and location, creating the inner dictionary
        /// and the list when they are missing. A repeated serial is stored again as a separate
        /// entry.
        /// </summary>
        public static void AddToSerialOriginCacheDictionary(SerialItem Serial, string itemNo, string location)
        {
            if (serialCacheOriginDictionary.ContainsKey(itemNo))
            {
                if (serialCacheOriginDictionary[itemNo].ContainsKey(location))
                {
                    serialCacheOriginDictionary[itemNo][location].Add(Serial);
                }
                else
                {
                    List<SerialItem> SerialList = new List<SerialItem>();
                    SerialList.Add(Serial);
                    serialCacheOriginDictionary[itemNo].Add(location, SerialList);
                }
            }
            else
            {
                List<SerialItem> SerialList = new List<SerialItem>();
                SerialList.Add(Serial);
                Dictionary<string, List<SerialItem>> SerialDict = new Dictionary<string, List<SerialItem>>();
                SerialDict.Add(location, SerialList);
                serialCacheOriginDictionary.Add(itemNo, SerialDict);

            }
        }

        /// <summary>
        /// Same nesting as the origin method but stores only the serial code. A repeated code is
        /// kept twice, and ClearSpecificSerial removes one occurrence per call.
        /// </summary>
        public static void AddToSerialAssignedCacheDictionary(string SerialCode, string itemNo, string location)
        {
            if (serialCacheAssignedDictionary.ContainsKey(itemNo))
            {
                if (serialCacheAssignedDictionary[itemNo].ContainsKey(location))
                {
                    serialCacheAssignedDictionary[itemNo][location].Add(SerialCode);
                }
                else
                {
                    List<string> SerialList = new List<string>();
                    SerialList.Add(SerialCode);
                    serialCacheAssignedDictionary[itemNo].Add(location, SerialList);
                }
            }
            else
            {
                List<string> SerialList = new List<string>();
                SerialList.Add(SerialCode);
                Dictionary<string, List<string>> SerialDict = new Dictionary<string, List<string>>();
                SerialDict.Add(location, SerialList);
                serialCacheAssignedDictionary.Add(itemNo, SerialDict);

            }
        }

        /// <summary>
        /// Adds quantity to the lot's entry for itemNo and location, or creates the entry. E.g.
        /// adding lot L1 with 2 and then L1 with 3 leaves one L1 entry holding 5. The parameter
        /// order (lot, location, quantity, item) differs from the serial methods.
        /// </summary>
        public static void AddTolotOriginCacheDictionary(string lotCode, string location, double quantity, string itemNo)
        {
            if (lotCacheOriginDictionary.ContainsKey(itemNo))
            {
                if (lotCacheOriginDictionary[itemNo].ContainsKey(location))
                {
                    // The search runs on a snapshot list, and the index found is then applied to
                    // the cached list, which has the same order. When no entry has the lot,
                    // FirstOrDefault yields null and the index is -1 unless the list holds a null,
                    // so the code falls to the add branch.
                    List<LotItem> conlist = new List<LotItem>(lotCacheOriginDictionary[itemNo][location]);
                    int idx = conlist.IndexOf(conlist.Where(x => x.lot == lotCode).FirstOrDefault());
                    if (idx >= 0)
                    {
                        lotCacheOriginDictionary[itemNo][location][idx].quantity += quantity;
                    }
                    else
                    {
                        lotCacheOriginDictionary[itemNo][location].Add(new LotItem(lotCode, quantity));
                    }

                }
                else
                {
                    List<LotItem> lotList = new List<LotItem>();
                    lotList.Add(new LotItem(lotCode, quantity));
                    lotCacheOriginDictionary[itemNo].Add(location, lotList);
                }
            }
            else
            {
                List<LotItem> lotList = new List<LotItem>();
                lotList.Add(new LotItem(lotCode, quantity));
                Dictionary<string, List<LotItem>> lotDict = new Dictionary<string, List<LotItem>>();
                lotDict.Add(location, lotList);
                lotCacheOriginDictionary.Add(itemNo, lotDict);
            }
        }

        /// <summary>
        /// Same merging as AddTolotOriginCacheDictionary, applied to the assigned cache, so a lot
        /// assigned twice at one location sums into a single quantity.
        /// </summary>
        public static void AddTolotAssignedCacheDictionary(string lotCode, string location, double quantity, string itemNo)
        {
            if (lotCacheAssignedDictionary.ContainsKey(itemNo))
            {
                if (lotCacheAssignedDictionary[itemNo].ContainsKey(location))
                {
                    List<LotItem> conlist = new List<LotItem>(lotCacheAssignedDictionary[itemNo][location]);
                    int idx = conlist.IndexOf(conlist.Where(x => x.lot == lotCode).FirstOrDefault());
                    if (idx >= 0)
                    {
                        lotCacheAssignedDictionary[itemNo][location][idx].quantity += quantity;
                    }
                    else
                    {
                        lotCacheAssignedDictionary[itemNo][location].Add(new LotItem(lotCode, quantity));
                    }
                }
                else
                {
                    List<LotItem> lotList = new List<LotItem>();
                    lotList.Add(new LotItem(lotCode, quantity));
                    lotCacheAssignedDictionary[itemNo].Add(location, lotList);
                }
            }
            else
            {
                List<LotItem> lotList = new List<LotItem>();
                lotList.Add(new LotItem(lotCode, quantity));
                Dictionary<string, List<LotItem>> lotDict = new Dictionary<string, List<LotItem>>();
                lotDict.Add(location, lotList);
                lotCacheAssignedDictionary.Add(itemNo, lotDict);
            }
        }

        /// <summary>
        /// Builds the lot list a picker shows for a line: the server's lots with their qtyAvail,
        /// corrected for what this document holds. Quantities held at load but no longer assigned
        /// are added back, and quantities assigned beyond the loaded ones are taken off. Lots left
        /// at zero or below are dropped. E.g. held L1 = 5, now assigned L1 = 3, server qtyAvail 10:
        /// NeedToAdd L1 = 5 - 3 = 2, NeedToDelete L1 = 3 - 5 = -2 is discarded, so L1 shows 12.
        /// </summary>
        public static List<LotItem> CheckLotVaildList(string itemNo, string location, List<LotItem> LotListWeb, SaleItem CurrentLineItem)
        {
            // ToList makes a new list over the same LotItem objects, so the qtyAvail changes below
            // are made on the entries the caller passed in.
            List<LotItem> tmpLotListWeb = LotListWeb.ToList();
            List<LotItem> DicOriginLot = new List<LotItem>();
            List<LotItem> DicAssignLot = new List<LotItem>();
            List<LotItem> NeedToAdd = new List<LotItem>();
            List<LotItem> NeedToDelete = new List<LotItem>();
            // A missing item or location key leaves the baseline empty, so in the cache-based mode
            // nothing is added back or taken off.
            if (lotCacheOriginDictionary.ContainsKey(itemNo) && lotCacheOriginDictionary[itemNo].ContainsKey(location))
            {
                DicOriginLot = lotCacheOriginDictionary[itemNo][location];
            }
            if (lotCacheAssignedDictionary.ContainsKey(itemNo) && lotCacheAssignedDictionary[itemNo].ContainsKey(location))
            {
                DicAssignLot = lotCacheAssignedDictionary[itemNo][location];
            }
            // Edited orders and new documents (-1) take the baseline from the caches, which pool
            // every line of the item at that location. Other stages use only this line's
            // originLotInfo here and its lotNo for the delete side.
            if ((Sale.currentDocType == SALE_STAGE_ORDER && Sale.isEdit) || Sale.currentDocType == -1)
            {
                NeedToAdd = DicOriginLot.Select(x => new LotItem(x)).ToList();
            }
            else
            {
                NeedToAdd = CurrentLineItem.originLotInfo.Select(x => new LotItem(x)).ToList();
            }
            //we need to remove not available lot as good , so in here we need to 
            // 1. if the orign lot item is in assigned cache we only need to remove the quantity that in assigned cache
            // 2. in edit time , if the origin and assigned are same , we don't need to do anything
            for (int i = NeedToAdd.Count - 1; i >= 0; i--)
            {
                // Subtracts the first assigned entry with the same lot code. The caches hold one
                // entry per lot, so in the cache-based mode this is the whole assigned quantity.
                if (DicAssignLot.Where(x => x.lot == NeedToAdd[i].lot).Count() > 0)
                {
                    NeedToAdd[i].quantity -= DicAssignLot.Where(x => x.lot == NeedToAdd[i].lot).First().quantity;
                }
            }


            // The delete side is chosen by the same mode test as the add side, so both compare
            // like with like.
            if ((Sale.currentDocType == SALE_STAGE_ORDER && Sale.isEdit) || Sale.currentDocType == -1)
            {
                NeedToDelete = DicAssignLot.Select(x => new LotItem(x)).ToList();
            }
            else
            {
                NeedToDelete = CurrentLineItem.lotNo.Select(x => new LotItem(x)).ToList();
            }
            // Only the quantity assigned above the loaded amount still has to come off the server
            // figure.
            for (int i = NeedToDelete.Count - 1; i >= 0; i--)
            {
                if (DicOriginLot.Where(x => x.lot == NeedToDelete[i].lot).Count() > 0)
                {
                    NeedToDelete[i].quantity -= DicOriginLot.Where(x => x.lot == NeedToDelete[i].lot).First().quantity;
                }
            }

            // A zero or negative remainder means there is nothing to add back or take off for that
            // lot.
            for (int i = NeedToAdd.Count - 1; i >= 0; i--)
            {
                if (NeedToAdd[i].quantity <= 0)
                {
                    NeedToAdd.RemoveAt(i);
                }
            }
            for (int i = NeedToDelete.Count - 1; i >= 0; i--)
            {
                if (NeedToDelete[i].quantity <= 0)
                {
                    NeedToDelete.RemoveAt(i);
                }
            }
            //replace the quantity in tmp list with NeedToAdd and delete  specific quantity
            foreach (LotItem templot in NeedToAdd)
            {
                // A lot the server list lacks is added with quantity 0 and qtyAvail equal to the
                // held amount, so it can still be picked.
                if (tmpLotListWeb.Where(x => x.lot == templot.lot).Count() > 0)
                {
                    tmpLotListWeb.Where(x => x.lot == templot.lot).First().qtyAvail += templot.quantity;
                }
                else
                {
                    var item = new LotItem();
                    item.quantity = 0;
                    item.lot = templot.lot;
                    item.qtyAvail = templot.quantity;
                    item.itemno = itemNo;
                    item.location = location;
                    item.StockDate = templot.StockDate;
                    item.ExpireDate = templot.ExpireDate;
                    tmpLotListWeb.Add(item);
                }
            }
            // Lots the server list lacks are skipped here, since there is no availability to
            // reduce.
            foreach (LotItem templot in NeedToDelete)
            {
                if (tmpLotListWeb.Where(x => x.lot == templot.lot).Count() > 0)
                {
                    tmpLotListWeb.Where(x => x.lot == templot.lot).First().qtyAvail -= templot.quantity;
                }
            }

            // Only lots with some availability left are offered.
            var qtyZeroRemove = tmpLotListWeb.Where(x => x.qtyAvail > 0).ToList();
            List<LotItem> DisplayLotList = new List<LotItem>();

            // LSORTBY picks the key: 1 lot code, 2 stock date, 3 expiry date, with lot code
            // breaking ties. LFIRST picks the direction: 1 ascending, 2 descending. Any other pair
            // of values leaves the returned list empty.
            if (WS.LSORTBY == 1 && WS.LFIRST == 1)
            {
                DisplayLotList = qtyZeroRemove.OrderBy(o => o.lot).ToList();
            }
            if (WS.LSORTBY == 1 && WS.LFIRST == 2)
            {
                DisplayLotList = qtyZeroRemove.OrderByDescending(o => o.lot).ToList();
            }
            if (WS.LSORTBY == 2 && WS.LFIRST == 1)
            {
                DisplayLotList = qtyZeroRemove.OrderBy(o => o.StockDate).ThenBy(o => o.lot).ToList();
            }
            if (WS.LSORTBY == 2 && WS.LFIRST == 2)
            {
                DisplayLotList = qtyZeroRemove.OrderByDescending(o => o.StockDate).ThenByDescending(o => o.lot).ToList();
            }
            if (WS.LSORTBY == 3 && WS.LFIRST == 1)
            {
                DisplayLotList = qtyZeroRemove.OrderBy(o => o.ExpireDate).ThenBy(o => o.lot).ToList();
            }
            if (WS.LSORTBY == 3 && WS.LFIRST == 2)
            {
                DisplayLotList = qtyZeroRemove.OrderByDescending(o => o.ExpireDate).ThenByDescending(o => o.lot).ToList();
            }

            return DisplayLotList;
        }

        /// <summary>
        /// The entries of lotInfoWebCache for the lot of the item at the location; item and location
        /// are matched case-insensitively after trimming.
        /// </summary>
        public static List<LotItem> IsLotValid(string itemNo, string location, string lot)
        {
            // itemno and location are trimmed and upper-cased on both sides, but the lot code must
            // match exactly, case included.
            return lotInfoWebCache.Where(x => x.lot == lot && x.itemno.ToUpper().Trim() == itemNo.ToUpper().Trim() && x.location.ToUpper().Trim() == location.ToUpper().Trim()).ToList();
        }

        /// <summary>
        /// Serial form of CheckLotVaildList, working with whole serials instead of quantities.
        /// Serials held at load but no longer assigned are appended to the server list, and serials
        /// assigned now that were not held at load are removed from it. E.g. held {S1,S2}, assigned
        /// {S2,S3}, server {S3,S4}: S1 is added back and S3 removed, giving {S4,S1} before sorting
        /// by WS.SSORTBY and WS.SFIRST.
        /// </summary>
        public static List<SerialItem> CheckSerialVaildList(string itemNo, string location, List<SerialItem> SerialListWeb, SaleItem CurrentLineItem)
        {
            List<SerialItem> OriginalSerials = SerialListWeb.ToList();
            List<SerialItem> DicOriginSerial = new List<SerialItem>();
            List<string> DicAssignSerial = new List<string>();
            if (serialCacheOriginDictionary.ContainsKey(itemNo) && serialCacheOriginDictionary[itemNo].ContainsKey(location))
            {
                DicOriginSerial = serialCacheOriginDictionary[itemNo][location];
            }
            if (serialCacheAssignedDictionary.ContainsKey(itemNo) && serialCacheAssignedDictionary[itemNo].ContainsKey(location))
            {
                DicAssignSerial = serialCacheAssignedDictionary[itemNo][location];
            }


            List<SerialItem> NeedToAdd = new List<SerialItem>();
            // Same mode test as the lot check: edited orders and new documents use the pooled
            // caches, while other stages use this line's originSerialInfo and serialNo.
            if ((Sale.currentDocType == SALE_STAGE_ORDER && Sale.isEdit) || Sale.currentDocType == -1)
            {
                NeedToAdd = DicOriginSerial.Select(x => new SerialItem(x)).ToList();
            }
            else
            {
                NeedToAdd = CurrentLineItem.originSerialInfo.Select(x => new SerialItem(x)).ToList();
            }
            // A loaded serial that is still assigned stays taken, so it is not offered back.
            for (int i = NeedToAdd.Count - 1; i >= 0; i--)
            {
                if (DicAssignSerial.Contains(NeedToAdd[i].Serial))
                {
                    NeedToAdd.RemoveAt(i);
                }
            }


            List<string> NeedToDelete = new List<string>();
            if ((Sale.currentDocType == SALE_STAGE_ORDER && Sale.isEdit) || Sale.currentDocType == -1)
            {
                NeedToDelete = DicAssignSerial.ToList();
            }
            else
            {
                NeedToDelete = CurrentLineItem.serialNo.ToList();
            }
            // A serial assigned now that was also held at load is already absent from the server
            // list's count of free serials, so it is not removed again.
            for (int i = NeedToDelete.Count - 1; i >= 0; i--)
            {
                if (DicOriginSerial.Where(x => x.Serial == NeedToDelete[i]).Count() > 0)
                {
                    NeedToDelete.RemoveAt(i);
                }
            }
            
            OriginalSerials.AddRange(NeedToAdd);
            // Each serial to delete removes only the first matching entry of the merged list.
            foreach (string serialno in NeedToDelete)
            {
                if (OriginalSerials.Where(x => x.Serial == serialno).Count() > 0)
                {
                    int index = OriginalSerials.IndexOf(OriginalSerials.Where(x => x.Serial == serialno).First());
                    OriginalSerials.RemoveAt(index);
                }
            }
            List<SerialItem> DisplaySerial = new List<SerialItem>();
            // SSORTBY picks serial, stock date or expiry date with serial breaking ties, and
            // SFIRST ascending (1) or descending (2); any other pair returns an empty list.
            if (WS.SSORTBY == 1 && WS.SFIRST == 1)
            {
                DisplaySerial = OriginalSerials.OrderBy(o => o.Serial).ToList();
            }
            if (WS.SSORTBY == 1 && WS.SFIRST == 2)
            {
                DisplaySerial = OriginalSerials.OrderByDescending(o => o.Serial).ToList();
            }
            if (WS.SSORTBY == 2 && WS.SFIRST == 1)
            {
                DisplaySerial = OriginalSerials.OrderBy(o => o.StockDate).ThenBy(o => o.Serial).ToList();
            }
            if (WS.SSORTBY == 2 && WS.SFIRST == 2)
            {
                DisplaySerial = OriginalSerials.OrderByDescending(o => o.StockDate).ThenByDescending(o => o.Serial).ToList();
            }
            if (WS.SSORTBY == 3 && WS.SFIRST == 1)
            {
                DisplaySerial = OriginalSerials.OrderBy(o => o.ExpireDate).ThenBy(o => o.Serial).ToList();
            }
            if (WS.SSORTBY == 3 && WS.SFIRST == 2)
            {
                DisplaySerial = OriginalSerials.OrderByDescending(o => o.ExpireDate).ThenByDescending(o => o.Serial).ToList();
            }
            return DisplaySerial;
        }

        /// <summary>
        /// Releases one occurrence of a serial from the assigned cache and leaves the origin cache
        /// alone. The next CheckSerialVaildList call then no longer removes that serial from the
        /// display list, and adds it back if it was held at load. Missing keys or an unassigned
        /// serial change nothing.
        /// </summary>
        public static void ClearSpecificSerial(string serial, string itemNo, string location) {
            if (serialCacheAssignedDictionary.ContainsKey(itemNo) && serialCacheAssignedDictionary[itemNo].ContainsKey(location)
                && serialCacheAssignedDictionary[itemNo][location].Contains(serial))
            {   
                serialCacheAssignedDictionary[itemNo][location].Remove(serial);
            }
        }
        /// <summary>
        /// Lowers the assigned quantity of the first entry for lotCode. The entry stays even when
        /// it reaches zero or goes below. E.g. assigned 5 and cleared 2 leaves 3. Missing keys or
        /// an unknown lot change nothing.
        /// </summary>
        public static void ClearSpecificLot(string itemNo, string location, string lotCode, double quantity)
        {
            if (lotCacheAssignedDictionary.ContainsKey(itemNo) && lotCacheAssignedDictionary[itemNo].ContainsKey(location)
                && lotCacheAssignedDictionary[itemNo][location].Where(x => x.lot == lotCode).Count() > 0)
            {
                int idx = lotCacheAssignedDictionary[itemNo][location].IndexOf(
                  lotCacheAssignedDictionary[itemNo][location].Where(x => x.lot.Equals(lotCode)).FirstOrDefault());
                lotCacheAssignedDictionary[itemNo][location][idx].quantity -= quantity;
            }
        }
        #endregion

        #region "Validation"

        /// <summary>
        /// Returns false when any line with a positive quantity names a non-empty location outside
        /// WS.CanAccessLocation. Lines with zero or negative quantity or no location are ignored,
        /// an empty list gives true, and every line is checked without stopping early.
        /// </summary>
        public static bool CheckDtlLocationsRight(List<SaleItem> items)
        {
            bool result = true;
            foreach (SaleItem i in items)
            {
                if (i.quantity>0 && !string.IsNullOrEmpty(i.location) && !WS.CanAccessLocation.Contains(i.location))
                {
                    result=false;
                }
            }
            return result;
        }
        #endregion

        #region "Copy Document"

        /// <summary>
        /// Loads a document into the shared sale state: header totals go into a PostedInvoice, and
        /// a freshly fetched customer is overlaid with the document's ship-to, contact, currency
        /// and salesperson data. With isPromotion the current customer and collection are kept and
        /// the lines merged in, so saleItemCollection must already exist. Otherwise both are
        /// replaced and Sale.currentDocType and currentType follow info.postFlag. It returns true
        /// whenever it finishes, and any failure, including WS errors, surfaces as an exception.
        /// </summary>
        public static async Task<bool> PrepareDocumentInfo(InvoiceInfo info, bool isPromotion=false)
        {
            bool succ = true;

            try
            {
                PostedInvoice inv = new PostedInvoice();
                inv.invoiceNo = info.invoiceNo;
                inv.orderNo = info.orderNo;
                inv.shipNo = info.shipNo;
                inv.shipToName = info.shipToName;
                // The names cross over here: the document's netTotal becomes subTotal and its
                // total becomes netTotal.
                inv.subTotal = info.netTotal;
                inv.tax = info.taxTotal;
                inv.netTotal = info.total;
                inv.subTotalBeforeDisc = info.subTotalBeforeDisc;
                inv.docDiscPer = info.docDiscPer;
                inv.docDiscAmt = info.docDiscAmt;
                inv.custName = info.customerName;
                inv.custNo = info.customerNo;
                inv.onHold = info.onHold;
                // Only shipments (postFlag 1) carry their ship date into the header.
                if(info.postFlag == 1)
                    inv.docShipDate = info.docShipDate;


                // The customer is read again from WS, and the document's stored address, contact
                // and currency values then overwrite the fetched ones.
                Customer temp = await WS.GetCustomerInfoWithPXList(inv.custNo, WS.currentCompanyName);
                temp.shipLocation = await WS.GetCustomerShipToLocation(inv.custNo, WS.currentCompanyName, WS.currentDBID);
                temp.comment = info.comment;
                temp.shipmentAddress1 = info.shipToAddress1;
                temp.shipmentAddress2 = info.shipToAddress2;
                temp.shipmentAddress3 = info.shipToAddress3;
                temp.shipmentAddress4 = info.shipToAddress4;
                temp.shipmentCity = info.shipToCity;
                temp.shipmentCountry = info.shipToCountry;
                temp.shipToCode = info.shipToCode;
                temp.shipmentName = info.shipToName;
                temp.shipmentPostal = info.shipToPostal;
                temp.shipmentState = info.shipToState;
                temp.shipmentEmail = info.shipToEmail;
                temp.decimalSeparator = info.decimalSeparator;
                temp.thousandSeparator = info.thousandSeparator;
                temp.contactPerson = info.contactName;
                temp.contactName = info.contactName;
                temp.shipmentContact = info.shipToContact;
                temp.currency = info.currency;
                temp.currencySymbol = info.currency;
                temp.decimals = info.decimals;
                temp.salesPersonCode1 = info.salesPersonCode1;
                temp.salesPersonCode2 = info.salesPersonCode2;
                temp.salesPersonCode3 = info.salesPersonCode3;
                temp.salesPersonCode4 = info.salesPersonCode4;
                temp.salesPersonCode5 = info.salesPersonCode5;
                temp.salesPersonName1 = info.salesPersonName1;
                temp.salesPersonName2 = info.salesPersonName2;
                temp.salesPersonName3 = info.salesPersonName3;
                temp.salesPersonName4 = info.salesPersonName4;
                temp.salesPersonName5 = info.salesPersonName5;
                temp.salesPersonPCT1 = info.salesPersonPCT1;
                temp.salesPersonPCT2 = info.salesPersonPCT2;
                temp.salesPersonPCT3 = info.salesPersonPCT3;
                temp.salesPersonPCT4 = info.salesPersonPCT4;
                temp.salesPersonPCT5 = info.salesPersonPCT5;
                temp.telephone = info.telephone;
                temp.shipmentPhone = info.shipToPhone;
                temp.shipmentFax = info.shipToFax;
                temp.shipmentContactPhone = info.shipToContactPhone;
                temp.shipmentContactFax = info.shipToContactFax;
                temp.shipmentContactEmail = info.shipToContactEmail;

                // A promotion load adds to the document already open, so its customer and lines
                // stay in place.
                if (!isPromotion)
                {
                    selectedCustomer = temp;
                    saleItemCollection = new ObservableCollection<SaleItem>();
                }
                List<string> OEItemNoList = new List<string>();
                // First pass: sets the customization pricing flags on each line when a
                // customization code is active and the app is online. It gathers the distinct item
                // numbers of non-misc lines for the lookup below and adds misc lines (itemType
                // "2") to the collection straight away.
                foreach (SaleItem item in info.saleItems)
                {
                    if (WS.customizations.Contains("SYVOBEX") && !GetofflineOrOnlineData.getoffline())
                    {
                        #region SYVOBEX-Send Base Price as Customer Price
                        item.StandardPosUnitPrice = false;
                        item.StandardPosUnitPricewithTaxStatus = false;
                        item.SYVOBEXPosBasePriceCus = true;
                        #endregion
                    }
                    else if (WS.customizations.Contains("CREATIVE") && !GetofflineOrOnlineData.getoffline())
                    {
                        item.StandardPosUnitPrice = false;
                        item.StandardPosUnitPricewithTaxStatus = true;
                        item.SYVOBEXPosBasePriceCus = false;
                    }
                    if (!item.itemType.Equals("2"))
                    {
                        if (!OEItemNoList.Contains(item.itemNo))
                        {
                            OEItemNoList.Add(item.itemNo);
                        }
                    }
                    else
                    {
                        saleItemCollection.Add(new SaleItem(item));

                    }
                }

                // At or above WS.minVerNewDocInquiry, and when online, non-misc lines are added
                // without the IC lookup. Otherwise one WS.GetICItemNoInfoList call supplies each
                // line's location and UOM lists.
                if (Utility.CompareWebServiceVer(currentVersion, WS.minVerNewDocInquiry) >= 0 && !(GetofflineOrOnlineData.getoffline()))
                {
                    foreach (SaleItem item in info.saleItems)
                    {
                        if (!item.itemType.Equals("2"))
                        {
                            if (Utility.currentType != Utility.SALE_TYPE_AR)
                            {
                                // subQuantity is quantity times convertFactor; e.g. 2 at a factor
                                // of 12 gives 24. AR sales skip it.
                                item.subQuantity = item.quantity * item.convertFactor;
                            }
                            if (isPromotion)
                            {
                                // Under a quantity-type promotion (Type "Q"), a line of the same
                                // item and promotion ID that is already present absorbs the
                                // quantity. E.g. 2 present plus 3 scanned gives 5, and no new line
                                // is added.
                                bool exist = false;
                                item.UsedPromotion = Utility.LastPromotion;
                                foreach (SaleItem tmpItem in saleItemCollection)
                                {
                                    if(tmpItem.UsedPromotionExists&&tmpItem.itemNo==item.itemNo&&item.UsedPromotion.Type=="Q"&&tmpItem.UsedPromotion.ID==item.UsedPromotion.ID)
                                    {
                                        exist = true;
                                        tmpItem.quantity += item.quantity;
                                    }
                                }
                                if(!exist)
                                {
                                    saleItemCollection.Add(new SaleItem(item));
                                }
                            }
                            else
                            {
                                saleItemCollection.Add(new SaleItem(item));
                            }
                        }
                    }
                }
                else
                {
                    // In the promotion case selectedCustomer is the customer already open, not the
                    // one fetched above.
                    List<OEItemInfo> itemInfoList = await WS.GetICItemNoInfoList(selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, OEItemNoList);


                    foreach (SaleItem tempItem in info.saleItems)
                    {
                        if (!tempItem.itemType.Equals("2"))
                        {
                            if (Utility.currentType != Utility.SALE_TYPE_AR)
                            {
                                OEItemInfo dbInfo = itemInfoList.Where(x => x.itemNo.Equals(tempItem.itemNo)).FirstOrDefault();
                                tempItem.oeLocationList = dbInfo.locationList;
                                tempItem.oeUomList = dbInfo.uomList;
                                tempItem.oeuomListConv = dbInfo.uomListConv;
                                tempItem.subQuantity = tempItem.quantity * tempItem.convertFactor;
                            }
                            // Same promotion merge as in the branch above, applied after the IC
                            // data has been copied onto the line.
                            if (isPromotion)
                            {
                                bool exist = false;
                                tempItem.UsedPromotion = Utility.LastPromotion;
                                foreach (SaleItem tmpItem in saleItemCollection)
                                {
                                    if (tmpItem.UsedPromotionExists && tmpItem.itemNo == tempItem.itemNo && tempItem.UsedPromotion.Type == "Q" && tmpItem.UsedPromotion.ID == tempItem.UsedPromotion.ID)
                                    {
                                        exist = true;
                                        tmpItem.quantity += tempItem.quantity;
                                    }
                                }
                                if (!exist)
                                {
                                    saleItemCollection.Add(new SaleItem(tempItem));
                                }
                            }
                            else
                            {
                                saleItemCollection.Add(new SaleItem(tempItem));
                            }
                        }
                    }
                }
                // Lines without their own price list inherit the customer's. The collection is
                // then rebuilt in line-number order as a new instance, which replaces any instance
                // a view may hold.
                foreach (SaleItem itm in saleItemCollection)
                {
                    if (string.IsNullOrEmpty(itm.LinePriceList))
                    {
                        itm.LinePriceList = selectedCustomer.getPriceList();
                    }
                }
                saleItemCollection = new ObservableCollection<SaleItem>(from i in saleItemCollection orderby i.LineNoAsInt select i);
                Sale.invInfo = info;
                Sale.invoice = new PostedInvoice(inv);
                // Only full loads move the document stage. For AR sales currentType stays AR;
                // otherwise quotations (postFlag 3) switch to SALE_TYPE_QUOTE and any other flag
                // to SALE_TYPE_OE.
                if (!isPromotion)
                {
                    Sale.currentDocType = info.postFlag;
                    if(currentType != Utility.SALE_TYPE_AR)
                    { 
                        if (info.postFlag == 3 && currentType != Utility.SALE_TYPE_AR)
                        {
                            Utility.currentType = Utility.SALE_TYPE_QUOTE;
                        }
                        else
                        {
                            Utility.currentType = Utility.SALE_TYPE_OE;
                        }
                    }
                }
                Sale.expectedShipDate = info.expectedShipDate;
                Sale.reference = info.reference;
                Sale.shipVia = info.shipVia;
                Sale.poNumber = info.poNumber;
                Sale.docDiscPer = (decimal)info.docDiscPer;
                Sale.docDiscAmt = (decimal)info.docDiscAmt;
                Sale.subTotalBeforeDisc = (decimal)info.subTotalBeforeDisc;
                Sale.docDiscIncludedMisc = info.docDiscIncludedMisc;
                Sale.disAmtOver = info.disAmtOver;

                selectedCustomer.comment = info.comment;
                // Documents other than shipments take the current time as ship date.
                if (info.postFlag == 1)
                    Sale.docShipDate = info.docShipDate;
                else
                    Sale.docShipDate = System.DateTime.Now;
            }
            catch (Exception)
            {
                throw;
            }


            return succ;

        }

        /// <summary>
        /// Starts a new document from another one's customer and lines. Unlike PrepareDocumentInfo
        /// it always replaces selectedCustomer and saleItemCollection and leaves Sale.invoice,
        /// Sale.currentDocType and currentType alone. Each line is stripped of what ties it to its
        /// source: line discounts, committed quantities, line and detail numbers (set to "-1"),
        /// completion and assigned lots or serials. With isOrigQty each non-misc line takes OrigQty
        /// as its quantity. It returns true when it finishes, and failures propagate.
        /// </summary>
        public static async Task<bool> PrepareDocumentItemsOnly(InvoiceInfo info, bool isOrigQty=false)
        {
            bool succ = true;

            try
            {          
                Customer temp = await WS.GetCustomerInfoWithPXList(info.customerNo, WS.currentCompanyName);
                temp.shipLocation = await WS.GetCustomerShipToLocation(info.customerNo, WS.currentCompanyName, WS.currentDBID);
                temp.comment = info.comment;
                temp.shipmentAddress1 = info.shipToAddress1;
                temp.shipmentAddress2 = info.shipToAddress2;
                temp.shipmentAddress3 = info.shipToAddress3;
                temp.shipmentAddress4 = info.shipToAddress4;
                temp.shipmentCity = info.shipToCity;
                temp.shipmentCountry = info.shipToCountry;
                temp.shipToCode = info.shipToCode;
                temp.shipmentName = info.shipToName;
                temp.shipmentPostal = info.shipToPostal;
                temp.shipmentState = info.shipToState;
                temp.shipmentEmail = info.shipToEmail;
                temp.decimalSeparator = info.decimalSeparator;
                temp.thousandSeparator = info.thousandSeparator;
                temp.shipmentContact = info.shipToContact;
                temp.contactName = info.contactName;
                temp.contactPerson = info.contactName;
                temp.currency = info.currency;
                temp.currencySymbol = info.currency;
                temp.decimals = info.decimals;
                temp.telephone = info.telephone;
                temp.shipmentPhone = info.shipToPhone;
                temp.shipmentFax = info.shipToFax;
                temp.shipmentContactPhone = info.shipToContactPhone;
                temp.shipmentContactFax = info.shipToContactFax;
                temp.shipmentContactEmail = info.shipToContactEmail;;

                selectedCustomer = temp;
                saleItemCollection = new ObservableCollection<SaleItem>();

                List<string> OEItemNoList = new List<string>();
                foreach (SaleItem item in info.saleItems)
                {
                    // Here the customization pricing flags apply whether or not the app is
                    // offline.
                    if (WS.customizations.Contains("SYVOBEX"))
                    {
                        #region SYVOBEX-Send Base Price as Customer Price
                        item.StandardPosUnitPrice = false;
                        item.StandardPosUnitPricewithTaxStatus = false;
                        item.SYVOBEXPosBasePriceCus = true;
                        #endregion
                    }
                    else if (WS.customizations.Contains("CREATIVE"))
                    {
                        item.StandardPosUnitPrice = false;
                        item.StandardPosUnitPricewithTaxStatus = true;
                        item.SYVOBEXPosBasePriceCus = false;
                    }
                    // Line discounts are cleared on every line, misc lines included.
                    item.discount = "0";
                    item.discountAmt = "0";
                    if (!item.itemType.Equals("2"))
                    {
                        // Committed quantity and the original location and factor are zeroed so
                        // the new document starts with nothing committed.
                        item.originalquantityCommit = 0;
                        item.originallocation = string.Empty;
                        item.originalconvertFactor = 0;
                        item.quantityCommit = 0;
                        if (!OEItemNoList.Contains(item.itemNo))
                        {
                            OEItemNoList.Add(item.itemNo);
                        }
                    }
                    else
                    {
                        saleItemCollection.Add(new SaleItem(item));

                    }
                }

                    // There is no version check or IC lookup on this path: every non-misc line is
                    // reset and then added.
                    foreach (SaleItem item in info.saleItems)
                    {
                        if (!item.itemType.Equals("2"))
                        {
                            if (isOrigQty)
                            {
                                item.quantity = item.OrigQty;
                            }
                            item.isCompleted = false;
                            // A line number of "-1" marks the line as not yet saved on any
                            // document.
                            item.lineNo = "-1";
                            item.detailNo = "-1";
                            if (Utility.currentType != Utility.SALE_TYPE_AR)
                            {
                                item.subQuantity = item.quantity * item.convertFactor;
                            }

                            // Lots and serials are emptied because the new document has assigned
                            // none yet.
                            if (item.hasLot)
                            {
                                item.lotTotal =0;
                                item.lotNo = new List<LotItem>();
                                item.originLotInfo = new List<LotItem>();
                            }
                            if (item.hasSerial)
                            {
                                item.serialNo = new List<string>();
                                item.originSerialInfo = new List<SerialItem>();
                            }
                            saleItemCollection.Add(new SaleItem(item));
                        }
                    }
                foreach (SaleItem itm in saleItemCollection)
                {
                    if (string.IsNullOrEmpty(itm.LinePriceList))
                    {
                        itm.LinePriceList = selectedCustomer.getPriceList();
                    }
                }
                saleItemCollection = new ObservableCollection<SaleItem>(from i in saleItemCollection orderby i.LineNoAsInt select i);
                Sale.reference = info.reference;
                Sale.shipVia = info.shipVia;
                Sale.docDiscPer = (decimal)info.docDiscPer;
                Sale.docDiscAmt = (decimal)info.docDiscAmt;
                Sale.subTotalBeforeDisc = (decimal)info.subTotalBeforeDisc;
                Sale.docDiscIncludedMisc = info.docDiscIncludedMisc;
                Sale.disAmtOver = info.disAmtOver;

                selectedCustomer.comment = info.comment;

            }
            catch (Exception)
            {
                throw;
            }
            return succ;
        }
        #endregion

        #region "Common Tasks"

        /// <summary>
        /// Resets the sale session before a new document. This covers the serial and lot caches,
        /// customer, lines, selected line (-1), document stage and type (-1), stock cache, aging
        /// period, promotion state and the Sale header fields. Ship dates restart at the current
        /// time and reference, PO number, ship-via and UUID at empty strings.
        /// </summary>
        public static void InitGlobalFlagAndObjects()
        {
            initCacheSerialAndLot();
            Utility.currentType = -1;
            Utility.nextPostDocType = -1;
            Utility.saleItemCollection = new ObservableCollection<SaleItem>();
            Utility.selectedCustomer = null;

            Utility.temp_selectedItem = null;
            Utility.temp_selectedItemIndex = -1;

            Sale.currentDocType = -1;
            Sale.invoice = null;
            Sale.invInfo = new InvoiceInfo();

            Utility.agingPeriod = null;

            Utility.StockInfoDict = new Dictionary<string, List<StockInfo>>();
            Utility.isPromotionFromHomePage = false;
            Utility.LastPromotion = null;
            Sale.expectedShipDate = DateTime.Now;
            Sale.docShipDate = DateTime.Now;
            Sale.reference = string.Empty;
            Sale.poNumber = string.Empty;
            Sale.shipVia = string.Empty;
            Utility.UUID = string.Empty;
        }

        /// <summary>
        /// Maps a posting parameter to a SALE_STAGE value and, as a side effect, sets currentType
        /// to OE. 0 gives shipment, 1 and 2 give invoice, 3 gives order, and any other value,
        /// negatives included, gives quotation.
        /// </summary>
        public static int getInvoicePostFlagByPostParam(int param)
        {
            Utility.currentType = Utility.SALE_TYPE_OE;
            switch (param)
            {
                case 0:
                    return Utility.SALE_STAGE_SHIPMENT;
                case 1:
                    return Utility.SALE_STAGE_INVOICE;
                case 2:
                    return Utility.SALE_STAGE_INVOICE;
                case 3:
                    return Utility.SALE_STAGE_ORDER;
                default:
                    return Utility.SALE_STAGE_QUOTATION;
            }
        }

        /// <summary>
        /// Fetches an item's per-location stock once and caches it in StockInfoDict. An item
        /// already cached, or a null or empty itemNo, makes no call. When WS.LocsQtySumBy is 0,
        /// locations the user can't access, compared after trimming, are dropped. Any failure is
        /// swallowed and nothing is cached, so a later call tries again.
        /// </summary>
        public static async Task AddStockInfo(string itemNo)
        {

            if (!string.IsNullOrEmpty(itemNo) && !Utility.StockInfoDict.ContainsKey(itemNo))
            {
                try
                {
                    List<StockInfo> info = await WS.GetStkCntTab(itemNo, WS.currentDBID, WS.currentCompanyName);
                    if (WS.LocsQtySumBy == 0)
                    {
                        // Walks backwards so RemoveAt does not shift entries that are still to be
                        // checked.
                        for (int si = info.Count - 1; si >= 0; si--)
                        {
                            if (!WS.CanAccessLocation.Contains(info[si].location.Trim()))
                            {
                                info.RemoveAt(si);
                            }
                        }
                    }
                    Utility.StockInfoDict.Add(itemNo, new List<StockInfo>(info));
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Batch form of AddStockInfo. It removes already-cached item numbers from the caller's own
        /// list, fetches the rest in one WS.GetListStkCntTab call, and caches a list for each
        /// remaining item, empty when the table has no rows for it. Location filtering is skipped
        /// when LocsQtySumBy is 1 and applied for any other value.
        /// </summary>
        public static async Task AddListStockInfo(List<string> itemFmtNos)
        {
            
            for (int i = itemFmtNos.Count - 1; i >= 0; i--)
            {
                if (Utility.StockInfoDict.ContainsKey(itemFmtNos[i]))
                {
                    itemFmtNos.RemoveAt(i);
                }
            }


            if (itemFmtNos.Count > 0)
            {
                try
                {
                    System.Data.DataTable info = await WS.GetListStkCntTab(itemFmtNos, WS.currentDBID, WS.currentCompanyName);

                    foreach (string itemNo in itemFmtNos)
                    {
                        List<StockInfo> tmpInfo = new List<StockInfo>();
                        // Single quotes are doubled so an item number containing one stays a valid
                        // DataTable filter literal; e.g. A'B is searched as 'A''B'.
                        DataRow[] dataRow = info.Select("FMTITEMNO = '" + itemNo.Replace("'", "''") + "'");
                        foreach (DataRow dr in dataRow)
                        {
                            // The location is trimmed only for the access check; the stored
                            // location keeps the table's text as it is.
                            if (WS.LocsQtySumBy == 1 || WS.CanAccessLocation.Contains(dr["LOCATION"].ToString().Trim()))
                            {
                                StockInfo stkInfo = new StockInfo();
                                stkInfo.location = dr["LOCATION"].ToString();
                                stkInfo.available_quantity = dr["QtytAvailableToShip"].ToString();
                                stkInfo.quantity_on_hand = dr["QtyOnHand"].ToString();
                                stkInfo.quantity_on_order = dr["QtyOnOrder"].ToString();
                                stkInfo.quantity_on_so = dr["QTYSALORDR"].ToString();
                                stkInfo.quantity_commit = dr["QTYCommit"].ToString();
                                tmpInfo.Add(stkInfo);
                            }
                        }
                        // If an exception occurs partway, items handled before it stay cached and
                        // the rest are retried on a later call.
                        Utility.StockInfoDict.Add(itemNo, new List<StockInfo>(tmpInfo));
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Looks the customer up through SearchActivity.SearchCustomer and returns two flags. Index
        /// 0 is true when a credit limit is set and the balance is strictly above it; index 1 is
        /// the on-hold flag. E.g. a balance of 1000 against a limit of 1000 gives false. Only a
        /// result whose customerId matches exactly counts, and no match or any error gives [false,
        /// false].
        /// </summary>
        public static async Task<List<bool>> CheckCRLimitExceededAndOnHold(string customerID)
        {
            bool result1 = false;//crlmt
            bool result2 = false;//hold
            string[] SCstring = new string[] { customerID, "", "", "" };
            // From WS.VerForCreativeUAT on, the search takes six arguments instead of four.
            if (Utility.CompareWebServiceVer(currentVersion, WS.VerForCreativeUAT) >= 0)
            {
                SCstring = new string[] { customerID, "", "0", "0", "", "" };
            }
            
            try
            {
                ObservableCollection<Customer> listCustomer = await SearchActivity.SearchCustomer(SCstring);
                foreach(Customer c in listCustomer)
                {
                    if(c.customerId == customerID)
                    {
                        if (c.hasSetCreditLimit && c.amtOfBalance > c.amtOfCreditLimit)
                        {
                            result1 = true;
                        }
                        result2 = c.onHold;
                        break;
                    }
                }
            }
            catch (Exception)
            {

            }
            return new List<bool>{ result1, result2 };
        }

        /// <summary>
        /// Refreshes the credit limit, balance and on-hold fields on the given customer in place
        /// and returns that same object. Only the first search result is looked at, and it must
        /// carry the same customerId. Errors leave the customer as it was.
        /// </summary>
        public static async Task<Customer> UpdateCustomerCRLimitAndOnHoldStatus(Customer customer)
        {
            
            string[] SCstring = new string[] { customer.customerId, "", "", "" };
            if (Utility.CompareWebServiceVer(currentVersion, WS.VerForCreativeUAT) >= 0)
            {
                SCstring = new string[] { customer.customerId, "", "0", "0", "", "" };
            }

            try
            {
                ObservableCollection<Customer> listCustomer = await SearchActivity.SearchCustomer(SCstring);
                if (listCustomer.Count > 0 && listCustomer[0].customerId == customer.customerId)
                {
                    customer.hasSetCreditLimit = listCustomer[0].hasSetCreditLimit;
                    customer.amtOfBalance = listCustomer[0].amtOfBalance;
                    customer.amtOfCreditLimit = listCustomer[0].amtOfCreditLimit;
                    customer.onHold = listCustomer[0].onHold;
                }
            }
            catch (Exception)
            {

            }
            return customer;
        }

        /// <summary>
        /// Returns a new list over the cached entries, so callers can add or remove without
        /// changing the cache. An item that is not cached yields an empty list rather than null.
        /// </summary>
        public static List<StockInfo> GetStockInfo(string itemNo)
        {
            if (Utility.StockInfoDict.ContainsKey(itemNo))
            {
                return new List<StockInfo>(Utility.StockInfoDict[itemNo]);
            }
            return new List<StockInfo>();
        }

        /// <summary>
        /// Uses the selected customer's decimal count. Any failure reading it, including no
        /// selected customer or a non-numeric value, falls back to 2.
        /// </summary>
        public static string GetFormatedNumber(double number)
        {
            int decimals = 0;
            NumberFormatInfo info = new NumberFormatInfo();
            info.NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            info.NumberGroupSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;

            try
            {
                decimals = Int32.Parse(Utility.selectedCustomer.decimals);
            }
            catch (Exception)
            {
                decimals = 2;               
            }

            return Utility.GetFormattedNumber(number, decimals);
        }

        /// <summary>
        /// Applies "N" formatting with the current culture's decimal and group separators and the
        /// given number of decimals. E.g. 1234.5 with 2 decimals and '.' and ',' as separators
        /// gives "1,234.50". Other settings, such as group sizes and the negative pattern, keep a
        /// new NumberFormatInfo's invariant defaults.
        /// </summary>
        public static string GetFormattedNumber(double number, int decimals)
        {
            NumberFormatInfo info = new NumberFormatInfo();
            info.NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            info.NumberGroupSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
            info.NumberDecimalDigits = decimals;
            return number.ToString("N", info);
        }

        /// <summary>
        /// With no selected customer the digit count stays at a new NumberFormatInfo's default of
        /// 2, and an unreadable decimals value also gives 2.
        /// </summary>
        public static string GetFormatedNumber(decimal number)
        {
            NumberFormatInfo info = new NumberFormatInfo();
            info.NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            info.NumberGroupSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
            try
            {
                if(Utility.selectedCustomer != null)
                {
                    info.NumberDecimalDigits = Int32.Parse(Utility.selectedCustomer.decimals);
                }
               
            }
            catch (Exception)
            {
                info.NumberDecimalDigits = 2;
            }
            return number.ToString("N", info);
        }


        /// <summary>
        /// Reformats typed number text for display. A leading minus is set aside because the parse
        /// styles allow no sign; the rest is parsed with current-culture separators and formatted
        /// with the customer's decimals, and then the minus is put back. E.g. "-1234.5" with 2
        /// decimals gives "-1,234.50". Text that fails to parse, such as "abc" or a lone "-",
        /// leaves the value at 0 and gives "0.00".
        /// </summary>
        public static string GetFormatedNumber_fromString(string numberString)
        {
            NumberFormatInfo info = new NumberFormatInfo();
            info.NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            info.NumberGroupSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
            try
            {
                info.NumberDecimalDigits = Int32.Parse(Utility.selectedCustomer.decimals);
            }
            catch (Exception)
            {
                info.NumberDecimalDigits = 2;
            }
            decimal number;
            bool isNeg = false;
            if (numberString.Length >= 2 && numberString.Substring(0, 1) == "-")
            {
                numberString = numberString.Substring(1);
                isNeg = true;
            }
            decimal.TryParse(numberString, NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands, info, out number);
            string results = number.ToString("N", info);
            if (isNeg)
            {
                results = "-" + results;
            }
            return results;
        }
        
        /// <summary>
        /// Same steps as the overload above, but with an explicit number of decimals in place of
        /// the customer's.
        /// </summary>
        public static string GetFormatedNumber_fromString(string numberString, int decplace)
        {
            NumberFormatInfo info = new NumberFormatInfo();
            info.NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            info.NumberGroupSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
            info.NumberDecimalDigits = decplace;

            decimal number;
            bool isNeg = false;
            if (numberString.Length >= 2 && numberString.Substring(0, 1) == "-")
            {
                numberString = numberString.Substring(1);
                isNeg = true;
            }
            decimal.TryParse(numberString, NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands, info, out number);
            string results = number.ToString("N", info);
            if (isNeg)
            {
                results = "-" + results;
            }
            return results;
        }

        /// <summary>
        /// Parses display text back to a double using current-culture separators. No sign is
        /// allowed, so negative text such as "-5" yields 0, as does any unparsable text.
        /// </summary>
        public static double GetFormatedNumber(string numberString)
        {
            NumberFormatInfo info = new NumberFormatInfo();
            info.NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            info.NumberGroupSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
            double number;
            double.TryParse(numberString, NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands, info, out number);
            return number;
        }

        public static double GetFormatedAmount(string numberString)
        {
            NumberFormatInfo info = new NumberFormatInfo();
            info.NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            info.NumberGroupSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
            try
            {
                info.NumberDecimalDigits = Int32.Parse(Utility.selectedCustomer.decimals);
            }
            catch (Exception)
            {
                info.NumberDecimalDigits = 2;
            }
            double number;
            double.TryParse(numberString, out number);
            return System.Convert.ToDouble(numberString);
        }

        /// <summary>
        /// Quantities show SAGE_QTY_DECIMALS places when fractional IC quantities are allowed and
        /// none otherwise. E.g. 1234.56789 becomes "1,234.5679" or "1,235" with '.' and ',' as
        /// separators.
        /// </summary>
        public static string GetFormatedQty(double qty)
        {
            NumberFormatInfo info = new NumberFormatInfo();
            info.NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            info.NumberGroupSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
            if (WS.ICALLOWFRACQTY)
            {
                info.NumberDecimalDigits =  Utility.SAGE_QTY_DECIMALS;
            }
            else
            {
                info.NumberDecimalDigits = 0;
            }
            return qty.ToString("N", info);
        }

        public static string GetFormatedQty(double qty, int decplace)
        {
            NumberFormatInfo info = new NumberFormatInfo();
            info.NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            info.NumberGroupSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
            info.NumberDecimalDigits = decplace;
            return qty.ToString("N", info);
        }

        /// <summary>
        /// AR quantities use the four-place quantity setting whatever the fractional quantity
        /// switch says.
        /// </summary>
        public static string GetFormatedQtyAR(double qty)
        {
            NumberFormatInfo info = new NumberFormatInfo();
            info.NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            info.NumberGroupSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
            info.NumberDecimalDigits = Utility.SAGE_QTY_DECIMALS;
            return qty.ToString("N", info);
        }


        /// <summary>
        /// TryParse turns an unreadable decimals value into 0, so any character after the separator
        /// then fails the check.
        /// </summary>
        public static bool IsCorrectAmtFormat(string numberString)
        {
            int decimals = 0;
            Int32.TryParse(selectedCustomer.decimals, out decimals);
            return Utility.IsCorrectAmtFormat(numberString, decimals);
        }

        /// <summary>
        /// Counts the characters after the first current-culture decimal separator. E.g. "12.345"
        /// has 3, more than 2 decimals, so the result is false, while "12" and "12.3" pass. Only
        /// the length is checked, not whether those characters are digits.
        /// </summary>
        public static bool IsCorrectAmtFormat(string numberString, int decimals)
        {
            int indexDecSeparator = numberString.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            if (indexDecSeparator < 0)
            {
                return true;
            }

            if (numberString.Substring(indexDecSeparator).Length - 1 > decimals)
            {
                return false;
            }
            else
            {
                return true;
            } 
        }

        /// <summary>
        /// Applies the same length rule as IsCorrectAmtFormat with the quantity limit of 4
        /// decimals; e.g. "1.23456" fails and "1.2345" passes.
        /// </summary>
        public static bool IsCorrectQtyFormat(string numberString)
        {
            int decimals = SAGE_QTY_DECIMALS;
            int indexDecSeparator = numberString.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            if (indexDecSeparator < 0)
            {
                return true;
            }
            if (numberString.Substring(indexDecSeparator).Length - 1 > decimals)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public static bool IsPhoneOrPortrait()
        {
            // On phones the page size is never read, because the first test short-circuits. Other
            // devices need MainPage set, since its width and height decide the result.
            return (Device.Idiom == TargetIdiom.Phone || Application.Current.MainPage.Width < Application.Current.MainPage.Height);
        }

        /// <summary>
        /// Turns an exception into user-facing text. A SoapException, matched by exact type, gives
        /// its Message. For other exceptions the message is searched for server stack-trace
        /// markers, and only the text between a marker and the following trace line is kept. If a
        /// split finds nothing after its marker, the index access throws and the catch falls back
        /// to the whole message.
        /// </summary>
        public static string ShowAlert(Exception ex)
        {

            string strMessage;
            if (ex.GetType() == typeof(System.Web.Services.Protocols.SoapException))
            {
                System.Web.Services.Protocols.SoapException SoapError = (System.Web.Services.Protocols.SoapException)ex;
                if (SoapError != null)
                {
                    strMessage = SoapError.Message;
                }
                else
                {
                    strMessage = ex.Message;
                }


            }
            else
            {
                try
                {
                    // In the verbatim separator below, \n is the two characters backslash and n,
                    // not a line break.
                    if (ex.Message.Contains(@"Error HRESULT E_FAIL has been returned from a call to a COM component."))
                    {
                        return ex.Message.Split(new string[] { @"Error HRESULT E_FAIL has been returned from a call to a COM component.\n" }, StringSplitOptions.None)[1].Split(new string[] { @"---> System.Runtime" }, StringSplitOptions.None)[0];
                    }
                    else if (ex.Message.Contains("System.Runtime.InteropServices.COMException: "))
                    {
                        string TextMessage = ex.Message.Split(new string[] { "System.Runtime.InteropServices.COMException: " }, StringSplitOptions.None)[1];
                        TextMessage = TextMessage.Split(new string[] { @"at Accpac" }, StringSplitOptions.None)[0];
                        // A sign-on failure gets a hint about the web service configuration
                        // appended to the extracted text.
                        if (TextMessage.Contains(@"Invalid Signon Information."))
                        {
                            TextMessage += "\nPlease check the Sage 300 user ID and password in SalesAnywhere Web Service Configuration.";
                        }
                        return TextMessage;
                    }
                    else if (ex.Message.Contains("System.Exception: "))
                    {
                        string TextMessage = ex.Message.Split(new string[] { "System.Exception: " }, StringSplitOptions.None)[1];
                        TextMessage = TextMessage.Split(new string[] { "at WebService1" }, StringSplitOptions.None)[0];
                        // A SQL connection failure is replaced by a fixed message pointing to the
                        // database credentials in the web service configuration.
                        if (TextMessage.Contains("Connection to SQL failed"))
                        {
                            TextMessage = "Connection to SQL failed.\nPlease check the database user ID and password in SalesAnywhere Web Service Configuration."; ;
                        }
                        return TextMessage;
                    }
                    else
                    {
                        strMessage = ex.Message;
                    }
                                   
                }
                catch (Exception)
                {
                    strMessage = ex.Message;
                }
            }
            return strMessage;
        }



        /// <summary>
        /// Accepts a scanned promotion code: the input is turned into bytes, decrypted with RC4
        /// under the fixed key and read as ASCII. Text that starts with &lt;P&gt; counts as a
        /// promotion. WS.GetPromotion is then called with the scanned string unchanged, and the
        /// result keeps that string in ScannedString. Any other text throws the not-a-promotion
        /// message, and decryption or service errors reach the caller.
        /// </summary>
        public static async Task<Promotion> GetPromotion(string InputString, string currentCustomer =null)
        {
            try
            {
                string plaintext = System.Text.Encoding.ASCII.GetString(EncryptionHelper.DecryptRC4(System.Text.Encoding.Default.GetBytes("RC4_KEY_PLACEHOLDER"), EncryptionHelper.StringToByteArray(InputString)));

                if (plaintext.StartsWith("<P>"))
                {
                    string id = plaintext.Split(new string[] { @"<P>" }, StringSplitOptions.None)[1].Split(new string[] { @"</P>" }, StringSplitOptions.None)[0];
                    
                    Promotion result = await WS.GetPromotion(InputString, currentCustomer, WS.currentCompanyName, WS.currentDBID);
                    result.ScannedString = InputString;
                    return result;
                }
                else
                {
                    throw new Exception(StringResources.err_NotPromotion);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static string GetForcedCurrencyFormat(double number)
        {
            // Uses the current culture's currency symbol and decimal count and ignores the
            // selected customer's settings.
            return number.ToString("C");
        }
        /// <summary>
        /// Returns the printer popup only when it lists at least one device and null when none are
        /// found; exceptions from building it reach the caller.
        /// </summary>
        public static BluetoothPrinter InitBluetoothPrinterPopup()
        {
            

            try
            {
                BluetoothPrinter PrinterPopup = new BluetoothPrinter();
                if(PrinterPopup != null) 
                {
                    if(PrinterPopup.DeviceList.Count != 0) 
                    { 
                        return PrinterPopup;
                    }
                    else
                    {
                        return null;
                    }
                }
                else 
                {
                    throw new Exception("No default adapter");
                }

            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Reprices every line for the selected customer and its currency, awaiting one line at a
        /// time, and sets each line's expected ship date to today. With keepLineDiscPer the stored
        /// discount percentage is applied again to the new price, rounded away from zero to the
        /// customer's decimals. Without it the line discounts stay as they were. E.g. unitPrice 10,
        /// quantity 3, both factors 1 and 5% give discountAmt 1.50 and amount 30 - 1.50 = 28.50.
        /// </summary>
        public static async Task<bool> UpdateUtilityCollectionPrice(bool keepLineDiscPer=false)
        {
            bool succ = true;
            try
            {

                foreach (SaleItem item in Utility.saleItemCollection)
                {
                    await item.loadOEPrice(Utility.selectedCustomer, Utility.selectedCustomer.currency);
                    item.lineExpectedShipDate = System.DateTime.Today;
                    if (keepLineDiscPer)
                    {
                        
                        if (double.TryParse(item.discount, out double disc))
                        {
                            if (item.itemType == "1")
                            {
                                // Stock lines scale the price by quantity and convertFactor over
                                // puomConvertRatio. The percentage is set to "0" when quantity or
                                // price is zero, and amount is the rounded gross minus the
                                // formatted discount read back as a number.
                                item.discountAmt = GetFormatedNumber(
                                    Math.Round(System.Convert.ToDecimal(item.unitPrice * item.quantity * item.convertFactor / item.puomConvertRatio)
                                               * (System.Convert.ToDecimal(disc) / 100),
                                               System.Convert.ToInt32(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero
                                              )
                                              );
                                item.discount = item.quantity != 0 && item.unitPrice != 0 ? disc.ToString() : "0";
                                item.amount = Math.Round(item.unitPrice * item.quantity * item.convertFactor / item.puomConvertRatio, 
                                                         System.Convert.ToInt32(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero
                                                        ) - System.Convert.ToDouble(item.discountAmt);
                            }
                            else if (item.itemType == "2")
                            {
                                // Misc lines discount the unit price alone; e.g. 100 at 10% gives
                                // 10.00 off and an amount of 90.
                                item.discountAmt = GetFormatedNumber(Math.Round(System.Convert.ToDecimal(item.unitPrice * (disc / 100)),
                                                                    System.Convert.ToInt32(Utility.selectedCustomer.decimals), 
                                                                    MidpointRounding.AwayFromZero
                                                                    )
                                                                    );
                                item.discount = disc != 0 && item.unitPrice != 0 ? disc.ToString() : "0";
                                item.amount = item.unitPrice - System.Convert.ToDouble(item.discountAmt);
                            }
                        }
                        else
                        {
                            // A percentage that doesn't parse resets both discount fields, and the
                            // line's amount is left as it was.
                            item.discount = "0.0";
                            item.discountAmt = "0.0";
                        }   
                        
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return succ;
        }




        public static int CompareWebServiceVer(string WebVer1, string WebVer2)
        {
            List<string> webVarList1 = WebVer1.Split('.').ToList();
            List<string> webVarList2 = WebVer2.Split('.').ToList();
            // WebVer1 > WebVer2 return 1
            // WebVer1 = WebVer2 return 0
            // WebVer1 < WebVer2 return -1
            if (Convert.ToInt32(webVarList1[0]) > Convert.ToInt32(webVarList2[0]))
            {
                return 1;
            }
            else if(Convert.ToInt32(webVarList1[0]) < Convert.ToInt32(webVarList2[0]))
            {
                return -1;
            }
            else if (Convert.ToInt32(webVarList1[1]) > Convert.ToInt32(webVarList2[1]))
            {
                return 1;
            }
            else if (Convert.ToInt32(webVarList1[1]) < Convert.ToInt32(webVarList2[1]))
            {
                return -1;
            }
            else if (Convert.ToInt32(webVarList1[2]) > Convert.ToInt32(webVarList2[2]))
            {    
                return 1;
            }
            else if (Convert.ToInt32(webVarList1[2]) < Convert.ToInt32(webVarList2[2]))
            {
                return -1;
            }
            else if (Convert.ToInt32(webVarList1[3]) > Convert.ToInt32(webVarList2[3]))
            {
                return 1;
            }
            else if (Convert.ToInt32(webVarList1[3]) < Convert.ToInt32(webVarList2[3]))
            {
                return -1;
            }
            else
            {
                return 0;
            }

        }

        public static string SpecialCharacterConvert(string beforeconvert)
        {
            // Escapes & and < for XML text, with & going first so the ampersand that &lt; adds is
            // not escaped again. E.g. "a<b&c" becomes "a&lt;b&amp;c". Other characters, such as >
            // and quotes, are left as they are.
            return beforeconvert.Replace("&", "&amp;").Replace("<", "&lt;");
        }
        #endregion
    }
}
