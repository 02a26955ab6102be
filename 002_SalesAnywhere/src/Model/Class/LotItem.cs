/*
 * Bindable lot row for an item line, where quantity, stock date, expiry date and available
 * quantity each have a FMT string companion for display. Setting a raw value raises change notices
 * for both names so bound views refresh. Formatting and visibility read shared settings from WS
 * and the item in Utility.temp_selectedItem, so results shift when those change.
 */
using System;
using System.ComponentModel;
using SalesAnywhere.Model.Functional;
namespace SalesAnywhere.Model.Class
{
    public class LotItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        string _lot;
        public string lot { get { return _lot; } set { if (string.Equals(_lot, value)) return; _lot = value; OnPropertyChanged("lot"); } }
        
        double _quantity;
        /// <summary>
        /// Both names are raised because quantityFMT stores nothing and is rebuilt from quantity on
        /// every read.
        /// </summary>
        public double quantity { get { return _quantity; } set { if (_quantity == value) return; _quantity = value; OnPropertyChanged("quantityFMT"); OnPropertyChanged("quantity"); } }
        public string quantityFMT
        {
            get
            {                
                // Zero shows as an empty string, not "0"; otherwise the precision argument is 4
                // when WS.ICALLOWFRACQTY is set, else 0.
                if (quantity != 0)
                {
                    if ((WS.ICALLOWFRACQTY))
                        return Utility.GetFormattedNumber(quantity, 4);

                    return Utility.GetFormattedNumber(quantity, 0);
                }
                return string.Empty;
            }

            set
            {
                if (string.Equals(quantityFMT, value))
                    return;

                double parsed = 0;
                // The TryParse result is ignored, so empty or unparseable text leaves parsed at 0:
                // typing "abc" sets quantity to 0 and the field then reads empty.
                double.TryParse(value, out parsed);
                quantity = parsed;
                // These fire even when parsed equals the old quantity, e.g. typing "5.0" over "5",
                // so the view redraws the text in its formatted form.
                OnPropertyChanged("quantity");
                OnPropertyChanged("quantityFMT");
            }
        }

        DateTime _StockDate;
        public DateTime StockDate { get { return _StockDate; } set { if (DateTime.Equals(_StockDate, value)) return; _StockDate = value; OnPropertyChanged("StockDateFMT"); OnPropertyChanged("StockDate"); } }
        public string StockDateFMT
        {
            get
            {
                // The default DateTime.MinValue of an unset date shows as "N/A"; any other date
                // shows as day, culture-specific abbreviated month name and four-digit year.
                if(StockDate != DateTime.MinValue)
                return StockDate.ToString("dd/MMM/yyyy");
                else
                    return "N/A";
            }
            // The text is never parsed; a differing value only raises a notice, so the view
            // re-reads the date formatted from StockDate.
            set
            {
                if (string.Equals(StockDateFMT, value))
                    return;

                OnPropertyChanged("StockDateFMT");
            }
        }
        DateTime _ExpireDate;
        public DateTime ExpireDate { get { return _ExpireDate; } set { if (DateTime.Equals(_ExpireDate, value)) return; _ExpireDate = value; OnPropertyChanged("ExpireDateFMT"); OnPropertyChanged("ExpireDate"); } }
        public string ExpireDateFMT
        {
            get
            {
                if(ExpireDate != DateTime.MinValue)
                return ExpireDate.ToString("dd/MMM/yyyy");
                else
                    return "N/A";
            }
            // Same as StockDateFMT: the text is not parsed and ExpireDate is unchanged.
            set
            {
                if (string.Equals(ExpireDateFMT, value))
                    return;

                OnPropertyChanged("ExpireDateFMT");
            }
        }

        double _qtyAvail;
        public double qtyAvail { get { return _qtyAvail; } set { if (_qtyAvail == value) return; _qtyAvail = value; OnPropertyChanged("qtyAvailFMT"); OnPropertyChanged("qtyAvail"); } }
        public string qtyAvailFMT
        {
            // Unlike quantityFMT, zero is formatted as a number rather than shown blank.
            get { 
                if (WS.ICALLOWFRACQTY)
                    return Utility.GetFormattedNumber(qtyAvail, 4);

                return Utility.GetFormattedNumber(qtyAvail,0); }

            // Only notifies; qtyAvail is not changed by the text.
            set
            {
                if (string.Equals(qtyAvailFMT, value))
                    return;

                OnPropertyChanged("qtyAvailFMT");
            }
        }

        /// <summary>
        /// The lot is one of those reserved for the line itself.
        /// </summary>
        public bool isOwnLot { get; set; }

        // The item and location the lot is listed for (WS.CheckLotList, Utility.CheckLotVaildList).
        public string itemno { get; set; }
        public string location { get; set; }

        public LotItem()
        { }

        public LotItem(string lot, double quantity)
        {
            this.lot = lot;
            this.quantity = quantity;
        }

        /// <summary>
        /// Copies lot, quantity, both dates and qtyAvail; isOwnLot, itemno and location keep their
        /// defaults.
        /// </summary>
        public LotItem(LotItem lotItem)
        {
            lot = lotItem.lot;
            quantity = lotItem.quantity;
            StockDate = lotItem.StockDate;
            ExpireDate = lotItem.ExpireDate;
            qtyAvail = lotItem.qtyAvail;            
        }

        public bool StockInfoIsVisible
        {
            get
            {
                // Stock date shows only when WS.LSORTBY is 2, and ExpiryInfoIsVisible is its
                // negation, so exactly one of the two dates is visible.
                if (WS.LSORTBY == 2)
                    return true;
                
                return false;
            }
        }

        public bool ExpiryInfoIsVisible
        {
            get
            {
                return !StockInfoIsVisible;
            }           
        }

        public bool isQtyEditable
        {
            get
            {
                // Read-only only when the shared selected item has itemType "1" and its location
                // is not in WS.CanAccessLocation; this lot's own itemno and location are not
                // consulted.
                if (Utility.temp_selectedItem.itemType == "1" && !WS.CanAccessLocation.Contains(Utility.temp_selectedItem.location))
                {
                    return false;
                }

                return true;
            }
        }
    }
}
