/*
 * Holds the server address and port used to build the web service base URL. InitSetting loads them
 * from saved properties and falls back to demo values. It must run before IsDemo, which calls
 * Equals on ipAddress and would throw while ipAddress is null.
 */
using System;

namespace SalesAnywhere.Model.Functional
{
    public class Setting
    {
        public static string ipAddress { get; set; }
        public static int port { get; set; }

        public static readonly string demoIpAddress = "trial.example";
        public static readonly int demoDefaultPort = 4443;
        public static readonly int defaultPort = -1;

        public static void InitSetting()
        {
            if (PropertyHelper.CheckIpProperties())
            {
                ipAddress = PropertyHelper.GetIpProperties();
            }
            else
            {
                // With no saved address the demo host is used, and the port below falls to the
                // demo port unless a port has been saved.
                ipAddress = demoIpAddress;
            }

            if (PropertyHelper.CheckPortProperties())
            {
                port = PropertyHelper.GetPortProperties();
            }
            else
            {
                // A saved address without a saved port gives -1, which UriBuilder treats as the
                // scheme's default port.
                port = PropertyHelper.CheckIpProperties() ? defaultPort : demoDefaultPort;
            }
        }

        public static bool IsEnableOffline()
        {
            return PropertyHelper.GetIsEnableOfflineProperties();
        }
        public static bool IsDirectToPosPage()
        {
            return PropertyHelper.GetIsDirectToPosPageProperties();
        }
        /// <summary>
        /// True only when both the host and the port equal the demo values.
        /// </summary>
        public static bool IsDemo()
        {
            if (ipAddress.Equals(demoIpAddress) && port == demoDefaultPort)
            {
                return true;
            }
            return false;
        }
        public static bool isDefaultPort()
        {
            if (port == defaultPort)
            {
                return true;
            }
            return false;
        }

        public static string BaseUrl
        {
            get
            {
                var scheme = PropertyHelper.GetIsHttpsProperties() ? "https" : "http";
                var baseUri = new UriBuilder(scheme, ipAddress, port, "MS");
                return baseUri.ToString();
            }
        }
    }
}
