/*
 * Bindable payment row whose setters ignore unchanged values and otherwise raise PropertyChanged,
 * so bound views update only on real changes. amount has a display companion amountFMT built by
 * Utility.GetFormatedNumber, and changing amount notifies both names.
 */
using System;
using System.ComponentModel;
using SalesAnywhere.Model.Functional;

namespace SalesAnywhere.Model.Class
{
    public class PaymentInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        string _paymentNo;
        public string paymentNo { get { return _paymentNo; } set { if (string.Equals(_paymentNo, value)) return; _paymentNo = value; OnPropertyChanged("paymentNo"); } }

        string _paymentCode;
        public string paymentCode { get { return _paymentCode; } set { if (string.Equals(_paymentCode, value)) return; _paymentCode = value; OnPropertyChanged("paymentCode"); } }

        double _amount;
        /// <summary>
        /// Both names are raised because amountFMT stores nothing and is rebuilt from amount on
        /// each read.
        /// </summary>
        public double amount { get { return _amount; } set { if (_amount == value) return; _amount = value; OnPropertyChanged("amountFMT"); OnPropertyChanged("amount"); } }
        public string amountFMT { get { return Utility.GetFormatedNumber(amount); }
                                  // Setting the text never changes amount; a differing value only
                                  // raises a notice, so the view re-reads the text formatted from
                                  // amount.
                                  set { if (string.Equals(amountFMT, value)) return; OnPropertyChanged("amountFMT"); } }

        string _paymentVsDocNo;
        public string paymentVsDocNo { get { return _paymentVsDocNo; } set { if (string.Equals(_paymentVsDocNo, value)) return; _paymentVsDocNo = value; OnPropertyChanged("paymentVsDocNo"); } }

        bool _isNew;
        /// <summary>
        /// Plain notifying flag; nothing in this class reads it.
        /// </summary>
        public bool isNew { get { return _isNew; } set { if (_isNew == value) return; _isNew = value; OnPropertyChanged("isNew"); } }

        string _paymentInfoStr;
        public string paymentInfoStr { get { return _paymentInfoStr; } set { if (string.Equals(_paymentInfoStr, value)) return; _paymentInfoStr = value; OnPropertyChanged("paymentInfoStr"); } }

        public PaymentInfo()
        { }
    }
}
