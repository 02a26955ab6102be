/*
 * Selectable list-row wrapper holding one item, a price list, a selection flag and a grid color.
 * Setting IsSelected also sets GridColor to a fixed highlight or to transparent, so a view bound
 * to GridColor follows the selection. Each setter skips unchanged values.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace SalesAnywhere.ViewModel
{
    public class SelectItem<SaleItem> : INotifyPropertyChanged
    {
        private SaleItem _oneItem;
        private bool _isSelected;
        /// <summary>
        /// Public field behind PriceList; assigning it directly raises no notification.
        /// </summary>
        public List<string> _priceList;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        Color selectedGridColor = Color.FromRgb(254, 240, 158);
        Color _gridColor = Color.Transparent;
        
        public SelectItem() { }
        
        public SaleItem AnItem
        {
            get { return _oneItem; }
            set {
                if (Equals(AnItem, value))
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
                // For example, false to true raises IsSelected, then GridColor moves from
                // transparent to the highlight and raises GridColor; setting true again does
                // nothing.
                GridColor = _isSelected ? selectedGridColor : Color.Transparent;
            }
        }
        public List<string> PriceList
        {
            get { return _priceList; }
            set {
                // Lists compare by reference, so editing the same list in place raises nothing.
                if (Equals(PriceList, value))
                    return;

                _priceList = value;
                OnPropertyChanged("PriceList");
            }
        }
    }
}
