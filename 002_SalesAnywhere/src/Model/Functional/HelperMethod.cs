using SalesAnywhere.Model.Class;

namespace SalesAnywhere.Model.Functional
{
    public static class HelperMethod
    {
        /// <summary>
        /// True when the price came for another selling unit (priceInfo.uom) than the line's uom;
        /// the line then takes that unit and the price's conversion factor.
        /// </summary>
        public static bool ChangeUOM(ref OEPriceInfo priceInfo, string puom, string uom, double convertFactor)
        {
            return !string.IsNullOrEmpty(priceInfo.uom) && priceInfo.uom != uom;
        }
    }
}
