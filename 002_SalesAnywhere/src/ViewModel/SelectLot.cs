/*
 * Selectable wrapper for one lot value, where LotItem is a type parameter; IsSelected moves
 * GridColor between a fixed highlight and transparent. Each setter returns early on an equal value
 * and otherwise raises PropertyChanged with the property's name.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace SalesAnywhere.ViewModel
{
    public class SelectLot<LotItem> : INotifyPropertyChanged
    {
        private LotItem _oneItem;
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        Color selectedGridColor = Color.FromRgb(254, 240, 158);
        /// <summary>
        /// Starts transparent, matching the unselected default.
        /// </summary>
        Color _gridColor = Color.Transparent;

        public SelectLot() { }

        public LotItem AnItem
        {
            get { return _oneItem; }
            set
            {
                // object.Equals treats the same reference or two nulls as equal; otherwise it
                // defers to the stored value's Equals.
                if (Equals(AnItem, value))
                    return;

                _oneItem = value;
                OnPropertyChanged("AnItem");
            }
        }
        public Color GridColor
        {
            get { return _gridColor; }
            set
            {
                if (_gridColor == value)
                    return;

                _gridColor = value;
                OnPropertyChanged("GridColor");
            }
        }
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected == value)
                    return;

                _isSelected = value;
                OnPropertyChanged("IsSelected");
                // Set after IsSelected is raised, so listeners see IsSelected first and then
                // GridColor.
                GridColor = _isSelected ? selectedGridColor : Color.Transparent;
            }
        }
    }
}
