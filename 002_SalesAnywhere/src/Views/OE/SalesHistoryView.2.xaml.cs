using Newtonsoft.Json.Linq;
using SalesAnywhere.Custom;
using SalesAnywhere.Helpers;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SalesAnywhere.Custom.PopUp_Print;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesHistoryView : RelativeLayout
    {
        public SalesHistoryView()
        {
            InitializeComponent();
            noResults.IsVisible = false;

            // HistData starts as an empty object rather than null, before any search has run.
            HistData = new WebApi.ProOE.SalesHistory();
        }

        public WebApi.ProOE.SalesHistory HistData { get; set; }

        public void Print()
        {
            // ItemsSource is null before the first successful search and after Clear. In that case
            // a warning is shown and nothing is printed.
            if (Result.ItemsSource != null)
            {
                List<PrintData> printData = new List<PrintData>();
                try
                {
                    foreach (var item in Result.ItemsSource)
                    {
                        // Every item in the list is cast to WebApi.SalesHistory, so a different
                        // item type ends up in the catch below.
                        WebApi.SalesHistory n = (WebApi.SalesHistory)item;
                        PrintData d = new PrintData();
                        d.custSeq = n.CustSeq;
                        d.documentNo = n.DocumentNo;
                        d.itemNo = n.ItemNo;
                        d.primarySalespersonId = n.PrimarySalespersonID;
                        d.invoiceDate = n.InvoiceDate;
                        d.currencyCode = n.CurrencyCode;
                        d.beforeTrxAmt = n.BeforeTrxAmt;
                        d.uom = n.Uom;
                        d.qtyInv = n.QtyInv;
                        d.locationId = n.LocationID;
                        d.qtyRtn = n.QtyRtn;
                        printData.Add(d);
                    }

                    PrintLayout.PrintLayout(printData);
                } catch (Exception e)
                {
                    // Any failure while building the print data or printing it is reported through
                    // AlertError.
                    AlertError(e, "Sales History print");
                }
            }
            else
            {
                Page activePage = FormsHelper.GetActivePage();
                activePage.DisplayAlert(Constant.StringWarning, Constant.StringResultsIsEmpty, Constant.buttonOK);
            }
        }
        #region Search

        public void Search()
        {
            // Validation and the search start on a separately created thread rather than in the
            // click handler.
            System.Threading.Thread thread = new System.Threading.Thread(async () =>
                {
                    Page activePage = FormsHelper.GetActivePage();

                    // A search needs at least one of the four text criteria. The From date must
                    // not be after the To date, and the To date must not be later than now.
                    if (String.IsNullOrWhiteSpace(CustomerId.Text) && 
                        String.IsNullOrWhiteSpace(CustomerName.Text) && 
                        String.IsNullOrWhiteSpace(ItemDesc.Text) && 
                        String.IsNullOrWhiteSpace(ItemNo.Text))
                        await activePage.DisplayAlert(Constant.StringInfo, Constant.StringHistSearchNoParameter, Constant.buttonOK);
                    else if (InvDateFromPicker.Date > InvDateToPicker.Date)
                        await activePage.DisplayAlert(Constant.StringWarning, Constant.StringHistInvalidDateFormat, Constant.buttonOK);
                    else if (InvDateToPicker.Date > DateTime.Now) //This avoids future dated transactions
                        await activePage.DisplayAlert(Constant.StringWarning, Constant.StringHistInvalidDueDateFormat, Constant.buttonOK);
                    else
                    {
                        SearchSalesHist();
                    }
                });
            thread.Start();
        }

        public void SearchSalesHist(string url = null)
        {
            // HistData is replaced with an empty object first, so the previous response's rows and
            // NextLink are not reused while the new request is pending.
            HistData = new WebApi.ProOE.SalesHistory();
            searchSalesHist(url);
        }

        private async void searchSalesHist(string url = null)
        {
            WebApi webApi = new WebApi();
            WebApi.ProOE.SalesHistory rParam = new WebApi.ProOE.SalesHistory();

            rParam.CustSeq = CustomerId.Text;
            rParam.CustomerName = CustomerName.Text;
            // Both dates are formatted as short date strings in the device's current culture, so
            // the text sent depends on the regional settings.
            rParam.InvDateFrom = InvDateFromPicker.Date.ToShortDateString();
            rParam.InvDateTo = InvDateToPicker.Date.ToShortDateString();
            rParam.ItemNoDesc = ItemNo.Text;
            // The sort is sent as the picker's position written as text. Reordering the picker
            // items changes which sort the service receives, and it is "-1" when nothing is
            // selected.
            rParam.OrderBy = OrderByPicker.SelectedIndex.ToString();
            // The service receives the descending flag as the literal text "yes" or "no".
            rParam.Descending = DescendingCheckBox.IsChecked? "yes" : "no";

            HistData = await webApi.GetSalesHist(rParam, url);

            if (HistData.ResponseResult.isSuccess)
            {
                List<WebApi.SalesHistory> list = new List<WebApi.SalesHistory>();
 
                // When there are zero rows the list is hidden and the no-results label is shown.
                // Any earlier ItemsSource is left as it was.
                if (HistData.SalesHistoryData.Rows.Count > 0)
                {
                    Result.IsVisible = true;
                    noResults.IsVisible = false;

                    for (var i = 0; i <= HistData.SalesHistoryData.Rows.Count - 1; i++)
                    {
                        JToken data = HistData.SalesHistoryData.Rows[i];

                        // Only these fields are read from each JSON row. The other SalesHistory
                        // properties keep their defaults.
                        list.Add(new WebApi.SalesHistory()
                        {
                            CustomerName = data.Value<string>("CUST_NAME"),
                            CustSeq = data.Value<string>("CUST_SEQ"),
                            DistributorCode = data.Value<string>("DISTRIBUTOR_CODE"),
                            DocType = data.Value<int>("DOCTYPE"),
                            DocumentNo = data.Value<string>("DOCUMENT_NO"),
                            InvoiceDate = data.Value<string>("INVOICE_DATE"),
                            ItemDesc = data.Value<string>("ITEM_DESC"),
                            ItemNo = data.Value<string>("ITEM_NO"),
                            LineSeq = data.Value<int>("LINE_SEQ"),
                            PrimarySalespersonID = data.Value<string>("PRIMARY_SPERSONID")
                        });
                        Result.ItemsSource = list;
                    }
                }
                else
                {
                    Result.IsVisible = false;
                    noResults.IsVisible = true;
                }
            }
            else
            {
                Page activePage = FormsHelper.GetActivePage();
                // When the request fails, the service's error message is shown as it was returned,
                // and the list is left unchanged.
                await activePage.DisplayAlert(Constant.StringError, HistData.ResponseResult.errorMessage, Constant.buttonOK);
            }
        }

        #endregion

        #region About Search Updated Text Field

        private void CustomerId_Unfocused(object sender, FocusEventArgs e)
        {
        }

        private void CustomerId_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Assigning Text here raises TextChanged again for the same entry.
            CustomerId.Text = Util.toUpper(CustomerId.Text);
        }

        private void CustomerId_Completed(object sender, EventArgs e)
        {
        }

        private void CustomerName_Unfocused(object sender, FocusEventArgs e)
        {
        }

        private void CustomerName_TextChanged(object sender, TextChangedEventArgs e)
        {
            CustomerName.Text = Util.toUpper(CustomerName.Text);
        }

        private void CustomerName_Completed(object sender, EventArgs e)
        {
        }

        private void ItemNo_Unfocused(object sender, FocusEventArgs e)
        {

        }

        private void ItemNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            ItemNo.Text = Util.toUpper(ItemNo.Text);
        }

        private void ItemNo_Completed(object sender, EventArgs e)
        {
        }

        private void ItemDesc_Unfocused(object sender, FocusEventArgs e)
        {

        }

        private void ItemDesc_TextChanged(object sender, TextChangedEventArgs e)
        {
            ItemDesc.Text = Util.toUpper(ItemDesc.Text);
        }

        private void ItemDesc_Completed(object sender, EventArgs e)
        {
        }

        #endregion

        #region Event
        private void SearchButton_Clicked(object sender, EventArgs e)
        {
            Search();
        }

        private void ClearButton_Clicked(object sender, EventArgs e)
        {
            CustomerId.Text = "";
            CustomerName.Text = "";
            // Clear sets both dates to today, which passes the date-order check on the next
            // search.
            InvDateFromPicker.Date = DateTime.Now;
            InvDateToPicker.Date = DateTime.Now;
            OrderByPicker.SelectedIndex = 0;
            ItemNo.Text = "";
            ItemDesc.Text = "";
            DescendingCheckBox.IsChecked = false;
            noResults.IsVisible = false;
            Result.IsVisible = false;
            // Clearing ItemsSource makes Print show the empty-results warning instead of printing.
            Result.ItemsSource = null;
        }

        private void PrintButton_Clicked(object sender, EventArgs e)
        {
         
            Print();
        }

        private void Result_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (Result.ItemsSource != null)
            {
                var history = (WebApi.SalesHistory)e.Item;

                // Paging stops once the number of items shown equals the number of rows in the
                // latest response held in HistData.
                if (Result.ItemsSource.Cast<WebApi.SalesHistory>().Count() == HistData.SalesHistoryData.Rows.Count)
                {
                    return;
                }

                // The next page is requested when the item third from the end comes into view.
                // With 20 items loaded, that is the item at index 17.
                if (history == (Result.ItemsSource).Cast<WebApi.SalesHistory>().ElementAt(Result.ItemsSource.Cast<WebApi.SalesHistory>().Count() - 3))
                {
                    // NextLink from the current response is sent as the request url.
                    // SearchSalesHist then replaces HistData before that request returns.
                    SearchSalesHist(HistData.NextLink);
                }
            }
        }

        #endregion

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

        private static readonly Color HeaderCellColor = Color.FromRgb(252, 252, 252);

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
                ItemTemplate = new DataTemplate(CreateResultCell)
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

        private static string Translate(string key)
        {
            // The translation key is resolved through TranslateExtension with a null service
            // provider.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static Thickness PlatformMargin(Thickness android, Thickness other)
        {
            // Android gets its own margin. Every other platform uses the second value.
            return Device.RuntimePlatform == Device.Android ? android : other;
        }

        private static Thickness InputMargin()
        {
            // On Android, inputs are pulled up by 5 on the top and bottom.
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
            // The column is set as an attached property on the button.
            Grid.SetColumn(button, column);
            return button;
        }

        private static void AddSearchCell(Grid grid, int row, int column, params View[] children)
        {
            var cell = new StackLayout { Orientation = StackOrientation.Horizontal };
            // Children are laid out left to right in the order given.
            foreach (var child in children)
                cell.Children.Add(child);
            // Grid.Children.Add takes the column before the row, the opposite order of this
            // method's parameters.
            grid.Children.Add(cell, column, row);
        }

        #endregion
    }

}
