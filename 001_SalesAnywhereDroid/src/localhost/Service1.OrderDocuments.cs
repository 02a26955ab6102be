/*
 * Wraps a set of remote SOAP operations that take order or invoice numbers, company and database
 * names and DataTables, and return a DataTable or a flag. Each operation comes as a blocking
 * method and as a pair of async overloads that start the call and report back through an event. A
 * blocking method packs its arguments into an object array in parameter order, passes it to Invoke
 * under its own name, and casts the first returned element. The full async overload lazily stores
 * one SendOrPostCallback per operation in a class field and hands it to InvokeAsync. When the call
 * ends, that callback's On...Completed handler rewraps the InvokeCompletedEventArgs into a typed
 * args object and raises the operation's public event. Subscribers must attach to that event
 * before starting the call, and every operation sends the class member AuthHeaderValue as a SOAP
 * header.
 */
namespace SalesAnywhere.Droid.localhost {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Data;
    
    
    public partial class Service1 : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Reached through the SendOrPostCallback given to InvokeAsync when an asynchronous
        /// GetCustomerShipToLocation call ends; the pattern here repeats for every completion
        /// handler below.
        /// </summary>
        private void OnGetCustomerShipToLocationOperationCompleted(object arg) {
            // With no subscriber the outcome, including any Error, is dropped without notice, so
            // handlers have to be attached to GetCustomerShipToLocationCompleted before the call
            // is started.
            if ((this.GetCustomerShipToLocationCompleted != null)) {
                // The cast holds because this callback is only handed to InvokeAsync, which calls
                // it with InvokeCompletedEventArgs; any other argument type would throw
                // InvalidCastException.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are copied across unchanged, so a failed
                // call reaches subscribers through Error rather than as a thrown exception, and
                // UserState lets them match the event to the call that started it.
                this.GetCustomerShipToLocationCompleted(this, new GetCustomerShipToLocationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCusAndOEInvoiceInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetCusAndOEInvoiceInfo(string strOEInvNo, string cmpName) {
            // Invoke looks up this method's SOAP metadata by the string name, so the string must
            // equal the C# method name, and the array must follow declaration order; both
            // arguments are strings, so swapping strOEInvNo and cmpName compiles but sends each
            // value under the other element. The call blocks until the reply arrives or the
            // request fails, and a SOAP fault from the server surfaces as a thrown SoapException.
            object[] results = this.Invoke("GetCusAndOEInvoiceInfo", new object[] {
                        strOEInvNo,
                        cmpName});
            // results[0] carries the operation's return value; a reference cast lets a null reply
            // pass through as a null DataTable, so callers should check before reading rows.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void GetCusAndOEInvoiceInfoAsync(string strOEInvNo, string cmpName) {
            // Forwards a null user state, which leaves subscribers nothing to tell overlapping
            // calls apart by; use the three-argument overload when several requests may be
            // outstanding at once.
            this.GetCusAndOEInvoiceInfoAsync(strOEInvNo, cmpName, null);
        }
        
        /// <remarks/>
        public void GetCusAndOEInvoiceInfoAsync(string strOEInvNo, string cmpName, object userState) {
            // The callback delegate is built on the first async call only and kept in a field, so
            // later calls reuse the same instance instead of allocating a new one each time.
            if ((this.GetCusAndOEInvoiceInfoOperationCompleted == null)) {
                this.GetCusAndOEInvoiceInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCusAndOEInvoiceInfoOperationCompleted);
            }
            // InvokeAsync returns at once; the reply is processed elsewhere and the completion
            // callback is posted through the synchronization context that was current when this
            // method ran, so handlers usually run on the thread that started the call.
            this.InvokeAsync("GetCusAndOEInvoiceInfo", new object[] {
                        strOEInvNo,
                        cmpName}, this.GetCusAndOEInvoiceInfoOperationCompleted, userState);
        }
        
        /// <summary>
        /// Delivers the GetCusAndOEInvoiceInfo outcome to subscribers once the request started by
        /// the async overloads has finished or failed.
        /// </summary>
        private void OnGetCusAndOEInvoiceInfoOperationCompleted(object arg) {
            if ((this.GetCusAndOEInvoiceInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed args object exposes the same Results array whose first element the
                // blocking GetCusAndOEInvoiceInfo would have returned, so a subscriber should
                // check Error and Cancelled first, since a failed call still raises this event.
                this.GetCusAndOEInvoiceInfoCompleted(this, new GetCusAndOEInvoiceInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCusAndOECommentInvoiceInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetCusAndOECommentInvoiceInfo(string strOEInvNo, string cmpName, string dbname) {
            // dbname is the third element, matching its position in the signature; all three
            // parameters are strings, so a reordering mistake would not be caught by the compiler.
            object[] results = this.Invoke("GetCusAndOECommentInvoiceInfo", new object[] {
                        strOEInvNo,
                        cmpName,
                        dbname});
            // Same rule as the other DataTable calls: a null first result becomes a null table
            // rather than an exception.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void GetCusAndOECommentInvoiceInfoAsync(string strOEInvNo, string cmpName, string dbname) {
            // Forwards a null user state to the four-argument overload below.
            this.GetCusAndOECommentInvoiceInfoAsync(strOEInvNo, cmpName, dbname, null);
        }
        
        /// <remarks/>
        public void GetCusAndOECommentInvoiceInfoAsync(string strOEInvNo, string cmpName, string dbname, object userState) {
            // The callback field is specific to this operation, so completions of different
            // operations never share a handler.
            if ((this.GetCusAndOECommentInvoiceInfoOperationCompleted == null)) {
                this.GetCusAndOECommentInvoiceInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCusAndOECommentInvoiceInfoOperationCompleted);
            }
            // The argument array here must stay identical in order to the one in the blocking
            // GetCusAndOECommentInvoiceInfo, since both are described by the same method metadata.
            this.InvokeAsync("GetCusAndOECommentInvoiceInfo", new object[] {
                        strOEInvNo,
                        cmpName,
                        dbname}, this.GetCusAndOECommentInvoiceInfoOperationCompleted, userState);
        }
        
        private void OnGetCusAndOECommentInvoiceInfoOperationCompleted(object arg) {
            if ((this.GetCusAndOECommentInvoiceInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises GetCusAndOECommentInvoiceInfoCompleted on the posting context, passing
                // this client as the sender.
                this.GetCusAndOECommentInvoiceInfoCompleted(this, new GetCusAndOECommentInvoiceInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCusAndOECommentInvoiceInfoWithTRANTP", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetCusAndOECommentInvoiceInfoWithTRANTP(string strOEInvNo, int trantp, string ShipOrInvNum, bool isEdit, string cmpName, string dbname) {
            // The int and bool arguments are boxed into the array and written as typed elements;
            // for example trantp 2 and isEdit true travel as the second and fourth entries, and
            // moving either would misalign every element after it.
            object[] results = this.Invoke("GetCusAndOECommentInvoiceInfoWithTRANTP", new object[] {
                        strOEInvNo,
                        trantp,
                        ShipOrInvNum,
                        isEdit,
                        cmpName,
                        dbname});
            // The first result is the returned table; a null reply gives null here.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void GetCusAndOECommentInvoiceInfoWithTRANTPAsync(string strOEInvNo, int trantp, string ShipOrInvNum, bool isEdit, string cmpName, string dbname) {
            // Forwards a null user state to the seven-argument overload below.
            this.GetCusAndOECommentInvoiceInfoWithTRANTPAsync(strOEInvNo, trantp, ShipOrInvNum, isEdit, cmpName, dbname, null);
        }
        
        /// <remarks/>
        public void GetCusAndOECommentInvoiceInfoWithTRANTPAsync(string strOEInvNo, int trantp, string ShipOrInvNum, bool isEdit, string cmpName, string dbname, object userState) {
            // Reuses the stored callback after the first call, so every completion of this
            // operation goes through OnGetCusAndOECommentInvoiceInfoWithTRANTPOperationCompleted.
            if ((this.GetCusAndOECommentInvoiceInfoWithTRANTPOperationCompleted == null)) {
                this.GetCusAndOECommentInvoiceInfoWithTRANTPOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCusAndOECommentInvoiceInfoWithTRANTPOperationCompleted);
            }
            // Passes the same six values in the same order as the blocking call, followed by the
            // callback and the caller's user state, which comes back unchanged in UserState.
            this.InvokeAsync("GetCusAndOECommentInvoiceInfoWithTRANTP", new object[] {
                        strOEInvNo,
                        trantp,
                        ShipOrInvNum,
                        isEdit,
                        cmpName,
                        dbname}, this.GetCusAndOECommentInvoiceInfoWithTRANTPOperationCompleted, userState);
        }
        
        private void OnGetCusAndOECommentInvoiceInfoWithTRANTPOperationCompleted(object arg) {
            if ((this.GetCusAndOECommentInvoiceInfoWithTRANTPCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Subscribers receive the outcome here; an exception from the request is carried
                // in Error instead of being thrown.
                this.GetCusAndOECommentInvoiceInfoWithTRANTPCompleted(this, new GetCusAndOECommentInvoiceInfoWithTRANTPCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckOrderBelongsUser", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        public bool CheckOrderBelongsUser(string strOrderNo, string userID, string cmpName) {
            // The only operation in this group whose reply is a flag instead of a DataTable; the
            // arguments still go in declaration order: order number, user ID, company name.
            object[] results = this.Invoke("CheckOrderBelongsUser", new object[] {
                        strOrderNo,
                        userID,
                        cmpName});
            // Unboxing needs results[0] to be a boxed bool; unlike the DataTable casts, a null
            // first result here throws NullReferenceException instead of passing through.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void CheckOrderBelongsUserAsync(string strOrderNo, string userID, string cmpName) {
            // Forwards a null user state to the four-argument overload below.
            this.CheckOrderBelongsUserAsync(strOrderNo, userID, cmpName, null);
        }
        
        /// <remarks/>
        public void CheckOrderBelongsUserAsync(string strOrderNo, string userID, string cmpName, object userState) {
            // The callback is created once per client instance and then reused for every later
            // CheckOrderBelongsUser call.
            if ((this.CheckOrderBelongsUserOperationCompleted == null)) {
                this.CheckOrderBelongsUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckOrderBelongsUserOperationCompleted);
            }
            // Starts the request without waiting; the bool outcome arrives later through
            // CheckOrderBelongsUserCompleted rather than as a return value.
            this.InvokeAsync("CheckOrderBelongsUser", new object[] {
                        strOrderNo,
                        userID,
                        cmpName}, this.CheckOrderBelongsUserOperationCompleted, userState);
        }
        
        private void OnCheckOrderBelongsUserOperationCompleted(object arg) {
            if ((this.CheckOrderBelongsUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed args wrap the same Results array, so a subscriber reads the flag from
                // its first element once Error is null and Cancelled is false.
                this.CheckOrderBelongsUserCompleted(this, new CheckOrderBelongsUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/EditOrder", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable EditOrder(string strOrderNo, System.Data.DataTable datItemInfo, System.Data.DataTable datToBeDeleted, System.Data.DataTable datToBeAdded, string cmpName) {
            // The three DataTables are positional: item info second, rows to delete third, rows to
            // add fourth; because they share a type, swapping two of them compiles but sends the
            // wrong rows under each element.
            object[] results = this.Invoke("EditOrder", new object[] {
                        strOrderNo,
                        datItemInfo,
                        datToBeDeleted,
                        datToBeAdded,
                        cmpName});
            // Returns the table from the first result, or null when the reply carries none.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void EditOrderAsync(string strOrderNo, System.Data.DataTable datItemInfo, System.Data.DataTable datToBeDeleted, System.Data.DataTable datToBeAdded, string cmpName) {
            // Forwards a null user state to the six-argument overload below.
            this.EditOrderAsync(strOrderNo, datItemInfo, datToBeDeleted, datToBeAdded, cmpName, null);
        }
        
        /// <remarks/>
        public void EditOrderAsync(string strOrderNo, System.Data.DataTable datItemInfo, System.Data.DataTable datToBeDeleted, System.Data.DataTable datToBeAdded, string cmpName, object userState) {
            // Stores the completion callback on first use so repeated EditOrder calls share one
            // delegate.
            if ((this.EditOrderOperationCompleted == null)) {
                this.EditOrderOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEditOrderOperationCompleted);
            }
            // Sends the same five values as the blocking EditOrder, in the same order, and returns
            // at once.
            this.InvokeAsync("EditOrder", new object[] {
                        strOrderNo,
                        datItemInfo,
                        datToBeDeleted,
                        datToBeAdded,
                        cmpName}, this.EditOrderOperationCompleted, userState);
        }
        
        private void OnEditOrderOperationCompleted(object arg) {
            if ((this.EditOrderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises EditOrderCompleted with the copied outcome; without a subscriber the
                // result is lost.
                this.EditOrderCompleted(this, new EditOrderCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/EditOrderForNewLineHavePosition", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable EditOrderForNewLineHavePosition(string strOrderNo, System.Data.DataTable headerTable, System.Data.DataTable datItemInfo, System.Data.DataTable datToBeDeleted, string cmpName, string user, string dbname) {
            // Seven positional arguments: the header table comes before the item and delete
            // tables, and the three strings cmpName, user and dbname close the list, so swapping
            // user and dbname would go undetected by the compiler.
            object[] results = this.Invoke("EditOrderForNewLineHavePosition", new object[] {
                        strOrderNo,
                        headerTable,
                        datItemInfo,
                        datToBeDeleted,
                        cmpName,
                        user,
                        dbname});
            // The first result is the reply table; null passes through unchanged.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void EditOrderForNewLineHavePositionAsync(string strOrderNo, System.Data.DataTable headerTable, System.Data.DataTable datItemInfo, System.Data.DataTable datToBeDeleted, string cmpName, string user, string dbname) {
            // Forwards a null user state to the eight-argument overload below.
            this.EditOrderForNewLineHavePositionAsync(strOrderNo, headerTable, datItemInfo, datToBeDeleted, cmpName, user, dbname, null);
        }
        
        /// <remarks/>
        public void EditOrderForNewLineHavePositionAsync(string strOrderNo, System.Data.DataTable headerTable, System.Data.DataTable datItemInfo, System.Data.DataTable datToBeDeleted, string cmpName, string user, string dbname, object userState) {
            // Lazily creates this operation's callback and keeps it for later calls.
            if ((this.EditOrderForNewLineHavePositionOperationCompleted == null)) {
                this.EditOrderForNewLineHavePositionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEditOrderForNewLineHavePositionOperationCompleted);
            }
            // The argument order must mirror the blocking EditOrderForNewLineHavePosition exactly,
            // since both are matched to the same message definition.
            this.InvokeAsync("EditOrderForNewLineHavePosition", new object[] {
                        strOrderNo,
                        headerTable,
                        datItemInfo,
                        datToBeDeleted,
                        cmpName,
                        user,
                        dbname}, this.EditOrderForNewLineHavePositionOperationCompleted, userState);
        }
        
        private void OnEditOrderForNewLineHavePositionOperationCompleted(object arg) {
            if ((this.EditOrderForNewLineHavePositionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Hands subscribers the outcome through EditOrderForNewLineHavePositionCompleted,
                // using this client as the sender.
                this.EditOrderForNewLineHavePositionCompleted(this, new EditOrderForNewLineHavePositionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/EditOrderForNewLineHavePositionWithLotSerial", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        public System.Data.DataTable EditOrderForNewLineHavePositionWithLotSerial(string strOrderNo, System.Data.DataTable headerTable, System.Data.DataTable datItemInfo, System.Data.DataTable datToBeDeleted, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string cmpName, string user, string dbname) {
            // Extends the previous operation's list by inserting datLotItem and datSerialItem
            // fifth and sixth, which pushes cmpName, user and dbname to positions seven to nine.
            object[] results = this.Invoke("EditOrderForNewLineHavePositionWithLotSerial", new object[] {
                        strOrderNo,
                        headerTable,
                        datItemInfo,
                        datToBeDeleted,
                        datLotItem,
                        datSerialItem,
                        cmpName,
                        user,
                        dbname});
            // Returns the first result as a DataTable, or null if the reply has none.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void EditOrderForNewLineHavePositionWithLotSerialAsync(string strOrderNo, System.Data.DataTable headerTable, System.Data.DataTable datItemInfo, System.Data.DataTable datToBeDeleted, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string cmpName, string user, string dbname) {
            // Forwards a null user state to the ten-argument overload below.
            this.EditOrderForNewLineHavePositionWithLotSerialAsync(strOrderNo, headerTable, datItemInfo, datToBeDeleted, datLotItem, datSerialItem, cmpName, user, dbname, null);
        }
        
        /// <remarks/>
        public void EditOrderForNewLineHavePositionWithLotSerialAsync(string strOrderNo, System.Data.DataTable headerTable, System.Data.DataTable datItemInfo, System.Data.DataTable datToBeDeleted, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string cmpName, string user, string dbname, object userState) {
            // Creates the callback once and stores it, so concurrent calls of this operation share
            // one completion handler and are told apart only by their user state.
            if ((this.EditOrderForNewLineHavePositionWithLotSerialOperationCompleted == null)) {
                this.EditOrderForNewLineHavePositionWithLotSerialOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEditOrderForNewLineHavePositionWithLotSerialOperationCompleted);
            }
            // Passes the nine values in the blocking call's order, then the callback and user
            // state.
            this.InvokeAsync("EditOrderForNewLineHavePositionWithLotSerial", new object[] {
                        strOrderNo,
                        headerTable,
                        datItemInfo,
                        datToBeDeleted,
                        datLotItem,
                        datSerialItem,
                        cmpName,
                        user,
                        dbname}, this.EditOrderForNewLineHavePositionWithLotSerialOperationCompleted, userState);
        }
        
        private void OnEditOrderForNewLineHavePositionWithLotSerialOperationCompleted(object arg) {
            if ((this.EditOrderForNewLineHavePositionWithLotSerialCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Subscribers should read Error before touching the result, since a failed or
                // cancelled request still raises this event.
                this.EditOrderForNewLineHavePositionWithLotSerialCompleted(this, new EditOrderForNewLineHavePositionWithLotSerialCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/MSOEInvInqPostShipOrInvSign", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable MSOEInvInqPostShipOrInvSign(string strShipNo, string strORDNo, string strCustNo, string strcmpName, int PostFlag, string strClientID, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string encodedPic, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment) {
            // Nineteen positional values: the first eight match MSOEInvInqPostShipOrInv exactly,
            // encodedPic is ninth, the eight ship-to fields run from tenth to eighteenth, and
            // strOEComment is last, so adding a field in the middle shifts every later one.
            object[] results = this.Invoke("MSOEInvInqPostShipOrInvSign", new object[] {
                        strShipNo,
                        strORDNo,
                        strCustNo,
                        strcmpName,
                        PostFlag,
                        strClientID,
                        datLotItem,
                        datSerialItem,
                        encodedPic,
                        shiptoname,
                        shiptoaddr1,
                        shiptoaddr2,
                        shiptoaddr3,
                        shiptoaddr4,
                        shiptocity,
                        shiptostate,
                        shiptopostal,
                        shiptocountry,
                        strOEComment});
            // The first result is the reply table; a null reply gives null.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void MSOEInvInqPostShipOrInvSignAsync(string strShipNo, string strORDNo, string strCustNo, string strcmpName, int PostFlag, string strClientID, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string encodedPic, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment) {
            // Forwards a null user state to the twenty-argument overload below.
            this.MSOEInvInqPostShipOrInvSignAsync(strShipNo, strORDNo, strCustNo, strcmpName, PostFlag, strClientID, datLotItem, datSerialItem, encodedPic, shiptoname, shiptoaddr1, shiptoaddr2, shiptoaddr3, shiptoaddr4, shiptocity, shiptostate, shiptopostal, shiptocountry, strOEComment, null);
        }
        
        /// <remarks/>
        public void MSOEInvInqPostShipOrInvSignAsync(string strShipNo, string strORDNo, string strCustNo, string strcmpName, int PostFlag, string strClientID, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string encodedPic, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, object userState) {
            // Builds this operation's callback on first use and reuses it afterwards.
            if ((this.MSOEInvInqPostShipOrInvSignOperationCompleted == null)) {
                this.MSOEInvInqPostShipOrInvSignOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMSOEInvInqPostShipOrInvSignOperationCompleted);
            }
            // Must list the nineteen values in the same order as the blocking
            // MSOEInvInqPostShipOrInvSign, followed by the callback and user state.
            this.InvokeAsync("MSOEInvInqPostShipOrInvSign", new object[] {
                        strShipNo,
                        strORDNo,
                        strCustNo,
                        strcmpName,
                        PostFlag,
                        strClientID,
                        datLotItem,
                        datSerialItem,
                        encodedPic,
                        shiptoname,
                        shiptoaddr1,
                        shiptoaddr2,
                        shiptoaddr3,
                        shiptoaddr4,
                        shiptocity,
                        shiptostate,
                        shiptopostal,
                        shiptocountry,
                        strOEComment}, this.MSOEInvInqPostShipOrInvSignOperationCompleted, userState);
        }
        
        private void OnMSOEInvInqPostShipOrInvSignOperationCompleted(object arg) {
            if ((this.MSOEInvInqPostShipOrInvSignCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises MSOEInvInqPostShipOrInvSignCompleted with the copied Results, Error,
                // Cancelled and UserState.
                this.MSOEInvInqPostShipOrInvSignCompleted(this, new MSOEInvInqPostShipOrInvSignCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/MSOEInvInqPostShipOrInv", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable MSOEInvInqPostShipOrInv(string strShipNo, string strORDNo, string strCustNo, string strcmpName, int PostFlag, string strClientID, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem) {
            // The eight values here are the shared prefix of the signed variant: ship number,
            // order number, customer number, company name, PostFlag, client ID, then the lot and
            // serial tables.
            object[] results = this.Invoke("MSOEInvInqPostShipOrInv", new object[] {
                        strShipNo,
                        strORDNo,
                        strCustNo,
                        strcmpName,
                        PostFlag,
                        strClientID,
                        datLotItem,
                        datSerialItem});
            // Returns the reply table from the first result, or null.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void MSOEInvInqPostShipOrInvAsync(string strShipNo, string strORDNo, string strCustNo, string strcmpName, int PostFlag, string strClientID, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem) {
            // Forwards a null user state to the nine-argument overload below.
            this.MSOEInvInqPostShipOrInvAsync(strShipNo, strORDNo, strCustNo, strcmpName, PostFlag, strClientID, datLotItem, datSerialItem, null);
        }
        
        /// <remarks/>
        public void MSOEInvInqPostShipOrInvAsync(string strShipNo, string strORDNo, string strCustNo, string strcmpName, int PostFlag, string strClientID, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, object userState) {
            // The callback is stored in its own field so this operation's completions stay
            // separate from the signed variant's.
            if ((this.MSOEInvInqPostShipOrInvOperationCompleted == null)) {
                this.MSOEInvInqPostShipOrInvOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMSOEInvInqPostShipOrInvOperationCompleted);
            }
            // Returns immediately; the table arrives later through
            // MSOEInvInqPostShipOrInvCompleted.
            this.InvokeAsync("MSOEInvInqPostShipOrInv", new object[] {
                        strShipNo,
                        strORDNo,
                        strCustNo,
                        strcmpName,
                        PostFlag,
                        strClientID,
                        datLotItem,
                        datSerialItem}, this.MSOEInvInqPostShipOrInvOperationCompleted, userState);
        }
        
        private void OnMSOEInvInqPostShipOrInvOperationCompleted(object arg) {
            if ((this.MSOEInvInqPostShipOrInvCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Passes the outcome to subscribers; nothing is delivered if none are attached.
                this.MSOEInvInqPostShipOrInvCompleted(this, new MSOEInvInqPostShipOrInvCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/MSOEInvInqPostShipOrInvPartialSign", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        public System.Data.DataTable MSOEInvInqPostShipOrInvPartialSign(string strShipNo, string strORDNo, string strcmpName, int PostFlag, string strClientID, System.Data.DataTable headerTable, System.Data.DataTable datItem, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, System.Data.DataTable datToBeDeleted, string encodedPic, string dbname) {
            // Twelve positional values with no customer number, so PostFlag sits fourth here but
            // fifth in the two non-partial variants; encodedPic is eleventh and dbname twelfth.
            object[] results = this.Invoke("MSOEInvInqPostShipOrInvPartialSign", new object[] {
                        strShipNo,
                        strORDNo,
                        strcmpName,
                        PostFlag,
                        strClientID,
                        headerTable,
                        datItem,
                        datLotItem,
                        datSerialItem,
                        datToBeDeleted,
                        encodedPic,
                        dbname});
            // The first result is the reply table; a null reply gives null.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void MSOEInvInqPostShipOrInvPartialSignAsync(string strShipNo, string strORDNo, string strcmpName, int PostFlag, string strClientID, System.Data.DataTable headerTable, System.Data.DataTable datItem, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, System.Data.DataTable datToBeDeleted, string encodedPic, string dbname) {
            // Forwards a null user state to the thirteen-argument overload below.
            this.MSOEInvInqPostShipOrInvPartialSignAsync(strShipNo, strORDNo, strcmpName, PostFlag, strClientID, headerTable, datItem, datLotItem, datSerialItem, datToBeDeleted, encodedPic, dbname, null);
        }
        
        /// <remarks/>
        public void MSOEInvInqPostShipOrInvPartialSignAsync(string strShipNo, string strORDNo, string strcmpName, int PostFlag, string strClientID, System.Data.DataTable headerTable, System.Data.DataTable datItem, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, System.Data.DataTable datToBeDeleted, string encodedPic, string dbname, object userState) {
            // Creates this operation's callback once and keeps it in its field for reuse.
            if ((this.MSOEInvInqPostShipOrInvPartialSignOperationCompleted == null)) {
                this.MSOEInvInqPostShipOrInvPartialSignOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMSOEInvInqPostShipOrInvPartialSignOperationCompleted);
            }
            // Sends the same twelve values in the same order as the blocking call, then the
            // callback and user state.
            this.InvokeAsync("MSOEInvInqPostShipOrInvPartialSign", new object[] {
                        strShipNo,
                        strORDNo,
                        strcmpName,
                        PostFlag,
                        strClientID,
                        headerTable,
                        datItem,
                        datLotItem,
                        datSerialItem,
                        datToBeDeleted,
                        encodedPic,
                        dbname}, this.MSOEInvInqPostShipOrInvPartialSignOperationCompleted, userState);
        }
        
        private void OnMSOEInvInqPostShipOrInvPartialSignOperationCompleted(object arg) {
            if ((this.MSOEInvInqPostShipOrInvPartialSignCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises MSOEInvInqPostShipOrInvPartialSignCompleted; a failed request shows up in
                // Error on the args instead of being thrown.
                this.MSOEInvInqPostShipOrInvPartialSignCompleted(this, new MSOEInvInqPostShipOrInvPartialSignCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/MSOEInvInqPostShipOrInvPartial", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable MSOEInvInqPostShipOrInvPartial(string strShipNo, string strORDNo, string strcmpName, int PostFlag, string strClientID, System.Data.DataTable headerTable, System.Data.DataTable datItem, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, System.Data.DataTable datToBeDeleted, string dbname) {
            // Same list as the partial signed variant minus encodedPic, so dbname moves from
            // twelfth to eleventh place; the five DataTables run from sixth to tenth.
            object[] results = this.Invoke("MSOEInvInqPostShipOrInvPartial", new object[] {
                        strShipNo,
                        strORDNo,
                        strcmpName,
                        PostFlag,
                        strClientID,
                        headerTable,
                        datItem,
                        datLotItem,
                        datSerialItem,
                        datToBeDeleted,
                        dbname});
            // Returns the first result as a DataTable, or null when the reply carries none.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void MSOEInvInqPostShipOrInvPartialAsync(string strShipNo, string strORDNo, string strcmpName, int PostFlag, string strClientID, System.Data.DataTable headerTable, System.Data.DataTable datItem, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, System.Data.DataTable datToBeDeleted, string dbname) {
            // Forwards the eleven values with a null user state to the overload that also takes
            // userState, so overlapping calls started this way cannot be told apart in the
            // completion event.
            this.MSOEInvInqPostShipOrInvPartialAsync(strShipNo, strORDNo, strcmpName, PostFlag, strClientID, headerTable, datItem, datLotItem, datSerialItem, datToBeDeleted, dbname, null);
        }
    }
}
