/*
 * Code-behind for the sales line list page. Each time the page appears, it shows or hides the
 * lbl_qtyuom label according to SecurityManager.ManagedQtyUOM. It builds the list row template,
 * and each row has a delete context action bound to that row's SalesLine. OnDelete removes the
 * line from the store that matches its className, then fires the matching sync event so the lists
 * reload.
 */
using SalesAnywhere.Object;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.AR
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SalesPage_AR : CustContentPage
	{
		public SalesPage_AR ()
		{
			InitializeComponent ();
		   // The flag is checked on every Appearing, not once in the constructor, so a change made
		   // while the page was hidden shows when the user returns to it.
		   this.Appearing += (sender, e) =>
		   {
				System.Diagnostics.Debug.WriteLine("SalesPage_AR-->Appearing");
			if (SecurityManager.ManagedQtyUOM == false) {
					lbl_qtyuom.IsVisible = false;
				} else {
					lbl_qtyuom.IsVisible = true;
				}
		   };
		}

		private static string Translate(string key)
		{
			// Runs TranslateExtension directly, passing a null service provider, and casts the
			// result to string.
			return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
		}

		private DataTemplate CreateSalesLineTemplate()
		{
			return new DataTemplate(() =>
			{
				var cell = new ViewCell();

				var deleteItem = new MenuItem();
				deleteItem.Clicked += OnDelete;
				// The "." binding passes the row's whole binding context, which OnDelete casts
				// back to a SalesLine.
				deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
				deleteItem.Text = Translate("mi_delete");
				deleteItem.IsDestructive = true;
				cell.ContextActions.Add(deleteItem);

				var stack = new StackLayout();

				var headerGrid = new Grid();
				// Star weights of 30 and 70 give the item number 3/10 of the row width and the
				// description 7/10.
				headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });
				headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });

				var itemNoLabel = new Label { FontAttributes = FontAttributes.Bold };
				itemNoLabel.SetBinding(Label.TextProperty, new Binding("itemNo"));
				Grid.SetRow(itemNoLabel, 0);
				Grid.SetColumn(itemNoLabel, 0);
				headerGrid.Children.Add(itemNoLabel);

				var descriptionLabel = new Label { FontAttributes = FontAttributes.Bold };
				descriptionLabel.SetBinding(Label.TextProperty, new Binding("description"));
				Grid.SetRow(descriptionLabel, 0);
				Grid.SetColumn(descriptionLabel, 1);
				headerGrid.Children.Add(descriptionLabel);

				stack.Children.Add(headerGrid);

				// Row 0 holds the uom and the unit price caption, row 1 holds the quantity and
				// price values, and row 2 holds the amount across both columns.
				var detailGrid = new Grid { Padding = new Thickness(0) };

				var uomLabel = new Label { HorizontalTextAlignment = TextAlignment.End };
				// The translated text is used as a format string, so uom appears only if that text
				// contains a {0} placeholder.
				uomLabel.SetBinding(Label.TextProperty, new Binding("uom", stringFormat: Translate("lbl_qtyuom")));
				Grid.SetRow(uomLabel, 0);
				Grid.SetColumn(uomLabel, 0);
				detailGrid.Children.Add(uomLabel);

				var unitPriceCaption = new Label { Text = Translate("lbl_unitPx"), HorizontalTextAlignment = TextAlignment.End };
				Grid.SetRow(unitPriceCaption, 0);
				Grid.SetColumn(unitPriceCaption, 1);
				detailGrid.Children.Add(unitPriceCaption);

				var quantityLabel = new Label { HorizontalTextAlignment = TextAlignment.End };
				quantityLabel.SetBinding(Label.TextProperty, new Binding("quantityFMTAR"));
				Grid.SetRow(quantityLabel, 1);
				Grid.SetColumn(quantityLabel, 0);
				detailGrid.Children.Add(quantityLabel);

				var unitPriceLabel = new Label { HorizontalTextAlignment = TextAlignment.End };
				unitPriceLabel.SetBinding(Label.TextProperty, new Binding("unitPriceFMT"));
				Grid.SetRow(unitPriceLabel, 1);
				Grid.SetColumn(unitPriceLabel, 1);
				detailGrid.Children.Add(unitPriceLabel);

				var amountLabel = new Label { HorizontalTextAlignment = TextAlignment.End, FontAttributes = FontAttributes.Bold };
				amountLabel.SetBinding(Label.TextProperty, new Binding("amountFMT"));
				Grid.SetRow(amountLabel, 2);
				Grid.SetColumn(amountLabel, 0);
				Grid.SetColumnSpan(amountLabel, 2);
				detailGrid.Children.Add(amountLabel);

				stack.Children.Add(detailGrid);

				cell.View = stack;
				return cell;
			});
		}

		public void OnDelete(object sender, EventArgs e)
		{

			var item = (SalesLine)((MenuItem)sender).CommandParameter;
			System.Diagnostics.Debug.WriteLine("OnDelete-Item: " + item.itemNo + ", Quantity: " + item.quantity);
			// Any className other than these two deletes nothing and fires no event.
			if (item.className == "ItemJournalLine")
			{
				// The Int16 conversion throws for entry numbers outside -32768..32767; for
				// example, 40000 overflows.
				var result = DataAccess.DeleteItemJournalLine(Convert.ToInt16(item.entryNo));
				// The delete result is not checked, so the sync event fires either way.
				EventListenerList.TriggerOnJournalLinesSync(null);
			}
			else if (item.className == "LedgerQty")
            {
				var result = DataAccess.DeleteLedgerQty(Convert.ToInt16(item.entryNo));
				EventListenerList.TriggerOnRefreshInventorySync(null);
			}
		}
    }
}
