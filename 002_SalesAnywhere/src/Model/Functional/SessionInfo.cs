/*
 * Holds one session's state as public mutable fields: user and company strings, a PaymCode list,
 * customization strings, many boolean flags and two double settings. The class has no methods or
 * constructor, so nothing here checks that the values agree with each other. Code that fills it
 * sets the values, and anything read before then gets the field initializers.
 */
using System.Collections.Generic;
using SalesAnywhere.Model.Class;

namespace SalesAnywhere.Model.Functional
{
    public class SessionInfo
    {
        public string currentUser;
        public string currentUserKey;
        public string currentUserPermission;
        public string currentDBID;
        public string currentCompanyName;
        /// <summary>
        /// This list and customizations have no initializer, so both stay null until assigned, and
        /// readers must null-check them before enumerating.
        /// </summary>
        public List<PaymCode> currentPaymCodeList;
        public List<string> customizations;
        public string defaultCustomerCode;
        public bool defaultPOSQuot = false;
        /// <summary>
        /// defaultPOSOrder and defaultPOSShip have no initializer, but as bool fields they still
        /// start false, like the flags set explicitly.
        /// </summary>
        public bool defaultPOSOrder;
        public bool defaultPOSShip;
        public bool defaultPOSInv = false;
        public bool isAutoCreateInvoice = false;
        /// <summary>
        /// Unlike the other flags here, this one starts true.
        /// </summary>
        public bool OEORDCOM = true;
        public string LicensedTo;
        /// <summary>
        /// This integer setting starts at 1, and this class gives no rule for other values.
        /// </summary>
        public int LocsQtySumBy = 1;
        public bool trialPermission = false;
        public bool TrialARPost = false;
        public bool TrialARRec = false;
        public bool TrialOEPost = false;
        public bool TrialOERec = false;
        public bool ARINVAL = false;
        public bool ARPAYMAL = false;
        public bool ARINVINQ = false;
        public bool ARTOTINQ = false;
        public bool OEORDAL = false;
        public bool OESHIPAL = false;
        public bool OEINVAL = false;
        public bool OEPAYMAL = false;
        public bool OEORDINQ = false;
        public bool OETOTINQ = false;
        public bool OEALLUSER = false;
        public bool OEPXEDIT = false;
        public bool ARPXEDIT = false;
        public bool OEPOORD = false;
        public bool OEQUOT = false;
        public bool REQSIGN = false;
        public bool OEDUNN = false;
        public bool PXINSTALLED = false;
        public bool ICALLOWFRACQTY = false;
        public bool SHOWIMAGE = false;
        public bool CHGPRICE = false;
        public bool OENOCONST = false;
        public bool OEDOCDIST = false;
        public bool OEITLDIST = false;

        public bool SALCQTYORD = false;
        public bool LALCQTYORD = false;
        public bool SALESHIST = false;
        public bool ADDCUST = false;
        public bool VCREDSTAT = false;
        public bool VCUSTDOC = false;
        public bool PHONEFMTED = false;

        /// <summary>
        /// Both doubles start at 0 until assigned.
        /// </summary>
        public double OEDOCDISTM = 0;
        public double OEITLDISTM = 0;

        public bool OEQUOTV = false;
        public bool OEQUOTD = false;

        public bool OEORDV = false;
        public bool OESHIPV = false;
        public bool OEINVV = false;

        public bool EDITCUST = false;
    }
}
