/*
 * Builds in code the cell for one pending order line. Each label gets a fixed style and is bound
 * by property name to the cell's binding context, showing item number, description, unit captions,
 * quantity, price, discount and amount. Four caption strings are resolved first and reused as
 * binding format patterns. The labels are placed in two stacked grids, a header grid and a
 * four-row value grid, and the finished ViewCell is returned typed as object.
 */
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class PendingDetails : ContentPage
    {
        /// <summary>
        /// Builds one pending line cell for the Pendingdetail list.
        /// </summary>
        private object CreatePendingItemCell()
        {
            {
                // The four captions are fetched again every time a cell is built, by calling
                // ProvideValue with no service provider. The explicit string cast throws if a
                // non-string comes back. Each caption is later passed as a Binding StringFormat,
                // so it acts as a format pattern whose {0} placeholder receives the bound value.
                var lbl_qtyuom = (string)new TranslateExtension { Text = "lbl_qtyuom" }.ProvideValue(null);
                var lbl_pricepuom = (string)new TranslateExtension { Text = "lbl_pricepuom" }.ProvideValue(null);
                var lbl_discount_percent = (string)new TranslateExtension { Text = "lbl_discount_percent" }.ProvideValue(null);
                var lbl_discount = (string)new TranslateExtension { Text = "lbl_discount" }.ProvideValue(null);

                var itemNo = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                };
                // These bindings carry no Source, so they resolve against the cell's
                // BindingContext. An unknown property name leaves the label empty rather than
                // throwing.
                itemNo.SetBinding(Label.TextProperty, new Binding("itemNo"));

                var description = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                };
                description.SetBinding(Label.TextProperty, new Binding("description"));

                var uom = new Label
                {
                    HorizontalTextAlignment = TextAlignment.End,
                };
                // The uom value is shown through the lbl_qtyuom pattern as the caption above the
                // quantity column; puom below does the same for the price column.
                uom.SetBinding(Label.TextProperty, new Binding("uom", stringFormat: lbl_qtyuom));

                var puom = new Label
                {
                    HorizontalTextAlignment = TextAlignment.End,
                };
                puom.SetBinding(Label.TextProperty, new Binding("puom", stringFormat: lbl_pricepuom));

                var quantity = new Label
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(0,-6,0,0)
                };
                // The -6 top margin pulls the quantity value up toward its unit caption in the row
                // above, and unitPrice uses the same offset.
                quantity.SetBinding(Label.TextProperty, new Binding("quantity"));

                var unitPrice = new Label
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(0,-6,0,0)
                };
                // Binds the preformatted unitPriceFMT text, so this cell applies no numeric
                // formatting of its own.
                unitPrice.SetBinding(Label.TextProperty, new Binding("unitPriceFMT"));

                var discount = new Label
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(0,-12,0,0),
                    Padding = new Thickness(0,6,0,6)
                };
                // A -12 top margin with 6 top padding places the discount text 6 units above its
                // slot, matching the quantity row offset, while its box keeps 6 units of padding
                // top and bottom.
                discount.SetBinding(Label.TextProperty, new Binding("discountFMT", stringFormat: lbl_discount_percent));
                // Both discount labels bind visibility to the same haveDiscount flag, so a line
                // shows either both the percent and the amount or neither.
                discount.SetBinding(VisualElement.IsVisibleProperty, new Binding("haveDiscount"));

                var discountAmt = new Label
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(0,-12,0,0),
                    Padding = new Thickness(0,6,0,6)
                };
                discountAmt.SetBinding(Label.TextProperty, new Binding("discountAmtFMT", stringFormat: lbl_discount));
                discountAmt.SetBinding(VisualElement.IsVisibleProperty, new Binding("haveDiscount"));

                // amount is added below as { amount, 0, 2, 3, 4 }, the left, right, top, bottom
                // form of Grid.Children.Add. That covers columns 0 up to but not including 2 on
                // row 3, so the bold total spans the full width on the last row.
                var amount = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(0,-12,0,0),
                };
                amount.SetBinding(Label.TextProperty, new Binding("amountFMT"));

                // The value grid has two equal star columns and four auto-height rows. Unit
                // captions go in row 0, quantity and price in row 1, discount in row 2 and amount
                // in row 3.
                return new ViewCell
                {
                    View = new StackLayout
                    {
                        Children =
                        {
                            new Grid
                            {
                            // Header columns are star sized 30 and 70, so a 300-unit-wide cell
                            // gives the item number 90 and the description 210.
                            ColumnDefinitions = 
                            { 
                                new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) }, 
                                new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) }
                            },
                            Children =
                            {
                                { itemNo, 0, 0 },
                                { description, 1, 0 }
                            }},
                            new Grid
                            {
                                Padding = new Thickness(0,0,0,0),
                                ColumnDefinitions = 
                                { 
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                                },
                                RowDefinitions =
                                {
                                    new RowDefinition { Height = GridLength.Auto },
                                    new RowDefinition { Height = GridLength.Auto },
                                    new RowDefinition { Height = GridLength.Auto },
                                    new RowDefinition { Height = GridLength.Auto },
                                },
                                Children =
                                {
                                    { uom, 0, 0 },
                                    { puom, 1, 0 },
                                    { quantity, 0, 1 },
                                    { unitPrice, 1, 1 },
                                    { discount, 0, 2 },
                                    { discountAmt, 1, 2 },
                                    { amount, 0, 2, 3, 4 },
                                }
                            }
                        },
                    }
                };
            }
        }
    }
}
