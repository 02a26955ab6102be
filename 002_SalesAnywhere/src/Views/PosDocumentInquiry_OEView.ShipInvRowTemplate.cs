/*
 * Builds one row of a tabular list in code. The row is a ViewCell holding a single-row,
 * eight-column Grid, and each column is a borderless Frame wrapping a Label whose text is bound to
 * one property of the cell's BindingContext. LoadDataTemplate creates new controls on every call,
 * so the cells it returns share no controls or state. The bindings use the default mode with no
 * converter or format string, so any formatting must already be present in the bound values.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
    public partial class PosDocumentInquiry_OEView : StackLayout
    {
        private sealed partial class ShipInvRowTemplate
        {
            /// <summary>
            /// Returns the finished ViewCell typed as object. The caller sets the cell's
            /// BindingContext, and the eight label bindings then resolve their paths against it.
            /// </summary>
            internal object LoadDataTemplate()
            {
				var grid_2 = new Grid {};
				// A 5-unit inset on every side, the only spacing in the row, because the wrapping
				// StackLayout and every Frame use zero padding.
				grid_2.Padding = new Thickness(5, 5, 5, 5);
				// The eight star widths add up to 6+5+3+5+5+3+3+3 = 33, so each column gets its
				// share of the width left after padding. For example, a 340-wide row leaves 330,
				// giving 60 to this 6* column, 50 to each 5* column and 30 to each 3* column.
				// Changing one weight changes every column's width, so header grids meant to line
				// up with these rows need the same weights.
				grid_2.ColumnDefinitions.Add(new ColumnDefinition {Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("6*")});
				grid_2.ColumnDefinitions.Add(new ColumnDefinition {Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("5*")});
				grid_2.ColumnDefinitions.Add(new ColumnDefinition {Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("3*")});
				grid_2.ColumnDefinitions.Add(new ColumnDefinition {Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("5*")});
				grid_2.ColumnDefinitions.Add(new ColumnDefinition {Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("5*")});
				grid_2.ColumnDefinitions.Add(new ColumnDefinition {Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("3*")});
				grid_2.ColumnDefinitions.Add(new ColumnDefinition {Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("3*")});
				grid_2.ColumnDefinitions.Add(new ColumnDefinition {Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("3*")});
				// One Auto row, so the row height follows the tallest label. A long name that
				// wraps makes the whole row taller.
				grid_2.RowDefinitions.Add(new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto")});
				// Every cell repeats the pattern set up here: a Frame placed by the Grid.Column
				// attached property, then a Label as its content. No Grid.Row is set, so all eight
				// sit in row 0.
				var frame_2 = new Frame {};
				frame_2.SetValue(Grid.ColumnProperty, 0);
				frame_2.VerticalOptions = LayoutOptions.StartAndExpand;
				frame_2.Padding = new Thickness(0d, 0d, 0d, 0d);
				frame_2.BorderColor = Color.Transparent;
				// No shadow, a transparent border and zero padding make the Frame an invisible
				// container, so only the label text shows.
				frame_2.HasShadow = (Boolean)new System.ComponentModel.BooleanConverter().ConvertFromInvariantString("False");
				var label_2 = new Label {};
				// The label's text follows the shipNo property of the row's BindingContext. Paths
				// here are case-sensitive and must match the bound object's property names
				// exactly.
				label_2.SetBinding(Label.TextProperty, new Binding("shipNo", BindingMode.Default, null, null, null, null));
				label_2.TextColor = Color.Black;
				label_2.VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start");
				label_2.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
				// The label fills the Frame vertically while the Frame stays top-aligned with
				// StartAndExpand, so all columns start at the same top edge even when their
				// heights differ.
				label_2.VerticalOptions = LayoutOptions.FillAndExpand;
				frame_2.Content = label_2;
				// Adding children in column order has no effect on layout, because placement comes
				// only from each Frame's Grid.Column value.
				grid_2.Children.Add(frame_2);
				var frame_3 = new Frame {};
				frame_3.SetValue(Grid.ColumnProperty, 1);
				frame_3.VerticalOptions = LayoutOptions.StartAndExpand;
				frame_3.Padding = new Thickness(0d, 0d, 0d, 0d);
				frame_3.BorderColor = Color.Transparent;
				frame_3.HasShadow = (Boolean)new System.ComponentModel.BooleanConverter().ConvertFromInvariantString("False");
				var label_3 = new Label {};
				// Same pattern as column 0, here for the orderNo property in column 1.
				label_3.SetBinding(Label.TextProperty, new Binding("orderNo", BindingMode.Default, null, null, null, null));
				label_3.TextColor = Color.Black;
				label_3.VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start");
				label_3.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
				label_3.VerticalOptions = LayoutOptions.FillAndExpand;
				frame_3.Content = label_3;
				grid_2.Children.Add(frame_3);
				var frame_4 = new Frame {};
				frame_4.SetValue(Grid.ColumnProperty, 2);
				frame_4.VerticalOptions = LayoutOptions.StartAndExpand;
				frame_4.Padding = new Thickness(0d, 0d, 0d, 0d);
				frame_4.BorderColor = Color.Transparent;
				frame_4.HasShadow = (Boolean)new System.ComponentModel.BooleanConverter().ConvertFromInvariantString("False");
				var label_4 = new Label {};
				label_4.SetBinding(Label.TextProperty, new Binding("custNo", BindingMode.Default, null, null, null, null));
				label_4.TextColor = Color.Black;
				label_4.VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start");
				label_4.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
				label_4.VerticalOptions = LayoutOptions.FillAndExpand;
				frame_4.Content = label_4;
				grid_2.Children.Add(frame_4);
				var frame_5 = new Frame {};
				frame_5.SetValue(Grid.ColumnProperty, 3);
				frame_5.VerticalOptions = LayoutOptions.StartAndExpand;
				frame_5.Padding = new Thickness(0d, 0d, 0d, 0d);
				frame_5.BorderColor = Color.Transparent;
				frame_5.HasShadow = (Boolean)new System.ComponentModel.BooleanConverter().ConvertFromInvariantString("False");
				var label_5 = new Label {};
				// The name columns, 3 and 4, get 5* each. They are among the widest, and text that
				// does not fit wraps and grows the Auto row.
				label_5.SetBinding(Label.TextProperty, new Binding("custName", BindingMode.Default, null, null, null, null));
				label_5.TextColor = Color.Black;
				label_5.VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start");
				label_5.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
				label_5.VerticalOptions = LayoutOptions.FillAndExpand;
				frame_5.Content = label_5;
				grid_2.Children.Add(frame_5);
				var frame_6 = new Frame {};
				frame_6.SetValue(Grid.ColumnProperty, 4);
				frame_6.VerticalOptions = LayoutOptions.StartAndExpand;
				frame_6.Padding = new Thickness(0d, 0d, 0d, 0d);
				frame_6.BorderColor = Color.Transparent;
				frame_6.HasShadow = (Boolean)new System.ComponentModel.BooleanConverter().ConvertFromInvariantString("False");
				var label_6 = new Label {};
				label_6.SetBinding(Label.TextProperty, new Binding("shipToName", BindingMode.Default, null, null, null, null));
				label_6.TextColor = Color.Black;
				label_6.VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start");
				label_6.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
				label_6.VerticalOptions = LayoutOptions.FillAndExpand;
				frame_6.Content = label_6;
				grid_2.Children.Add(frame_6);
				var frame_7 = new Frame {};
				frame_7.SetValue(Grid.ColumnProperty, 5);
				frame_7.VerticalOptions = LayoutOptions.StartAndExpand;
				frame_7.Padding = new Thickness(0d, 0d, 0d, 0d);
				frame_7.BorderColor = Color.Transparent;
				frame_7.HasShadow = (Boolean)new System.ComponentModel.BooleanConverter().ConvertFromInvariantString("False");
				var label_7 = new Label {};
				// Column 5 shows taxFMT as supplied, with no converter here, so any number
				// formatting must already be in the string.
				label_7.SetBinding(Label.TextProperty, new Binding("taxFMT", BindingMode.Default, null, null, null, null));
				label_7.TextColor = Color.Black;
				label_7.VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start");
				// End alignment right-aligns this value and the net total in the next column, so
				// values in successive rows line up at the right edge.
				label_7.HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("End");
				label_7.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
				label_7.VerticalOptions = LayoutOptions.FillAndExpand;
				frame_7.Content = label_7;
				grid_2.Children.Add(frame_7);
				var frame_8 = new Frame {};
				frame_8.SetValue(Grid.ColumnProperty, 6);
				frame_8.VerticalOptions = LayoutOptions.StartAndExpand;
				frame_8.Padding = new Thickness(0d, 0d, 0d, 0d);
				frame_8.BorderColor = Color.Transparent;
				frame_8.HasShadow = (Boolean)new System.ComponentModel.BooleanConverter().ConvertFromInvariantString("False");
				var label_8 = new Label {};
				// Column 6 shows netTotalFMT with the same right alignment as column 5.
				label_8.SetBinding(Label.TextProperty, new Binding("netTotalFMT", BindingMode.Default, null, null, null, null));
				label_8.TextColor = Color.Black;
				label_8.VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start");
				label_8.HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("End");
				label_8.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
				label_8.VerticalOptions = LayoutOptions.FillAndExpand;
				frame_8.Content = label_8;
				grid_2.Children.Add(frame_8);
				var frame_9 = new Frame {};
				frame_9.SetValue(Grid.ColumnProperty, 7);
				frame_9.VerticalOptions = LayoutOptions.StartAndExpand;
				frame_9.Padding = new Thickness(0d, 0d, 0d, 0d);
				frame_9.BorderColor = Color.Transparent;
				frame_9.HasShadow = (Boolean)new System.ComponentModel.BooleanConverter().ConvertFromInvariantString("False");
				var label_9 = new Label {};
				label_9.SetBinding(Label.TextProperty, new Binding("lastTRANUSER", BindingMode.Default, null, null, null, null));
				label_9.TextColor = Color.Black;
				// This label sets its font size before its alignments, unlike the others. The
				// order of these property sets does not change the result.
				label_9.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("12"));
				label_9.VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start");
				// The last column, lastTRANUSER, is centered horizontally rather than
				// right-aligned.
				label_9.HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center");
				label_9.VerticalOptions = LayoutOptions.FillAndExpand;
				frame_9.Content = label_9;
				grid_2.Children.Add(frame_9);
				// A StackLayout with no margin, padding or spacing wraps the Grid, so it adds no
				// gaps of its own and the Grid's padding alone sets the inset.
				var stackLayout_1 = new StackLayout {};
				stackLayout_1.HorizontalOptions = LayoutOptions.FillAndExpand;
				stackLayout_1.Margin = new Thickness(0d, 0d, 0d, 0d);
				stackLayout_1.Padding = new Thickness(0d, 0d, 0d, 0d);
				stackLayout_1.Spacing = 0d;
				stackLayout_1.VerticalOptions = LayoutOptions.Fill;
				stackLayout_1.Children.Add(grid_2);
				// The StackLayout becomes the cell's View, which is what the list displays for
				// each item.
				var viewCell_1 = new ViewCell {View = stackLayout_1};
				// Gives each cell its own name scope, so name lookups inside one cell stay
				// separate from other cells and from the surrounding view.
				Xamarin.Forms.Internals.NameScope.SetNameScope(viewCell_1, new Xamarin.Forms.Internals.NameScope());
				// The returned cell is new and not yet bound. Each call yields an independent
				// instance that can be used for a separate item.
				return viewCell_1;
            }
        }
    }
}
