/*
 * Holds one line of a customer's sales history as display text. Customer, document, order, item,
 * location, quantities, unit, currency and amount are all kept as strings, with the currency's
 * decimal count as an int and lot and serial flags as bools. Each setter compares the new value
 * with the stored one and, only when they differ, stores it and raises PropertyChanged with the
 * property's name, so bound cells refresh only for real changes. SalesHistorySerialLotUI is a
 * plain holder for the lot or serial rows of such a line and raises no notifications.
 */
using System.ComponentModel;

namespace SalesAnywhere.Model.Class
{

    public class SalesHistory : INotifyPropertyChanged
    {
        /// <summary>
        /// Every field starts at its type's default until a caller sets the matching property:
        /// strings are null, the decimal count is 0 and both flags are false.
        /// </summary>
        private string customerId;
        private string customerName;
        private string date;
        private string docNo;
        private string salesPerson;
        private string itemNo;
        private string itemDesc;
        private string location;
        private string qtyInvoiced;
        private string qtyReturned;
        private string uom;
        private string cusCur;
        private string amount;
        private string orderNo;
        private int cusCurDecimal;
        private string lotSerialCellBackgroundColor;
        private bool islot;
        private bool isserial;
        private string docNoAndOrderNo;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Protected so a subclass can raise notifications for its own properties. The name passed
        /// must equal a property name exactly, because bindings match on it.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public string CustomerId
        {
            get
            {
                return customerId;
            }
            set
            {
                // The static string.Equals compares ordinally and case-sensitively and accepts
                // null on either side. Setting null over null raises nothing, while changing "a"
                // to "A" stores the new value and notifies.
                if (string.Equals(customerId, value))
                {
                    return;
                }

                customerId = value;

                // The event name is a literal, so renaming the property also needs this string
                // changed, or bound views stop refreshing.
                OnPropertyChanged("CustomerId");
            }
        }

        public string CustomerName
        {
            get
            {
                return customerName;
            }
            set
            {
                if (string.Equals(customerName, value))
                {
                    return;
                }

                customerName = value;

                OnPropertyChanged("CustomerName");
            }
        }

        public string Date
        {
            get
            {
                return date;
            }
            set
            {
                if (string.Equals(date, value))
                {
                    return;
                }

                date = value;

                OnPropertyChanged("Date");
            }
        }

        /// <summary>
        /// Setting DocNo or OrderNo does not touch DocNoAndOrderNo. That combined text is stored on
        /// its own and is only changed through its own setter.
        /// </summary>
        public string DocNo
        {
            get
            {
                return docNo;
            }
            set
            {
                if (string.Equals(docNo, value))
                {
                    return;
                }

                docNo = value;

                OnPropertyChanged("DocNo");
            }
        }

        public string SalesPerson
        {
            get
            {
                return salesPerson;
            }
            set
            {
                if (string.Equals(salesPerson, value))
                {
                    return;
                }

                salesPerson = value;

                OnPropertyChanged("SalesPerson");
            }
        }

        public string ItemNo
        {
            get
            {
                return itemNo;
            }
            set
            {
                if (string.Equals(itemNo, value))
                {
                    return;
                }

                itemNo = value;
                OnPropertyChanged("ItemNo");
            }
        }

        public string ItemDesc
        {
            get
            {
                return itemDesc;
            }
            set
            {
                if (string.Equals(itemDesc, value))
                {
                    return;
                }

                itemDesc = value;

                OnPropertyChanged("ItemDesc");
            }
        }

        public string Location
        {
            get
            {
                return location;
            }
            set
            {
                if (string.Equals(location, value))
                {
                    return;
                }

                location = value;

                OnPropertyChanged("Location");
            }
        }

        /// <summary>
        /// Quantities stay text here, with no parsing or formatting, so whatever string the caller
        /// supplies is what a binding shows.
        /// </summary>
        public string QtyInvoiced
        {
            get
            {
                return qtyInvoiced;
            }
            set
            {
                if (string.Equals(qtyInvoiced, value))
                {
                    return;
                }

                qtyInvoiced = value;

                OnPropertyChanged("QtyInvoiced");
            }
        }

        public string QtyReturned
        {
            get
            {
                return qtyReturned;
            }
            set
            {
                if (string.Equals(qtyReturned, value))
                {
                    return;
                }

                qtyReturned = value;

                OnPropertyChanged("QtyReturned");
            }
        }

        public string Uom
        {
            get
            {
                return uom;
            }
            set
            {
                if (string.Equals(uom, value))
                {
                    return;
                }

                uom = value;

                OnPropertyChanged("Uom");
            }
        }

        public string CusCur
        {
            get
            {
                return cusCur;
            }
            set
            {
                if (string.Equals(cusCur, value))
                {
                    return;
                }

                cusCur = value;

                OnPropertyChanged("CusCur");
            }
        }

        /// <summary>
        /// Amount is kept exactly as given, and CusCurDecimal sits beside it as a separate value.
        /// Changing one raises no event for the other.
        /// </summary>
        public string Amount
        {
            get
            {
                return amount;
            }
            set
            {
                if (string.Equals(amount, value))
                {
                    return;
                }

                amount = value;

                OnPropertyChanged("Amount");
            }
        }

        public string OrderNo
        {
            get
            {
                return orderNo;
            }
            set
            {
                if (string.Equals(orderNo, value))
                {
                    return;
                }

                orderNo = value;

                OnPropertyChanged("OrderNo");
            }
        }

        /// <summary>
        /// Ints compare by value, so setting the current decimal count again raises nothing.
        /// </summary>
        public int CusCurDecimal
        {
            get
            {
                return cusCurDecimal;
            }

            set
            {
                if (cusCurDecimal == value)
                {
                    return;
                }

                cusCurDecimal = value;

                OnPropertyChanged("CusCurDecimal");
            }
        }

        /// <summary>
        /// Holds a colour as text for the lot or serial cell. Nothing here links it to isLot or
        /// isSerial, so changing those flags leaves it as it was.
        /// </summary>
        public string LotSerialCellBackgroundColor
        {
            get
            {
                return lotSerialCellBackgroundColor;
            }
            set
            {
                if (string.Equals(lotSerialCellBackgroundColor, value))
                {
                    return;
                }

                lotSerialCellBackgroundColor = value;

                OnPropertyChanged("LotSerialCellBackgroundColor");
            }
        }

        /// <summary>
        /// The lower-case property name is used as is in the event, so bindings must refer to isLot
        /// exactly.
        /// </summary>
        public bool isLot
        {
            get
            {
                return islot;
            }

            set
            {
                if (islot == value)
                {
                    return;
                }

                islot = value;

                OnPropertyChanged("isLot");
            }
        }

        public bool isSerial
        {
            get
            {
                return isserial;
            }

            set
            {
                if (isserial == value)
                {
                    return;
                }

                isserial = value;

                OnPropertyChanged("isSerial");
            }
        }

        /// <summary>
        /// Raises only DocNoAndOrderNo, so bindings on DocNo or OrderNo are not refreshed when this
        /// changes.
        /// </summary>
        public string DocNoAndOrderNo
        {
            get
            {
                return docNoAndOrderNo;
            }
            set
            {
                if (string.Equals(docNoAndOrderNo, value))
                {
                    return;
                }

                docNoAndOrderNo = value;

                OnPropertyChanged("DocNoAndOrderNo");
            }
        }
    }

    /// <summary>
    /// One lot ("0") or serial ("1") row of a sales-history line, as shown by SalesHistorySerialLotPopUp.
    /// </summary>
    public class SalesHistorySerialLotUI
    {
        /// <summary>
        /// Plain auto-properties with no change notification, so edits made after a view has read a
        /// row are not pushed to it.
        /// </summary>
        public string Type { get; set; }
        public string Number { get; set; }
        public string Qty { get; set; }
        public string Uom { get; set; }
    }
}
