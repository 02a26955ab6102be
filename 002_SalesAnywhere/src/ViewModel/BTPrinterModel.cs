/*
 * Bindable wrapper pairing one item with a grid color; BTDevice is a type parameter, not a
 * concrete type. Only GridColor raises PropertyChanged, and it does so on every set, even when the
 * color is unchanged; Adevice is stored without notification.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace SalesAnywhere.ViewModel
{
    class BTPrinterModel<BTDevice> : INotifyPropertyChanged
    {
        private BTDevice _onedevice;
        private Color _gridColor;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public BTDevice Adevice
        {
            get { return _onedevice; }
            set { _onedevice = value; }
        }

        public Color GridColor
        {
            get { return _gridColor; }
            set
            {
                _gridColor = value;
                OnPropertyChanged("GridColor");
            }
        }
    }
}
