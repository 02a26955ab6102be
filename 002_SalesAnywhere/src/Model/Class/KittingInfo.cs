/*
 * Bindable models for kits. A KittingItem holds an item number, its default kit number and a
 * collection of Kit entries; each Kit holds its number, description and a collection of
 * KitComponent lines. Every setter skips unchanged values and otherwise raises PropertyChanged
 * with the property's name, so bound views refresh only on real changes. Each KitComponent also
 * exposes a command that loads the given component's stock information, then pushes an
 * ItemDetailPage, and ignores taps that arrive while an earlier one is still running.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;
using Newtonsoft.Json;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Views.OE;

namespace SalesAnywhere.Model.Class
{
    public class KittingItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional invoke makes raising with no subscribers a no-op.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private string itemNo;
        private string defaultKittingNo;
        private ObservableCollection<Kit> kits;

        public string ItemNo
        {
            get { return itemNo; }
            set
            {
                // The comparison is ordinal, so "abc" to "ABC" counts as a change and raises
                // PropertyChanged, while assigning the same text does not.
                if (string.Equals(itemNo, value, StringComparison.Ordinal))
                    return;
                itemNo = value;
                OnPropertyChanged(nameof(ItemNo));
            }
        }

        public string DefaultKittingNo
        {
            get { return defaultKittingNo; }
            set
            {
                if (string.Equals(defaultKittingNo, value, StringComparison.Ordinal))
                    return;
                defaultKittingNo = value;
                OnPropertyChanged(nameof(DefaultKittingNo));
            }
        }

        public ObservableCollection<Kit> Kits
        {
            get
            {
                return this.kits;
            }
            set
            {
                // object.Equals on an ObservableCollection compares references. Assigning the same
                // instance again raises nothing, while a different collection with identical items
                // raises. Adding to or removing from the collection raises its own
                // CollectionChanged, not this PropertyChanged.
                if (object.Equals(this.Kits, value))
                    return;
                this.kits = value;
                this.OnPropertyChanged(nameof(Kits));
            }
        }
    }

    public class Kit : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private string kittingNo;
        private string kitDescription;
        private ObservableCollection<KitComponent> component;

        public string KittingNo
        {
            get { return kittingNo; }
            set
            {
                if (string.Equals(kittingNo, value, StringComparison.Ordinal))
                    return;
                kittingNo = value;
                OnPropertyChanged(nameof(KittingNo));
            }
        }

        public string KitDescription
        {
            get { return kitDescription; }
            set
            {
                if (string.Equals(kitDescription, value, StringComparison.Ordinal))
                    return;
                kitDescription = value;
                OnPropertyChanged(nameof(KitDescription));
            }
        }

        public ObservableCollection<KitComponent> Component
        {
            get
            {
                return this.component;
            }
            set
            {
                // Same reference rule as KittingItem.Kits: only a different collection instance
                // raises PropertyChanged.
                if (object.Equals(this.Component, value))
                    return;
                this.component = value;
                this.OnPropertyChanged(nameof(Component));
            }
        }
    }

    public class KitComponent : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// The command is created once per component and hands its command parameter to
        /// GoToItemDetail. The parameter, not this instance, decides which item is shown.
        /// </summary>
        public KitComponent()
        {
            Component_Clicked = new Command<KitComponent>(GoToItemDetail);
        }

        private string itemNo;
        private string qty;
        private string uoM;
        private string description;
        private ICommand component_Clicked;
        /// <summary>
        /// Set only while GoToItemDetail runs. It belongs to this component, so commands on
        /// different components do not block one another.
        /// </summary>
        private bool GoingToItemDetail;

        public string ItemNo
        {
            get { return itemNo; }
            set
            {
                if (string.Equals(itemNo, value, StringComparison.Ordinal))
                    return;
                itemNo = value;
                OnPropertyChanged(nameof(ItemNo));
            }
        }

        public string Qty
        {
            get { return qty; }
            set
            {
                if (string.Equals(qty, value, StringComparison.Ordinal))
                    return;
                qty = value;
                OnPropertyChanged(nameof(Qty));
            }
        }

        public string UoM
        {
            get { return uoM; }
            set
            {
                if (string.Equals(uoM, value, StringComparison.Ordinal))
                    return;
                uoM = value;
                OnPropertyChanged(nameof(UoM));
            }
        }
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                // string.Equals with two strings compares ordinally, matching the other setters.
                if (string.Equals(this.description, value))
                    return;
                this.description = value;
                this.OnPropertyChanged(nameof(Description));
            }
        }

        public ICommand Component_Clicked
        {
            get
            {
                return this.component_Clicked;
            }
            // Only the constructor assigns this, so the command stays fixed for the component's
            // lifetime.
            private set
            {
                if (object.Equals(this.component_Clicked, value))
                    return;
                this.component_Clicked = value;
                this.OnPropertyChanged(nameof(Component_Clicked));
            }
        }

        /// <summary>
        /// async void is required to serve as a command callback. Exceptions are caught here so
        /// none escapes to the synchronization context, and the flag is always reset.
        /// </summary>
        private async void GoToItemDetail(KitComponent kitComponent)
        {
            // A call arriving while an earlier one is still awaiting finds the flag set and
            // returns at once, so rapid repeated taps push a single page.
            if (GoingToItemDetail)
                return;
            GoingToItemDetail = true;

            try
            {
                // The stock lookup is awaited before the page push, so the page opens only after
                // it completes. If the lookup throws, the push is skipped and control goes to the
                // catch.
                await Utility.AddStockInfo(kitComponent.itemNo);
                // A null kitComponent makes the item access throw. The exception lands in the
                // catch below, so no page is pushed.
                await Application.Current.MainPage.Navigation.PushAsync(new ItemDetailPage(kitComponent.itemNo, kitComponent.Description));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }
            finally
            {
                GoingToItemDetail = false;
            }
        }
    }

}
