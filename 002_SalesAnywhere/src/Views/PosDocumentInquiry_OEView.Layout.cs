/*
 * Builds the order-entry document inquiry view in code. It lays out a five-row filter grid, a
 * Search and Clear button row, and two list views stacked inside a horizontal ScrollView. Controls
 * are kept in fields so the event handlers and row template loaders can reach them. The shipment
 * number entry and the shipment list start hidden.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
    public partial class PosDocumentInquiry_OEView : StackLayout
    {
        private Entry Order_No;
        /// <summary>
        /// Shares row 0, columns 2 to 4, with Ship_To_Name.
        /// </summary>
        private Entry ShipInv_No;
        private Entry Ship_To_Name;
        private Entry Customer_No;
        private Entry Customer_Name;
        private CheckBox IncludedDateRangeCheckBox;
        private DatePicker DateFrom;
        private DatePicker DateTo;
        private CheckBox IncludeCompletedCheckBox;
        private Label Lbl_IncludedCompleted;
        private SalesAnywhere.Object.MyPicker completePicker;
        private Button Search_Button;
        private SalesAnywhere.Object.CustButton Clear_Button;
        /// <summary>
        /// The 0.9-star second column of the document header, the only header column held in a
        /// field.
        /// </summary>
        private ColumnDefinition OnHoldHeaderWidth;
        private Label orderNoHeader;
        private Label custNoHeader;
        private Label DocHeader;
        private Label custNoHeader_New;
        private ListView Document_List;
        private ListView Document_List_NewForShipInv;

        /// <summary>
        /// The row template loaders get the page and the elements above the template.
        /// </summary>
        private sealed partial class DocumentRowTemplate
        {
            /// <summary>
            /// Holds, in order, the template, its list view, listsStack, scroll and the page.
            /// </summary>
            internal object[] parentValues;
            internal PosDocumentInquiry_OEView root;
        }

        private sealed partial class ShipInvRowTemplate
        {
            internal object[] parentValues;
            internal PosDocumentInquiry_OEView root;
        }

        /// <summary>
        /// Builds the layout in code. Field names must match those the two row template loaders
        /// and event handlers expect.
        /// </summary>
        private void InitializeComponent()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.Start;
            Padding = new Thickness(10, 5);
            BackgroundColor = Color.White;

            // Filter area
            var filterGrid = new Grid();
            for (int row = 0; row < 5; row++)
            {
                filterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Order_No = new Entry { Placeholder = Translate("lbl_orderNo") };
            Grid.SetRow(Order_No, 0);
            Grid.SetColumn(Order_No, 0);
            Grid.SetColumnSpan(Order_No, 2);
            filterGrid.Children.Add(Order_No);

            ShipInv_No = new Entry { Placeholder = Translate("lbl_ShipmentNo") };
            Grid.SetRow(ShipInv_No, 0);
            Grid.SetColumn(ShipInv_No, 2);
            Grid.SetColumnSpan(ShipInv_No, 3);
            ShipInv_No.IsVisible = false;
            filterGrid.Children.Add(ShipInv_No);

            Ship_To_Name = new Entry { Placeholder = Translate("lbl_STName") };
            Grid.SetRow(Ship_To_Name, 0);
            Grid.SetColumn(Ship_To_Name, 2);
            Grid.SetColumnSpan(Ship_To_Name, 3);
            filterGrid.Children.Add(Ship_To_Name);

            Customer_No = new Entry { Placeholder = Translate("lbl_custNo") };
            Grid.SetRow(Customer_No, 1);
            Grid.SetColumn(Customer_No, 0);
            Grid.SetColumnSpan(Customer_No, 2);
            filterGrid.Children.Add(Customer_No);

            Customer_Name = new Entry { Placeholder = Translate("lbl_custName") };
            Grid.SetRow(Customer_Name, 1);
            Grid.SetColumn(Customer_Name, 2);
            Grid.SetColumnSpan(Customer_Name, 3);
            filterGrid.Children.Add(Customer_Name);

            var fromLabel = new Label
            {
                Text = Translate("lbl_from"),
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(fromLabel, 2);
            Grid.SetColumn(fromLabel, 0);
            filterGrid.Children.Add(fromLabel);

            var toLabel = new Label
            {
                Text = Translate("lbl_to"),
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(toLabel, 2);
            Grid.SetColumn(toLabel, 2);
            filterGrid.Children.Add(toLabel);

            DateFrom = new DatePicker();
            Grid.SetRow(DateFrom, 2);
            Grid.SetColumn(DateFrom, 1);
            DateFrom.DateSelected += DateFrom_DateSelected;
            DateFrom.Margin = DatePickerMargin();
            filterGrid.Children.Add(DateFrom);

            DateTo = new DatePicker();
            Grid.SetRow(DateTo, 2);
            Grid.SetColumn(DateTo, 3);
            DateTo.DateSelected += DateTo_DateSelected;
            DateTo.Margin = DatePickerMargin();
            filterGrid.Children.Add(DateTo);

            IncludedDateRangeCheckBox = new CheckBox();
            Grid.SetRow(IncludedDateRangeCheckBox, 2);
            Grid.SetColumn(IncludedDateRangeCheckBox, 4);
            IncludedDateRangeCheckBox.CheckedChanged += DateRangeChecked;
            IncludedDateRangeCheckBox.IsChecked = true;
            IncludedDateRangeCheckBox.HorizontalOptions = LayoutOptions.EndAndExpand;
            IncludedDateRangeCheckBox.Color = Color.FromRgb(86, 129, 186);
            filterGrid.Children.Add(IncludedDateRangeCheckBox);

            completePicker = new SalesAnywhere.Object.MyPicker();
            Grid.SetRow(completePicker, 3);
            Grid.SetColumn(completePicker, 0);
            Grid.SetColumnSpan(completePicker, 2);
            completePicker.SelectedIndexChanged += DocTypeChanged;
            filterGrid.Children.Add(completePicker);

            Lbl_IncludedCompleted = new Label
            {
                Text = Translate("lbl_IncludedCompleted"),
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(Lbl_IncludedCompleted, 3);
            Grid.SetColumn(Lbl_IncludedCompleted, 3);
            filterGrid.Children.Add(Lbl_IncludedCompleted);

            IncludeCompletedCheckBox = new CheckBox
            {
                IsChecked = false,
                IsEnabled = false,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(IncludeCompletedCheckBox, 3);
            Grid.SetColumn(IncludeCompletedCheckBox, 4);
            filterGrid.Children.Add(IncludeCompletedCheckBox);

            Children.Add(filterGrid);

            // Buttons
            var buttonStack = new StackLayout { Orientation = StackOrientation.Horizontal };

            Search_Button = new Button { Text = Translate("btn_search") };
            Search_Button.Clicked += SearchButtonClicked;
            Search_Button.HorizontalOptions = LayoutOptions.FillAndExpand;
            buttonStack.Children.Add(Search_Button);

            Clear_Button = new SalesAnywhere.Object.CustButton { Text = Translate("btn_clear") };
            Clear_Button.Clicked += ClearButtonClicked;
            Clear_Button.HorizontalOptions = LayoutOptions.End;
            Clear_Button.WidthRequest = 100;
            buttonStack.Children.Add(Clear_Button);

            Children.Add(buttonStack);

            // Result lists
            var scroll = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Padding = new Thickness(0)
            };
            scroll.Margin = Device.RuntimePlatform == Device.UWP ? new Thickness(0) : new Thickness(-10, 0);

            var listsStack = new StackLayout();

            Document_List = new ListView();
            Document_List.ItemSelected += DocumentIsChosen;
            Document_List.HasUnevenRows = true;
            Document_List.VerticalScrollBarVisibility = ScrollBarVisibility.Never;

            var documentHeader = new Grid
            {
                BackgroundColor = Color.FromRgb(224, 224, 224),
                ColumnSpacing = 3,
                Padding = new Thickness(3)
            };
            OnHoldHeaderWidth = new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) };
            documentHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            documentHeader.ColumnDefinitions.Add(OnHoldHeaderWidth);
            documentHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            documentHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            documentHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            documentHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            documentHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            documentHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            documentHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            documentHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

            orderNoHeader = HeaderLabel("lbl_orderNo", 0);
            documentHeader.Children.Add(orderNoHeader);
            var onHoldHeader = HeaderLabel("lbl_onHold", 1, 10, 0);
            onHoldHeader.VerticalTextAlignment = TextAlignment.Center;
            documentHeader.Children.Add(onHoldHeader);
            custNoHeader = HeaderLabel("lbl_custNo", 2);
            documentHeader.Children.Add(custNoHeader);
            documentHeader.Children.Add(HeaderLabel("lbl_custName", 3));
            documentHeader.Children.Add(HeaderLabel("lbl_poNo", 4));
            documentHeader.Children.Add(HeaderLabel("lbl_STName", 5));
            documentHeader.Children.Add(HeaderLabel("lbl_docs", 6));
            var taxHeader = HeaderLabel("lbl_tax", 7);
            taxHeader.HorizontalTextAlignment = TextAlignment.Center;
            documentHeader.Children.Add(taxHeader);
            var totalHeader = HeaderLabel("lbl_total", 8);
            totalHeader.HorizontalTextAlignment = TextAlignment.Center;
            documentHeader.Children.Add(totalHeader);
            documentHeader.Children.Add(HeaderLabel("lbl_enteredBy", 9));

            Document_List.Header = documentHeader;

            var documentTemplate = new DataTemplate();
            var documentTemplateLoader = new DocumentRowTemplate();
            documentTemplateLoader.parentValues = new object[] { documentTemplate, Document_List, listsStack, scroll, this };
            documentTemplateLoader.root = this;
            ((IDataTemplate)documentTemplate).LoadTemplate = documentTemplateLoader.LoadDataTemplate;
            Document_List.ItemTemplate = documentTemplate;
            listsStack.Children.Add(Document_List);

            Document_List_NewForShipInv = new ListView();
            Document_List_NewForShipInv.ItemSelected += DocumentIsChosen;
            Document_List_NewForShipInv.HasUnevenRows = true;
            Document_List_NewForShipInv.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
            Document_List_NewForShipInv.IsVisible = false;

            var shipInvHeader = new Grid
            {
                BackgroundColor = Color.FromRgb(224, 224, 224),
                ColumnSpacing = 3,
                Padding = new Thickness(3)
            };
            shipInvHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) });
            shipInvHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            shipInvHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            shipInvHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            shipInvHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            shipInvHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            shipInvHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            shipInvHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

            DocHeader = HeaderLabel("lbl_ShipmentNo", 0);
            shipInvHeader.Children.Add(DocHeader);
            shipInvHeader.Children.Add(HeaderLabel("lbl_orderNo", 1));
            custNoHeader_New = HeaderLabel("lbl_custNo", 2);
            shipInvHeader.Children.Add(custNoHeader_New);
            shipInvHeader.Children.Add(HeaderLabel("lbl_custName", 3));
            shipInvHeader.Children.Add(HeaderLabel("lbl_STName", 4));
            var shipInvTaxHeader = HeaderLabel("lbl_tax", 5);
            shipInvTaxHeader.HorizontalTextAlignment = TextAlignment.Center;
            shipInvHeader.Children.Add(shipInvTaxHeader);
            var shipInvTotalHeader = HeaderLabel("lbl_total", 6);
            shipInvTotalHeader.HorizontalTextAlignment = TextAlignment.Center;
            shipInvHeader.Children.Add(shipInvTotalHeader);
            shipInvHeader.Children.Add(HeaderLabel("lbl_enteredBy", 7));

            Document_List_NewForShipInv.Header = shipInvHeader;

            var shipInvTemplate = new DataTemplate();
            var shipInvTemplateLoader = new ShipInvRowTemplate();
            shipInvTemplateLoader.parentValues = new object[] { shipInvTemplate, Document_List_NewForShipInv, listsStack, scroll, this };
            shipInvTemplateLoader.root = this;
            ((IDataTemplate)shipInvTemplate).LoadTemplate = shipInvTemplateLoader.LoadDataTemplate;
            Document_List_NewForShipInv.ItemTemplate = shipInvTemplate;
            listsStack.Children.Add(Document_List_NewForShipInv);

            scroll.Content = listsStack;
            Children.Add(scroll);
        }

        /// <summary>
        /// Resolves a translation key with TranslateExtension.ProvideValue, passing no service
        /// provider.
        /// </summary>
        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static Thickness DatePickerMargin()
        {
            // On Android the date pickers are pulled up 14 units, and other platforms get no
            // margin.
            return Device.RuntimePlatform == Device.Android ? new Thickness(0, -14, 0, 0) : new Thickness(0);
        }

        /// <summary>
        /// Font size defaults to 12 and padding to 3, while the on-hold header passes 10 and 0.
        /// </summary>
        private static Label HeaderLabel(string key, int column, double fontSize = 12, double padding = 3)
        {
            var label = new Label
            {
                Text = Translate(key),
                TextColor = Color.Black,
                BackgroundColor = Color.FromRgb(252, 252, 252),
                Padding = new Thickness(padding),
                FontSize = fontSize
            };
            Grid.SetColumn(label, column);
            return label;
        }
    }
}
