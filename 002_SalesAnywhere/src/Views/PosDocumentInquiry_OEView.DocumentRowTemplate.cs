/*
 * Builds the visual template for one row of the document inquiry list. LoadDataTemplate returns a
 * ViewCell whose view is a StackLayout holding a single-row Grid of ten columns. CreateCell fills
 * each column with a borderless Frame wrapping a Label bound to a field of the row's item.
 * FindResource supplies the on-hold value converter: it checks the resources of the elements in
 * parentValues first, then the application's resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
    public partial class PosDocumentInquiry_OEView : StackLayout
    {
        private sealed partial class DocumentRowTemplate
        {
            internal object LoadDataTemplate()
            {
                // The 5-unit padding surrounds the whole row, so cells sit inset from the list
                // edges.
                var grid = new Grid
                {
                    Padding = new Thickness(5)
                };

                // Fixed columns use star ratios 5,3,5,4,5,1,3,3,3, which sum to 32; column 0 gets
                // 5 of those 32 shares plus whatever the on-hold column claims.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

                var onHoldColumn = new ColumnDefinition();
                // The on-hold column's width is bound to OnHoldColumnWidth, so the data can change
                // or collapse that column instead of using a fixed ratio.
                onHoldColumn.SetBinding(ColumnDefinition.WidthProperty, new Binding("OnHoldColumnWidth"));
                grid.ColumnDefinitions.Add(onHoldColumn);

                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

                // A single Auto row lets the row height follow its tallest label.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                grid.Children.Add(CreateCell(0, new Binding("orderNo"), null));
                // If FindResource finds no OnHoldConverter, the cast gives null and onHold is
                // shown without conversion.
                grid.Children.Add(CreateCell(1, new Binding("onHold", converter: FindResource("OnHoldConverter") as IValueConverter), null));
                grid.Children.Add(CreateCell(2, new Binding("custNo"), null));
                grid.Children.Add(CreateCell(3, new Binding("custName"), null));
                grid.Children.Add(CreateCell(4, new Binding("poNumber"), null));
                grid.Children.Add(CreateCell(5, new Binding("shipToName"), null));
                // Count and amount columns are right-aligned so digits line up; the user column in
                // column 9 is centered.
                grid.Children.Add(CreateCell(6, new Binding("numOfRelatedDocs"), TextAlignment.End));
                grid.Children.Add(CreateCell(7, new Binding("taxFMT"), TextAlignment.End));
                grid.Children.Add(CreateCell(8, new Binding("netTotalFMT"), TextAlignment.End));
                grid.Children.Add(CreateCell(9, new Binding("lastTRANUSER"), TextAlignment.Center));

                var stack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Fill
                };
                stack.Children.Add(grid);

                // The grid is wrapped in a ViewCell because a list template must produce a Cell.
                var cell = new ViewCell();
                cell.View = stack;
                return cell;
            }

            private static Frame CreateCell(int column, BindingBase textBinding, TextAlignment? horizontalAlignment)
            {
                var label = new Label
                {
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Start,
                    FontSize = 12,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                label.SetBinding(Label.TextProperty, textBinding);
                // When no alignment is passed, the label keeps its default horizontal alignment.
                if (horizontalAlignment.HasValue)
                    label.HorizontalTextAlignment = horizontalAlignment.Value;

                var frame = new Frame
                {
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Padding = new Thickness(0, 0, 0, 0),
                    BorderColor = Color.Transparent,
                    HasShadow = false,
                    Content = label
                };
                // Only the column is set; the row stays at the default 0, which is the grid's only
                // row.
                Grid.SetColumn(frame, column);
                return frame;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    // Elements are searched in order and the first match wins, so earlier entries
                    // override later ones for the same key.
                    foreach (var value in parentValues)
                    {
                        if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
                            return resource;
                    }
                }

                // Application-level resources are the fallback; null is returned when neither
                // source has the key.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appResource))
                    return appResource;

                return null;
            }
        }
    }
}
