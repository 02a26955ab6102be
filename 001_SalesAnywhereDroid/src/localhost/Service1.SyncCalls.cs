/*
 * A synchronous SOAP client proxy built on SoapHttpClientProtocol. Each public method packs its
 * arguments, in signature order, into an object array and passes it to Invoke under the
 * operation's name. It then casts element 0 of the returned array to the method's declared return
 * type. Most methods also send the AuthHeaderValue SOAP header, but isFull, istrial,
 * CheckIfExpired and CnName do not. MSOEInvInqPostShipOrInvPartial is started through InvokeAsync
 * with a lazily created callback. That callback, like the TrialPermission one, turns
 * InvokeCompletedEventArgs into typed event args and raises the matching Completed event.
 * IsLocalFileSystemWebService classifies a URL by its host and port.
 */
namespace SalesAnywhere.Droid.localhost {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Data;
    
    
    public partial class Service1 : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public event CalcDocTaxCompletedEventHandler CalcDocTaxCompleted;
        
        /// <remarks/>
        public event GetDefaultUOMAndItemDescCompletedEventHandler GetDefaultUOMAndItemDescCompleted;
        
        /// <remarks/>
        public event GetDefaultUOMAndItemDescListCompletedEventHandler GetDefaultUOMAndItemDescListCompleted;
        
        /// <remarks/>
        public event GetPricingInfoCompletedEventHandler GetPricingInfoCompleted;
        
        /// <remarks/>
        public event MSPostInvoiceCompletedEventHandler MSPostInvoiceCompleted;
        
        /// <remarks/>
        public event MSPostOEInvoiceCompletedEventHandler MSPostOEInvoiceCompleted;
        
        /// <remarks/>
        public event MSPostOEInvoiceSignCompletedEventHandler MSPostOEInvoiceSignCompleted;
        
        /// <remarks/>
        public event MSPostOEInvoiceWithHeadersCompletedEventHandler MSPostOEInvoiceWithHeadersCompleted;
        
        /// <remarks/>
        public event PostOffNewDocCompletedEventHandler PostOffNewDocCompleted;
        
        /// <remarks/>
        public event PostOffNewDocSignCompletedEventHandler PostOffNewDocSignCompleted;
        
        /// <remarks/>
        public event TrialPermissionCompletedEventHandler TrialPermissionCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/getCmpList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable getCmpList() {
            // The operation takes no parameters, so an empty array is passed. Invoke finds this
            // method's SOAP attributes by the name string, so the string must stay identical to
            // the C# method name. Renaming one without the other breaks the call at run time.
            object[] results = this.Invoke("getCmpList", new object[0]);
            // With wrapped parameter style, the single return element is unwrapped into
            // results[0]. A DataTable is read back through its own XML serialization, so its
            // columns come from the schema the server sent. A null element passes through this
            // reference cast as null.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/getDBID", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string getDBID(string cmpName) {
            // In a wrapped literal message, each argument becomes a child element named after its
            // C# parameter. Renaming cmpName here would therefore change the XML element the
            // server looks for.
            object[] results = this.Invoke("getDBID", new object[] {
                        cmpName});
            // The string is returned exactly as deserialized. No trimming or empty check happens
            // here.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/LoadUser", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable LoadUser(string userId, string cmpName, string dbID, string userPW) {
            // Invoke pairs array elements with the method's parameters by position. The order
            // userId, cmpName, dbID, userPW must therefore match the signature exactly. Swapping
            // two strings compiles but sends each value under the wrong element name.
            object[] results = this.Invoke("LoadUser", new object[] {
                        userId,
                        cmpName,
                        dbID,
                        userPW});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/isUserExist", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string isUserExist(string userId, string key, string cmpName) {
            // The answer comes back as a string rather than a bool, so any yes/no meaning lies in
            // its text. The key argument sits between userId and cmpName.
            object[] results = this.Invoke("isUserExist", new object[] {
                        userId,
                        key,
                        cmpName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/isUserExistWithNoKey", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string isUserExistWithNoKey(string userId) {
            // This variant of isUserExist sends only userId, with no key and no cmpName. It still
            // carries the AuthHeaderValue header.
            object[] results = this.Invoke("isUserExistWithNoKey", new object[] {
                        userId});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/isFull", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool isFull() {
            // This method has no SoapHeaderAttribute, so the request goes out without the
            // AuthHeaderValue header even when that header is set on the proxy.
            object[] results = this.Invoke("isFull", new object[0]);
            // This is an unboxing cast. If results[0] were null it would throw
            // NullReferenceException instead of yielding false.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/addUser", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string addUser(string userId, string cmpName, string dbName, string strPW) {
            // This takes dbName where LoadUser takes dbID. Because element names follow the
            // parameter names, each must match what the server's operation declares, not what the
            // other methods use.
            object[] results = this.Invoke("addUser", new object[] {
                        userId,
                        cmpName,
                        dbName,
                        strPW});
            // The server's reply to adding a user is a string. Any success or failure code is
            // carried in its text.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetPaymCodes", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetPaymCodes(string cmpName) {
            // The lookup is keyed by cmpName alone. The table that comes back is whatever the
            // server filled for that value.
            object[] results = this.Invoke("GetPaymCodes", new object[] {
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/istrial", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool istrial() {
            // Like isFull, this has no SoapHeaderAttribute, so it can be called before any
            // AuthHeaderValue is prepared.
            object[] results = this.Invoke("istrial", new object[0]);
            // The bool is unboxed directly from results[0].
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckIfExpired", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckIfExpired() {
            // This also has no header attribute. It returns a bool unboxed from the single
            // response element.
            object[] results = this.Invoke("CheckIfExpired", new object[0]);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/removeUserWithNOkey", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void removeUserWithNOkey(string userID) {
            // This is a void operation, so the result array Invoke returns is discarded. A failure
            // can surface only as an exception, such as SoapException for a SOAP fault or
            // WebException for a transport error.
            this.Invoke("removeUserWithNOkey", new object[] {
                        userID});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/removeUser", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void removeUser(string userId, string key) {
            // Only userId and key are sent, in that order. There is no cmpName, so this operation
            // cannot be told apart per cmpName through its arguments.
            this.Invoke("removeUser", new object[] {
                        userId,
                        key});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SearchFunc", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable SearchFunc(string searchTable, string[] list_Column, string[] resultMap, string[] list_ResultColumn, string cmpName) {
            // Each of the three string arrays is serialized as a sequence of string elements.
            // Nothing here checks that list_Column, resultMap and list_ResultColumn have matching
            // lengths before they are sent.
            object[] results = this.Invoke("SearchFunc", new object[] {
                        searchTable,
                        list_Column,
                        resultMap,
                        list_ResultColumn,
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SearchFuncShipViaIsUser", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable SearchFuncShipViaIsUser(string searchTable, string[] list_Column, string[] resultMap, string[] list_ResultColumn, string cmpName, string currUser) {
            // This is the SearchFunc argument list with currUser appended as the sixth element.
            // The first five must keep SearchFunc's order.
            object[] results = this.Invoke("SearchFuncShipViaIsUser", new object[] {
                        searchTable,
                        list_Column,
                        resultMap,
                        list_ResultColumn,
                        cmpName,
                        currUser});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SearchFuncWithCond", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable SearchFuncWithCond(string searchTable, string[] list_column, string[] resultMap, string[] list_ResultColumn, string adCondition, string crossView, string cmpName) {
            // The parameter here is list_column with a lower-case c, while SearchFunc uses
            // list_Column. XML element names are case-sensitive, so each spelling must match the
            // server's own operation. adCondition and crossView sit between list_ResultColumn and
            // cmpName.
            object[] results = this.Invoke("SearchFuncWithCond", new object[] {
                        searchTable,
                        list_column,
                        resultMap,
                        list_ResultColumn,
                        adCondition,
                        crossView,
                        cmpName});
            // Callers get back the table built from searchTable and the column lists the server
            // applied.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetItemInfoAndImage2", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetItemInfoAndImage2(string custId, string lastItemNo, string cmpName, int sortType, string sItem, string sDesc, bool isOE) {
            // sortType and isOE are boxed into the object array and serialized as an XML integer
            // and an XML boolean ("true" or "false"). lastItemNo is sent as plain text beside
            // them.
            object[] results = this.Invoke("GetItemInfoAndImage2", new object[] {
                        custId,
                        lastItemNo,
                        cmpName,
                        sortType,
                        sItem,
                        sDesc,
                        isOE});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetItemInfoAndImagewithUomCcy", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetItemInfoAndImagewithUomCcy(string custId, string lastItemNo, string cmpName, int sortType, string sItem, string sDesc, bool isOE, string location, string itemGroup, string dbName) {
            // There are ten arguments. The first seven follow GetItemInfoAndImage2's order
            // exactly, then location, itemGroup and dbName are appended. Inserting a new argument
            // anywhere but the end shifts every later value.
            object[] results = this.Invoke("GetItemInfoAndImagewithUomCcy", new object[] {
                        custId,
                        lastItemNo,
                        cmpName,
                        sortType,
                        sItem,
                        sDesc,
                        isOE,
                        location,
                        itemGroup,
                        dbName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetItemInfoAndImageInGroup", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetItemInfoAndImageInGroup(string custId, string lastItemNo, string cmpName, int sortType, string sItem, string sDesc, bool isOE, string itemGroup) {
            // This takes GetItemInfoAndImage2's seven arguments plus itemGroup as the eighth.
            object[] results = this.Invoke("GetItemInfoAndImageInGroup", new object[] {
                        custId,
                        lastItemNo,
                        cmpName,
                        sortType,
                        sItem,
                        sDesc,
                        isOE,
                        itemGroup});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetItemGroupsAndImage", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetItemGroupsAndImage(string custId, string cmpName) {
            // Only custId and cmpName are sent, with no paging or sort arguments as in the item
            // calls.
            object[] results = this.Invoke("GetItemGroupsAndImage", new object[] {
                        custId,
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/LoadAllPhyLoc", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] LoadAllPhyLoc(string dbID) {
            // This is keyed by dbID only, with no cmpName.
            object[] results = this.Invoke("LoadAllPhyLoc", new object[] {
                        dbID});
            // The cast passes a null array through as null. Callers should handle null as well as
            // a zero-length array.
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/LoadAllShipVia", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable LoadAllShipVia(string dbID) {
            // This uses the same dbID-only key as LoadAllPhyLoc but returns a table instead of a
            // string array.
            object[] results = this.Invoke("LoadAllShipVia", new object[] {
                        dbID});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/LoadCcyItemPriceList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] LoadCcyItemPriceList(string dbID, string ccy, string item) {
            // The arguments are dbID, ccy and a single item, in that order. The result is a flat
            // string array rather than a table.
            object[] results = this.Invoke("LoadCcyItemPriceList", new object[] {
                        dbID,
                        ccy,
                        item});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/LoadCcyItemListPriceList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable LoadCcyItemListPriceList(string dbID, string ccy, string[] items) {
            // This is the batch form of LoadCcyItemPriceList. The items array goes out in one
            // request and one table comes back, so N items cost one round trip instead of N.
            object[] results = this.Invoke("LoadCcyItemListPriceList", new object[] {
                        dbID,
                        ccy,
                        items});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCustomerInfoWithPXList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetCustomerInfoWithPXList(string customerID, string cmpName, string dbID) {
            // The parameter is customerID here, while GetCustomerWithOutstanding names it custID.
            // The element names differ accordingly.
            object[] results = this.Invoke("GetCustomerInfoWithPXList", new object[] {
                        customerID,
                        cmpName,
                        dbID});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCustomerWithOutstanding", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetCustomerWithOutstanding(string custID, string cmpName) {
            // Two arguments are sent, custID then cmpName.
            object[] results = this.Invoke("GetCustomerWithOutstanding", new object[] {
                        custID,
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetARAgingDates", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int[] GetARAgingDates(string cmpName) {
            // Only cmpName is sent. The reply is an integer array.
            object[] results = this.Invoke("GetARAgingDates", new object[] {
                        cmpName});
            // The int[] cast passes null through. It does not convert the elements, which must
            // already be ints from deserialization.
            return ((int[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/getCustomizations", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] getCustomizations() {
            // There are no arguments, but unlike isFull this method carries the AuthHeaderValue
            // header.
            object[] results = this.Invoke("getCustomizations", new object[0]);
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetSalePersonList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetSalePersonList(string cmpName) {
            // This is a cmpName-only lookup returning a table.
            object[] results = this.Invoke("GetSalePersonList", new object[] {
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetAcctSetList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetAcctSetList(string cmpName) {
            // It has the same shape as GetSalePersonList, with a single cmpName argument and a
            // DataTable reply.
            object[] results = this.Invoke("GetAcctSetList", new object[] {
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetTermsCodeList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetTermsCodeList(string cmpName) {
            // This is a cmpName-only lookup, but the reply is a string array rather than a table.
            object[] results = this.Invoke("GetTermsCodeList", new object[] {
                        cmpName});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetBillCycleList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetBillCycleList(string cmpName) {
            // It is shaped like GetTermsCodeList, with cmpName in and string[] out.
            object[] results = this.Invoke("GetBillCycleList", new object[] {
                        cmpName});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetIntProfileList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetIntProfileList(string cmpName) {
            // This is another cmpName-only call that yields a string array.
            object[] results = this.Invoke("GetIntProfileList", new object[] {
                        cmpName});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetPriceList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetPriceList(string cmpName) {
            // Same pattern again: cmpName in, string[] out.
            object[] results = this.Invoke("GetPriceList", new object[] {
                        cmpName});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetVariousSettingValue", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetVariousSettingValue(string cmpName) {
            // Settings are returned as a table keyed by cmpName. Reading a value means finding the
            // right row and column in it.
            object[] results = this.Invoke("GetVariousSettingValue", new object[] {
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCustomerShipToLocation", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetCustomerShipToLocation(string custID, string cmpName, string DBID) {
            // The third parameter is DBID in capitals, while other methods use dbID. Each element
            // name must match its own server operation.
            object[] results = this.Invoke("GetCustomerShipToLocation", new object[] {
                        custID,
                        cmpName,
                        DBID});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/getStkCntTab", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable getStkCntTab(string itemNo, string DBID, string cmpName) {
            // The order is itemNo, DBID, cmpName, so DBID comes before cmpName here.
            // GetCustomerShipToLocation uses the reverse, so copying an argument list between them
            // would swap the values.
            object[] results = this.Invoke("getStkCntTab", new object[] {
                        itemNo,
                        DBID,
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCustARDocs", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetCustARDocs(System.Data.DataTable Inputs, string DBID, string cmpName) {
            // The Inputs table is serialized with its schema. DataTable refuses to serialize with
            // an empty TableName (InvalidOperationException), so Inputs must be named before this
            // call.
            object[] results = this.Invoke("GetCustARDocs", new object[] {
                        Inputs,
                        DBID,
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetQtyOnSOdtl", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetQtyOnSOdtl(System.Data.DataTable Inputs, string DBID, string cmpName) {
            // This has the same three-argument shape as GetCustARDocs, so Inputs needs a TableName
            // here too.
            object[] results = this.Invoke("GetQtyOnSOdtl", new object[] {
                        Inputs,
                        DBID,
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetQtyOnCommitdtl", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetQtyOnCommitdtl(System.Data.DataTable Inputs, string DBID, string cmpName) {
            // It uses the shape of GetQtyOnSOdtl: a named Inputs table, then DBID and cmpName.
            object[] results = this.Invoke("GetQtyOnCommitdtl", new object[] {
                        Inputs,
                        DBID,
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetQtyOnPOdtl", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetQtyOnPOdtl(System.Data.DataTable Inputs, string DBID, string cmpName) {
            // This is the third call with the Inputs, DBID, cmpName pattern.
            object[] results = this.Invoke("GetQtyOnPOdtl", new object[] {
                        Inputs,
                        DBID,
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/getListStkCntTab", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable getListStkCntTab(string[] itemNos, string DBID, string cmpName) {
            // This is the batch form of getStkCntTab. It takes an itemNos array in place of one
            // itemNo and keeps the same DBID, cmpName order.
            object[] results = this.Invoke("getListStkCntTab", new object[] {
                        itemNos,
                        DBID,
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCustomerGroupList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetCustomerGroupList(string cmpName) {
            // This is a cmpName-only table lookup.
            object[] results = this.Invoke("GetCustomerGroupList", new object[] {
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetTaxCodeList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetTaxCodeList(string cmpName) {
            // This is a cmpName-only table lookup as well.
            object[] results = this.Invoke("GetTaxCodeList", new object[] {
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SearchOrderRelatedDoc", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable SearchOrderRelatedDoc(string strOEOrderNo, int trantp, string cmpName, string strUser) {
            // trantp is an int boxed into the array. The order number and user name travel as
            // strings around it.
            object[] results = this.Invoke("SearchOrderRelatedDoc", new object[] {
                        strOEOrderNo,
                        trantp,
                        cmpName,
                        strUser});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetICItemNoInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetICItemNoInfo(string strICItemNo, string strCusNo, string cmpName, string dbName, string strManuItemUOMPreset) {
            // There are five string arguments. strManuItemUOMPreset goes last, after dbName.
            object[] results = this.Invoke("GetICItemNoInfo", new object[] {
                        strICItemNo,
                        strCusNo,
                        cmpName,
                        dbName,
                        strManuItemUOMPreset});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetICItemNoInfoList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetICItemNoInfoList(string[] loadList, string custNo, string cmpName, string dbID, string strManuItemUOMPreset) {
            // This is the list form of GetICItemNoInfo. It takes loadList for many items and uses
            // dbID where the single form uses dbName.
            object[] results = this.Invoke("GetICItemNoInfoList", new object[] {
                        loadList,
                        custNo,
                        cmpName,
                        dbID,
                        strManuItemUOMPreset});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckLotList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable CheckLotList(string strItemCode, string Location, string cmpName, string dbName) {
            // The order is item code, Location, cmpName, dbName.
            object[] results = this.Invoke("CheckLotList", new object[] {
                        strItemCode,
                        Location,
                        cmpName,
                        dbName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckUserCustomerGroup", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable CheckUserCustomerGroup(string currUser, string cmpName, string dbName) {
            // This takes currUser then cmpName and dbName, and returns a table.
            object[] results = this.Invoke("CheckUserCustomerGroup", new object[] {
                        currUser,
                        cmpName,
                        dbName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckSerialList", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable CheckSerialList(string strItemCode, string Location, string cmpName, string dbName) {
            // The argument list matches CheckLotList exactly.
            object[] results = this.Invoke("CheckSerialList", new object[] {
                        strItemCode,
                        Location,
                        cmpName,
                        dbName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetOEPXInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetOEPXInfo(string custNo, string currency, string itemNo, string uom, string priceList, double quantity, string location, string cmpName, string dbName) {
            // This takes nine arguments. quantity is a double, so a value such as 0.1 is sent as
            // the XML text of the nearest binary double. location sits between quantity and
            // cmpName.
            object[] results = this.Invoke("GetOEPXInfo", new object[] {
                        custNo,
                        currency,
                        itemNo,
                        uom,
                        priceList,
                        quantity,
                        location,
                        cmpName,
                        dbName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckSerialForIssues", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CheckSerialForIssues(string serialNo, string itemNo, bool bAvail, string cmpName, string location) {
            // bAvail is the third argument. location comes after cmpName here, which differs from
            // CheckLotForIssues.
            object[] results = this.Invoke("CheckSerialForIssues", new object[] {
                        serialNo,
                        itemNo,
                        bAvail,
                        cmpName,
                        location});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetSerialFmt", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetSerialFmt(string serialNo, string itemNo, string cmpName, string location) {
            // The order is serialNo, itemNo, cmpName, location. The formatted result returns as a
            // string.
            object[] results = this.Invoke("GetSerialFmt", new object[] {
                        serialNo,
                        itemNo,
                        cmpName,
                        location});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckLotForIssues", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CheckLotForIssues(string lotNo, string itemNo, string location, string cmpName) {
            // The order is lotNo, itemNo, location, cmpName. location precedes cmpName, the
            // reverse of CheckSerialForIssues, so the two lists are not interchangeable.
            object[] results = this.Invoke("CheckLotForIssues", new object[] {
                        lotNo,
                        itemNo,
                        location,
                        cmpName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/MSPrintOEReport", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string MSPrintOEReport(string docNo, int postFlag, string custNo, string cmpName) {
            // postFlag is an int placed between docNo and custNo. The report comes back as a
            // string, not as bytes.
            object[] results = this.Invoke("MSPrintOEReport", new object[] {
                        docNo,
                        postFlag,
                        custNo,
                        cmpName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/MSPrintOEPickSlip", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string MSPrintOEPickSlip(string docNo, int postFlag, string custNo, string cmpName) {
            // This has the same four-argument order as MSPrintOEReport.
            object[] results = this.Invoke("MSPrintOEPickSlip", new object[] {
                        docNo,
                        postFlag,
                        custNo,
                        cmpName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckLotStock", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public decimal CheckLotStock(string cmpName, string strLotNum, string itemcode, string loc) {
            // cmpName comes first in this call, followed by the lot number, item code and loc.
            object[] results = this.Invoke("CheckLotStock", new object[] {
                        cmpName,
                        strLotNum,
                        itemcode,
                        loc});
            // The decimal is unboxed, which needs the element to have been deserialized as a
            // decimal. A null would throw NullReferenceException here.
            return ((decimal)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/isICFracQty", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool isICFracQty(string cmpName) {
            // The bool comes from one cmpName-keyed query. It is unboxed with no fallback value.
            object[] results = this.Invoke("isICFracQty", new object[] {
                        cmpName});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/VoidOEInvoice", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string VoidOEInvoice(string invoiceNo, string cmpName) {
            // invoiceNo and cmpName are sent. The outcome is reported as a string.
            object[] results = this.Invoke("VoidOEInvoice", new object[] {
                        invoiceNo,
                        cmpName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/NewOEprepayment", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] NewOEprepayment(string docNo, string receiptNo, string paymentCode, string custCurrency, string custNo, decimal receiptAmt, int postFlag, string user, string cmpName, string DBID) {
            // receiptAmt is sent as a decimal, so amounts such as 19.99 keep their exact decimal
            // digits. MSPostReceipt sends its amount as a double instead. The ten arguments end
            // with cmpName then DBID, and the reply is a string array.
            object[] results = this.Invoke("NewOEprepayment", new object[] {
                        docNo,
                        receiptNo,
                        paymentCode,
                        custCurrency,
                        custNo,
                        receiptAmt,
                        postFlag,
                        user,
                        cmpName,
                        DBID});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/MSPostReceipt", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable MSPostReceipt(string docNo, string custNo, string paymentCode, string checkReceipt, double receiptAmt, string custCurrency, string user, int oearFlag, string cmpName) {
            // Here receiptAmt is a double, so the XML carries the shortest text that round-trips
            // that double rather than an exact decimal amount. oearFlag is an int between user and
            // cmpName.
            object[] results = this.Invoke("MSPostReceipt", new object[] {
                        docNo,
                        custNo,
                        paymentCode,
                        checkReceipt,
                        receiptAmt,
                        custCurrency,
                        user,
                        oearFlag,
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckOEFuncInvTotWithDateRange", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable CheckOEFuncInvTotWithDateRange(string cmpName, string path, string dateFrom, string dateTo, string user) {
            // The dates are passed as strings, and no format is checked or applied here. The
            // server decides how dateFrom and dateTo are parsed.
            object[] results = this.Invoke("CheckOEFuncInvTotWithDateRange", new object[] {
                        cmpName,
                        path,
                        dateFrom,
                        dateTo,
                        user});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckARFuncInvTotWithDateRange", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable CheckARFuncInvTotWithDateRange(string cmpName, string path, string dateFrom, string dateTo, string user) {
            // This has the same five-argument order as the OE variant: cmpName, path, dateFrom,
            // dateTo, user.
            object[] results = this.Invoke("CheckARFuncInvTotWithDateRange", new object[] {
                        cmpName,
                        path,
                        dateFrom,
                        dateTo,
                        user});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PrintDunningLetterWithComment", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string PrintDunningLetterWithComment(int ageSeq, string invNOs, string newDueDate, string custNo, string cmpName, string comment) {
            // ageSeq is an int and goes first. invNOs is a single string, so several invoice
            // numbers have to be packed into it before the call.
            object[] results = this.Invoke("PrintDunningLetterWithComment", new object[] {
                        ageSeq,
                        invNOs,
                        newDueDate,
                        custNo,
                        cmpName,
                        comment});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/VoidARInvoice", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string VoidARInvoice(string custNo, System.Data.DataTable itemTable, string invoiceNo, string cmpName) {
            // itemTable is serialized with its schema and must have a TableName set. It goes
            // between custNo and invoiceNo.
            object[] results = this.Invoke("VoidARInvoice", new object[] {
                        custNo,
                        itemTable,
                        invoiceNo,
                        cmpName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCusInfoAndInvInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetCusInfoAndInvInfo(string invoiceNo, string cmpName) {
            // Only invoiceNo and cmpName are sent. Customer and invoice data return together in
            // one table.
            object[] results = this.Invoke("GetCusInfoAndInvInfo", new object[] {
                        invoiceNo,
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AddCustomer", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool AddCustomer(System.Data.DataTable custTable, string cmpName) {
            // custTable must have a TableName to be serialized. The bool result is unboxed
            // directly.
            object[] results = this.Invoke("AddCustomer", new object[] {
                        custTable,
                        cmpName});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UpdateCustomer", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateCustomer(System.Data.DataTable custTable, string cmpName) {
            // This mirrors AddCustomer, with the same table and cmpName arguments and a bool
            // result.
            object[] results = this.Invoke("UpdateCustomer", new object[] {
                        custTable,
                        cmpName});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/getFMTItemCode", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string getFMTItemCode(string cmpName, string codeString) {
            // cmpName comes first and codeString second. The formatted code returns as a string.
            object[] results = this.Invoke("getFMTItemCode", new object[] {
                        cmpName,
                        codeString});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/MSPrintCrystalReceipt", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public byte[] MSPrintCrystalReceipt(string sDocNum, int iPostFlag, string cmpName) {
            // The reply element is base64 text that the serializer decodes into a byte array. The
            // whole document is therefore held in memory at once.
            object[] results = this.Invoke("MSPrintCrystalReceipt", new object[] {
                        sDocNum,
                        iPostFlag,
                        cmpName});
            // A cast is enough because deserialization already produced a byte[]. Null passes
            // through if the element is absent.
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/POSMSPrintCrystalReceipt", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public byte[] POSMSPrintCrystalReceipt(System.Data.DataTable PrintTable, string cmpName) {
            // PrintTable must carry a TableName. The rendered receipt returns as bytes.
            object[] results = this.Invoke("POSMSPrintCrystalReceipt", new object[] {
                        PrintTable,
                        cmpName});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/POSPrintGetFile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string POSPrintGetFile(System.Data.DataTable PrintTable, string cmpName) {
            // It takes the same arguments as POSMSPrintCrystalReceipt, but the reply is a string
            // rather than bytes.
            object[] results = this.Invoke("POSPrintGetFile", new object[] {
                        PrintTable,
                        cmpName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/MSPrintCrystalReceiptAsPdf", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string MSPrintCrystalReceiptAsPdf(string sDocNum, int iPostFlag, string cmpName) {
            // It takes the same arguments as MSPrintCrystalReceipt, but returns a string instead
            // of a byte array.
            object[] results = this.Invoke("MSPrintCrystalReceiptAsPdf", new object[] {
                        sDocNum,
                        iPostFlag,
                        cmpName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UnitPriceCheckWithLocation", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UnitPriceCheckWithLocation(string sCurrency, string sItemNo, string sPriceList, double dbUnitPrice, string sPUOM, string location, string cmpName) {
            // dbUnitPrice is a double placed between sPriceList and sPUOM. It is serialized as an
            // XML double, so decimal prices may not be exactly representable.
            object[] results = this.Invoke("UnitPriceCheckWithLocation", new object[] {
                        sCurrency,
                        sItemNo,
                        sPriceList,
                        dbUnitPrice,
                        sPUOM,
                        location,
                        cmpName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CnName", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CnName() {
            // This has no SoapHeaderAttribute, so it goes out without the AuthHeaderValue header.
            object[] results = this.Invoke("CnName", new object[0]);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckARCustomerExist", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CheckARCustomerExist(string custID, string custName, string custTel, string cmpName, string dbName) {
            // Three customer fields come first, then cmpName and dbName. The outcome is reported
            // as a string.
            object[] results = this.Invoke("CheckARCustomerExist", new object[] {
                        custID,
                        custName,
                        custTel,
                        cmpName,
                        dbName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetPaymentGatewayInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetPaymentGatewayInfo(string cmpName) {
            // This is a cmpName-only lookup returning a table.
            object[] results = this.Invoke("GetPaymentGatewayInfo", new object[] {
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PaymentRequest", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] PaymentRequest(string[] parameters, string cmpName) {
            // parameters is a plain string array, so the meaning of each position is fixed only by
            // agreement with the server. Reordering entries changes what the server reads.
            object[] results = this.Invoke("PaymentRequest", new object[] {
                        parameters,
                        cmpName});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PrintPaymentSummary", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string PrintPaymentSummary(string user, string fromDate, string toDate, string cmpName) {
            // fromDate and toDate are strings with no format applied here. user goes first.
            object[] results = this.Invoke("PrintPaymentSummary", new object[] {
                        user,
                        fromDate,
                        toDate,
                        cmpName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PrepareOfflineData", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable PrepareOfflineData(string strUser, string cmpName, string DBID, int period, string FBToken) {
            // period is an int placed between DBID and FBToken. The whole offline data set returns
            // in one table, held in memory.
            object[] results = this.Invoke("PrepareOfflineData", new object[] {
                        strUser,
                        cmpName,
                        DBID,
                        period,
                        FBToken});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PostOffInqDocSign", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable PostOffInqDocSign(string strShipNo, string strORDNo, string strCustNo, string strcmpName, int PostFlag, string strClientID, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string encodedPic, string shiptoname, string shiptoaddr1, string shiptoaddr2, string shiptoaddr3, string shiptoaddr4, string shiptocity, string shiptostate, string shiptopostal, string shiptocountry, string strOEComment, string reference) {
            // This takes twenty arguments in one positional array. Every value must sit at its
            // signature position, or adjacent strings such as the ship-to address lines silently
            // trade places. datLotItem and datSerialItem need TableName set to be serialized.
            object[] results = this.Invoke("PostOffInqDocSign", new object[] {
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
                        strOEComment,
                        reference});
            // The posting result comes back as a table.
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PostOffInqDoc", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable PostOffInqDoc(string strShipNo, string strORDNo, string strCustNo, string strcmpName, int PostFlag, string strClientID, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, string reference) {
            // The first eight arguments match PostOffInqDocSign's first eight in the same order,
            // and reference comes last. The signature and ship-to fields are not sent.
            object[] results = this.Invoke("PostOffInqDoc", new object[] {
                        strShipNo,
                        strORDNo,
                        strCustNo,
                        strcmpName,
                        PostFlag,
                        strClientID,
                        datLotItem,
                        datSerialItem,
                        reference});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UpdateTokenRecord", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateTokenRecord(string newToken, string[] uuids, string cmpName, string strUser, bool alwaysPushLast) {
            // uuids is sent as a string array. alwaysPushLast is a bool serialized as "true" or
            // "false".
            object[] results = this.Invoke("UpdateTokenRecord", new object[] {
                        newToken,
                        uuids,
                        cmpName,
                        strUser,
                        alwaysPushLast});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/NotificationRcvd", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool NotificationRcvd(string Uuid, string cmpName, string strUser) {
            // This sends one Uuid with cmpName and strUser. The bool reply is unboxed directly.
            object[] results = this.Invoke("NotificationRcvd", new object[] {
                        Uuid,
                        cmpName,
                        strUser});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ZipDownloaded", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ZipDownloaded(string Uuid, string[] UuidsToBeDeleted, string cmpName, string strUser) {
            // It sends one Uuid plus an array of UuidsToBeDeleted, in that order, before cmpName
            // and strUser.
            object[] results = this.Invoke("ZipDownloaded", new object[] {
                        Uuid,
                        UuidsToBeDeleted,
                        cmpName,
                        strUser});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckOffDBStatus", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int CheckOffDBStatus(string Uuid, string cmpName, string strUser) {
            // It takes the same three arguments as NotificationRcvd but returns an int status.
            object[] results = this.Invoke("CheckOffDBStatus", new object[] {
                        Uuid,
                        cmpName,
                        strUser});
            // The int is unboxed from results[0]. A null there would throw NullReferenceException
            // rather than yield 0.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckDBCanDownload", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CheckDBCanDownload(string[] Uuids, string cmpName, string strUser) {
            // Uuids is an array, but the reply is a single string.
            object[] results = this.Invoke("CheckDBCanDownload", new object[] {
                        Uuids,
                        cmpName,
                        strUser});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetPromotion", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetPromotion(string promotionQRData, string currentUser, string cmpName, string dbName) {
            // promotionQRData is passed through as a string. No parsing happens on this side.
            object[] results = this.Invoke("GetPromotion", new object[] {
                        promotionQRData,
                        currentUser,
                        cmpName,
                        dbName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/InsertPromotionStatistics", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool InsertPromotionStatistics(PromotionStats[] promotionStats, string customerNo, string orderNo, string cmpName) {
            // Each PromotionStats element is serialized by XmlSerializer from its public members.
            // The array goes before customerNo, orderNo and cmpName.
            object[] results = this.Invoke("InsertPromotionStatistics", new object[] {
                        promotionStats,
                        customerNo,
                        orderNo,
                        cmpName});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IsHttps", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsHttps() {
            // This has no arguments but carries the AuthHeaderValue header, unlike isFull and
            // CnName.
            object[] results = this.Invoke("IsHttps", new object[0]);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CheckAllowNegative", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckAllowNegative(string cmpName, string itemno) {
            // cmpName comes before itemno. The bool is unboxed directly.
            object[] results = this.Invoke("CheckAllowNegative", new object[] {
                        cmpName,
                        itemno});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DeleteQuotation", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool DeleteQuotation(string OrderNum, string cmpName) {
            // OrderNum and cmpName are sent. The reply is a bool.
            object[] results = this.Invoke("DeleteQuotation", new object[] {
                        OrderNum,
                        cmpName});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetVersion", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetVersion() {
            // This has no arguments and carries the header. The reply is a string.
            object[] results = this.Invoke("GetVersion", new object[0]);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetKittingItem", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetKittingItem(string itemNo, string dbname, string cmpName) {
            // The parameter here is dbname in lower case, and the element name follows that
            // spelling.
            object[] results = this.Invoke("GetKittingItem", new object[] {
                        itemNo,
                        dbname,
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetMiscellaneousItem", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetMiscellaneousItem(string currency, string lastItemNo, string cmpName, string sItem, string sDesc) {
            // currency comes first, and there is no custId, unlike the item image calls.
            // lastItemNo and the search strings follow.
            object[] results = this.Invoke("GetMiscellaneousItem", new object[] {
                        currency,
                        lastItemNo,
                        cmpName,
                        sItem,
                        sDesc});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SearchSalesHistory", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable SearchSalesHistory(System.Data.DataTable parameters, string cmpName) {
            // The parameters table is sent with its schema and needs a TableName. cmpName follows
            // it.
            object[] results = this.Invoke("SearchSalesHistory", new object[] {
                        parameters,
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetInvoiceSerialLot", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetInvoiceSerialLot(System.Data.DataTable parameters, string cmpName) {
            // This has the same two-argument shape as SearchSalesHistory.
            object[] results = this.Invoke("GetInvoiceSerialLot", new object[] {
                        parameters,
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/PrintSalesHistory", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string PrintSalesHistory(System.Data.DataTable parameters, string cmpName) {
            // The same table-plus-cmpName input is used, but the reply is a string.
            object[] results = this.Invoke("PrintSalesHistory", new object[] {
                        parameters,
                        cmpName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetSalesHistoryDropDown", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetSalesHistoryDropDown(System.Data.DataTable parameters, string cmpName) {
            // This is another call taking a parameters table and cmpName and returning a table.
            object[] results = this.Invoke("GetSalesHistoryDropDown", new object[] {
                        parameters,
                        cmpName});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ItemEnquiry", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable ItemEnquiry(System.Data.DataTable parameters, string cmpName, string dbID) {
            // It uses the table-plus-cmpName shape with dbID appended third.
            object[] results = this.Invoke("ItemEnquiry", new object[] {
                        parameters,
                        cmpName,
                        dbID});
            return ((System.Data.DataTable)(results[0]));
        }
                /// <remarks/>
        public void MSOEInvInqPostShipOrInvPartialAsync(string strShipNo, string strORDNo, string strcmpName, int PostFlag, string strClientID, System.Data.DataTable headerTable, System.Data.DataTable datItem, System.Data.DataTable datLotItem, System.Data.DataTable datSerialItem, System.Data.DataTable datToBeDeleted, string dbname, object userState) {
            // The completion delegate is created once and then reused by every later async call.
            // Without this null check a new delegate would be allocated on each call.
            if ((this.MSOEInvInqPostShipOrInvPartialOperationCompleted == null)) {
                // The callback wraps OnMSOEInvInqPostShipOrInvPartialOperationCompleted.
                // InvokeAsync will post it back when the call ends.
                this.MSOEInvInqPostShipOrInvPartialOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMSOEInvInqPostShipOrInvPartialOperationCompleted);
            }
            // InvokeAsync returns at once and the request runs in the background. userState comes
            // back on the completed event args. CancelAsync takes the same userState to cancel
            // this pending call. The eleven arguments keep signature order, with dbname last.
            this.InvokeAsync("MSOEInvInqPostShipOrInvPartial", new object[] {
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
                        dbname}, this.MSOEInvInqPostShipOrInvPartialOperationCompleted, userState);
        }
        
        /// <summary>
        /// InvokeAsync posts this callback through the synchronization context captured when the
        /// call started. A call begun on a UI thread therefore completes on that thread.
        /// </summary>
        private void OnMSOEInvInqPostShipOrInvPartialOperationCompleted(object arg) {
            // The completed event is raised only if a handler is attached. With no subscriber, the
            // result and any error are not reported anywhere.
            if ((this.MSOEInvInqPostShipOrInvPartialCompleted != null)) {
                // SendOrPostCallback passes an object, so it is cast to InvokeCompletedEventArgs
                // to reach Results, Error, Cancelled and UserState.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // All four values are copied into the typed event args, so a handler sees the
                // error or cancellation beside the results.
                this.MSOEInvInqPostShipOrInvPartialCompleted(this, new MSOEInvInqPostShipOrInvPartialCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// This follows the same completion pattern for TrialPermission, posted back by
        /// InvokeAsync.
        /// </summary>
        private void OnTrialPermissionOperationCompleted(object arg) {
            // Without a TrialPermissionCompleted subscriber, nothing is raised.
            if ((this.TrialPermissionCompleted != null)) {
                // The object argument is cast back to InvokeCompletedEventArgs.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are wrapped in
                // TrialPermissionCompletedEventArgs for the handler.
                this.TrialPermissionCompleted(this, new TrialPermissionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// This decides from the URL alone whether the service is a local one: it checks the host
        /// name and whether the port is 1024 or higher.
        /// </summary>
        private bool IsLocalFileSystemWebService(string url) {
            // Null or empty input is rejected first, so the Uri constructor below never sees an
            // empty string.
            if (((url == null) 
                        || (url == string.Empty))) {
                // A missing URL counts as not local.
                return false;
            }
            // The Uri constructor throws UriFormatException for a relative or malformed string
            // such as "service.asmx". Only absolute URLs get past this line.
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                // A localhost host with a port of at least 1024 is treated as local.
                return true;
            }
            // Every other host or port combination falls through to false.
            return false;
        }
    }
}
