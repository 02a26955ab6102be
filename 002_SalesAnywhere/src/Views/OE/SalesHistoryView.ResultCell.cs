/*
 * Builds the row template for a sales history list. The template is a ViewCell holding a Grid with
 * eleven star-sized columns over a gray background, so the grid's spacing and padding show as
 * borders between near-white cells. Each cell is a label or vertical stack that is placed in its
 * column by small static factories and bound by path to the row's binding context. The customer
 * and item columns join two properties onto separate lines. Tapping the item column raises
 * TapGestureRecognizer_Tapped with the row object as its parameter.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class SalesHistoryView : RelativeLayout
    {
        /// <summary>
        /// Only the grid background uses this gray, so it shows solely through the 3-unit column
        /// spacing and the padding, drawing the row and cell borders.
        /// </summary>
        private static readonly Color RowBorderColor = Color.FromRgb(224, 224, 224);
        private static readonly Color CellBackgroundColor = Color.FromRgb(252, 252, 252);

        private ViewCell CreateSalesHistoryCell()
        {
            var grid = new Grid
            {
                BackgroundColor = RowBorderColor,
                ColumnSpacing = 3d,
                Padding = new Thickness(3d, 1d),
                HeightRequest = 52d
            };
            // Star widths are proportional to their sum of 231, so the item column (45) gets about
            // 19% of the row width and the customer column (36) about 16%.
            foreach (var width in new[] { 36d, 15d, 30d, 16d, 45d, 18d, 13d, 12d, 13d, 12d, 21d })
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width, GridUnitType.Star) });
            }

            var customerStack = CreateCellStack(0);
            var customerLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = 12d,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            customerLabel.SetBinding(Label.TextProperty, CreateTwoLineBinding("CustomerId", "CustomerName"));
            customerStack.Children.Add(customerLabel);
            grid.Children.Add(customerStack);

            grid.Children.Add(CreateValueLabel(1, "Date"));

            var documentStack = CreateCellStack(2);
            // Both stacks sit in column 2 and exactly one is visible per platform: UWP shows DocNo
            // and OrderNo as two labels, and other platforms show the single DocNoAndOrderNo
            // value.
            documentStack.IsVisible = Device.RuntimePlatform == Device.UWP;
            documentStack.Children.Add(CreateStackedLabel("DocNo"));
            documentStack.Children.Add(CreateStackedLabel("OrderNo"));
            grid.Children.Add(documentStack);

            var combinedDocumentStack = CreateCellStack(2);
            combinedDocumentStack.IsVisible = Device.RuntimePlatform != Device.UWP;
            combinedDocumentStack.Children.Add(CreateStackedLabel("DocNoAndOrderNo"));
            grid.Children.Add(combinedDocumentStack);

            grid.Children.Add(CreateValueLabel(3, "SalesPerson"));

            var itemStack = new StackLayout();
            Grid.SetColumn(itemStack, 4);
            var itemTap = new TapGestureRecognizer();
            itemTap.Tapped += TapGestureRecognizer_Tapped;
            // Binding "." passes the whole row object as CommandParameter, so the tap handler can
            // tell which row's item was tapped.
            itemTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            itemStack.GestureRecognizers.Add(itemTap);
            var itemLabel = new Label
            {
                TextColor = Color.Black,
                Padding = new Thickness(3d),
                FontSize = 12d,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Unlike the other cells, this background comes from the row data and is not the fixed
            // CellBackgroundColor.
            itemLabel.SetBinding(VisualElement.BackgroundColorProperty, new Binding("LotSerialCellBackgroundColor"));
            itemLabel.SetBinding(Label.TextProperty, CreateTwoLineBinding("ItemNo", "ItemDesc"));
            itemStack.Children.Add(itemLabel);
            grid.Children.Add(itemStack);

            grid.Children.Add(CreateValueLabel(5, "Location"));
            grid.Children.Add(CreateValueLabel(6, "QtyInvoiced"));
            grid.Children.Add(CreateValueLabel(7, "QtyReturned"));
            grid.Children.Add(CreateValueLabel(8, "Uom"));
            grid.Children.Add(CreateValueLabel(9, "CusCur"));
            grid.Children.Add(CreateValueLabel(10, "Amount"));

            return new ViewCell { View = grid };
        }

        /// <summary>
        /// FillAndExpand stretches the stack to the full cell height, so its near-white background
        /// covers the gray everywhere except the spacing and padding.
        /// </summary>
        private static StackLayout CreateCellStack(int column)
        {
            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0d,
                BackgroundColor = CellBackgroundColor,
                Margin = new Thickness(0d),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(stack, column);
            return stack;
        }

        private static Label CreateStackedLabel(string path)
        {
            var label = new Label
            {
                TextColor = Color.Black,
                Padding = new Thickness(3d, 0d),
                FontSize = 12d,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            label.SetBinding(Label.TextProperty, new Binding(path));
            return label;
        }

        /// <summary>
        /// These labels carry their own background because they are placed directly in the grid
        /// without a surrounding stack.
        /// </summary>
        private static Label CreateValueLabel(int column, string path)
        {
            var label = new Label
            {
                TextColor = Color.Black,
                BackgroundColor = CellBackgroundColor,
                Padding = new Thickness(3d),
                FontSize = 12d,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(label, column);
            label.SetBinding(Label.TextProperty, new Binding(path));
            return label;
        }

        private static MultiBinding CreateTwoLineBinding(string firstPath, string secondPath)
        {
            // The newline in the format puts the second value under the first, so "C001" and
            // "North Store" render as two lines in one label.
            var binding = new MultiBinding { StringFormat = "{0}\n{1}" };
            binding.Bindings.Add(new Binding(firstPath));
            binding.Bindings.Add(new Binding(secondPath));
            return binding;
        }
	}
}
