/*
 * Supplies the row template for a list of customer groups. Each row is a horizontal stack with a
 * black check box and a label beside it. The check box follows each item's Selected property and
 * the label shows its groupID. The method is static, so it can build the template before any page
 * instance exists.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLiteNetExtensions;
using System.Web.Services;
using System.Runtime;
using SQLite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MonkeyCache.FileStore;
using SalesAnywhere.Object;

namespace SalesAnywhere.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddCustomer : ContentPage
    {
        

        private static DataTemplate CreateGroupTemplate()
        {
            // The factory lambda runs once for each cell the list creates, so every row gets its
            // own check box and label instead of sharing one view instance.
            return new DataTemplate(() =>
            {
                var groupCheckBox = new CheckBox
                {
                    Color = Color.Black
                };
                // The "Selected" and "groupID" paths are matched by name against each row's bound
                // item.
                groupCheckBox.SetBinding(CheckBox.IsCheckedProperty, "Selected");

                var groupLabel = new Label
                {
                    FontSize = 14,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black
                };
                groupLabel.SetBinding(Label.TextProperty, "groupID");

                var groupLayout = new StackLayout
                {
                    Padding = new Thickness(0, 1),
                    Spacing = 2,
                    Orientation = StackOrientation.Horizontal
                };
                // The order of adding sets the layout, with the check box on the left of the
                // label.
                groupLayout.Children.Add(groupCheckBox);
                groupLayout.Children.Add(groupLabel);

                return new ViewCell
                {
                    View = groupLayout
                };
            });
        }
	}
}
