/*
 * Holds a salesperson's id and name with a selection flag and three percentage values, raising
 * PropertyChanged whenever a setter receives a different value. Percentage is the stored share and
 * is exposed as text through PercentageFmt. InputPercentage and PercentageInputed hold an entered
 * value as text and as a number, and setting any one of these three leaves the others unchanged.
 * The copy constructor builds a separate entry whose later changes raise events only on the copy.
 */
using System.ComponentModel;

namespace SalesAnywhere.Model.Class
{
    public class SalesPerson : INotifyPropertyChanged
    {
        private string id_salesPersonName;
        private string salesPersonName;
        private bool selected;
        private double percentage;
        private double percentageInputed;
        /// <summary>
        /// Starts as an empty string rather than null, so a bound text field shows blank.
        /// </summary>
        private string _InputPercentage = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Offered on the add-customer page. The salesperson list has no column for it, so every
        /// salesperson is.
        /// </summary>
        public bool IsUserOnly { get; set; } = true;

        public string SalesPersonID
        {
            get
            {
                return id_salesPersonName;
            }
            set
            {
                if (string.Equals(id_salesPersonName, value))
                {
                    return;
                }

                id_salesPersonName = value;
                OnPropertyChanged("SalesPersonID");
            }
        }

        public string Name
        {
            get
            {
                return salesPersonName;
            }
            set
            {
                if (string.Equals(salesPersonName, value))
                {
                    return;
                }

                salesPersonName = value;
                OnPropertyChanged("Name");
            }
        }


        public bool Selected
        {
            get
            {
                return selected;
            }
            set
            {
                if (selected == value)
                {
                    return;
                }

                selected = value;

                OnPropertyChanged("Selected");
            }
        }

        public double Percentage
        {
            get
            {
                return percentage;
            }
            set
            {
                // Doubles compare exactly. For example, 0.1 + 0.2 differs from 0.3 and so
                // notifies, and NaN never equals itself, so setting NaN always notifies.
                if (percentage == value)
                {
                    return;
                }

                percentage = value;

                // PercentageFmt has no setter or field of its own, so its change is announced
                // here, before Percentage itself.
                OnPropertyChanged("PercentageFmt");
                OnPropertyChanged("Percentage");
            }
        }

        /// <summary>
        /// Recomputed on every read by passing Percentage and 5 to Utility.GetFormattedNumber.
        /// </summary>
        public string PercentageFmt => Functional.Utility.GetFormattedNumber(Percentage, 5);

        public string InputPercentage
        {
            get
            {
                return _InputPercentage;
            }
            set
            {
                if (string.Equals(_InputPercentage, value))
                {
                    return;
                }

                _InputPercentage = value;

                OnPropertyChanged("InputPercentage");
            }
        }

        public double PercentageInputed
        {
            get
            {
                return percentageInputed;
            }
            set
            {
                if (percentageInputed == value)
                {
                    return;
                }

                percentageInputed = value;
                OnPropertyChanged("PercentageInputed");
            }
        }

        public SalesPerson() { }

        /// <summary>
        /// Copies through the setters, so each value is checked against the new object's defaults.
        /// For example, a source with Selected false leaves the copy's flag unchanged and raises
        /// nothing.
        /// </summary>
        public SalesPerson(SalesPerson sales)
        {
            SalesPersonID = sales.SalesPersonID;
            Name = sales.Name;
            Selected = sales.Selected;
            PercentageInputed = sales.PercentageInputed;
            InputPercentage = sales.InputPercentage;
        }


    }
}
