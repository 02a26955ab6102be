/*
 * Bindable wrapper pairing one customer value with a grid color; Customer is a type parameter.
 * Both setters skip a value equal to the current one and otherwise raise PropertyChanged with the
 * property's name.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace SalesAnywhere.ViewModel
{
    public class DunningCustomer<Customer> : INotifyPropertyChanged
    {
        private Customer _oneCust;
        private Color _gridColor;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public Customer aCustomer
        {
            get { return _oneCust; }
            set
            {
                // With static object.Equals, the same reference or two nulls count as equal;
                // otherwise the stored value's Equals decides.
                if (Equals(aCustomer, value))
                    return;

                _oneCust = value;
                OnPropertyChanged("aCustomer");
            }
        }
        public Color GridColor
        {
            get { return _gridColor; }
            set {
                if (_gridColor == value)
                    return;

                _gridColor = value;
                OnPropertyChanged("GridColor");
            }
        }
    }
}
