/*
 * Shows the stock information for one sale item in a popup. The constructor looks up StockInfo
 * rows by the item's number and wraps each one in a POSStockInfo that carries an alternating row
 * color. It binds that list to LocationList and fills the title labels. The close handler pops the
 * page off the popup navigation stack.
 */
using Rg.Plugins.Popup.Pages;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class POSStockInfoPopup : PopupPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Declared with new, so OnPropertyChanged raises only this event, not the one inherited
        /// from the base class.
        /// </summary>
        new public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public class POSStockInfo : StockInfo, INotifyPropertyChanged
        {            
            new public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string name)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }

            private Color _rowColor;
            public Color rowColor
            {
                get { return _rowColor; }
                set
                {
                    // Equal colors return early so that no change notification fires when nothing
                    // changed.
                    if (_rowColor == value) return;

                    _rowColor = value;
                    OnPropertyChanged("rowColor");
                }
            }

            public POSStockInfo(StockInfo si, Color color) : base(si)
            {
                rowColor = color;
            }
        }

        public POSStockInfoPopup(SaleItem item)
        {
            InitializeComponent();
            List<StockInfo> list = Utility.GetStockInfo(item.itemNo);
            List<POSStockInfo> stockInfos = new List<POSStockInfo>();

            int countRow = 0;
            foreach (StockInfo si in list)
            {
                // Even positions get white and odd positions get light grey, so rows 0, 1 and 2
                // come out white, grey, white.
                POSStockInfo psi = new POSStockInfo(si, countRow % 2 == 0 ? Color.White : Color.FromRgb(230, 230, 230));
                stockInfos.Add(psi);

                countRow++;
            }
            // The list is assigned only after it is fully built, because a plain List does not
            // tell the view about items added later.
            LocationList.ItemsSource = stockInfos;
            itemNoTitle.Text = item.itemNo;
            itemDescTitle.Text = item.description;
        }

        async void OnClose(object sender, System.EventArgs e)
        {
            // Removes the topmost popup, which closes this page.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }
    }
}
