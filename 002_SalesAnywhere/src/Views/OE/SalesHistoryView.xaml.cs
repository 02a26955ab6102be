/*
 * Handles the search suggestions for four entry fields: item number, item description, customer ID
 * and customer name. Each text change calls DropDownEvent with a field key and the typed text, and
 * each unfocus removes the suggestion stack from MainLayout. Picking a suggestion writes its two
 * values into the matching pair of fields, using the key held in CurrentDropDown.
 * FetchDropDownResults packs paging and search values into a one-row parameter table and hands it
 * to GetofflineOrOnlineData.GetSalesHistoryDropDown.
 */
using SalesAnywhere.Model.Functional;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class SalesHistoryView : RelativeLayout
    {
       private void DropDownListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The suggestion list is removed before the fields are filled, so it closes whichever
            // branch runs.
            ClearDropDown();
            var selectedItem = e.SelectedItem as DropDownUI;
            if (CurrentDropDown == "ItemNo")
            {
                // Handlers are detached before the assignments below so that writing the chosen
                // values does not raise TextChanged and start a new search.
                ItemNo.TextChanged -= ItemNo_TextChanged;
                ItemDesc.TextChanged -= ItemDesc_TextChanged;

                // Field1 always goes to the number field and Field2 to the description field,
                // whichever of the two was typed in.
                ItemNo.Text = selectedItem.Field1;
                ItemDesc.Text = selectedItem.Field2;

                ItemNo.TextChanged += ItemNo_TextChanged;
                ItemDesc.TextChanged += ItemDesc_TextChanged;
            }
            else if (CurrentDropDown == "ItemDesc")
            {
                ItemNo.TextChanged -= ItemNo_TextChanged;
                ItemDesc.TextChanged -= ItemDesc_TextChanged;

                ItemNo.Text = selectedItem.Field1;
                ItemDesc.Text = selectedItem.Field2;

                ItemNo.TextChanged += ItemNo_TextChanged;
                ItemDesc.TextChanged += ItemDesc_TextChanged;
            }
            else if (CurrentDropDown == "CustomerID")
            {
                // The key "CustomerID" matches the string that CustomerId_TextChanged passes to
                // DropDownEvent.
                CustomerId.TextChanged -= CustomerId_TextChanged;
                CustomerName.TextChanged -= CustomerName_TextChanged;

                CustomerId.Text = selectedItem.Field1;
                CustomerName.Text = selectedItem.Field2;

                CustomerId.TextChanged += CustomerId_TextChanged;
                CustomerName.TextChanged += CustomerName_TextChanged;
            }
            else if (CurrentDropDown == "CustomerName")
            {
                CustomerId.TextChanged -= CustomerId_TextChanged;
                CustomerName.TextChanged -= CustomerName_TextChanged;

                CustomerId.Text = selectedItem.Field1;
                CustomerName.Text = selectedItem.Field2;

                CustomerId.TextChanged += CustomerId_TextChanged;
                CustomerName.TextChanged += CustomerName_TextChanged;
            }
        }
        /// <summary>
        /// Builds the request for one page of suggestions for fieldName matching keyWord and
        /// returns the table it gets back.
        /// </summary>
        private async Task<DataTable> FetchDropDownResults(int pageSize, int page, string fieldName, string keyWord)
        {
            DataTable dataTable = new DataTable();

            // The three lists are parallel: entry i of names, types and values describes the same
            // column, so their order must stay aligned.
            List<string> parameterNames = new List<string>
            {
                "PageSize",
                "Page",
                 "FieldName",
                 "Keyword"
            };

            List<Type>  parameterTypes = new List<Type>
            {
                typeof(int),
                typeof(int),
                typeof(string),
                typeof(string)
            };
            // Numbers are passed as text, so pageSize 20 and page 1 become "20" and "1" in this
            // list.
            List<string> parameterValues = new List<string>
            {
                pageSize+"",
                page+"",
                 fieldName,
                keyWord
            };
            // CreateTable defines the four columns, and AddRowToTable fills a single row with the
            // values.
            DataTable tempTable = DataTableHelper.AddRowToTable(
                DataTableHelper.CreateTable(
                    "parameterTable",
                    parameterNames,
                    parameterTypes),
                parameterNames,
                parameterTypes,
                parameterValues);
            return await GetofflineOrOnlineData.GetSalesHistoryDropDown(tempTable, WS.currentCompanyName);
        }
        private void ClearDropDown()
        {
            // The suggestion view is the DropDownStack that DropDownEvent adds.
            var contentToRemove = MainLayout.Children.Where(
                x => x == DropDownStack);

            // When no suggestion stack is shown nothing matches, and the method does nothing.
            if (contentToRemove.Any())
            {
                // The matches are copied to a list first, because Where is lazy over Children and
                // removing items while enumerating it would change the collection being read.
                var itemsToRemove = contentToRemove.ToList();
                foreach (var item in itemsToRemove)
                {
                    MainLayout.Children.Remove(item);
                }
            }
        }
        private void ItemNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            DropDownEvent("ItemNo", ItemNo.Text);
        }

        private void ItemDesc_TextChanged(object sender, TextChangedEventArgs e)
        {
            DropDownEvent("ItemDesc", ItemDesc.Text);
        }
        private void CustomerName_TextChanged(object sender, TextChangedEventArgs e)
        {
            DropDownEvent("CustomerName", CustomerName.Text);
        }

        private void CustomerId_TextChanged(object sender, TextChangedEventArgs e)
        {
            DropDownEvent("CustomerID", CustomerId.Text);
        }
        private void ItemDesc_Unfocused(object sender, FocusEventArgs e)
        {
            ClearDropDown();
        }

        private void ItemNo_Unfocused(object sender, FocusEventArgs e)
        {
            ClearDropDown();
        }

        private void CustomerName_Unfocused(object sender, FocusEventArgs e)
        {
            ClearDropDown();
        }

        private void CustomerId_Unfocused(object sender, FocusEventArgs e)
        {
            ClearDropDown();
        }

        /// <summary>
        /// The handlers stay attached here, so each field whose text actually changes raises
        /// TextChanged and calls DropDownEvent with an empty keyword.
        /// </summary>
        private void ClearButton_Clicked(object sender, EventArgs e)
        {
            CustomerId.Text = "";
            CustomerName.Text = "";
            ItemNo.Text = "";
            ItemDesc.Text = "";
        }
    }
}
