/*
 * Holds one payment type's amount and currency within a sales total. The amount is also given as
 * formatted text whose setter ignores writes.
 */
namespace SalesAnywhere.Model.Class
{
    public class TotalSalePayment
    {
        public string paymentType { get; set; }

        public double amount { get; set; }

        public string amountFMT
        {
            get
            {
                return Functional.Utility.GetFormatedNumber(amount);
            }
            set
            { }
        }

        public string functionalCurrency { get; set; }

        public TotalSalePayment() { }

        /// <summary>
        /// Copies all three stored values; amountFMT follows from amount.
        /// </summary>
        public TotalSalePayment(TotalSalePayment salePayment)
        {
            paymentType = salePayment.paymentType;
            amount = salePayment.amount;
            functionalCurrency = salePayment.functionalCurrency;
        }
    }
}
