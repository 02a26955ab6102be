/*
 * Builds, in code, the two cell templates a list can use to show sale items and item groups. Each
 * factory returns a DataTemplate whose lambda runs once per cell the list creates, so every cell
 * gets its own controls bound by path to that cell's binding context. Group cells also carry a tap
 * recognizer that routes to OnItemGroupGridClicked.
 */
using FFImageLoading.Forms;
using SalesAnywhere.Control;
using SalesAnywhere.Object;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE {
    public partial class PosPage : CustContentPage{

        private DataTemplate CreateItemRowTemplate()
        {
            // The lambda is called again for each cell the list creates, so no controls are shared
            // between rows.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(5),
                    HeightRequest = 30
                };
                // Three Star columns split the width equally: a 300-wide row less 5 padding on
                // each side leaves 290, about 96.7 per column.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var itemNoLabel = new Label
                {
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // Paths reach through AnItem, so each row's binding context must expose an AnItem
                // property with these lower-case members; a path that doesn't resolve just leaves
                // the label empty.
                itemNoLabel.SetBinding(Label.TextProperty, "AnItem.itemNo");
                Grid.SetColumn(itemNoLabel, 0);
                grid.Children.Add(itemNoLabel);

                var descriptionLabel = new Label
                {
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 12
                };
                descriptionLabel.SetBinding(Label.TextProperty, "AnItem.description");
                Grid.SetColumn(descriptionLabel, 1);
                grid.Children.Add(descriptionLabel);

                var unitPriceLabel = new Label
                {
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // No string format is given, so the price shows in its default text form.
                unitPriceLabel.SetBinding(Label.TextProperty, "AnItem.unitPrice");
                Grid.SetColumn(unitPriceLabel, 2);
                grid.Children.Add(unitPriceLabel);

                var layout = new StackLayout();
                layout.Children.Add(grid);

                return new ViewCell { View = layout };
            });
        }

        private DataTemplate CreateItemGroupTemplate()
        {
            return new DataTemplate(() =>
            {
                // A height of 90 fits the 60-high image plus the two small labels, with Spacing 0
                // keeping them packed.
                var layout = new StackLayout
                {
                    Spacing = 0,
                    Margin = new Thickness(0, 3),
                    HeightRequest = 90
                };

                var tapRecognizer = new TapGestureRecognizer();
                // The recognizer is on the whole stack, so a tap anywhere in the cell raises the
                // handler with this layout as the sender.
                tapRecognizer.Tapped += OnItemGroupGridClicked;
                layout.GestureRecognizers.Add(tapRecognizer);

                // DownsampleToViewSize decodes the image at the 60x60 display size rather than its
                // full resolution.
                var image = new CachedImage
                {
                    HeightRequest = 60,
                    WidthRequest = 60,
                    DownsampleToViewSize = true
                };
                image.SetBinding(CachedImage.SourceProperty, "ItemGroup.ImageUrl");
                layout.Children.Add(image);

                var idLabel = new Label
                {
                    FontSize = 12,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold
                };
                idLabel.SetBinding(Label.TextProperty, "ItemGroup.Id");
                layout.Children.Add(idLabel);

                var descriptionLabel = new Label
                {
                    FontSize = 11,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                descriptionLabel.SetBinding(Label.TextProperty, "ItemGroup.Description");
                layout.Children.Add(descriptionLabel);

                return new ViewCell { View = layout };
            });
        }
    }
}
