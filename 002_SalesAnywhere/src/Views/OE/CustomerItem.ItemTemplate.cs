/*
 * Builds the list-row template for a customer's items in code rather than XAML. Each row is a
 * ViewCell whose labels bind to properties of the item it shows, with a bold header of item number
 * and description above a grid of unit, price, quantity, discount and amount. Two context actions
 * pass the bound item to the OnDetail and OnDelete handlers of the same partial class. Captions
 * and format patterns come from Translate.
 */
using SalesAnywhere.Object;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class CustomerItem : CustContentPage
    {
        private static string Translate(string key)
        {
            // The extension is asked for its value with a null service provider, and the result is
            // cast to string, so a non-string value would throw InvalidCastException here.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private DataTemplate BuildItemTemplate()
        {
            // The factory runs once for each cell the list creates, so every row gets its own
            // controls, menu items and handler subscriptions.
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();

                var detailItem = new MenuItem
                {
                    Text = Translate("mi_detail"),
                    IsDestructive = true
                };
                detailItem.Clicked += OnDetail;
                // Binding "." sets CommandParameter to the row's whole binding context, so the
                // sender of Clicked carries the item the action applies to.
                detailItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
                cell.ContextActions.Add(detailItem);

                var deleteItem = new MenuItem
                {
                    Text = Translate("mi_delete"),
                    IsDestructive = true
                };
                deleteItem.Clicked += OnDelete;
                // The delete action gets the same whole-item parameter, keeping both handlers able
                // to read the row's item the same way.
                deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
                cell.ContextActions.Add(deleteItem);

                var stack = new StackLayout();

                var headerGrid = new Grid();
                // Star widths are proportional, so 30 and 70 split the header 30/70: on a row 300
                // units wide, the item number gets 90 and the description 210.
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

                // No RowDefinitions are added, so the rows 0 to 3 named by Grid.SetRow are created
                // implicitly. Rows 2 and 3 fill only the right column.
                var detailGrid = new Grid { Padding = new Thickness(6) };
                detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var uomLabel = new Label { HorizontalTextAlignment = TextAlignment.End };
                // stringFormat is a String.Format pattern read from resources, and it should hold
                // {0} for the bound value. For example, a pattern "Qty/{0}" with uom "BOX" shows
                // "Qty/BOX".
                uomLabel.SetBinding(Label.TextProperty, new Binding("uom", stringFormat: Translate("lbl_qtyuom")));
                Grid.SetRow(uomLabel, 0);
                Grid.SetColumn(uomLabel, 0);
                detailGrid.Children.Add(uomLabel);

                var priceUomLabel = new Label { HorizontalTextAlignment = TextAlignment.End };
                priceUomLabel.SetBinding(Label.TextProperty, new Binding("puom", stringFormat: Translate("lbl_pricepuom")));
                Grid.SetRow(priceUomLabel, 0);
                Grid.SetColumn(priceUomLabel, 1);
                detailGrid.Children.Add(priceUomLabel);

                var quantityLabel = new Label { HorizontalTextAlignment = TextAlignment.End };
                // Quantity and unit price bind to properties that are already formatted strings,
                // so they need no pattern.
                quantityLabel.SetBinding(Label.TextProperty, new Binding("quantityFMTStr"));
                Grid.SetRow(quantityLabel, 1);
                Grid.SetColumn(quantityLabel, 0);
                detailGrid.Children.Add(quantityLabel);

                var unitPriceLabel = new Label { HorizontalTextAlignment = TextAlignment.End };
                unitPriceLabel.SetBinding(Label.TextProperty, new Binding("unitPriceFMT"));
                Grid.SetRow(unitPriceLabel, 1);
                Grid.SetColumn(unitPriceLabel, 1);
                detailGrid.Children.Add(unitPriceLabel);

                var discountLabel = new Label { HorizontalTextAlignment = TextAlignment.End };
                discountLabel.SetBinding(Label.TextProperty, new Binding("discountAmtFMT", stringFormat: Translate("lbl_discount")));
                Grid.SetRow(discountLabel, 2);
                Grid.SetColumn(discountLabel, 1);
                detailGrid.Children.Add(discountLabel);

                var amountLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.End
                };
                // The total amount sits bold in the last row, under the discount, in the right
                // column.
                amountLabel.SetBinding(Label.TextProperty, new Binding("amountFMT"));
                Grid.SetRow(amountLabel, 3);
                Grid.SetColumn(amountLabel, 1);
                detailGrid.Children.Add(amountLabel);

                stack.Children.Add(detailGrid);

                cell.View = stack;
                return cell;
            });
        }
    }
}
