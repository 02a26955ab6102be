using System;
using System.Collections.Generic;
using System.Linq;

namespace SalesAnywhere.Model.Functional
{
    /// <summary>
    /// Column names and types of the tables posted to the web service (DataTableHelper.CreateTable
    /// and AddRowToTable). Rows are filled by position, so each list is in the order its callers add
    /// their values. Every value is sent as text.
    /// </summary>
    public static class PostConfig
    {
        /// <summary>"HeaderList": the document header of the OE posts and edits (the names Localfunction reads
        /// when it keeps a document offline).</summary>
        public static readonly List<string> oeHeadersCols = new List<string>
        {
            "customer_id", "price_list", "shipment_name", "shipment_address_1", "shipment_address_2", "shipment_address_3", "shipment_address_4",
            "shipment_city", "shipment_state", "shipment_postal", "shipment_country", "comment", "expected_ship_date", "reference",
            "po_no", "shipVia", "docDiscAmtOver", "docDiscIncludedMisc", "docDiscPer", "docDiscAmt",
            "docShipDate", "shipToCode", "docLocation", "isQuotToOrder", "shipment_contact", "shipment_phone",
            "shipment_fax", "shipment_email", "shipment_contactphone", "shipment_contactfax", "shipment_contactemail", "IsAddDocSalesPerInfo",
            "salesPersonCode1", "salesPersonCode2", "salesPersonCode3", "salesPersonCode4", "salesPersonCode5",
            "salesPersonPCT1", "salesPersonPCT2", "salesPersonPCT3", "salesPersonPCT4", "salesPersonPCT5"
        };
        public static readonly List<Type> oeHeadersTypes = Strings(oeHeadersCols);

        /// <summary>"PresalesList": the lines of a new OE document (and of the tax calculation).</summary>
        public static readonly List<string> oeSalesCols = new List<string>
        {
            "item_no", "item_desc", "location", "uom", "pricing_uom", "qty", "discount", "discount_amt",
            "discount_per", "unit_price", "amount", "has_lot", "has_serial", "conv_factor", "price_override",
            "ori_unit_price", "comment", "line_price_list", "kitting_no", "item_type", "line_exp_ship_date",
            "line_ship_via", "qty_commit", "line_dis_amt_over"
        };
        public static readonly List<Type> oeSalesTypes = Strings(oeSalesCols);

        /// <summary>"datLotItem": one row per lot of a line; row_idx is the line's position.</summary>
        public static readonly List<string> oeLotCols = new List<string>
        {
            "lot_no", "qty", "seq", "uom", "item_no", "location", "detail_no", "row_idx"
        };
        public static readonly List<Type> oeLotTypes = Strings(oeLotCols);

        /// <summary>"datSerialItem": one row per serial number of a line.</summary>
        public static readonly List<string> oeSerialCols = new List<string>
        {
            "serial_no", "seq", "uom", "item_no", "location", "detail_no", "row_idx"
        };
        public static readonly List<Type> oeSerialTypes = Strings(oeSerialCols);

        /// <summary>"ItemInfo": the lines of an existing document (inquiry edit, ship or invoice).</summary>
        public static readonly List<string> docInq_itemCols = new List<string>
        {
            "item_no", "item_desc", "location", "uom", "pricing_uom", "qty", "discount_amt", "unit_price",
            "amount", "has_lot", "has_serial", "conv_factor", "line_no", "detail_no", "ord_uniq", "discount",
            "comment", "item_type", "line_exp_ship_date", "line_ship_via", "qty_commit", "line_price_list",
            "line_dis_amt_over", "kitting_no"
        };
        public static readonly List<Type> docInq_itemTypes = Strings(docInq_itemCols);

        /// <summary>"NewlyAddedItem": lines added offline to an existing document.</summary>
        public static readonly List<string> docInq_addItemCols = new List<string>
        {
            "item_no", "item_desc", "location", "uom", "pricing_uom", "qty", "discount_amt", "unit_price",
            "amount", "has_lot", "has_serial", "conv_factor", "line_no", "ord_uniq", "discount", "comment",
            "item_type"
        };
        public static readonly List<Type> docInq_addItemTypes = Strings(docInq_addItemCols);

        /// <summary>"ToBeDeleted": lines removed from an existing document.</summary>
        public static readonly List<string> docInq_removeItemCols = new List<string>
        {
            "line_no", "detail_no", "ord_uniq"
        };
        public static readonly List<Type> docInq_removeItemTypes = Strings(docInq_removeItemCols);

        /// <summary>"PresalesList" of the A/R invoice post and void.</summary>
        public static readonly List<string> arSalesCols = new List<string>
        {
            "line_no", "item_no", "item_desc", "uom", "qty", "discount", "unit_price", "amount"
        };
        public static readonly List<Type> arSalesTypes = Strings(arSalesCols);

        /// <summary>
        /// "AddCust"/"UpdateCust": the customer, then one SalesAnywhereCustGroup per row and the five
        /// salespersons of row 0; UpdateCustomer fills contact_email, AddCustomer leaves it empty.
        /// </summary>
        public static readonly List<string> addCustCols = new List<string>
        {
            "customer_no", "customer_name", "addr1", "addr2", "addr3", "addr4", "city", "country", "state",
            "postal", "contact", "phone", "email", "group_code", "acct_type", "acct_set", "terms_code",
            "bill_cycle", "int_profile", "tax_group", "cust_type", "price_list", "SalesAnywhereCustGroup",
            "SalesPersonID1", "PersonPercentage1", "SalesPersonID2", "PersonPercentage2",
            "SalesPersonID3", "PersonPercentage3", "SalesPersonID4", "PersonPercentage4",
            "SalesPersonID5", "PersonPercentage5", "contact_email"
        };
        public static readonly List<Type> addCustTypes = Strings(addCustCols);

        static List<Type> Strings(List<string> cols)
        {
            return cols.Select(c => typeof(string)).ToList();
        }
    }
}
