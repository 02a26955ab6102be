namespace SalesAnywhere.Model.Functional
{
    /// <summary>
    /// OE transaction type (TRANTP) of a document inquiry: 0 order, 1 shipment, 2 invoice.
    /// </summary>
    public enum TranTypeCode
    {
        OE_ORDER = 0,
        OE_SHIPMENT = 1,
        OE_INVOICE = 2
    }

    public static class MOBILETRX
    {
        /// <summary>
        /// The same TRANTP codes, as the history search passes them.
        /// </summary>
        public enum TransType
        {
            SO_Ship = 1,
            SO_Invoice = 2
        }
    }

    /// <summary>
    /// Names of the per-company, per-user counters of offline pending document numbers.
    /// </summary>
    public enum PendingNoKey
    {
        Pending_QuotationNo,
        Pending_OrderNo,
        Pending_ShipmentNo,
        Pending_InvoiceNo,
        Pending_PaymentNo
    }
}
