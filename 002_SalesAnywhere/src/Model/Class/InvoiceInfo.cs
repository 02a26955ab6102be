/*
 * Holds one invoice with its order and shipment numbers, customer and ship-to details, totals,
 * discount, salesperson codes and splits, sale lines in saleItems and payments in an observable
 * collection. Each FMT property formats its numeric partner with Utility.GetFormatedNumber on
 * every read and ignores writes through its empty setter. itemSameLocation records, for one item
 * at one location, the quantity on hand, the committed quantity and an isEnough flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using SalesAnywhere.Model.Functional;

namespace SalesAnywhere.Model.Class
{
    /// <summary>
    /// The constructor gives saleItems and payments new empty collections, so both are non-null on
    /// a new instance.
    /// </summary>
    public class InvoiceInfo
    {

        public int type;
        public string invoiceNo { get; set; }
        public string orderNo { get; set; }
        public string shipNo { get; set; }
        public string customerNo { get; set; }
        public string customerName { get; set; }
        public string customerAddress1 { get; set; }
        public string customerAddress2 { get; set; }
        public string customerAddress3 { get; set; }
        public string customerAddress4 { get; set; }
        public string contactName { get; set; }
        public string telephone { get; set; }
        public string currency { get; set; }
        /// <summary>
        /// decimals is kept as text, and none of the FMT members below uses it; each passes only
        /// the numeric value to Utility.GetFormatedNumber.
        /// </summary>
        public string decimals { get; set; }
        public double taxTotal { get; set; }
        /// <summary>
        /// The empty setter accepts and discards assignments, so binding or deserialising into
        /// taxTotalFMT leaves taxTotal unchanged; the text is always rebuilt from taxTotal.
        /// </summary>
        public string taxTotalFMT { get { return Utility.GetFormatedNumber(taxTotal); } set { } }
        public double netTotal { get; set; }
        public string netTotalFMT { get { return Utility.GetFormatedNumber(netTotal); } set { } }
        public double totalQty { get; set; }
        public string totalQtyFMT { get { return Utility.GetFormatedNumber(totalQty); } set { } }
        public double total { get; set; }
        public string totalFMT { get { return Utility.GetFormatedNumber(total); } set { } }
        public double subTotalBeforeDisc { get; set; }
        public string subTotalBeforeDiscFMT { get { return Utility.GetFormatedNumber(subTotalBeforeDisc); } set { } }
        public double docDiscPer { get; set; }
        public string docDiscPerFMT { get { return Utility.GetFormatedNumber(docDiscPer); } set { } }
        public double docDiscAmt { get; set; }
        public string docDiscAmtFMT { get { return Utility.GetFormatedNumber(docDiscAmt); } set { } }
        public string currencySymbol { get; set; }
        public string decimalSeparator { get; set; }
        public string thousandSeparator { get; set; }
        /// <summary>
        /// Set to DateTime.Today when the instance is created, not when it is read, so an object
        /// kept past midnight keeps the earlier date.
        /// </summary>
        public DateTime docShipDate { get; set; } = DateTime.Today;
        public bool creditNoteFlag { get; set; }
        public int postFlag { get; set; }
        public string shipToCode { get; set; }
        public string shipToName { get; set; }
        public string shipToAddress1 { get; set; }
        public string shipToAddress2 { get; set; }
        public string shipToAddress3 { get; set; }
        public string shipToAddress4 { get; set; }
        public string shipToContact { get; set; }
        public string shipToCity { get; set; }
        public string shipToState { get; set; }
        public string shipToCountry { get; set; }
        public string shipToPostal { get; set; }
        public string shipToEmail { get; set; }
        public bool hasLot { get; set; }
        public bool hasSerial { get; set; }
        public List<SaleItem> saleItems { get; set; } = new List<SaleItem>();
        public double convertFactor { get; set; }
        public string comment { get; set; }
        public bool AllowNegative { get; set; }
        public double salesPersonPCT1 { get; set; }
        public double salesPersonPCT2 { get; set; }
        public double salesPersonPCT3 { get; set; }
        public double salesPersonPCT4 { get; set; }
        public double salesPersonPCT5 { get; set; }
        /// <summary>
        /// The *All totals have their own stored fields, separate from taxTotal, netTotal and
        /// total; nothing in this class derives one set from the other.
        /// </summary>
        public double taxTotalAll { get; set; }
        /// <summary>
        /// This reads taxTotalAll.
        /// </summary>
        public string taxTotalAllFMT { get { return Utility.GetFormatedNumber(taxTotalAll); } set { } }
        public double netTotalAll { get; set; }
        /// <summary>
        /// This reads netTotalAll.
        /// </summary>
        public string netTotalAllFMT { get { return Utility.GetFormatedNumber(netTotalAll); } set { } }
        public double totalAll { get; set; }
        /// <summary>
        /// This reads totalAll.
        /// </summary>
        public string totalAllFMT { get { return Utility.GetFormatedNumber(totalAll); } set { } }
        public double paymentAll { get; set; }
        /// <summary>
        /// This reads paymentAll.
        /// </summary>
        public string paymentAllFMT { get { return Utility.GetFormatedNumber(paymentAll); } set { } }
        /// <summary>
        /// Unlike docShipDate, this has no initializer, so it stays DateTime.MinValue until
        /// assigned.
        /// </summary>
        public DateTime expectedShipDate { get; set; }
        public string reference { get; set; }
        /// <summary>
        /// These ten start as empty strings, so readers get "" rather than null when no salesperson
        /// is set.
        /// </summary>
        public string salesPersonCode1 { get; set; } = string.Empty;
        public string salesPersonCode2 { get; set; } = string.Empty;
        public string salesPersonCode3 { get; set; } = string.Empty;
        public string salesPersonCode4 { get; set; } = string.Empty;
        public string salesPersonCode5 { get; set; } = string.Empty;
        public string salesPersonName1 { get; set; } = string.Empty;
        public string salesPersonName2 { get; set; } = string.Empty;
        public string salesPersonName3 { get; set; } = string.Empty;
        public string salesPersonName4 { get; set; } = string.Empty;
        public string salesPersonName5 { get; set; } = string.Empty;

        public string shipVia { get; set; }
        public string poNumber { get; set; }
        public bool onHold { get; set; }
        public bool docDiscIncludedMisc { get; set; }
        public bool disAmtOver { get; set; }
        public string Fax { get; set; }
        public string shipToPhone { get; set; }
        public string shipToFax { get; set; }
        public string shipToContactPhone { get; set; }
        public string shipToContactFax { get; set; }

        public string shipToContactEmail { get; set; }

        /// <summary>
        /// As an ObservableCollection, it raises CollectionChanged when payments are added or
        /// removed, so a bound list can update without the property being reassigned.
        /// </summary>
        public ObservableCollection<PaymentInfo> payments { get; set; }



        public InvoiceInfo()
        {
            saleItems = new List<SaleItem>();
            payments = new ObservableCollection<PaymentInfo>();
        }

    }

    /// <summary>
    /// Nothing here computes isEnough; it is stored next to quantity and quantityCommit exactly as
    /// the caller sets it.
    /// </summary>
    public class itemSameLocation
    {
        public string itemNo { get; set; }
        public string location { get; set; }
        public double quantity { get; set; }
        public double quantityCommit { get; set; }
        public bool isEnough { get; set; }
    }
}
