/*
 * Plain data holder for one promotion, covering its item, price list and currency, validity
 * window, use limits, four detail strings and the customers it targets. No member contains logic.
 */
using System;
using System.Collections.Generic;

namespace SalesAnywhere.Model.Class
{
    public class Promotion
    {
        public string ID { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string QuotationNo { get; set; }
        public string ItemNo { get; set; }
        public string PriceList { get; set; }
        public string Currency { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
        public int CustomerUseLimit { get; set; }
        public int PromotionUseLimit { get; set; }
        public string PromotionImage { get; set; }
        public string PromotionDetail1 { get; set; }
        public string PromotionDetail2 { get; set; }
        public string PromotionDetail3 { get; set; }
        public string PromotionDetail4 { get; set; }
        public bool AllCustomers { get; set; }
        /// <summary>
        /// The list starts empty, so callers can add groups without a null check, although the
        /// public setter can still replace it with null.
        /// </summary>
        public List<string> CustomerGroups { get; set; } = new List<string>();
        public string ReturnResult { get; set; }
        public string ScannedString { get; set; }
        public Promotion()
        {
        }
    }
}
