/*
 * Holds one overdue invoice for dunning: invoice and customer IDs, due date and amount, currency
 * and age sequence. The FMT members rebuild their text on each read and discard writes through
 * their empty setters.
 */
using System;
using Newtonsoft.Json;
using System.Globalization;
using SalesAnywhere.Model.Functional;

namespace SalesAnywhere.Model.Class
{
    public class DunningInfo
    {
        public string invoiceNo { get; set; }
        public string customerID { get; set; }
        public DateTime dueDate { get; set; }
        public string dueDateFMT { get { return dueDate.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture); } set { } }
        public decimal dueAmount { get; set; }
        public string dueAmountFMT { get { return Utility.GetFormatedNumber(dueAmount); } set { } }
        public string currency { get; set; }
        /// <summary>
        /// Appends currency directly after the formatted amount, with no separator.
        /// </summary>
        public string str_combinedOverdueAMT { get { return dueAmountFMT + (currency); } set { } }
        public string ageSeq { get; set; }

        public DunningInfo() { }

        /// <summary>
        /// Copies the six stored values; the FMT members are computed, so they follow
        /// automatically. info must not be null.
        /// </summary>
        public DunningInfo(DunningInfo info)
        {
            invoiceNo = info.invoiceNo;
            customerID = info.customerID;
            dueDate = info.dueDate;
            dueAmount = info.dueAmount;
            currency = info.currency;
            ageSeq = info.ageSeq;
        }
    }
}
