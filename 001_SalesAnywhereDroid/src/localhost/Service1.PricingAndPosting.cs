/*
 * Calls SOAP operations on a remote service for item unit-of-measure and description lookup,
 * pricing, tax calculation, order and invoice posting, and a permission check, returning
 * DataTables or, for tax, a double. Each operation is a blocking method that hands its arguments
 * in declared order to the base class Invoke and casts the first result, plus two Async overloads
 * that start the same call through InvokeAsync without waiting. The async path keeps one
 * SendOrPostCallback per operation in a lazily filled field; when a call ends, a private handler
 * rewraps the base class's InvokeCompletedEventArgs and raises the matching Completed event if
 * anyone listens. All operations but TrialPermission send the AuthHeaderValue member as a SOAP
 * header.
 */
namespace SalesAnywhere.Droid.localhost {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;

    public partial class Service1 : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetDefaultUOMAndItemDescList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        public System.Data.DataTable GetDefaultUOMAndItemDescList(string[] strItemNo, string strCusID, string cmpName) {
            // Invoke finds this method's SOAP metadata by the name string and matches the array to
            // its parameters by position, so the array order must follow the signature. With
            // wrapped literal style, the parameter names become the XML element names in the
            // request, so renaming a parameter changes what the server receives. The string array
            // is sent as a list of string elements, one per item number. The call blocks the
            // calling thread until the reply arrives, and a SOAP fault from the server surfaces as
            // an exception thrown here.
            object[] results = this.Invoke("GetDefaultUOMAndItemDescList", new object[] {
                        strItemNo,
                        strCusID,
                        cmpName});
            // The return value sits at index 0 of the results array, and any out parameters would
            // follow it. A reference cast lets a null result pass through, so callers can receive
            // a null table as well as an empty one.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void GetDefaultUOMAndItemDescListAsync(string[] strItemNo, string strCusID, string cmpName) {
            // Convenience overload that passes a null userState, so the completed event's
            // UserState will be null and overlapping calls from this overload can't be told apart
            // by it.
            this.GetDefaultUOMAndItemDescListAsync(strItemNo, strCusID, cmpName, null);
        }
        
        /// <remarks/>
        public void GetDefaultUOMAndItemDescListAsync(string[] strItemNo, string strCusID, string cmpName, object userState) {
            // The delegate is built on the first async call only and then reused, so every later
            // call to this operation shares the same completion callback field.
            if ((this.GetDefaultUOMAndItemDescListOperationCompleted == null)) {
                // The callback is bound to this instance's handler; the base class invokes it once
                // the reply, an error or a cancellation is in.
                this.GetDefaultUOMAndItemDescListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDefaultUOMAndItemDescListOperationCompleted);
            }
            // InvokeAsync returns at once; the base class captures the caller's synchronization
            // context, so on a UI thread the callback is posted back to that thread. The userState
            // travels with the operation and comes back in the event args.
            this.InvokeAsync("GetDefaultUOMAndItemDescList", new object[] {
                        strItemNo,
                        strCusID,
                        cmpName}, this.GetDefaultUOMAndItemDescListOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs once per finished async call and receives the base class's completion data as an
        /// untyped object.
        /// </summary>
        private void OnGetDefaultUOMAndItemDescListOperationCompleted(object arg) {
            // With no subscriber the outcome, including any error, is dropped without notice.
            if ((this.GetDefaultUOMAndItemDescListCompleted != null)) {
                // The cast is valid because the base class always passes InvokeCompletedEventArgs
                // to callbacks registered through InvokeAsync.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are copied into an args type specific to
                // this operation; when Error is set or Cancelled is true, the Results array should
                // not be read.
                this.GetDefaultUOMAndItemDescListCompleted(this, new GetDefaultUOMAndItemDescListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetDefaultUOMAndItemDesc", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetDefaultUOMAndItemDesc(string strItemNo, string strCusID, string cmpName) {
            // Single-item form of the list lookup above: one item number instead of an array, with
            // the same customer and company arguments in the same order.
            object[] results = this.Invoke("GetDefaultUOMAndItemDesc", new object[] {
                        strItemNo,
                        strCusID,
                        cmpName});
            // A null result comes back as a null table rather than throwing, since this is a
            // reference cast.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void GetDefaultUOMAndItemDescAsync(string strItemNo, string strCusID, string cmpName) {
            // Forwards with a null userState to the four-argument overload, which does the actual
            // work.
            this.GetDefaultUOMAndItemDescAsync(strItemNo, strCusID, cmpName, null);
        }
        
        /// <remarks/>
        public void GetDefaultUOMAndItemDescAsync(string strItemNo, string strCusID, string cmpName, object userState) {
            // Filled only once per client instance, so repeated async lookups reuse one callback.
            if ((this.GetDefaultUOMAndItemDescOperationCompleted == null)) {
                this.GetDefaultUOMAndItemDescOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDefaultUOMAndItemDescOperationCompleted);
            }
            // Starts the request in the background; the reply later arrives through the handler
            // below on the captured context.
            this.InvokeAsync("GetDefaultUOMAndItemDesc", new object[] {
                        strItemNo,
                        strCusID,
                        cmpName}, this.GetDefaultUOMAndItemDescOperationCompleted, userState);
        }
        
        /// <summary>
        /// Receives the finished single-item lookup from the base class.
        /// </summary>
        private void OnGetDefaultUOMAndItemDescOperationCompleted(object arg) {
            // If no handler is attached to the completed event, the returned table is discarded.
            if ((this.GetDefaultUOMAndItemDescCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The error and cancel flags are carried over unchanged, so a failed lookup is
                // reported through the event rather than by an exception at the call site.
                this.GetDefaultUOMAndItemDescCompleted(this, new GetDefaultUOMAndItemDescCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetPricingInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        public System.Data.DataTable GetPricingInfo(string strCustNo, string strItemNo, string strCurrencyCode, string strUOM, string strPriceList, double QTY, string cmpName, string editUPX) {
            // Eight arguments go to the server in exactly this order. QTY is a double and is
            // written as an XML double, so a value such as 2.5 keeps its fraction on the wire. The
            // remaining arguments are strings and are passed through as given, with no checks on
            // the client side.
            object[] results = this.Invoke("GetPricingInfo", new object[] {
                        strCustNo,
                        strItemNo,
                        strCurrencyCode,
                        strUOM,
                        strPriceList,
                        QTY,
                        cmpName,
                        editUPX});
            // The pricing result is read from index 0 and handed back to the caller as a table.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void GetPricingInfoAsync(string strCustNo, string strItemNo, string strCurrencyCode, string strUOM, string strPriceList, double QTY, string cmpName, string editUPX) {
            // Passes every pricing argument through unchanged and adds a null userState.
            this.GetPricingInfoAsync(strCustNo, strItemNo, strCurrencyCode, strUOM, strPriceList, QTY, cmpName, editUPX, null);
        }
        
        /// <remarks/>
        public void GetPricingInfoAsync(string strCustNo, string strItemNo, string strCurrencyCode, string strUOM, string strPriceList, double QTY, string cmpName, string editUPX, object userState) {
            // One shared callback per client is created on first use and kept for the life of the
            // instance.
            if ((this.GetPricingInfoOperationCompleted == null)) {
                this.GetPricingInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPricingInfoOperationCompleted);
            }
            // The argument array repeats the synchronous method's order; a mismatch between the
            // two would send values under the wrong element names.
            this.InvokeAsync("GetPricingInfo", new object[] {
                        strCustNo,
                        strItemNo,
                        strCurrencyCode,
                        strUOM,
                        strPriceList,
                        QTY,
                        cmpName,
                        editUPX}, this.GetPricingInfoOperationCompleted, userState);
        }
        
        /// <summary>
        /// Invoked by the base class when a pricing request ends, whether it succeeded, failed or
        /// was cancelled.
        /// </summary>
        private void OnGetPricingInfoOperationCompleted(object arg) {
            // Callers that only start the async call and never subscribe get no pricing data back.
            if ((this.GetPricingInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Builds the pricing-specific args from the generic completion data and raises the
                // event on the current instance.
                this.GetPricingInfoCompleted(this, new GetPricingInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/MSPostInvoice", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        public System.Data.DataTable MSPostInvoice(string strCustNo, System.Data.DataTable datItemList, string strBarCodeUsr, string cmpName) {
            // The item list table is serialized into the request body together with its schema, so
            // the server can rebuild its columns from the XML. The other three arguments are plain
            // strings that follow it in declared order.
            object[] results = this.Invoke("MSPostInvoice", new object[] {
                        strCustNo,
                        datItemList,
                        strBarCodeUsr,
                        cmpName});
            // The posting outcome comes back as a table taken from index 0 of the results.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void MSPostInvoiceAsync(string strCustNo, System.Data.DataTable datItemList, string strBarCodeUsr, string cmpName) {
            // Forwards the invoice arguments with a null userState.
            this.MSPostInvoiceAsync(strCustNo, datItemList, strBarCodeUsr, cmpName, null);
        }
        
        /// <remarks/>
        public void MSPostInvoiceAsync(string strCustNo, System.Data.DataTable datItemList, string strBarCodeUsr, string cmpName, object userState) {
            // The callback delegate for invoice posting is created once and stored for later
            // calls.
            if ((this.MSPostInvoiceOperationCompleted == null)) {
                this.MSPostInvoiceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMSPostInvoiceOperationCompleted);
            }
            // Sends the same four arguments as the blocking version, but without waiting for the
            // reply.
            this.InvokeAsync("MSPostInvoice", new object[] {
                        strCustNo,
                        datItemList,
                        strBarCodeUsr,
                        cmpName}, this.MSPostInvoiceOperationCompleted, userState);
        }
        
        /// <summary>
        /// Handles the end of an async invoice post.
        /// </summary>
        private void OnMSPostInvoiceOperationCompleted(object arg) {
            // Without a subscriber, a failed post raises nothing and stays silent.
            if ((this.MSPostInvoiceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Copies the completion data into the invoice-specific args before raising the
                // event.
                this.MSPostInvoiceCompleted(this, new MSPostInvoiceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/MSPostOEInvoiceSign", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable MSPostOEInvoiceSign(string strCustNo, System.Data.DataTable datItemList, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string strOEPriceList, string cmpName, int PostFlag, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string strClientUsr, string encodedSign) {
            // Nineteen arguments are sent in declared order: the customer, the item, lot and
            // serial tables, the price list and company, the int PostFlag, nine ship-to strings, a
            // comment, the client user and encodedSign as the last string. Inserting or reordering
            // a parameter changes the position and the element name of every value after it.
            object[] results = this.Invoke("MSPostOEInvoiceSign", new object[] {
                        strCustNo,
                        datItemList,
                        datLotItem,
                        datSerialItem,
                        strOEPriceList,
                        cmpName,
                        PostFlag,
                        shiptoname,
                        shiptoaddr1,
                        shiptoaddr2,
                        shiptoaddr3,
                        shiptoaddr4,
                        shiptocity,
                        shiptostate,
                        shiptopostal,
                        shiptocountry,
                        strOEComment,
                        strClientUsr,
                        encodedSign});
            // Index 0 of the results holds the table returned for this signed posting.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void MSPostOEInvoiceSignAsync(string strCustNo, System.Data.DataTable datItemList, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string strOEPriceList, string cmpName, int PostFlag, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string strClientUsr, string encodedSign) {
            // Passes all nineteen arguments through and appends a null userState as the twentieth.
            this.MSPostOEInvoiceSignAsync(strCustNo, datItemList, datLotItem, datSerialItem, strOEPriceList, cmpName, PostFlag, shiptoname, shiptoaddr1, shiptoaddr2, shiptoaddr3, shiptoaddr4, shiptocity, shiptostate, shiptopostal, shiptocountry, strOEComment, strClientUsr, encodedSign, null);
        }
        
        /// <remarks/>
        public void MSPostOEInvoiceSignAsync(string strCustNo, System.Data.DataTable datItemList, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string strOEPriceList, string cmpName, int PostFlag, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string strClientUsr, string encodedSign, object userState) {
            // The callback for signed posting is built on first use and reused by every later
            // async call.
            if ((this.MSPostOEInvoiceSignOperationCompleted == null)) {
                this.MSPostOEInvoiceSignOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMSPostOEInvoiceSignOperationCompleted);
            }
            // Same argument array as the blocking call; the reply comes back later through the
            // handler below.
            this.InvokeAsync("MSPostOEInvoiceSign", new object[] {
                        strCustNo,
                        datItemList,
                        datLotItem,
                        datSerialItem,
                        strOEPriceList,
                        cmpName,
                        PostFlag,
                        shiptoname,
                        shiptoaddr1,
                        shiptoaddr2,
                        shiptoaddr3,
                        shiptoaddr4,
                        shiptocity,
                        shiptostate,
                        shiptopostal,
                        shiptocountry,
                        strOEComment,
                        strClientUsr,
                        encodedSign}, this.MSPostOEInvoiceSignOperationCompleted, userState);
        }
        
        /// <summary>
        /// Called when an async signed posting has finished.
        /// </summary>
        private void OnMSPostOEInvoiceSignOperationCompleted(object arg) {
            // Nothing is raised when no handler is attached.
            if ((this.MSPostOEInvoiceSignCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the generic completion data in the signed-posting args type and raises the
                // event.
                this.MSPostOEInvoiceSignCompleted(this, new MSPostOEInvoiceSignCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/MSPostOEInvoiceWithHeaders", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable MSPostOEInvoiceWithHeaders(System.Data.DataTable headerTable, System.Data.DataTable datItemList, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string cmpName, int PostFlag, string strClientUsr, string encodedSign, string dbname) {
            // Unlike the other posting calls, the customer and ship-to details come in a header
            // table instead of separate strings, followed by the item, lot and serial tables. The
            // company, flag, user, signature and database name follow in that order.
            object[] results = this.Invoke("MSPostOEInvoiceWithHeaders", new object[] {
                        headerTable,
                        datItemList,
                        datLotItem,
                        datSerialItem,
                        cmpName,
                        PostFlag,
                        strClientUsr,
                        encodedSign,
                        dbname});
            // The table at index 0 is the server's answer to the header-based posting.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void MSPostOEInvoiceWithHeadersAsync(System.Data.DataTable headerTable, System.Data.DataTable datItemList, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string cmpName, int PostFlag, string strClientUsr, string encodedSign, string dbname) {
            // Forwards the nine arguments with a null userState.
            this.MSPostOEInvoiceWithHeadersAsync(headerTable, datItemList, datLotItem, datSerialItem, cmpName, PostFlag, strClientUsr, encodedSign, dbname, null);
        }
        
        /// <remarks/>
        public void MSPostOEInvoiceWithHeadersAsync(System.Data.DataTable headerTable, System.Data.DataTable datItemList, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string cmpName, int PostFlag, string strClientUsr, string encodedSign, string dbname, object userState) {
            // The callback is set on first use only and then shared by later calls.
            if ((this.MSPostOEInvoiceWithHeadersOperationCompleted == null)) {
                this.MSPostOEInvoiceWithHeadersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMSPostOEInvoiceWithHeadersOperationCompleted);
            }
            // Starts the header-based posting in the background, using the same argument order as
            // the blocking call.
            this.InvokeAsync("MSPostOEInvoiceWithHeaders", new object[] {
                        headerTable,
                        datItemList,
                        datLotItem,
                        datSerialItem,
                        cmpName,
                        PostFlag,
                        strClientUsr,
                        encodedSign,
                        dbname}, this.MSPostOEInvoiceWithHeadersOperationCompleted, userState);
        }
        
        /// <summary>
        /// Receives the result of an async header-based posting.
        /// </summary>
        private void OnMSPostOEInvoiceWithHeadersOperationCompleted(object arg) {
            // If nobody subscribes, the result and any error are lost.
            if ((this.MSPostOEInvoiceWithHeadersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The header-based posting's completion is passed on through its own args type.
                this.MSPostOEInvoiceWithHeadersCompleted(this, new MSPostOEInvoiceWithHeadersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CalcDocTax", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public double CalcDocTax(System.Data.DataTable headerTable, System.Data.DataTable datItemList, string cmpName, string strClientUsr, string dbname) {
            // Sends a header table and an item table so the server can compute the tax, and
            // returns the amount without posting anything. The three strings identify the company,
            // the user and the database.
            object[] results = this.Invoke("CalcDocTax", new object[] {
                        headerTable,
                        datItemList,
                        cmpName,
                        strClientUsr,
                        dbname});
            // This is an unboxing conversion, so index 0 must hold a boxed double; a null or any
            // other numeric type there would throw instead of converting.
            return ((double)(results[0]));
        }
        
        /// <remarks/>
        public void CalcDocTaxAsync(System.Data.DataTable headerTable, System.Data.DataTable datItemList, string cmpName, string strClientUsr, string dbname) {
            // Forwards the tax arguments with a null userState.
            this.CalcDocTaxAsync(headerTable, datItemList, cmpName, strClientUsr, dbname, null);
        }
        
        /// <remarks/>
        public void CalcDocTaxAsync(System.Data.DataTable headerTable, System.Data.DataTable datItemList, string cmpName, string strClientUsr, string dbname, object userState) {
            // The tax callback is created once per client and reused afterwards.
            if ((this.CalcDocTaxOperationCompleted == null)) {
                this.CalcDocTaxOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCalcDocTaxOperationCompleted);
            }
            // Starts the tax calculation without blocking the caller.
            this.InvokeAsync("CalcDocTax", new object[] {
                        headerTable,
                        datItemList,
                        cmpName,
                        strClientUsr,
                        dbname}, this.CalcDocTaxOperationCompleted, userState);
        }
        
        /// <summary>
        /// Called when an async tax calculation completes.
        /// </summary>
        private void OnCalcDocTaxOperationCompleted(object arg) {
            // Without a subscriber the computed tax is discarded.
            if ((this.CalcDocTaxCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The tax args are built from the raw Results array, so reading the amount from
                // them still depends on index 0 holding a double.
                this.CalcDocTaxCompleted(this, new CalcDocTaxCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/MSPostOEInvoice", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable MSPostOEInvoice(string strCustNo, System.Data.DataTable datItemList, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string strOEPriceList, string cmpName, int PostFlag, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string strClientUsr) {
            // Same eighteen arguments in the same order as the signed posting, just without the
            // trailing encodedSign string.
            object[] results = this.Invoke("MSPostOEInvoice", new object[] {
                        strCustNo,
                        datItemList,
                        datLotItem,
                        datSerialItem,
                        strOEPriceList,
                        cmpName,
                        PostFlag,
                        shiptoname,
                        shiptoaddr1,
                        shiptoaddr2,
                        shiptoaddr3,
                        shiptoaddr4,
                        shiptocity,
                        shiptostate,
                        shiptopostal,
                        shiptocountry,
                        strOEComment,
                        strClientUsr});
            // The posting result table is read from index 0.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void MSPostOEInvoiceAsync(string strCustNo, System.Data.DataTable datItemList, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string strOEPriceList, string cmpName, int PostFlag, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string strClientUsr) {
            // Passes the eighteen posting arguments through with a null userState.
            this.MSPostOEInvoiceAsync(strCustNo, datItemList, datLotItem, datSerialItem, strOEPriceList, cmpName, PostFlag, shiptoname, shiptoaddr1, shiptoaddr2, shiptoaddr3, shiptoaddr4, shiptocity, shiptostate, shiptopostal, shiptocountry, strOEComment, strClientUsr, null);
        }
        
        /// <remarks/>
        public void MSPostOEInvoiceAsync(string strCustNo, System.Data.DataTable datItemList, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string strOEPriceList, string cmpName, int PostFlag, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string strClientUsr, object userState) {
            // The posting callback is created once and kept in its field for reuse.
            if ((this.MSPostOEInvoiceOperationCompleted == null)) {
                this.MSPostOEInvoiceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMSPostOEInvoiceOperationCompleted);
            }
            // Non-blocking form of the posting call, with the argument array in the same order.
            this.InvokeAsync("MSPostOEInvoice", new object[] {
                        strCustNo,
                        datItemList,
                        datLotItem,
                        datSerialItem,
                        strOEPriceList,
                        cmpName,
                        PostFlag,
                        shiptoname,
                        shiptoaddr1,
                        shiptoaddr2,
                        shiptoaddr3,
                        shiptoaddr4,
                        shiptocity,
                        shiptostate,
                        shiptopostal,
                        shiptocountry,
                        strOEComment,
                        strClientUsr}, this.MSPostOEInvoiceOperationCompleted, userState);
        }
        
        /// <summary>
        /// Handles the end of an async posting.
        /// </summary>
        private void OnMSPostOEInvoiceOperationCompleted(object arg) {
            // If no handler is attached, the posting outcome goes unreported.
            if ((this.MSPostOEInvoiceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises the posting's completed event with its own args type.
                this.MSPostOEInvoiceCompleted(this, new MSPostOEInvoiceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PostOffNewDocSign", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable PostOffNewDocSign(string strCustNo, System.Data.DataTable datItemList, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string strOEPriceList, string cmpName, int PostFlag, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string strClientUsr, string encodedSign, string referecne) {
            // Like the signed posting, but adds referecne as a twentieth argument after
            // encodedSign; that parameter name is also the element name sent to the server.
            object[] results = this.Invoke("PostOffNewDocSign", new object[] {
                        strCustNo,
                        datItemList,
                        datLotItem,
                        datSerialItem,
                        strOEPriceList,
                        cmpName,
                        PostFlag,
                        shiptoname,
                        shiptoaddr1,
                        shiptoaddr2,
                        shiptoaddr3,
                        shiptoaddr4,
                        shiptocity,
                        shiptostate,
                        shiptopostal,
                        shiptocountry,
                        strOEComment,
                        strClientUsr,
                        encodedSign,
                        referecne});
            // The table at index 0 is returned to the caller.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void PostOffNewDocSignAsync(string strCustNo, System.Data.DataTable datItemList, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string strOEPriceList, string cmpName, int PostFlag, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string strClientUsr, string encodedSign, string referecne) {
            // Forwards all twenty arguments and appends a null userState.
            this.PostOffNewDocSignAsync(strCustNo, datItemList, datLotItem, datSerialItem, strOEPriceList, cmpName, PostFlag, shiptoname, shiptoaddr1, shiptoaddr2, shiptoaddr3, shiptoaddr4, shiptocity, shiptostate, shiptopostal, shiptocountry, strOEComment, strClientUsr, encodedSign, referecne, null);
        }
        
        /// <remarks/>
        public void PostOffNewDocSignAsync(string strCustNo, System.Data.DataTable datItemList, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string strOEPriceList, string cmpName, int PostFlag, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string strClientUsr, string encodedSign, string referecne, object userState) {
            // The callback for this operation is built on the first async call and then reused.
            if ((this.PostOffNewDocSignOperationCompleted == null)) {
                this.PostOffNewDocSignOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostOffNewDocSignOperationCompleted);
            }
            // Sends the same twenty values in the same order as the blocking call, without
            // waiting.
            this.InvokeAsync("PostOffNewDocSign", new object[] {
                        strCustNo,
                        datItemList,
                        datLotItem,
                        datSerialItem,
                        strOEPriceList,
                        cmpName,
                        PostFlag,
                        shiptoname,
                        shiptoaddr1,
                        shiptoaddr2,
                        shiptoaddr3,
                        shiptoaddr4,
                        shiptocity,
                        shiptostate,
                        shiptopostal,
                        shiptocountry,
                        strOEComment,
                        strClientUsr,
                        encodedSign,
                        referecne}, this.PostOffNewDocSignOperationCompleted, userState);
        }
        
        /// <summary>
        /// Called when this async signed document posting finishes.
        /// </summary>
        private void OnPostOffNewDocSignOperationCompleted(object arg) {
            // Silently does nothing if the event has no subscribers.
            if ((this.PostOffNewDocSignCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Repackages the completion data in the operation's args type and raises its
                // event.
                this.PostOffNewDocSignCompleted(this, new PostOffNewDocSignCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PostOffNewDoc", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        public System.Data.DataTable PostOffNewDoc(string strCustNo, System.Data.DataTable datItemList, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string strOEPriceList, string cmpName, int PostFlag, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string strClientUsr, string referecne) {
            // Same argument list as the signed document posting, but without encodedSign, so
            // referecne is the nineteenth and final argument.
            object[] results = this.Invoke("PostOffNewDoc", new object[] {
                        strCustNo,
                        datItemList,
                        datLotItem,
                        datSerialItem,
                        strOEPriceList,
                        cmpName,
                        PostFlag,
                        shiptoname,
                        shiptoaddr1,
                        shiptoaddr2,
                        shiptoaddr3,
                        shiptoaddr4,
                        shiptocity,
                        shiptostate,
                        shiptopostal,
                        shiptocountry,
                        strOEComment,
                        strClientUsr,
                        referecne});
            // The result table at index 0 goes back to the caller.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void PostOffNewDocAsync(string strCustNo, System.Data.DataTable datItemList, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string strOEPriceList, string cmpName, int PostFlag, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string strClientUsr, string referecne) {
            // Forwards the nineteen arguments with a null userState.
            this.PostOffNewDocAsync(strCustNo, datItemList, datLotItem, datSerialItem, strOEPriceList, cmpName, PostFlag, shiptoname, shiptoaddr1, shiptoaddr2, shiptoaddr3, shiptoaddr4, shiptocity, shiptostate, shiptopostal, shiptocountry, strOEComment, strClientUsr, referecne, null);
        }
        
        /// <remarks/>
        public void PostOffNewDocAsync(string strCustNo, System.Data.DataTable datItemList, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string strOEPriceList, string cmpName, int PostFlag, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string strClientUsr, string referecne, object userState) {
            // Created once per client instance; later async calls reuse it.
            if ((this.PostOffNewDocOperationCompleted == null)) {
                this.PostOffNewDocOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostOffNewDocOperationCompleted);
            }
            // Starts the document posting in the background, using the blocking call's argument
            // order.
            this.InvokeAsync("PostOffNewDoc", new object[] {
                        strCustNo,
                        datItemList,
                        datLotItem,
                        datSerialItem,
                        strOEPriceList,
                        cmpName,
                        PostFlag,
                        shiptoname,
                        shiptoaddr1,
                        shiptoaddr2,
                        shiptoaddr3,
                        shiptoaddr4,
                        shiptocity,
                        shiptostate,
                        shiptopostal,
                        shiptocountry,
                        strOEComment,
                        strClientUsr,
                        referecne}, this.PostOffNewDocOperationCompleted, userState);
        }
        
        /// <summary>
        /// Receives the finished async document posting.
        /// </summary>
        private void OnPostOffNewDocOperationCompleted(object arg) {
            // Without a subscriber, both the result and any error are dropped.
            if ((this.PostOffNewDocCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises the document posting's completed event with copied results and flags.
                this.PostOffNewDocCompleted(this, new PostOffNewDocCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/TrialPermission", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable TrialPermission(string cmpName) {
            // The only operation here without the SoapHeader attribute, so the AuthHeaderValue
            // header is not attached and only the company name is sent.
            object[] results = this.Invoke("TrialPermission", new object[] {
                        cmpName});
            // Returns the first result as a table, or null if the server sent none.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void TrialPermissionAsync(string cmpName) {
            // Forwards the company name with a null userState.
            this.TrialPermissionAsync(cmpName, null);
        }
        
        /// <remarks/>
        public void TrialPermissionAsync(string cmpName, object userState) {
            // The callback is created on first use and shared by later permission checks.
            if ((this.TrialPermissionOperationCompleted == null)) {
                this.TrialPermissionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTrialPermissionOperationCompleted);
            }
            // Starts the permission check without blocking; the outcome is delivered through the
            // registered callback.
            this.InvokeAsync("TrialPermission", new object[] {
                        cmpName}, this.TrialPermissionOperationCompleted, userState);
        }
    }
}
