/*
 * Describes one document's involvement of a quantity at a location for a customer or vendor, and
 * exposes display strings for its dates and quantity.
 */
using System;
using SalesAnywhere.Model.Functional;

namespace SalesAnywhere.Model.Class
{
    public class QtyDetail
    {
        public string DocNo { get; set; }
        public string CustomerVendorID { get; set; }
        public string CustomerVendorName { get; set; }
        public string Location { get; set; }
        public double QTYInvolved { get; set; }
        public string Unit { get; set; }
        public DateTime EXPDate { get; set; }
        public string EXPDateFmt
        {
            get
            {
                // DateTime.MinValue, the value of a DateTime that was never set, is shown as
                // blank. Any other date uses the current culture's short date pattern "d".
                if (EXPDate == DateTime.MinValue)
                    return string.Empty;
                else
                    return EXPDate.ToString("d");
            }
        }
        public DateTime DocDate { get; set; }
        public string DocDateFmt
        {
            get
            {
                // DocDateFmt follows the same blank-for-MinValue rule as EXPDateFmt.
                if (DocDate == DateTime.MinValue)
                    return string.Empty;
                else
                    return DocDate.ToString("d");
            }
        }
        public int SortOrder { get; set; }
        public string QTYInvolvedStr
        {
            get
            {
                // When WS.ICALLOWFRACQTY is true the quantity is formatted with 2 decimals, and
                // otherwise with 0. The double is first turned into text with the current
                // culture's ToString(), and that string is what GetFormatedNumber_fromString
                // receives.
                if (WS.ICALLOWFRACQTY == true)
                {
                    return Utility.GetFormatedNumber_fromString(QTYInvolved.ToString(), 2);
                }
                else
                {
                    return Utility.GetFormatedNumber_fromString(QTYInvolved.ToString(), 0);
                }
            }
        }
    }
}
