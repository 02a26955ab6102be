/*
 * Builds the row cell for the item search list in code. Each call returns a new ViewCell holding a
 * grid: a 50x50 image on the left spans three stacked text rows, which show the item number, the
 * description, and the price list name with the unit price. All bindings resolve against the
 * cell's binding context: the row colour from GridColor and the rest through its AnItem property.
 * A tap anywhere on the grid goes to OnGridClicked.
 */
using SalesAnywhere.Object;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class SearchItem : CustContentPage
    {
        /// <summary>
        /// Builds a fresh set of views on every call, so no control is shared between list rows.
        /// </summary>
        private object LoadItemTemplate()
        {
            var cell = new ViewCell();

            var grid = new Grid
            {
                RowSpacing = 0,
                Margin = new Thickness(0, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Binds to GridColor on the row context itself rather than on AnItem, so the row
            // object sets its own highlight colour.
            grid.SetBinding(VisualElement.BackgroundColorProperty, "GridColor");

            // The tap recognizer is on the whole grid, so a tap on the image, the labels or the
            // empty space all raise OnGridClicked.
            var gridTapped = new TapGestureRecognizer();
            gridTapped.Tapped += OnGridClicked;
            grid.GestureRecognizers.Add(gridTapped);

            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The Auto column fits the image, which is 50 wide plus a 5 margin on each side, so 60
            // units; the Star column takes the rest of the width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var imageUrl = new Image
            {
                StyleId = "imageUrl",
                WidthRequest = 50,
                HeightRequest = 50,
                Margin = new Thickness(5, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            imageUrl.SetBinding(Image.SourceProperty, "AnItem.Getpath");
            Grid.SetColumn(imageUrl, 0);
            // Spanning all three Auto rows keeps the image vertically centred beside the whole
            // text block.
            Grid.SetRowSpan(imageUrl, 3);
            grid.Children.Add(imageUrl);

            var itemNoLabel = new Label { FontAttributes = FontAttributes.Bold };
            itemNoLabel.SetBinding(Label.TextProperty, "AnItem.itemNo");
            // This label and both rows from CreateItemNoWithTaxRow sit in row 0, column 1, and
            // each has its own visibility binding; if more than one is visible at once they draw
            // over each other.
            itemNoLabel.SetBinding(VisualElement.IsVisibleProperty, "AnItem.StandardPosUnitPrice");
            Grid.SetRow(itemNoLabel, 0);
            Grid.SetColumn(itemNoLabel, 1);
            grid.Children.Add(itemNoLabel);

            grid.Children.Add(CreateItemNoWithTaxRow("AnItem.StandardPosUnitPricewithTaxStatus"));
            grid.Children.Add(CreateItemNoWithTaxRow("AnItem.SYVOBEXPosBasePriceCus"));

            var descriptionLabel = new Label();
            descriptionLabel.SetBinding(Label.TextProperty, "AnItem.description");
            Grid.SetRow(descriptionLabel, 1);
            Grid.SetColumn(descriptionLabel, 1);
            grid.Children.Add(descriptionLabel);

            var priceRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(priceRow, 2);
            Grid.SetColumn(priceRow, 1);

            var priceListLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Start
            };
            priceListLabel.SetBinding(Label.TextProperty, "AnItem.LinePriceList");
            priceRow.Children.Add(priceListLabel);

            var unitPriceLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, 0, 5, 0)
            };
            unitPriceLabel.SetBinding(Label.TextProperty, "AnItem.defaultUomUnitPriceFMT");
            priceRow.Children.Add(unitPriceLabel);

            grid.Children.Add(priceRow);

            // Registers the image under the name imageUrl in a scope attached to the cell, so a
            // name lookup starting from this cell finds this row's image.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);
            ((INameScope)nameScope).RegisterName("imageUrl", imageUrl);

            cell.View = grid;
            return cell;
        }

        /// <summary>
        /// Returns a new horizontal row each call, pinned to row 0, column 1, showing the item
        /// number on the left and the tax status on the right. The row is visible only while the
        /// property at visibilityPath allows it.
        /// </summary>
        private static StackLayout CreateItemNoWithTaxRow(string visibilityPath)
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(row, 0);
            Grid.SetColumn(row, 1);
            row.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);

            var itemNoLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Start
            };
            itemNoLabel.SetBinding(Label.TextProperty, "AnItem.itemNo");
            row.Children.Add(itemNoLabel);

            var taxStatusLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, 0, 5, 0)
            };
            taxStatusLabel.SetBinding(Label.TextProperty, "AnItem.taxStatus");
            row.Children.Add(taxStatusLabel);

            return row;
        }
    }
}
