/*
 * Declares the data types and callback signatures for asynchronous calls to a SOAP web service.
 * These are a header class carrying user, key and UUID strings, a promotion record, one completion
 * delegate per service operation, and event-argument classes that each expose a single typed
 * result. When an operation finishes, whatever raises its completion event builds an args object
 * from an object array of results plus any exception, cancel flag and caller state, then invokes
 * the matching delegate. A handler should test Error and Cancelled first, because each Result
 * getter calls RaiseExceptionIfNecessary and throws instead of returning when the call failed or
 * was cancelled. Handlers typed with the plain base args receive no result value at all.
 */
namespace SalesAnywhere.Droid.localhost {
    
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://tempuri.org/", IsNullable=false)]
    public partial class AuthHeader : System.Web.Services.Protocols.SoapHeader {
        /// <summary>
        /// Derives from SoapHeader, so an instance can travel in a SOAP message header.
        /// XmlSerializer writes this property as an element named User in the namespace set by the
        /// class attribute; a null string is left out of the output, while an empty string becomes
        /// an empty element.
        /// </summary>
        public string User { get; set; }
        /// <summary>
        /// Carried as a plain string with no length or format rule applied in this type, so
        /// whatever value is assigned before a call is serialized exactly as set; null drops the
        /// element, as for User.
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// A string rather than a Guid, so no format is enforced and any text is accepted. The
        /// element keeps the upper-case spelling UUID because XmlSerializer uses the property name
        /// when no attribute overrides it.
        /// </summary>
        public string UUID { get; set; }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class PromotionStats {
        /// <summary>
        /// Has no XmlElement attribute, so it is written as a PromoID element in the namespace from
        /// the class attribute. A null value omits the element, and reading a message without it
        /// leaves the property null after deserializing.
        /// </summary>
        public string PromoID { get; set; }
        /// <summary>
        /// Decimal keeps base-ten amounts exact, so 0.1 plus 0.2 sums to exactly 0.3 instead of a
        /// binary approximation. As a non-nullable value type it is always written, and a message
        /// without this element deserializes with Amount left at 0.
        /// </summary>
        public decimal Amount { get; set; }
    }
    
    /// <summary>
    /// Among the few delegates whose args type is a derived class, so a subscriber can read
    /// e.Result as a double. Reading it before checking e.Error and e.Cancelled throws when the
    /// call failed or was cancelled.
    /// </summary>
    public delegate void CalcDocTaxCompletedEventHandler(object sender, CalcDocTaxCompletedEventArgs e);
    /// <summary>
    /// Typed with the base AsyncCompletedEventArgs, so the handler sees only Error, Cancelled and
    /// UserState. There is no Result member to read, and every delegate in this list declared with
    /// the base type behaves the same way.
    /// </summary>
    public delegate void CanPostCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void ChangeSSUserPassCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void CheckARCustomerExistCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void CheckAllowNegativeCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void CheckDBCanDownloadCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void CheckIfExpiredCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void CheckLotListCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void CheckLotStockCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void CheckOffDBStatusCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <summary>
    /// Pairs with CheckOrderBelongsUserCompletedEventArgs below, whose Result is a bool. A handler
    /// therefore gets a yes or no answer, but only after the base error and cancel checks pass.
    /// </summary>
    public delegate void CheckOrderBelongsUserCompletedEventHandler(object sender, CheckOrderBelongsUserCompletedEventArgs e);
    public delegate void CheckSerialListCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void CheckUserCustomerGroupCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void CnNameCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void ConnectAccpacCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void ConnectSQLCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void ConvertPdfToByteCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void CreateSQLiteDBCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void DeleteFavItemCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void DeleteQuotationCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void DisconnectAccpacCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void DisconnectSessionCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <summary>
    /// This and the next two delegates share one shape: each args class exposes a DataTable Result.
    /// A handler written for one can be adapted to the others by changing only the args type, since
    /// the members are identical.
    /// </summary>
    public delegate void EditOrderCompletedEventHandler(object sender, EditOrderCompletedEventArgs e);
    public delegate void EditOrderForNewLineHavePositionCompletedEventHandler(object sender, EditOrderForNewLineHavePositionCompletedEventArgs e);
    public delegate void EditOrderForNewLineHavePositionWithLotSerialCompletedEventHandler(object sender, EditOrderForNewLineHavePositionWithLotSerialCompletedEventArgs e);
    public delegate void GeneratePrintoutCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetARAgingDatesCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetAcctSetListCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetBillCycleListCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetCCPaymentCodeCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <summary>
    /// The three GetCusAndOE delegates here each use a separate args class, even though all three
    /// return a DataTable. One handler method cannot be attached to more than one of them without
    /// matching each exact parameter type.
    /// </summary>
    public delegate void GetCusAndOECommentInvoiceInfoCompletedEventHandler(object sender, GetCusAndOECommentInvoiceInfoCompletedEventArgs e);
    public delegate void GetCusAndOECommentInvoiceInfoWithTRANTPCompletedEventHandler(object sender, GetCusAndOECommentInvoiceInfoWithTRANTPCompletedEventArgs e);
    public delegate void GetCusAndOEInvoiceInfoCompletedEventHandler(object sender, GetCusAndOEInvoiceInfoCompletedEventArgs e);
    public delegate void GetCustomerGroupListCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetCustomerListCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <summary>
    /// Receives GetCustomerShipToLocationCompletedEventArgs, so the ship-to data arrives as a
    /// DataTable in e.Result rather than as a typed object. Column names must be known to the
    /// reader.
    /// </summary>
    public delegate void GetCustomerShipToLocationCompletedEventHandler(object sender, GetCustomerShipToLocationCompletedEventArgs e);
    public delegate void GetCustomerWithOutstandingCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <summary>
    /// This delegate and the List variant on the next line both deliver a DataTable. The List name
    /// does not change the result type.
    /// </summary>
    public delegate void GetDefaultUOMAndItemDescCompletedEventHandler(object sender, GetDefaultUOMAndItemDescCompletedEventArgs e);
    public delegate void GetDefaultUOMAndItemDescListCompletedEventHandler(object sender, GetDefaultUOMAndItemDescListCompletedEventArgs e);
    public delegate void GetExpDateCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetIntProfileListCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetInvoiceSerialLotCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetItemGroupsAndImageCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetItemInfoAndImageCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetItemInfoAndImage2CompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetItemInfoAndImageInGroupCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetItemInfoAndImagewithUomCcyCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetItemListCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetKittingItemCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetMiscellaneousItemCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetPaymentGatewayInfoCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetPriceListCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <summary>
    /// Typed with GetPricingInfoCompletedEventArgs. Pricing data comes back as a DataTable, and its
    /// contents are not validated anywhere in these classes.
    /// </summary>
    public delegate void GetPricingInfoCompletedEventHandler(object sender, GetPricingInfoCompletedEventArgs e);
    public delegate void GetPromotionCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetReceiptSizeCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetRunCodeCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetSalePersonListCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetSalesHistoryDropDownCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetTaxCodeListCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetTermsCodeListCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetVariousSettingValueCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void GetVersionCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void InputValueCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void InsertPromotionStatisticsCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void IsHttpsCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void ItemEnquiryCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void LoadAllFavItemsCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void LoadAllPhyLocCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void LoadTopFavItemsCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void LoadUserCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <summary>
    /// The four MSOEInvInqPostShipOrInv delegates, including the Partial and Sign variants, each
    /// take their own args class with a DataTable Result. Subscribing to the wrong event leaves the
    /// handler simply never called for the operation intended.
    /// </summary>
    public delegate void MSOEInvInqPostShipOrInvCompletedEventHandler(object sender, MSOEInvInqPostShipOrInvCompletedEventArgs e);
    public delegate void MSOEInvInqPostShipOrInvPartialCompletedEventHandler(object sender, MSOEInvInqPostShipOrInvPartialCompletedEventArgs e);
    public delegate void MSOEInvInqPostShipOrInvPartialSignCompletedEventHandler(object sender, MSOEInvInqPostShipOrInvPartialSignCompletedEventArgs e);
    public delegate void MSOEInvInqPostShipOrInvSignCompletedEventHandler(object sender, MSOEInvInqPostShipOrInvSignCompletedEventArgs e);
    /// <summary>
    /// The MSPost delegates from here through MSPostOEInvoiceWithHeaders also carry a DataTable
    /// Result. The PostOffNewDoc pair further down follows the same pattern.
    /// </summary>
    public delegate void MSPostInvoiceCompletedEventHandler(object sender, MSPostInvoiceCompletedEventArgs e);
    public delegate void MSPostOEInvoiceCompletedEventHandler(object sender, MSPostOEInvoiceCompletedEventArgs e);
    public delegate void MSPostOEInvoiceSignCompletedEventHandler(object sender, MSPostOEInvoiceSignCompletedEventArgs e);
    public delegate void MSPostOEInvoiceWithHeadersCompletedEventHandler(object sender, MSPostOEInvoiceWithHeadersCompletedEventArgs e);
    /// <summary>
    /// Unlike the posting delegates above, the print and receipt delegates from here on use the
    /// base args type. A handler can learn success or failure but gets no returned value through e.
    /// </summary>
    public delegate void MSPrintCrystalReceiptCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void MSPrintCrystalReceiptAsPdfCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void MSPrintOEPickSlipCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void MSPrintOEPickSlipSerialLotCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void MSPrintOEReportCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void MaxUserCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void NewOEprepaymentCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void NotificationRcvdCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void NotifiyInvoiceAmountCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void OECCPrepaymentCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void OEInvoiceprepaymentCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void OEShipmentprepaymentCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void OEprepaymentCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void POSMSPrintCrystalReceiptCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void POSPrintGetFileCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void PaymentRequestCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void PerstringCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void PostOffInqDocCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void PostOffInqDocSignCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void PostOffNewDocCompletedEventHandler(object sender, PostOffNewDocCompletedEventArgs e);
    public delegate void PostOffNewDocSignCompletedEventHandler(object sender, PostOffNewDocSignCompletedEventArgs e);
    public delegate void PostSelfServiceOrderCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void PrepareOfflineDataCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void PrintDunningLetterCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void PrintDunningLetterWithCommentCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void PrintPaymentSummaryCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void PrintSalesHistoryCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void SearchOrderRelatedDocCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void SearchSalesHistoryCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void SelfServiceItemDetailCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void SelfServiceSearchItemCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void SelfServiceSendEmailCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <summary>
    /// TrialPermission is the only delegate in this alphabetical run near the end whose args class
    /// carries a Result, again a DataTable.
    /// </summary>
    public delegate void TrialPermissionCompletedEventHandler(object sender, TrialPermissionCompletedEventArgs e);
    public delegate void UnitPriceCheckCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void UnitPriceCheckWithLocationCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void UpdateTokenRecordCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void VoidARInvoiceCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void VoidOEInvoiceCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void ZipDownloadedCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <summary>
    /// Names starting in lower case, such as this one, are used as they stand. C# identifiers are
    /// case-sensitive, so references must match this exact spelling.
    /// </summary>
    public delegate void addSSUserCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void addUserCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void bICActivatedCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void bModuleActiveCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void checkSelfServicePostCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getCmpListCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getCmpNameCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getCmpTaxNumberCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getCommingInvoiceCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getCustomizationsCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getDBIDCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getInvoiceDetailCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getListStkCntTabCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getOrderDetailCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getOutstandingOrderCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getOverdueInvoiceCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getPastOrderCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getPromotionDetailCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getSSUserListCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getShipmentDetailCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getStkCntTabCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getTopItemGroupCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getTopItemGroupWithItemsCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getUserListCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void getValidpromotionCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void insertFavItemCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isFullCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isICFracQtyCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isSSFullCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isSSUserExistCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isSSUserExistWithNoKeyCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isUserExistCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isUserExistWithNoKeyCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void isValidServerCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void loadSelfServiceCustomerCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void removeSSUserCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void removeSSUserWithNOkeyCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void removeUserCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void removeUserWithNOkeyCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    /// <summary>
    /// Last of the completion delegates. Like most of them it takes the base
    /// AsyncCompletedEventArgs, so completion is signalled without a result value.
    /// </summary>
    public delegate void updateSSUserTimeStampCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    
    public partial class CalcDocTaxCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Stores the reference passed to the constructor without copying it. If the array's owner
        /// later changes element 0, Result returns the new value.
        /// </summary>
        private object[] results;
        /// <summary>
        /// Internal, so only code in this assembly can create one. The exception, cancelled and
        /// userState arguments go to the base class, which exposes them as Error, Cancelled and
        /// UserState.
        /// </summary>
        internal CalcDocTaxCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// RaiseExceptionIfNecessary runs first. With Error set it throws TargetInvocationException
        /// wrapping that error; otherwise, with Cancelled true, it throws
        /// InvalidOperationException. Only then is results[0] unboxed, and the box must hold
        /// exactly a double. For example, { 12.5 } yields 12.5, a boxed float or int throws
        /// InvalidCastException, and a null element throws NullReferenceException.
        /// </summary>
        public double Result { get { this.RaiseExceptionIfNecessary(); return ((double)(this.results[0])); } }
    }
    
    public partial class CheckOrderBelongsUserCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Only index 0 is ever read from this array; any further elements are ignored.
        /// </summary>
        private object[] results;
        internal CheckOrderBelongsUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Unboxes results[0] as bool, so a boxed true returns true. A string such as "true" would
        /// throw InvalidCastException, because no parsing is done.
        /// </summary>
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
    
    public partial class EditOrderCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        /// <summary>
        /// An empty results array is accepted here. The problem only surfaces when Result reads
        /// index 0 after the error and cancel checks pass, throwing IndexOutOfRangeException.
        /// </summary>
        internal EditOrderCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// A reference cast, unlike the unboxing in the double and bool classes above. A null first
        /// element comes back as null, so readers should test for null before touching rows; an
        /// object of another type throws InvalidCastException.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class EditOrderForNewLineHavePositionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal EditOrderForNewLineHavePositionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Returns the same DataTable instance on every read, not a copy. Rows a handler edits or
        /// removes stay changed for any later reader of this args object.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class EditOrderForNewLineHavePositionWithLotSerialCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal EditOrderForNewLineHavePositionWithLotSerialCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Each read repeats the error and cancel check, so for a failed call every access to
        /// Result throws again, not just the first.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class GetCusAndOECommentInvoiceInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        /// <summary>
        /// A null results array is stored without complaint. It only causes a
        /// NullReferenceException when Result indexes it on a call that reported no error and no
        /// cancellation.
        /// </summary>
        internal GetCusAndOECommentInvoiceInfoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Because the base checks come before the index, a call that reports an error or
        /// cancellation throws that base exception even when results is null. A
        /// NullReferenceException from the indexing never masks it.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class GetCusAndOECommentInvoiceInfoWithTRANTPCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetCusAndOECommentInvoiceInfoWithTRANTPCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Error takes precedence over cancellation. When both are set, the getter throws
        /// TargetInvocationException, so a handler that catches only InvalidOperationException
        /// misses that case.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class GetCusAndOEInvoiceInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetCusAndOEInvoiceInfoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// To reach the exception that was passed to the constructor, catch
        /// TargetInvocationException and read its InnerException; that inner exception is the one
        /// stored as Error.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class GetCustomerShipToLocationCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        /// <summary>
        /// The userState argument is handed to the base unchanged and comes back as UserState, and
        /// it may be null. It is the value that lets a handler match this completion to the call
        /// that started it.
        /// </summary>
        internal GetCustomerShipToLocationCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Result carries no link back to the request, so when several calls overlap, UserState is
        /// the way a handler can tell which request this table answers.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class GetDefaultUOMAndItemDescCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetDefaultUOMAndItemDescCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Neither row count nor column types are checked. An empty DataTable with no rows is a
        /// valid Result that the reader must handle.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class GetDefaultUOMAndItemDescListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetDefaultUOMAndItemDescListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Built the same way as the single-item class above: one object array, with only element 0
        /// cast to DataTable.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class GetPricingInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        /// <summary>
        /// As in every args class here, exception and cancelled are not inspected in the
        /// constructor. Both are checked later, each time Result is read.
        /// </summary>
        internal GetPricingInfoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Result has no setter and results is private, so a handler cannot replace the returned
        /// table, although it can still change the table's contents.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class MSOEInvInqPostShipOrInvCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        /// <summary>
        /// Takes the same four arguments in the same order as every other args class in this
        /// namespace, so the code raising any of these events builds them identically.
        /// </summary>
        internal MSOEInvInqPostShipOrInvCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// When Cancelled is true and Error is null, this getter throws InvalidOperationException
        /// regardless of what results holds.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class MSOEInvInqPostShipOrInvPartialCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal MSOEInvInqPostShipOrInvPartialCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// The Partial variant yields the same DataTable type as the full one above, so any
        /// difference between the two lies only in the returned table's contents.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class MSOEInvInqPostShipOrInvPartialSignCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal MSOEInvInqPostShipOrInvPartialSignCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Reading Result inside the handler without a try block lets the base exception escape
        /// into the code that raised the event.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class MSOEInvInqPostShipOrInvSignCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal MSOEInvInqPostShipOrInvSignCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Same cast as the three MSOEInvInqPostShipOrInv classes above. An element of another type
        /// throws InvalidCastException, not a null result.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class MSPostInvoiceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal MSPostInvoiceCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// The value a reader gets depends entirely on element 0 of the stored array; this class
        /// adds no default, so a missing table stays null.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class MSPostOEInvoiceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal MSPostOEInvoiceCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// A handler may test e.Error for null before touching Result, which avoids relying on the
        /// TargetInvocationException the getter would throw.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class MSPostOEInvoiceSignCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal MSPostOEInvoiceSignCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// The Sign variant returns the same DataTable type as MSPostOEInvoice above; only the args
        /// class name differs.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class MSPostOEInvoiceWithHeadersCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal MSPostOEInvoiceWithHeadersCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Like the other posting classes, only the first array element is surfaced. Any extra
        /// values the array holds cannot be reached through this class.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class PostOffNewDocCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal PostOffNewDocCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// For a successful call with results = { table }, this returns that table itself; with
        /// results = { null } it returns null without throwing.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class PostOffNewDocSignCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal PostOffNewDocSignCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Shares the field, constructor and getter pattern of PostOffNewDocCompletedEventArgs.
        /// Code handling one can read the other the same way.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
    public partial class TrialPermissionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal TrialPermissionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// Last args class in the namespace. Like every DataTable Result here, it throws on error
        /// or cancellation, returns null for a null element, and throws InvalidCastException for
        /// any other type.
        /// </summary>
        public System.Data.DataTable Result { get { this.RaiseExceptionIfNecessary(); return ((System.Data.DataTable)(this.results[0])); } }
    }
    
}
