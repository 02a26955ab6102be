/*
 * Builds the sale page's whole interface in code: toolbar scan and add items, a customer header,
 * then a phone layout and a tablet layout that hold matching labels, item lists and buttons. Only
 * the phone layout starts visible. Totals rows come from CreateTotalRow, and customer-name labels
 * share one tap handler through AddTapHandler.
 */
using SalesAnywhere.Object;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;
using SalesAnywhere.Views;
using ZXing.Net.Mobile.Forms;
using ZXing;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Extensions;

namespace SalesAnywhere.Views.AR
{
	public partial class SalesPage_AR : CustContentPage
	{
		private ToolbarItem cameraButton;
		private ToolbarItem addItemButton;
		private Label CustomerName;
		private Label CustomerCurrency;

		private StackLayout Phone_Layout;
		private Label DocNo_phone;
		private Label CustomerName_phone;
		private Label CustomerCurrency_phone;
		private ListView SaleItemList_phone;
		private BoxView boxLine;
		private Label Total_Qty_phone;
		private Label Sub_Total_phone;
		private Label Tax_phone;
		private Label Total_phone;
		private Label Balance_phone;
		private Grid ButtonGrid;
		private Button PostButton;
		private Button ViewButton;
		private Button ShareButton;
		private Button PaymentButton;
		private Button VoidButton;
		private Button PrintButton;

		/// <summary>
		/// Starts hidden; a 7:3 star grid puts the item list left and totals right.
		/// </summary>
		private StackLayout Tablet_Layout;
		private Label Total_Qty_tablet;
		private Label Sub_Total_tablet;
		private Label Tax_tablet;
		private Label Total_tablet;
		private Label Balance_tablet;
		private Label DocNo_tablet;
		private Label CustomerName_tablet;
		private Label CustomerCurrency_tablet;
		private ListView SaleItemList_tablet;
		private Grid Tablet_ButtonGrid;
		private Button Tablet_PostButton;
		private Button Tablet_ViewButton;
		private Button Tablet_ShareButton;
		private Button Tablet_PaymentButton;
		private Button Tablet_VoidButton;
		private Button Tablet_PrintButton;

		private void InitializeComponent()
		{
			Title = TranslateText("sale_picker_o");
			SetValue(CustContentPage.EnableBackButtonOverrideProperty, true);

			cameraButton = new ToolbarItem
			{
				Icon = "Camera.png",
				Order = ToolbarItemOrder.Primary,
				Text = TranslateText("btn_scan")
			};
			cameraButton.Clicked += CameraItemButtonClicked;
			ToolbarItems.Add(cameraButton);

			addItemButton = new ToolbarItem
			{
				Icon = "Plus.png",
				Order = ToolbarItemOrder.Primary,
				Text = TranslateText("btn_add")
			};
			addItemButton.Clicked += AddItemButtonClicked;
			ToolbarItems.Add(addItemButton);

			var pageLayout = new StackLayout { Padding = new Thickness(10) };

			// Customer header
			CustomerName = new Label
			{
				FontSize = 17,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				TextColor = Color.Black,
				FontAttributes = FontAttributes.Bold
			};
			AddTapHandler(CustomerName);
			CustomerCurrency = new Label { HorizontalOptions = LayoutOptions.End };
			var customerHeader = new StackLayout { Orientation = StackOrientation.Horizontal };
			customerHeader.Children.Add(CustomerName);
			customerHeader.Children.Add(CustomerCurrency);
			pageLayout.Children.Add(customerHeader);

			// Phone layout
			Phone_Layout = new StackLayout { IsVisible = true };
			var phoneContent = new StackLayout();

			DocNo_phone = new Label { IsVisible = false };
			phoneContent.Children.Add(DocNo_phone);

			CustomerName_phone = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.Green
			};
			AddTapHandler(CustomerName_phone);
			CustomerCurrency_phone = new Label { HorizontalOptions = LayoutOptions.End };
			var phoneCustomerRow = new StackLayout { Orientation = StackOrientation.Horizontal };
			phoneCustomerRow.Children.Add(CustomerName_phone);
			phoneCustomerRow.Children.Add(CustomerCurrency_phone);
			phoneContent.Children.Add(phoneCustomerRow);

			SaleItemList_phone = new ListView { HasUnevenRows = true };
			SaleItemList_phone.ItemTemplate = new DataTemplate(new PhoneSaleItemTemplate { root = this }.LoadDataTemplate);
			phoneContent.Children.Add(SaleItemList_phone);

			boxLine = new BoxView
			{
				HeightRequest = 1,
				Color = Color.Gray,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, -4, 0, 2)
			};
			phoneContent.Children.Add(boxLine);

			Total_Qty_phone = new Label { HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.End };
			phoneContent.Children.Add(CreateTotalRow("lbl_totalQty", Total_Qty_phone));
			Sub_Total_phone = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.End };
			phoneContent.Children.Add(CreateTotalRow("lbl_subTotal", Sub_Total_phone));
			Tax_phone = new Label { HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.End };
			phoneContent.Children.Add(CreateTotalRow("lbl_tax", Tax_phone));
			Total_phone = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.End };
			phoneContent.Children.Add(CreateTotalRow("lbl_total", Total_phone));
			Balance_phone = new Label { HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.End };
			phoneContent.Children.Add(CreateTotalRow("lbl_balance", Balance_phone));

			ButtonGrid = new Grid();
			ButtonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			ButtonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			ButtonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			ButtonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			ButtonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			PostButton = new Button { Text = TranslateText("btn_post") };
			PostButton.Clicked += PostButtonClicked;
			ButtonGrid.Children.Add(PostButton, 0, 0);

			ViewButton = new Button { Text = TranslateText("btn_view") };
			ViewButton.Clicked += ViewButtonClicked;
			ButtonGrid.Children.Add(ViewButton, 1, 0);

			ShareButton = new Button { Text = TranslateText("btn_share") };
			ShareButton.Clicked += ShareButtonClicked;
			ButtonGrid.Children.Add(ShareButton, 2, 0);

			PaymentButton = new Button { Text = TranslateText("btn_payment") };
			PaymentButton.Clicked += PaymentButtonClicked;
			ButtonGrid.Children.Add(PaymentButton, 0, 1);

			VoidButton = new Button { Text = TranslateText("btn_void") };
			VoidButton.Clicked += VoidButton_Clicked;
			ButtonGrid.Children.Add(VoidButton, 1, 1);

			PrintButton = new Button { Text = TranslateText("btn_print"), IsVisible = false };
			ButtonGrid.Children.Add(PrintButton, 2, 1);

			phoneContent.Children.Add(ButtonGrid);
			Phone_Layout.Children.Add(phoneContent);
			pageLayout.Children.Add(Phone_Layout);

			// Tablet layout
			Tablet_Layout = new StackLayout { IsVisible = false, Padding = new Thickness(0) };
			var tabletGrid = new Grid();
			tabletGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			tabletGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });
			tabletGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

			var tabletTotals = new StackLayout();
			Total_Qty_tablet = new Label { HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.End };
			tabletTotals.Children.Add(CreateTotalRow("lbl_totalQty", Total_Qty_tablet));
			Sub_Total_tablet = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.End };
			tabletTotals.Children.Add(CreateTotalRow("lbl_subTotal", Sub_Total_tablet));
			Tax_tablet = new Label { HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.End };
			tabletTotals.Children.Add(CreateTotalRow("lbl_tax", Tax_tablet));
			Total_tablet = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.End };
			tabletTotals.Children.Add(CreateTotalRow("lbl_total", Total_tablet));
			Balance_tablet = new Label { HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.End };
			tabletTotals.Children.Add(CreateTotalRow("lbl_balance", Balance_tablet));
			tabletGrid.Children.Add(tabletTotals, 1, 0);

			var tabletContent = new StackLayout { Padding = new Thickness(0) };

			DocNo_tablet = new Label { IsVisible = false };
			tabletContent.Children.Add(DocNo_tablet);

			CustomerName_tablet = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.Green
			};
			AddTapHandler(CustomerName_tablet);
			CustomerCurrency_tablet = new Label { HorizontalOptions = LayoutOptions.End, TextColor = Color.Green };
			var tabletCustomerRow = new StackLayout { Orientation = StackOrientation.Horizontal };
			tabletCustomerRow.Children.Add(CustomerName_tablet);
			tabletCustomerRow.Children.Add(CustomerCurrency_tablet);
			tabletContent.Children.Add(tabletCustomerRow);

			SaleItemList_tablet = new ListView { HasUnevenRows = true, Footer = "" };
			SaleItemList_tablet.ItemTemplate = new DataTemplate(new TabletSaleItemTemplate { root = this }.LoadDataTemplate);
			tabletContent.Children.Add(SaleItemList_tablet);

			Tablet_ButtonGrid = new Grid { IsVisible = false };
			Tablet_ButtonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			for (int column = 0; column < 6; column++)
			{
				Tablet_ButtonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			}

			Tablet_PostButton = new Button { Text = TranslateText("btn_post") };
			Tablet_ButtonGrid.Children.Add(Tablet_PostButton, 0, 0);
			Tablet_ViewButton = new Button { Text = TranslateText("btn_view") };
			Tablet_ButtonGrid.Children.Add(Tablet_ViewButton, 1, 0);
			Tablet_ShareButton = new Button { Text = TranslateText("btn_share") };
			Tablet_ButtonGrid.Children.Add(Tablet_ShareButton, 2, 0);
			Tablet_PaymentButton = new Button { Text = TranslateText("btn_payment") };
			Tablet_ButtonGrid.Children.Add(Tablet_PaymentButton, 3, 0);
			Tablet_VoidButton = new Button { Text = TranslateText("btn_void") };
			Tablet_ButtonGrid.Children.Add(Tablet_VoidButton, 4, 0);
			Tablet_PrintButton = new Button { Text = TranslateText("btn_print"), IsVisible = false };
			Tablet_ButtonGrid.Children.Add(Tablet_PrintButton, 5, 0);

			tabletContent.Children.Add(Tablet_ButtonGrid);
			tabletGrid.Children.Add(tabletContent, 0, 0);
			Tablet_Layout.Children.Add(tabletGrid);
			pageLayout.Children.Add(Tablet_Layout);

			Content = pageLayout;
		}

		/// <summary>
		/// Pairs a translated caption, which expands to push right, with the caller's value label,
		/// so the caller keeps the label to update its text.
		/// </summary>
		private StackLayout CreateTotalRow(string captionKey, Label valueLabel)
		{
			var row = new StackLayout { Orientation = StackOrientation.Horizontal };
			row.Children.Add(new Label
			{
				Text = TranslateText(captionKey),
				HorizontalOptions = LayoutOptions.StartAndExpand
			});
			row.Children.Add(valueLabel);
			return row;
		}

		/// <summary>
		/// Makes a new recognizer per view, so all three customer-name labels raise the same
		/// handler.
		/// </summary>
		private void AddTapHandler(View view)
		{
			var tap = new TapGestureRecognizer();
			tap.Tapped += TapGestureRecognizer_Tapped;
			view.GestureRecognizers.Add(tap);
		}

		/// <summary>
		/// ProvideValue gets a null service provider, since no XAML context exists here.
		/// </summary>
		private static string TranslateText(string key)
		{
			return (string)new TranslateExtension { Text = key }.ProvideValue(null);
		}
	}
}
