/*
 * Runs searches against the company's data and turns the returned DataTable rows into observable
 * collections of Customer, SaleItem, SaleItemGroup and PostedInvoice objects, or into a single
 * order number. Customer, item, miscellaneous-item and OE document searches go through
 * GetofflineOrOnlineData, while item groups, AR documents and shipment lookups call WS directly.
 * Column lists and conditions come from SearchConfig keyed by table name, and every call passes
 * WS.currentCompanyName. Shared state shapes the results: Utility.currentType picks the customer
 * mapping, Utility.selectedCustomer supplies decimals, and Setting.BaseUrl prefixes image paths.
 * Each catch rethrows, so any query or conversion failure reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SalesAnywhere.Model.Class;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace SalesAnywhere.Model.Functional
{
    class SearchActivity
    {
        /// <summary>
        /// Builds one Customer per returned row. Dunning searches map only the identity and average
        /// days to pay, while every other sale type maps the address, contact, terms, credit and
        /// balance fields; userInputs is passed to the search unchanged.
        /// </summary>
        public async static Task<ObservableCollection<Customer>> SearchCustomer( string[] userInputs)
        {
            ObservableCollection<Customer> customerCollection = new ObservableCollection<Customer>();

            try 
            {
                string tableName; 
                DataTable DataTable;

                List<string> searchColumnList;
                List<string> resultColumnList;
                // Dunning uses the plain name for the query and both column lists. The other sale
                // types query with the trailing-space name and fetch result columns under it too,
                // but still take the search columns from the plain name.
                string dunningTableName = "ARCUS";
                string tableNameWspace = "ARCUS ";
                switch (Utility.currentType)
                {
                    case int type when type == Utility.SALE_TYPE_DUNNING: 
                        tableName = dunningTableName; 
                        searchColumnList = SearchConfig.getSearchColumnList(dunningTableName);
                        resultColumnList = SearchConfig.getResultColumnList(dunningTableName);
                        break;
                    default:
                        tableName = tableNameWspace; // should add a white space for filter in query
                        searchColumnList = SearchConfig.getSearchColumnList(dunningTableName);
                        resultColumnList = SearchConfig.getResultColumnList(tableNameWspace); 
                        break;
                }

                // Rows missing IDCUST or NAMECUST make the indexers below throw, and the rethrow
                // passes that to the caller.
                DataTable = await GetofflineOrOnlineData.SearchFunc(tableName, searchColumnList, userInputs, resultColumnList, WS.currentCompanyName);

                foreach (DataRow currentRow in DataTable.Rows)
                {
                    Customer newCustomer = new Customer();
                    newCustomer.customerId = currentRow["IDCUST"].ToString();
                    newCustomer.customerName = currentRow["NAMECUST"].ToString();

                    if (Utility.currentType != Utility.SALE_TYPE_DUNNING)
                    {
                        // SaleOrder
                        newCustomer.address1 = currentRow["TEXTSTRE1"].ToString();
                        // These columns are read without a Columns.Contains check, so the
                        // non-dunning result columns must include every one of them; the optional
                        // ones further down are guarded.
                        newCustomer.address2 = currentRow["TEXTSTRE2"].ToString();
                        newCustomer.address3 = currentRow["TEXTSTRE3"].ToString();
                        newCustomer.address4 = currentRow["TEXTSTRE4"].ToString();
                        newCustomer.cityName = currentRow["NAMECITY"].ToString();
                        newCustomer.state = currentRow["CODESTTE"].ToString();
                        newCustomer.postal = currentRow["CODEPSTL"].ToString();
                        newCustomer.country = currentRow["CODECTRY"].ToString();
                        newCustomer.telephone = currentRow["TEXTPHON1"].ToString();
                        newCustomer.fax = currentRow["TEXTPHON2"].ToString();
                        newCustomer.companyEmail = currentRow["EMAIL2"].ToString();
                        newCustomer.contactPerson = currentRow["NAMECTAC"].ToString();
                        newCustomer.contactEmail = currentRow["EMAIL1"].ToString();
                        newCustomer.terms = currentRow["CODETERM"].ToString();
                        newCustomer.custType = currentRow["CUSTTYPE"].ToString();
                        newCustomer.Territory = currentRow["CODETERR"].ToString();
                        newCustomer.defaultList = currentRow["PRICLIST"].ToString();
                        newCustomer.hasSetCreditLimit = Convert.ToBoolean(Convert.ToInt32(currentRow["SWCHKLIMIT"].ToString()));
                        newCustomer.amtOfCreditLimit = Convert.ToDouble(currentRow["AMTCRLIMT"].ToString());
                        // An empty total leaves amtOfBalance at its default and marks the balance
                        // as unavailable, instead of failing the whole search.
                        if (!string.IsNullOrEmpty(currentRow["AMTTOTCUST"].ToString()))
                        {
                            newCustomer.amtOfBalance = Convert.ToDouble(currentRow["AMTTOTCUST"].ToString());
                        }
                        else
                        {
                            newCustomer.canGetamtOfBalance = false;
                        }
                        newCustomer.currency = currentRow["CODECURN"].ToString();
                        // Falls back to 2 when the column is empty; Sale parses this string with
                        // Int32.Parse for its rounding when this customer is
                        // Utility.selectedCustomer.
                        if (!string.IsNullOrEmpty(currentRow["DECIMALS"].ToString()))
                        {
                            newCustomer.decimals = currentRow["DECIMALS"].ToString();
                        }
                        else
                        {
                            newCustomer.decimals = "2";
                        }
                        // Only "0" means not on hold: any other non-empty value sets onHold, and a
                        // missing or empty column clears it.
                        if (DataTable.Columns.Contains("ONHOLD") && !string.IsNullOrEmpty(currentRow["ONHOLD"].ToString()))
                        {
                            newCustomer.onHold = (currentRow["ONHOLD"].ToString() == "0") ? false : true;
                        }
                        else {
                            newCustomer.onHold = false;
                        }
                        if (DataTable.Columns.Contains("IDNATACCT") && !string.IsNullOrEmpty(currentRow["IDNATACCT"].ToString()))
                        {
                            newCustomer.NatAcctNo = currentRow["IDNATACCT"].ToString();
                        }
                        else
                        {
                            newCustomer.NatAcctNo = string.Empty;
                        }
                        // Each pending or outstanding balance below becomes -1 when its column is
                        // missing or empty, which keeps an unavailable figure apart from a real
                        // zero balance.
                        if (DataTable.Columns.Contains("AMTBALCUST") && !string.IsNullOrEmpty(currentRow["AMTBALCUST"].ToString()))
                        {
                            newCustomer.OutARBalance = Convert.ToDouble(currentRow["AMTBALCUST"].ToString());
                        }
                        else 
                        {
                            newCustomer.OutARBalance = -1;
                        }

                        if (DataTable.Columns.Contains("AMTARPEND") && !string.IsNullOrEmpty(currentRow["AMTARPEND"].ToString()))
                        {
                            newCustomer.ARPendBalance = Convert.ToDouble(currentRow["AMTARPEND"].ToString());
                        }
                        else 
                        {
                            newCustomer.ARPendBalance = -1;
                        }

                        if (DataTable.Columns.Contains("AMTOEPEND") && !string.IsNullOrEmpty(currentRow["AMTOEPEND"].ToString()))
                        {
                            newCustomer.OEPendBalance = Convert.ToDouble(currentRow["AMTOEPEND"].ToString());
                        }
                        else 
                        {
                            newCustomer.OEPendBalance = -1;
                        }

                        if (DataTable.Columns.Contains("AMTXXPEND") && !string.IsNullOrEmpty(currentRow["AMTXXPEND"].ToString()))
                        {
                            newCustomer.OtherPendBalance = Convert.ToDouble(currentRow["AMTXXPEND"].ToString());
                        }
                        else 
                        {
                            newCustomer.OtherPendBalance = -1;
                        }

                        if (DataTable.Columns.Contains("AMTTOTACCT") && !string.IsNullOrEmpty(currentRow["AMTTOTACCT"].ToString()))
                        {
                            newCustomer.NatOutARBalance = Convert.ToDouble(currentRow["AMTTOTACCT"].ToString());
                        }
                        else 
                        {
                            newCustomer.NatOutARBalance = -1;
                        }

                    }
                    else
                    {
                        // Dunning
                        newCustomer.averageDaysPay = currentRow["AVGDAYSPAY"].ToString();

                    }
                    

                    customerCollection.Add(newCustomer);
                }
            } 
            catch (Exception) 
            {
                // The bare throw keeps the original stack trace; the catch adds no handling of its
                // own.
                throw;
            }
            
            

            return customerCollection;
        }

        /// <summary>
        /// Passes the customer, paging, sort, filters, Utility.defaultLocation and WS.currentDBID
        /// to GetofflineOrOnlineData.GetItemInfoAndImagewithUomCcy, then maps each row. With isOE
        /// the rows supply pricing, units, and kit, stock, lot and serial data; otherwise only
        /// number, description and image are read.
        /// </summary>
        public async static Task<ObservableCollection<SaleItem>> SearchSaleItem(string customerId, string lastItemNo, int sortType,string itemId ,string itemDesc, bool isOE, string itemGroup = "") 
        {
            ObservableCollection<SaleItem> resultCollection = new ObservableCollection<SaleItem>();

            try
            {
                DataTable tableData = await GetofflineOrOnlineData.GetItemInfoAndImagewithUomCcy(customerId, lastItemNo, WS.currentCompanyName, sortType, itemId, itemDesc, isOE, Utility.defaultLocation,itemGroup,WS.currentDBID);

                string imageUrl = Setting.BaseUrl;
                
                if (isOE)
                {
                    foreach (DataRow currentRow in tableData.Rows)
                    {
                        SaleItem newSaleItem = new SaleItem();
                        newSaleItem.itemNo = currentRow["fmtitemno"].ToString();
                        newSaleItem.description = currentRow["itemdesc"].ToString();
                        newSaleItem.unitPrice = Double.Parse(currentRow["unitprice"].ToString());
                        
                        // Offline, the url column is kept as it is. Online, it is appended to
                        // Setting.BaseUrl with a slash, so a url of img/a.png becomes
                        // BaseUrl/img/a.png.
                        if(GetofflineOrOnlineData.getoffline())
                        {
                            newSaleItem.imageUrl = currentRow["url"].ToString();
                        }
                        else
                        {
                            newSaleItem.imageUrl = imageUrl + "/" + currentRow["url"].ToString();
                        }
                        // The customer's decimals is only a starting value: a numeric PriceDecimals
                        // overwrites it, otherwise the customer default is kept.
                        int decimals = (Utility.selectedCustomer == null) ? 2 : Convert.ToInt32(Utility.selectedCustomer.decimals);
                        int parsedDecimals;
                        // Example: customer decimals 2 with PriceDecimals 4 give 4, and an empty
                        // PriceDecimals keeps 2; with no selected customer the starting value is
                        // 2.
                        if (Int32.TryParse(currentRow["PriceDecimals"].ToString(), out parsedDecimals)) decimals = parsedDecimals;
                        newSaleItem.unitPriceDecimals = decimals;
                        newSaleItem.puom = currentRow["priceuom"].ToString();
                        newSaleItem.LinePriceList = currentRow["priceList"].ToString();
                        // isKitItem is read without a column check, so every OE result row must
                        // carry it.
                        newSaleItem.IsKittingItem = Convert.ToBoolean(currentRow["isKitItem"]);

                        // A non-blank default kit number fills both the default and the current
                        // kit number; a blank one leaves both at SaleItem's defaults.
                        if (!string.IsNullOrEmpty(currentRow["defaultKitNo"].ToString().Trim()))
                        {
                            newSaleItem.DefaultKittingNo = currentRow["defaultKitNo"].ToString().Trim();
                            newSaleItem.KittingNo = currentRow["defaultKitNo"].ToString().Trim();
                        }

                        // The columns from here on are optional and are read only when present. A
                        // missing column, or a blank basePrice or taxStatus, leaves the SaleItem
                        // default, while a blank dPLbasePrice or dPLUOM becomes -1 or an empty
                        // string.
                        if (tableData.Columns.Contains("basePrice"))
                        {
                            if (!string.IsNullOrEmpty(currentRow["basePrice"].ToString().Trim()))
                            {
                                newSaleItem.BasePrice = Double.Parse(currentRow["basePrice"].ToString());
                            }
                        }
                        if (tableData.Columns.Contains("taxStatus"))
                        {
                            if (!string.IsNullOrEmpty(currentRow["taxStatus"].ToString().Trim()))
                            {
                                newSaleItem.taxStatus = currentRow["taxStatus"].ToString().Trim();
                            }
                        }

                        if (tableData.Columns.Contains("dPLbasePrice"))
                        {
                            if (!string.IsNullOrEmpty(currentRow["dPLbasePrice"].ToString().Trim()))
                            {
                                newSaleItem.dPLbasePrice = Double.Parse(currentRow["dPLbasePrice"].ToString());
                            }
                            else
                            {
                                newSaleItem.dPLbasePrice = -1;
                            }
                        }

                        if (tableData.Columns.Contains("dPLUOM"))
                        {
                            if (!string.IsNullOrEmpty(currentRow["dPLUOM"].ToString().Trim()))
                            {
                                newSaleItem.dPLUOM = currentRow["dPLUOM"].ToString().Trim();
                            }
                            else
                            {
                                newSaleItem.dPLUOM = string.Empty;
                            }
                        }

                        // The flags are converted from the raw row value with Convert.ToBoolean;
                        // an absent column leaves the SaleItem default.
                        if (tableData.Columns.Contains("isStockItem"))
                        {
                            newSaleItem.IsStockItem = Convert.ToBoolean(currentRow["isStockItem"]);
                        }

                        if (tableData.Columns.Contains("isLotItem"))
                        {
                            newSaleItem.hasLot = Convert.ToBoolean(currentRow["isLotItem"]);
                        }

                        if (tableData.Columns.Contains("isSerialItem"))
                        {
                            newSaleItem.hasSerial = Convert.ToBoolean(currentRow["isSerialItem"]);
                        }



                        resultCollection.Add(newSaleItem);
                    }
                }
                else 
                {
                    // Outside OE only number, description and image are filled, and the image
                    // always gets the base URL prefix, offline included.
                    foreach (DataRow currentRow in tableData.Rows)
                    {
                        SaleItem newSaleItem = new SaleItem();
                        newSaleItem.itemNo = currentRow["fmtitemno"].ToString();
                        newSaleItem.description = currentRow["itemdesc"].ToString();
                        newSaleItem.imageUrl = imageUrl + "/" + currentRow["url"].ToString();

                        resultCollection.Add(newSaleItem);
                    }
                }
            }
            catch (Exception) 
            {
                throw;
            }
            

            return resultCollection;
        }

        /// <summary>
        /// Looks up groups for Utility.selectedCustomer.customerId through WS, so a customer must
        /// already be selected, and builds each group from idgrp and desc with its image under
        /// Setting.BaseUrl.
        /// </summary>
        public async static Task<ObservableCollection<SaleItemGroup>> GetItemGroups(string customerId)
        {
            ObservableCollection<SaleItemGroup> groups = new ObservableCollection<SaleItemGroup>();
            try
            {
                DataTable result = await WS.GetItemGroupsAndImage(Utility.selectedCustomer.customerId, WS.currentCompanyName);


                string imageUrl = Setting.BaseUrl;
                foreach (DataRow row in result.Rows)
                {
                    var newGroup = new SaleItemGroup(row["idgrp"].ToString(), row["desc"].ToString());
                    newGroup.ImageUrl = imageUrl + "/" + row["url"].ToString();
                    groups.Add(newGroup);
                }

            }
            catch (Exception)
            {
                throw;
            }
            return groups;
        }

        /// <summary>
        /// Searches order headers and maps each row to a PostedInvoice. userInputs needs at least
        /// seven entries, and entry 6 is converted with Convert.ToInt32 to choose the SearchConfig
        /// condition, so it must be numeric or null, which gives 0. That conversion runs before the
        /// try.
        /// </summary>
        public async static Task<ObservableCollection<PostedInvoice>> SearchOEDocument(string[] userInputs) 
        {
            ObservableCollection<PostedInvoice> resultCollection = new ObservableCollection<PostedInvoice>();

            string tableName = "OEORDH";
            string condition = SearchConfig.getCondition(tableName, Convert.ToInt32(userInputs[6]));
            string crossview = SearchConfig.getCrossView(tableName);
            List<string> searchColumnList = SearchConfig.getSearchColumnList("OEORDH");
            List<string> resultColumnList = SearchConfig.getResultColumnList("OEORDH");
			DataTable DataTable = new DataTable();
            try
            {
                // With WS.OEALLUSER set, the search runs without the condition and cross view;
                // otherwise both are applied to narrow the orders.
                if (WS.OEALLUSER) {
                    DataTable = await GetofflineOrOnlineData.SearchFunc(tableName, searchColumnList, userInputs, resultColumnList, WS.currentCompanyName);
                }else {
                    DataTable = await GetofflineOrOnlineData.SearchFuncWithCond(tableName, searchColumnList, userInputs, resultColumnList, condition, crossview, WS.currentCompanyName);
                }


                DataTableHelper.GetAllColumnNames(DataTable);

                foreach (DataRow currentRow in DataTable.Rows)
                {
                    PostedInvoice invoice = new PostedInvoice();

                    // Text fields are trimmed, ONHOLD and ISCOMPLETED are integers turned into
                    // booleans with non-zero meaning true, and the tax, total and document-count
                    // columns must be numeric.
                    invoice.orderNo = currentRow["ORDNUMBER"].ToString().Trim();
                    invoice.shipToName = currentRow["SHPNAME"].ToString().Trim();
                    invoice.custNo = currentRow["CUSTOMER"].ToString().Trim();
                    invoice.custName = currentRow["BILNAME"].ToString().Trim();
                    invoice.shipNo = currentRow["LASTSHINUM"].ToString().Trim();
                    invoice.reference = currentRow["REFERENCE"].ToString().Trim();
                    invoice.poNumber = currentRow["PONUMBER"].ToString().Trim();
                    invoice.tax = Convert.ToDouble(currentRow["INVETAXTOT"].ToString());
                    invoice.netTotal = Convert.ToDouble(currentRow["INVNETWTX"].ToString());
                    invoice.comment = currentRow["COMMENT"].ToString().Trim();
                    invoice.onHold = Convert.ToBoolean(Convert.ToInt32(currentRow["ONHOLD"].ToString()));
                    invoice.numOfRelatedDocs = Convert.ToInt32(currentRow["NOOFDOCS"].ToString());
                    invoice.lastTRANUSER = currentRow["TRANUSER"].ToString().Trim();
                    invoice.isCompleted = Convert.ToBoolean(Convert.ToInt32(currentRow["ISCOMPLETED"].ToString().Trim()));
                    // DECIMALS and SYMBOL are optional; when either is absent, docDecimals or
                    // ccySymbol keeps PostedInvoice's default.
                    if (DataTable.Columns.Contains("DECIMALS"))
                    {
                        invoice.docDecimals = Convert.ToInt32(currentRow["DECIMALS"].ToString());
                    }
                    if (DataTable.Columns.Contains("SYMBOL"))
                    {
                        invoice.ccySymbol = currentRow["SYMBOL"].ToString().Trim();
                    }
                    resultCollection.Add(invoice);
                }

                return resultCollection;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Searches AR invoice headers with the SearchConfig condition for index 0, calling WS
        /// directly rather than GetofflineOrOnlineData, and keeps only the untrimmed invoice and
        /// customer numbers of each row.
        /// </summary>
        public async static Task<ObservableCollection<PostedInvoice>> SearchARDocument(string[] userInputs) 
        {
            ObservableCollection<PostedInvoice> resultCollection = new ObservableCollection<PostedInvoice>();

            string tableName = "ARIBH";
            string condition = SearchConfig.getCondition(tableName, 0);
            string crossview = SearchConfig.getCrossView(tableName);
            List<string> searchColumnList = SearchConfig.getSearchColumnList("ARIBH");
            List<string> resultColumnList = SearchConfig.getResultColumnList("ARIBH");
            DataTable DataTable = new DataTable();
            try
            {
                DataTable = await WS.SearchFuncWithCond(tableName, searchColumnList, userInputs, resultColumnList, condition, crossview, WS.currentCompanyName);

                foreach (DataRow currentRow in DataTable.Rows)
                {
                    PostedInvoice invoice = new PostedInvoice();

                    invoice.invoiceNo = currentRow["IDINVC"].ToString();
                    invoice.custNo = currentRow["IDCUST"].ToString();
                    resultCollection.Add(invoice);
                }

                return resultCollection;
            }
            catch
            {

                throw;
            }

        }
        /// <summary>
        /// Finds the order a shipment belongs to by searching shipment headers with shipNo as the
        /// only input. A null table or no rows yields an empty string, and with several rows only
        /// the first is used.
        /// </summary>
        public async static Task<string> SearchOrderByShipNo(string shipNo)
        {
            string orderNo = string.Empty;
            try
            {
                List<string> searchColumnList = SearchConfig.getSearchColumnList("OESHIH");
                List<string> resultColumnList = SearchConfig.getResultColumnList("OESHIH");
                string tableName = "OESHIH";
                string[] userInputs = new string[] { shipNo };

                var shipData = await WS.SearchFunc(tableName, searchColumnList, userInputs, resultColumnList, WS.currentCompanyName);
                if (shipData != null && shipData.Rows.Count > 0)
                {
                    // The direct string cast throws InvalidCastException if ORDNUMBER holds DBNull
                    // or a non-string value.
                    orderNo = (string)shipData.Rows[0]["ORDNUMBER"];
                }

            }
            catch (Exception)
            {
                throw;
            };

            return orderNo;
        }
        /// <summary>
        /// Loads miscellaneous charges for the given currency and maps each one to a SaleItem that
        /// is ready to add as a sale line.
        /// </summary>
        public async static Task<ObservableCollection<SaleItem>> SearchMiscellaneousItem( string currency, string lastItemNo, string itemId ,string itemDesc) 
        {
            ObservableCollection<SaleItem> resultCollection = new ObservableCollection<SaleItem>();

            try
            {
                DataTable tableData = await GetofflineOrOnlineData.GetMiscellaneousItem(currency, lastItemNo, WS.currentCompanyName, itemId, itemDesc);

                var imageUrl = Setting.BaseUrl;
                foreach (DataRow currentRow in tableData.Rows)
                {
                    SaleItem miscItem = new SaleItem();
                    miscItem.itemNo = currentRow["fmtitemno"].ToString();
                    miscItem.description = currentRow["itemdesc"].ToString();
                    miscItem.unitPrice = Double.Parse(currentRow["unitprice"].ToString());
                    // Takes Utility.selectedCustomer's decimals, so a customer must be selected
                    // before this search runs; unlike SearchSaleItem, no per-row value overrides
                    // it.
                    miscItem.unitPriceDecimals = Convert.ToInt32(Utility.selectedCustomer.decimals);
                    // With item type "2" and quantity 1, Sale.updateInfo prices the line as
                    // unitPrice minus its discount and counts it in MiscTotalAmt, except in AR
                    // sales, where it takes the quantity path.
                    miscItem.itemType = "2";
                    miscItem.quantity = 1;
                    miscItem.subQuantity = 1;
                    resultCollection.Add(miscItem);
                }
                return resultCollection;
            }
            catch (Exception)
            {
                throw;
            }

        }

    }
}
