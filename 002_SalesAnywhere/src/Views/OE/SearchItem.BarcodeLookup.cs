/*
 * Handles a tap on an item in the search results. It reads the ItemLookupProcess control setting
 * and the item's barcode flag, then either opens a barcode scan popup or finishes the item
 * directly. The selected item, the current page and the current order are fields shared across
 * this partial class and are handed to the popup.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using SalesAnywhere.Object;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class SearchItem : CustContentPage
    {
		/// <summary>   
		/// This is the first page viewer in the search item flow. this view selects 
		/// between an item lookup dialog and a barcode scanner based on the content
		/// in the search string and how many search results there are.
		/// </summary>

		public SearchItem()
        {
            InitializeComponent();
            

        }
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            
            attemptPageClose();
        }

        async void OnGridClicked(object sender, System.EventArgs e)
        {
            // The expected values are "Scan" and "Ask"; any other value finishes the item without
            // prompting.
            String itemProcess = CusTable.GetCoControl("ItemLookupProcess");
           

            // A barcode flag other than "Y" or "N" matches neither branch, so the tap does
            // nothing.
            if (AnItem.barcodeYN == "Y")
            {
                
                if (itemProcess.Equals("Scan"))
                {
                    // finishItem is not called on this path; the item, the page and the order go
                    // to the popup instead.
                    await Navigation.PushPopupAsync(new BarCodeScanPopup(AnItem, curpage, currentOrder));
                }
                else if (itemProcess.Equals("Ask"))
                {
                    String question = "This item has a barcode, would you like to scan for this item?";
                    var answer = await DisplayAlert("Question?", question, "Yes", "No");
                    if (answer == true)
                    {
                        await Navigation.PushPopupAsync(new BarCodeScanPopup(AnItem, curpage, currentOrder));
                    }
                    else
                    {
                        finishItem();
                    }
                }
                else
                {
                    finishItem();
                }
                
            }
            else if (AnItem.barcodeYN.Equals("N"))
            {
                // The item has no barcode to scan, so the Scan setting finishes it directly.
                if (itemProcess.Equals("Scan"))
                {
                    finishItem();
                }
                else if (itemProcess.Equals("Ask"))
                {
                    String question = "This item does not have a barcode, would you like to process this item?";
                    var answer = await DisplayAlert("Question?", question, "Yes", "No");
                    // Answering No leaves the page open and processes nothing.
                    if (answer == true)
                    {
                        finishItem();
                    }
                }
                else
                {
                    finishItem();
                }

            }
        }
    }
}
