/*
 * Selectable wrapper for one string, where IsSelected moves GridColor between a fixed highlight
 * and transparent. Each setter skips an equal value before raising PropertyChanged.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace SalesAnywhere.ViewModel
{
    public class SelectString<String> : INotifyPropertyChanged
    {
        private string _oneItem;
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

        public SelectString() { }

        public string AnItem
        {
            get { return _oneItem; }
            set {
                // Ordinal comparison is exact and case-sensitive: null to null raises nothing,
                // while "a" to "A" notifies.
                if (string.Equals(AnItem, value, StringComparison.Ordinal))
                    return;

                _oneItem = value;
                OnPropertyChanged("AnItem");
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
                // For example, true to false raises IsSelected, then GridColor goes from the
                // highlight to transparent and raises GridColor.
                GridColor = _isSelected ? selectedGridColor : Color.Transparent;
            }
        }
    }
}
