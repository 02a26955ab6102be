/*
 * Turns DataTables from the web-service layer (WSInterface, or GetofflineOrOnlineData, which picks
 * offline or online data) into sales model objects: customer groups, serial numbers, item records,
 * unit-of-measure lists, OE price details and the result of posting an OE document. These methods
 * share static state on WS. OEItems is read by GetOESaleItem and UpdatePOSSaleItemtoRight. ARItems
 * is filled by PreLoadARItemsList from GetDefaultUOMAndItemDescList and read by GetARSaleItem.
 * SSORTBY and SFIRST are set from serial lookups. MSPostOEInvoiceWithHeaders packs sale lines,
 * lots and serials into tables, posts them, then writes the returned line and detail numbers back
 * onto Utility.saleItemCollection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Web.Services.Protocols;
using SQLite;
using SQLiteNetExtensions.Extensions;
using System.Linq;
using SalesAnywhere.Model.Class;
using System.Net.NetworkInformation;
using SalesAnywhere.Model.Functional;
namespace SalesAnywhere.Model.Functional
{
    public static partial class WS
    {
        /// <summary>
        /// Get the customer groups the user may access
        /// </summary>
        /// <param name="currUser">Username</param>
        /// <param name="cmpName"></param>
        /// <param name="dbName"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        /// <exception cref="SoapException"></exception>
        public static async Task<List<SalesAnywhereCustomerGroup>> CheckUserCustomerGroup(string currUser, string cmpName, string dbName)
        {

            // The list is never returned empty. Either it holds one entry per returned group, or
            // it holds a single entry with an empty group ID that stands for all groups.
            List<SalesAnywhereCustomerGroup> resultList = new List<SalesAnywhereCustomerGroup>();
            // The all-groups flag is read only from the first row. That row's value decides the
            // flag for the whole result.
            bool isAllGroup = false;
            try
            {
                DataTable result = await WSInterface.CheckUserCustomerGroup(currUser, cmpName, dbName);
                if (result.Rows.Count > 0)
                {
                    if (Convert.ToBoolean(result.Rows[0]["isAllGroup"]))
                    {
                        isAllGroup = true;
                    }
                    foreach (DataRow row in result.Rows)
                    {
                        SalesAnywhereCustomerGroup item = new SalesAnywhereCustomerGroup();
                        // Group IDs are trimmed, so padded values from the service compare equal
                        // to typed ones.
                        item.groupID = row["GroupID"].ToString().Trim();
                        resultList.Add(item);
                    }

                    // When the user may see all groups, the first returned group is preselected.
                    // For example, rows G1 and G2 with isAllGroup true give [G1 selected, G2].
                    if (isAllGroup == true && resultList.Count > 0)
                    {
                        resultList[0].Selected = true;
                    }
                }
                else
                {
                    // With no rows, the user gets one selected entry with an empty group ID, which
                    // is handled the same as having access to all groups.
                    isAllGroup = true;
                    SalesAnywhereCustomerGroup item = new SalesAnywhereCustomerGroup();
                    item.groupID = string.Empty;
                    item.Selected = isAllGroup;
                    resultList.Add(item);
                }

                return resultList;

            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<List<SerialItem>> CheckSerialList(string strItemCode, string Location, string cmpName, string dbName)
        {
            List<SerialItem> resultList = new List<SerialItem>();
            try
            {
                // SSORTBY and SFIRST are static fields on WS. Each lookup that returns those
                // columns overwrites the values from any earlier call, for every later reader.
                DataTable result = await GetofflineOrOnlineData.CheckSerialList(strItemCode, Location, cmpName, dbName);
                if (result.Rows.Count > 0 && result.Columns.Contains("SSORTBY"))
                    SSORTBY = Convert.ToInt32(result.Rows[0]["SSORTBY"]);

                if (result.Rows.Count > 0 && result.Columns.Contains("SFIRST"))
                    SFIRST = Convert.ToInt32(result.Rows[0]["SFIRST"]);

                foreach (DataRow row in result.Rows)
                {
                    SerialItem resultItem = new SerialItem();
                    resultItem.Serial = row["SerialNo"].ToString();
                    // An expiry of "0" means no date and becomes DateTime.MinValue. Any other
                    // value must match SageDateFormat exactly or ParseExact throws.
                    resultItem.ExpireDate = row["ExpireDate"].ToString() == "0" ? DateTime.MinValue : DateTime.ParseExact(row["ExpireDate"].ToString(), SageDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                    // StockDate is optional in the result. A missing column, a null or DBNull
                    // cell, or "0" all give DateTime.MinValue, so callers can treat MinValue as
                    // "unknown".
                    if (result.Columns.Contains("StockDate"))
                        resultItem.StockDate = row["StockDate"] == null || row["StockDate"] == DBNull.Value || row["StockDate"].ToString() == "0" ? DateTime.MinValue : DateTime.ParseExact(row["StockDate"].ToString(), SageDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                    else
                        resultItem.StockDate = DateTime.MinValue;
                    resultList.Add(resultItem);
                }

                return resultList;
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// OE and MFG
        /// </summary>
        /// <param name="custNo"></param>
        /// <param name="cmpName"></param>
        /// <param name="dbID"></param>
        /// <param name="loadList"></param>
        /// <returns></returns>
        public static async Task<List<OEItemInfo>> GetICItemNoInfoList(string custNo, string cmpName, string dbID, List<string> loadList)
        {
            // Rows arrive one per item/unit/tax/location combination. The loop folds consecutive
            // rows that share an item number into one OEItemInfo.
            List<OEItemInfo> resultList = new List<OEItemInfo>();
            try
            {
                DataTable result = await GetofflineOrOnlineData.GetICItemNoInfoList(custNo, cmpName, dbID, loadList);
                // Holds the item number of the group being built. A row whose ItemNoFM is empty or
                // equal to it is added to the current item instead of starting a new one.
                string currIteNo = "";
                int index = 0;
                OEItemInfo resultItem = null;
                foreach (DataRow row in result.Rows)
                {
                    string itemNo = row["ItemNoFM"].ToString();
                    // A new item starts only when a non-empty item number differs from the current
                    // one. The first row must therefore carry an item number, because later steps
                    // write into resultItem. If the same item number reappears after another item,
                    // a second OEItemInfo is created.
                    if (!currIteNo.Equals(itemNo) && !itemNo.Equals(""))
                    {
                        // The item that was just completed is stored before it is replaced. The
                        // final item is stored after the loop.
                        if (resultItem != null)
                        {
                            resultList.Add(resultItem);
                        }

                        currIteNo = row["ItemNoFM"].ToString();
                        resultItem = new OEItemInfo();
                        resultItem.itemNo = currIteNo;
                        resultItem.itemNoNumberFormat = currIteNo;
                        resultItem.description = row["Desc"].ToString();
                        resultItem.puom = row["StockUnit"].ToString();
                        resultItem.oEPriceUom = row["DefaultUOM"].ToString();
                        // Lot, serial and manufacturing flags arrive as text, and only "1" counts
                        // as true.
                        resultItem.hasLot = row["lot"].ToString().Equals("1");
                        resultItem.hasSerial = row["serial"].ToString().Equals("1");
                        resultItem.manufacturing = row["ManuItem"].ToString().Equals("1");
                        resultItem.allowNegative = Convert.ToBoolean(row["AllowNegative"]);
                        resultItem.allowNegativeExists = true;
                        // This is a direct cast, so the IsKittingItem column must hold a real
                        // boolean, unlike the text flags above.
                        resultItem.isKittingItem = (Boolean)row["IsKittingItem"];
                        resultItem.DefaultKittingNo = row["DefaultKittingNo"].ToString();

                        if (result.Columns.Contains("IsStockItem"))
                            resultItem.isStockItem = (Boolean)row["IsStockItem"];

                        index++;
                    }

                    // Units are added without duplicates. For example, rows A/EA, A/BOX, A/EA,
                    // B/EA give item A with [EA, BOX] and item B with [EA].
                    string tempUOM = row["UOMList"].ToString();
                    if (!string.IsNullOrEmpty(tempUOM) && !resultItem.uomList.Contains(tempUOM))
                        resultItem.uomList.Add(tempUOM);

                    // The first conversion rate seen for a unit is kept. Later rows with the same
                    // unit are ignored, and so is an empty UOMConv.
                    if (!string.IsNullOrEmpty(tempUOM) && !resultItem.uomListConv.Exists(x => x.unit == tempUOM))
                    {
                        string UOMConv = row["UOMConv"].ToString();
                        if (!string.IsNullOrEmpty(UOMConv))
                        {
                            var convRate = double.Parse(UOMConv);
                            UOM tempUom = new UOM();
                            tempUom.itemNo = resultItem.itemNo;
                            tempUom.unit = tempUOM;
                            tempUom.convertRate = convRate;
                            resultItem.uomListConv.Add(tempUom);
                        }
                    }

                    // Tax rows are optional. One entry is kept per authority, taken from the first
                    // row that names it.
                    if (result.Columns.Contains("TaxAuthority"))
                    {
                        string tempTaxAuthority = row["TaxAuthority"].ToString();
                        if (!string.IsNullOrEmpty(tempTaxAuthority) && resultItem.Taxes.Where(x => x.Authority == tempTaxAuthority).Count() == 0)
                        {
                            ItemTaxInfo item = new ItemTaxInfo();
                            item.Authority = row["TaxAuthority"].ToString();
                            item.PurchaseTaxClass = Convert.ToInt32(row["PurchaseTaxClass"]);
                            item.SalesTaxClass = Convert.ToInt32(row["SalesTaxClass"]);
                            resultItem.Taxes.Add(item);
                        }
                    }

                    // Locations are trimmed but not checked for duplicates, so an item repeated
                    // across unit or tax rows can list the same location more than once.
                    string tempLocation = row["Location"].ToString();
                    if (!string.IsNullOrEmpty(tempLocation))
                    {
                        tempLocation = tempLocation.Trim();
                        resultItem.locationList.Add(tempLocation);
                    }

                }
                if (resultItem != null)
                {
                    resultList.Add(resultItem);
                }
                return resultList;
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<string> ResolveIfMfgItem(string strICItemNo, string strCusNo, string cmpName, string dbName, string strManuItemUOMPreset)
        {
            // Returns the first row's ItemNoFM, which is the resolved item number, or an empty
            // string when the lookup finds nothing.
            string itemNo = string.Empty;
            try
            {
                DataTable data = new DataTable();
                data = await GetofflineOrOnlineData.GetICItemNoInfo(strICItemNo, strCusNo, cmpName, dbName, strManuItemUOMPreset);
                if (data != null && data.Rows.Count > 0)
                {
                    itemNo = (string)data.Rows[0]["ItemNoFM"];
                }
                return itemNo;
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<Tuple<string, string, bool>> ResolveIfMfgItemWithUom(string strICItemNo, string strCusNo, string cmpName, string dbName, string strManuItemUOMPreset)
        {
            // Default result is (empty item, empty unit, no access). It is returned unchanged when
            // the lookup gives no rows.
            Tuple<string, string, bool> result = new Tuple<string, string, bool>(string.Empty, string.Empty, false);
            try
            {
                DataTable data = await GetofflineOrOnlineData.GetICItemNoInfo(strICItemNo, strCusNo, cmpName, dbName, strManuItemUOMPreset);
                if (data != null && data.Rows.Count > 0)
                {
                    string itemNo = (string)data.Rows[0]["ItemNoFM"];
                    string uom = data.Rows[0]["StockUnit"].ToString();
                    // Access is assumed when the result has no UserCanAccess column. A row that
                    // does have the column decides the value.
                    bool userCanAccess = true;
                    if (data.Columns.Contains("UserCanAccess"))
                        userCanAccess = Convert.ToBoolean(data.Rows[0]["UserCanAccess"]);

                    result = new Tuple<string, string, bool>(itemNo, uom, userCanAccess);
                }
                return result;
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Get defalut UOM for AR items
        /// </summary>
        /// <param name="itemNOs"></param>
        /// <param name="custID"></param>
        /// <param name="cmpName"></param>       
        /// <returns></returns>
        public async static Task<Dictionary<string, List<UomItemInfo>>> GetDefaultUOMAndItemDescList(List<string> itemNOs, string custID, string cmpName)
        {
            // Maps each requested item number to its block of rows. Each block starts with a
            // header row whose UOMList is empty, followed by one row per unit.
            Dictionary<string, List<UomItemInfo>> resultDictionary = new Dictionary<string, List<UomItemInfo>>();
            try
            {
                DataTable result = await WSInterface.GetDefaultUOMAndItemDescList(itemNOs, custID, cmpName);
                List<UomItemInfo> items = null;
                // Position in itemNOs of the block being built. Blocks must come back in the same
                // order as itemNOs, because keys are assigned by position, not read from the rows.
                int row_id = 0;
                UomItemInfo resultItem = null;
                foreach (DataRow row in result.Rows)
                {
                    resultItem = new UomItemInfo();
                    resultItem.description = row["ItemDesc"].ToString();
                    resultItem.uom = row["UOMList"].ToString();
                    //fenced item
                    if (string.IsNullOrEmpty(resultItem.uom))
                    {
                        // A header row closes the previous block and stores it under its item
                        // number. For itemNOs [X, Y] and rows hdr, EA, BOX, hdr, EA, this gives X
                        // to [hdr, EA, BOX] and Y to [hdr, EA]. The first row has to be a header,
                        // since items is still null until one is seen.
                        if (items != null)
                        {
                            resultDictionary.Add(itemNOs[row_id], items);
                            row_id++;
                        }
                        items = new List<UomItemInfo>();
                    }

                    resultItem.itemNo = itemNOs[row_id];
                    // An empty AMTPRICE gives a price of 0 rather than a parse error.
                    string AmtPrice = row["AMTPRICE"].ToString();
                    if (!string.IsNullOrEmpty(AmtPrice))
                        resultItem.amountPrice = double.Parse(AmtPrice);
                    else
                        resultItem.amountPrice = 0;

                    // priceListInstalled is set only when PXInstalled has a value, and only "1"
                    // counts as true. Otherwise the field keeps the UomItemInfo default.
                    string PriceInstalled = row["PXInstalled"].ToString();
                    if (!string.IsNullOrEmpty(PriceInstalled))
                        resultItem.priceListInstalled = PriceInstalled.Equals("1");

                    items.Add(resultItem);
                }
                // The last block has no following header, so it is stored here.
                if (items != null)
                {
                    resultDictionary.Add(itemNOs[row_id], items);
                }
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return resultDictionary;
        }

        /// <summary>
        /// async void: exceptions are handled here because the caller cannot await them.
        /// ARItems is replaced only on success.
        /// </summary>
        public async static void PreLoadARItemsList(string custNo, List<string> loadList)
        {
            try
            {
                // Uses the company stored in WS.currentCompanyName rather than a parameter.
                ARItems = await GetDefaultUOMAndItemDescList(loadList, custNo, WS.currentCompanyName);
            }
            catch (SoapException)
            {
                // ARItems keeps its previous value.
            }
            catch (Exception)
            {
                // ARItems keeps its previous value.
            }
        }

        /// <summary>
        /// Get sale item information for Order Entry, including lot, serial, location, etc.
        /// </summary>
        /// <param name="itemNo"></param>
        /// <returns></returns>
        public async static Task<SaleItem> GetOESaleItem(string itemNo, bool IsPromotion = false, string pricelist = null, double qty = 1)
        {
            // An item missing from OEItems yields a blank SaleItem, not null, so callers need to
            // check itemNo.
            SaleItem resultItem = new SaleItem();
            OEItemInfo tempItem = OEItems.Find(x => x.itemNo == itemNo);
            if (tempItem == null)
            {
                return resultItem;
            }

            resultItem.itemNo = tempItem.itemNo;
            // The unit is chosen in this order: the OE default pricing unit if the item lists it,
            // then the first listed unit, then the default pricing unit even though it is not
            // listed, which may be null.
            if (tempItem.oEPriceUom != null && tempItem.uomList.Contains(tempItem.oEPriceUom))
            {
                resultItem.uom = tempItem.oEPriceUom;
            }
            else if (tempItem.uomList.Count > 0)
            {
                resultItem.uom = tempItem.uomList[0];
            }
            else
            {
                resultItem.uom = tempItem.oEPriceUom;
            }

            // Utility.defaultLocation is preferred when the item is stocked there, then the first
            // listed location. With no locations, location is left at the SaleItem default.
            if (tempItem.locationList.Contains(Utility.defaultLocation))
            {
                resultItem.location = Utility.defaultLocation;
            }
            else if (tempItem.locationList.Count > 0)
            {
                resultItem.location = tempItem.locationList[0];
            }

            resultItem.description = tempItem.description;
            // The location list, unit lists and taxes are assigned by reference. A change to them
            // through the sale item also changes the cached OEItemInfo.
            resultItem.oeLocationList = tempItem.locationList;
            resultItem.oeUomList = tempItem.uomList;
            resultItem.oeuomListConv = tempItem.uomListConv;
            resultItem.Taxes = tempItem.Taxes;
            // "1" is the item type set for OE lines. MSPostOEInvoiceWithHeaders sends it in each
            // posted row.
            resultItem.itemType = "1";
            resultItem.puom = tempItem.puom;
            resultItem.quantity = qty;
            resultItem.hasLot = tempItem.hasLot;
            resultItem.hasSerial = tempItem.hasSerial;
            resultItem.manufacturing = tempItem.manufacturing;
            resultItem.AllowNegative = tempItem.allowNegative;
            resultItem.AllowNegativeExists = tempItem.allowNegativeExists;
            resultItem.IsKittingItem = tempItem.isKittingItem;
            resultItem.DefaultKittingNo = tempItem.DefaultKittingNo;
            resultItem.IsStockItem = tempItem.isStockItem;
            if (!string.IsNullOrEmpty(tempItem.DefaultKittingNo))
                resultItem.KittingNo = tempItem.DefaultKittingNo;

            // A price list given by the caller overrides the selected customer's price list.
            if (!string.IsNullOrEmpty(pricelist))
            {
                resultItem.LinePriceList = pricelist;
            }
            else
            {
                resultItem.LinePriceList = Utility.selectedCustomer.getPriceList();
            }

            try
            {
                // The price is loaded after the fields above are filled, since LoadPrice receives
                // the sale item with its unit, location and price list already set.
                await resultItem.LoadPrice(Utility.SALE_TYPE_OE, Utility.selectedCustomer, IsPromotion);
                if (IsPromotion)
                {
                    // Promotion lines record the last promotion. Their minimum quantity is the
                    // quantity as it stands after LoadPrice.
                    resultItem.UsedPromotion = Utility.LastPromotion;
                    resultItem.MinQtyForPromotion = resultItem.quantity;
                }
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return resultItem;
        }

        public static SaleItem UpdatePOSSaleItemtoRight(SaleItem item, bool IsPromotion = false)
        {
            // Fills OE details into an existing POS line in place and returns the same object.
            // Unlike GetOESaleItem, it keeps the line's quantity and description and does not load
            // a price.
            OEItemInfo tempItem = OEItems.Find(x => x.itemNo == item.itemNo);
            if (tempItem == null)
            {
                return item;
            }

            // A line with no unit falls back to its pricing unit.
            if (String.IsNullOrEmpty(item.uom))
            {
                item.uom = item.puom;
            }

            if (tempItem.locationList.Contains(Utility.defaultLocation))
            {
                item.location = Utility.defaultLocation;
            }
            else if (tempItem.locationList.Count > 0)
            {
                item.location = tempItem.locationList[0];
            }

            item.oeLocationList = tempItem.locationList;
            item.oeUomList = tempItem.uomList;
            item.oeuomListConv = tempItem.uomListConv;
            item.Taxes = tempItem.Taxes;
            item.itemType = "1";
            item.hasLot = tempItem.hasLot;
            item.hasSerial = tempItem.hasSerial;
            item.manufacturing = tempItem.manufacturing;
            item.AllowNegative = tempItem.allowNegative;
            item.AllowNegativeExists = tempItem.allowNegativeExists;
            item.IsKittingItem = tempItem.isKittingItem;
            item.DefaultKittingNo = tempItem.DefaultKittingNo;
            item.IsStockItem = tempItem.isStockItem;
            // The conversion factor comes from the item's conversion entry for the line's unit.
            // The line's unit must have an entry in uomListConv, because the code reads
            // convertRate from the first match.
            item.convertFactor = item.oeuomListConv.Where(x => x.unit == item.uom).FirstOrDefault().convertRate;

            if (IsPromotion)
            {
                item.UsedPromotion = Utility.LastPromotion;
                item.MinQtyForPromotion = item.quantity;
            }

            return item;
        }


        public async static Task<SaleItem> GetARSaleItem(string itemNo)
        {
            SaleItem resultItem = new SaleItem();
            List<UomItemInfo> tempItem = null;
            // Items not in the ARItems cache give a blank SaleItem. Items with fewer than two rows
            // give null.
            if (ARItems.ContainsKey(itemNo))
            {
                tempItem = ARItems[itemNo];
            }
            if (tempItem == null)
            {
                return resultItem;
            }

            // Entry 0 is the block's header row, which has an empty unit. It supplies the item
            // number, description and price-list flag.
            resultItem.itemNo = tempItem[0].itemNo;
            resultItem.description = tempItem[0].description;
            // A new list is made so edits to the sale item's unit list leave the cache alone. The
            // UomItemInfo entries are still shared.
            resultItem.arUomList = new List<UomItemInfo>(tempItem);

            if (resultItem.arUomList.Count < 2)
                return null;
            // Entry 1 is the first real unit, which becomes the default AR unit.
            resultItem.uom = resultItem.arUomList[1].uom;
            resultItem.priceListInstalled = resultItem.arUomList[0].priceListInstalled;
            // AR lines start at quantity 1 with a conversion factor of 1 before pricing.
            resultItem.quantity = 1;
            resultItem.convertFactor = 1;

            try
            {
                await resultItem.LoadPrice(Utility.SALE_TYPE_AR, Utility.selectedCustomer, false);
                return resultItem;
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Used update sale item info
        /// </summary>
        /// <param name="custNo"></param>
        /// <param name="currency"></param>
        /// <param name="itemNo"></param>
        /// <param name="uom"></param>
        /// <param name="priceList"></param>
        /// <param name="quantity"></param>
        /// <param name="location"></param>
        /// <param name="cmpName"></param>
        /// <param name="dbName"></param>
        /// <exception cref="Exception"></exception>
        /// <exception cref="SoapException"></exception>
        /// <returns></returns>
        public async static Task<OEPriceInfo> GetOEPXInfo(string custNo, string currency, string itemNo, string uom, string priceList, double quantity, string location, string cmpName, string dbName)
        {
            try
            {
                // Every row overwrites the same fields, so with several rows the last one wins.
                // With no rows, a default OEPriceInfo is returned.
                OEPriceInfo resultInfo = new OEPriceInfo();
                DataTable data = new DataTable();
                data = await GetofflineOrOnlineData.GetOEPXInfo(custNo, currency, itemNo, uom, priceList, quantity, location, cmpName, dbName);
                List<string> columns = DataTableHelper.GetAllColumnNames(data);
                foreach (DataRow row in data.Rows)
                {
                    resultInfo.puom = row["pricing_uom"].ToString();
                    resultInfo.unitPrice = double.Parse(row["unit_px"].ToString());
                    resultInfo.amount = double.Parse(row["ext_amt"].ToString());
                    resultInfo.locInStock = row["LocInStock"].ToString();
                    resultInfo.discount = row["discount"].ToString();
                    // An empty conversion factor is taken as 1, so amounts stay in the line's own
                    // unit.
                    string converFactor = row["convfactor"].ToString();
                    if (!string.IsNullOrEmpty(converFactor))
                    {
                        resultInfo.convertFactor = double.Parse(converFactor);
                    }
                    else
                    {
                        resultInfo.convertFactor = 1;
                    }

                    // OEPricingFlag must be the text "True" or "False" in any letter case.
                    // bool.Parse throws on anything else.
                    resultInfo.pricing = bool.Parse(row["OEPricingFlag"].ToString());
                    // An empty per-unit price becomes 0, not a parse error.
                    if (!string.IsNullOrEmpty(row["unit_px_uom"].ToString()))
                    {
                        resultInfo.uomUnitPrice = Convert.ToDouble(row["unit_px_uom"]);
                    }
                    else
                    {
                        resultInfo.uomUnitPrice = 0;
                    }
                    resultInfo.priceDecimals = int.Parse(row["PriceDecimals"].ToString());
                    resultInfo.priceList = row["PriceList"].ToString();
                    // -1 marks a base price the service did not return.
                    if (data.Columns.Contains("basePrice"))
                    {
                        resultInfo.basePrice = double.Parse(row["basePrice"].ToString());
                    }
                    else
                    {
                        resultInfo.basePrice = -1;
                    }
                    if (data.Columns.Contains("dPLbasePrice"))
                    {
                        // An unparseable dPLbasePrice also gives -1, so a bad value does not fail
                        // the whole price lookup.
                        try
                        {
                            resultInfo.dPLbasePrice = double.Parse(row["dPLbasePrice"].ToString());
                        }
                        catch
                        {
                            resultInfo.dPLbasePrice = -1;
                        }
                    }
                    else
                    {
                        resultInfo.dPLbasePrice = -1;
                    }
                    if (data.Columns.Contains("dPLUOM"))
                    {
                        // An empty dPLUOM pairs with a dPLbasePrice of -1 when that column is
                        // missing.
                        resultInfo.dPLUOM = row["dPLUOM"].ToString();
                    }
                    else
                    {
                        resultInfo.dPLUOM = string.Empty;
                    }
                }
                return resultInfo;
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public async static Task<PostedInvoice> MSPostOEInvoiceWithHeaders(DataTable headerTable, ObservableCollection<SaleItem> items, string cmpName, int postFlag, string user, string encodedSign, string dbname)
        {
            // The longer timeout covers the posting call below. It is set back to short after the
            // call returns.
            SetLongTimeOut();
            PostedInvoice resultInvoice = null;
            // Three tables are posted together: sale lines, lot rows and serial rows. Each row's
            // values must be added in the same order as the matching PostConfig column list.
            DataTable table = DataTableHelper.CreateTable("PresalesList", PostConfig.oeSalesCols, PostConfig.oeSalesTypes);
            DataTable tableLot = DataTableHelper.CreateTable("datLotItem", PostConfig.oeLotCols, PostConfig.oeLotTypes);
            DataTable tableSerial = DataTableHelper.CreateTable("datSerialItem", PostConfig.oeSerialCols, PostConfig.oeSerialTypes);
            foreach (SaleItem i in items)
            {
                // The line's position in items links its lot and serial rows back to it on the
                // server.
                int saleItemRowNo = items.IndexOf(i);
                List<string> currRow = new List<string>();
                currRow.Add(i.itemNo);
                currRow.Add(i.description);
                currRow.Add(i.location);
                currRow.Add(i.uom);
                currRow.Add(i.puom);
                // Numbers are sent as text and converted by AddRowToTable using the PostConfig
                // type list.
                currRow.Add(i.quantity.ToString());
                currRow.Add(i.discount);
                currRow.Add(i.discountAmt);
                currRow.Add(i.discount);
                currRow.Add(i.unitPrice.ToString());
                currRow.Add(i.amount.ToString());
                if (i.hasLot)
                {
                    currRow.Add("1");
                }
                else
                {
                    currRow.Add("0");
                }

                if (i.hasSerial)
                {
                    currRow.Add("1");
                }
                else
                {
                    currRow.Add("0");
                }
                currRow.Add(i.convertFactor.ToString());

                if (i.Override)
                {
                    currRow.Add("true");
                }
                else
                {
                    currRow.Add("false");
                }
                currRow.Add(i.ori_u_px.ToString());
                currRow.Add(i.comment);
                currRow.Add(i.LinePriceList);
                currRow.Add(i.KittingNo);
                currRow.Add(i.itemType);
                // Ship dates are sent in SageDateFormat, the same format used to parse dates read
                // from the service.
                currRow.Add(i.lineExpectedShipDate.ToString(SageDateFormat));
                currRow.Add(i.lineShipVia);
                currRow.Add(i.quantityCommit.ToString());
                currRow.Add(i.lineDisAmtOver ? "1" : "0");

                //Add row to lot
                if (i.lotNo != null && i.lotNo.Count > 0)
                {
                    int lotId = 0;
                    foreach (LotItem lot in i.lotNo)
                    {
                        List<string> rowLot = new List<string>();
                        rowLot.Add(lot.lot);
                        // Lot quantities are divided by the line's conversion factor and rounded
                        // to 4 decimals. For example, a lot of 24 with a factor of 12 is sent as
                        // 2.
                        var lotQty = Math.Round(lot.quantity / i.convertFactor, 4);
                        rowLot.Add(lotQty.ToString());
                        // Lot sequence numbers start at 1 for each line.
                        rowLot.Add((lotId + 1).ToString());
                        rowLot.Add(i.uom);
                        rowLot.Add(i.itemNo);
                        rowLot.Add(i.location);
                        rowLot.Add(i.detailNo);
                        rowLot.Add(saleItemRowNo.ToString());
                        lotId++;
                       
                        tableLot = DataTableHelper.AddRowToTable(tableLot, PostConfig.oeLotCols, PostConfig.oeLotTypes, rowLot);
                    }
                }

                //Add row to serial
                if (i.serialNo != null && i.serialNo.Count > 0)
                {
                    int serialId = 0;
                    foreach (string serial in i.serialNo)
                    {
                        List<string> rowSerial = new List<string>();
                        rowSerial.Add(serial);
                        // Serial sequence numbers start at 1 for each line, and each serial counts
                        // as one row.
                        rowSerial.Add((serialId + 1).ToString());
                        rowSerial.Add(i.uom);
                        rowSerial.Add(i.itemNo);
                        rowSerial.Add(i.location);
                        rowSerial.Add(i.detailNo);
                        rowSerial.Add(saleItemRowNo.ToString());
                        serialId++;
                       
                        tableSerial = DataTableHelper.AddRowToTable(tableSerial, PostConfig.oeSerialCols, PostConfig.oeSerialTypes, rowSerial);
                    }
                }

                table = DataTableHelper.AddRowToTable(table, PostConfig.oeSalesCols, PostConfig.oeSalesTypes, currRow);
            }
            try
            {
                // A null result leaves resultInvoice null. A non-null result must have at least
                // one row, because the header values are read from row 0.
                DataTable outputTable = await WSInterface.MSPostOEInvoiceWithHeaders(headerTable, table, tableLot, tableSerial, cmpName, postFlag, user, encodedSign, dbname);
                if (outputTable != null)
                {
                    DataRow row = outputTable.Rows[0];
                    resultInvoice = new PostedInvoice();
                    // The document number column depends on the stage. Invoices use InvNo, orders
                    // and quotations use orderno, and shipments use shipno. Any other postFlag
                    // leaves invoiceNo and docNo unset.
                    if (postFlag == Utility.SALE_STAGE_INVOICE)
                    {
                        resultInvoice.invoiceNo = row["InvNo"].ToString();
                        resultInvoice.docNo = row["InvNo"].ToString();
                    }
                    else if (postFlag == Utility.SALE_STAGE_ORDER || postFlag == Utility.SALE_STAGE_QUOTATION)
                    {
                        resultInvoice.invoiceNo = row["orderno"].ToString();
                        resultInvoice.orderNo = row["orderno"].ToString();
                        resultInvoice.docNo = row["orderno"].ToString();
                    }
                    else if (postFlag == Utility.SALE_STAGE_SHIPMENT)
                    {
                        resultInvoice.invoiceNo = row["shipno"].ToString();
                        resultInvoice.docNo = row["shipno"].ToString();
                    }
                    double tempDouble = 0;
                    // TryParse leaves 0 when a value cannot be parsed, so a bad tax or total reads
                    // as 0 instead of failing the post.
                    double.TryParse(row["Tax"].ToString(), out tempDouble);
                    resultInvoice.tax = tempDouble;
                    double.TryParse(row["Total"].ToString(), out tempDouble);
                    resultInvoice.netTotal = tempDouble;
                    // Subtotal is derived from the total minus tax. For example, Total 113 and Tax
                    // 13 give 100.
                    resultInvoice.subTotal = resultInvoice.netTotal - resultInvoice.tax;
                    resultInvoice.errorMsg = row["ErrorMsg"].ToString();
                    // orderNo is set from orderno for every stage, which replaces the value set
                    // above for orders.
                    resultInvoice.orderNo = row["orderno"].ToString();
                    resultInvoice.shipNo = row["shipno"].ToString();
                    resultInvoice.onHold = Convert.ToBoolean(row["onhold"]);
                    resultInvoice.disAmtOver = Convert.ToBoolean(row["DISAMTOVER"]);
                    resultInvoice.docDiscIncludedMisc = Convert.ToBoolean(row["IDISONMISC"]);

                    double.TryParse(row["INVDISCPER"].ToString(), out tempDouble);
                    resultInvoice.docDiscPer = tempDouble;
                    double.TryParse(row["INVDISCAMT"].ToString(), out tempDouble);
                    resultInvoice.docDiscAmt = tempDouble;
                    double.TryParse(row["INVSUBTOT"].ToString(), out tempDouble);
                    resultInvoice.subTotalBeforeDisc = tempDouble;

                    if (outputTable.Columns.Contains("WarnMessage"))
                        resultInvoice.WarnMessage = row["WarnMessage"].ToString();

                    // One output row is expected per posted line, keyed by detail number. A detail
                    // number that appears twice makes Dictionary.Add throw.
                    Dictionary<string,int> lineNos = new Dictionary<string, int>();
                    foreach(DataRow linerow in outputTable.Rows)
                    {
                        lineNos.Add(linerow["detailNo"].ToString(), Convert.ToInt32(linerow["lineNo"]));
                    }
                    // Line numbers are written back by position onto Utility.saleItemCollection,
                    // not onto the items parameter. That collection must hold the posted lines in
                    // the same order.
                    if(Utility.saleItemCollection.Count == lineNos.Count)
                    {
                        int rowNo = 0;
                        foreach (KeyValuePair<string,int> item in lineNos)
                        {
                            // Each line records the new document number and the server's line and
                            // detail numbers, so a later post can refer to the existing lines.
                            Utility.saleItemCollection[rowNo].ordUniq = resultInvoice.docNo;
                            Utility.saleItemCollection[rowNo].LineNoAsInt = item.Value;
                            Utility.saleItemCollection[rowNo].lineNo = item.Value.ToString();
                            Utility.saleItemCollection[rowNo].detailNo = item.Key;
                            rowNo++;
                        }
                    }
                    else
                    {
                        // When the counts differ, nothing is written back and the message is
                        // appended to any error from the server.
                        resultInvoice.errorMsg += "Return line not same as post line, Can't update lineno and detailno for further posting.";
                    }

                }
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            SetShortTimeOut();
            return resultInvoice;
        }
    }
}
