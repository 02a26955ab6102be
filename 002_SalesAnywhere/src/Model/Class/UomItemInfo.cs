/*
 * Holds an item's description and price for one unit of measure, with a flag for whether a price
 * list is installed; the copy constructor copies every field.
 */
namespace SalesAnywhere.Model.Class
{
    public class UomItemInfo
    {
        public string itemNo { get; set; }

        public string description { get; set; }

        public string uom { get; set; }

        public double amountPrice { get; set; }

        public bool priceListInstalled { get; set; }

        public UomItemInfo() { }

        public UomItemInfo(UomItemInfo Uom)
        {
            itemNo = Uom.itemNo;
            description = Uom.description;
            uom = Uom.uom;
            amountPrice = Uom.amountPrice;
            priceListInstalled = Uom.priceListInstalled;
        }
    }
}
