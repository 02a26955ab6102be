/*
 * Scroll-driven loading: when a list view shows the last row of its bound collection, the handler
 * awaits a refresh method. Both item list handlers test searchItemList and call
 * RefreshSearchListview, while the miscellaneous handler tests searchMiscellaneousItemList and
 * calls RefreshSearchMiscListview.
 */
using DLToolkit.Forms.Controls;
using Newtonsoft.Json;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using SalesAnywhere.ViewModel;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
#pragma warning disable 1998

namespace SalesAnywhere.Views.OE
{
    public partial class SearchItem : CustContentPage
    {
        async private void Item_Listview_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {            
            // Checking Count first keeps the last-index lookup from failing on an empty list. Only
            // the final row triggers the refresh; earlier rows appearing do nothing.
            if (searchItemList.Count > 0 && e.Item == searchItemList[searchItemList.Count - 1])
            {
                await RefreshSearchListview();
            }
        }
        async private void Item_Listview_Layout_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
             if (searchItemList.Count > 0 && e.Item == searchItemList[searchItemList.Count - 1])
            {
                await RefreshSearchListview();
            }
        }
        async private void Misc_Listview_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Same last-row test, applied to the separate miscellaneous collection.
            if (searchMiscellaneousItemList.Count > 0 && e.Item == searchMiscellaneousItemList[searchMiscellaneousItemList.Count - 1])
            {
                await RefreshSearchMiscListview();
            }
        }
        /// <summary>
        /// Reuses the page's back-button handling rather than navigating directly.
        /// </summary>
        private void GoBack()
        {
            OnBackButtonPressed();
        }
    }
}
