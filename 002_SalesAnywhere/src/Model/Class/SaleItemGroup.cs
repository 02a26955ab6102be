/*
 * Holds a sale item group's id, description and image URL. It raises PropertyChanged with the
 * property's name whenever one of them is set to a different value, so a bound view can refresh.
 * Setting the same value again raises nothing.
 */
using System.ComponentModel;

namespace SalesAnywhere.Model.Class
{
    class SaleItemGroup : INotifyPropertyChanged
    {
        private string id;
        private string description;
        private string imageUrl;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Assigns through the properties, so the change checks run, but no handler can be attached
        /// yet and nothing is notified. ImageUrl is not set here and stays null until it is
        /// assigned.
        /// </summary>
        public SaleItemGroup(string id, string description)
        {
            Id = id;
            Description = description;
        }

        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                if (string.Equals(id, value))
                {
                    return;
                }

                id = value;
                OnPropertyChanged("Id");
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                if (string.Equals(description, value))
                {
                    return;
                }

                description = value;
                OnPropertyChanged("Description");
            }
        }

        public string ImageUrl
        {
            get
            {
                return imageUrl;
            }
            set
            {
                if (string.Equals(imageUrl, value))
                {
                    return;
                }

                imageUrl = value;
                OnPropertyChanged("ImageUrl");
            }
        }
    }
}
