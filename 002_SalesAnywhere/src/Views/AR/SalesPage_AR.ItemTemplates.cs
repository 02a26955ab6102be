/*
 * Builds the row cell that both the phone and tablet item lists of the sales page use. Each
 * template object holds the page in root, and its LoadDataTemplate hands back a fresh cell from
 * CreateItemCell. The cell shows the item number and description in a bold header, then the unit
 * of measure, quantity, unit price and amount beneath. A delete context action passes the row's
 * item to OnDelete. Label texts come from Translate.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Object;

namespace SalesAnywhere.Views.AR
{
    public partial class SalesPage_AR : CustContentPage
    {
        /// <summary>
        /// Row templates of the phone and tablet item lists: both show the page's item cell.
        /// </summary>
        private sealed class PhoneSaleItemTemplate
        {
            /// <summary>
            /// The page whose CreateItemCell builds the rows; it must be set before
            /// LoadDataTemplate runs.
            /// </summary>
            internal SalesPage_AR root;

            /// <summary>
            /// Each call returns a new ViewCell, so rows never share controls.
            /// </summary>
            internal object LoadDataTemplate()
            {
                return root.CreateItemCell();
            }
        }

        private sealed class TabletSaleItemTemplate
        {
            internal SalesPage_AR root;

            internal object LoadDataTemplate()
            {
                return root.CreateItemCell();
            }
        }

        /// <summary>
        /// Builds the cell shown for each item line of the sale
        /// </summary>
        private ViewCell CreateItemCell()
        {
            var cell = new ViewCell();

            // ListView - Delete Object - short slide right
            var delete = new MenuItem();
            delete.Clicked += this.OnDelete;
            // The "." path binds the parameter to the row's whole binding context, so OnDelete
            // gets the item object itself rather than one of its fields.
            delete.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
            delete.Text = Translate("mi_delete");
            delete.IsDestructive = true;
            cell.ContextActions.Add(delete);

            // The star widths split the header 30:70. On a 300-unit row the item number gets 90
            // units and the description 210.
            Grid headerGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) }
                }
            };

            Label itemNo = new Label
            {
                FontAttributes = FontAttributes.Bold
            };
            itemNo.SetBinding(Label.TextProperty, "itemNo");
            Grid.SetRow(itemNo, 0);
            Grid.SetColumn(itemNo, 0);
            headerGrid.Children.Add(itemNo);

            Label description = new Label
            {
                FontAttributes = FontAttributes.Bold
            };
            description.SetBinding(Label.TextProperty, "description");
            Grid.SetRow(description, 0);
            Grid.SetColumn(description, 1);
            headerGrid.Children.Add(description);

            // Outer stack that puts the header grid above the detail grid.
            StackLayout amount = new StackLayout();
            amount.Children.Add(headerGrid);

            // Two equal star columns: unit of measure and quantity on the left, unit price and
            // amount on the right.
            Grid itemGrid = new Grid
            {
                Padding = new Thickness(6, 6, 6, 6),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            // Row 1
            Label uom = new Label { HorizontalTextAlignment = TextAlignment.End };
            // The translated text is the format string, so the uom value shows only where that
            // text has a {0} placeholder.
            uom.SetBinding(Label.TextProperty, new Binding("uom", stringFormat: Translate("lbl_qtyuom")));
            Grid.SetRow(uom, 0);
            Grid.SetColumn(uom, 0);
            itemGrid.Children.Add(uom);

            // Fixed caption over the price column; it is not bound to the item.
            Label sTxt = new Label { Text = Translate("lbl_unitPx"), HorizontalTextAlignment = TextAlignment.End };
            Grid.SetRow(sTxt, 0);
            Grid.SetColumn(sTxt, 1);
            itemGrid.Children.Add(sTxt);

            // Row 2
            Label qty = new Label { HorizontalTextAlignment = TextAlignment.End };
            qty.SetBinding(Label.TextProperty, "quantityFMTAR");
            Grid.SetRow(qty, 1);
            Grid.SetColumn(qty, 0);
            itemGrid.Children.Add(qty);

            Label price = new Label { HorizontalTextAlignment = TextAlignment.End };
            price.SetBinding(Label.TextProperty, "unitPriceFMT");
            Grid.SetRow(price, 1);
            Grid.SetColumn(price, 1);
            itemGrid.Children.Add(price);

            Label amt = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.End
            };
            amt.SetBinding(Label.TextProperty, "amountFMT");
            // The bold amount goes in the right-hand column, below the unit price.
            Grid.SetRow(amt, 3);
            Grid.SetColumn(amt, 1);
            itemGrid.Children.Add(amt);

            amount.Children.Add(itemGrid);

            // The stack becomes the cell's view, with the header above the detail grid.
            cell.View = amount;

            return cell;
        }

        /// <summary>
        /// Looks up the localized text for a resource key
        /// </summary>
        private static string Translate(string key)
        {
            // ProvideValue gets no service provider. The "as string" cast yields null when the
            // result is not a string.
            return new TranslateExtension { Text = key }.ProvideValue(null) as string;
        }
    }
}
