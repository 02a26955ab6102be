/*
 * Stores app settings as typed values in the Xamarin.Forms Application.Current.Properties
 * dictionary. Private helpers read, write and remove entries, and every write starts
 * SavePropertiesAsync without awaiting it. Public Check methods report only whether a key exists,
 * Get methods turn missing or null entries into defaults, and Update methods write. Booleans are
 * stored as the text from bool.ToString() and read back by comparing with true.ToString().
 * Integers are stored boxed, and SessionInfo is stored as JSON text.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

using Newtonsoft.Json;

using Json.Net;
using Xamarin.Essentials;
using MonkeyCache;

namespace SalesAnywhere.Model.Functional
{
    public class PropertyHelper
    {

        /// <summary>
        /// Keys into the shared Properties dictionary; each key must be written and read through
        /// matching helpers, since strings and ints are stored differently.
        /// </summary>
        private const string keyLanguage = "language";
        private const string keyPromptTaxAlert = "promptTaxAlert";
        private const string keyBluetoothPrinter = "bluetoothPrinter";
        private const string keyUsePrinterWithoutAsking = "usePrinterWithoutAsking";

        private const string keyWifiPrinterIP = "wifiPrinterIP";
        private const string keyWifiPrinterPort = "wifiPrinterPort";
        private const string keySelectPrinterConnection = "selectPrinterConnection";

        private const string keyAutoCalcTax = "autoCalcTax";

        /// <summary>
        /// A missing key, a null value and a stored empty string all return string.Empty, so
        /// callers cannot tell them apart; non-string values come back through ToString.
        /// </summary>
        private static string GetString(string key)
        {
            string value = string.Empty;

            if (Application.Current.Properties.ContainsKey(key))
            {
                if (Application.Current.Properties[key] == null)
                {
                    value = string.Empty;
                }
                else
                {
                    value = Application.Current.Properties[key].ToString();
                }
            }

            return value;
        }

        private static void SetString(string key, string value)
        {
            Application.Current.Properties[key] = value;
            // The save task is not awaited, so the value is in memory at once but may not yet be
            // persisted when the method returns.
            Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Returns the stored value only when it is a boxed int; a missing key, null or any other
        /// type gives 0. Example: a string such as the Wi-Fi port read through here would give 0.
        /// </summary>
        private static int GetInt(string key)
        {
            int value = 0;

            if (Application.Current.Properties.ContainsKey(key))
            {
                object value2 = Application.Current.Properties[key];

                if (value2 != null)
                {
                    if (value2.GetType().Equals(typeof(int)))
                    {
                        value = Int32.Parse(value2.ToString());
                    }
                }
            }

            return value;
        }

        private static void SetInt(string key, int value)
        {
            Application.Current.Properties[key] = value;
            Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Stores the text True or False, the same form that SetString(key, b.ToString()) writes,
        /// so both kinds of setter agree with the readers that compare against true.ToString().
        /// </summary>
        private static void SetBool(string key, bool value)
        {
            Application.Current.Properties[key] = value.ToString();
            Application.Current.SavePropertiesAsync();
        }

        private static bool KeyExists(string key)
        {
            return Application.Current.Properties.ContainsKey(key);
        }

        /// <summary>
        /// The save runs even when the key was absent.
        /// </summary>
        private static void RemoveKey(string key)
        {
            if (KeyExists(key))
            {
                Application.Current.Properties.Remove(key);
            }

            Application.Current.SavePropertiesAsync();
        }

        #region Update Connection Properties
        static string keyIp = "ip";
        static string keyPort = "port";

        static string keyCompany = "company";

        static string keySaleAnywhereUser = "salesanywhereuser";
        static string keyDefaultLocation = "defaultLocation";

        static string keySessionInfo = "sessionInfo";

        static string keyIsTrial = "isTrial";
        static string keyLicensedTo = "licensedTo";

        static string keyIsHttps = "isHttps";
        static string keyIsEnableOffline = "isEnableOffline";

        static string keyIsDirectToPosPage = "isDirectToPosPage";

        /// <summary>
        /// Writes three keys with three separate unawaited saves; the port is stored as an int for
        /// GetInt, while isHttps is stored as text through SetBool.
        /// </summary>
        public static void UpdateConnectionProperties(string ipAddress, int port, bool isHttps)
        {
            SetString(keyIp, ipAddress);
            SetInt(keyPort, port);
            SetBool(keyIsHttps, isHttps);
        }
        #endregion


        #region Company Company
        public static void UpdateCompanyProperties(string cmpName)
        {
            SetString(keyCompany, cmpName);
        }

        public static void UpdateSaleAnywhereUserProperties(string userID)
        {
            SetString(keySaleAnywhereUser, userID);
        }

        public static void UpdateDefaultLocationProperties(string location)
        {
            SetString(keyDefaultLocation, location);
        }
        #endregion

        #region Check and Get Connection Properties
        /// <summary>
        /// Presence check only: a key stored with a null or empty value still counts as present,
        /// while GetIpProperties would return an empty string for it.
        /// </summary>
        public static bool CheckIpProperties()
        {
            return KeyExists(keyIp);
        }


        public static bool CheckPortProperties()
        {
            return KeyExists(keyPort);
        }


        #endregion

        #region Check and Get Company Properties
        public static bool CheckCompanyProperties()
        {
            return KeyExists(keyCompany);
        }

        public static bool CheckSaleAnywhereUserProperties()
        {
            return KeyExists(keySaleAnywhereUser);
        }

        public static bool CheckDefaultLocationProperties()
        {
            return KeyExists(keyDefaultLocation);
        }

        public static string GetIpProperties()
        {
            return GetString(keyIp);
        }
        /// <summary>
        /// Returns 0 when the port was never stored or is not an int.
        /// </summary>
        public static int GetPortProperties()
        {
            return GetInt(keyPort);
        }

        public static string GetCompanyProperties()
        {
            return GetString(keyCompany);
        }

        public static string GetSaleAnywhereUserProperties()
        {
            return GetString(keySaleAnywhereUser);
        }

        public static string GetDefaultLocationProperties()
        {
            return GetString(keyDefaultLocation);
        }
        #endregion

        public static bool CheckIsHttpsProperties()
        {
            return KeyExists(keyIsHttps);
        }

        /// <summary>
        /// Only the exact text True yields true; a missing key, an empty value or any other text
        /// gives false.
        /// </summary>
        public static bool GetIsHttpsProperties()
        {
            if (GetString(keyIsHttps) == true.ToString())
            {
                return true;
            }

            return false;
        }

        public static void UpdateIsHttpsProperties(bool isHttps)
        {
            SetString(keyIsHttps, isHttps.ToString());
        }

        public static bool CheckIsEnableOfflineProperties()
        {
            return KeyExists(keyIsEnableOffline);
        }

        public static bool GetIsEnableOfflineProperties()
        {
            if (GetString(keyIsEnableOffline) == true.ToString())
            {
                return true;
            }

            return false;
        }

        public static void UpdateIsEnableOfflineProperties(bool isEnableOffline)
        {
            SetString(keyIsEnableOffline, isEnableOffline.ToString());
        }

        public static bool CheckIsDirectToPosPageProperties()
        {
            return KeyExists(keyIsDirectToPosPage);
        }

        public static bool GetIsDirectToPosPageProperties()
        {
            if (GetString(keyIsDirectToPosPage) == true.ToString())
            {
                return true;
            }

            return false;
        }

        public static void UpdateIsDirectToPosPageProperties(bool isDirectToPosPage)
        {
            SetString(keyIsDirectToPosPage, isDirectToPosPage.ToString());
        }

        /// <summary>
        /// Round-trips the session through JSON text under one key; a missing or empty entry reads
        /// as null.
        /// </summary>
        public static SessionInfo SessionInfo
        {
            get
            {
                SessionInfo sessionInfo = null;

                string sessionInfoString = GetString(keySessionInfo);

                if (!string.IsNullOrEmpty(sessionInfoString))
                {
                    sessionInfo = JsonNet.Deserialize<SessionInfo>(sessionInfoString);
                }

                return sessionInfo;
            }

            set
            {
                // Assigning null deletes the key instead of storing empty JSON, so a later read
                // returns null.
                if (value != null)
                {
                    string sessionInfoString = JsonNet.Serialize(value);

                    SetString(keySessionInfo, sessionInfoString);
                }
                else
                {
                    RemoveKey(keySessionInfo);
                }
            }
        }

        public static void UpdateIsTrialProperties(bool isTrial)
        {
            SetString(keyIsTrial, isTrial.ToString());
        }

        public static bool CheckIsTrialProperties()
        {
            return KeyExists(keyIsTrial);
        }

        public static bool GetIsTrialProperties()
        {
            if (GetString(keyIsTrial) == true.ToString())
            {
                return true;
            }

            return false;
        }

        public static void UpdateLicensedToProperties(string licensedTo)
        {
            SetString(keyLicensedTo, licensedTo);
        }

        /// <summary>
        /// Stored as the language ID. A missing key reads as 0, so the getter then looks for the
        /// supported language whose ID is 0; when nothing matches, the result is whatever Find
        /// returns for no match.
        /// </summary>
        public static Language LanguagePreference
        {
            get
            {
                int language = GetInt(keyLanguage);

                return Languages.SupportedLanguages.Find(x => x.ID.Equals(language));
            }

            set
            {
                SetInt(keyLanguage, value.ID);
            }
        }

        public static bool CheckLicensedToProperties()
        {
            return KeyExists(keyLicensedTo);
        }

        public static string GetLicensedToProperties()
        {
            return GetString(keyLicensedTo);
        }
       
        /// <summary>
        /// Defaults to true when unset or empty, unlike AutoCalcTax and UsePrinterWithoutAsking,
        /// which default to false; any stored text other than True gives false.
        /// </summary>
        public static bool GetPromptTaxAlertProperties()
        {      
            if (GetString(keyPromptTaxAlert) == string.Empty)
            {
                return true;
            }
            else if (GetString(keyPromptTaxAlert) == true.ToString())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static void UpdatePromptTaxAlertProperties(bool value)
        {
            SetBool(keyPromptTaxAlert, value);
        }

        /// <summary>
        /// The empty-string branch and the final else both return false, so only a stored True
        /// gives true.
        /// </summary>
        public static bool GetAutoCalcTaxProperties()
        {
            if (GetString(keyAutoCalcTax) == string.Empty)
            {
                return false;
            }
            else if (GetString(keyAutoCalcTax) == true.ToString())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static void UpdateAutoCalcTaxProperties(bool value)
        {
            SetBool(keyAutoCalcTax, value);
        }

        public static string GetBluetoothPrinterProperties()
        {
            return GetString(keyBluetoothPrinter);
        }

        public static void UpdateBluetoothPrinterProperties(string value)
        {
            SetString(keyBluetoothPrinter, value);
        }

        public static string GetWifiPrinterIPProperties()
        {
            return GetString(keyWifiPrinterIP);
        }

        public static void UpdateWifiPrinterIPProperties(string value)
        {
            SetString(keyWifiPrinterIP, value);
        }


        /// <summary>
        /// The Wi-Fi port is kept as a string, unlike the connection port, which SetInt stores as
        /// an int; it is neither parsed nor validated here.
        /// </summary>
        public static string GetWifiPrinterPortProperties()
        {
            return GetString(keyWifiPrinterPort);
        }

        public static void UpdateWifiPrinterPortProperties(string value)
        {
            SetString(keyWifiPrinterPort, value);
        }


        /// <summary>
        /// Returns the stored connection choice as plain text, or an empty string when none was
        /// saved.
        /// </summary>
        public static string GetSelectPrinterConnection()
        {
            return GetString(keySelectPrinterConnection);
        }

        public static void UpdateSelectPrinterConnection(string value)
        {
            SetString(keySelectPrinterConnection, value);
        }

        /// <summary>
        /// Same reading as AutoCalcTax: an unset value means false, and only a stored True enables
        /// printing without asking.
        /// </summary>
        public static bool GetUsePrinterWithoutAskingProperties()
        {
            if (GetString(keyUsePrinterWithoutAsking) == string.Empty)
            {
                return false;
            }
            else if (GetString(keyUsePrinterWithoutAsking) == true.ToString())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static void UpdateUsePrinterWithoutAskingProperties(bool value)
        {
            SetBool(keyUsePrinterWithoutAsking, value);
        }

    }
}
