/*
 * Small PosPage helpers: shared error text and fixed settings, plus enabling posting and testing
 * whether a sale item is the selected document item.
 */
using SalesAnywhere.Model.Class;
using SalesAnywhere.Object;
using System;
using Xamarin.Forms;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : CustContentPage
    {
        public static string errMsg = "";

        #region Private static
        /// <summary>
        /// The constructor takes days, hours, minutes and seconds, so this span is 100 days.
        /// </summary>
        private static TimeSpan oeItemInfoExpireIn = new TimeSpan(100, 0, 0, 0);
        private static Color SelectedColor = Color.FromHex("99c9ef");
        #endregion

        private void EnablePostButton()
        {
            PostButton.IsEnabled = true;
        }

        private bool IsDocSelectedItem(SaleItem item)
        {
            return item == DocSelectedItem;
        }
    }
}
