namespace SalesAnywhere.Droid.localhost {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="Service1Soap", Namespace="http://tempuri.org/")]
    public partial class Service1 : System.Web.Services.Protocols.SoapHttpClientProtocol {
        private AuthHeader authHeaderValueField;
        
        private System.Threading.SendOrPostCallback loadSelfServiceCustomerOperationCompleted;

        private System.Threading.SendOrPostCallback GetPromotionOperationCompleted;

        private System.Threading.SendOrPostCallback getValidpromotionOperationCompleted;

        private System.Threading.SendOrPostCallback getPromotionDetailOperationCompleted;

        private System.Threading.SendOrPostCallback checkSelfServicePostOperationCompleted;

        private System.Threading.SendOrPostCallback PostSelfServiceOrderOperationCompleted;

        private System.Threading.SendOrPostCallback InsertPromotionStatisticsOperationCompleted;

        private System.Threading.SendOrPostCallback CreateSQLiteDBOperationCompleted;

        private System.Threading.SendOrPostCallback insertFavItemOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteFavItemOperationCompleted;

        private System.Threading.SendOrPostCallback LoadTopFavItemsOperationCompleted;

        private System.Threading.SendOrPostCallback LoadAllFavItemsOperationCompleted;

        private System.Threading.SendOrPostCallback getTopItemGroupOperationCompleted;

        private System.Threading.SendOrPostCallback getTopItemGroupWithItemsOperationCompleted;

        private System.Threading.SendOrPostCallback SelfServiceSendEmailOperationCompleted;

        private System.Threading.SendOrPostCallback removeSSUserOperationCompleted;

        private System.Threading.SendOrPostCallback removeSSUserWithNOkeyOperationCompleted;

        private System.Threading.SendOrPostCallback getSSUserListOperationCompleted;

        private System.Threading.SendOrPostCallback isSSFullOperationCompleted;

        private System.Threading.SendOrPostCallback isSSUserExistOperationCompleted;

        private System.Threading.SendOrPostCallback isSSUserExistWithNoKeyOperationCompleted;

        private System.Threading.SendOrPostCallback updateSSUserTimeStampOperationCompleted;

        private System.Threading.SendOrPostCallback addSSUserOperationCompleted;

        private System.Threading.SendOrPostCallback GetVersionOperationCompleted;

        private System.Threading.SendOrPostCallback PrepareOfflineDataOperationCompleted;

        private System.Threading.SendOrPostCallback UpdateTokenRecordOperationCompleted;

        private System.Threading.SendOrPostCallback NotificationRcvdOperationCompleted;

        private System.Threading.SendOrPostCallback ZipDownloadedOperationCompleted;

        private System.Threading.SendOrPostCallback CheckOffDBStatusOperationCompleted;

        private System.Threading.SendOrPostCallback CheckDBCanDownloadOperationCompleted;

        private System.Threading.SendOrPostCallback ChangeSSUserPassOperationCompleted;

        private System.Threading.SendOrPostCallback NotifiyInvoiceAmountOperationCompleted;

        private System.Threading.SendOrPostCallback SearchOrderRelatedDocOperationCompleted;

        private System.Threading.SendOrPostCallback GetKittingItemOperationCompleted;

        private System.Threading.SendOrPostCallback GetMiscellaneousItemOperationCompleted;

        private System.Threading.SendOrPostCallback SearchSalesHistoryOperationCompleted;

        private System.Threading.SendOrPostCallback GetInvoiceSerialLotOperationCompleted;

        private System.Threading.SendOrPostCallback PrintSalesHistoryOperationCompleted;

        private System.Threading.SendOrPostCallback GetSalesHistoryDropDownOperationCompleted;

        private System.Threading.SendOrPostCallback bModuleActiveOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteQuotationOperationCompleted;

        private System.Threading.SendOrPostCallback ItemEnquiryOperationCompleted;

        private System.Threading.SendOrPostCallback CheckSerialListOperationCompleted;

        private System.Threading.SendOrPostCallback VoidARInvoiceOperationCompleted;

        private System.Threading.SendOrPostCallback VoidOEInvoiceOperationCompleted;

        private System.Threading.SendOrPostCallback GetCustomerShipToLocationOperationCompleted;

        private System.Threading.SendOrPostCallback GetCusAndOEInvoiceInfoOperationCompleted;

        private System.Threading.SendOrPostCallback GetCusAndOECommentInvoiceInfoOperationCompleted;

        private System.Threading.SendOrPostCallback GetCusAndOECommentInvoiceInfoWithTRANTPOperationCompleted;

        private System.Threading.SendOrPostCallback CheckOrderBelongsUserOperationCompleted;

        private System.Threading.SendOrPostCallback EditOrderOperationCompleted;

        private System.Threading.SendOrPostCallback EditOrderForNewLineHavePositionOperationCompleted;

        private System.Threading.SendOrPostCallback EditOrderForNewLineHavePositionWithLotSerialOperationCompleted;

        private System.Threading.SendOrPostCallback MSOEInvInqPostShipOrInvSignOperationCompleted;

        private System.Threading.SendOrPostCallback MSOEInvInqPostShipOrInvOperationCompleted;

        private System.Threading.SendOrPostCallback MSOEInvInqPostShipOrInvPartialSignOperationCompleted;

        private System.Threading.SendOrPostCallback MSOEInvInqPostShipOrInvPartialOperationCompleted;

        private System.Threading.SendOrPostCallback PostOffInqDocSignOperationCompleted;

        private System.Threading.SendOrPostCallback PostOffInqDocOperationCompleted;

        private System.Threading.SendOrPostCallback GetVariousSettingValueOperationCompleted;

        private System.Threading.SendOrPostCallback getCmpNameOperationCompleted;

        private System.Threading.SendOrPostCallback getStkCntTabOperationCompleted;

        private System.Threading.SendOrPostCallback getListStkCntTabOperationCompleted;

        private System.Threading.SendOrPostCallback NewOEprepaymentOperationCompleted;

        private System.Threading.SendOrPostCallback OEprepaymentOperationCompleted;

        private System.Threading.SendOrPostCallback OEShipmentprepaymentOperationCompleted;

        private System.Threading.SendOrPostCallback GetCCPaymentCodeOperationCompleted;

        private System.Threading.SendOrPostCallback OECCPrepaymentOperationCompleted;

        private System.Threading.SendOrPostCallback IsHttpsOperationCompleted;

        private System.Threading.SendOrPostCallback OEInvoiceprepaymentOperationCompleted;

        private System.Threading.SendOrPostCallback GeneratePrintoutOperationCompleted;

        private System.Threading.SendOrPostCallback GetItemListOperationCompleted;

        private System.Threading.SendOrPostCallback GetCustomerListOperationCompleted;

        private System.Threading.SendOrPostCallback GetCustomerGroupListOperationCompleted;

        private System.Threading.SendOrPostCallback GetAcctSetListOperationCompleted;

        private System.Threading.SendOrPostCallback GetTermsCodeListOperationCompleted;

        private System.Threading.SendOrPostCallback GetBillCycleListOperationCompleted;

        private System.Threading.SendOrPostCallback GetIntProfileListOperationCompleted;

        private System.Threading.SendOrPostCallback GetPriceListOperationCompleted;

        private System.Threading.SendOrPostCallback GetTaxCodeListOperationCompleted;

        private System.Threading.SendOrPostCallback GetSalePersonListOperationCompleted;

        private System.Threading.SendOrPostCallback GetCustomerWithOutstandingOperationCompleted;

        private System.Threading.SendOrPostCallback getOverdueInvoiceOperationCompleted;

        private System.Threading.SendOrPostCallback getOutstandingOrderOperationCompleted;

        private System.Threading.SendOrPostCallback getPastOrderOperationCompleted;

        private System.Threading.SendOrPostCallback getOrderDetailOperationCompleted;

        private System.Threading.SendOrPostCallback getShipmentDetailOperationCompleted;

        private System.Threading.SendOrPostCallback getInvoiceDetailOperationCompleted;

        private System.Threading.SendOrPostCallback getCommingInvoiceOperationCompleted;

        private System.Threading.SendOrPostCallback MSPrintOEReportOperationCompleted;

        private System.Threading.SendOrPostCallback MSPrintOEPickSlipOperationCompleted;

        private System.Threading.SendOrPostCallback MSPrintOEPickSlipSerialLotOperationCompleted;

        private System.Threading.SendOrPostCallback GetItemInfoAndImageOperationCompleted;

        private System.Threading.SendOrPostCallback GetItemInfoAndImage2OperationCompleted;

        private System.Threading.SendOrPostCallback GetItemInfoAndImagewithUomCcyOperationCompleted;

        private System.Threading.SendOrPostCallback PrintDunningLetterWithCommentOperationCompleted;

        private System.Threading.SendOrPostCallback GetARAgingDatesOperationCompleted;

        private System.Threading.SendOrPostCallback PrintDunningLetterOperationCompleted;

        private System.Threading.SendOrPostCallback getCustomizationsOperationCompleted;

        private System.Threading.SendOrPostCallback GetRunCodeOperationCompleted;

        private System.Threading.SendOrPostCallback bICActivatedOperationCompleted;

        private System.Threading.SendOrPostCallback isICFracQtyOperationCompleted;

        private System.Threading.SendOrPostCallback CheckAllowNegativeOperationCompleted;

        private System.Threading.SendOrPostCallback CheckLotStockOperationCompleted;

        private System.Threading.SendOrPostCallback CheckLotListOperationCompleted;

        private System.Threading.SendOrPostCallback CheckUserCustomerGroupOperationCompleted;

        private System.Threading.SendOrPostCallback CheckARCustomerExistOperationCompleted;

        private System.Threading.SendOrPostCallback getCmpTaxNumberOperationCompleted;

        private System.Threading.SendOrPostCallback ConvertPdfToByteOperationCompleted;

        private System.Threading.SendOrPostCallback MSPrintCrystalReceiptOperationCompleted;

        private System.Threading.SendOrPostCallback POSMSPrintCrystalReceiptOperationCompleted;

        private System.Threading.SendOrPostCallback POSPrintGetFileOperationCompleted;

        private System.Threading.SendOrPostCallback MSPrintCrystalReceiptAsPdfOperationCompleted;

        private System.Threading.SendOrPostCallback UnitPriceCheckOperationCompleted;

        private System.Threading.SendOrPostCallback UnitPriceCheckWithLocationOperationCompleted;

        private System.Threading.SendOrPostCallback GetReceiptSizeOperationCompleted;

        private System.Threading.SendOrPostCallback GetPaymentGatewayInfoOperationCompleted;

        private System.Threading.SendOrPostCallback PaymentRequestOperationCompleted;

        private System.Threading.SendOrPostCallback GetItemInfoAndImageInGroupOperationCompleted;

        private System.Threading.SendOrPostCallback GetItemGroupsAndImageOperationCompleted;

        private System.Threading.SendOrPostCallback PrintPaymentSummaryOperationCompleted;

        private System.Threading.SendOrPostCallback SelfServiceSearchItemOperationCompleted;

        private System.Threading.SendOrPostCallback SelfServiceItemDetailOperationCompleted;

        private System.Threading.SendOrPostCallback InputValueOperationCompleted;

        private System.Threading.SendOrPostCallback addUserOperationCompleted;

        private System.Threading.SendOrPostCallback isValidServerOperationCompleted;

        private System.Threading.SendOrPostCallback getCmpListOperationCompleted;

        private System.Threading.SendOrPostCallback getDBIDOperationCompleted;

        private System.Threading.SendOrPostCallback removeUserOperationCompleted;

        private System.Threading.SendOrPostCallback removeUserWithNOkeyOperationCompleted;

        private System.Threading.SendOrPostCallback getUserListOperationCompleted;

        private System.Threading.SendOrPostCallback ConnectAccpacOperationCompleted;

        private System.Threading.SendOrPostCallback DisconnectAccpacOperationCompleted;

        private System.Threading.SendOrPostCallback DisconnectSessionOperationCompleted;

        private System.Threading.SendOrPostCallback MaxUserOperationCompleted;

        private System.Threading.SendOrPostCallback GetExpDateOperationCompleted;

        private System.Threading.SendOrPostCallback CheckIfExpiredOperationCompleted;

        private System.Threading.SendOrPostCallback CnNameOperationCompleted;

        private System.Threading.SendOrPostCallback PerstringOperationCompleted;

        private System.Threading.SendOrPostCallback ConnectSQLOperationCompleted;

        private System.Threading.SendOrPostCallback isFullOperationCompleted;

        private System.Threading.SendOrPostCallback isUserExistOperationCompleted;

        private System.Threading.SendOrPostCallback isUserExistWithNoKeyOperationCompleted;

        private System.Threading.SendOrPostCallback LoadUserOperationCompleted;

        private System.Threading.SendOrPostCallback CanPostOperationCompleted;

        private System.Threading.SendOrPostCallback LoadAllPhyLocOperationCompleted;

        private System.Threading.SendOrPostCallback LoadAllShipViaOperationCompleted;

        private System.Threading.SendOrPostCallback LoadCcyItemPriceListOperationCompleted;

        private System.Threading.SendOrPostCallback LoadCcyItemListPriceListOperationCompleted;

        private System.Threading.SendOrPostCallback getFMTItemCodeOperationCompleted;

        private System.Threading.SendOrPostCallback CheckCustomerOperationCompleted;

        private System.Threading.SendOrPostCallback updateUserTimeStampOperationCompleted;

        private System.Threading.SendOrPostCallback clearHistoryOperationCompleted;

        private System.Threading.SendOrPostCallback writeHistoryOperationCompleted;

        private System.Threading.SendOrPostCallback getHistoryOperationCompleted;

        private System.Threading.SendOrPostCallback ConnectAccpacTestOperationCompleted;

        private System.Threading.SendOrPostCallback isLotOperationCompleted;

        private System.Threading.SendOrPostCallback isSerialOperationCompleted;

        private System.Threading.SendOrPostCallback getcmpOperationCompleted;

        private System.Threading.SendOrPostCallback ConnectAccpacTestingOperationCompleted;

        private System.Threading.SendOrPostCallback isCompatibleOperationCompleted;

        private System.Threading.SendOrPostCallback GetPaymCodesOperationCompleted;

        private System.Threading.SendOrPostCallback GetARCustBalanceOperationCompleted;

        private System.Threading.SendOrPostCallback NeedSignatureOperationCompleted;

        private System.Threading.SendOrPostCallback GetARItemInfoOperationCompleted;

        private System.Threading.SendOrPostCallback GetCustomerInfoWithPXListOperationCompleted;

        private System.Threading.SendOrPostCallback GetCustARDocsOperationCompleted;

        private System.Threading.SendOrPostCallback GetQtyOnSOdtlOperationCompleted;

        private System.Threading.SendOrPostCallback GetQtyOnCommitdtlOperationCompleted;

        private System.Threading.SendOrPostCallback GetQtyOnPOdtlOperationCompleted;

        private System.Threading.SendOrPostCallback isPXactOperationCompleted;

        private System.Threading.SendOrPostCallback GetDefaultUOMAndItemDescListOperationCompleted;

        private System.Threading.SendOrPostCallback GetDefaultUOMAndItemDescOperationCompleted;

        private System.Threading.SendOrPostCallback GetPricingInfoOperationCompleted;

        private System.Threading.SendOrPostCallback MSPostInvoiceOperationCompleted;

        private System.Threading.SendOrPostCallback MSPostOEInvoiceSignOperationCompleted;

        private System.Threading.SendOrPostCallback MSPostOEInvoiceWithHeadersOperationCompleted;

        private System.Threading.SendOrPostCallback CalcDocTaxOperationCompleted;

        private System.Threading.SendOrPostCallback MSPostOEInvoiceOperationCompleted;

        private System.Threading.SendOrPostCallback PostOffNewDocSignOperationCompleted;

        private System.Threading.SendOrPostCallback PostOffNewDocOperationCompleted;

        private System.Threading.SendOrPostCallback TrialPermissionOperationCompleted;

        private System.Threading.SendOrPostCallback istrialOperationCompleted;

        private System.Threading.SendOrPostCallback SearchFuncOperationCompleted;

        private System.Threading.SendOrPostCallback SearchFuncShipViaIsUserOperationCompleted;

        private System.Threading.SendOrPostCallback SearchFuncWithCondOperationCompleted;

        private System.Threading.SendOrPostCallback MSPostReceiptOperationCompleted;

        private System.Threading.SendOrPostCallback MSPrintReceiptOperationCompleted;

        private System.Threading.SendOrPostCallback CheckLotForIssuesWithQtyOperationCompleted;

        private System.Threading.SendOrPostCallback CheckLotForIssuesOperationCompleted;

        private System.Threading.SendOrPostCallback GetICItemNoInfoOperationCompleted;

        private System.Threading.SendOrPostCallback GetICItemNoInfoListOperationCompleted;

        private System.Threading.SendOrPostCallback GetOEPXInfoOperationCompleted;

        private System.Threading.SendOrPostCallback GetOEPXInfoWithUnitPxOperationCompleted;

        private System.Threading.SendOrPostCallback GetConvFactorOfItemOperationCompleted;

        private System.Threading.SendOrPostCallback CheckARFuncInvTotWithDateRangeOperationCompleted;

        private System.Threading.SendOrPostCallback CheckOEFuncInvTotWithDateRangeOperationCompleted;

        private System.Threading.SendOrPostCallback GetCusInfoAndInvInfoOperationCompleted;

        private System.Threading.SendOrPostCallback AddCustomerOperationCompleted;

        private System.Threading.SendOrPostCallback UpdateCustomerOperationCompleted;

        private System.Threading.SendOrPostCallback CheckSerialForIssuesOperationCompleted;

        private System.Threading.SendOrPostCallback GetSerialFmtOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        /// <remarks/>
        public Service1() {
            this.Url = "http://localhost/MS/Service1.asmx";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

		/// <remarks/>
		public AuthHeader AuthHeaderValue {
            get {
                return this.authHeaderValueField;
            }
            set {
                this.authHeaderValueField = value;
            }
        }
        
        /// <remarks/>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
		/// <remarks/>
		public event loadSelfServiceCustomerCompletedEventHandler loadSelfServiceCustomerCompleted;

		/// <remarks/>
		public event GetPromotionCompletedEventHandler GetPromotionCompleted;

		/// <remarks/>
		public event getValidpromotionCompletedEventHandler getValidpromotionCompleted;

		/// <remarks/>
		public event getPromotionDetailCompletedEventHandler getPromotionDetailCompleted;

		/// <remarks/>
		public event checkSelfServicePostCompletedEventHandler checkSelfServicePostCompleted;

		/// <remarks/>
		public event PostSelfServiceOrderCompletedEventHandler PostSelfServiceOrderCompleted;

		/// <remarks/>
		public event InsertPromotionStatisticsCompletedEventHandler InsertPromotionStatisticsCompleted;

		/// <remarks/>
		public event CreateSQLiteDBCompletedEventHandler CreateSQLiteDBCompleted;

		/// <remarks/>
		public event insertFavItemCompletedEventHandler insertFavItemCompleted;

		/// <remarks/>
		public event DeleteFavItemCompletedEventHandler DeleteFavItemCompleted;

		/// <remarks/>
		public event LoadTopFavItemsCompletedEventHandler LoadTopFavItemsCompleted;

		/// <remarks/>
		public event LoadAllFavItemsCompletedEventHandler LoadAllFavItemsCompleted;

		/// <remarks/>
		public event getTopItemGroupCompletedEventHandler getTopItemGroupCompleted;

		/// <remarks/>
		public event getTopItemGroupWithItemsCompletedEventHandler getTopItemGroupWithItemsCompleted;

		/// <remarks/>
		public event SelfServiceSendEmailCompletedEventHandler SelfServiceSendEmailCompleted;

		/// <remarks/>
		public event removeSSUserCompletedEventHandler removeSSUserCompleted;

		/// <remarks/>
		public event removeSSUserWithNOkeyCompletedEventHandler removeSSUserWithNOkeyCompleted;

		/// <remarks/>
		public event getSSUserListCompletedEventHandler getSSUserListCompleted;

		/// <remarks/>
		public event isSSFullCompletedEventHandler isSSFullCompleted;

		/// <remarks/>
		public event isSSUserExistCompletedEventHandler isSSUserExistCompleted;

		/// <remarks/>
		public event isSSUserExistWithNoKeyCompletedEventHandler isSSUserExistWithNoKeyCompleted;

		/// <remarks/>
		public event updateSSUserTimeStampCompletedEventHandler updateSSUserTimeStampCompleted;

		/// <remarks/>
		public event addSSUserCompletedEventHandler addSSUserCompleted;

		/// <remarks/>
		public event GetVersionCompletedEventHandler GetVersionCompleted;

		/// <remarks/>
		public event PrepareOfflineDataCompletedEventHandler PrepareOfflineDataCompleted;

		/// <remarks/>
		public event UpdateTokenRecordCompletedEventHandler UpdateTokenRecordCompleted;

		/// <remarks/>
		public event NotificationRcvdCompletedEventHandler NotificationRcvdCompleted;

		/// <remarks/>
		public event ZipDownloadedCompletedEventHandler ZipDownloadedCompleted;

		/// <remarks/>
		public event CheckOffDBStatusCompletedEventHandler CheckOffDBStatusCompleted;

		/// <remarks/>
		public event CheckDBCanDownloadCompletedEventHandler CheckDBCanDownloadCompleted;

		/// <remarks/>
		public event ChangeSSUserPassCompletedEventHandler ChangeSSUserPassCompleted;

		/// <remarks/>
		public event NotifiyInvoiceAmountCompletedEventHandler NotifiyInvoiceAmountCompleted;

		/// <remarks/>
		public event SearchOrderRelatedDocCompletedEventHandler SearchOrderRelatedDocCompleted;

		/// <remarks/>
		public event GetKittingItemCompletedEventHandler GetKittingItemCompleted;

		/// <remarks/>
		public event GetMiscellaneousItemCompletedEventHandler GetMiscellaneousItemCompleted;

		/// <remarks/>
		public event SearchSalesHistoryCompletedEventHandler SearchSalesHistoryCompleted;

		/// <remarks/>
		public event GetInvoiceSerialLotCompletedEventHandler GetInvoiceSerialLotCompleted;

		/// <remarks/>
		public event PrintSalesHistoryCompletedEventHandler PrintSalesHistoryCompleted;

		/// <remarks/>
		public event GetSalesHistoryDropDownCompletedEventHandler GetSalesHistoryDropDownCompleted;

		/// <remarks/>
		public event bModuleActiveCompletedEventHandler bModuleActiveCompleted;

		/// <remarks/>
		public event DeleteQuotationCompletedEventHandler DeleteQuotationCompleted;

		/// <remarks/>
		public event ItemEnquiryCompletedEventHandler ItemEnquiryCompleted;

		/// <remarks/>
		public event CheckSerialListCompletedEventHandler CheckSerialListCompleted;

		/// <remarks/>
		public event VoidARInvoiceCompletedEventHandler VoidARInvoiceCompleted;

		/// <remarks/>
		public event VoidOEInvoiceCompletedEventHandler VoidOEInvoiceCompleted;

		/// <remarks/>
		public event GetCustomerShipToLocationCompletedEventHandler GetCustomerShipToLocationCompleted;

		/// <remarks/>
		public event GetCusAndOEInvoiceInfoCompletedEventHandler GetCusAndOEInvoiceInfoCompleted;

		/// <remarks/>
		public event GetCusAndOECommentInvoiceInfoCompletedEventHandler GetCusAndOECommentInvoiceInfoCompleted;

		/// <remarks/>
		public event GetCusAndOECommentInvoiceInfoWithTRANTPCompletedEventHandler GetCusAndOECommentInvoiceInfoWithTRANTPCompleted;

		/// <remarks/>
		public event CheckOrderBelongsUserCompletedEventHandler CheckOrderBelongsUserCompleted;

		/// <remarks/>
		public event EditOrderCompletedEventHandler EditOrderCompleted;

		/// <remarks/>
		public event EditOrderForNewLineHavePositionCompletedEventHandler EditOrderForNewLineHavePositionCompleted;

		/// <remarks/>
		public event EditOrderForNewLineHavePositionWithLotSerialCompletedEventHandler EditOrderForNewLineHavePositionWithLotSerialCompleted;

		/// <remarks/>
		public event MSOEInvInqPostShipOrInvSignCompletedEventHandler MSOEInvInqPostShipOrInvSignCompleted;

		/// <remarks/>
		public event MSOEInvInqPostShipOrInvCompletedEventHandler MSOEInvInqPostShipOrInvCompleted;

		/// <remarks/>
		public event MSOEInvInqPostShipOrInvPartialSignCompletedEventHandler MSOEInvInqPostShipOrInvPartialSignCompleted;

		/// <remarks/>
		public event MSOEInvInqPostShipOrInvPartialCompletedEventHandler MSOEInvInqPostShipOrInvPartialCompleted;

		/// <remarks/>
		public event PostOffInqDocSignCompletedEventHandler PostOffInqDocSignCompleted;

		/// <remarks/>
		public event PostOffInqDocCompletedEventHandler PostOffInqDocCompleted;

		/// <remarks/>
		public event GetVariousSettingValueCompletedEventHandler GetVariousSettingValueCompleted;

		/// <remarks/>
		public event getCmpNameCompletedEventHandler getCmpNameCompleted;

		/// <remarks/>
		public event getStkCntTabCompletedEventHandler getStkCntTabCompleted;

		/// <remarks/>
		public event getListStkCntTabCompletedEventHandler getListStkCntTabCompleted;

		/// <remarks/>
		public event NewOEprepaymentCompletedEventHandler NewOEprepaymentCompleted;

		/// <remarks/>
		public event OEprepaymentCompletedEventHandler OEprepaymentCompleted;

		/// <remarks/>
		public event OEShipmentprepaymentCompletedEventHandler OEShipmentprepaymentCompleted;

		/// <remarks/>
		public event GetCCPaymentCodeCompletedEventHandler GetCCPaymentCodeCompleted;

		/// <remarks/>
		public event OECCPrepaymentCompletedEventHandler OECCPrepaymentCompleted;

		/// <remarks/>
		public event IsHttpsCompletedEventHandler IsHttpsCompleted;

		/// <remarks/>
		public event OEInvoiceprepaymentCompletedEventHandler OEInvoiceprepaymentCompleted;

		/// <remarks/>
		public event GeneratePrintoutCompletedEventHandler GeneratePrintoutCompleted;

		/// <remarks/>
		public event GetItemListCompletedEventHandler GetItemListCompleted;

		/// <remarks/>
		public event GetCustomerListCompletedEventHandler GetCustomerListCompleted;

		/// <remarks/>
		public event GetCustomerGroupListCompletedEventHandler GetCustomerGroupListCompleted;

		/// <remarks/>
		public event GetAcctSetListCompletedEventHandler GetAcctSetListCompleted;

		/// <remarks/>
		public event GetTermsCodeListCompletedEventHandler GetTermsCodeListCompleted;

		/// <remarks/>
		public event GetBillCycleListCompletedEventHandler GetBillCycleListCompleted;

		/// <remarks/>
		public event GetIntProfileListCompletedEventHandler GetIntProfileListCompleted;

		/// <remarks/>
		public event GetPriceListCompletedEventHandler GetPriceListCompleted;

		/// <remarks/>
		public event GetTaxCodeListCompletedEventHandler GetTaxCodeListCompleted;

		/// <remarks/>
		public event GetSalePersonListCompletedEventHandler GetSalePersonListCompleted;

		/// <remarks/>
		public event GetCustomerWithOutstandingCompletedEventHandler GetCustomerWithOutstandingCompleted;

		/// <remarks/>
		public event getOverdueInvoiceCompletedEventHandler getOverdueInvoiceCompleted;

		/// <remarks/>
		public event getOutstandingOrderCompletedEventHandler getOutstandingOrderCompleted;

		/// <remarks/>
		public event getPastOrderCompletedEventHandler getPastOrderCompleted;

		/// <remarks/>
		public event getOrderDetailCompletedEventHandler getOrderDetailCompleted;

		/// <remarks/>
		public event getShipmentDetailCompletedEventHandler getShipmentDetailCompleted;

		/// <remarks/>
		public event getInvoiceDetailCompletedEventHandler getInvoiceDetailCompleted;

		/// <remarks/>
		public event getCommingInvoiceCompletedEventHandler getCommingInvoiceCompleted;

		/// <remarks/>
		public event MSPrintOEReportCompletedEventHandler MSPrintOEReportCompleted;

		/// <remarks/>
		public event MSPrintOEPickSlipCompletedEventHandler MSPrintOEPickSlipCompleted;

		/// <remarks/>
		public event MSPrintOEPickSlipSerialLotCompletedEventHandler MSPrintOEPickSlipSerialLotCompleted;

		/// <remarks/>
		public event GetItemInfoAndImageCompletedEventHandler GetItemInfoAndImageCompleted;

		/// <remarks/>
		public event GetItemInfoAndImage2CompletedEventHandler GetItemInfoAndImage2Completed;

		/// <remarks/>
		public event GetItemInfoAndImagewithUomCcyCompletedEventHandler GetItemInfoAndImagewithUomCcyCompleted;

		/// <remarks/>
		public event PrintDunningLetterWithCommentCompletedEventHandler PrintDunningLetterWithCommentCompleted;

		/// <remarks/>
		public event GetARAgingDatesCompletedEventHandler GetARAgingDatesCompleted;

		/// <remarks/>
		public event PrintDunningLetterCompletedEventHandler PrintDunningLetterCompleted;

		/// <remarks/>
		public event getCustomizationsCompletedEventHandler getCustomizationsCompleted;

		/// <remarks/>
		public event GetRunCodeCompletedEventHandler GetRunCodeCompleted;

		/// <remarks/>
		public event bICActivatedCompletedEventHandler bICActivatedCompleted;

		/// <remarks/>
		public event isICFracQtyCompletedEventHandler isICFracQtyCompleted;

		/// <remarks/>
		public event CheckAllowNegativeCompletedEventHandler CheckAllowNegativeCompleted;

		/// <remarks/>
		public event CheckLotStockCompletedEventHandler CheckLotStockCompleted;

		/// <remarks/>
		public event CheckLotListCompletedEventHandler CheckLotListCompleted;

		/// <remarks/>
		public event CheckUserCustomerGroupCompletedEventHandler CheckUserCustomerGroupCompleted;

		/// <remarks/>
		public event CheckARCustomerExistCompletedEventHandler CheckARCustomerExistCompleted;

		/// <remarks/>
		public event getCmpTaxNumberCompletedEventHandler getCmpTaxNumberCompleted;

		/// <remarks/>
		public event ConvertPdfToByteCompletedEventHandler ConvertPdfToByteCompleted;

		/// <remarks/>
		public event MSPrintCrystalReceiptCompletedEventHandler MSPrintCrystalReceiptCompleted;

		/// <remarks/>
		public event POSMSPrintCrystalReceiptCompletedEventHandler POSMSPrintCrystalReceiptCompleted;

		/// <remarks/>
		public event POSPrintGetFileCompletedEventHandler POSPrintGetFileCompleted;

		/// <remarks/>
		public event MSPrintCrystalReceiptAsPdfCompletedEventHandler MSPrintCrystalReceiptAsPdfCompleted;

		/// <remarks/>
		public event UnitPriceCheckCompletedEventHandler UnitPriceCheckCompleted;

		/// <remarks/>
		public event UnitPriceCheckWithLocationCompletedEventHandler UnitPriceCheckWithLocationCompleted;

		/// <remarks/>
		public event GetReceiptSizeCompletedEventHandler GetReceiptSizeCompleted;

		/// <remarks/>
		public event GetPaymentGatewayInfoCompletedEventHandler GetPaymentGatewayInfoCompleted;

		/// <remarks/>
		public event PaymentRequestCompletedEventHandler PaymentRequestCompleted;

		/// <remarks/>
		public event GetItemInfoAndImageInGroupCompletedEventHandler GetItemInfoAndImageInGroupCompleted;

		/// <remarks/>
		public event GetItemGroupsAndImageCompletedEventHandler GetItemGroupsAndImageCompleted;

		/// <remarks/>
		public event PrintPaymentSummaryCompletedEventHandler PrintPaymentSummaryCompleted;

		/// <remarks/>
		public event SelfServiceSearchItemCompletedEventHandler SelfServiceSearchItemCompleted;

		/// <remarks/>
		public event SelfServiceItemDetailCompletedEventHandler SelfServiceItemDetailCompleted;

		/// <remarks/>
		public event InputValueCompletedEventHandler InputValueCompleted;


		/// <remarks/>
		public event addUserCompletedEventHandler addUserCompleted;

		/// <remarks/>
		public event isValidServerCompletedEventHandler isValidServerCompleted;

		/// <remarks/>
		public event getCmpListCompletedEventHandler getCmpListCompleted;

		/// <remarks/>
		public event getDBIDCompletedEventHandler getDBIDCompleted;

		/// <remarks/>
		public event removeUserCompletedEventHandler removeUserCompleted;

		/// <remarks/>
		public event removeUserWithNOkeyCompletedEventHandler removeUserWithNOkeyCompleted;

		/// <remarks/>
		public event getUserListCompletedEventHandler getUserListCompleted;

		/// <remarks/>
		public event ConnectAccpacCompletedEventHandler ConnectAccpacCompleted;


		/// <remarks/>
		public event DisconnectAccpacCompletedEventHandler DisconnectAccpacCompleted;

		/// <remarks/>
		public event DisconnectSessionCompletedEventHandler DisconnectSessionCompleted;

		/// <remarks/>
		public event MaxUserCompletedEventHandler MaxUserCompleted;

		/// <remarks/>
		public event GetExpDateCompletedEventHandler GetExpDateCompleted;

		/// <remarks/>
		public event CheckIfExpiredCompletedEventHandler CheckIfExpiredCompleted;

		/// <remarks/>
		public event CnNameCompletedEventHandler CnNameCompleted;

		/// <remarks/>
		public event PerstringCompletedEventHandler PerstringCompleted;

		/// <remarks/>
		public event ConnectSQLCompletedEventHandler ConnectSQLCompleted;

		/// <remarks/>
		public event isFullCompletedEventHandler isFullCompleted;

		/// <remarks/>
		public event isUserExistCompletedEventHandler isUserExistCompleted;

		/// <remarks/>
		public event isUserExistWithNoKeyCompletedEventHandler isUserExistWithNoKeyCompleted;

		/// <remarks/>
		public event LoadUserCompletedEventHandler LoadUserCompleted;

		/// <remarks/>
		public event CanPostCompletedEventHandler CanPostCompleted;

		/// <remarks/>
		public event LoadAllPhyLocCompletedEventHandler LoadAllPhyLocCompleted;
    }
}
