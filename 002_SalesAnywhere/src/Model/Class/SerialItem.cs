/*
 * Holds one serial number with its stock and expiry dates and a selection flag, and raises
 * PropertyChanged so a list of serials can refresh. Each date has a text companion that reads
 * "N/A" for an unset date and otherwise shows the day, short month and year. Setting a date also
 * announces its text companion. Which date the view shows depends on the shared WS.SSORTBY
 * setting, which is read again on every access.
 */
using System;
using System.ComponentModel;
using SalesAnywhere.Model.Functional;

namespace SalesAnywhere.Model.Class
{
    public class SerialItem : INotifyPropertyChanged
    {
        private string serial;
        private DateTime stockDate;
        private DateTime expireDate;
        private bool selected;

        public string Serial
        {
            get { return serial; }

            set
            {
                if (string.Equals(serial, value))
                {
                    return;
                }

                serial = value;
                OnPropertyChanged("Serial");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public DateTime StockDate
        {
            get { return stockDate; }
            set
            {
                if (DateTime.Equals(stockDate, value))
                {
                    return;
                }

                stockDate = value;

                // StockDateFMT has no field of its own, so its change is raised here, where its
                // source changes.
                OnPropertyChanged("StockDateFMT");

                OnPropertyChanged("StockDate");
            }
        }

        public string StockDateFMT
        {
            get 
            {
                // DateTime.MinValue is the default for a new SerialItem, so an item whose stock
                // date was never set shows "N/A".
                if (StockDate != DateTime.MinValue)
                    return StockDate.ToString("dd/MMM/yyyy");
                else
                    return "N/A";
            }
            set
            {
                if(string.Equals(StockDateFMT , value))
                {
                    return;
                }
               
                OnPropertyChanged("StockDateFMT");
            }
        }

        public DateTime ExpireDate
        {
            get { return expireDate; }
            set
            {
                if (DateTime.Equals(expireDate, value))
                {
                    return;
                }

                expireDate = value;

                OnPropertyChanged("ExpireDateFMT");
                OnPropertyChanged("ExpireDate");
            }
        }

        public string ExpireDateFMT
        {
            get
            {
                // ToString with "dd/MMM/yyyy" takes the month abbreviation from the current
                // culture, so the text differs between locales.
                if (ExpireDate != DateTime.MinValue)
                    return ExpireDate.ToString("dd/MMM/yyyy");
                else
                    return "N/A";
            }
            set
            {
                if (string.Equals(ExpireDateFMT, value))
                {
                    return;
                }
                OnPropertyChanged("ExpireDateFMT");
            }
        }

        public bool _Selected
        {
            get { return selected; }

            set
            {
                if (selected == value)
                {
                    return;
                }

                selected = value;

                OnPropertyChanged("Selected");

                OnPropertyChanged("_Selected");
            }
        }

        public bool StockInfoIsVisible
        {
            get
            {
 
                // Read on every access and never cached, and no event is raised when WS.SSORTBY
                // changes, so a bound view keeps the last value it read.
                if (Functional.WS.SSORTBY == 2)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Always the opposite of StockInfoIsVisible, so exactly one of the stock and expiry
        /// details is visible.
        /// </summary>
        public bool ExpiryInfoIsVisible => !StockInfoIsVisible;

        /// <summary>
        /// Delegates to _Selected, whose setter stores the flag, so Selected and _Selected always
        /// read the same value.
        /// </summary>
        public bool Selected
        {
            get { return _Selected; }

            set
            {
                if (Selected == value)
                {
                    return;
                }

                _Selected = value;
                OnPropertyChanged("Selected");
            }
        }

        public SerialItem() { }

        /// <summary>
        /// Copies the serial and both dates through the setters, which also raises the date text
        /// names. Selection is not copied, so the copy starts unselected.
        /// </summary>
        public SerialItem(SerialItem serialItem)
        {
             Serial = serialItem.Serial;
             StockDate = serialItem.StockDate;
             ExpireDate = serialItem.ExpireDate;
        }
    }
}
