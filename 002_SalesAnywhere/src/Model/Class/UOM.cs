/*
 * Holds one unit of measure for an item with its conversion rate and a numeric Uniq value; the
 * copy constructor duplicates all four.
 */
namespace SalesAnywhere.Model.Class
{
    public class UOM
    {
        public int Uniq { get; set; }
        public string itemNo { get; set; }

        public string unit { get; set; }

        public double convertRate { get; set; }

        public UOM() { }

        public UOM(UOM uom)
        {
            Uniq = uom.Uniq;
            itemNo = uom.itemNo;
            unit = uom.unit;
            convertRate = uom.convertRate;
        }
    }
}
