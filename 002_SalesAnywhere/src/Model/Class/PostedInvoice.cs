/*
 * Holds one invoice as a bindable object for Xamarin.Forms views. Each stored property's setter
 * saves the new value and raises PropertyChanged through OnPropertyChanged, but only when the
 * value differs from the one already held. The five string properties ending in FMT have no
 * storage of their own and format a numeric field on every read. For that reason the numeric
 * setters also announce the matching FMT name, as do docDecimals and ccySymbol where they feed
 * that text, so bound labels refresh. The second constructor builds a copy by assigning a subset
 * of the source's properties through these same setters.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace SalesAnywhere.Model.Class
{
    public class PostedInvoice : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setter ends up here. The null-conditional call means that notices raised before
        /// any view subscribes, such as those from the copy constructor, are dropped without error.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private string _batchNo;
        public string batchNo
        {

            get { return _batchNo; }
            set
            {
                // The comparison is ordinal, so strings that differ only in case count as a
                // change. Two nulls count as equal, so assigning null over null raises nothing.
                if (string.Equals(_batchNo, value, StringComparison.Ordinal))
                    return;
                _batchNo = value;
                OnPropertyChanged(nameof(batchNo));
            }
        }

        private string _entryNo;
        public string entryNo
        {

            get { return _entryNo; }
            set
            {
                if (string.Equals(_entryNo, value, StringComparison.Ordinal))
                    return;
                _entryNo = value;
                OnPropertyChanged(nameof(entryNo));
            }
        }

        private string _invoiceNo;
        public string invoiceNo
        {

            get { return _invoiceNo; }
            set
            {
                if (string.Equals(_invoiceNo, value, StringComparison.Ordinal))
                    return;
                _invoiceNo = value;
                OnPropertyChanged(nameof(invoiceNo));
            }
        }

        private double _tax;
        public double tax
        {

            get { return _tax; }
            set
            {
                // The double comparison is exact: a recomputed value that differs only in its last
                // bit still raises notices. taxFMT is announced as well because its getter reads
                // _tax.
                if (_tax == value) return;
                _tax = value;
                OnPropertyChanged(nameof(taxFMT));
                OnPropertyChanged(nameof(tax));
            }
        }

        public string taxFMT
        {
            // The text is recomputed from tax and docDecimals on every read and nothing is cached,
            // which is why the docDecimals setter must also announce this name.
            get { return Functional.Utility.GetFormattedNumber(tax, docDecimals); }
            set
            {
                // The assigned string is never stored. If it differs from the computed text, only
                // a change notice fires, and bindings then read the computed text back, so in
                // effect this property is read-only.
                if (string.Equals(taxFMT, value, StringComparison.Ordinal))
                    return;

                OnPropertyChanged(nameof(taxFMT));
            }
        }

        private double _netTotal;
        public double netTotal
        {

            get { return _netTotal; }
            set
            {
                if (_netTotal == value) return;
                _netTotal = value;
                // netTotalFMT also depends on ccySymbol and docDecimals, which announce it
                // themselves. A change in Utility.currentVersion, which also feeds it, raises no
                // notice from this class.
                OnPropertyChanged(nameof(netTotalFMT));
                OnPropertyChanged(nameof(netTotal));
            }
        }

        public string netTotalFMT
        {
            get
            {
                // When the current web-service version compares lower than
                // WS.minVerforTaxAndOffline, GetForcedCurrencyFormat alone decides the text, and
                // ccySymbol and docDecimals are ignored. Otherwise the result is the symbol, one
                // space and the number formatted to docDecimals places. With the default empty
                // ccySymbol, that result begins with a lone space.
                if (Functional.Utility.CompareWebServiceVer(Functional.Utility.currentVersion, Functional.WS.minVerforTaxAndOffline) < 0)
                {
                    return Functional.Utility.GetForcedCurrencyFormat(netTotal);
                }
                return ccySymbol + " " + Functional.Utility.GetFormattedNumber(netTotal, docDecimals);
            }
            set
            {
                // As with taxFMT, the assigned text is discarded and only the notice fires.
                if (string.Equals(netTotalFMT, value, StringComparison.Ordinal))
                    return;
                OnPropertyChanged(nameof(netTotalFMT));
            }
        }

        private double _subTotal;
        public double subTotal
        {

            get { return _subTotal; }
            set
            {
                // subTotal has no formatted companion, so only its own name is announced.
                if (_subTotal == value) return;
                _subTotal = value;
                OnPropertyChanged(nameof(subTotal));
            }
        }

        private double _subTotalBeforeDisc;
        public double subTotalBeforeDisc
        {

            get { return _subTotalBeforeDisc; }
            set
            {
                if (_subTotalBeforeDisc == value) return;
                _subTotalBeforeDisc = value;
                OnPropertyChanged(nameof(subTotalBeforeDiscFMT));
                OnPropertyChanged(nameof(subTotalBeforeDisc));
            }
        }

        public string subTotalBeforeDiscFMT
        {
            // This uses the one-argument GetFormatedNumber, not GetFormattedNumber with
            // docDecimals. The text therefore does not follow docDecimals, and the docDecimals
            // setter does not announce it.
            get { return Functional.Utility.GetFormatedNumber(subTotalBeforeDisc); }
            set
            {
                if (string.Equals(subTotalBeforeDiscFMT, value, StringComparison.Ordinal))
                    return;
                OnPropertyChanged(nameof(subTotalBeforeDiscFMT));
            }
        }

        private double _docDiscPer;
        public double docDiscPer
        {

            get { return _docDiscPer; }
            set
            {
                if (_docDiscPer == value) return;
                _docDiscPer = value;
                OnPropertyChanged(nameof(docDiscPerFMT));
                OnPropertyChanged(nameof(docDiscPer));
            }
        }

        public string docDiscPerFMT
        {
            // This uses the same one-argument formatter as subTotalBeforeDiscFMT, so it is
            // likewise unaffected by docDecimals.
            get { return Functional.Utility.GetFormatedNumber(docDiscPer); }
            set
            {
                if (string.Equals(docDiscPerFMT, value, StringComparison.Ordinal))
                    return;
                OnPropertyChanged(nameof(docDiscPerFMT));
            }
        }

        private double _docDiscAmt;
        public double docDiscAmt
        {

            get { return _docDiscAmt; }
            set
            {
                if (_docDiscAmt == value) return;
                _docDiscAmt = value;
                OnPropertyChanged(nameof(docDiscAmtFMT));
                OnPropertyChanged(nameof(docDiscAmt));
            }
        }

        public string docDiscAmtFMT
        {
            get { return Functional.Utility.GetFormatedNumber(docDiscAmt); }
            set
            {
                if (string.Equals(docDiscAmtFMT, value, StringComparison.Ordinal))
                    return;
                OnPropertyChanged(nameof(docDiscAmtFMT));
            }
        }

        /// <summary>
        /// amountDue is stored as a string, unlike the double totals, so it is compared ordinally
        /// and has no formatted companion.
        /// </summary>
        private string _amountDue;
        public string amountDue
        {

            get { return _amountDue; }
            set
            {
                if (string.Equals(_amountDue, value, StringComparison.Ordinal))
                    return;
                _amountDue = value;
                OnPropertyChanged(nameof(amountDue));
            }
        }

        private string _orderNo;
        public string orderNo
        {

            get { return _orderNo; }
            set
            {
                if (string.Equals(_orderNo, value, StringComparison.Ordinal))
                    return;
                _orderNo = value;
                OnPropertyChanged(nameof(orderNo));
            }
        }

        private string _shipNo;
        public string shipNo
        {

            get { return _shipNo; }
            set
            {
                if (string.Equals(_shipNo, value, StringComparison.Ordinal))
                    return;
                _shipNo = value;
                OnPropertyChanged(nameof(shipNo));
            }
        }

        private string _errorMsg;
        public string errorMsg
        {

            get { return _errorMsg; }
            set
            {
                if (string.Equals(_errorMsg, value, StringComparison.Ordinal))
                    return;
                _errorMsg = value;
                OnPropertyChanged(nameof(errorMsg));
            }
        }

        private string _docNo;
        public string docNo
        {
            
            get { return _docNo; }
            set
            {
                if (string.Equals(_docNo, value, StringComparison.Ordinal)) 
                    return;
                _docNo = value;
                OnPropertyChanged(nameof(docNo));
            }
        }

        private string _custName;
        public string custName
        {
            
            get { return _custName; }
            set
            {
                if (string.Equals(_custName, value, StringComparison.Ordinal)) 
                    return;
                _custName = value;
                OnPropertyChanged(nameof(custName));
            }
        }

        private string _custNo;
        public string custNo
        {
            
            get { return _custNo; }
            set
            {
                if (string.Equals(_custNo, value, StringComparison.Ordinal)) 
                    return;
                _custNo = value;
                OnPropertyChanged(nameof(custNo));
            }
        }

        private string _shipToName;
        public string shipToName
        {
            
            get { return _shipToName; }
            set
            {
                if (string.Equals(_shipToName, value, StringComparison.Ordinal)) 
                    return;
                _shipToName = value;
                OnPropertyChanged(nameof(shipToName));
            }
        }

        /// <summary>
        /// expectedShipDate starts as DateTime.MinValue, while docShipDate below starts as the
        /// creation date.
        /// </summary>
        private DateTime _expectedShipDate;
        public DateTime expectedShipDate
        {
            
            get { return _expectedShipDate; }
            set
            {
                // DateTime.Equals compares ticks only, so two values for the same instant with a
                // different Kind count as equal and raise nothing.
                if (DateTime.Equals(_expectedShipDate, value)) 
                    return;
                _expectedShipDate = value;
                OnPropertyChanged(nameof(expectedShipDate));
            }
        }

        private string _reference;
        public string reference
        {
            
            get { return _reference; }
            set
            {
                if (string.Equals(_reference, value, StringComparison.Ordinal)) 
                    return;
                _reference = value;
                OnPropertyChanged(nameof(reference));
            }
        }

        /// <summary>
        /// netTotalAll, taxTotalAll and totalAll are separate stored values. Nothing in this class
        /// derives them from netTotal or tax or keeps the three in step with each other.
        /// </summary>
        private double _netTotalAll;
        public double netTotalAll
        {
            
            get { return _netTotalAll; }
            set
            {
                // As in every double setter here, assigning NaN always raises a notice, because
                // NaN never equals itself.
                if (_netTotalAll == value) 
                    return;
                _netTotalAll = value;
                OnPropertyChanged(nameof(netTotalAll));
            }
        }

        private double _taxTotalAll;
        public double taxTotalAll
        {
            
            get { return _taxTotalAll; }
            set
            {
                if (_taxTotalAll == value) 
                    return;
                _taxTotalAll = value;
                OnPropertyChanged(nameof(taxTotalAll));
            }
        }

        private double _totalAll;
        public double totalAll
        {
            
            get { return _totalAll; }
            set
            {
                if (_totalAll == value) 
                    return;
                _totalAll = value;
                OnPropertyChanged(nameof(totalAll));
            }
        }

        private string _shipVia;
        public string shipVia
        {
            
            get { return _shipVia; }
            set
            {
                if (string.Equals(_shipVia, value, StringComparison.Ordinal)) 
                    return;
                _shipVia = value;
                OnPropertyChanged(nameof(shipVia));
            }
        }

        /// <summary>
        /// DateTime.Today is evaluated once per instance when the object is created, so this date
        /// carries no time part.
        /// </summary>
        private DateTime _docShipDate = DateTime.Today;
        public DateTime docShipDate
        {
            
            get { return _docShipDate; }
            set
            {
                if (DateTime.Equals(_docShipDate, value)) 
                    return;
                _docShipDate = value;
                OnPropertyChanged(nameof(docShipDate));
            }
        }

        private string _poNumber;
        public string poNumber
        {
            
            get { return _poNumber; }
            set
            {
                if (string.Equals(_poNumber, value, StringComparison.Ordinal)) 
                    return;
                _poNumber = value;
                OnPropertyChanged(nameof(poNumber));
            }
        }

        private string _comment;
        public string comment
        {
            
            get { return _comment; }
            set
            {
                if (string.Equals(_comment, value, StringComparison.Ordinal)) 
                    return;
                _comment = value;
                OnPropertyChanged(nameof(comment));
            }
        }

        private bool _onHold;
        public bool onHold
        {
            
            get { return _onHold; }
            set
            {
                if (_onHold == value) 
                    return;
                _onHold = value;
                OnPropertyChanged(nameof(onHold));
            }
        }

        private int _numOfRelatedDocs;
        public int numOfRelatedDocs
        {
            
            get { return _numOfRelatedDocs; }
            set
            {
                if (_numOfRelatedDocs == value) 
                    return;
                _numOfRelatedDocs = value;
                OnPropertyChanged(nameof(numOfRelatedDocs));
            }
        }

        private string _lastTRANUSER;
        public string lastTRANUSER
        {
            
            get { return _lastTRANUSER; }
            set
            {
                if (string.Equals(_lastTRANUSER, value, StringComparison.Ordinal)) 
                    return;
                _lastTRANUSER = value;
                OnPropertyChanged(nameof(lastTRANUSER));
            }
        }

        private bool _docDiscIncludedMisc;
        public bool docDiscIncludedMisc
        {
            
            get { return _docDiscIncludedMisc; }
            set
            {
                if (_docDiscIncludedMisc == value) 
                    return;
                _docDiscIncludedMisc = value;
                OnPropertyChanged(nameof(docDiscIncludedMisc));
            }
        }

        private bool _disAmtOver;
        public bool disAmtOver
        {
            
            get { return _disAmtOver; }
            set
            {
                if (_disAmtOver == value) 
                    return;
                _disAmtOver = value;
                OnPropertyChanged(nameof(disAmtOver));
            }
        }

        /// <summary>
        /// isCompleted is a plain field rather than a property, so changing it raises no
        /// PropertyChanged and bound views do not see the update.
        /// </summary>
        public bool isCompleted = false;
        /// <summary>
        /// This default of 2 places applies to taxFMT and netTotalFMT until it is set.
        /// </summary>
        private int _docDecimals = 2;
        public int docDecimals
        {

            get { return _docDecimals; }
            set
            {
                if (_docDecimals == value) return;
                _docDecimals = value;
                // Only the two derived texts that read docDecimals are re-announced. The FMT
                // properties built on the one-argument formatter ignore it.
                OnPropertyChanged(nameof(taxFMT));
                OnPropertyChanged(nameof(netTotalFMT));
                OnPropertyChanged(nameof(docDecimals));
            }
        }

        private string _ccySymbol = string.Empty;
        public string ccySymbol
        {

            get { return _ccySymbol; }
            set
            {
                if (string.Equals(_ccySymbol, value, StringComparison.Ordinal))
                    return;

                _ccySymbol = value;
                // netTotalFMT is the only derived property that reads ccySymbol, so it is the only
                // derived name re-announced.
                OnPropertyChanged(nameof(netTotalFMT));
                OnPropertyChanged(nameof(ccySymbol));
            }
        }

        /// <summary>
        /// WarnMessage starts as string.Empty while errorMsg starts as null, so code that checks
        /// for "no message" must handle both forms.
        /// </summary>
        private string _WarnMessage = string.Empty;
        public string WarnMessage
        {

            get { return _WarnMessage; }
            set
            {
                if (string.Equals(_WarnMessage, value, StringComparison.Ordinal))
                    return;
                _WarnMessage = value;
                OnPropertyChanged(nameof(WarnMessage));
            }
        }

        private int _postFlag;
        public int postFlag
        {

            get { return _postFlag; }
            set
            {
                if (_postFlag == value) return;
                _postFlag = value;
                OnPropertyChanged(nameof(postFlag));
            }

        }

        public PostedInvoice()
        {

        }

        /// <summary>
        /// The copy runs through the public setters, and no handler can be attached yet, so their
        /// notices go nowhere. docNo, comment, the three *All totals, numOfRelatedDocs,
        /// lastTRANUSER, isCompleted, docDecimals, ccySymbol and OnHoldColumnWidth are not assigned
        /// and keep their defaults. As a result, the copy formats tax and net total to 2 places
        /// with an empty symbol. A null anInv throws NullReferenceException at the first read.
        /// </summary>
        public PostedInvoice(PostedInvoice anInv)
        {
            this.batchNo = anInv.batchNo;
            this.entryNo = anInv.entryNo;
            this.invoiceNo = anInv.invoiceNo;
            this.tax = anInv.tax;
            this.netTotal = anInv.netTotal;
            this.subTotal = anInv.subTotal;
            this.subTotalBeforeDisc = anInv.subTotalBeforeDisc;
            this.docDiscPer = anInv.docDiscPer;
            this.docDiscAmt = anInv.docDiscAmt;
            this.amountDue = anInv.amountDue;
            this.orderNo = anInv.orderNo;
            this.shipNo = anInv.shipNo;
            this.errorMsg = anInv.errorMsg;
            this.custName = anInv.custName;
            this.custNo = anInv.custNo;
            this.shipToName = anInv.shipToName;
            this.expectedShipDate = anInv.expectedShipDate;
            this.reference = anInv.reference;
            this.shipVia = anInv.shipVia;
            this.docShipDate = anInv.docShipDate;
            this.poNumber = anInv.poNumber;
            this.onHold = anInv.onHold;
            this.docDiscIncludedMisc = anInv.docDiscIncludedMisc;
            this.disAmtOver = anInv.disAmtOver;
            this.WarnMessage = anInv.WarnMessage;
            this.postFlag = anInv.postFlag;
        }
        
        private GridLength _onHoldColumnWidth;
        public GridLength OnHoldColumnWidth
        {
            get => _onHoldColumnWidth;
            set
            {
                // Equals(object, object) boxes both structs and defers to GridLength's own
                // equality. Until this property is assigned, it holds default(GridLength).
                if (Equals(_onHoldColumnWidth, value)) 
                    return;
                _onHoldColumnWidth = value;
                OnPropertyChanged(nameof(OnHoldColumnWidth));
            }
        }
    }
}
