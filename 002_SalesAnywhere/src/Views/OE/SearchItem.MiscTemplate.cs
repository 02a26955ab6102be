/*
 * Builds the cell shown for each search result: a ViewCell wrapping a three-row grid whose labels
 * and background bind by path to the cell's binding context, with taps on the grid sent to
 * OnGridClicked.
 */
using SalesAnywhere.Object;
using Xamarin.Forms;

namespace SalesAnywhere.Views.OE
{
    public partial class SearchItem : CustContentPage
    {
        private object LoadDataTemplate()
        {
            var viewCell = new ViewCell();
            // Three Auto rows, each sized to its label, stack item number, description and price
            // with no space between them.
            var absoluteLayout = new Grid
            {
            	RowSpacing = 0, 
                Margin = new Thickness(5), 
                RowDefinitions =
                {
                    new RowDefinition(){ Height = GridLength.Auto },
                    new RowDefinition(){ Height = GridLength.Auto },
                    new RowDefinition(){ Height = GridLength.Auto }
                }
            };
            // The background follows the bound object's GridColor value, so each row can be
            // colored individually.
            absoluteLayout.SetBinding(VisualElement.BackgroundColorProperty, new Binding("GridColor"));
            var tapGesture = new TapGestureRecognizer();
            // The recognizer is on the whole grid, so a tap anywhere in the row reaches
            // OnGridClicked.
            tapGesture.Tapped += OnGridClicked;
            absoluteLayout.GestureRecognizers.Add(tapGesture);

            var itemNoLabel = new Label
            {
                FontAttributes = FontAttributes.Bold
            };
            itemNoLabel.SetBinding(Label.TextProperty, new Binding("AnItem.itemNo"));
            Grid.SetRow(itemNoLabel, 0);
            absoluteLayout.Children.Add(itemNoLabel);

            var descriptionLabel = new Label();
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("AnItem.description"));
            Grid.SetRow(descriptionLabel, 1);
            absoluteLayout.Children.Add(descriptionLabel);

            var priceLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.End
            };
            // The price is a preformatted string, right-aligned in the last row.
            priceLabel.SetBinding(Label.TextProperty, new Binding("AnItem.unitPriceFMT"));
            Grid.SetRow(priceLabel, 2);
            absoluteLayout.Children.Add(priceLabel);

            viewCell.View = absoluteLayout;
            return viewCell;
        }
    }
}
