/*
 * Internal wrapper pairing an item-group value with a selection flag and a grid color;
 * SaleItemGroup is a type parameter. Selecting or deselecting moves GridColor between a fixed
 * highlight and transparent. Each setter skips a value equal to the current one.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace SalesAnywhere.ViewModel
{
    class SelectItemGroup<SaleItemGroup> : INotifyPropertyChanged
    {
        private SaleItemGroup _groupitem;
        private bool isSelected;

        /// <summary>
        /// The grid color starts transparent, matching the default isSelected value of false.
        /// </summary>
        Color selectedGridColor = Color.FromRgb(254, 240, 158);
        Color gridColor = Color.Transparent;


        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public SaleItemGroup ItemGroup
        {
            get { return _groupitem; }
            set
            {
                if (Equals(_groupitem, value))
                    return;

                _groupitem = value;
                OnPropertyChanged("ItemGroup");
            }
        }
        public Color GridColor
        {
            get { return gridColor; }
            set
            {
                if (gridColor == value)
                    return;

                gridColor = value;
                OnPropertyChanged("GridColor");
            }
        }
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (isSelected == value)
                    return;

                isSelected = value;
                OnPropertyChanged("IsSelected");
                // GridColor's own setter raises GridColor only when the color actually changes,
                // and only after IsSelected has been raised.
                GridColor = isSelected ? selectedGridColor : Color.Transparent;
            }
        }
    }
}
