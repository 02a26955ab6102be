/*
 * Carries an item's details for order entry: identity and description, units of measure both as
 * plain codes and as UOM conversion entries, locations, lot, serial, manufacturing and kitting
 * flags, and per-authority tax classes. The constructor creates every list empty, so callers can
 * add to them straight away without null checks.
 */
using System.Collections.Generic;

namespace SalesAnywhere.Model.Class
{
    public class OEItemInfo
    {
        public string itemNo { get; set; }
        public string itemNoNumberFormat { get; set; }
        public string description { get; set; }
        public string puom { get; set; }   
        public string oEPriceUom { get; set; }
        public List<string> uomList { get; set; }
        public List<UOM> uomListConv { get; set; }    
        public List<string> locationList { get; set; }
        public bool hasLot { get; set; }
        public bool hasSerial { get; set; }
        public bool manufacturing { get; set; }
        public bool allowNegative { get; set; }
        public bool allowNegativeExists { get; set; }
        /// <summary>
        /// Starts true, while every other flag starts false.
        /// </summary>
        public bool isStockItem { get; set; } = true;
        public bool isKittingItem { get; set; }
        public string DefaultKittingNo { get; set; }
        public List<ItemTaxInfo> Taxes { get; set; }

        public OEItemInfo()
        {
            uomList = new List<string>();
            uomListConv = new List<UOM>();
            locationList = new List<string>();
            Taxes = new List<ItemTaxInfo>();
        }
    }

    /// <summary>
    /// One tax authority with the item's purchase and sales tax class numbers.
    /// </summary>
    public class ItemTaxInfo
    {
        public string Authority { get; set; }
        public int PurchaseTaxClass { get; set; }
        public int SalesTaxClass { get; set; }
    }

}
