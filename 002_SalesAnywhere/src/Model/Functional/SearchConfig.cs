/*
 * Maps a view table code to what a search on it needs: the columns a user can search by, the
 * columns to bring back, a join condition and a second view to join. Callers pass one of the
 * constants below, and an unknown code yields an empty list or null. Several lists grow when
 * Utility.CompareWebServiceVer finds Utility.currentVersion at or above a WS threshold. The OE
 * order result list also depends on MainActivity.runCodeCustomization, so the same code can give
 * different columns on different servers.
 */
using System;
using System.Collections.Generic;

namespace SalesAnywhere.Model.Functional
{
    class SearchConfig
    {
        //Customer
        public const string CUSTOMER_VIEWTABLE = "ARCUS";
        //Customer for order
        public const string ORDER_CUSTOMER_VIEWTABLE = "ARCUS ";
        //AR Item
        public const string ARITEM_VIEWTABLE = "ARITH";
        //IC Item
        public const string ICITEM_VIEWTABLE = "ICITEM";
        //AR Invoice
        public const string ARINVOICE_VIEWTABLE = "ARIBH";
        //OE Invoice
        public const string OEINVOICE_VIEWTABLE = "OEORDH";
        //Dunning invoice
        public const string DUNNING_INVOICE = "ARAGED";
        /// <summary>
        /// Handled by both column lists: searches go by SHINUMBER and results bring back ORDNUMBER.
        /// </summary>
        public const string SHIPMENT_MAP_ORDER = "OESHIH";

        /// <summary>
        /// Builds a new list on every call. Entries follow the order of the Add calls. For example,
        /// ARCUS on a server at or above VerForCreativeUAT gives IDCUST, NAMECUST, LASTROWNO,
        /// AllCustomer, TEXTPHON1, NAMECITY; on an older server the two middle entries are absent.
        /// </summary>
        public static List<string> getSearchColumnList(string viewTable)
        {
            List<string> columnList = new List<string>();
            switch (viewTable)
            {
                case CUSTOMER_VIEWTABLE:
                    columnList.Add("IDCUST");
                    columnList.Add("NAMECUST");
                    // Both checks test the same threshold, so LASTROWNO and AllCustomer are either
                    // both present or both absent.
                    if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCreativeUAT) >= 0)
                    {
                        columnList.Add("LASTROWNO");
                    }
                    if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCreativeUAT) >= 0)
                    {
                        columnList.Add("AllCustomer");
                    }
                    columnList.Add("TEXTPHON1");
                    columnList.Add("NAMECITY");
                    break;
                case ARITEM_VIEWTABLE:
                    columnList.Add("IDITEM");
                    columnList.Add("TEXTDESC");
                    break;
                case ICITEM_VIEWTABLE:
                    columnList.Add("ITEMNO");
                    columnList.Add("DESC");
                    break;
                case ARINVOICE_VIEWTABLE:
                    columnList.Add("IDCUST");
                    columnList.Add("CUSTOMERNAME");
                    columnList.Add("IDINVC");
                    break;
                case OEINVOICE_VIEWTABLE:
                    columnList.Add("CUSTOMER");
                    columnList.Add("BILNAME");
                    columnList.Add("ORDNUMBER");
                    columnList.Add("SHPNAME");
                    columnList.Add("DATEFROM");
                    columnList.Add("DATETO");
                    columnList.Add("TRANTP");
                    // LASTROWNO and INCLUDECOMPLETED are in the OE order search list whatever the
                    // server version.
                    columnList.Add("LASTROWNO");
                    columnList.Add("INCLUDECOMPLETED");
                    // SHIPORINVNO is offered only to servers at or above VerForCyroTor; older
                    // servers get the list without it.
                    if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) >= 0)
                    {
                        columnList.Add("SHIPORINVNO");
                    }
                    break;
                case DUNNING_INVOICE:
                    columnList.Add("CUSTOMER");
                    break;
                case SHIPMENT_MAP_ORDER:
                    columnList.Add("SHINUMBER");
                    break;
                default:
                    break;
            }
            return columnList;
        }

        /// <summary>
        /// Lists the columns returned for each view. These do not match the search columns of the
        /// same view: ICITEM returns FMTITEMNO while searches use ITEMNO, and ARIBH returns IDINVC
        /// before IDCUST.
        /// </summary>
        public static List<string> getResultColumnList(string viewTable)
        {
            List<string> columnList = new List<string>();
            switch (viewTable)
            {
                case CUSTOMER_VIEWTABLE:
                    columnList.Add("IDCUST");
                    columnList.Add("NAMECUST");
                    columnList.Add("AVGDAYSPAY");
                    break;
                // The trailing space in ORDER_CUSTOMER_VIEWTABLE keeps it distinct from
                // CUSTOMER_VIEWTABLE. Both are case labels in this switch, and two equal constant
                // labels would not compile. getSearchColumnList has no case for this value, so it
                // returns an empty list.
                case ORDER_CUSTOMER_VIEWTABLE:
                    columnList.Add("IDCUST");
                    columnList.Add("NAMECUST");
                    columnList.Add("TEXTSTRE1");
                    columnList.Add("TEXTSTRE2");
                    columnList.Add("TEXTSTRE3");
                    columnList.Add("TEXTSTRE4");
                    columnList.Add("NAMECITY");
                    columnList.Add("CODESTTE");
                    columnList.Add("CODEPSTL");
                    columnList.Add("CODECTRY");
                    columnList.Add("TEXTPHON1");
                    columnList.Add("TEXTPHON2");
                    columnList.Add("EMAIL2");
                    columnList.Add("NAMECTAC");
                    columnList.Add("EMAIL1");
                    columnList.Add("CODETERM");
                    columnList.Add("CUSTTYPE");
                    columnList.Add("CODETERR");
                    columnList.Add("SWCHKLIMIT");
                    columnList.Add("AMTCRLIMT");
                    columnList.Add("AMTTOTCUST");
                    columnList.Add("PRICLIST");
                    columnList.Add("CODECURN");
                    // The two version checks are independent. A server at or above
                    // minVerAutoAssignLotSerialAsSage but below minVerforOnHold gets the six
                    // account columns without ONHOLD.
                    if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.minVerforOnHold) >= 0)
                    {
                        columnList.Add("ONHOLD");
                    }
                    if(Utility.CompareWebServiceVer(Utility.currentVersion, WS.minVerAutoAssignLotSerialAsSage) >= 0)
                    {
                        columnList.Add("IDNATACCT");
                        columnList.Add("AMTBALCUST");
                        columnList.Add("AMTARPEND");
                        columnList.Add("AMTOEPEND");
                        columnList.Add("AMTXXPEND");
                        columnList.Add("AMTTOTACCT");
                    }
                    break;
                case ARITEM_VIEWTABLE:
                    columnList.Add("IDITEM");
                    columnList.Add("TEXTDESC");
                    break;
                case ICITEM_VIEWTABLE:
                    columnList.Add("FMTITEMNO");
                    columnList.Add("DESC");
                    break;
                case ARINVOICE_VIEWTABLE:
                    columnList.Add("IDINVC");
                    columnList.Add("IDCUST");
                    break;
                case OEINVOICE_VIEWTABLE:
                    // The two lists match except that the customization branch inserts VALUE
                    // between ONHOLD and NOOFDOCS. That moves every later column one position
                    // further down.
                    if (!MainActivity.runCodeCustomization)
                    {
                        columnList.Add("ORDNUMBER");
                        columnList.Add("SHPNAME");
                        columnList.Add("CUSTOMER");
                        columnList.Add("BILNAME");
                        columnList.Add("REFERENCE");
                        columnList.Add("PONUMBER");
                        columnList.Add("INVETAXTOT");
                        columnList.Add("INVNETWTX");
                        columnList.Add("COMMENT");
                        columnList.Add("ONHOLD");
                        columnList.Add("NOOFDOCS");
                        columnList.Add("LASTSHINUM");
                        columnList.Add("TRANUSER");
                        columnList.Add("ISCOMPLETED");
                    }
                    else
                    {
                        columnList.Add("ORDNUMBER");
                        columnList.Add("SHPNAME");
                        columnList.Add("CUSTOMER");
                        columnList.Add("BILNAME");
                        columnList.Add("REFERENCE");
                        columnList.Add("PONUMBER");
                        columnList.Add("INVETAXTOT");
                        columnList.Add("INVNETWTX");
                        columnList.Add("COMMENT");
                        columnList.Add("ONHOLD");
                        columnList.Add("VALUE");
                        columnList.Add("NOOFDOCS");
                        columnList.Add("LASTSHINUM");
                        columnList.Add("TRANUSER");
                        columnList.Add("ISCOMPLETED");
                    }
                    break;
                case DUNNING_INVOICE:
                    columnList.Add("IDINVC");
                    columnList.Add("DATEDUE");
                    columnList.Add("AMTINVCHC");
                    break;
                case SHIPMENT_MAP_ORDER:
                    columnList.Add("ORDNUMBER");
                    break;
                default:
                    break;
            }
            return columnList;
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal: ab'c becomes
        /// ab''c. Null stays null, and concatenating null in getCondition gives an empty literal,
        /// TRANUSER = ''.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns a WHERE fragment that matches DOCNUM of alias b to a document number in alias a
        /// or alias h. The surrounding query must define those aliases. transtp is read only for
        /// OEORDH, and ARIBH always filters by the current user.
        /// </summary>
        public static string getCondition(string viewTable, int transtp = 0)
        {
            switch (viewTable)
            {
                case ARINVOICE_VIEWTABLE:
                    return "b.DOCNUM=a.IDINVC AND b.TRANUSER = '" + EscapeSqlLiteral(WS.currentUser) + "'";
                case OEINVOICE_VIEWTABLE:
                    // With OEALLUSER set, no TRANUSER filter is added; otherwise every branch adds
                    // the current user. For example, transtp equal to SO_Ship with OEALLUSER false
                    // gives b.DOCNUM = h.SHINUMBER AND b.TRANUSER = 'name'. The default transtp of
                    // 0 falls to the ORDNUMBER branch unless 0 is the value of SO_Ship or
                    // SO_Invoice.
                    if (WS.OEALLUSER)
                    {
                        if (transtp == (int)MOBILETRX.TransType.SO_Ship)
                        {
                            return "b.DOCNUM = h.SHINUMBER";
                        }
                        else if (transtp == (int)MOBILETRX.TransType.SO_Invoice)
                        {
                            return "b.DOCNUM = h.INVNUMBER";
                        }
                        else
                        {
                            return "b.DOCNUM = a.ORDNUMBER";
                        }
                    }
                    else
                    {
                        if (transtp == (int)MOBILETRX.TransType.SO_Ship)
                        {
                            return "b.DOCNUM = h.SHINUMBER AND b.TRANUSER = '" + EscapeSqlLiteral(WS.currentUser) + "'";
                        }
                        else if (transtp == (int)MOBILETRX.TransType.SO_Invoice)
                        {
                            return "b.DOCNUM = h.INVNUMBER AND b.TRANUSER = '" + EscapeSqlLiteral(WS.currentUser) + "'";
                        }
                        else
                        {
                            return "b.DOCNUM = a.ORDNUMBER AND b.TRANUSER = '" + EscapeSqlLiteral(WS.currentUser) + "'";
                        }
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gives a view name only for the two tables that getCondition handles, and both map to
        /// YWHIST. Every other code yields null.
        /// </summary>
        public static string getCrossView(string viewTable)
        {
            switch (viewTable)
            {
                case ARINVOICE_VIEWTABLE:
                    return "YWHIST";
                case OEINVOICE_VIEWTABLE:
                    return "YWHIST";
                default:
                    return null;
            }
        }
    }
}
