/*
 * Shows, in a popup, the document lines behind one stock quantity figure of an item: sales order,
 * purchase order or committed quantity. The constructor stores the item, location and quantity
 * type and sets the column headers to customer or vendor wording for that type. Each time the
 * popup appears, OnAppearing builds a one-row parameter table and calls the web service method
 * chosen by the type. It then keeps the rows the user may see and wraps each one with an
 * alternating background color before binding them to ResultList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace SalesAnywhere.Views.OE
{
    public partial class POSStockInfoDrillDownPopUp : Rg.Plugins.Popup.Pages.PopupPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Carries the nine copied QtyDetail values plus a bindable background color, so the list
        /// can stripe its rows.
        /// </summary>
        public class POSQtyDetail : QtyDetail, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(String name)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }

            Color rowColorValue;
            public Color rowColor
            {
                get { return this.rowColorValue; }
                set
                {
                    // Notifies only on a real change, so setting the same color again raises no
                    // event.
                    if (rowColorValue != value)
                    {
                        rowColorValue = value;
                        OnPropertyChanged("rowColor");
                    }
                }
            }

            /// <summary>
            /// Only the fields copied here reach the list; any other QtyDetail value is left at its
            /// default.
            /// </summary>
            public POSQtyDetail(QtyDetail detail, Color color)
            {
                this.DocNo = detail.DocNo;
                this.CustomerVendorID = detail.CustomerVendorID;
                this.CustomerVendorName = detail.CustomerVendorName;
                this.Location = detail.Location;
                this.QTYInvolved = detail.QTYInvolved;
                this.Unit = detail.Unit;
                this.EXPDate = detail.EXPDate;
                this.DocDate = detail.DocDate;
                this.SortOrder = detail.SortOrder;

                this.rowColor = color;
            }
        }

        String ItemNo;
        String Location;
        String QtyType;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public POSStockInfoDrillDownPopUp(String itemNo, String location, String qtyType)
        {
            InitializeComponent();

            this.itemNoTitle.Text = itemNo;
            this.quantityTitle.Text = qtyType;

            this.ItemNo = itemNo;
            this.Location = location;
            this.QtyType = qtyType;

            // Sales order and committed quantities share customer headers, and purchase orders use
            // vendor headers; any other type leaves the header labels unchanged.
            if (qtyType == StringResources.lbl_QtySalesOrder || qtyType == StringResources.lbl_QtyCommitted)
            {
                this.DocHeader.Text = StringResources.lbl_orderNumber;
                this.VendCustNo.Text = StringResources.lbl_custNo;
                this.VendCustName.Text = StringResources.lbl_custName; 
            }
            else if (qtyType == StringResources.lbl_QtyPurchaseOrder)
            {
                this.DocHeader.Text = StringResources.lbl_poNumber;
                this.VendCustNo.Text = StringResources.lbl_venderNo;
                this.VendCustName.Text = StringResources.lbl_venderName;
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Names, types and values are parallel lists matched by position, so ItemNo must come
            // first and Location second.
            var parm = new List<String> { "ItemNoFmt", "Location" };
            var type = new List<Type> { typeof(String), typeof(String) };
            var value = new List<String> { ItemNo, Location };

            var parameterTable = DataTableHelper.CreateTable("parameterTable", parm, type);
            parameterTable = DataTableHelper.AddRowToTable(parameterTable, parm, type, value);

            List<QtyDetail> theValues = null;

            // The type is compared against the same resource labels used in the constructor to
            // choose the service call.
            if (QtyType == StringResources.lbl_QtySalesOrder)
            {
                theValues = await WS.GetQtyOnSOdtl(parameterTable, WS.currentDBID, WS.currentCompanyName);
            }
            else if (QtyType == StringResources.lbl_QtyPurchaseOrder)
            {
                theValues = await WS.GetQtyOnPOdtl(parameterTable, WS.currentDBID, WS.currentCompanyName);
            }
            else if (QtyType == StringResources.lbl_QtyCommitted)
            {
                theValues = await WS.GetQtyOnCommitdtl(parameterTable, WS.currentDBID, WS.currentCompanyName);
            }

            // Counts only the rows that are kept, so the stripes alternate over the rows shown:
            // the first kept row is white, the second grey (230,230,230), the third white.
            int i = 0;
            var resultStock = new List<POSQtyDetail>();
            foreach (var item in theValues)
            {
                // With LocsQtySumBy equal to 1 every location passes; otherwise only trimmed
                // locations in CanAccessLocation pass. A blank Location then keeps all of these
                // rows, and a set Location keeps only an exact match.
                if (WS.LocsQtySumBy == 1 || WS.CanAccessLocation.Contains(item.Location.Trim()))
                {
                    // filter condition by location
                    if (item.Location.Trim() != Location && !String.IsNullOrWhiteSpace(Location)) continue;

                    var drillDownDetail = new POSQtyDetail(
                        item,
                        i % 2 == 0 ? Color.White : Color.FromRgb(230, 230, 230)
                    );
                    resultStock.Add(drillDownDetail);

                    i += 1;
                }
            }

            // A new list is assigned on each appearance, replacing the earlier rows rather than
            // adding to them.
            ResultList.ItemsSource = resultStock;
        }

        async void OnClose(object sender, EventArgs e)
        {
            // Closes this popup by removing the top page from the popup stack.
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
