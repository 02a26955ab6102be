/*
 * Holds the logged-in session state as static properties that read and write through one shared
 * `session` object, and wraps the WSInterface service calls used to list companies, log users in
 * and out, read settings and search items. Login runs through LoadUser, which checks the
 * credentials, registers the user with AddUser, stores the identity and the permission string, and
 * then loads payment codes, customizations and POS defaults. UpdateDetailPermission then turns the
 * permission string into boolean flags, and UpdateTrialPermission sets the four Trial flags. The
 * canLoad properties are derived from those flags. Every forwarding property reads through
 * `session`, so it must hold an object before any of them is used.
 */
using System;
using System.Threading.Tasks;
using System.Web.Services.Protocols;
using SalesAnywhere.Model.Class;
using System.Collections.Generic;
using System.Data;
using System.Collections.ObjectModel;


namespace SalesAnywhere.Model.Functional
{
    public static partial class WS
    {
        private static string crlf;

        /// <summary>
        /// Date pattern of a four-digit year, two-digit month and two-digit day with no separators.
        /// </summary>
        private const string SageDateFormat = "yyyyMMdd";

        /// <summary>
        /// Replacing this object changes what every forwarding property in this class returns,
        /// because they all read and write the same `session` field.
        /// </summary>
        public static SessionInfo Session
        {
            get
            {
                return session;
            }
            set
            {
                session = value;
            }
        }

        /// <summary>
        /// Set by LoadUser only after the password check passes, and set back to null by a
        /// successful RemoveUser.
        /// </summary>
        public static string currentUser
        {
            get { return session.currentUser; }
            set { session.currentUser = value; }
        }

        /// <summary>
        /// Holds the key returned by AddUser during login. RemoveUser takes a key as an argument
        /// and clears this property only when the service reports success.
        /// </summary>
        public static string currentUserKey
        {
            get { return session.currentUserKey; }
            set { session.currentUserKey = value; }
        }

        /// <summary>
        /// A string of tokens, each enclosed in pipes, which UpdateDetailPermission scans. For
        /// example "|OEORDAL|ARINVAL|" contains both "|OEORDAL|" and "|ARINVAL|", because
        /// neighbouring tokens share the pipe between them.
        /// </summary>
        public static string currentUserPermission
        {
            get { return session.currentUserPermission; }
            set { session.currentUserPermission = value; }
        }

        public static string currentDBID
        {
            get { return session.currentDBID; }
            set { session.currentDBID = value; }
        }

        public static string currentCompanyName
        {
            get { return session.currentCompanyName; }
            set { session.currentCompanyName = value; }
        }

        /// <summary>
        /// Filled during login from GetPaymCodes, with one entry per row in the payment code table.
        /// </summary>
        public static List<PaymCode> currentPaymCodeList
        {
            get { return session.currentPaymCodeList; }
            set { session.currentPaymCodeList = value; }
        }

        /// <summary>
        /// Filled during login by getCustomizations, after the auth header is set.
        /// </summary>
        public static List<string> customizations
        {
            get
            {
                return session.customizations;
            }
            set
            {
                session.customizations = value;
            }
        }

        /// <summary>
        /// Read from the first row of GetVariousSettingValue and trimmed. It becomes an empty
        /// string when that table has no rows.
        /// </summary>
        public static string defaultCustomerCode
        {
            get { return session.defaultCustomerCode; }
            set { session.defaultCustomerCode = value; }
        }

        /// <summary>
        /// The four defaultPOS flags are written only when the settings table has a row. With no
        /// row they keep whatever values they held before.
        /// </summary>
        public static bool defaultPOSQuot
        {
            get { return session.defaultPOSQuot; }
            set { session.defaultPOSQuot = value; }
        }

        public static bool defaultPOSOrder
        {
            get { return session.defaultPOSOrder; }
            set { session.defaultPOSOrder = value; }
        }

        public static bool defaultPOSShip
        {
            get { return session.defaultPOSShip; }
            set { session.defaultPOSShip = value; }
        }

        public static bool defaultPOSInv
        {
            get { return session.defaultPOSInv; }
            set { session.defaultPOSInv = value; }
        }

        /// <summary>
        /// True only when the isAutoCreatInv column, trimmed and upper-cased, reads TRUE. Any other
        /// text, or no settings row at all, gives false.
        /// </summary>
        public static bool isAutoCreateInvoice
        {
            get { return session.isAutoCreateInvoice; }
            set { session.isAutoCreateInvoice = value; }
        }

        //Trial Mode
        public static bool trialPermission
        {
            // Filled by IsTrial. When it is false, UpdateTrialPermission sets all four Trial flags
            // to true without calling the service.
            get { return session.trialPermission; }
            set { session.trialPermission = value; }
        }

        /// <summary>
        /// Written by UpdateTrialPermission from the row whose transaction is "ARInv". TrialARRec,
        /// TrialOEPost and TrialOERec follow the same pattern, reading the "ARpaym", "OEOrder" and
        /// "OEPaym" rows.
        /// </summary>
        public static bool TrialARPost
        {
            get { return session.TrialARPost; }
            set { session.TrialARPost = value; }
        }

        public static bool TrialARRec
        {
            get { return session.TrialARRec; }
            set { session.TrialARRec = value; }
        }

        public static bool TrialOEPost
        {
            get { return session.TrialOEPost; }
            set { session.TrialOEPost = value; }
        }

        public static bool TrialOERec
        {
            get { return session.TrialOERec; }
            set { session.TrialOERec = value; }
        }

        //Permission part

        public static bool ARINVAL
        {
            // From here on, each flag is set by UpdateDetailPermission. It is true exactly when
            // the permission string contains the flag's own name enclosed in pipes.
            get { return session.ARINVAL; }
            set { session.ARINVAL = value; }
        }

        public static bool ARPAYMAL
        {
            get { return session.ARPAYMAL; }
            set { session.ARPAYMAL = value; }
        }

        public static bool ARINVINQ
        {
            get { return session.ARINVINQ; }
            set { session.ARINVINQ = value; }
        }

        public static bool ARTOTINQ
        {
            get { return session.ARTOTINQ; }
            set { session.ARTOTINQ = value; }
        }

        public static bool OEORDAL
        {
            get { return session.OEORDAL; }
            set { session.OEORDAL = value; }
        }

        public static bool OESHIPAL
        {
            get { return session.OESHIPAL; }
            set { session.OESHIPAL = value; }
        }

        public static bool OEINVAL
        {
            get { return session.OEINVAL; }
            set { session.OEINVAL = value; }
        }

        public static bool OEPAYMAL
        {
            get { return session.OEPAYMAL; }
            set { session.OEPAYMAL = value; }
        }

        public static bool OEORDINQ
        {
            get { return session.OEORDINQ; }
            set { session.OEORDINQ = value; }
        }

        public static bool OETOTINQ
        {
            get { return session.OETOTINQ; }
            set { session.OETOTINQ = value; }
        }

        public static bool OEALLUSER
        {
            get { return session.OEALLUSER; }
            set { session.OEALLUSER = value; }
        }

        public static bool OEPXEDIT
        {
            get { return session.OEPXEDIT; }
            set { session.OEPXEDIT = value; }
        }

        public static bool ARPXEDIT
        {
            get { return session.ARPXEDIT; }
            set { session.ARPXEDIT = value; }
        }

        public static bool OEPOORD
        {
            get { return session.OEPOORD; }
            set { session.OEPOORD = value; }
        }

        public static bool OEQUOT
        {
            get { return session.OEQUOT; }
            set { session.OEQUOT = value; }
        }

        public static bool REQSIGN
        {
            get { return session.REQSIGN; }
            set { session.REQSIGN = value; }
        }

        public static bool OEDUNN
        {
            get { return session.OEDUNN; }
            set { session.OEDUNN = value; }
        }

        public static bool PXINSTALLED
        {
            get { return session.PXINSTALLED; }
            set { session.PXINSTALLED = value; }
        }

        public static bool ICALLOWFRACQTY
        {
            get { return session.ICALLOWFRACQTY; }
            set { session.ICALLOWFRACQTY = value; }
        }

        public static bool SHOWIMAGE
        {
            get { return session.SHOWIMAGE; }
            set { session.SHOWIMAGE = value; }
        }

        public static bool CHGPRICE
        {
            get { return session.CHGPRICE; }
            set { session.CHGPRICE = value; }
        }

        public static bool OENOCONST
        {
            get { return session.OENOCONST; }
            set { session.OENOCONST = value; }
        }

        public static bool OEDOCDIST
        {
            get { return session.OEDOCDIST; }
            set { session.OEDOCDIST = value; }
        }

        public static bool OEITLDIST
        {
            get { return session.OEITLDIST; }
            set { session.OEITLDIST = value; }
        }

        /// <summary>
        /// At login this is read from MaxDocDisPer when Utility.currentVersion is at or above
        /// minVerforPriceDiscountSecuritySplit. Otherwise it is set to 100.
        /// </summary>
        public static double OEDOCDISTM
        {
            get { return session.OEDOCDISTM; }
            set { session.OEDOCDISTM = value; }
        }

        /// <summary>
        /// Set the same way as OEDOCDISTM, but read from the MaxLineDisPer column.
        /// </summary>
        public static double OEITLDISTM
        {
            get { return session.OEITLDISTM; }
            set { session.OEITLDISTM = value; }
        }


        //load mark
        public static bool canLoadQUOT
        {
            // True if any one of the five flags is set. Example: a permission string holding only
            // "|OEORDAL|" makes canLoadQUOT and canLoadOrder true, but canLoadShip and canLoadInv
            // false, because OEORDAL is not in their lists.
            get
            {
                return ((OEQUOT || OEQUOTV || OEQUOTD || OEORDAL || OEPOORD));
            }
        }

        public static bool canLoadOrder
        {
            // OEORDAL and OEPOORD also appear in canLoadQUOT, so a user holding either one passes
            // both checks.
            get
            {
                return ((OEORDAL || OEPOORD || OEORDV || OESHIPAL || OEPAYMAL));
            }
        }

        public static bool canLoadShip
        {
            // Accepts OEINVAL and OEPAYMAL as well as the two ship flags, so a user allowed to
            // invoice can also load shipments.
            get
            {
                return ((OESHIPAL || OESHIPV || OEINVAL || OEPAYMAL));
            }
        }

        public static bool canLoadInv
        {
            // OEPAYMAL appears in the order, ship and invoice checks. A user with only that token
            // can load those three but not quotes.
            get
            {
                return ((OEINVAL || OEINVV || OEPAYMAL));
            }
        }

        /// <summary>
        /// The flags below are filled by UpdateDetailPermission like those above. They also feed
        /// canLoadQUOT through canLoadInv.
        /// </summary>
        public static bool SALCQTYORD
        {
            get { return session.SALCQTYORD; }
            set { session.SALCQTYORD = value; }
        }

        public static bool LALCQTYORD
        {
            get { return session.LALCQTYORD; }
            set { session.LALCQTYORD = value; }
        }

        public static bool SALESHIST
        {
            get { return session.SALESHIST; }
            set { session.SALESHIST = value; }
        }

        public static bool ADDCUST
        {
            get { return session.ADDCUST; }
            set { session.ADDCUST = value; }
        }

        public static bool VCREDSTAT
        {
            get { return session.VCREDSTAT; }
            set { session.VCREDSTAT = value; }
        }

        public static bool VCUSTDOC
        {
            get { return session.VCUSTDOC; }
            set { session.VCUSTDOC = value; }
        }

        public static bool PHONEFMTED
        {
            get { return session.PHONEFMTED; }
            set { session.PHONEFMTED = value; }
        }

        // Lot quantity model: with "1" a restored lot takes what the line still needs, otherwise
        // what the line held. No setting fills it.
        public static string lotQtyModel;

        public static bool OEQUOTV
        {
            get { return session.OEQUOTV; }
            set { session.OEQUOTV = value; }
        }

        public static bool OEQUOTD
        {
            get { return session.OEQUOTD; }
            set { session.OEQUOTD = value; }
        }

        public static bool OEORDV
        {
            get { return session.OEORDV; }
            set { session.OEORDV = value; }
        }

        public static bool OESHIPV
        {
            get { return session.OESHIPV; }
            set { session.OESHIPV = value; }
        }

        public static bool OEINVV
        {
            get { return session.OEINVV; }
            set { session.OEINVV = value; }
        }

        public static bool EDITCUST
        {
            get { return session.EDITCUST; }
            set { session.EDITCUST = value; }
        }

        public static bool OEORDCOM
        {
            get { return session.OEORDCOM; }
            set { session.OEORDCOM = value; }
        }

        /// <summary>
        /// Updated at login only when the user table has a LocsQtySumBy column. Otherwise it keeps
        /// its earlier value.
        /// </summary>
        public static int LocsQtySumBy
        {
            get { return session.LocsQtySumBy; }
            set { session.LocsQtySumBy = value; }
        }

        /// <summary>
        /// Marks the server version as not yet fetched and sets it back to VersionUnknown.
        /// </summary>
        static void ResetServerVersion()
        {
            gotServerVersion = false;
            serverVersion = VersionUnknown;

        }

        /// <summary>
        /// Recreates the service interface first, then clears the cached HTTPS and version state.
        /// UpdateConnection follows the same order.
        /// </summary>
        public static void NewWS()
        {
            WSInterface.NewWS();
            ResetServerIsHttps();
            ResetServerVersion();
        }


        /// <summary>
        /// LoadUser calls WSInterface.SetAuthHeader directly once the session identity has been
        /// stored. This wrapper does the same for other callers.
        /// </summary>
        public static void SetAuthHeader()
        {
            WSInterface.SetAuthHeader();
        }


        /// <summary>
        /// Same reset sequence as NewWS, but it updates the existing interface instead of creating
        /// a new one.
        /// </summary>
        public static void UpdateConnection()
        {
            WSInterface.UpdateConnection();
            ResetServerIsHttps();
            ResetServerVersion();
        }

        /// <summary>
        /// Builds one Company per row, in row order, from the LTDNAME and LTDDESC columns, without
        /// trimming. Any exception is rethrown, so the caller never gets a partial list.
        /// </summary>
        public static async Task<List<Company>> getCmpList()
        {
            List<Company> cmpList = new List<Company>();

            try
            {

                DataTable data = await WSInterface.GetCmpList();
                foreach (DataRow row in data.Rows)
                {
                    string cmpName = row["LTDNAME"].ToString();
                    string cmpDesc = row["LTDDESC"].ToString();
                    cmpList.Add(new Company(cmpName, cmpDesc));
                }
            }
            catch (SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return cmpList;
        }

        /// <summary>
        /// Returns whatever the service gives, which may be null. Exceptions are rethrown to the
        /// caller.
        /// </summary>
        public static async Task<string> GetDBID(string cmpName)
        {
            string dbID = null;
            try
            {
                dbID = await WSInterface.GetDBID(cmpName);
            }
            catch (SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
            return (dbID);
        }

        /// <summary>
        /// Result codes: 0 means the password passed and the session was filled. 1 means the user
        /// already exists without a key. 2 means the licence is full. 3 means no user row came
        /// back. -1 means a row came back but CorPass was not true, in which case no session field
        /// is changed.
        /// </summary>
        public static async Task<int> LoadUser(string dbID, string cmpName, string userId, string userPW)
        {
            int result = -1;
            DataTable checkUser = null;

            try
            {
                // The user id and password are upper-cased for this check, while AddUser below
                // receives them as typed.
                checkUser = await WSInterface.LoadUser(userId.ToUpper(), cmpName, dbID, userPW.ToUpper());
            }
            catch (SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            // The existing-user check runs before the licence check. A user already registered
            // without a key therefore gets 1 even when the licence is full.
            if (checkUser != null)
            {
                if (await IsUserExistWithNoKey(userId))
                {
                    result = 1; //user already exists, ask if override existing one
                    return result;
                }
                if (await IsFull() == 1)
                {
                    result = 2; //license full
                    return result;
                }
            }
            // An empty result table means the user was not found, so the method returns 3 before
            // any row is read.
            if (checkUser.Rows.Count < 1)
            {
                result = 3;
                return result;
            }

            DataRow drUser = checkUser.Rows[0];
            // Equals(true) matches only a boxed boolean true. A string "True" or DBNull in CorPass
            // fails the check and returns -1.
            if (drUser["CorPass"].Equals(true))
            {
                result = 0;
                // The key is stored before the other identity fields. If AddUser throws, nothing
                // else is set and the exception goes to the caller.
                currentUserKey = await AddUser(userId, cmpName, dbID, userPW);

                currentUser = userId;
                currentUserPermission = drUser["Permission"].ToString();
                // Example: when currentVersion is below minVerforPriceDiscountSecuritySplit, both
                // maximums become 100 and the MaxDocDisPer and MaxLineDisPer columns are not read.
                if (Utility.CompareWebServiceVer(Utility.currentVersion, minVerforPriceDiscountSecuritySplit) >= 0)
                {
                    OEDOCDISTM = Convert.ToDouble(drUser["MaxDocDisPer"]);
                    OEITLDISTM = Convert.ToDouble(drUser["MaxLineDisPer"]);
                }
                else
                {
                    OEDOCDISTM = 100;
                    OEITLDISTM = 100;
                }

				//older server databases may not have the LocsQtySumBy column yet
				if (checkUser.Columns.Contains("LocsQtySumBy"))
				{
					LocsQtySumBy = Convert.ToInt32(drUser["LocsQtySumBy"]);
				}

				// The company name is stored trimmed. GetPaymCodes and GetVariousSettingValue get
				// cmpName as passed, while UpdateTrialPermission and isICFracQty get the trimmed
				// value.
				currentCompanyName = cmpName.Trim();
                currentDBID = dbID;

                // Runs after the user key, user, permission string, company name and database id
                // are stored, and before the settings calls that follow.
                WSInterface.SetAuthHeader();

                currentPaymCodeList = await GetPaymCodes(cmpName);
				//load customization
				customizations = await getCustomizations();

                // Only the first row of the settings table is used. Any further rows are ignored.
                DataTable defaultPOS = await GetVariousSettingValue(cmpName);
                if (defaultPOS.Rows.Count > 0)
                {
                    defaultCustomerCode = defaultPOS.Rows[0]["defaultPOSCustomer"].ToString().Trim();
                    defaultPOSQuot = Convert.ToBoolean(defaultPOS.Rows[0]["DEFPOSQ"]);
                    defaultPOSOrder = Convert.ToBoolean(defaultPOS.Rows[0]["DEFPOSO"]);
                    defaultPOSShip = Convert.ToBoolean(defaultPOS.Rows[0]["DEFPOSS"]);
                    defaultPOSInv = Convert.ToBoolean(defaultPOS.Rows[0]["DEFPOSI"]);
                    // The value is compared as text after trimming and upper-casing, so " true "
                    // and "True" both count.
                    if (defaultPOS.Rows[0]["isAutoCreatInv"].ToString().Trim().ToUpper() == "TRUE")
                        isAutoCreateInvoice = true;
                    else
                        isAutoCreateInvoice = false;
                }
                else
                {
                    // Only the customer code and the auto-invoice flag are reset here. The four
                    // defaultPOS flags keep their previous values.
                    defaultCustomerCode = string.Empty;
                    isAutoCreateInvoice = false;
                }

                // UpdateTrialPermission is async void and is not awaited. When a trial lookup is
                // needed, the Trial flags may still be filling after LoadUser returns.
                UpdateTrialPermission(currentCompanyName);
                // Needs currentUserPermission, which is set above. If this ran earlier, it would
                // parse the previous user's string.
                UpdateDetailPermission();

                // On older servers both discount flags copy OEPXEDIT. This overrides the values
                // just parsed from the |OEDOCDIST| and |OEITLDIST| tokens.
                if (Utility.CompareWebServiceVer(Utility.currentVersion, minVerforPriceDiscountSecuritySplit) < 0) // don't support discount permission check if prior to version x.x.x.x
                {
                    OEDOCDIST = OEPXEDIT;
                    OEITLDIST = OEPXEDIT;
                }

                // Replaces the ICALLOWFRACQTY value that UpdateDetailPermission took from the
                // permission string with the answer from isICFracQty.
                ICALLOWFRACQTY = await isICFracQty(currentCompanyName);
            }
            return result;
        }

        /// <summary>
        /// True when the service returns a non-empty id. Both null and an empty string give false.
        /// </summary>
        public static async Task<bool> IsUserExistWithNoKey(string userId)
        {
            string matchID = null;
            try
            {
                matchID = await WSInterface.IsUserExistWithNoKey(userId);
                return !String.IsNullOrEmpty(matchID);
            }
            catch (SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// A non-SOAP exception that has two levels of inner exceptions is replaced by the
        /// second-level inner exception. Example: an outer exception wrapping A, which wraps B,
        /// rethrows B. With fewer levels, the original exception is rethrown by `throw;`.
        /// </summary>
        public static async Task<bool> IsUserExist(string id, string key, string cmpName)
        {
            try
            {
                string userId = await WSInterface.IsUserExist(id, key, cmpName);
                return !(String.IsNullOrEmpty(userId));
            }
            catch (SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                if (e is Exception && e.InnerException != null && e.InnerException.InnerException != null)
                    throw e.InnerException.InnerException;
                throw;
            }
        }

        /// <summary>
        /// Returns 1 when the service reports the licence as full and 0 otherwise. LoadUser
        /// compares the result with 1.
        /// </summary>
        public static async Task<int> IsFull()
        {
            try
            {
                if (await WSInterface.IsFull())
                    return 1;
            }
            catch (SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
            return 0;
        }

        /// <summary>
        /// Returns the key from the service, which LoadUser stores as currentUserKey.
        /// </summary>
        public static async Task<string> AddUser(string userId, string cmpName, string dbName, string strPW)
        {

            try
            {
                return (await WSInterface.AddUser(userId, cmpName, dbName, strPW));
            }
            catch (SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

        }


        /// <summary>
        /// Reads through GetofflineOrOnlineData rather than WSInterface. Each row's PaymCode and
        /// PaymType are copied untrimmed, and an empty table gives an empty list.
        /// </summary>
        public static async Task<List<PaymCode>> GetPaymCodes(string cmpName)
        {
            List<PaymCode> resultList = new List<PaymCode>();

            try
            {
                DataTable dt = await GetofflineOrOnlineData.GetPaymCodes(cmpName);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        PaymCode item = new PaymCode();
                        item.paymCode = row["PaymCode"].ToString();
                        item.paymType = row["PaymType"].ToString();
                        resultList.Add(item);
                    }
                }
            }
            catch (SoapException e)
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
        /// When trialPermission is false, all four flags become true. Otherwise each row names one
        /// flag in its transaction column, and unknown names are skipped. A flag with no matching
        /// row keeps its previous value. The allow column goes through bool.Parse, so any text
        /// other than true or false in some letter case throws FormatException.
        /// </summary>
        public static async void UpdateTrialPermission(string cmpName)
        {
            if (!trialPermission)
            {
                TrialARPost = true;
                TrialARRec = true;
                TrialOEPost = true;
                TrialOERec = true;
            }
            else
            {
                try
                {
                    DataTable dtPermit = await WSInterface.TrialPermission(cmpName);
                    foreach (DataRow row in dtPermit.Rows)
                    {
                        switch (row["transaction"].ToString())
                        {
                            case "ARInv":
                                TrialARPost = bool.Parse(row["allow"].ToString());
                                break;
                            case "ARpaym":
                                TrialARRec = bool.Parse(row["allow"].ToString());
                                break;
                            case "OEOrder":
                                TrialOEPost = bool.Parse(row["allow"].ToString());
                                break;
                            case "OEPaym":
                                TrialOERec = bool.Parse(row["allow"].ToString());
                                break;
                            default:
                                break;
                        }
                    }

                    return; //everything went well
                }
                catch (SoapException e)
                {
                    throw e;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Each check asks whether removing "|TOKEN|" changes the string, which is the same as
        /// asking whether the string contains it. The surrounding pipes make the match exact.
        /// Example: "|OEQUOTV|" sets OEQUOTV but not OEQUOT, because "|OEQUOT|" needs a pipe right
        /// after the T. A null permission string throws at the first Replace.
        /// </summary>
        public static void UpdateDetailPermission()
        {
            string currentPermission = currentUserPermission;

            //AR part
            if (currentPermission.Replace("|ARINVAL|", "").Equals(currentPermission))
            {
                ARINVAL = false;
            }
            else
            {
                ARINVAL = true;
            }

            if (currentPermission.Replace("|ARPAYMAL|", "") == currentPermission)
            {
                ARPAYMAL = false;
            }
            else
            {
                ARPAYMAL = true;
            }

            if (currentPermission.Replace("|ARINVINQ|", "") == currentPermission)
            {
                ARINVINQ = false;
            }
            else
            {
                ARINVINQ = true;
            }

            if (currentPermission.Replace("|ARTOTINQ|", "") == currentPermission)
            {
                ARTOTINQ = false;
            }
            else
            {
                ARTOTINQ = true;
            }

            //OE part 
            if (currentPermission.Replace("|OEORDAL|", "") == currentPermission)
            {
                OEORDAL = false;
            }
            else
            {
                OEORDAL = true;
            }

            if (currentPermission.Replace("|OESHIPAL|", "") == currentPermission)
            {
                OESHIPAL = false;
            }
            else
            {
                OESHIPAL = true;
            }

            if (currentPermission.Replace("|OEINVAL|", "") == currentPermission)
            {
                OEINVAL = false;
            }
            else
            {
                OEINVAL = true;
            }

            if (currentPermission.Replace("|OEPAYMAL|", "") == currentPermission)
            {
                OEPAYMAL = false;
            }
            else
            {
                OEPAYMAL = true;
            }

            if (currentPermission.Replace("|OEORDINQ|", "") == currentPermission)
            {
                OEORDINQ = false;
            }
            else
            {
                OEORDINQ = true;
            }

            if (currentPermission.Replace("|OETOTINQ|", "") == currentPermission)
            {
                OETOTINQ = false;
            }
            else
            {
                OETOTINQ = true;
            }

            if (currentPermission.Replace("|OEALLUSER|", "") == currentPermission)
            {
                OEALLUSER = false;
            }
            else
            {
                OEALLUSER = true;
            }

            if (currentPermission.Replace("|OEPXEDIT|", "") == currentPermission)
            {
                OEPXEDIT = false;
            }
            else
            {
                OEPXEDIT = true;
            }

            if (currentPermission.Replace("|ARPXEDIT|", "") == currentPermission)
            {
                ARPXEDIT = false;
            }
            else
            {
                ARPXEDIT = true;
            }

            if (currentPermission.Replace("|OEQUOT|", "") == currentPermission)
            {
                OEQUOT = false;
            }
            else
            {
                OEQUOT = true;
            }

            if (currentPermission.Replace("|OEDUNN|", "") == currentPermission)
            {
                OEDUNN = false;
            }
            else
            {
                OEDUNN = true;
            }

            if (currentPermission.Replace("|REQSIGN|", "") == currentPermission)
            {
                REQSIGN = false;
            }
            else
            {
                REQSIGN = true;
            }

            if (currentPermission.Replace("|PXINSTALLED|", "") == currentPermission)
            {
                PXINSTALLED = false;
            }
            else
            {
                PXINSTALLED = true;
            }

            if (currentPermission.Replace("|ICALLOWFRACQTY|", "") == currentPermission)
                ICALLOWFRACQTY = false;
            else
                ICALLOWFRACQTY = true;

            if (currentPermission.Replace("|SHOWIMAGE|", "") == currentPermission)
                SHOWIMAGE = false;
            else
                SHOWIMAGE = true;

            if (currentPermission.Replace("|OEPOORD|", "") == currentPermission)
                OEPOORD = false;
            else
                OEPOORD = true;

            if (currentPermission.Replace("|CHGPRICE|", "") == currentPermission)
                CHGPRICE = false;
            else
                CHGPRICE = true;

            if (currentPermission.Replace("|OENOCONST|", "") == currentPermission)
                OENOCONST = false;
            else
                OENOCONST = true;

            if (currentPermission.Replace("|OEDOCDIST|", "") == currentPermission)
                OEDOCDIST = false;
            else
                OEDOCDIST = true;

            if (currentPermission.Replace("|OEITLDIST|", "") == currentPermission)
                OEITLDIST = false;
            else
                OEITLDIST = true;

            if (currentPermission.Replace("|SALCQTYORD|", "") == currentPermission)
                SALCQTYORD = false;
            else
                SALCQTYORD = true;

            if (currentPermission.Replace("|LALCQTYORD|", "") == currentPermission)
                LALCQTYORD = false;
            else
                LALCQTYORD = true;

            if (currentPermission.Replace("|SALESHIST|", "") == currentPermission)
                SALESHIST = false;
            else
                SALESHIST = true;

            if (currentPermission.Replace("|ADDCUST|", "") == currentPermission)
                ADDCUST = false;
            else
                ADDCUST = true;

            if (currentPermission.Replace("|VCREDSTAT|", "") == currentPermission)
                VCREDSTAT = false;
            else
                VCREDSTAT = true;

            if (currentPermission.Replace("|VCUSTDOC|", "") == currentPermission)
                VCUSTDOC = false;
            else
                VCUSTDOC = true;

            if (currentPermission.Replace("|PHONEFMTED|", "") == currentPermission)
                PHONEFMTED = false;
            else
                PHONEFMTED = true;

            if (currentPermission.Replace("|OEQUOTV|", "") == currentPermission)
                OEQUOTV = false;
            else
                OEQUOTV = true;

            if (currentPermission.Replace("|OEQUOTD|", "") == currentPermission)
                OEQUOTD = false;
            else
                OEQUOTD = true;

            if (currentPermission.Replace("|OEORDV|", "") == currentPermission)
                OEORDV = false;
            else
                OEORDV = true;

            if (currentPermission.Replace("|OESHIPV|", "") == currentPermission)
                OESHIPV = false;
            else
                OESHIPV = true;

            if (currentPermission.Replace("|OEINVV|", "") == currentPermission)
                OEINVV = false;
            else
                OEINVV = true;

            if (currentPermission.Replace("|EDITCUST|", "") == currentPermission)
                EDITCUST = false;
            else
                EDITCUST = true;

            // The |OEORDCOM| token is read only when Utility.currentVersion is at least 6.9.0.1.
            // On older versions the flag is true whatever the string contains.
            if (Utility.CompareWebServiceVer(Utility.currentVersion, "6.9.0.1") >= 0)
            {
                if (currentPermission.Replace("|OEORDCOM|", "") == currentPermission)
                    OEORDCOM = false;
                else
                    OEORDCOM = true;
            }
            else
                OEORDCOM = true;

        }

        /// <summary>
        /// Stores the answer in trialPermission, which UpdateTrialPermission reads during LoadUser.
        /// This has to run before login for the trial rows to be fetched.
        /// </summary>
        public static async Task<bool> IsTrial()
        {
            try
            {
                //check if trial version or not
                trialPermission = await WSInterface.IsTrial();
            }
            catch (SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return trialPermission;
        }

        /// <summary>
        /// Returns the service's answer. The initial true is replaced on success, and on failure
        /// the exception propagates, so that initial value is never returned.
        /// </summary>
        public static async Task<bool> CheckIfExpired()
        {
            bool result = true;

            try
            {
                result = await WSInterface.CheckIfExpired();
            }
            catch (SoapException e)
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
        /// Has no exception handling and changes no session fields. It only passes on the service's
        /// answer.
        /// </summary>
        public static async Task<bool> RemoveUserWithNoKey(string userId)
        {
            bool result = false;
            result = await WSInterface.RemoveUserWithNoKey(userId);
            return result;
        }

        /// <summary>
        /// When the service returns true, this clears the five identity fields and the OEItems and
        /// ARItems lists. Permission flags, payment codes and customizations keep their values. A
        /// false answer changes nothing.
        /// </summary>
        public static async Task<bool> RemoveUser(string userId, string key)
        {
            bool result = false;
            try
            {
                result = await WSInterface.RemoveUser(userId, key);
                if (result == true)
                {
                    currentUser = null;
                    currentUserPermission = null;
                    currentCompanyName = null;
                    currentDBID = null;
                    currentUserKey = null;
                    ResetItems();
                    return result;
                }
            }
            catch (SoapException e)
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
        /// Drops both item lists so that items loaded under the removed user are not kept.
        /// </summary>
        private static void ResetItems()
        {
            OEItems = null;
            ARItems = null;
        }

        /* Search Functions */

        public static async Task<DataTable> SearchFunc(string searchTable, List<string> list_Column, string[] resultMap, List<string> list_ResultColumn, string cmpName)
        {
            // The empty table is replaced by the service result. Exceptions are unwrapped the same
            // way as in IsUserExist.
            DataTable dt = new DataTable();
            try
            {
                dt = await WSInterface.SearchFunc(searchTable, list_Column, resultMap, list_ResultColumn, cmpName);
            }
            catch (SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                if (e.InnerException != null && e.InnerException.InnerException != null)
                    throw e.InnerException.InnerException;
                throw;
            }
            return dt;
        }

        public static async Task<DataTable> SearchFuncWithCond(string searchTable, List<string> list_column, string[] resultMap, List<string> list_ResultColumn, string adCondition, string crossView, string cmpName)
        {
            // Same as SearchFunc with an extra condition and crossView passed through. Non-SOAP
            // exceptions are rethrown without being unwrapped.
            DataTable dt = new DataTable();
            try
            {
                dt = await WSInterface.SearchFuncWithCond(searchTable, list_column, resultMap, list_ResultColumn, adCondition, crossView, cmpName);
            }
            catch (SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt;
        }

        public static async Task<DataTable> GetItemInfoAndImage2(
            string custId,
            string lastItemNo,
            string cmpName,
            int sortType,
            string sItem,
            string sDesc,
            Boolean isOE)
        {
            // Passes every argument straight through and returns the service table. Exceptions are
            // rethrown unchanged.
            DataTable dt = new DataTable();
            try
            {
                dt = await WSInterface.GetItemInfoAndImage2(
                    custId, lastItemNo, cmpName, sortType, sItem, sDesc, isOE
                    );
            }
            catch (SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt;
        }

        public static async Task<DataTable> GetItemInfoAndImagewithUomCcy(
            string custId,
            string lastItemNo,
            string cmpName,
            int sortType,
            string sItem,
            string sDesc,
            Boolean isOE,
            string location,
            string itemGroup,
            string dbName)
        {
            // Like GetItemInfoAndImage2, with location, itemGroup and dbName also sent to the
            // service.
            DataTable dt = new DataTable();
            try
            {
                dt = await WSInterface.GetItemInfoAndImagewithUomCcy(custId, lastItemNo, cmpName, sortType, sItem, sDesc, isOE, location, itemGroup, dbName);
            }
            catch (SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt;
        }

        public static async Task<DataTable> GetItemInfoAndImageInGroup(
            string custId,
            string lastItemNo,
            string cmpName,
            int sortType,
            string sItem,
            string sDesc,
            Boolean isOE,
            string itemGroup)
        {
            // Like GetItemInfoAndImage2, with the results limited to itemGroup by the service
            // call.
            DataTable dt = new DataTable();
            try
            {
                dt = await WSInterface.GetItemInfoAndImageInGroup(
                    custId, lastItemNo, cmpName, sortType, sItem, sDesc, isOE, itemGroup
                    );
            }
            catch (SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt;
        }

        public static async Task<DataTable> GetItemGroupsAndImage(
                   string custId,
                   string cmpName
                   )
        {
            // Needs only the customer id and company name. It returns the service table as given.
            DataTable dt = new DataTable();
            try
            {
                dt = await WSInterface.GetItemGroupsAndImage(
                    custId, cmpName
                    );
            }
            catch (SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt;
        }

        public static async Task<ObservableCollection<string>> LoadAllPhyLoc(string dbID)
        {
            // Each location string is trimmed. A null array from the service gives an empty
            // collection rather than null.
            var locationCollection = new ObservableCollection<string>();

            try
            {
                string[] locationStringArray = await WSInterface.LoadAllPhyLoc(dbID);
                if (locationStringArray != null)
                {
                    foreach (string location in locationStringArray)
                    {
                        locationCollection.Add(location.Trim());
                    }
                }

            }
            catch (SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
            return (locationCollection);
        }

        public static async Task<List<ShipVia>> LoadAllShipVia(string dbID)
        {
            // Reads through GetofflineOrOnlineData. A null table gives an empty list, and each
            // row's Code and Name are trimmed before a ShipVia is built.
            List<ShipVia> resultList = new List<ShipVia>();
            try
            {
                DataTable data = await GetofflineOrOnlineData.LoadAllShipVia(dbID);
                if (data != null)
                {
                    for (int i = 0; i < data.Rows.Count; i++)
                    {
                        var viaRow = data.Rows[i];
                        ShipVia shipVia = new ShipVia(viaRow["Code"].ToString().Trim(), viaRow["Name"].ToString().Trim());
                        resultList.Add(shipVia);
                    }
                }

            }
            catch (SoapException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
            return (resultList);
        }
    }
}
