/*
 * Carries one pricing result. The constructor sets unitPrice and extPrice to zero and discount to
 * the string "0", while puom stays null and unitPriceDecimals stays 0.
 */
namespace SalesAnywhere.Model.Class
{
    public class PricingInfo
    {
        public decimal unitPrice { get; set; }
        public decimal extPrice { get; set; }
        public string discount { get; set; }
        public string puom { get; set; }
        public int unitPriceDecimals { get; set; }
        public PricingInfo()
        {
            this.unitPrice = 0;
            this.extPrice = 0;
            this.discount = "0";
        }
    }
}
