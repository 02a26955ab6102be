/*
 * Shows a popup of a sales document's serial and lot records, split by the Type field into two
 * tabbed lists. The constructor filters and binds the items and picks the starting tab. The tab
 * handlers then swap which stack and underline are visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Model.Class;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesHistorySerialLotPopUp : Rg.Plugins.Popup.Pages.PopupPage, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        public SalesHistorySerialLotPopUp(string DocNo, string ItemNo, List<SalesHistorySerialLotUI> items)
        {
            InitializeComponent();
            PopupTitle.Text = DocNo + " - " + StringResources.lbl_SerialLotInfo;

            // Type "1" rows become serials and "0" rows lots; rows with any other Type appear in
            // neither list.
            var SerialItems = items.Where(a => a.Type == "1").ToList();
            var LotItems = items.Where(a => a.Type == "0").ToList();

            SerialList.ItemsSource = SerialItems;
            LotList.ItemsSource = LotItems;

            // With no serial rows the serial tab is hidden and the popup opens on lots rather than
            // an empty list.
            if (SerialItems.Count == 0)
            {
                SerialTab.IsVisible = false;
                SerialStack.IsVisible = false;
                LotStack.IsVisible = true;
                SerialTabLine.IsVisible = false;
                LotTabLine.IsVisible = true;
            }
            // Only the lot tab header is hidden here; the lot stack itself is left unchanged.
            if (LotItems.Count == 0)
            {
                LotTab.IsVisible = false;
            }
        }

        async void OnClose(object sender, EventArgs e) => await PopupNavigation.Instance.PopAsync(true);

        /// <summary>
        /// Each handler sets all four flags so a tab's stack and underline always show together.
        /// </summary>
        void SerialTabClicked(object sender, EventArgs e)
        {
            SerialStack.IsVisible = true;
            LotStack.IsVisible = false;
            SerialTabLine.IsVisible = true;
            LotTabLine.IsVisible = false;
        }
        void LotTabClicked(object sender, EventArgs e)
        {
            SerialStack.IsVisible = false;
            LotStack.IsVisible = true;
            SerialTabLine.IsVisible = false;
            LotTabLine.IsVisible = true;
        }
    }
}
