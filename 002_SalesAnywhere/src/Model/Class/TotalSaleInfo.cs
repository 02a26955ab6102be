/*
 * Holds a sales total in the functional currency with its breakdown by payment type, and offers
 * the total as formatted text.
 */
using System.Collections.Generic;

namespace SalesAnywhere.Model.Class
{
    public class TotalSaleInfo
    {
        public double totalSales { get; set; }

        public string totalSalesFMT
        {
            get
            {
                return Functional.Utility.GetFormatedNumber(totalSales);
            }
            set
            { }
        }


        public string functionCurrency { get; set; }

        public List<TotalSalePayment> salePayments { get; set; }

        public TotalSaleInfo()
        {
            salePayments = new List<TotalSalePayment>();
        }

        public TotalSaleInfo(TotalSaleInfo saleInfo)
        {
            totalSales = saleInfo.totalSales;
            functionCurrency = saleInfo.functionCurrency;
            // Shares the source's payment list instead of copying it, so adding or removing a
            // payment through one object shows on the other.
            salePayments = saleInfo.salePayments;
        }
    }
}
