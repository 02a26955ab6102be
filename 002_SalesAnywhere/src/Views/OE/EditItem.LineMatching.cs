/*
 * Helpers for the item-editing page that enable the kit picker and OK button, plus predicates
 * matching units of measure and sale lines against the selected or origin item.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class EditItem : ContentPage
    {
        private void EnableKitPickerAndOk()
        {
            // The kit picker stays editable only while the selected item's lineNo is "-1".
            this.kitPicker.IsEnabled = global::SalesAnywhere.Model.Functional.Utility.temp_selectedItem.lineNo == "-1";
            this.OKButton.IsEnabled = true;
            this.kitPicker.SelectedIndexChanged += new EventHandler(this.kitPicker_SelectedIndexChanged);
        }

        private bool MatchesPickedUom(UOM x)
        {
            // Compares trimmed text against the oeUomList entry at the UOM picker's selected
            // index.
            return x.unit.Trim() == global::SalesAnywhere.Model.Functional.Utility.temp_selectedItem.oeUomList[this.UOMPicker.SelectedIndex].Trim();
        }

        private bool IsOriginItemLine(SaleItem x)
        {
            // Lines with itemType "2" match on item number alone; others also need the same
            // trimmed location and uom.
            return x.itemNo.Equals(this.originItem.itemNo) && (x.itemType == "2" || (x.location.Trim().Equals(this.originItem.location.Trim()) && x.uom.Equals(this.originItem.uom)));
        }

        private bool IsOriginItemSameLocationAndUom(SaleItem x)
        {
            return x.itemNo.Equals(this.originItem.itemNo) && x.location.Trim().Equals(this.originItem.location.Trim()) && x.uom.Equals(this.originItem.uom);
        }
    }
}
