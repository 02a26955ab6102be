/*
 * Bindable wrapper pairing one value with a grid color; DunningInfo is a type parameter. Each
 * setter ignores a value equal to the current one; otherwise it stores the value and raises
 * PropertyChanged.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace SalesAnywhere.ViewModel
{
    public class SelectDunningInfo<DunningInfo> : INotifyPropertyChanged
    {
        private DunningInfo _oneInfo;
        private Color _gridColor;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public DunningInfo AnInfo
        {
            get { return _oneInfo; }
            set {
                // Compared with static object.Equals, so two nulls or the same reference raise
                // nothing; otherwise the current value's Equals decides.
                if (Equals(AnInfo, value))
                    return;

                _oneInfo = value;
                OnPropertyChanged("AnInfo");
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
    }
}
