/*
 * Adapts a generated SOAP client proxy to the app's IWSInterface, so shared view code can call the
 * server through one interface. IWSInterface.NewWS builds a single static proxy, sets its short
 * timeout and builds its URL from Setting and PropertyHelper; every other member calls through
 * that same instance, so NewWS must run before anything else. UpdateConnection and SetTimeOut only
 * adjust the existing proxy. Each remote call runs the blocking proxy method inside Task.Run and
 * handles failure in one of four ways: it swallows the error and returns a default, rethrows the
 * error after ParseErrorEx, writes the parsed text into static errMsg fields on view classes and
 * returns a default, or lets the error pass unchanged. Posting and editing calls first rebuild the
 * authentication header with the device UUID.
 */
using SalesAnywhere.Droid.localhost;
using SalesAnywhere.Model.Functional;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web.Services.Protocols;
using System.Xml;

namespace SalesAnywhere.Droid
{
    /// <summary>
    /// All instances share the static proxy declared below, so creating several WebService objects
    /// does not open several connections. Whichever instance last calls NewWS replaces the proxy
    /// for all of them, together with its URL, timeout and header.
    /// </summary>
    public class WebService : IWSInterface
    {
        /// <summary>
        /// The shared proxy used by every member. It is null until IWSInterface.NewWS runs. A call
        /// made before that throws a NullReferenceException: members that catch failures treat it
        /// like any other error, and the members near the end that have no try pass it on to the
        /// caller.
        /// </summary>
        public static Service1 webService;

        /// <summary>
        /// A carriage return followed by a line feed. Only ShowAlert uses it, to separate its
        /// heading and its numbered lines; ParseErrorEx uses AppendLine instead.
        /// </summary>
        static string crlf = Convert.ToChar(13) + "" + Convert.ToChar(10);

        /// <summary>
        /// Replaces the header with a fresh AuthHeader that holds only the current user and key
        /// from WS. Any UUID set earlier by the private overload is therefore dropped until that
        /// overload runs again.
        /// </summary>
        void IWSInterface.SetAuthHeader()
        {
            webService.AuthHeaderValue = new AuthHeader();
            webService.AuthHeaderValue.User = WS.currentUser;
            webService.AuthHeaderValue.Key = WS.currentUserKey;
        }

        /// <summary>
        /// Private overload used by the posting and editing calls. It also builds a new header each
        /// time. A null or empty UUID leaves the UUID property unset, so SetAuthHeader() and
        /// SetAuthHeader(null) give the same header as the interface method above.
        /// </summary>
        void SetAuthHeader(string UUID = "")
        {
            webService.AuthHeaderValue = new AuthHeader();
            webService.AuthHeaderValue.User = WS.currentUser;
            webService.AuthHeaderValue.Key = WS.currentUserKey;

            if (!string.IsNullOrEmpty(UUID))
            {
                webService.AuthHeaderValue.UUID = UUID;
            }
        }

        /// <summary>
        /// Creates the proxy and points it at the configured server. Every other member
        /// dereferences webService, so this must be called before any of them, and again whenever a
        /// completely fresh proxy is wanted.
        /// </summary>
        void IWSInterface.NewWS()
        {
            webService = new Service1();
            // Starts every new proxy on the short timeout. SetTimeOut can raise it later for slow
            // calls, but the next NewWS resets it.
            webService.Timeout = WS.ShortTimeOut;

            // The demo check has to come before the URL is built. It overwrites the stored port
            // and turns the HTTPS flag on, so GetHeader below already returns https and the URL
            // uses the demo port. Any other address keeps the stored port and flag exactly as they
            // are.
            if (Setting.ipAddress == Setting.demoIpAddress)
            {
                Setting.port = Setting.demoDefaultPort;
                PropertyHelper.UpdateIsHttpsProperties(true);
            }

            string url = new UriBuilder(GetHeader(), Setting.ipAddress, Setting.port, "MS/Service1.asmx").ToString();

            webService.Url = url;
        }

        /// <summary>
        /// Chooses the URL scheme from the stored HTTPS flag. NewWS, UpdateConnection and
        /// FormatImagePath all call it, so service URLs and image URLs use the same scheme.
        /// </summary>
        private string GetHeader()
        {
            string header = "http";

            if (PropertyHelper.GetIsHttpsProperties())
            {
                header = "https";
            }

            return header;
        }
        /// <summary>
        /// Rebuilds only the URL from the current settings and keeps the existing proxy, its
        /// timeout and its auth header. Unlike NewWS it does not apply the demo-address port and
        /// HTTPS override, so the settings must already hold their final values. NewWS must have
        /// run first, because webService is dereferenced here.
        /// </summary>
        void IWSInterface.UpdateConnection()
        {
            string url = new UriBuilder(GetHeader(), Setting.ipAddress, Setting.port, "MS/Service1.asmx").ToString();

            webService.Url = url;
        }

        /// <summary>
        /// Sets the proxy timeout in milliseconds. The value holds for every later call on the
        /// shared proxy until this is called again or NewWS resets it to WS.ShortTimeOut.
        /// </summary>
        void IWSInterface.SetTimeOut(int milliSeconds)
        {
            webService.Timeout = milliSeconds;
        }

        /// <summary>
        /// Runs the blocking proxy call on a thread-pool thread. A failure goes through
        /// ParseErrorEx and is thrown inside the task, so the task faults and the await hands the
        /// parsed exception to the caller instead of returning a table.
        /// </summary>
        async Task<DataTable> IWSInterface.GetCmpList()
        {
            return await Task.Run<DataTable>(() =>
            {
                // This empty table is only a placeholder. The service result replaces it on
                // success, and on failure the throw below means it is never returned.
                DataTable cmpTable = new DataTable();

                try
                {
                    cmpTable = webService.getCmpList();
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }

                return cmpTable;
            });
        }

        /// <summary>
        /// Uses the same pattern as GetCmpList. The caller receives the parsed exception on
        /// failure, so the initial empty string is never what a failed call returns.
        /// </summary>
        async Task<string> IWSInterface.GetDBID(string cmpName)
        {
            return await Task.Run<string>(() =>
            {
                string dbID = "";

                try
                {
                    dbID = webService.getDBID(cmpName);
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }

                return dbID;

            });
        }

        /// <summary>
        /// Loads the user rows for the given company and database. Failures are rethrown after
        /// ParseErrorEx, so a null result here can only come from the service itself.
        /// </summary>
        async Task<DataTable> IWSInterface.LoadUser(string userId, string cmpName, string dbID, string userPW)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable userTable = null;

                try
                {
                    userTable = webService.LoadUser(userId, cmpName, dbID, userPW);
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }

                return userTable;
            });
        }

        /// <summary>
        /// Here the try wraps the await instead of sitting inside the task. An exception from the
        /// proxy faults the task, the await rethrows it, and it is caught here. Any failure,
        /// including an unset proxy or a timeout, returns the empty string, which callers cannot
        /// tell apart from an empty answer from the server.
        /// </summary>
        async Task<string> IWSInterface.IsUserExist(string userId, string key, string cmpName)
        {
            string checking = "";

            try
            {
                await Task.Run(() => checking = webService.isUserExist(userId, key, cmpName));
            }
            catch (Exception)
            {
            }

            return checking;
        }

        /// <summary>
        /// Same swallow-and-default pattern as IsUserExist, but without the key argument. Every
        /// failure returns an empty string.
        /// </summary>
        async Task<string> IWSInterface.IsUserExistWithNoKey(string userId)
        {
            string checking = "";

            try
            {
                await Task.Run(() => checking = webService.isUserExistWithNoKey(userId));
            }
            catch (Exception)
            {
            }

            return checking;
        }

        /// <summary>
        /// The default is true, so a failed call reports the server as full. Callers that branch on
        /// this result treat an unreachable server the same way as a full one.
        /// </summary>
        async Task<bool> IWSInterface.IsFull()
        {
            return await Task.Run<bool>(() =>
            {
                bool full = true;

                try
                {
                    full = webService.isFull();
                }
                catch (Exception)
                {
                }

                return full;
            });
        }

        /// <summary>
        /// Every failure returns the empty string, so only a non-empty answer from the service
        /// tells the caller anything.
        /// </summary>
        async Task<string> IWSInterface.AddUser(string userId, string cmpName, string dbName, string strPW)
        {
            return await Task.Run<string>(() =>
            {
                string checking = "";

                try
                {
                    checking = webService.addUser(userId, cmpName, dbName, strPW);
                }
                catch (Exception)
                {
                }

                return checking;
            });
        }

        /// <summary>
        /// Failures are rethrown after ParseErrorEx. On success the proxy's table is returned as it
        /// is, which may be null.
        /// </summary>
        async Task<DataTable> IWSInterface.GetPaymCodes(string cmpName)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable paymTable = null;

                try
                {
                    paymTable = webService.GetPaymCodes(cmpName);
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }

                return paymTable;
            });
        }

        /// <summary>
        /// Swallows every failure and returns null. A null result therefore means either an error
        /// or a null table from the service.
        /// </summary>
        async Task<DataTable> IWSInterface.TrialPermission(string cmpName)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.TrialPermission(cmpName));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }
        /// <summary>
        /// The default is false, so an unreachable server is reported as not being in trial.
        /// </summary>
        async Task<bool> IWSInterface.IsTrial()
        {
            bool result = false;

            try
            {
                await Task.Run(() => result = webService.istrial());
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// The default is false, so a failed call reads as not expired.
        /// </summary>
        async Task<bool> IWSInterface.CheckIfExpired()
        {
            bool result = false;

            try
            {
                await Task.Run(() => result = webService.CheckIfExpired());
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Success here means only that the proxy call returned without throwing: true once it
        /// completes, false on any failure. No result from the service is inspected.
        /// </summary>
        async Task<bool> IWSInterface.RemoveUserWithNoKey(string userID)
        {
            try
            {
                await Task.Run(() => webService.removeUserWithNOkey(userID));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same as RemoveUserWithNoKey but also passes the user key. True means only that the call
        /// completed without an exception.
        /// </summary>
        async Task<bool> IWSInterface.RemoveUser(string userId, string key)
        {
            try
            {
                await Task.Run(() => webService.removeUser(userId, key));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Trims the table name and turns the column lists into the arrays the proxy expects. A
        /// null searchTable or null list throws inside the try, so it ends as a null result,
        /// exactly like a server error.
        /// </summary>
        async Task<DataTable> IWSInterface.SearchFunc(string searchTable, List<string> list_Column, string[] resultMap, List<string> list_ResultColumn, string cmpName)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable resultTable = null;

                try
                {
                    resultTable = webService.SearchFunc(
                    searchTable.Trim(),
                    list_Column.ToArray(),
                    resultMap,
                    list_ResultColumn.ToArray(),
                    cmpName);
                }
                catch (Exception)
                {
                }

                return resultTable;
            });
        }
        /// <summary>
        /// Same as SearchFunc with the current user added as the last argument. All failures,
        /// including null inputs, return null.
        /// </summary>
        async Task<DataTable> IWSInterface.SearchFuncShipViaIsUser(string searchTable, List<string> list_Column, string[] resultMap, List<string> list_ResultColumn, string cmpName, string currUser)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable resultTable = null;

                try
                {
                    resultTable = webService.SearchFuncShipViaIsUser(
                    searchTable.Trim(),
                    list_Column.ToArray(),
                    resultMap,
                    list_ResultColumn.ToArray(),
                    cmpName, currUser);
                }
                catch (Exception)
                {
                }

                return resultTable;
            });
        }

        /// <summary>
        /// Works like SearchFunc plus an extra condition and a cross-view argument, both passed
        /// through unchanged. The try wraps the await, so a trim or ToArray on null input fails
        /// inside the task, is caught here and returns null.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.SearchFuncWithCond(string searchTable, List<string> list_column, string[] resultMap, List<string> list_ResultColumn, string adCondition, string crossView, string cmpName)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.SearchFuncWithCond(
                searchTable.Trim(),
                list_column.ToArray(),
                resultMap,
                list_ResultColumn.ToArray(),
                adCondition,
                crossView,
                cmpName));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }

        /// <summary>
        /// An error from the awaited task is caught here, passed through ParseErrorEx and thrown to
        /// the caller. Unlike the list loaders that swallow errors, the caller sees the failure.
        /// </summary>
        async Task<DataTable> IWSInterface.GetItemInfoAndImage2(string custId, string lastItemNo, string cmpName, int sortType, string sItem, string sDesc, bool isOE)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.GetItemInfoAndImage2(custId, lastItemNo, cmpName, sortType, sItem, sDesc, isOE));
            }
            catch (Exception ex)
            {
                throw ParseErrorEx(ex);
            }

            return resultTable;
        }

        /// <summary>
        /// The same item query as GetItemInfoAndImage2, narrowed further by location, item group
        /// and database name. Parsed errors are rethrown.
        /// </summary>
        async Task<DataTable> IWSInterface.GetItemInfoAndImagewithUomCcy(string custId, string lastItemNo, string cmpName, int sortType, string sItem, string sDesc, bool isOE, string location, string itemGroup, string dbName)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.GetItemInfoAndImagewithUomCcy(custId, lastItemNo, cmpName, sortType, sItem, sDesc, isOE, location, itemGroup, dbName));
            }
            catch (Exception ex)
            {
                throw ParseErrorEx(ex);
            }

            return resultTable;
        }

        /// <summary>
        /// Item query limited to one item group, with the other paging and search arguments passed
        /// through unchanged. Parsed errors are rethrown.
        /// </summary>
        async Task<DataTable> IWSInterface.GetItemInfoAndImageInGroup(string custId, string lastItemNo, string cmpName, int sortType, string sItem, string sDesc, bool isOE, string itemGroup)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.GetItemInfoAndImageInGroup(custId, lastItemNo, cmpName, sortType, sItem, sDesc, isOE, itemGroup));
            }
            catch (Exception ex)
            {
                throw ParseErrorEx(ex);
            }

            return resultTable;
        }

        /// <summary>
        /// Parsed errors are rethrown. A successful call returns the proxy's table unchanged.
        /// </summary>
        async Task<DataTable> IWSInterface.GetItemGroupsAndImage(string custId, string cmpName)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.GetItemGroupsAndImage(custId, cmpName));
            }
            catch (Exception ex)
            {
                throw ParseErrorEx(ex);
            }

            return resultTable;
        }

        /// <summary>
        /// The try sits inside the task and swallows every failure, so the caller gets null on any
        /// error and never an exception.
        /// </summary>
        async Task<string[]> IWSInterface.LoadAllPhyLoc(string dbID)
        {
            return await Task.Run<string[]>(() =>
            {
                string[] locArray = null;

                try
                {
                    locArray = webService.LoadAllPhyLoc(dbID);
                }
                catch (Exception)
                {
                }

                return locArray;
            });
        }

        /// <summary>
        /// Parsed errors are rethrown instead of being turned into a null result.
        /// </summary>
        async Task<DataTable> IWSInterface.LoadAllShipVia(string dbID)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.LoadAllShipVia(dbID));
            }
            catch (Exception ex)
            {
                throw ParseErrorEx(ex);
            }

            return resultTable;
        }

        /// <summary>
        /// Failures return null, so a non-null array means the call itself succeeded.
        /// </summary>
        async Task<string[]> IWSInterface.LoadCcyItemPriceList(string dbID, string ccy, string item)
        {
            return await Task.Run<string[]>(() =>
            {
                string[] priceArray = null;

                try
                {
                    priceArray = webService.LoadCcyItemPriceList(dbID, ccy, item);
                }
                catch (Exception)
                {
                }

                return priceArray;
            });
        }

        /// <summary>
        /// Converts the item list to an array inside the task before the call. A null list throws a
        /// NullReferenceException there, and ParseErrorEx rethrows it unchanged because it is
        /// neither a SOAP error nor wraps an inner exception.
        /// </summary>
        async Task<DataTable> IWSInterface.LoadCcyItemListPriceList(string dbID, string ccy, List<string> items)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.LoadCcyItemListPriceList(dbID, ccy, items.ToArray()));
            }
            catch (Exception ex)
            {
                throw ParseErrorEx(ex);
            }

            return resultTable;
        }

        /// <summary>
        /// Failures return null and record no message anywhere.
        /// </summary>
        async Task<DataTable> IWSInterface.GetCustomerInfoWithPXList(string customerID, string cmpName, string dbID)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.GetCustomerInfoWithPXList(customerID, cmpName, dbID));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }

        /// <summary>
        /// On failure the parsed exception's ToString text, which starts with the exception type
        /// name, goes into DunningPage.errMsg and null is returned. This method does not reset
        /// errMsg before the call, unlike the order-entry methods further down.
        /// </summary>
        async Task<DataTable> IWSInterface.GetCustomerWithOutstanding(string custID, string cmpName)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable resultTable = null;

                try
                {
                    resultTable = webService.GetCustomerWithOutstanding(custID, cmpName);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.DunningPage.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultTable;
            });
        }

        /// <summary>
        /// Failures return null. Otherwise the caller gets the proxy's integer array as it is.
        /// </summary>
        async Task<int[]> IWSInterface.GetARAgingDates(string cmpName)
        {
            int[] resultArray = null;

            try
            {
                await Task.Run(() => resultArray = webService.GetARAgingDates(cmpName));
            }
            catch (Exception)
            {
            }

            return resultArray;
        }

        /// <summary>
        /// Returns null on any failure. Otherwise the caller gets the proxy's array unchanged.
        /// </summary>
        async Task<string[]> IWSInterface.getCustomizations()
        {
            string[] resultArray = null;

            try
            {
                await Task.Run(() => resultArray = webService.getCustomizations());
            }
            catch (Exception)
            {
            }

            return resultArray;
        }

        /// <summary>
        /// This lookup and the ones after it share one shape: the try wraps the await, every
        /// exception is swallowed, and null is the only sign that the call failed.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetSalePersonList(string cmpName)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.GetSalePersonList(cmpName));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }

        /// <summary>
        /// Same swallowing pattern. Returns null on failure.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetAcctSetList(string cmpName)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.GetAcctSetList(cmpName));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }

        /// <summary>
        /// Returns the proxy's string array, or null on failure.
        /// </summary>
        async Task<string[]> IWSInterface.GetTermsCodeList(string cmpName)
        {
            string[] resultArray = null;

            try
            {
                await Task.Run(() => resultArray = webService.GetTermsCodeList(cmpName));
            }
            catch (Exception)
            {
            }

            return resultArray;
        }

        /// <summary>
        /// Returns the proxy's string array, or null on failure.
        /// </summary>
        async Task<string[]> IWSInterface.GetBillCycleList(string cmpName)
        {
            string[] resultArray = null;

            try
            {
                await Task.Run(() => resultArray = webService.GetBillCycleList(cmpName));
            }
            catch (Exception)
            {
            }

            return resultArray;
        }

        /// <summary>
        /// Returns the proxy's string array, or null on failure.
        /// </summary>
        async Task<string[]> IWSInterface.GetIntProfileList(string cmpName)
        {
            string[] resultArray = null;

            try
            {
                await Task.Run(() => resultArray = webService.GetIntProfileList(cmpName));
            }
            catch (Exception)
            {
            }

            return resultArray;
        }

        /// <summary>
        /// Returns the proxy's string array, or null on failure.
        /// </summary>
        async Task<string[]> IWSInterface.GetPriceList(string cmpName)
        {
            string[] resultArray = null;

            try
            {
                await Task.Run(() => resultArray = webService.GetPriceList(cmpName));
            }
            catch (Exception)
            {
            }

            return resultArray;
        }

        /// <summary>
        /// Returns the proxy's table, or null on failure with no message recorded.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetVariousSettingValue(string cmpName)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.GetVariousSettingValue(cmpName));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }

        /// <summary>
        /// Customer, company and DBID are passed through unchanged. Failures return null.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetCustomerShipToLocation(string custID, string cmpName, string DBID)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.GetCustomerShipToLocation(custID, cmpName, DBID));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }

        /// <summary>
        /// Stock count table for one item. Failures return null.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetStkCntTab(string itemNo, string DBID, string cmpName)
        {
            System.Data.DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.getStkCntTab(itemNo, DBID, cmpName));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }

        /// <summary>
        /// Passes the caller's input table straight to the proxy, which serializes it into the
        /// request. Failures return null.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetCustARDocs(DataTable Inputs, string DBID, string cmpName)
        {
            System.Data.DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.GetCustARDocs(Inputs, DBID, cmpName));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }

        /// <summary>
        /// Same input-table pattern as GetCustARDocs. Failures return null.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetQtyOnSOdtl(DataTable Inputs, string DBID, string cmpName)
        {
            System.Data.DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.GetQtyOnSOdtl(Inputs, DBID, cmpName));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }


        /// <summary>
        /// Same input-table pattern. Failures return null.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetQtyOnCommitdtl(DataTable Inputs, string DBID, string cmpName)
        {
            System.Data.DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.GetQtyOnCommitdtl(Inputs, DBID, cmpName));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }

        /// <summary>
        /// Same input-table pattern. Failures return null.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetQtyOnPOdtl(DataTable Inputs, string DBID, string cmpName)
        {
            System.Data.DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.GetQtyOnPOdtl(Inputs, DBID, cmpName));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }

        /// <summary>
        /// List version of GetStkCntTab. The list is converted to an array inside the lambda, so a
        /// null list ends as a null result instead of an exception.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetListStkCntTab(List<string> itemNos, string DBID, string cmpName)
        {
            System.Data.DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.getListStkCntTab(itemNos.ToArray(), DBID, cmpName));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }

        /// <summary>
        /// Returns null on failure.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetCustomerGroupList(string cmpName)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.GetCustomerGroupList(cmpName));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }

        /// <summary>
        /// Returns null on failure.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetTaxCodeList(string cmpName)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.GetTaxCodeList(cmpName));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }

        /// <summary>
        /// Order number, transaction type, company and user are passed through unchanged. Failures
        /// return null.
        /// </summary>
        async Task<DataTable> IWSInterface.SearchOrderRelatedDoc(string strOEOrderNo, int trantp, string cmpName, string strUser)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.SearchOrderRelatedDoc(strOEOrderNo, trantp, cmpName, strUser));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }

        /// <summary>
        /// Converts the item list inside the task, so a null list also gives null.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetDefaultUOMAndItemDescList(List<string> itemNOs, string custID, string cmpName)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.GetDefaultUOMAndItemDescList(itemNOs.ToArray(), custID, cmpName));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }

        /// <summary>
        /// The lambda captures resultTable and assigns it. On failure the task throws the parsed
        /// exception and the await rethrows it, so the initial empty table is never returned: it is
        /// replaced on success and skipped on failure.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetICItemNoInfo(string strICItemNo, string strCusNo, string cmpName, string dbName, string strManuItemUOMPreset)
        {
            DataTable resultTable = new DataTable();

            await Task.Run(() =>
            {
                try
                {
                    resultTable = webService.GetICItemNoInfo(strICItemNo, strCusNo, cmpName, dbName, strManuItemUOMPreset);
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }
            });

            return resultTable;
        }

        /// <summary>
        /// The item list comes first in the proxy's argument order, and an empty string is passed
        /// as the final argument. Parsed errors are rethrown through the awaited task.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetICItemNoInfoList(string custNo, string cmpName, string dbID, List<string> loadList)
        {
            DataTable resultTable = new DataTable();

            await Task.Run(() =>
            {
                try
                {
                    resultTable = webService.GetICItemNoInfoList(loadList.ToArray(), custNo, cmpName, dbID, "");
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }
            });

            return resultTable;
        }

        /// <summary>
        /// Same capture-and-rethrow pattern as GetICItemNoInfo. Parsed errors reach the caller.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.CheckLotList(string strItemCode, string Location, string cmpName, string dbName)
        {
            DataTable resultTable = new DataTable();

            await Task.Run(() =>
            {
                try
                {
                    resultTable = webService.CheckLotList(strItemCode, Location, cmpName, dbName);
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }
            });

            return resultTable;
        }

        /// <summary>
        /// Same capture-and-rethrow pattern. Parsed errors reach the caller.
        /// </summary>
        async Task<DataTable> IWSInterface.CheckUserCustomerGroup(string currUser, string cmpName, string dbName)
        {
            DataTable resultTable = new DataTable();

            await Task.Run(() =>
            {
                try
                {
                    resultTable = webService.CheckUserCustomerGroup(currUser, cmpName, dbName);
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }
            });

            return resultTable;
        }

        /// <summary>
        /// Same capture-and-rethrow pattern. Parsed errors reach the caller.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.CheckSerialList(string strItemCode, string Location, string cmpName, string dbName)
        {
            DataTable resultTable = new DataTable();

            await Task.Run(() =>
            {
                try
                {
                    resultTable = webService.CheckSerialList(strItemCode, Location, cmpName, dbName);
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }
            });

            return resultTable;
        }

        /// <summary>
        /// All nine arguments pass through unchanged, quantity as a double. Parsed errors are
        /// rethrown to the caller.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetOEPXInfo(string custNo, string currency, string itemNo, string uom, string priceList, double quantity, string location, string cmpName, string dbName)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.GetOEPXInfo(custNo, currency, itemNo, uom, priceList, quantity, location, cmpName, dbName));
            }
            catch (Exception ex)
            {
                throw ParseErrorEx(ex);
            }

            return resultTable;
        }

        /// <summary>
        /// Posts a new order-entry document. The auth header is rebuilt with the device UUID inside
        /// the task before the call, and because the proxy is shared, that header stays in place
        /// for every later call.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.MSPostOEInvoiceWithHeaders(DataTable headerTable, DataTable datItemList, DataTable datLotItem, DataTable datSerialItem, string cmpName, int PostFlag, string strClientUsr, string encodedSign, string dbname)
        {
            return await Task.Run<DataTable>(() =>
            {
                SetAuthHeader(Utility.UUID);

                DataTable resultTable = null;

                try
                {
                    // Clears the error fields on three views before posting, so a message left by
                    // an earlier attempt is not taken for this one. Each view reads its own static
                    // field afterwards.
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PosPage.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PendingDetails.errMsg = string.Empty;
                    resultTable = webService.MSPostOEInvoiceWithHeaders(headerTable, datItemList, datLotItem, datSerialItem, cmpName, PostFlag, strClientUsr, encodedSign, dbname);
                }
                catch (Exception ex)
                {
                    // On failure each view gets the same parsed text and the method returns null
                    // instead of throwing. Callers detect failure by a null table or a non-empty
                    // errMsg.
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PendingDetails.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultTable;
            });
        }

        /// <summary>
        /// Returns 0 on failure. Without checking errMsg, callers cannot tell that from a real zero
        /// tax amount. Only two views' messages are cleared and set here.
        /// </summary>
        async Task<double> IWSInterface.CalcDocTax(DataTable headerTable, System.Data.DataTable datItemList, string cmpName, string strClientUsr, string dbname)
        {
            return await Task.Run<double>(() =>
            {
                double doctax = 0;

                try
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PosPage.errMsg = string.Empty;
                    doctax = webService.CalcDocTax(headerTable, datItemList, cmpName, strClientUsr, dbname);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                }

                return doctax;
            });
        }

        /// <summary>
        /// The try wraps the await, so a parsed error is thrown from here after the task faults. An
        /// empty string is passed as the proxy's last argument, as in GetPricingInfo below.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetPrincingInfo(string custNo, string itemNo, string currency, string uom, string priceList, double quantity, string cmpName)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.GetPricingInfo(custNo, itemNo, currency, uom, priceList, quantity, cmpName, ""));

                DataTableHelper.GetAllColumnNames(resultTable);
            }
            catch (Exception ex)
            {
                throw ParseErrorEx(ex);
            }

            return resultTable;
        }

        /// <summary>
        /// The availability flag is set to true just before the call and captured by the lambda, so
        /// the proxy always receives true for it. Parsed errors are rethrown.
        /// </summary>
        async Task<string> IWSInterface.CheckSerialForIssues(string serialNo, string itemNo, string cmpName, string location)
        {
            bool bAvail;
            string resultString = null;

            try
            {
                bAvail = true;
                await Task.Run(() => resultString = webService.CheckSerialForIssues(serialNo, itemNo, bAvail, cmpName, location));
            }
            catch (Exception ex)
            {
                throw ParseErrorEx(ex);
            }

            return resultString;
        }

        /// <summary>
        /// Returns the proxy's string or rethrows the parsed error.
        /// </summary>
        async Task<string> IWSInterface.GetSerialFmt(string serialNo, string itemNo, string cmpName, string location)
        {
            string resultString = null;

            try
            {

                await Task.Run(() => resultString = webService.GetSerialFmt(serialNo, itemNo, cmpName, location));

            }
            catch (Exception ex)
            {
                throw ParseErrorEx(ex);
            }

            return resultString;
        }

        /// <summary>
        /// The lot check passes location before company, in the proxy's order. Parsed errors are
        /// rethrown.
        /// </summary>
        async Task<string> IWSInterface.CheckLotForIssues(string lotNo, string itemNo, string location, string cmpName)
        {
            string resultString = null;

            try
            {
                await Task.Run(() => resultString = webService.CheckLotForIssues(lotNo, itemNo, location, cmpName));
            }
            catch (Exception ex)
            {
                throw ParseErrorEx(ex);
            }

            return resultString;
        }

        /// <summary>
        /// The result local is declared outside the task but only assigned and returned inside it.
        /// A parsed error is thrown from the task and surfaces at the await.
        /// </summary>
        async Task<string> IWSInterface.PrintOEReport(string docNo, int postFlag, string custNo, string cmpName)
        {
            string resultString = null;

            return await Task.Run<string>(() =>
            {
                try
                {
                    resultString = webService.MSPrintOEReport(docNo, postFlag, custNo, cmpName);
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }

                return resultString;
            });
        }

        /// <summary>
        /// Same structure as PrintOEReport, with the pick-slip proxy method.
        /// </summary>
        async Task<string> IWSInterface.PrintOEPickSlip(string docNo, int postFlag, string custNo, string cmpName)
        {
            string resultString = null;

            return await Task.Run<string>(() =>
            {
                try
                {
                    resultString = webService.MSPrintOEPickSlip(docNo, postFlag, custNo, cmpName);
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }

                return resultString;
            });
        }

        /// <summary>
        /// new decimal() is zero. The value is replaced on success and never returned on failure,
        /// because the task throws.
        /// </summary>
        async Task<decimal> IWSInterface.CheckLotStock(string cmpName, string strLotNum, string itemcode, string loc)
        {
            decimal result = new decimal();

            return await Task.Run<decimal>(() =>
            {
                try
                {
                    result = webService.CheckLotStock(cmpName, strLotNum, itemcode, loc);
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }

                return result;
            });
        }

        /// <summary>
        /// Starts at false, which is replaced on success and never returned on failure, because the
        /// parsed error is thrown.
        /// </summary>
        async Task<bool> IWSInterface.isICFracQty(string cmpName)
        {
            bool result = false;

            return await Task.Run<bool>(() =>
            {
                try
                {
                    result = webService.isICFracQty(cmpName);
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }

                return result;
            });
        }

        /// <summary>
        /// Passes the transaction type, edit flag and database through unchanged. Parsed errors are
        /// rethrown.
        /// </summary>
        async Task<DataTable> IWSInterface.GetCusAndOECommentInvoiceInfoWithTRANTP(string invNo, int trantp, string ShipOrInvNum, bool isEdit, string cmpName, string DBID)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable resultTable = null;

                try
                {
                    resultTable = webService.GetCusAndOECommentInvoiceInfoWithTRANTP(invNo, trantp, ShipOrInvNum, isEdit, cmpName, DBID);
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }

                return resultTable;
            });
        }

        /// <summary>
        /// Posts a shipment or invoice from an inquiry. Like the other order-entry posts, it
        /// reports failure through errMsg and a null result instead of throwing. It does not
        /// rebuild the auth header, so it uses whatever header the shared proxy currently holds.
        /// </summary>
        async Task<DataTable> IWSInterface.MSOEInvInqPostShipOrInv(string shipNo, string orderNo, string custNo, string cmpName, int postFlag, string user, DataTable lotTable, DataTable serialTable)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable resultTable = null;

                try
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PosPage.errMsg = string.Empty;
                    resultTable = webService.MSOEInvInqPostShipOrInv(shipNo, orderNo, custNo, cmpName, postFlag, user, lotTable, serialTable);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultTable;
            });
        }

        /// <summary>
        /// Signed variant that also carries the encoded signature picture, the ship-to name and
        /// address lines, and a comment, in the order the proxy expects.
        /// </summary>
        async Task<DataTable> IWSInterface.MSOEInvInqPostShipOrInvSign(string shipNo, string orderNo, string custNo, string cmpName, int postFlag, string user, DataTable lotTable, DataTable serialTable, string encodedPic, string shipToName, string shipToAddr1, string shipToAddr2, string shipToAddr3, string shipToAddr4, string shipToCity, string shipToState, string shipToPostal, string shipToCountry, string OEComment)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable resultTable = null;

                try
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PosPage.errMsg = string.Empty;
                    resultTable = webService.MSOEInvInqPostShipOrInvSign(shipNo, orderNo, custNo, cmpName, postFlag, user, lotTable, serialTable,
                                                                         encodedPic, shipToName, shipToAddr1, shipToAddr2, shipToAddr3, shipToAddr4,
                                                                         shipToCity, shipToState, shipToPostal, shipToCountry, OEComment);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultTable;
            });
        }

        /// <summary>
        /// Partial posting. The UUID header is set first and three views' messages are cleared;
        /// items marked for deletion travel in their own table.
        /// </summary>
        async Task<DataTable> IWSInterface.MSOEInvInqPostShipOrInvPartial(string shipNo, string orderNo, string cmpName, int postFlag, string user, DataTable headerTable, DataTable datItem, DataTable lotTable, DataTable serialTable, DataTable datToBeDeleted, string dbname)
        {
            return await Task.Run<DataTable>(() =>
            {
                SetAuthHeader(Utility.UUID);

                DataTable resultTable = null;

                try
                {
                    SalesAnywhere.Views.OE.PendingDetails.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PosPage.errMsg = string.Empty;


                    resultTable = webService.MSOEInvInqPostShipOrInvPartial(shipNo, orderNo, cmpName, postFlag, user,
                                                                                 headerTable, datItem, lotTable, serialTable, datToBeDeleted, dbname);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PendingDetails.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultTable;
            });
        }

        /// <summary>
        /// Signed partial posting with the same header, clearing and reporting steps as the
        /// unsigned version.
        /// </summary>
        async Task<DataTable> IWSInterface.MSOEInvInqPostShipOrInvPartialSign(string shipNo, string orderNo, string cmpName, int postFlag, string user, DataTable headerTable, DataTable datItem, DataTable lotTable, DataTable serialTable, DataTable datToBeDeleted, string encodedPic, string dbname)
        {
            return await Task.Run<DataTable>(() =>
            {
                SetAuthHeader(Utility.UUID);

                DataTable resultTable = null;

                try
                {
                    SalesAnywhere.Views.OE.PendingDetails.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PosPage.errMsg = string.Empty;
                    resultTable = webService.MSOEInvInqPostShipOrInvPartialSign(shipNo, orderNo, cmpName, postFlag, user, headerTable, datItem, lotTable, serialTable, datToBeDeleted, encodedPic, dbname);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PendingDetails.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultTable;
            });
        }

        /// <summary>
        /// Unlike the later edit methods, this one does not rebuild the auth header, so it uses the
        /// header the shared proxy currently holds. Failures return null with text in two views.
        /// </summary>
        async Task<DataTable> IWSInterface.EditOrder(string orderNo, DataTable itemTable, DataTable deletedItemTable, DataTable addedItemTable, string cmpName)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable resultTable = null;

                try
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PosPage.errMsg = string.Empty;
                    resultTable = webService.EditOrder(orderNo, itemTable, deletedItemTable, addedItemTable, cmpName);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultTable;
            });
        }

        /// <summary>
        /// Sets the UUID header, clears three views' messages and returns null on failure with the
        /// parsed text in all three.
        /// </summary>
        async Task<DataTable> IWSInterface.EditOrderForNewLineHavePosition(string orderNo, DataTable headerTable, DataTable itemTable, DataTable deletedItemTable, string cmpName, string user, string dbname)
        {
            return await Task.Run<DataTable>(() =>
            {
                SetAuthHeader(Utility.UUID);

                DataTable resultTable = null;

                try
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PosPage.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PendingDetails.errMsg = string.Empty;
                    resultTable = webService.EditOrderForNewLineHavePosition(orderNo, headerTable, itemTable, deletedItemTable, cmpName, user, dbname);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PendingDetails.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultTable;
            });
        }

        /// <summary>
        /// Same as EditOrderForNewLineHavePosition, with lot and serial tables passed along.
        /// </summary>
        async Task<DataTable> IWSInterface.EditOrderForNewLineHavePositionWithLotSerial(string orderNo, DataTable headerTable, DataTable itemTable, DataTable deletedItemTable, DataTable lotTable, DataTable serialTable, string cmpName, string user, string dbname)
        {
            return await Task.Run<DataTable>(() =>
            {
                SetAuthHeader(Utility.UUID);

                DataTable resultTable = null;

                try
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PosPage.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PendingDetails.errMsg = string.Empty;
                    resultTable = webService.EditOrderForNewLineHavePositionWithLotSerial(orderNo, headerTable, itemTable, deletedItemTable, lotTable, serialTable, cmpName, user, dbname);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PendingDetails.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultTable;
            });
        }

        /// <summary>
        /// Returns null on failure, with the parsed text in both views' errMsg.
        /// </summary>
        async Task<string> IWSInterface.VoidOEInvoice(string invoiceNo, string cmpName)
        {
            return await Task.Run<string>(() =>
            {
                string resultString = null;

                try
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PosPage.errMsg = string.Empty;
                    resultString = webService.VoidOEInvoice(invoiceNo, cmpName);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultString;
            });
        }

        /// <summary>
        /// Clears the messages, then turns the proxy's array into a list. On failure the parsed
        /// text goes to the views but the original exception is rethrown, so the caller sees the
        /// raw exception. A null array from the proxy makes ToList throw, which takes the same
        /// path.
        /// </summary>
        async Task<List<string>> IWSInterface.NewOEPrepayment(string docNo, string receiptNo, string paymentCode, string custCurrency, string custNo, decimal receiptAmt, int postFlag, string user, string cmpName, string DBID)
        {
            return await Task.Run<List<string>>(() =>
            {
                try
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PosPage.errMsg = string.Empty;
                    return webService.NewOEprepayment(docNo, receiptNo, paymentCode, custCurrency, custNo, receiptAmt, postFlag, user, cmpName, DBID).ToList();
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                    throw ex;
                }
            });
        }
        /// <summary>
        /// Reports failure the same way as NewOEPrepayment: the view messages get the parsed text
        /// and the original exception is rethrown to the caller.
        /// </summary>
        async Task<DataTable> IWSInterface.MSPostReceipt(string docNo, string paymentCode, string checkReceipt, string custCurrency, string custNo, double receiptAmt, string user, int oearFlag, string cmpName)
        {
            return await Task.Run<DataTable>(() =>
            {
                try
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PosPage.errMsg = string.Empty;
                    return webService.MSPostReceipt(docNo, custNo, paymentCode, checkReceipt, receiptAmt, custCurrency, user, oearFlag, cmpName);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                    throw ex;
                }
            });
        }

        /// <summary>
        /// Passes a fixed path literal as the second argument and the date strings unchanged.
        /// Failures set the order-entry inquiry view's errMsg and return null, without clearing it
        /// beforehand.
        /// </summary>
        async Task<DataTable> IWSInterface.CheckOeFuncInvTotWithDateRange(string cmpName, string dateFrom, string dateTo, string user)
        {
            return await Task.Run(() =>
            {
                DataTable tbl = null;

                try
                {
                    string path = "From MS";
                    tbl = webService.CheckOEFuncInvTotWithDateRange(cmpName, path, dateFrom, dateTo, user);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.SalesAndPaymentInquiry_OE.errMsg = ParseErrorEx(ex).ToString();
                }
                return tbl;
            });
        }
        /// <summary>
        /// The accounts-receivable counterpart of CheckOeFuncInvTotWithDateRange, with the same
        /// literal and the same reporting to its own view.
        /// </summary>
        async Task<DataTable> IWSInterface.CheckARFuncInvTotWithDateRange(string cmpName, string dateFrom, string dateTo, string user)
        {
            return await Task.Run(() =>
            {
                DataTable tbl = null;

                try
                {
                    string path = "From MS";
                    tbl = webService.CheckARFuncInvTotWithDateRange(cmpName, path, dateFrom, dateTo, user);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.AR.SalesAndPaymentInquiry_AR.errMsg = ParseErrorEx(ex).ToString();
                }
                return tbl;
            });
        }

        /// <summary>
        /// Calls the comment-carrying dunning print. Returns null on failure, with the text placed
        /// in the two order-entry views.
        /// </summary>
        async Task<string> IWSInterface.PrintDunning(int ageSeq, string invNOs, string newDueDate, string custNo, string cmpName, string comment)
        {
            return await Task.Run<string>(() =>
            {
                string resultString = null;

                try
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PosPage.errMsg = string.Empty;
                    resultString = webService.PrintDunningLetterWithComment(ageSeq, invNOs, newDueDate, custNo, cmpName, comment);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultString;
            });
        }
        /// <summary>
        /// Unlike GetPrincingInfo above, the parse and throw happen inside the task. The caller
        /// sees the same parsed exception either way.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetPricingInfo(string custNo, string itemNo, string currency, string uom, string priceList, double quantity, string cmpName)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable resultTable = null;

                try
                {
                    resultTable = webService.GetPricingInfo(custNo, itemNo, currency, uom, priceList, quantity, cmpName, "");
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }

                return resultTable;
            });
        }
        /// <summary>
        /// Parsed errors are thrown from the task to the caller.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.msPostInvoice(string custNo, System.Data.DataTable itemTable, string user, string cmpName)
        {
            return await Task.Run<DataTable>(() =>
            {
                System.Data.DataTable resultTable = null;
                try
                {
                    resultTable = webService.MSPostInvoice(custNo, itemTable, user, cmpName);
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }

                return resultTable;
            });
        }

        /// <summary>
        /// Reports through the two receivables views' errMsg fields, which are cleared first.
        /// Returns null on failure.
        /// </summary>
        async Task<string> IWSInterface.VoidARInvoice(string custNo, System.Data.DataTable itemTable, string invoiceNo, string cmpName)
        {
            return await Task.Run<string>(() =>
            {
                string result = null;

                try
                {
                    SalesAnywhere.Views.AR.SalesPage_AR.errMsg = string.Empty;
                    SalesAnywhere.Views.AR.DocumentInquiry_AR.errMsg = string.Empty;
                    result = webService.VoidARInvoice(custNo, itemTable, invoiceNo, cmpName);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.AR.SalesPage_AR.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.AR.DocumentInquiry_AR.errMsg = ParseErrorEx(ex).ToString();
                }

                return result;
            });
        }

        /// <summary>
        /// Failures set SearchInvoice.errMsg and return null. The same field also receives errors
        /// from several unrelated lookups below, so its text reflects whichever of them failed
        /// last.
        /// </summary>
        async Task<System.Data.DataTable> IWSInterface.GetCusInfoAndInvInfo(string invoiceNo, string cmpName)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable resultTable = null;

                try
                {
                    resultTable = webService.GetCusInfoAndInvInfo(invoiceNo, cmpName);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.AR.SearchInvoice.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultTable;
            });
        }

        /// <summary>
        /// False means either a failure or a false answer from the service. SearchInvoice.errMsg
        /// tells them apart only if it was cleared beforehand, which this method does not do.
        /// </summary>
        async Task<bool> IWSInterface.AddCustomer(System.Data.DataTable custTable, string cmpName)
        {
            return await Task.Run<bool>(() =>
            {
                bool result = false;

                try
                {
                    result = webService.AddCustomer(custTable, cmpName);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.AR.SearchInvoice.errMsg = ParseErrorEx(ex).ToString();
                }

                return result;
            });
        }

        /// <summary>
        /// Same reporting as AddCustomer: false on failure, with the text in SearchInvoice.errMsg.
        /// </summary>
        async Task<bool> IWSInterface.UpdateCustomer(System.Data.DataTable custTable, string cmpName)
        {
            return await Task.Run<bool>(() =>
            {
                bool result = false;

                try
                {
                    result = webService.UpdateCustomer(custTable, cmpName);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.AR.SearchInvoice.errMsg = ParseErrorEx(ex).ToString();
                }

                return result;
            });
        }

        /// <summary>
        /// SoapException is caught first and only its Message is used, so detail nodes are not
        /// listed here; other exceptions go through ParseErrorEx. The proxy takes the company
        /// before the code string, the reverse of this method's parameters.
        /// </summary>
        async Task<string> IWSInterface.GetFMTItemCode(string codeString, string cmpName)
        {
            return await Task.Run<string>(() =>
            {
                string formattedItemCode = null;

                try
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PosPage.errMsg = string.Empty;
                    formattedItemCode = webService.getFMTItemCode(cmpName, codeString);
                }
                catch (SoapException sEx)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = sEx.Message;
                    SalesAnywhere.Views.OE.PosPage.errMsg = sEx.Message;
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                }

                return formattedItemCode;
            });
        }

        /// <summary>
        /// Returns the receipt bytes from the server, or null on failure with the message in both
        /// views.
        /// </summary>
        async Task<byte[]> IWSInterface.PrintCrystalReceipt(string sDocNum, int iPostFlag, string cmpName)
        {
            return await Task.Run<byte[]>(() =>
            {
                byte[] PDFResult = null;

                try
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PosPage.errMsg = string.Empty;
                    PDFResult = webService.MSPrintCrystalReceipt(sDocNum, iPostFlag, cmpName);
                }
                catch (SoapException sEx)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = sEx.Message;
                    SalesAnywhere.Views.OE.PosPage.errMsg = sEx.Message;
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                }

                return PDFResult;
            });
        }

        /// <summary>
        /// Does not clear errMsg before the call, unlike PrintCrystalReceipt, so a previous message
        /// stays after a successful call.
        /// </summary>
        async Task<byte[]> IWSInterface.POSPrintCrystalReceipt(System.Data.DataTable PrintTable, string cmpName)
        {
            return await Task.Run<byte[]>(() =>
            {
                byte[] PDFResult = null;

                try
                {
                    PDFResult = webService.POSMSPrintCrystalReceipt(PrintTable, cmpName);
                }
                catch (SoapException sEx)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = sEx.Message;
                    SalesAnywhere.Views.OE.PosPage.errMsg = sEx.Message;
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                }

                return PDFResult;
            });
        }


        /// <summary>
        /// Same error handling as POSPrintCrystalReceipt, but the proxy returns a string instead of
        /// bytes.
        /// </summary>
        async Task<string> IWSInterface.POSPrintGetFile(System.Data.DataTable PrintTable, string cmpName)
        {
            return await Task.Run<string>(() =>
            {
                string result = null;

                try
                {
                    result = webService.POSPrintGetFile(PrintTable, cmpName);
                }
                catch (SoapException sEx)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = sEx.Message;
                    SalesAnywhere.Views.OE.PosPage.errMsg = sEx.Message;
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                }

                return result;
            });
        }


        /// <summary>
        /// Any failure, SOAP or not, goes through ParseErrorEx here. Returns null on failure.
        /// </summary>
        async Task<string> IWSInterface.PrintCrystalReceiptAsPdf(string sDocNum, int iPostFlag, string cmpName)
        {
            return await Task.Run<string>(() =>
            {
                string result = null;

                try
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PosPage.errMsg = string.Empty;
                    result = webService.MSPrintCrystalReceiptAsPdf(sDocNum, iPostFlag, cmpName);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                }
                return result;
            });
        }

        /// <summary>
        /// Calls the location-aware price check. Starts from an empty string, so a failure returns
        /// empty instead of null.
        /// </summary>
        async Task<string> IWSInterface.UnitPriceCheck(string sCurrency, string sItemNo, string sPriceList, double dbUnitPrice, string sPUOM, string location, string cmpName)
        {
            return await Task.Run<string>(() =>
            {
                string result = "";

                try
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = string.Empty;
                    SalesAnywhere.Views.OE.PosPage.errMsg = string.Empty;
                    result = webService.UnitPriceCheckWithLocation(sCurrency, sItemNo, sPriceList, dbUnitPrice, sPUOM, location, cmpName);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.OE.CustomerItem.errMsg = ParseErrorEx(ex).ToString();
                    SalesAnywhere.Views.OE.PosPage.errMsg = ParseErrorEx(ex).ToString();
                }

                return result;
            });
        }

        /// <summary>
        /// Parsed errors are thrown from the task to the caller.
        /// </summary>
        async Task<string> IWSInterface.CnName()
        {
            return await Task.Run(() =>
            {
                string result = "";

                try
                {
                    result = webService.CnName();
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }
                return result;
            });
        }

        /// <summary>
        /// Passes ID, name and phone through unchanged. Parsed errors are rethrown.
        /// </summary>
        async Task<string> IWSInterface.CheckARCustomerExist(string custID, string custName, string custTel, string cmpName, string dbName)
        {
            return await Task.Run<string>(() =>
            {
                string result = "";

                try
                {
                    result = webService.CheckARCustomerExist(custID, custName, custTel, cmpName, dbName);
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }
                return result;
            });
        }

        /// <summary>
        /// Failures set SearchInvoice.errMsg and return null.
        /// </summary>
        async Task<DataTable> IWSInterface.GetPaymentGatewayInfo(string cmpName)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable resultTable = null;

                try
                {
                    resultTable = webService.GetPaymentGatewayInfo(cmpName);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.AR.SearchInvoice.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultTable;
            });
        }

        /// <summary>
        /// Starts with an empty list, so a failed request returns an empty list instead of null.
        /// The parameter list is sent to the proxy as an array.
        /// </summary>
        async Task<List<string>> IWSInterface.PaymentRequest(List<string> parameters, string cmpName)
        {
            return await Task.Run<List<string>>(() =>
            {
                List<string> result = new List<string>();

                try
                {
                    result = webService.PaymentRequest(parameters.ToArray(), cmpName).ToList();
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.AR.SearchInvoice.errMsg = ParseErrorEx(ex).ToString();
                }

                return result;
            });
        }

        /// <summary>
        /// Parsed errors are thrown to the caller. On success the proxy's string is returned.
        /// </summary>
        async Task<string> IWSInterface.PrintPaymentReport(string user, string fromDate, string toDate, string cmpName)
        {
            return await Task.Run<string>(() =>
            {
                string result = string.Empty;

                try
                {
                    result = webService.PrintPaymentSummary(user, fromDate, toDate, cmpName);
                }
                catch (Exception ex)
                {
                    throw ParseErrorEx(ex);
                }

                return result;
            });
        }

        /// <summary>
        /// Offline data preparation. Failures return null with no message.
        /// </summary>
        async Task<DataTable> IWSInterface.PrepareOfflineData(string strUser, string cmpName, string DBID, int period, string FBToken)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.PrepareOfflineData(strUser, cmpName, DBID, period, FBToken));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }

        /// <summary>
        /// Posts a signed document created offline, with every field passed in the proxy's order.
        /// All failures return null.
        /// </summary>
        async Task<DataTable> IWSInterface.PostOffNewDocSign(string strCustNo, DataTable datItemList, DataTable datLotItem, DataTable datSerialItem, string strOEPriceList, string cmpName, int PostFlag, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4,
            string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string strClientUsr, string encodedSign, string referecne)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.PostOffNewDocSign(strCustNo, datItemList, datLotItem, datSerialItem, strOEPriceList, cmpName, PostFlag, shiptoname, shiptoaddr1, shiptoaddr2, shiptoaddr3, shiptoaddr4,
            shiptocity, shiptostate, shiptopostal, shiptocountry, strOEComment, strClientUsr, encodedSign, referecne));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }

        /// <summary>
        /// Unsigned version of PostOffNewDocSign. All failures return null.
        /// </summary>
        async Task<DataTable> IWSInterface.PostOffNewDoc(string strCustNo, DataTable datItemList, DataTable datLotItem, DataTable datSerialItem, string strOEPriceList, string cmpName, int PostFlag, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4,
            string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string strClientUsr, string referecne)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.PostOffNewDoc(strCustNo, datItemList, datLotItem, datSerialItem, strOEPriceList, cmpName, PostFlag, shiptoname, shiptoaddr1, shiptoaddr2, shiptoaddr3, shiptoaddr4,
            shiptocity, shiptostate, shiptopostal, shiptocountry, strOEComment, strClientUsr, referecne));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }
        /// <summary>
        /// Posts a signed offline inquiry document. All failures return null.
        /// </summary>
        async Task<DataTable> IWSInterface.PostOffInqDocSign(string strShipNo, string strORDNo, string strCustNo, string strcmpName, int PostFlag, string strClientID, DataTable datLotItem, DataTable datSerialItem, string encodedPic, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4,
            string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string reference)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.PostOffInqDocSign(strShipNo, strORDNo, strCustNo, strcmpName, PostFlag, strClientID, datLotItem, datSerialItem, encodedPic, shiptoname, shiptoaddr1, shiptoaddr2, shiptoaddr3, shiptoaddr4,
            shiptocity, shiptostate, shiptopostal, shiptocountry, strOEComment, reference));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }
        /// <summary>
        /// Unsigned version of PostOffInqDocSign. All failures return null.
        /// </summary>
        async Task<DataTable> IWSInterface.PostOffInqDoc(string strShipNo, string strORDNo, string strCustNo, string strcmpName, int PostFlag, string strClientID, DataTable datLotItem, DataTable datSerialItem, string reference)
        {
            DataTable resultTable = null;

            try
            {
                await Task.Run(() => resultTable = webService.PostOffInqDoc(strShipNo, strORDNo, strCustNo, strcmpName, PostFlag, strClientID, datLotItem, datSerialItem, reference));
            }
            catch (Exception)
            {
            }

            return resultTable;
        }

        /// <summary>
        /// Converts the UUID list to an array inside the task. Returns false on any failure,
        /// including a null list.
        /// </summary>
        async Task<bool> IWSInterface.UpdateTokenRecord(string newToken, List<string> uuids, string cmpName, string strUser, bool alwaysPushLast)
        {
            bool result = false;

            try
            {
                await Task.Run(() => result = webService.UpdateTokenRecord(newToken, uuids.ToArray(), cmpName, strUser, alwaysPushLast));
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Returns false on any failure.
        /// </summary>
        async Task<bool> IWSInterface.NotificationRcvd(string Uuid, string cmpName, string strUser)
        {
            bool result = false;

            try
            {
                await Task.Run(() => result = webService.NotificationRcvd(Uuid, cmpName, strUser));
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Converts the list to an array inside the task, so a null list also returns false.
        /// </summary>
        async Task<bool> IWSInterface.ZipDownloaded(string Uuid, List<string> UuidsToBeDeleted, string cmpName, string strUser)
        {
            bool result = false;

            try
            {
                await Task.Run(() => result = webService.ZipDownloaded(Uuid, UuidsToBeDeleted.ToArray(), cmpName, strUser));
            }
            catch (Exception)
            {
            }

            return result;
        }
        /// <summary>
        /// Returns 0 on failure, so callers cannot tell a failure from a real status of zero.
        /// </summary>
        async Task<int> IWSInterface.CheckOffDBStatus(string Uuid, string cmpName, string strUser)
        {
            int result = 0;

            try
            {
                await Task.Run(() => result = webService.CheckOffDBStatus(Uuid, cmpName, strUser));
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Returns an empty string on failure.
        /// </summary>
        async Task<string> IWSInterface.CheckDBCanDownload(List<string> Uuids, string cmpName, string strUser)
        {
            string result = string.Empty;

            try
            {
                await Task.Run(() => result = webService.CheckDBCanDownload(Uuids.ToArray(), cmpName, strUser));
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// After loading, each PMIMAGE cell is rewritten in place into an absolute URL. A null
        /// table makes the loop throw, which is caught and recorded in SearchInvoice.errMsg, so the
        /// method returns null in that case.
        /// </summary>
        async Task<DataTable> IWSInterface.GetPromotion(string promotionQRData, string currentUser, string cmpName, string dbName)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable resultTable = null;

                try
                {
                    resultTable = webService.GetPromotion(promotionQRData, currentUser, cmpName, dbName);

                    foreach (DataRow row in resultTable.Rows)
                    {
                        // ToString on a DBNull cell gives an empty string, which FormatImagePath
                        // also turns into an empty string.
                        row["PMIMAGE"] = FormatImagePath(row["PMIMAGE"].ToString().Trim());
                    }
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.AR.SearchInvoice.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultTable;
            });
        }

        private string FormatImagePath(string relativePath)
        {
            if (relativePath.StartsWith("http"))
            {
                return relativePath;
            }

            if (!string.IsNullOrEmpty(relativePath))
            {
                string url = new UriBuilder(GetHeader(), Setting.ipAddress, Setting.port, "MS/").ToString();
                return url + relativePath;
            }

            return string.Empty;
        }


        /// <summary>
        /// Turns each dictionary entry into a PromotionStats, with the key as PromoID and the value
        /// as Amount, in the dictionary's enumeration order. An empty dictionary still sends an
        /// empty array. Returns false on failure, with the message in SearchInvoice.errMsg.
        /// </summary>
        async Task<bool> IWSInterface.InsertPromotionStatistics(Dictionary<string, decimal> promotionIds, string customerNo, string orderNo, string cmpName)
        {
            return await Task.Run<bool>(() =>
            {
                bool result = false;

                try
                {
                    List<PromotionStats> resultTable = new List<PromotionStats>();
                    foreach (KeyValuePair<string, decimal> pair in promotionIds)
                    {
                        resultTable.Add(new PromotionStats { PromoID = pair.Key, Amount = pair.Value });
                    }

                    result = webService.InsertPromotionStatistics(resultTable.ToArray(), customerNo, orderNo, cmpName);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.AR.SearchInvoice.errMsg = ParseErrorEx(ex).ToString();
                }

                return result;
            });
        }

        /// <summary>
        /// Public formatter that turns an exception into display text. Only an exception whose
        /// exact type is SoapException gets the numbered detail list with its heading. A subclass,
        /// any other type, or a SoapException with no detail children yields just Message.
        /// </summary>
        public static string ShowAlert(Exception ex)
        {
            string sResult;
            if (ex.GetType() == typeof(SoapException))
            {
                var soapEx = (SoapException)ex;

                if (soapEx.Detail != null && soapEx.Detail.HasChildNodes)
                {
                    StringBuilder rev = new StringBuilder();

                    // Trace for detail nodes A and B: the first pass writes the heading and two
                    // line breaks and moves iInc to 1, then writes 1. A. The second pass writes 2.
                    // B. Each line ends with crlf.
                    int iInc = 0;
                    foreach (XmlNode xNode in soapEx.Detail.ChildNodes)
                    {
                        if (iInc == 0)
                        {
                            rev.Append("Sage 300 Error:" + crlf + crlf);
                            iInc++;
                        }

                        rev.Append(iInc++);
                        rev.Append(". ");
                        rev.Append(xNode.InnerText);
                        rev.Append(crlf);
                    }

                    sResult = rev.ToString();
                }
                else
                {
                    sResult = ex.Message;
                }
            }
            else
            {
                sResult = ex.Message;
            }

            return sResult;
        }

        /// <summary>
        /// Turns a proxy exception into the one this wrapper throws or shows. A SoapException with
        /// detail children becomes a new Exception whose message numbers each node's text, so nodes
        /// A and B give 1. A and 2. B on separate lines. A SoapException without detail is returned
        /// unchanged. Any other exception with an inner exception is replaced by that inner
        /// exception, one level only; otherwise the original is returned.
        /// </summary>
        private Exception ParseErrorEx(Exception ex)
        {
            if (ex is SoapException)
            {
                SoapException soapEx = (SoapException)ex;

                if (soapEx.Detail != null && soapEx.Detail.HasChildNodes)
                {
                    StringBuilder rev = new StringBuilder();

                    int iInc = 0;
                    foreach (XmlNode xNode in soapEx.Detail.ChildNodes)
                    {
                        rev.Append(++iInc);
                        rev.Append(". ");
                        rev.AppendLine(xNode.InnerText);
                    }

                    // This exception has never been thrown, so its ToString, which errMsg uses,
                    // holds the type name and message but no stack trace.
                    return new Exception(rev.ToString());
                }
            }
            else if (ex.InnerException != null)
            {
                return ex.InnerException;
            }

            return ex;
        }

        /// <summary>
        /// This call and the next three have no try. Any proxy exception faults the task and is
        /// rethrown unchanged at the await, without going through ParseErrorEx.
        /// </summary>
        async Task<bool> IWSInterface.IsHttps()
        {
            return await Task.Run(() =>
            {
                return webService.IsHttps();
            });
        }

        /// <summary>
        /// Returns the service's answer directly. Errors pass through unchanged.
        /// </summary>
        async Task<bool> IWSInterface.CheckAllowNegative(string cmpName, string itemno)
        {
            return await Task.Run(() =>
            {
                return webService.CheckAllowNegative(cmpName, itemno);
            });
        }

        /// <summary>
        /// Returns the service's answer directly. Errors pass through unchanged.
        /// </summary>
        async Task<bool> IWSInterface.DeleteQuotation(string OrderNum, string cmpName)
        {
            return await Task.Run(() =>
            {
                return webService.DeleteQuotation(OrderNum, cmpName);
            });
        }

        /// <summary>
        /// Returns the service's version string directly. Errors pass through unchanged.
        /// </summary>
        async Task<string> IWSInterface.GetVersion()
        {
            return await Task.Run(() =>
            {
                return webService.GetVersion();
            });
        }

        /// <summary>
        /// Kitting lookup. This call and the history and enquiry calls after it report failure
        /// through SearchInvoice.errMsg and a null or default result.
        /// </summary>
        async Task<DataTable> IWSInterface.GetKittingItem(string itemNo, string dbname, string cmpName)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable cmpTable = null;

                try
                {
                    cmpTable = webService.GetKittingItem(itemNo, dbname, cmpName);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.AR.SearchInvoice.errMsg = ParseErrorEx(ex).ToString();
                }

                return cmpTable;
            });
        }

        /// <summary>
        /// Returns null on failure, with the text in SearchInvoice.errMsg.
        /// </summary>
        async Task<DataTable> IWSInterface.GetMiscellaneousItem(string currency, string lastItemNo, string cmpName, string sItem, string sDesc)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable resultTable = null;

                try
                {
                    resultTable = webService.GetMiscellaneousItem(currency, lastItemNo, cmpName, sItem, sDesc);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.AR.SearchInvoice.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultTable;
            });
        }

        /// <summary>
        /// Passes the caller's parameter table through unchanged. Returns null on failure.
        /// </summary>
        async Task<DataTable> IWSInterface.SearchSalesHistory(DataTable parameters, string cmpName)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable resultTable = null;

                try
                {
                    resultTable = webService.SearchSalesHistory(parameters, cmpName);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.AR.SearchInvoice.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultTable;
            });
        }

        /// <summary>
        /// Same parameter-table pattern as SearchSalesHistory.
        /// </summary>
        async Task<DataTable> IWSInterface.GetInvoiceSerialLot(DataTable parameters, string cmpName)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable resultTable = null;

                try
                {
                    resultTable = webService.GetInvoiceSerialLot(parameters, cmpName);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.AR.SearchInvoice.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultTable;
            });
        }

        /// <summary>
        /// Returns null on failure, with the parsed text in SearchInvoice.errMsg.
        /// </summary>
        async Task<string> IWSInterface.PrintSalesHistory(DataTable parameters, string cmpName)
        {
            return await Task.Run<string>(() =>
            {
                string result = null;

                try
                {
                    result = webService.PrintSalesHistory(parameters, cmpName);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.AR.SearchInvoice.errMsg = ParseErrorEx(ex).ToString();
                }

                return result;
            });
        }

        /// <summary>
        /// Same parameter-table pattern. Returns null on failure.
        /// </summary>
        async Task<DataTable> IWSInterface.GetSalesHistoryDropDown(DataTable parameters, string cmpName)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable resultTable = null;

                try
                {
                    resultTable = webService.GetSalesHistoryDropDown(parameters, cmpName);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.AR.SearchInvoice.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultTable;
            });
        }

        /// <summary>
        /// Adds the database ID to the parameter table call. Returns null on failure, with the text
        /// in SearchInvoice.errMsg.
        /// </summary>
        async Task<DataTable> IWSInterface.ItemEnquiry(DataTable parameters, string cmpName, string dbID)
        {
            return await Task.Run<DataTable>(() =>
            {
                DataTable resultTable = null;

                try
                {
                    resultTable = webService.ItemEnquiry(parameters, cmpName, dbID);
                }
                catch (Exception ex)
                {
                    SalesAnywhere.Views.AR.SearchInvoice.errMsg = ParseErrorEx(ex).ToString();
                }

                return resultTable;
            });
        }
    }
}
