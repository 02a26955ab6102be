/*
 * Builds, in code, the list cell for one sale item on the CustomerItem page. The cell is a
 * ViewCell with three context-menu actions and a vertical stack of four rows whose labels bind to
 * properties of the row's data object. LoadDataTemplate needs root to be set before it is called,
 * because the menu items and the ship switch attach their events to handlers on that page. No
 * binding context is set here, so every binding resolves against whatever item the list view later
 * gives the cell. Static captions are translated once, while the cell is being built, through
 * Translate.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SalesAnywhere.Object;
using SalesAnywhere.ViewModel;

namespace SalesAnywhere.Views.OE
{
	public partial class CustomerItem : CustContentPage
	{
		private sealed partial class SaleItemRowTemplate
		{
			/// <summary>
			/// Page that receives the row's menu clicks and switch toggles; it must be assigned
			/// before LoadDataTemplate runs, or the first handler hookup throws.
			/// </summary>
			internal CustomerItem root;

			/// <summary>
			/// Each call builds a new cell with its own controls and event subscriptions, and
			/// returns it typed as object.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var listViewCell = new ViewCell();

				var mi_InsertBefore = new Xamarin.Forms.MenuItem();
				// On a tap, both this Clicked handler and the bound MenuItemCommand (if the row
				// object exposes one) run. CommandParameter "." passes the row's own binding
				// context, so handlers can read which item was chosen from the menu item's
				// CommandParameter.
				mi_InsertBefore.Clicked += root.OnInsertBefore;
				mi_InsertBefore.Text = Translate("mi_InsertBefore");
				mi_InsertBefore.SetBinding(Xamarin.Forms.MenuItem.CommandProperty, "MenuItemCommand");
				mi_InsertBefore.SetBinding(Xamarin.Forms.MenuItem.CommandParameterProperty, ".");
				listViewCell.ContextActions.Add(mi_InsertBefore);

				var mi_InsertAfter = new Xamarin.Forms.MenuItem();
				mi_InsertAfter.Clicked += root.OnInsertAfter;
				mi_InsertAfter.Text = Translate("mi_InsertAfter");
				mi_InsertAfter.SetBinding(Xamarin.Forms.MenuItem.CommandProperty, "MenuItemCommand");
				mi_InsertAfter.SetBinding(Xamarin.Forms.MenuItem.CommandParameterProperty, ".");
				listViewCell.ContextActions.Add(mi_InsertAfter);

				var mi_delete = new Xamarin.Forms.MenuItem();
				// Delete binds no Command, so only the page's OnDelete handler acts on it;
				// IsDestructive gives it the platform's destructive styling.
				mi_delete.Clicked += root.OnDelete;
				mi_delete.SetBinding(Xamarin.Forms.MenuItem.CommandParameterProperty, ".");
				mi_delete.Text = Translate("mi_delete");
				mi_delete.IsDestructive = true;
				listViewCell.ContextActions.Add(mi_delete);

				var mainForm = new StackLayout
				{
					Padding = new Thickness(0, 3),
					Spacing = 0
				};

				var top = new StackLayout { Orientation = StackOrientation.Horizontal };

				var itemNo = new Xamarin.Forms.Label { FontAttributes = FontAttributes.Bold };
				itemNo.SetBinding(Xamarin.Forms.Label.TextProperty, "itemNo");
				Grid.SetRow(itemNo, 0);
				Grid.SetColumn(itemNo, 0);
				itemNo.FontSize = 16;
				itemNo.HorizontalOptions = LayoutOptions.Start;
				itemNo.TextColor = Color.Black;
				top.Children.Add(itemNo);

				var description = new Xamarin.Forms.Label();
				description.SetBinding(Xamarin.Forms.Label.TextProperty, "description");
				Grid.SetColumn(description, 0);
				description.FontSize = 14;
				description.VerticalTextAlignment = TextAlignment.Center;
				description.HorizontalOptions = LayoutOptions.StartAndExpand;
				description.HorizontalTextAlignment = TextAlignment.Start;
				top.Children.Add(description);

				var switchItem = new StackLayout
				{
					HorizontalOptions = LayoutOptions.EndAndExpand,
					VerticalOptions = LayoutOptions.Center
				};
				// The whole switch area is hidden unless the row's isShipAllToggle is true.
				switchItem.SetBinding(VisualElement.IsVisibleProperty, "isShipAllToggle");

				// The switch is shrunk to 0.7 of its size on iOS and to 0.8 on other platforms,
				// within a 50-unit width request.
				var shipSwitch = new Switch
				{
					Scale = Device.RuntimePlatform == Device.iOS ? 0.7 : 0.8,
					WidthRequest = 50
				};
				shipSwitch.SetBinding(Switch.IsToggledProperty, "ShipAll");
				// Toggled is raised whenever IsToggled changes, including when the ShipAll binding
				// pushes a value. So ShipSwitchChange can run when the cell gets its item or
				// ShipAll changes, not only when the user taps.
				shipSwitch.Toggled += root.ShipSwitchChange;
				shipSwitch.SetBinding(Switch.ThumbColorProperty, "ShipAllThumbColor");
				switchItem.Children.Add(shipSwitch);
				top.Children.Add(switchItem);

				var taxStatus = new Xamarin.Forms.Label
				{
					FontAttributes = FontAttributes.Bold,
					HorizontalOptions = LayoutOptions.End,
					TextColor = Color.Black
				};
				taxStatus.SetBinding(Xamarin.Forms.Label.TextProperty, "taxStatus");
				// The tax status label shows only while the bound SYVOBEXPosBasePriceCus value is
				// true.
				taxStatus.SetBinding(VisualElement.IsVisibleProperty, "SYVOBEXPosBasePriceCus");
				top.Children.Add(taxStatus);

				// A small bordered, shadowless badge holding the translated promo caption; it is
				// visible only when UsedPromotionExists is true.
				var usedpromoFrame = new Frame
				{
					CornerRadius = 3f,
					Padding = new Thickness(3, 0),
					Margin = new Thickness(0, 3, 3, 0),
					BorderColor = Color.Black,
					BackgroundColor = Color.Transparent
				};
				Grid.SetColumn(usedpromoFrame, 1);
				usedpromoFrame.SetBinding(VisualElement.IsVisibleProperty, "UsedPromotionExists");
				usedpromoFrame.HasShadow = false;
				usedpromoFrame.HorizontalOptions = LayoutOptions.End;

				var usedpromo = new Xamarin.Forms.Label
				{
					Text = Translate("lbl_promo"),
					TextColor = Color.Black,
					FontSize = 11,
					VerticalTextAlignment = TextAlignment.Center
				};
				usedpromoFrame.Content = usedpromo;
				top.Children.Add(usedpromoFrame);
				mainForm.Children.Add(top);

				var qtyRow = new StackLayout { Orientation = StackOrientation.Horizontal };

				var qtyStack = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					HorizontalOptions = LayoutOptions.StartAndExpand,
					Spacing = 0
				};
				// Quantity and unit are joined with a space in one label, so quantityFMT "3" and
				// uom "EA" show as "3 EA".
				var quantitySpan = new Span();
				quantitySpan.SetBinding(Span.TextProperty, "quantityFMT");
				var uomSpan = new Span();
				uomSpan.SetBinding(Span.TextProperty, "uom");
				// The negative vertical margin pulls the figures closer to the rows above and
				// below.
				var qtyValue = new Xamarin.Forms.Label
				{
					HorizontalTextAlignment = TextAlignment.End,
					TextColor = Color.Black,
					Margin = new Thickness(0, -2),
					FormattedText = new FormattedString { Spans = { quantitySpan, new Span { Text = " " }, uomSpan } }
				};
				qtyStack.Children.Add(qtyValue);
				qtyRow.Children.Add(qtyStack);

				var unitPriceStack = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					Spacing = 0
				};
				var unitPriceSpan = new Span();
				unitPriceSpan.SetBinding(Span.TextProperty, "unitPriceFMT");
				var puomSpan = new Span();
				puomSpan.SetBinding(Span.TextProperty, "puom");
				// Unit price and pricing unit are joined by " / ", for example "12.50 / EA".
				var unitPriceValue = new Xamarin.Forms.Label
				{
					HorizontalTextAlignment = TextAlignment.End,
					TextColor = Color.Black,
					Margin = new Thickness(0, -2),
					FormattedText = new FormattedString { Spans = { unitPriceSpan, new Span { Text = " / " }, puomSpan } }
				};
				unitPriceStack.Children.Add(unitPriceValue);
				qtyRow.Children.Add(unitPriceStack);

				var amountWithoutDiscountStack = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					Spacing = 0
				};
				var amountWithoutDiscount = new Xamarin.Forms.Label();
				amountWithoutDiscount.SetBinding(Xamarin.Forms.Label.TextProperty, "AmountWithoutDiscount");
				amountWithoutDiscount.HorizontalTextAlignment = TextAlignment.End;
				amountWithoutDiscount.TextColor = Color.Black;
				amountWithoutDiscount.Margin = new Thickness(0, -2);
				amountWithoutDiscountStack.Children.Add(amountWithoutDiscount);
				qtyRow.Children.Add(amountWithoutDiscountStack);
				mainForm.Children.Add(qtyRow);

				// The discount row appears only when hasDiscount is true. It shows the translated
				// caption, then the percentage with a literal "%", then the amount with a literal
				// "-". For example, discountFMT "10" and discountAmtFMT "1.25" show as "10%" and
				// "-1.25".
				var discountStack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(0),
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				discountStack.SetBinding(VisualElement.IsVisibleProperty, "hasDiscount");

				var discount = new Xamarin.Forms.Label { Text = Translate("lbl_discount_without_percentage") };
				discountStack.Children.Add(discount);

				var discountSpan = new Span();
				discountSpan.SetBinding(Span.TextProperty, "discountFMT");
				var discountPerSymbol = new Xamarin.Forms.Label
				{
					HorizontalTextAlignment = TextAlignment.Center,
					TextColor = Color.Black,
					Margin = new Thickness(0, 0, 20, 0),
					FormattedText = new FormattedString { Spans = { discountSpan, new Span { Text = "%" } } }
				};
				discountStack.Children.Add(discountPerSymbol);

				var discountAmtSpan = new Span();
				discountAmtSpan.SetBinding(Span.TextProperty, "discountAmtFMT");
				var discountAmt = new Xamarin.Forms.Label
				{
					TextColor = Color.Black,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					FormattedText = new FormattedString { Spans = { new Span { Text = "-" }, discountAmtSpan } }
				};
				discountStack.Children.Add(discountAmt);
				mainForm.Children.Add(discountStack);

				var commentStack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};

				// The comment is hidden when hasComment is false. The bold line amount still sits
				// at the right end, because EndAndExpand pushes it there.
				var comment = new Xamarin.Forms.Label();
				comment.SetBinding(Xamarin.Forms.Label.TextProperty, "comment");
				comment.SetBinding(VisualElement.IsVisibleProperty, "hasComment");
				commentStack.Children.Add(comment);

				var amountValue = new Xamarin.Forms.Label();
				amountValue.SetBinding(Xamarin.Forms.Label.TextProperty, "amountFMT");
				amountValue.FontAttributes = FontAttributes.Bold;
				amountValue.HorizontalTextAlignment = TextAlignment.End;
				amountValue.HorizontalOptions = LayoutOptions.EndAndExpand;
				amountValue.TextColor = Color.Black;
				commentStack.Children.Add(amountValue);
				mainForm.Children.Add(commentStack);

				// The cell's visible content is the stacked rows: header, quantity/price,
				// discount, then comment and total.
				listViewCell.View = mainForm;
				return listViewCell;
			}

			private static string Translate(string key)
			{
				// Runs the XAML TranslateExtension in code with no service provider and casts the
				// result to string. Because the text is fetched once at build time, cells already
				// built keep their captions if the language changes later.
				return (string)new TranslateExtension { Text = key }.ProvideValue(null);
			}
		}
	}
}
