/*
 * Searches sales history with the filter fields, an optional invoice-date range and a sort column,
 * and loads the results into the Result list 100 rows at a time. It also shows lot/serial details
 * for a tapped row, prints a PDF report of the same filters and shows keyword drop-downs under the
 * filter fields. The search button, the Completed handlers of the filter fields and scrolling to
 * the last row all lead into FetchResults, either through Search, which resets paging first, or
 * directly. SearchButton.IsEnabled doubles as the busy flag that keeps these fetches from
 * overlapping. IsLoading is shared by printing and the drop-down lookup. The progress indicator
 * belongs to whichever SalesHistoryPage or PosPage is on top of the navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Interface;
using SalesAnywhere.Model;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.ViewModel;
using SalesAnywhere.Views;
using SalesAnywhere.Views.OE;
using SkiaSharp;
using SQLite;
using SQLiteNetExtensions.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Constraint = Xamarin.Forms.Constraint;
using ZXing;

namespace SalesAnywhere.Views.OE
{
    public partial class SalesHistoryView : RelativeLayout
    {
        /// <summary>
        /// Zero-based index of the next page to request. Search resets it to 0, and FetchResults
        /// raises it only after a page that returned rows.
        /// </summary>
        int SearchPagePage;
        /// <summary>
        /// Rows per page, sent as PageSize and also used to work out where fetched rows are
        /// inserted.
        /// </summary>
        int SearchPageSize = 100;
        /// <summary>
        /// Set when a fetch returns no rows, so scrolling stops asking for more until Search resets
        /// it.
        /// </summary>
        bool EndOfResult;
        IDownloader downloader = DependencyService.Get<IDownloader>();
        /// <summary>
        /// Base of the report URL; PrintButton_Clicked appends the company name and the returned
        /// file name.
        /// </summary>
        readonly string pdfDirectory = string.Format("{0}/output", Setting.BaseUrl);
        /// <summary>
        /// The wrapper of the drop-down most recently built, kept so the next DropDownEvent can
        /// remove it.
        /// </summary>
        public StackLayout DropDownStack;
        int contentPageIndex;
        /// <summary>
        /// Top page of the navigation stack, refreshed by the click and tap handlers; every error
        /// alert is shown on it.
        /// </summary>
        Page currContentPage;
        /// <summary>
        /// True while a print or a drop-down lookup runs; DropDownEvent fetches nothing while it is
        /// set.
        /// </summary>
        bool IsLoading;
        /// <summary>
        /// Drop-down requests queued during the debounce delay; only the last one is fetched, and
        /// the queue is then cleared.
        /// </summary>
        private List<Tuple<string, string>> PendingSearch = new List<Tuple<string, string>>();
        string CurrentDropDown = "";

        public SalesHistoryView()
        {
            InitializeComponent();

            // Reads the last entry of the navigation stack, so the stack must hold at least one
            // page when the view is built.
            contentPageIndex = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
            currContentPage = Application.Current.MainPage.Navigation.NavigationStack[contentPageIndex];
            // FetchResults maps these labels back to column names by comparing them with the same
            // resources, so the two places must stay in step.
            List<string> OrderByOptions = new List<string>();
            OrderByOptions.Add(StringResources.lbl_customerId);
            OrderByOptions.Add(StringResources.lbl_CustomerName);
            OrderByOptions.Add(StringResources.lbl_itemNo);
            OrderByOptions.Add(StringResources.lbl_primarySalesperson);
            OrderByOptions.Add(StringResources.lbl_InvoiceDate);
            OrderByPicker.ItemsSource = OrderByOptions;

            // Selecting an item here keeps OrderByPicker.SelectedItem non-null when FetchResults
            // calls ToString on it.
            OrderByPicker.SelectedIndex = 0;

            InvDateFrom.IsChecked = true;
            InvDateTo.IsChecked = true;
            // Both date filters start on, with the From date 30 days before today; the To picker
            // keeps its own default.
            InvDateFromPicker.Date = DateTime.Today.AddDays(-30);

        }

        /// <summary>
        /// Runs a fresh search and shows the host page's progress indicator while it runs.
        /// </summary>
        async void SearchButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // Re-read on each click because the view can sit inside either a SalesHistoryPage or a
            // PosPage.
            contentPageIndex = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
            currContentPage = Application.Current.MainPage.Navigation.NavigationStack[contentPageIndex];

            if (currContentPage is SalesHistoryPage)
            {
                ((SalesHistoryPage)currContentPage).progress.On();
            }

            if (currContentPage is PosPage)
            {
                ((PosPage)currContentPage).progress.On();
            }

            try
            {
                // The search is awaited here, so its exceptions reach this catch and the progress
                // indicator turns off only when the search finishes.
                await Search();
            }
            catch (Exception exp) { await currContentPage.DisplayAlert(StringResources.prompt_error, Utility.ParseError(exp), StringResources.prompt_ok); } finally { 
                // Runs whether the search succeeded, threw or found nothing, so the indicator
                // never stays on.
                if (currContentPage is SalesHistoryPage)
                {
                    ((SalesHistoryPage)currContentPage).progress.Off();
                }

                if (currContentPage is PosPage)
                {
                    ((PosPage)currContentPage).progress.Off();
                }
            }

        }

        /// <summary>
        /// Clears the list, resets paging and loads the first page, then shows either the list or
        /// the no-results panel. Errors are rethrown to the caller.
        /// </summary>
        public async Task Search()
        {
            // A disabled button means a search or scroll fetch is already running, so this call
            // returns without searching.
            if (!SearchButton.IsEnabled) return;
            try
            {
                SearchButton.IsEnabled = false;
                SearchButton.Text = StringResources.lbl_Loading;
                noResults.IsVisible = false;
                Result.IsVisible = false;
                // Paging starts again from page 0. The new empty collection replaces the old rows
                // before FetchResults inserts into it.
                SearchPagePage = 0;
                EndOfResult = false;
                Result.ItemsSource = new ObservableCollection<SalesHistory>();
                // An empty first page shows the no-results panel; the finally block still
                // re-enables the button on this return.
                if (await FetchResults() == 0)
                {
                    Result.IsVisible = false;
                    noResults.IsVisible = true;
                    return;
                }
                Result.IsVisible = true;
                noResults.IsVisible = false;
            }
            catch (Exception) { throw; }
            finally
            {
                // Runs on success, early return and exception, so the button never stays disabled.
                SearchButton.IsEnabled = true;
                SearchButton.Text = StringResources.btn_search;
            }
        }

        /// <summary>
        /// Loads the next page when the last row in the list scrolls into view, provided results
        /// remain and no other fetch is running.
        /// </summary>
        async void Result_ItemAppearing(System.Object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                // The as-cast gives null when ItemsSource is not this collection type, and the
                // null check below then skips the fetch.
                ObservableCollection<SalesHistory> list = Result.ItemsSource as ObservableCollection<SalesHistory>;
                //End of result will be reached when rows returned =0 even when reaching the end of the objectCollection
                if (!EndOfResult && SearchButton.IsEnabled && list != null && e.Item == list[list.Count - 1])
                {
                    try
                    {
                        // Disabling the button marks the fetch as running, so Search and further
                        // appearing events wait until the finally block below.
                        SearchButton.IsEnabled = false;
                        SearchButton.Text = StringResources.lbl_Loading;
                        await FetchResults();
                    }
                    finally
                    {
                        SearchButton.IsEnabled = true;
                        SearchButton.Text = StringResources.btn_search;
                    }
                }
            }
            catch (Exception exp) { await currContentPage.DisplayAlert(StringResources.prompt_error, Utility.ParseError(exp), StringResources.prompt_ok); }
        }

        /// <summary>
        /// Sends the filters and the current page to SearchSalesHistory, turns each returned row
        /// into a SalesHistory and inserts it into the list. Returns the number of rows in the
        /// page; zero marks the end of the results.
        /// </summary>
        async Task<int> FetchResults()
        {
            DataTable dt = new DataTable();
            //Order By
            String orderByParameter = "";
            // Turns the picker label into the column name sent as OrderBy. A label that matches
            // none of these leaves it empty.
            if (OrderByPicker.SelectedItem.ToString() == StringResources.lbl_customerId)
            {
                orderByParameter = "CustomerId";
            } else if (OrderByPicker.SelectedItem.ToString() == StringResources.lbl_itemNo)
            {
                orderByParameter = "ItemNo";
            } else if (OrderByPicker.SelectedItem.ToString() == StringResources.lbl_primarySalesperson)
            {
                orderByParameter = "PrimarySalesperson";
            } else if (OrderByPicker.SelectedItem.ToString() == StringResources.lbl_InvoiceDate)
            {
                orderByParameter = "InvoiceDate";
            } else if (OrderByPicker.SelectedItem.ToString() == StringResources.lbl_CustomerName)
            {
                orderByParameter = "CustomerName";
            }


            //Dates
            string invDateFrom = InvDateFrom.IsChecked ? InvDateFromPicker.Date.ToString("yyyyMMdd") : "";
            // A checked date is sent as eight digits, year, month and day. An unchecked date is
            // sent as an empty string.
            string invDateTo = InvDateTo.IsChecked ? InvDateToPicker.Date.ToString("yyyyMMdd") : "";


            // The three lists are matched by position, so label, type and value at the same index
            // describe one parameter. A new parameter must be added at the same index in all
            // three.
            List<string> paramColumnLabel = new List<string> { "PageSize", "Page", "CustomerId", "CustomerName", "ItemNo", "ItemDesc", "InvDateFrom", "InvDateTo",  "OrderBy", "OrderByDesc" };
            List<Type> paramColumnType = new List<Type> { typeof(int), typeof(int), typeof(string), typeof(string), typeof(string), typeof(string),typeof(string), typeof(string), typeof(string), typeof(bool)};
            // Page carries the zero-based page counter. OrderByDesc goes as the bool's text,
            // "True" or "False".
            List<string> paramValue = new List<string> { SearchPageSize.ToString(), SearchPagePage.ToString(), this.CustomerId.Text, this.CustomerName.Text, this.ItemNo.Text, this.ItemDesc.Text, invDateFrom, invDateTo, orderByParameter, DescendingCheckBox.IsChecked.ToString() };
            dt = await GetofflineOrOnlineData.SearchSalesHistory(DataTableHelper.AddRowToTable(DataTableHelper.CreateTable("parameterTable", paramColumnLabel, paramColumnType), paramColumnLabel, paramColumnType, paramValue), WS.currentCompanyName);

            // The invariant culture is used to parse the yyyyMMdd dates that come back in each
            // row.
            CultureInfo provider = CultureInfo.InvariantCulture;

            // An empty page ends paging. The page counter is left unchanged, so a later scroll
            // fetch would ask for the same page.
            if (dt.Rows.Count == 0)
            {
                EndOfResult = true;
                return 0;
            }

            int i = 0;
            foreach (DataRow row in dt.Rows)
            {
                SalesHistory salesHistory = new SalesHistory();

                salesHistory.CustomerId = row["CustomerId"].ToString().Trim();
                salesHistory.CustomerName = row["CustomerName"].ToString().Trim();
                // A Date of "0" means no date and gives an empty string. Any other value is parsed
                // as yyyyMMdd and shown in the current culture's short date pattern. A value in
                // another format throws a FormatException, which reaches the caller's alert.
                salesHistory.Date = (row["Date"].ToString() != "0") ? DateTime.ParseExact(row["Date"].ToString().Trim(), "yyyyMMdd", provider).ToString("d") : "";
                salesHistory.DocNo = row["DocNo"].ToString().Trim();
                salesHistory.SalesPerson = row["SalesPerson"].ToString().Trim();
                salesHistory.ItemNo = row["ItemNo"].ToString().Trim();
                salesHistory.ItemDesc = row["ItemDesc"].ToString().Trim();
                salesHistory.Location = row["Location"].ToString().Trim();
                // The quantities are copied as text without trimming.
                salesHistory.QtyInvoiced = row["QtyInvoiced"].ToString();
                salesHistory.QtyReturned = row["QtyReturned"].ToString();
                salesHistory.Uom = row["Uom"].ToString().Trim();
                salesHistory.CusCur = row["CusCur"].ToString().Trim();
                salesHistory.Amount = Utility.GetFormattedNumber(Convert.ToDouble(row["Amount"].ToString()), Convert.ToInt32(row["CurrencyDecimal"].ToString()));
                salesHistory.OrderNo = row["OrderNo"].ToString().Trim();
                salesHistory.CusCurDecimal = Convert.ToInt32(row["CurrencyDecimal"].ToString());
                // Combines the two numbers for display, for example "DocNo/ OrderNo".
                salesHistory.DocNoAndOrderNo = row["DocNo"].ToString().Trim() + "/ " + row["OrderNo"].ToString().Trim();

                // isLot and isSerial are read only when the result includes those columns;
                // otherwise SalesHistory keeps its own values.
                if (dt.Columns.Contains("isLot"))
                {
                    salesHistory.isLot = Convert.ToBoolean(row["isLot"]);
                }
                if (dt.Columns.Contains("isSerial"))
                {
                    salesHistory.isSerial = Convert.ToBoolean(row["isSerial"]);
                }
                // The colour string also works as a marker. TapGestureRecognizer_Tapped looks up
                // lot/serial details only for rows that carry "#DCF3FF".
                if (salesHistory.isLot || salesHistory.isSerial)
                {
                    salesHistory.LotSerialCellBackgroundColor = "#DCF3FF";
                } else
                {
                    salesHistory.LotSerialCellBackgroundColor = "#FCFCFC";
                }
                
                (Result.ItemsSource as ObservableCollection<SalesHistory>).Insert(SearchPagePage * SearchPageSize + i, salesHistory);
                // Rows go in at SearchPagePage times SearchPageSize plus i. For the second page
                // (counter 1), the fourth row goes to index 100 + 3 = 103, which is the end of the
                // list when the first page held 100 rows.
                i++;
            }
            // The next scroll fetch asks for the following page.
            SearchPagePage++;
            return dt.Rows.Count;
        }

        /// <summary>
        /// Looks up the lot/serial records of a tapped lot or serial row and shows them in a popup.
        /// The host page's progress indicator stays on while it runs.
        /// </summary>
        async void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            contentPageIndex = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
            currContentPage = Application.Current.MainPage.Navigation.NavigationStack[contentPageIndex];

            if (currContentPage is SalesHistoryPage)
            {
                ((SalesHistoryPage)currContentPage).progress.On();
            }

            if (currContentPage is PosPage)
            {
                ((PosPage)currContentPage).progress.On();
            }

            // Assumes the first gesture recognizer on the tapped StackLayout is a
            // TapGestureRecognizer.
            var tgrCollection = ((StackLayout)sender).GestureRecognizers;
            TapGestureRecognizer tgr = tgrCollection.First() as TapGestureRecognizer;

            try
            {
                // Unsubscribing stops further taps on this cell from starting another lookup while
                // one is running; the finally block subscribes it again.
                tgr.Tapped -= TapGestureRecognizer_Tapped;

                // Only marked rows go on. The row turns "#7DABC2" for the lookup and gets its
                // marker back only when records are found. After an empty result or an error it
                // keeps the new colour, and later taps on it skip the lookup.
                if ((((StackLayout)sender).BindingContext as SalesHistory).LotSerialCellBackgroundColor == "#DCF3FF")
                {
                    (((StackLayout)sender).BindingContext as SalesHistory).LotSerialCellBackgroundColor = "#7DABC2";

                    string currDocNo = (((StackLayout)sender).BindingContext as SalesHistory).DocNo;
                    string currItemNo = (((StackLayout)sender).BindingContext as SalesHistory).ItemNo;
                    // Location is trimmed here, while DocNo and ItemNo were already trimmed in
                    // FetchResults.
                    string currLoc = (((StackLayout)sender).BindingContext as SalesHistory).Location.Trim();

                    List<string> paramColumnLabel = new List<string> { "InvoiceNo", "ItemNo", "Location" };
                    List<Type> paramColumnType = new List<Type> { typeof(string), typeof(string), typeof(string) };
                    List<string> paramValue = new List<string> { currDocNo, currItemNo, currLoc };

                    // The invoice, item and location are sent as a one-row parameter table, in the
                    // same way as the search.
                    DataTable dt = await GetofflineOrOnlineData.GetInvoiceSerialLot(DataTableHelper.AddRowToTable(DataTableHelper.CreateTable("parameterTable", paramColumnLabel, paramColumnType), paramColumnLabel, paramColumnType, paramValue), WS.currentCompanyName);

                    List<SalesHistorySerialLotUI> serialLotUIs = new List<SalesHistorySerialLotUI>();
                    foreach (DataRow row in dt.Rows)
                    {
                        // Keeps only records whose Item text equals the tapped item number
                        // exactly. The record's value is not trimmed before the comparison.
                        if(currItemNo == row["Item"].ToString())
                        {
                            SalesHistorySerialLotUI newLotSerialUI = new SalesHistorySerialLotUI();
                            newLotSerialUI.Type = row["Type"].ToString();
                            newLotSerialUI.Number = row["Number"].ToString().Trim();
                            newLotSerialUI.Qty = row["Qty"].ToString();
                            newLotSerialUI.Uom = row["Uom"].ToString();

                            serialLotUIs.Add(newLotSerialUI);
                        }
                    }

                    // The popup opens only when at least one record matched.
                    if(serialLotUIs.Count != 0)
                    {
                        (((StackLayout)sender).BindingContext as SalesHistory).LotSerialCellBackgroundColor = "#DCF3FF";
                        await PopupNavigation.Instance.PushAsync(new SalesHistorySerialLotPopUp(currDocNo, currItemNo, serialLotUIs), true);
                    }
                }
            }
            catch (Exception exp) { await currContentPage.DisplayAlert(StringResources.prompt_error, Utility.ParseError(exp), StringResources.prompt_ok); }
            finally
            {
                // Subscribes the handler again whether the lookup succeeded, found nothing or
                // failed.
                tgr.Tapped += TapGestureRecognizer_Tapped;
                if (currContentPage is SalesHistoryPage)
                {
                    ((SalesHistoryPage)currContentPage).progress.Off();
                }

                if (currContentPage is PosPage)
                {
                    ((PosPage)currContentPage).progress.Off();
                }
            }
        }

        /// <summary>
        /// Asks the server for a PDF report of the current filters, then downloads and opens it (or
        /// opens its URL directly on UWP).
        /// </summary>
        async void PrintButton_Clicked(System.Object sender, System.EventArgs e)
        {
            contentPageIndex = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
            currContentPage = Application.Current.MainPage.Navigation.NavigationStack[contentPageIndex];

            if (currContentPage is SalesHistoryPage)
            {
                ((SalesHistoryPage)currContentPage).progress.On();
            }

            if (currContentPage is PosPage)
            {
                ((PosPage)currContentPage).progress.On();
            }

            // While set, DropDownEvent fetches nothing. It is cleared on failure and again before
            // the file is opened.
            this.IsLoading = true;
            string receiptFileName = "";
            string pdfFullPath = "";

            try
            {
                //Dates
                string invDateFrom = InvDateFrom.IsChecked ? InvDateFromPicker.Date.ToString("yyyyMMdd") : "";
                string invDateTo = InvDateTo.IsChecked ? InvDateToPicker.Date.ToString("yyyyMMdd") : "";

                ((Button)sender).IsEnabled = false;

                //Order By filtering will result on unordered details. Hence it will just print all the history record that match customer name, not paged.

                List<string> paramColumnLabel = new List<string> { "CustomerId", "CustomerName", "ItemNo", "ItemDesc", "InvDateFrom", "InvDateTo" };
                // Only the six filters are sent; page, page size and sort order are left out.
                List<Type> paramColumnType = new List<Type> { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string) };
                List<string> paramValue = new List<string> { this.CustomerId.Text, this.CustomerName.Text, this.ItemNo.Text, this.ItemDesc.Text , invDateFrom, invDateTo };


                // The server returns the report's file name. Its URL is pdfDirectory, then the
                // company name, then the file name.
                receiptFileName = await WS.PrintSalesHistory(DataTableHelper.AddRowToTable(DataTableHelper.CreateTable("parameterTable", paramColumnLabel, paramColumnType), paramColumnLabel, paramColumnType, paramValue), WS.currentCompanyName);
                pdfFullPath = pdfDirectory + "/" + WS.currentCompanyName + "/" + receiptFileName;

                // Outside UWP the file is downloaded under its own name, and the local copy is
                // opened below. UWP skips the download and opens the URL.
                if (Device.RuntimePlatform != Device.UWP)
                {
                    downloader.DefineFileName = receiptFileName;
                    // The completion handler does nothing; the file is opened after DownloadFile
                    // returns.
                    downloader.OnFileDownloaded += OnReceiptDownloaded;
                    await downloader.DownloadFile(pdfFullPath);
                }
            }
            catch (Exception exp)
            {
                // The return after the alert still runs the finally block below, so the button is
                // re-enabled and the indicator turned off.
                IsLoading = false;
                await currContentPage.DisplayAlert(StringResources.prompt_error, Utility.ParseError(exp), StringResources.prompt_ok);
                return;
            }
            finally
            {
                ((Button)sender).IsEnabled = true;

                if (currContentPage is SalesHistoryPage)
                {
                    ((SalesHistoryPage)currContentPage).progress.Off();
                }

                if (currContentPage is PosPage)
                {
                    ((PosPage)currContentPage).progress.Off();
                }
            }
            // Resolves where the downloaded file is stored locally from its file name.
            var reportFilePathOnLocal = DependencyService.Get<IFileStore>().GetFilePath(receiptFileName);
            IsLoading = false;
            IOpenFile openfile = DependencyService.Get<IOpenFile>();
            
            // On iOS, the top popup, if one is open, is closed before the file is opened.
            if (Device.RuntimePlatform.Equals("iOS") && PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
            openfile.OpenFilePath(Device.RuntimePlatform == Device.UWP ? pdfFullPath : reportFilePathOnLocal);
        }

        /// <summary>
        /// Handler for the downloader's completion event; its body is empty.
        /// </summary>
        void OnReceiptDownloaded(object sender, DownloadEventArgs e)
        {
        }

        /// <summary>
        /// Pressing Return in a filter field starts a search. Unlike the button, it shows no
        /// progress indicator, and alerts go to the last page captured.
        /// </summary>
        async void CustomerId_Completed(System.Object sender, System.EventArgs e)
        {
            try { await Search(); } catch (Exception exp) { await currContentPage.DisplayAlert(StringResources.prompt_error, Utility.ParseError(exp), StringResources.prompt_ok); }

        }
        /// <summary>
        /// Same as CustomerId_Completed, for the customer name field.
        /// </summary>
        async void CustomerName_Completed(System.Object sender, System.EventArgs e)
        {
            try { await Search(); } catch (Exception exp) { await currContentPage.DisplayAlert(StringResources.prompt_error, Utility.ParseError(exp), StringResources.prompt_ok); }

        }
        /// <summary>
        /// Same as CustomerId_Completed, for the item number field.
        /// </summary>
        async void ItemNo_Completed(System.Object sender, System.EventArgs e)
        {
            try { await Search(); } catch (Exception exp) { await currContentPage.DisplayAlert(StringResources.prompt_error, Utility.ParseError(exp), StringResources.prompt_ok); }

        }
        /// <summary>
        /// Same as CustomerId_Completed, for the item description field.
        /// </summary>
        async void ItemDesc_Completed(System.Object sender, System.EventArgs e)
        {
            try { await Search(); } catch (Exception exp) { await currContentPage.DisplayAlert(StringResources.prompt_error, Utility.ParseError(exp), StringResources.prompt_ok); }
        }

        /// <summary>
        /// Shows a suggestion list under a filter field for the typed keyword. Requests are held
        /// for 300 ms so that only the newest one is fetched. The results are shown in a ListView
        /// inside a black StackLayout placed on MainLayout, and the previous list is removed.
        /// </summary>
        async void DropDownEvent(string field, string keyword)
        {
            // Captured before the delay so that this list can be removed once the new one is in
            // place.
            var previousDropDown = this.DropDownStack;
            this.CurrentDropDown = field;
            this.PendingSearch.Add(new Tuple<string, string>(field, keyword));

            // Further calls made during the delay queue their own request. The first call to wake
            // takes the last entry and clears the queue, and the later calls find it empty and
            // return.
            await Task.Delay(300);

            DataTable dropDownResults = null;
            if (!string.IsNullOrWhiteSpace(keyword))
            {
                // The loop runs at most once because of the break. If IsLoading is already set,
                // nothing is fetched, dropDownResults stays null and the cleanup below removes any
                // open drop-downs.
                while (!this.IsLoading)
                {
                    try
                    {
                        if (this.PendingSearch.Count == 0)
                        {
                            return;
                        }
                        this.IsLoading = true;
                        string currentField = this.PendingSearch.Last().Item1;
                        string currentKeyword = this.PendingSearch.Last().Item2;
                        PendingSearch.Clear();
                        // Only the newest queued field and keyword are looked up.
                        dropDownResults = await FetchDropDownResults(25, 0, currentField, currentKeyword);
                    }
                    finally
                    {
                        this.IsLoading = false;
                    }

                    break;
                }
            }

            List<DropDownUI> list = new List<DropDownUI>();
            if (dropDownResults != null)
            {
                foreach (DataRow row in dropDownResults.Rows)
                {
                    DropDownUI v = new DropDownUI();
                    // Each suggestion shows as "Field1 - Field2".
                    v.Field1 = row["Field1"].ToString().Trim();
                    v.Field2 = row["Field2"].ToString().Trim();
                    v.DisplayResult = v.Field1 + " - " + v.Field2;
                    list.Add(v);
                }
            }

            if (list.Count > 0)
            {
                //Create List View base
                ListView DropDownListView = new ListView();
                DropDownListView.BackgroundColor = Color.White;
                DropDownListView.ItemTemplate = Application.Current.Resources["DropDownListViewTemplate"] as DataTemplate;
                DropDownListView.ItemsSource = list;
                // Picking a suggestion is handled by DropDownListView_ItemSelected.
                DropDownListView.ItemSelected += DropDownListView_ItemSelected;

                //Wrap List View in a Stacklayout
                StackLayout sl = new StackLayout() { BackgroundColor = Color.Black, Padding = 1 };
                sl.Children.Add(DropDownListView);
                // Stored even when no case below adds the list to the layout.
                this.DropDownStack = sl;

                //Add Stacklayout above element
                switch (field)
                {
                    // Item fields put the list 40 units below the field's height. The description
                    // field, like the customer name field, is shifted right by its own width plus
                    // 20.
                    case "ItemNo":
                        MainLayout.Children.Add(sl,
                      xConstraint: Constraint.Constant(0),
                      yConstraint: Constraint.Constant(ItemNo.Bounds.Height + 40),
                      widthConstraint: Constraint.Constant(ItemNo.Width),
                      heightConstraint: Constraint.Constant(200)
                      );
                        break;

                    case "ItemDesc":
                        MainLayout.Children.Add(sl,
                      xConstraint: Constraint.Constant(ItemDesc.Bounds.Width + 20),
                      yConstraint: Constraint.Constant(ItemDesc.Bounds.Height + 40),
                      widthConstraint: Constraint.Constant(ItemDesc.Width),
                      heightConstraint: Constraint.Constant(200)
                      );
                        break;


                    // The key here is "CustomerID" with capital ID, which differs from the
                    // spelling used elsewhere, so callers must pass exactly this text.
                    case "CustomerID":
                        MainLayout.Children.Add(sl,
                      xConstraint: Constraint.Constant(0),
                      yConstraint: Constraint.Constant(CustomerId.Bounds.Height),
                      widthConstraint: Constraint.Constant(CustomerId.Width),
                      heightConstraint: Constraint.Constant(200)
                      );
                        break;

                    case "CustomerName":
                        MainLayout.Children.Add(sl,
                      xConstraint: Constraint.Constant(CustomerName.Bounds.Width + 20),
                      yConstraint: Constraint.Constant(CustomerName.Bounds.Height),
                      widthConstraint: Constraint.Constant(CustomerName.Width),
                      heightConstraint: Constraint.Constant(200)
                      );
                        break;
                }
            }

            // Removes the previous list, whether or not a new one was added. With no results, it
            // also clears every drop-down.
            if(previousDropDown != null || dropDownResults == null || dropDownResults.Rows.Count == 0)
            {
                //remove before adding.
                var sl = MainLayout.Children.Where(a => a == previousDropDown);
                // The query is re-run here, so it looks for the previous list among the current
                // children.
                if (sl.Any())
                {
                    MainLayout.Children.Remove(sl.First());
                }


                if (dropDownResults == null || dropDownResults.Rows.Count == 0)
                {
                    // Drop-down wrappers are recognised only as StackLayout children with a black
                    // background, so any such child of MainLayout is removed.
                    sl = MainLayout.Children.Where(a => a.GetType() == typeof(StackLayout) && a.BackgroundColor == Color.Black);
                    if (sl.Any())
                    {
                        // ToList copies the matches before removal, so the children collection is
                        // not changed while the query is still reading it.
                        foreach(var r in sl.ToList())
                        {
                            MainLayout.Children.Remove(r);
                        }
                    }
                }

            }
        }
    }
}
