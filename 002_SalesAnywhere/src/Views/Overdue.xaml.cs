/*
 * Shows the overdue dunning entries of one aging bucket, chosen by the page id 1 to 4, and lets
 * the user mark rows by tapping them. The constructor copies each entry of the matching Utility
 * collection into a fresh DunningInfo wrapped with a transparent row colour, then sorts the rows.
 * OnGridClicked toggles a row's colour and adds or removes its entry in tempSelectList, matching
 * by invoiceNo. The sort choice is stored on the parent OverdueTabbedPage, so it carries across
 * tabs; OnAppearing restores it and orderPicker_Changed re-sorts and saves it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Overdue : ContentPage
    {
        #region 变量

        /// <summary>
        /// Backing rows for the list view, replaced by a new collection on every sort.
        /// </summary>
        private ObservableCollection<SelectDunningInfo<DunningInfo>> searchItemList = new ObservableCollection<SelectDunningInfo<DunningInfo>>();
        /// <summary>
        /// Entries the user has marked, holding the same DunningInfo instances as the rows, so
        /// Remove finds them by reference.
        /// </summary>
        public List<DunningInfo> tempSelectList = new List<DunningInfo>();
        /// <summary>
        /// Background for marked rows; unmarked rows use Color.Transparent.
        /// </summary>
        private Color selectedGridColor = Color.FromHex("9999c9ef");

        private int pageId;

        #endregion


        public Overdue(int pageId)
        {
            InitializeComponent();
            List<string> pickerList = new List<string>()
            {
                StringResources.lbl_amount,
                StringResources.lbl_dueDate
            };
            orderPicker.ItemsSource = pickerList;


            this.pageId = pageId;

            // Each bucket starts one above the previous bound, so with agingPeriod {30, 60, 90}
            // the titles read "<30", "31 - 60", "61 - 90" and ">90". Any other id leaves the list
            // empty.
            switch (pageId)
            {
                case 1:
                    this.Title = "<" + Utility.agingPeriod[0];
                    foreach (var item in Utility.DunningCollection_1)
                    {
                        searchItemList.Add(new SelectDunningInfo<DunningInfo>
                        {
                            AnInfo = new DunningInfo(item),
                            GridColor = Color.Transparent
                        });
                    }
                    break;

                case 2:
                    this.Title = (Utility.agingPeriod[0] + 1) + " - " + Utility.agingPeriod[1];
                    foreach (var item in Utility.DunningCollection_2)
                    {
                        searchItemList.Add(new SelectDunningInfo<DunningInfo>
                        {
                            AnInfo = new DunningInfo(item),
                            GridColor = Color.Transparent
                        });
                    }
                    break;

                case 3:
                    this.Title = (Utility.agingPeriod[1] + 1) + " - " + Utility.agingPeriod[2];
                    foreach (var item in Utility.DunningCollection_3)
                    {
                        searchItemList.Add(new SelectDunningInfo<DunningInfo>
                        {
                            AnInfo = new DunningInfo(item),
                            GridColor = Color.Transparent
                        });
                    }
                    break;

                case 4:
                    this.Title = ">" + Utility.agingPeriod[2];
                    foreach (var item in Utility.DunningCollection_4)
                    {
                        searchItemList.Add(new SelectDunningInfo<DunningInfo>
                        {
                            AnInfo = new DunningInfo(item),
                            GridColor = Color.Transparent
                        });
                    }
                    break;
            }

            // Index 0 sorts by due amount, largest first; any other index, including none chosen,
            // sorts by due date, earliest first.
            if (orderPicker.SelectedIndex == 0)
                searchItemList = new ObservableCollection<SelectDunningInfo<DunningInfo>>(searchItemList.OrderByDescending(x => x.AnInfo.dueAmount));
            else
                searchItemList = new ObservableCollection<SelectDunningInfo<DunningInfo>>(searchItemList.OrderBy(x => x.AnInfo.dueDate));

            Overdue_listview.ItemsSource = searchItemList;
        }

        /// <summary>
        /// TABLE行 单击事件,改变背景色(仅点单行)
        /// </summary>
        private void OnGridClicked(System.Object sender, EventArgs e)
        {
            Grid grid = (Grid)sender;
            SelectDunningInfo<DunningInfo> selectedItems = new SelectDunningInfo<DunningInfo>();
            // The tapped Grid's binding context is the row wrapper it shows.
            selectedItems = (SelectDunningInfo<DunningInfo>)grid.BindingContext;

            //未选择
            if (tempSelectList.Where(a => a.invoiceNo.Equals(selectedItems.AnInfo.invoiceNo)).ToList().Count == 0)
            {
                // Looks the row up again by invoiceNo so the colour is changed on the instance
                // held in searchItemList.
                int index = searchItemList.IndexOf(searchItemList.Where(a => a.AnInfo.invoiceNo.Equals(selectedItems.AnInfo.invoiceNo)).FirstOrDefault());

                if (index >= 0)
                {
                    searchItemList[index].GridColor = selectedGridColor;
                }

                tempSelectList.Add(searchItemList[index].AnInfo);
            }
            else //已选择
            {
                int index = searchItemList.IndexOf(searchItemList.Where(a => a.AnInfo.invoiceNo.Equals(selectedItems.AnInfo.invoiceNo)).FirstOrDefault());

                if (index >= 0)
                {
                    searchItemList[index].GridColor = Color.Transparent;
                }

                tempSelectList.Remove(searchItemList[index].AnInfo);
            }
        }

        private void Overdue_Listview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clears the list view's own selection at once, so a marked row is shown only by its
            // GridColor.
            Overdue_listview.SelectedItem = null;
        }

        private OverdueTabbedPage tab;

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            tab = this.Parent as OverdueTabbedPage;

            // Restores the order shared by the tabs; without an OverdueTabbedPage parent it falls
            // back to sorting by amount.
            orderPicker.SelectedIndex = tab != null ? tab.orderSelectedIndex : 0;
        }
        private void orderPicker_Changed(object sender, EventArgs e)
        {
            // The handler is detached while it runs and reattached at the end, so a
            // SelectedIndexChanged raised meanwhile does not run it again.
            orderPicker.SelectedIndexChanged -= orderPicker_Changed;
            int tempSelectedIndex = orderPicker.SelectedIndex;
            if (tab != null)
            {
                tab.orderSelectedIndex = tempSelectedIndex;
            }

            // Sorting reuses the existing wrapper objects, so row colours, and with them the
            // marks, survive a re-sort.
            if (orderPicker.SelectedIndex == 0)
                searchItemList = new ObservableCollection<SelectDunningInfo<DunningInfo>>(searchItemList.OrderByDescending(x => x.AnInfo.dueAmount));
            else
                searchItemList = new ObservableCollection<SelectDunningInfo<DunningInfo>>(searchItemList.OrderBy(x => x.AnInfo.dueDate));

            Overdue_listview.ItemsSource = searchItemList;
            orderPicker.SelectedIndexChanged += orderPicker_Changed;
        }

    }
}
