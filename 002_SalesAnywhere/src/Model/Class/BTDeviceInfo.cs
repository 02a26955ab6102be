/*
 * Holds one device name and raises PropertyChanged when it changes, so bound views can refresh.
 */
using System;
using System.ComponentModel;

namespace SalesAnywhere.Model.Class
{
    class BTDeviceInfo : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        private string _devName;
        public string deivceName { get { return _devName; }
            // The ordinal comparison means any change, even in letter case alone, notifies, while
            // assigning an identical string is a no-op; the event carries the property name
            // exactly as spelled.
            set { if (string.Equals(_devName, value, StringComparison.Ordinal))
                    return; _devName = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("deivceName")); } }



        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
