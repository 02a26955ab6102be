/*
 * Builds the sales history search screen in code. It lays out a four-row grid of search inputs:
 * customer, item, invoice date range, sort order and the action buttons. Below that sits a
 * horizontally scrollable results area with a fixed header row, a ListView and a no-results label,
 * both of which start hidden. InitializeComponent must run before any handler or field is used,
 * because it creates every control field and subscribes the handlers defined elsewhere in the
 * class.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesHistoryView : RelativeLayout
    {
        #region Layout

        private SalesHistoryView MainLayout;
        private Entry CustomerId;
        private Entry CustomerName;
        private Entry ItemNo;
        private Entry ItemDesc;
        private CheckBox InvDateFrom;
        private DatePicker InvDateFromPicker;
        private CheckBox InvDateTo;
        private DatePicker InvDateToPicker;
        private Picker OrderByPicker;
        private CheckBox DescendingCheckBox;
        private Button SearchButton;
        private Button ClearButton;
        private Button PrintButton;
        private ListView Result;
        private Label noResults;

        /// <summary>
        /// Header cells use this near-white colour over the grey header grid, so the 3-unit column
        /// spacing and padding show as grey borders between cells.
        /// </summary>
        private static readonly Color HeaderCellColor = Color.FromRgb(252, 252, 252);

        /// <summary>
        /// The page stack is pinned at (0,0) and sized to the parent's width and height through
        /// parent-relative constraints.
        /// </summary>
        private void InitializeComponent()
        {
            MainLayout = this;
            Margin = new Thickness(15, 15, 15, 0);
            WidthRequest = 1500;
            HorizontalOptions = LayoutOptions.Center;

            var pageLayout = new StackLayout();

            // search criteria
            var searchGrid = new Grid
            {
                ColumnSpacing = 20,
                RowSpacing = 4,
                Margin = new Thickness(0, 0, 0, 15)
            };
            for (int row = 0; row < 4; row++)
                searchGrid.RowDefinitions.Add(new RowDefinition { Height = 35 });

            CustomerId = CreateSearchEntry("lbl_custId");
            CustomerId.Completed += CustomerId_Completed;
            CustomerId.TextChanged += CustomerId_TextChanged;
            CustomerId.Unfocused += CustomerId_Unfocused;
            AddSearchCell(searchGrid, 0, 0, CustomerId);

            CustomerName = CreateSearchEntry("lbl_custName");
            CustomerName.Completed += CustomerName_Completed;
            CustomerName.TextChanged += CustomerName_TextChanged;
            CustomerName.Unfocused += CustomerName_Unfocused;
            AddSearchCell(searchGrid, 0, 1, CustomerName);

            ItemNo = CreateSearchEntry("lbl_itemNo");
            ItemNo.Completed += ItemNo_Completed;
            ItemNo.TextChanged += ItemNo_TextChanged;
            ItemNo.Unfocused += ItemNo_Unfocused;
            AddSearchCell(searchGrid, 1, 0, ItemNo);

            ItemDesc = CreateSearchEntry("lbl_itemDesc");
            ItemDesc.Completed += ItemDesc_Completed;
            ItemDesc.TextChanged += ItemDesc_TextChanged;
            ItemDesc.Unfocused += ItemDesc_Unfocused;
            AddSearchCell(searchGrid, 1, 1, ItemDesc);

            InvDateFrom = CreateCheckBox();
            InvDateFromPicker = new DatePicker { Margin = InputMargin() };
            AddSearchCell(searchGrid, 2, 0, InvDateFrom, CreateCenteredLabel("lbl_invDateFrom"), InvDateFromPicker);

            InvDateTo = CreateCheckBox();
            InvDateToPicker = new DatePicker { Margin = InputMargin() };
            AddSearchCell(searchGrid, 2, 1, InvDateTo, CreateCenteredLabel("lbl_invDateTo"), InvDateToPicker);

            OrderByPicker = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = InputMargin()
            };
            DescendingCheckBox = CreateCheckBox();
            AddSearchCell(searchGrid, 3, 0, CreateCenteredLabel("lbl_orderBy"), OrderByPicker, DescendingCheckBox, CreateCenteredLabel("lbl_Descending"));

            SearchButton = CreateButton("btn_search", 0);
            SearchButton.Clicked += SearchButton_Clicked;
            ClearButton = CreateButton("btn_clear", 1);
            ClearButton.Clicked += ClearButton_Clicked;
            PrintButton = CreateButton("btn_print", 2);
            PrintButton.Clicked += PrintButton_Clicked;
            AddSearchCell(searchGrid, 3, 1, SearchButton, ClearButton, PrintButton);

            pageLayout.Children.Add(searchGrid);

            // results
            var resultsLayout = new StackLayout { Spacing = 0 };

            var headerGrid = new Grid
            {
                BackgroundColor = Color.FromRgb(224, 224, 224),
                ColumnSpacing = 3,
                Padding = new Thickness(3),
                WidthRequest = 800
            };
            foreach (var width in new[] { 36, 15, 30, 16, 45, 18, 13, 12, 13, 12, 21 })
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width, GridUnitType.Star) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = 34 });

            var customerHeader = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                BackgroundColor = HeaderCellColor,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            customerHeader.Children.Add(new Label
            {
                Text = Translate("lbl_custId"),
                TextColor = Color.Black,
                FontSize = 12,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand
            });
            customerHeader.Children.Add(new Label
            {
                Text = Translate("lbl_custName"),
                TextColor = Color.Black,
                FontSize = 12,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand
            });
            headerGrid.Children.Add(customerHeader, 0, 0);

            string[] headerKeys =
            {
                "lbl_date", "lbl_DocNo", "lbl_primarySalesperson", "lbl_itemNo", "lbl_location",
                "lbl_qtyInvoiced", "lbl_qtyReturned", "lbl_uom", "lbl_cusCur", "lbl_amount"
            };
            for (int i = 0; i < headerKeys.Length; i++)
            {
                headerGrid.Children.Add(new Label
                {
                    Text = Translate(headerKeys[i]),
                    TextColor = Color.Black,
                    BackgroundColor = HeaderCellColor,
                    Padding = new Thickness(3),
                    FontSize = 12,
                    VerticalTextAlignment = TextAlignment.Center
                }, i + 1, 0);
            }
            resultsLayout.Children.Add(headerGrid);

            Result = new ListView
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.Fill,
                ItemTemplate = new DataTemplate(CreateSalesHistoryCell)
            };
            Result.ItemAppearing += Result_ItemAppearing;
            resultsLayout.Children.Add(Result);

            noResults = new Label
            {
                Text = Translate("msg_noResultsToShow"),
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            resultsLayout.Children.Add(noResults);

            var resultsScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Always,
                WidthRequest = 800,
                Content = resultsLayout
            };
            pageLayout.Children.Add(resultsScroll);

            Children.Add(pageLayout,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));
        }

        /// <summary>
        /// Calls the translation markup extension directly from code with no service provider and
        /// casts what it returns to string.
        /// </summary>
        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        /// <summary>
        /// On Android this returns the first value, otherwise the second; for example, InputMargin
        /// gives Android inputs a vertical margin of -5.
        /// </summary>
        private static Thickness PlatformMargin(Thickness android, Thickness other)
        {
            return Device.RuntimePlatform == Device.Android ? android : other;
        }

        private static Thickness InputMargin()
        {
            return PlatformMargin(new Thickness(0, -5), new Thickness(0));
        }

        private static Entry CreateSearchEntry(string placeholderKey)
        {
            return new Entry
            {
                Placeholder = Translate(placeholderKey),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = InputMargin()
            };
        }

        private static CheckBox CreateCheckBox()
        {
            return new CheckBox
            {
                Color = Color.Black,
                Margin = PlatformMargin(new Thickness(-5, 0, -10, 0), new Thickness(0, 0, -15, 0))
            };
        }

        private static Label CreateCenteredLabel(string textKey)
        {
            return new Label
            {
                Text = Translate(textKey),
                VerticalTextAlignment = TextAlignment.Center
            };
        }

        private static Button CreateButton(string textKey, int column)
        {
            var button = new Button
            {
                Padding = new Thickness(0),
                Text = Translate(textKey),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(button, column);
            return button;
        }

        /// <summary>
        /// Grid.Children.Add takes the column before the row, so (row 2, column 1) places the cell
        /// in the third row, second column.
        /// </summary>
        private static void AddSearchCell(Grid grid, int row, int column, params View[] children)
        {
            var cell = new StackLayout { Orientation = StackOrientation.Horizontal };
            foreach (var child in children)
                cell.Children.Add(child);
            grid.Children.Add(cell, column, row);
        }

        #endregion
    }

}
