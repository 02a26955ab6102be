/*
 * Lookup helpers on the static partial class WS. Each one fetches data through WSInterface or
 * GetofflineOrOnlineData and turns it into model objects, plain lists or an unchanged DataTable.
 * Every method follows the same path: it builds an empty result, awaits one fetch call, copies
 * columns from each row into a new object, and returns the result. Any exception from the fetch or
 * from a column conversion is rethrown to the caller, so no partial result ever comes back.
 * Several methods read or write static members of WS: currentDBID, SageDateFormat, LSORTBY and
 * LFIRST. CheckLotList writes LSORTBY and LFIRST, so their values depend on the last lot lookup
 * that returned them.
 */
#region System 

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
#endregion


#region SalesAnywhere 

using SalesAnywhere.Model.Class;
using System.Data;
using Xamarin.Essentials;
using System.Globalization;
using MonkeyCache.FileStore;

#endregion

namespace SalesAnywhere.Model.Functional
{
    public static partial class WS
    {
        /// <summary>
        /// Builds one Customer from the customer table for customerID. The database id comes from
        /// the shared currentDBID member, not a parameter, so it must be set before this is called.
        /// Each row overwrites every field, so when several rows come back the last one wins. When
        /// no rows come back, the result is a blank Customer whose customerId is not even set.
        /// </summary>
        public static async Task<Customer> GetCustomerInfoWithPXList(String customerID, String cmpName)
        {
            // Created before the fetch so that an empty table still yields a non-null Customer
            // holding only its defaults.
            var resultCustomer = new Customer();
            try
            {
                DataTable resultTable = await GetofflineOrOnlineData.GetCustomerInfoWithPXList(customerID, cmpName, currentDBID);

                foreach (DataRow row in resultTable.Rows)
                {
                    // The id is taken from the argument, not read from the row.
                    resultCustomer.customerId = customerID;
                    // Columns read without a Columns.Contains check are required. If one is
                    // missing, the DataRow indexer throws ArgumentException, which is rethrown
                    // below and loses the whole customer.
                    resultCustomer.customerName = row["CustName"].ToString();
                    resultCustomer.address1 = row["CustAddr1"].ToString();
                    resultCustomer.address2 = row["CustAddr2"].ToString();
                    resultCustomer.address3 = row["CustAddr3"].ToString();
                    resultCustomer.address4 = row["CustAddr4"].ToString();
                    // ContactName fills three fields: the contact name, the contact person and the
                    // shipment contact. Changing one source column affects all three.
                    resultCustomer.contactName = row["ContactName"].ToString();
                    resultCustomer.contactPerson = row["ContactName"].ToString();
                    resultCustomer.shipmentContact = row["ContactName"].ToString();
                    resultCustomer.telephone = row["Telephone"].ToString();
                    resultCustomer.currency = row["Currency"].ToString();
                    resultCustomer.decimals = row["Decimals"].ToString();
                    resultCustomer.priceList = row["PXList"].ToString();
                    resultCustomer.defaultList = row["DefaultList"].ToString();
                    resultCustomer.thousandSeparator = row["ThouSep"].ToString();
                    resultCustomer.decimalSeparator = row["DecSep"].ToString();
                    resultCustomer.currencySymbol = row["CurSymbol"].ToString();
                    // The shipment name reuses the billing CustName, while the shipment address
                    // lines and city, state, postal code and country come from the separate
                    // SH-prefixed columns.
                    resultCustomer.shipmentName = row["CustName"].ToString();
                    resultCustomer.shipmentAddress1 = row["SHTEXTSTRE1"].ToString();
                    resultCustomer.shipmentAddress2 = row["SHTEXTSTRE2"].ToString();
                    resultCustomer.shipmentAddress3 = row["SHTEXTSTRE3"].ToString();
                    resultCustomer.shipmentAddress4 = row["SHTEXTSTRE4"].ToString();
                    resultCustomer.shipmentCity = row["SHNAMECITY"].ToString();
                    resultCustomer.shipmentState = row["SHCODESTTE"].ToString();
                    resultCustomer.shipmentPostal = row["SHCODEPSTL"].ToString();
                    resultCustomer.shipmentCountry = row["SHCODECTRY"].ToString();
                    // The billing location fields come from the unprefixed columns: NAMELOCN,
                    // NAMECITY, CODESTTE, CODEPSTL and CODECTRY.
                    resultCustomer.description = row["NAMELOCN"].ToString();
                    resultCustomer.cityName = row["NAMECITY"].ToString();
                    resultCustomer.state = row["CODESTTE"].ToString();
                    resultCustomer.postal = row["CODEPSTL"].ToString();
                    resultCustomer.country = row["CODECTRY"].ToString();
                    resultCustomer.fax = row["TEXTPHON2"].ToString();
                    resultCustomer.terms = row["CODETERM"].ToString();
                    resultCustomer.custType = row["CUSTTYPE"].ToString();
                    resultCustomer.Territory = row["CODETERR"].ToString();
                    resultCustomer.companyEmail = row["EMAIL2"].ToString();
                    resultCustomer.contactEmail = row["EMAIL1"].ToString();

                    // These three conversions are unconditional, so the columns must exist and
                    // hold convertible values. A DBNull here makes Convert throw, and the
                    // exception is rethrown.
                    resultCustomer.hasSetCreditLimit = Convert.ToBoolean(row["SWCHKLIMIT"]);
                    resultCustomer.amtOfCreditLimit = Convert.ToDouble(row["AMTCRLIMT"]);
                    resultCustomer.amtOfBalance = Convert.ToDouble(row["AMTTOTCUST"]);

                    resultCustomer.defShipVia = row["DEFSHIPVIA"].ToString();

                    // From here on, columns are optional. Each is guarded by Columns.Contains so
                    // that a table without it still maps. In that case the matching field keeps
                    // its Customer default unless an else branch sets one.
                    if (resultTable.Columns.Contains("CODETAXGRP"))
                    {
                        resultCustomer.taxGroup = row["CODETAXGRP"].ToString();
                    }

                    // The five tax class codes are read independently. A table may carry only some
                    // of TAXSTTS1 to TAXSTTS5, and the missing ones keep their defaults.
                    if (resultTable.Columns.Contains("TAXSTTS1"))
                    {
                        resultCustomer.TaxClassCode1 = Convert.ToInt32(row["TAXSTTS1"]);
                    }
                    if (resultTable.Columns.Contains("TAXSTTS2"))
                    {
                        resultCustomer.TaxClassCode2 = Convert.ToInt32(row["TAXSTTS2"]);
                    }
                    if (resultTable.Columns.Contains("TAXSTTS3"))
                    {
                        resultCustomer.TaxClassCode3 = Convert.ToInt32(row["TAXSTTS3"]);
                    }
                    if (resultTable.Columns.Contains("TAXSTTS4"))
                    {
                        resultCustomer.TaxClassCode4 = Convert.ToInt32(row["TAXSTTS4"]);
                    }
                    if (resultTable.Columns.Contains("TAXSTTS5"))
                    {
                        resultCustomer.TaxClassCode5 = Convert.ToInt32(row["TAXSTTS5"]);
                    }

                    if (resultTable.Columns.Contains("SWHOLD"))
                    {
                        // Converted to Int32 first, then to Boolean, so any non-zero value means
                        // on hold. For example, 1 gives true and 0 gives false.
                        resultCustomer.onHold = Convert.ToBoolean(Convert.ToInt32(row["SWHOLD"]));
                    }
                    else
                    {
                        // Set explicitly so onHold is false whenever the column is absent.
                        resultCustomer.onHold = false;
                    }

                    if (resultTable.Columns.Contains("PAYMCODE"))
                    {
                        resultCustomer.defaultPaymentCode = row["PAYMCODE"].ToString();
                    }

                    if (resultTable.Columns.Contains("IDNATACCT"))
                    {
                        resultCustomer.NatAcctNo = row["IDNATACCT"].ToString();
                    }
                    // Each balance below falls back to -1 when its column is absent rather than to
                    // 0. A stored -1 can therefore come from a missing column as well as from
                    // data.
                    if (resultTable.Columns.Contains("AMTBALCUST"))
                    {
                        resultCustomer.OutARBalance = Convert.ToDouble(row["AMTBALCUST"]);
                    }
                    else
                    {
                        resultCustomer.OutARBalance = -1;
                    }
                    if (resultTable.Columns.Contains("AMTARPEND"))
                    {
                        resultCustomer.ARPendBalance = Convert.ToDouble(row["AMTARPEND"]);
                    }
                    else
                    {
                        resultCustomer.ARPendBalance = -1;
                    }
                    if (resultTable.Columns.Contains("AMTOEPEND"))
                    {
                        resultCustomer.OEPendBalance = Convert.ToDouble(row["AMTOEPEND"]);
                    }
                    else
                    {
                        resultCustomer.OEPendBalance = -1;
                    }
                    if (resultTable.Columns.Contains("AMTXXPEND"))
                    {
                        resultCustomer.OtherPendBalance = Convert.ToDouble(row["AMTXXPEND"]);
                    }
                    else
                    {
                        resultCustomer.OtherPendBalance = -1;
                    }
                    if (resultTable.Columns.Contains("AMTTOTACCT"))
                    {
                        resultCustomer.NatOutARBalance = Convert.ToDouble(row["AMTTOTACCT"]);
                    }
                    else
                    {
                        resultCustomer.NatOutARBalance = -1;
                    }

                    // Only SALESPERSONCODE1 is checked. Once it exists, all five code, name and
                    // percentage columns are read and must be present, or the indexer throws.
                    if (resultTable.Columns.Contains("SALESPERSONCODE1"))
                    {
                        // Codes and names are trimmed, so padded values come through without
                        // trailing blanks.
                        resultCustomer.salesPersonCode1 = row["SALESPERSONCODE1"].ToString().Trim();
                        resultCustomer.salesPersonCode2 = row["SALESPERSONCODE2"].ToString().Trim();
                        resultCustomer.salesPersonCode3 = row["SALESPERSONCODE3"].ToString().Trim();
                        resultCustomer.salesPersonCode4 = row["SALESPERSONCODE4"].ToString().Trim();
                        resultCustomer.salesPersonCode5 = row["SALESPERSONCODE5"].ToString().Trim();
                        resultCustomer.salesPersonName1 = row["SALESPERSONNAME1"].ToString().Trim();
                        resultCustomer.salesPersonName2 = row["SALESPERSONNAME2"].ToString().Trim();
                        resultCustomer.salesPersonName3 = row["SALESPERSONNAME3"].ToString().Trim();
                        resultCustomer.salesPersonName4 = row["SALESPERSONNAME4"].ToString().Trim();
                        resultCustomer.salesPersonName5 = row["SALESPERSONNAME5"].ToString().Trim();
                        if (!string.IsNullOrEmpty(row["SALESPERSONPCT1"].ToString()))
                        {
                            resultCustomer.salesPersonPCT1 = Convert.ToDouble(row["SALESPERSONPCT1"]);
                        }
                        else { resultCustomer.salesPersonPCT1 = 0; }
                        if (!string.IsNullOrEmpty(row["SALESPERSONPCT2"].ToString()))
                        {
                            resultCustomer.salesPersonPCT2 = Convert.ToDouble(row["SALESPERSONPCT2"]);
                        }
                        else { resultCustomer.salesPersonPCT2 = 0; }
                        if (!string.IsNullOrEmpty(row["SALESPERSONPCT3"].ToString()))
                        {
                            resultCustomer.salesPersonPCT3 = Convert.ToDouble(row["SALESPERSONPCT3"]);
                        }
                        else { resultCustomer.salesPersonPCT3 = 0; }
                        if (!string.IsNullOrEmpty(row["SALESPERSONPCT4"].ToString()))
                        {
                            resultCustomer.salesPersonPCT4 = Convert.ToDouble(row["SALESPERSONPCT4"]);
                        }
                        else { resultCustomer.salesPersonPCT4 = 0; }
                        if (!string.IsNullOrEmpty(row["SALESPERSONPCT5"].ToString()))
                        {
                            resultCustomer.salesPersonPCT5 = Convert.ToDouble(row["SALESPERSONPCT5"]);
                        }
                        else { resultCustomer.salesPersonPCT5 = 0; }
                    }

                    // The contact phone is copied to both the contact and the shipment contact
                    // fields. The same is done for the fax below.
                    if (resultTable.Columns.Contains("CTACPHONE"))
                    {
                        resultCustomer.ContactPhone = row["CTACPHONE"].ToString().Trim();
                        resultCustomer.shipmentContactPhone = row["CTACPHONE"].ToString().Trim();
                    }

                    if (resultTable.Columns.Contains("CTACFAX"))
                    {
                        resultCustomer.ContactFax = row["CTACFAX"].ToString().Trim();
                        resultCustomer.shipmentContactFax = row["CTACFAX"].ToString().Trim();
                    }
                    // The shipment phone, fax and emails reuse the billing Telephone, TEXTPHON2,
                    // EMAIL2 and EMAIL1 columns. These are unconditional, so the columns must
                    // exist.
                    resultCustomer.shipmentPhone = row["Telephone"].ToString();
                    resultCustomer.shipmentFax = row["TEXTPHON2"].ToString();

                    resultCustomer.shipmentEmail = row["EMAIL2"].ToString();
                    resultCustomer.shipmentContactEmail = row["EMAIL1"].ToString();
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                // Both handlers rethrow. Any failure from the fetch or from a column conversion
                // reaches the caller, and no partially filled Customer is returned.
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultCustomer;
        }

        /// <summary>
        /// Returns the table from GetCustomerWithOutstanding unchanged. The empty table created
        /// first is replaced on success, and on failure the exception is rethrown, so an empty
        /// table never stands for an error.
        /// </summary>
        public async static Task<DataTable> SearchDunningFunc(string custID, string cmpName)
        {
            DataTable result = new DataTable();

            try
            {
                result = await WSInterface.GetCustomerWithOutstanding(custID, cmpName);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }


            return result;
        }

        /// <summary>
        /// Copies the integers from GetARAgingDates into a new list in the order the service gives
        /// them. No sorting or de-duplication is done.
        /// </summary>
        public async static Task<List<int>> GetAgingPeriods(string cmpName)
        {
            List<int> resultList = new List<int>();
            try
            {
                foreach (int dt in await WSInterface.GetARAgingDates(cmpName))
                {
                    resultList.Add(dt);
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultList;
        }

        /// <summary>
        /// Maps each row to a SalesPerson with its code from CODESLSP and its name from NAMEEMPL.
        /// Rows keep their order, values are not trimmed, and duplicates are kept.
        /// </summary>
        public async static Task<List<SalesPerson>> GetSalePersonList(string cmpName)
        {
            var resultList = new List<SalesPerson>();
            try
            {
                var dtResult = await WSInterface.GetSalePersonList(cmpName);
                foreach (DataRow row in dtResult.Rows)
                {
                    var newSP = new SalesPerson();
                    newSP.SalesPersonID = row["CODESLSP"].ToString();
                    newSP.Name = row["NAMEEMPL"].ToString();
                    resultList.Add(newSP);
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultList;
        }

        /// <summary>
        /// Maps each row to an AcctSet holding the set id from IDACCTSET and its currency from
        /// CURNCODE. Row order is preserved.
        /// </summary>
        public async static Task<List<AcctSet>> GetAcctSetList(string cmpName)
        {
            var resultList = new List<AcctSet>();
            try
            {
                var dtResult = await WSInterface.GetAcctSetList(cmpName);
                foreach (DataRow row in dtResult.Rows)
                {
                    var newSP = new AcctSet();
                    newSP.AcctSetID = row["IDACCTSET"].ToString();
                    newSP.AcctSetCcy = row["CURNCODE"].ToString();
                    resultList.Add(newSP);
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultList;
        }

        /// <summary>
        /// Copies the terms codes from the service into a new list in the same order.
        /// </summary>
        public async static Task<List<string>> GetTermsCodeList(string cmpName)
        {
            List<string> resultList = new List<string>();
            try
            {
                foreach (string dt in await WSInterface.GetTermsCodeList(cmpName))
                {
                    resultList.Add(dt);
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultList;
        }

        /// <summary>
        /// Copies the billing cycle ids from the service into a new list in the same order.
        /// </summary>
        public async static Task<List<string>> GetBillCycleList(string cmpName)
        {
            List<string> resultList = new List<string>();
            try
            {
                foreach (string dt in await WSInterface.GetBillCycleList(cmpName))
                {
                    resultList.Add(dt);
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultList;
        }

        /// <summary>
        /// Copies the interest profile ids from the service into a new list in the same order.
        /// </summary>
        public async static Task<List<string>> GetIntProfileList(string cmpName)
        {
            List<string> resultList = new List<string>();
            try
            {
                foreach (string dt in await WSInterface.GetIntProfileList(cmpName))
                {
                    resultList.Add(dt);
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultList;
        }

        /// <summary>
        /// Unlike the other list lookups, this call takes no company name and copies whatever
        /// strings getCustomizations returns.
        /// </summary>
        public async static Task<List<string>> getCustomizations()
        {


            List<string> resultList = new List<string>();
            try
            {
                foreach (string dt in await WSInterface.getCustomizations())
                {
                    resultList.Add(dt);
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultList;
        }

        /// <summary>
        /// Copies the price list codes from the service into a new list in the same order.
        /// </summary>
        public async static Task<List<string>> GetPriceList(string cmpName)
        {
            List<string> resultList = new List<string>();
            try
            {
                foreach (string dt in await WSInterface.GetPriceList(cmpName))
                {
                    resultList.Add(dt);
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultList;
        }

        /// <summary>
        /// Passes the settings table through unchanged. The empty DataTable is only the initial
        /// value before the awaited call replaces it.
        /// </summary>
        public async static Task<DataTable> GetVariousSettingValue(string cmpName)
        {

            DataTable result = new DataTable();

            try
            {

                result = await WSInterface.GetVariousSettingValue(cmpName);


            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;


        }



        /// <summary>
        /// Builds one LocationDetail per ship-to row for the customer, using the DBID argument
        /// rather than currentDBID. The argument order is customer, company, then database, which
        /// differs from GetStkCntTab.
        /// </summary>
        public async static Task<List<LocationDetail>> GetCustomerShipToLocation(String custID, String cmpName, String DBID)
        {
            var resultList = new List<LocationDetail>();
            try
            {
                DataTable dtResult = await GetofflineOrOnlineData.GetCustomerShipToLocation(custID, cmpName, DBID);

                foreach (DataRow row in dtResult.Rows)
                {
                    LocationDetail newLoc = new LocationDetail();
                    // The location code, four address lines, city, state, postal code, country and
                    // description are required columns. A missing one makes the indexer throw.
                    newLoc.locCode = row["LocCode"].ToString();
                    newLoc.address1 = row["addressA"].ToString();
                    newLoc.address2 = row["addressB"].ToString();
                    newLoc.address3 = row["addressC"].ToString();
                    newLoc.address4 = row["addressD"].ToString();
                    newLoc.city = row["city"].ToString();
                    newLoc.state = row["State"].ToString();
                    newLoc.postalCode = row["PostalCode"].ToString();
                    newLoc.country = row["Country"].ToString();
                    newLoc.description = row["description"].ToString();
                    // The seven contact columns are optional. When absent, the field keeps its
                    // LocationDetail default, so a table without contact data still yields
                    // locations.
                    if (dtResult.Columns.Contains("telephone"))
                    {
                        newLoc.telephone = row["telephone"].ToString();
                    }
                    if (dtResult.Columns.Contains("fax"))
                    {
                        newLoc.fax = row["fax"].ToString();
                    }
                    if (dtResult.Columns.Contains("email"))
                    {
                        newLoc.email = row["email"].ToString();
                    }
                    if (dtResult.Columns.Contains("contactName"))
                    {
                        newLoc.contactName = row["contactName"].ToString();
                    }
                    if (dtResult.Columns.Contains("contactPhone"))
                    {
                        newLoc.contactPhone = row["contactPhone"].ToString();
                    }
                    if (dtResult.Columns.Contains("contactFax"))
                    {
                        newLoc.contactFax = row["contactFax"].ToString();
                    }
                    if (dtResult.Columns.Contains("contactEmail"))
                    {
                        newLoc.contactEmail = row["contactEmail"].ToString();
                    }
                    resultList.Add(newLoc);
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultList;
        }

        /// <summary>
        /// Returns one StockInfo per location row for an item. The arguments are item, database,
        /// then company.
        /// </summary>
        public async static Task<List<StockInfo>> GetStkCntTab(String itemNo, String DBID, string cmpName)
        {
            var resultList = new List<StockInfo>();
            try
            {
                System.Data.DataTable other = await GetofflineOrOnlineData.GetStkCntTab(itemNo, DBID, cmpName);
                foreach (DataRow otherRow in other.Rows)
                {
                    StockInfo newStk = new StockInfo();
                    newStk.location = otherRow["Location"].ToString();
                    // Quantities are stored as the raw text of each column without numeric
                    // conversion, so formatting and empty values pass straight through to the
                    // caller.
                    newStk.available_quantity = otherRow["QtytAvailableToShip"].ToString();
                    newStk.quantity_on_hand = otherRow["QtyOnHand"].ToString();
                    newStk.quantity_on_order = otherRow["QtyOnOrder"].ToString();
                    newStk.quantity_on_so = otherRow["QTYSALORDR"].ToString();
                    newStk.quantity_commit = otherRow["QTYCOMMIT"].ToString();
                    resultList.Add(newStk);
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultList;
        }

        /// <summary>
        /// Passes the AR document table through unchanged. dt needs no initial value because both
        /// catch blocks rethrow, so the return line is reached only after a successful call.
        /// </summary>
        public async static Task<DataTable> GetCustARDocs(DataTable Inputs, String DBID, string cmpName)
        {

            DataTable dt;
            try
            {
                dt = await WSInterface.GetCustARDocs(Inputs, DBID, cmpName);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return dt;
        }

        /// <summary>
        /// Maps sales order detail rows to QtyDetail. The quantity comes from QTYORDERED and the
        /// rows keep the service's SortOrder.
        /// </summary>
        public async static Task<List<QtyDetail>> GetQtyOnSOdtl(DataTable Inputs, String DBID, string cmpName)
        {
            List<QtyDetail> resultList = new List<QtyDetail>();

            try
            {

                var dts = await WSInterface.GetQtyOnSOdtl(Inputs, DBID, cmpName);
                foreach (DataRow dt in dts.Rows)
                {
                    QtyDetail newDetail = new QtyDetail();
                    newDetail.DocNo = dt["ORDNUMBER"].ToString();
                    newDetail.CustomerVendorID = dt["CUSTOMER"].ToString();
                    newDetail.CustomerVendorName = dt["NAMECUST"].ToString();
                    newDetail.Location = dt["LOCATION"].ToString();
                    newDetail.QTYInvolved = Convert.ToDouble(dt["QTYORDERED"]);
                    newDetail.Unit = dt["STOCKUNIT"].ToString();
                    // A date of "0" means no date and becomes DateTime.MinValue. Any other text
                    // must match SageDateFormat exactly under the invariant culture, or ParseExact
                    // throws and the whole list is lost.
                    newDetail.EXPDate = dt["EXPDATE"].ToString() == "0" ? DateTime.MinValue : DateTime.ParseExact(dt["EXPDATE"].ToString(), SageDateFormat, CultureInfo.InvariantCulture);
                    newDetail.DocDate = dt["ORDDATE"].ToString() == "0" ? DateTime.MinValue : DateTime.ParseExact(dt["ORDDATE"].ToString(), SageDateFormat, CultureInfo.InvariantCulture);
                    newDetail.SortOrder = Convert.ToInt32(dt["SortOrder"]);
                    resultList.Add(newDetail);
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultList;
        }

        /// <summary>
        /// Same mapping as the sales order lookup, except that the quantity comes from QTYCOMMIT,
        /// the committed quantity column.
        /// </summary>
        public async static Task<List<QtyDetail>> GetQtyOnCommitdtl(DataTable Inputs, String DBID, string cmpName)
        {
            List<QtyDetail> resultList = new List<QtyDetail>();

            try
            {

                var dts = await WSInterface.GetQtyOnCommitdtl(Inputs, DBID, cmpName);
                foreach (DataRow dt in dts.Rows)
                {
                    QtyDetail newDetail = new QtyDetail();
                    newDetail.DocNo = dt["ORDNUMBER"].ToString();
                    newDetail.CustomerVendorID = dt["CUSTOMER"].ToString();
                    newDetail.CustomerVendorName = dt["NAMECUST"].ToString();
                    newDetail.Location = dt["LOCATION"].ToString();
                    newDetail.QTYInvolved = Convert.ToDouble(dt["QTYCOMMIT"]);
                    newDetail.Unit = dt["STOCKUNIT"].ToString();
                    // Dates follow the same rule as the sales order lookup: "0" gives
                    // DateTime.MinValue, and any other text is parsed with SageDateFormat.
                    newDetail.EXPDate = dt["EXPDATE"].ToString() == "0" ? DateTime.MinValue : DateTime.ParseExact(dt["EXPDATE"].ToString(), SageDateFormat, CultureInfo.InvariantCulture);
                    newDetail.DocDate = dt["ORDDATE"].ToString() == "0" ? DateTime.MinValue : DateTime.ParseExact(dt["ORDDATE"].ToString(), SageDateFormat, CultureInfo.InvariantCulture);
                    newDetail.SortOrder = Convert.ToInt32(dt["SortOrder"]);
                    resultList.Add(newDetail);
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultList;
        }

        /// <summary>
        /// Maps purchase order rows. The document number, vendor code and vendor name come from
        /// PONUMBER, VDCODE and VDNAME, and the quantity from POORDERED.
        /// </summary>
        public async static Task<List<QtyDetail>> GetQtyOnPOdtl(DataTable Inputs, String DBID, string cmpName)
        {
            List<QtyDetail> resultList = new List<QtyDetail>();

            try
            {

                var dts = await WSInterface.GetQtyOnPOdtl(Inputs, DBID, cmpName);
                foreach (DataRow dt in dts.Rows)
                {
                    QtyDetail newDetail = new QtyDetail();
                    newDetail.DocNo = dt["PONUMBER"].ToString();
                    newDetail.CustomerVendorID = dt["VDCODE"].ToString();
                    newDetail.CustomerVendorName = dt["VDNAME"].ToString();
                    newDetail.Location = dt["LOCATION"].ToString();
                    newDetail.QTYInvolved = Convert.ToDouble(dt["POORDERED"]);
                    newDetail.Unit = dt["STOCKUNIT"].ToString();
                    // The expected date comes from EXPARRIVAL and the document date from DATE,
                    // with "0" again meaning DateTime.MinValue. SortOrder is not read here, so it
                    // keeps its QtyDetail default.
                    newDetail.EXPDate = dt["EXPARRIVAL"].ToString() == "0" ? DateTime.MinValue : DateTime.ParseExact(dt["EXPARRIVAL"].ToString(), SageDateFormat, CultureInfo.InvariantCulture);
                    newDetail.DocDate = dt["DATE"].ToString() == "0" ? DateTime.MinValue : DateTime.ParseExact(dt["DATE"].ToString(), SageDateFormat, CultureInfo.InvariantCulture);
                    resultList.Add(newDetail);
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultList;
        }

        /// <summary>
        /// Sends the whole list of item numbers in one call and returns the service table
        /// unchanged.
        /// </summary>
        public async static Task<System.Data.DataTable> GetListStkCntTab(List<String> itemNos, String DBID, String cmpName)
        {

            System.Data.DataTable result = new System.Data.DataTable();

            try
            {
                result = await WSInterface.GetListStkCntTab(itemNos, DBID, cmpName);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return result;
        }

        /// <summary>
        /// Maps each customer group row to a CustomerGroup. The account type is the integer in
        /// SWBALFWD, and the remaining fields are copied as text.
        /// </summary>
        public async static Task<List<CustomerGroup>> GetCustomerGroupList(String cmpName)
        {

            var resultList = new List<CustomerGroup>();
            try
            {
                var dtResult = await WSInterface.GetCustomerGroupList(cmpName);
                foreach (DataRow row in dtResult.Rows)
                {
                    var newCustGrp = new CustomerGroup();
                    newCustGrp.groupID = row["IDGRP"].ToString();
                    newCustGrp.taxGroupCode = row["CODETAXGRP"].ToString();
                    newCustGrp.accountSetID = row["IDACCTSET"].ToString();
                    // Convert.ToInt32 requires a numeric value. A DBNull or non-numeric text
                    // throws and fails the whole list.
                    newCustGrp.accountType = Convert.ToInt32(row["SWBALFWD"]);
                    newCustGrp.termsCode = row["CODETERM"].ToString();
                    newCustGrp.billCycle = row["IDBILLCYCL"].ToString();
                    newCustGrp.intProfile = row["IDSVCCHG"].ToString();
                    newCustGrp.groupDesc = row["TEXTDESC"].ToString();
                    resultList.Add(newCustGrp);
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultList;

        }

        /// <summary>
        /// Maps each tax group row to its id from GROUPID and its currency from SRCCURN, in row
        /// order.
        /// </summary>
        public async static Task<List<TaxGroup>> GetTaxCodeList(String cmpName)
        {
            var resultList = new List<TaxGroup>();

            try
            {
                var dtResult = await WSInterface.GetTaxCodeList(cmpName);
                foreach (DataRow row in dtResult.Rows)
                {
                    var newTaxGrp = new TaxGroup();
                    newTaxGrp.TaxGroupID = row["GROUPID"].ToString();
                    newTaxGrp.TaxGroupCcy = row["SRCCURN"].ToString();
                    resultList.Add(newTaxGrp);
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return resultList;
        }

        /// <summary>
        /// Lists the documents related to an order number. The transaction type and user are passed
        /// to the service unchanged. Each row supplies only the document number, tax and total.
        /// </summary>
        public async static Task<List<PostedInvoice>> SearchOrderRelatedDoc(String strOEOrderNo, int trantp, String cmpName, String strUser)
        {
            var RelatedDocs = new List<PostedInvoice>();

            try
            {
                var dtResult = await WSInterface.SearchOrderRelatedDoc(strOEOrderNo, trantp, cmpName, strUser);
                foreach (DataRow dt in dtResult.Rows)
                {
                    var doc = new PostedInvoice();
                    doc.orderNo = dt["docNo"].ToString();
                    var taxCode = dt["tax"].ToString();
                    // An empty tax or total string counts as 0. The service sends dot-decimal
                    // text, so it is read with the invariant culture whatever the device locale.
                    if (!String.IsNullOrEmpty(taxCode))
                    {
                        doc.tax = Double.Parse(taxCode, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        doc.tax = 0;
                    }

                    // The total column is stored as netTotal.
                    var subTotal = dt["total"].ToString();
                    if (!String.IsNullOrEmpty(subTotal))
                    {
                        doc.netTotal = Double.Parse(subTotal, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        doc.netTotal = 0;
                    }
                    RelatedDocs.Add(doc);
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return RelatedDocs;
        }

        /// <summary>
        /// The lots the line can restore to: the lots of the item at the location.
        /// </summary>
        public async static Task<List<LotItem>> RetrieveLotItems(string quantity, string location, string itemNo, string cmpName, string dbName)
        {
            // Only delegates to CheckLotList, passing the item, location, company and database in
            // the order that method expects.
            return await CheckLotList(itemNo, location, cmpName, dbName);
        }

        /// <summary>
        /// Loads the lots for an item at a location and returns one LotItem per row, with the item
        /// and location copied from the arguments.
        /// </summary>
        public async static Task<List<LotItem>> CheckLotList(String strItemCode, String Location, String cmpName, String dbName)
        {

            List<LotItem> resultList = new List<LotItem>();
            try
            {
                System.Data.DataTable lotList = await GetofflineOrOnlineData.CheckLotList(strItemCode, Location, cmpName, dbName);
                // The shared static LSORTBY and LFIRST are taken from the first row only. When the
                // table is empty or the column is absent, they keep the value from an earlier
                // call.
                if (lotList.Rows.Count > 0 && lotList.Columns.Contains("LSORTBY"))
                {
                    LSORTBY = Convert.ToInt32(lotList.Rows[0]["LSORTBY"]);
                }
                if (lotList.Rows.Count > 0 && lotList.Columns.Contains("LFIRST"))
                {
                    LFIRST = Convert.ToInt32(lotList.Rows[0]["LFIRST"]);
                }

                foreach (DataRow row in lotList.Rows)
                {
                    var lotNum = new LotItem();
                    lotNum.lot = row["LotNo"].ToString();
                    lotNum.itemno = strItemCode;
                    lotNum.location = Location;
                    // An expiry of "0" becomes DateTime.MinValue. Any other text is parsed exactly
                    // with SageDateFormat and throws on a mismatch.
                    lotNum.ExpireDate = row["ExpireDate"].ToString() == "0" ? DateTime.MinValue : DateTime.ParseExact(row["ExpireDate"].ToString(), SageDateFormat, CultureInfo.InvariantCulture);
                    // StockDate is read only when the LSORTBY column exists. Null, DBNull or "0"
                    // give DateTime.MinValue, and any other value must match SageDateFormat.
                    if (lotList.Columns.Contains("LSORTBY"))
                    {
                        lotNum.StockDate = (row["StockDate"] == null || row["StockDate"] == DBNull.Value || row["StockDate"].ToString() == "0") ? DateTime.MinValue : DateTime.ParseExact(row["StockDate"].ToString(), SageDateFormat, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        lotNum.StockDate = DateTime.MinValue;
                    }

                    // The available quantity must be convertible to double. A DBNull throws, and
                    // the exception is rethrown with no lots returned.
                    lotNum.qtyAvail = Convert.ToDouble(row["QtyAvail"]);
                    resultList.Add(lotNum);
                }
                // Returned from inside the try, so any conversion failure above reaches the catch
                // blocks and is rethrown instead of producing a partial list.
                return resultList;
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
