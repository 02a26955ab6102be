/*
 * Builds the item search page in code, with search entries, sort picker, buttons and three lists
 * whose visibility is toggled elsewhere, labelling everything through translation keys.
 */
using System.Runtime.CompilerServices;
using MonkeyCache.FileStore;
using SalesAnywhere.Object;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Xml.Serialization;
using FFImageLoading.Forms;
using DLToolkit.Forms.Controls;
using System.Reflection.Emit;
using Xamarin.Essentials;

namespace SalesAnywhere.Views.OE
{
	public partial class SearchItem : CustContentPage
	{
		/// <summary>
		/// The flow list takes its items, tap command and last tapped item from bindings, so the
		/// page's binding context must expose those property names.
		/// </summary>
		void InitializeComponent()
		{
			Title = TranslateText("title_items");

			changeView = new ToolbarItem
			{
				Icon = "ChangeView.png",
				Order = ToolbarItemOrder.Primary,
				Text = TranslateText("lblChangeView")
			};
			changeView.Clicked += changeView_Clicked;
			ToolbarItems.Add(changeView);

			var rootLayout = new StackLayout
			{
				Padding = new Thickness(6, 6, 6, 0),
				WidthRequest = 800,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			var searchGrid = new Grid { RowSpacing = 4 };
			searchGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(42) });
			searchGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(42) });
			searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
			searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });

			ItemNo = new Entry
			{
				Placeholder = TranslateText("lbl_itemNo"),
				ReturnType = ReturnType.Search
			};
			Grid.SetRow(ItemNo, 0);
			Grid.SetColumn(ItemNo, 0);
			searchGrid.Children.Add(ItemNo);

			ItemDes = new Entry
			{
				Placeholder = TranslateText("lbl_itemDesc"),
				ReturnType = ReturnType.Search
			};
			Grid.SetRow(ItemDes, 1);
			Grid.SetColumn(ItemDes, 0);
			searchGrid.Children.Add(ItemDes);

			ItemType = new Button
			{
				Text = TranslateText("lbl_miscellaneousCharge"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(5, 0),
				HeightRequest = 40
			};
			ItemType.Clicked += ItemType_Clicked;
			Grid.SetRow(ItemType, 0);
			Grid.SetColumn(ItemType, 1);
			searchGrid.Children.Add(ItemType);

			var sortLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Spacing = 0
			};
			Grid.SetRow(sortLayout, 1);
			Grid.SetColumn(sortLayout, 1);

			var sortLabel = new Xamarin.Forms.Label
			{
				Text = TranslateText("lbl_sortby"),
				VerticalTextAlignment = TextAlignment.Start,
				VerticalOptions = LayoutOptions.Start,
				Padding = new Thickness(3, 0),
				Margin = new Thickness(0, -2),
				FontSize = 12
			};
			sortLayout.Children.Add(sortLabel);

			Picker_sort = new MyPicker
			{
				Margin = new Thickness(0, -20, 0, 0),
				VerticalOptions = LayoutOptions.EndAndExpand,
				FontSize = 15
			};
			Grid.SetRow(Picker_sort, 1);
			Grid.SetColumn(Picker_sort, 1);
			if (Device.RuntimePlatform == Device.UWP || Device.RuntimePlatform == Device.iOS)
				Picker_sort.HeightRequest = 30;
			sortLayout.Children.Add(Picker_sort);

			searchGrid.Children.Add(sortLayout);
			rootLayout.Children.Add(searchGrid);

			var buttonLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

			SearchButton = new Button
			{
				Text = TranslateText("btn_search"),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			SearchButton.Clicked += Search_Button_Clicked;
			buttonLayout.Children.Add(SearchButton);

			var clearButton = new CustButton
			{
				Text = TranslateText("btn_clear"),
				HorizontalOptions = LayoutOptions.End,
				WidthRequest = 100
			};
			clearButton.Clicked += Clear_Button_Clicked;
			buttonLayout.Children.Add(clearButton);

			rootLayout.Children.Add(buttonLayout);

			Item_Listview = new ListView
			{
				HasUnevenRows = true,
				ItemTemplate = new DataTemplate(LoadItemTemplate)
			};
			Item_Listview.ItemSelected += Item_Listview_ItemSelected;
			rootLayout.Children.Add(Item_Listview);

			Item_Listview_Layout = new FlowListView
			{
				FlowColumnCount = 2,
				SeparatorVisibility = SeparatorVisibility.None,
				HasUnevenRows = true,
				IsVisible = false,
				FlowColumnTemplate = new DataTemplate(LoadItemLayoutTemplate)
			};
			Item_Listview_Layout.SetBinding(FlowListView.FlowItemTappedCommandProperty, "ItemTappedCommand");
			Item_Listview_Layout.SetBinding(FlowListView.FlowLastTappedItemProperty, "LastTappedItem");
			Item_Listview_Layout.SetBinding(FlowListView.FlowItemsSourceProperty, "canBeSelectedList");
			Item_Listview_Layout.SizeChanged += Item_Listview_Layout_SizeChanged;
			rootLayout.Children.Add(Item_Listview_Layout);

			Misc_Listview = new ListView
			{
				HasUnevenRows = true,
				IsVisible = false,
				ItemTemplate = new DataTemplate(LoadMiscTemplate)
			};
			rootLayout.Children.Add(Misc_Listview);

			MutiSelectButton = new CustButton
			{
				Text = TranslateText("btn_FinishSel"),
				Margin = new Thickness(10, 0, 10, 10)
			};
			MutiSelectButton.Clicked += MutiSelected_Button_Clicked;
			rootLayout.Children.Add(MutiSelectButton);

			Content = rootLayout;
		}

		string TranslateText(string key)
		{
			// Passes null as the service provider, so the key is resolved without any XAML
			// context.
			return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
		}
	}
}
