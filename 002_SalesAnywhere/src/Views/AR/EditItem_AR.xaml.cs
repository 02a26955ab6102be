/*
 * Edits one entry of the shared sale item list through a working copy, which is written back only
 * when Save passes its quantity check and is dropped on cancel. The constructor copies the item,
 * fills the unit picker and shows the fields. Changing the unit, quantity or unit price updates
 * the copy and calls LoadPrice to recompute it, then refreshAll shows every field again from the
 * copy.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.AR
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditItem_AR : ContentPage
	{ 		
		/// <summary>
		/// Working copy of the list entry: fields are read from it and edits go into it.
		/// </summary>
		SaleItem tempItem;
		int selectedIndex;
		ProgressHelper progress;
		List<string> uomSource;
		public EditItem_AR()
		{
			InitializeComponent();
		}

		public EditItem_AR(int selectedItemIndex)
		{
			InitializeComponent();
			progress = new ProgressHelper(this);
			selectedIndex = selectedItemIndex;
			// The list entry is copied here and replaced on Save, so leaving the page any other
			// way leaves the list unchanged.
			tempItem = new SaleItem(Utility.saleItemCollection[selectedIndex]);

			initPicker();

			refreshAll();
			// Subscribed after refreshAll has set the starting selection, so that first selection
			// does not start a price reload.
			UOMPicker.SelectedIndexChanged += UOMChanged;

			Quantity.Focused += EntryHelper.HighlightText;
			Unit_Price.Focused += EntryHelper.HighlightText;
		}

		void initPicker()
		{
			uomSource = new List<string>();
			foreach(UomItemInfo i in tempItem.arUomList)
			{
				// Units with empty names are skipped, so picker positions match uomSource rather
				// than arUomList.
				if (!string.IsNullOrEmpty(i.uom))
				{
					uomSource.Add(i.uom);
				}
			}

			UOMPicker.ItemsSource = uomSource;
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			await Task.Run(() => Task.Delay(10));

			// On UWP each entry is focused in turn and focus ends on Quantity; elsewhere Quantity
			// is focused directly.
			if (Device.RuntimePlatform == "UWP")
			{
				await VEHelper.SetFocus(Discount_Percentage);
				await VEHelper.SetFocus(Discount_Amount);
				await VEHelper.SetFocus(Unit_Price);
				await VEHelper.SetFocus(Ext_Amount);
				await VEHelper.SetFocus(Quantity);
			}
			else
			{
				await VEHelper.SetFocus(Quantity);
			}

			// Disabled after the focus pass, leaving these fields display-only.
			Discount_Amount.IsEnabled = false;
			Discount_Percentage.IsEnabled = false;
			Ext_Amount.IsEnabled = false;
		}

		private async void SAVE_Button_Clicked(object sender, EventArgs e)
		{
			// Quantity text that is not a valid decimal counts as zero.
			decimal qty;
			// For example, "abc" and "0" are both rejected with the zero-quantity alert.
			if (!decimal.TryParse(Quantity.Text, out qty) || qty == decimal.Zero)
			{
				await DisplayAlert(StringResources.prompt_error, StringResources.err_zeroQty, StringResources.prompt_ok);
				Quantity.Focus();
				return;
			}

			Utility.saleItemCollection[selectedIndex] = new SaleItem(tempItem);
			await Navigation.PopAsync();
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true blocks the default back navigation, so the page closes only if the
			// user confirms in the cancel prompt.
			CANCEL_Button_Clicked(null, null);
			return true;
		}

		private async void CANCEL_Button_Clicked(object sender, EventArgs e)
		{
			if (await DisplayAlert(StringResources.prompt_warn, StringResources.prompt_cancelEdit, StringResources.prompt_yes, StringResources.prompt_no))
			{
				await Navigation.PopAsync();
			}
		}

		async void UOMChanged(object sender, EventArgs ev)
		{
			progress.On();
			// The picker's selected position indexes uomSource, which holds the same strings the
			// picker shows.
			tempItem.uom = uomSource[UOMPicker.SelectedIndex];

			try
			{
				await tempItem.LoadPrice(Utility.SALE_TYPE_AR, Utility.selectedCustomer, false);
				
			}
			catch (Exception e) { await DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok); }
			// Runs whether or not LoadPrice threw, so the fields always end up showing what the
			// copy holds.
			progress.Off();
			refreshAll();
		}

		private async void EntryUnfocused(object sender, FocusEventArgs e)
		{
			progress.On();
			
			double newValue;
			// Text that does not parse counts as 0, which passes the negative check and is then
			// compared with the current value.
			if (!double.TryParse(((Entry)e.VisualElement).Text, out newValue))
			{
				newValue = 0;
			}
			if (newValue < 0)
			{
				await DisplayAlert(StringResources.prompt_error, StringResources.err_negativeEntry, StringResources.prompt_ok);
				refreshAll();
				progress.Off();
				return;
			}

			if (e.VisualElement == Unit_Price)
			{
				// Only a changed value is format-checked and repriced; leaving 12.50 as 12.50
				// skips LoadPrice.
				if (tempItem.unitPrice != newValue)
				{
					try
					{
						if (Utility.IsCorrectAmtFormat(((Entry)e.VisualElement).Text, SaleItem.ARUnitPriceDecimals))
						{
							tempItem.editUnitPrice = true;
							tempItem.unitPrice = newValue;
							await tempItem.LoadPrice(Utility.currentType, Utility.selectedCustomer, false);
						}
						else
						{
							await DisplayAlert(StringResources.prompt_error, StringResources.err_invalidDP + SaleItem.ARUnitPriceDecimals, StringResources.prompt_ok);
							refreshAll();
							progress.Off();
							return;
						}
					}
					catch (Exception exception) { await DisplayAlert(StringResources.prompt_error, Utility.ParseError(exception), StringResources.prompt_ok); }
				}
			}
			else if (e.VisualElement == Quantity)
			{
				if (tempItem.quantity != newValue)
				{
					try
					{
						if (Utility.IsCorrectQtyFormat(((Entry)e.VisualElement).Text))
						{
							tempItem.quantity = newValue;
							await tempItem.LoadPrice(Utility.currentType, Utility.selectedCustomer, false);
						}
						else
						{
							await DisplayAlert(StringResources.prompt_error, StringResources.err_invalidQtyDecimals, StringResources.prompt_ok);
							refreshAll();
							progress.Off();
							return;
						}
					}
					catch (Exception exception) { await DisplayAlert(StringResources.prompt_error, Utility.ParseError(exception), StringResources.prompt_ok); }
				}
			}
			refreshAll();
			progress.Off();
		}

		void refreshAll()
		{
			// If tempItem.uom is not in uomSource, IndexOf returns -1 and the picker shows no
			// selection.
			UOMPicker.SelectedIndex = uomSource.IndexOf(tempItem.uom);
			ItemDes.Text = tempItem.description;
			Quantity.Text = tempItem.quantityFMTAR;
			Discount_Percentage.Text = tempItem.discountFMT;
			Discount_Amount.Text = tempItem.discountAmtFMT;
			Unit_Price.Text = tempItem.unitPriceFMT;
			Ext_Amount.Text = tempItem.amountFMT;

			// Unit price stays editable only when WS.ARPXEDIT is set, and the discount fields are
			// hidden unless WS.PXINSTALLED is set.
			if (!WS.ARPXEDIT)
			{
				Unit_Price.IsEnabled = false;
			}

			if (!WS.PXINSTALLED)
			{
				lbl_disPer.IsVisible = false;
				Discount_Percentage.IsVisible = false;
				Discount_Percentage.IsEnabled = false;
				lbl_disAmt.IsVisible = false;
				Discount_Amount.IsVisible = false;
				Discount_Amount.IsEnabled = false;
			}
		}
	}
}
