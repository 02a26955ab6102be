/*
 * Searches order entry documents through SearchActivity.SearchOEDocument and shows them in one of
 * two list views, fetching more pages as the last row scrolls into view. A search builds a filter
 * array from the screen fields and stores it. Every later page reuses a copy with only the offset
 * changed, so needRenew, loadList, lastItemNo and lastSearchInputs together carry the paging state
 * between calls. The picker choice becomes the numeric type trantp only at start and when Search
 * is pressed, and that value decides which list shows, which filters apply and what a picked row
 * leads to. Picking a row uses the WS permission flags and the type to open an action popup, a
 * shipment or invoice chooser, or a CustomerItem page in full, payment-only or view-only mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentInquiry_OE : ContentPage
    {
        /// <summary>
        /// Becomes the ItemsSource of whichever list is visible after a fetch. Pages are appended
        /// to it, and a new collection replaces it when a new search starts.
        /// </summary>
        private ObservableCollection<PostedInvoice> searchResult;
        /// <summary>
        /// Last accepted values of the two date pickers; the DateSelected handlers compare against
        /// these and restore them when a choice would put the start after the end.
        /// </summary>
        private DateTime dateFrom = DateTime.Today, dateTo = DateTime.Today;
        ProgressHelper progress;

        /// <summary>
        /// Document type sent to the service, set from the picker text: 3 for quotation, 0 for
        /// order, 1 for shipped, 2 for invoiced. It holds -1 only until initPicker runs.
        /// </summary>
        int trantp = -1;
        public string ShipOrInvNum = string.Empty;
        public bool loadedDoc;
        /// <summary>
        /// Cleared when a fetch brings back no rows, which stops further page requests until the
        /// next new search sets it again.
        /// </summary>
        private bool loadList = true;
        /// <summary>
        /// Chosen while a picked row is handled and passed on to CustomerItem to select its mode.
        /// </summary>
        private bool toPaymentOnly, viewOnly;
        
        //New UI
        private bool needRenew = false;
        /// <summary>
        /// Offset of the next page, kept equal to the number of rows already in searchResult and
        /// sent as element 7. For example, after pages of 20 and 15 rows it is 35. Setting
        /// needRenew makes the next refresh start again from 0.
        /// </summary>
        private int lastItemNo = 0;
        /// <summary>
        /// Filters of the current search, kept so later pages ask for the same rows even if the
        /// screen fields are edited in the meantime.
        /// </summary>
        private string[] lastSearchInputs;
        /// <summary>
        /// True while the list with shipment and invoice columns is in use; it decides which list
        /// receives the reset and the results.
        /// </summary>
        private bool ShowNewListView = false;
        public DocumentInquiry_OE()
        {
            InitializeComponent();
            progress = new ProgressHelper(this);
            progress.On();
            initPicker();
            // Without the CYROTOR customization the start date defaults to seven days before
            // today, giving a one-week range; with it, both dates stay on today.
            if (!WS.customizations.Contains("CYROTOR"))
            {
                DateFrom.Date = DateTime.Today.AddDays(-7);
            }
            // Makes the first refresh a new search from offset 0.
            needRenew = true;
            // loadDoc is not awaited, so progress.Off runs as soon as loadDoc first yields, which
            // can be before the first page has arrived.
            loadDoc();
            progress.Off();
        }

        public async Task loadDoc()
        {
            // The guard stops the ItemAppearing handlers from being attached again if loadDoc is
            // called a second time.
            if (!loadedDoc)
            {
                string[] userInputs;
                if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) >= 0)
                {
                    // The tenth element, the shipment or invoice number, is only sent to services
                    // at or above VerForCyroTor; older services get nine elements. This array is
                    // rebuilt from the screen fields inside refreshDocumentListView anyway.
                    userInputs = new string[] { "", "", "", "", DateFrom.Date.ToString("yyyyMMdd"), DateTo.Date.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), "0", "" };
                }
                else
                {
                    userInputs = new string[] { "", "", "", "", DateFrom.Date.ToString("yyyyMMdd"), DateTo.Date.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), "0" };
                }
                await refreshDocumentListView(userInputs);

                // Infinite scroll: when the row that appears is the last element of searchResult,
                // the next page is requested. needRenew is false at that point, so the refresh
                // reuses lastSearchInputs with the current offset and does nothing once loadList
                // is false.
                Document_List.ItemAppearing += async (sender, e) =>
                {
                    if (searchResult.Count > 0 && (PostedInvoice)e.Item == searchResult[searchResult.Count - 1])
                    {

                        if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) >= 0)
                        {
                            userInputs = new string[] { "", "", "", "", DateFrom.Date.ToString("yyyyMMdd"), DateTo.Date.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), "0", "" };
                        }
                        else
                        {
                            userInputs = new string[] { "", "", "", "", DateFrom.Date.ToString("yyyyMMdd"), DateTo.Date.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), "0" };
                        }

                        await refreshDocumentListView(userInputs);
                    }

                };

                // Same paging for the shipment and invoice list; both lists share searchResult and
                // the paging fields.
                Document_List_NewForShipInv.ItemAppearing += async (sender, e) =>
                {
                    if (searchResult.Count > 0 && (PostedInvoice)e.Item == searchResult[searchResult.Count - 1])
                    {

                        if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) >= 0)
                        {
                            userInputs = new string[] { "", "", "", "", DateFrom.Date.ToString("yyyyMMdd"), DateTo.Date.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), "0", "" };
                        }
                        else
                        {
                            userInputs = new string[] { "", "", "", "", DateFrom.Date.ToString("yyyyMMdd"), DateTo.Date.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), "0" };
                        }

                        await refreshDocumentListView(userInputs);
                    }

                };

                // Set only after both handlers are attached.
                loadedDoc = true;
            }
            
        }

        /// <summary>
        /// Fetches one page and appends it to searchResult. With needRenew set, it first clears the
        /// results and resets the offset to 0. The userInputs argument is rebuilt here from the
        /// current fields for a new search, and later pages reuse that search's filters, so callers
        /// only decide when a fetch happens.
        /// </summary>
        private async Task refreshDocumentListView(string[] userInputs)
        {
            // The list with shipment and invoice columns is only used for shipped or invoiced
            // types on services at or above VerForCyroTor; every other case uses the list with
            // order and customer columns.
            ShowNewListView = ((trantp == 1 || trantp == 2) && Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) >= 0) ? true : false;

            // The header shows the shipment label for trantp 1 and the invoice label for trantp 2
            // before any rows load.
            if (ShowNewListView)
            {
                Document_List_NewForShipInv.IsVisible = true;
                Document_List.IsVisible = false;
                if (trantp == 1)
                {
                    DocHeader.Text = StringResources.lbl_ShipmentNo;
                }
                else
                {
                    DocHeader.Text = StringResources.lbl_InvoiceNo;
                }
            }
            else
            {
                Document_List_NewForShipInv.IsVisible = false;
                Document_List.IsVisible = true;
            }
            
            // A new search turns loadList back on, drops the old results and empties the visible
            // list at once, so stale rows don't stay on screen while the first page loads.
            if (needRenew)
            {
                loadList = true;
                searchResult = new ObservableCollection<PostedInvoice>();
                if (!ShowNewListView)
                {
                    Document_List.ItemsSource = new ObservableCollection<PostedInvoice>();
                }
                else
                {
                    Document_List_NewForShipInv.ItemsSource = new ObservableCollection<PostedInvoice>();
                }
                lastItemNo = 0;
            }

            // With no new search pending and an earlier empty page, nothing more is fetched and
            // the list keeps its rows.
            if (!loadList)
            {
                return;
            }
            
            ObservableCollection<PostedInvoice> tempCollection = null;
            try
            {
                // The null-conditional reads fall back to empty strings, so an unused filter is
                // sent as "".
                string custNoInput = Customer_No?.Text ?? "";
                string custNameInput = Customer_Name?.Text ?? "";
                string orderNoInput = Order_No?.Text ?? "";
                string STNameInput = Ship_To_Name?.Text ?? "";
                string ShipInvNoInput = ShipInv_No?.Text ?? "";
                string completed = string.Empty;

                // The include-completed flag is "1" only when the box is checked and the type is
                // order, or quotation with the CREATIVE customization or a service at or above
                // Ver6900. Every other case sends "0".
                if (trantp == 0 || (trantp == 3 && (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)))
                {
                    if (IncludeCompletedCheckBox.IsChecked)
                    {
                        completed = "1";
                    }
                    else
                    {
                        completed = "0";
                    }
                }
                else
                {
                    completed = "0";
                }

                // Element order: 0 customer number, 1 customer name, 2 order number, 3 ship-to
                // name, 4 and 5 dates as yyyyMMdd, 6 trantp, 7 offset, 8 completed flag, and 9 the
                // shipment or invoice number on newer services. Without a date range,
                // DateTime.MinValue and MaxValue give 00010101 and 99991231, so no date limit
                // applies.
                if (IncludedDateRangeCheckBox.IsChecked)
                {
                    if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) >= 0)
                    {
                        userInputs = new string[] { custNoInput, custNameInput, orderNoInput, STNameInput, DateFrom.Date.ToString("yyyyMMdd"), DateTo.Date.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), completed, ShipInvNoInput };
                    }
                    else
                    {
                        userInputs = new string[] { custNoInput, custNameInput, orderNoInput, STNameInput, DateFrom.Date.ToString("yyyyMMdd"), DateTo.Date.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), completed };
                    }
                }
                else
                {
                    if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) >= 0)
                    {
                        userInputs = new string[] { custNoInput, custNameInput, orderNoInput, STNameInput, DateTime.MinValue.ToString("yyyyMMdd"), DateTime.MaxValue.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), completed, ShipInvNoInput };
                    }
                    else
                    {
                        userInputs = new string[] { custNoInput, custNameInput, orderNoInput, STNameInput, DateTime.MinValue.ToString("yyyyMMdd"), DateTime.MaxValue.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), completed };
                    }
                }
                // For a new search the array just built becomes the stored filter. For later pages
                // the stored array is copied and only element 7, the offset, is replaced, so field
                // edits made between scrolls don't change the rows requested.
                if (needRenew)
                {
                    lastSearchInputs = userInputs;
                }
                else
                {
                    // Clone gives a separate array, so writing the offset leaves lastSearchInputs
                    // itself unchanged.
                    userInputs = (string[])lastSearchInputs.Clone();
                    userInputs[7] = lastItemNo.ToString();
                }
                tempCollection = await SearchActivity.SearchOEDocument(userInputs);
            }
            catch (Exception e)
            {
                // After the error is shown, tempCollection is still null and is handled like an
                // empty page: loadList becomes false and paging stops.
                await this.DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
            }

            if (tempCollection != null && tempCollection.Count > 0)
            {
                // Rows already present, by PostedInvoice's equality, are skipped, so a page that
                // overlaps earlier ones adds no duplicates.
                foreach (PostedInvoice p in tempCollection)
                {
                    if (!searchResult.Contains(p))
                    {
                        searchResult.Add(p);
                    }
                }
            }
            else
            {
                loadList = false;
            }

            // The offset follows the row count, so skipped duplicates don't advance it. Example:
            // with 20 rows held, a page of 20 that has 2 already present leaves 38 rows and an
            // offset of 38.
            lastItemNo = searchResult.Count;
            if (!ShowNewListView)
            {
                // Rebinding after every page also replaces the empty collection set during the
                // reset with searchResult on the first page.
                Document_List.ItemsSource = searchResult;
            }
            else
            {
                Document_List_NewForShipInv.ItemsSource = searchResult;
            }
            // Cleared last, so any further call continues this search instead of restarting it.
            needRenew = false;
        }

        /// <summary>
        /// Sets the pickers from the stored dates and fills the type picker with only the types the
        /// WS load flags allow, in the order quotation, order, shipped, invoiced.
        /// </summary>
        void initPicker()
        {
            DateFrom.Date = dateFrom;
            DateTo.Date = dateTo;

            List<string> choice = new List<string>();
            if (WS.canLoadQUOT)
            {
                choice.Add(StringResources.lbl_quotation);
            }
            if (WS.canLoadOrder)
            {
                choice.Add(StringResources.lbl_Order);
            }
            if (WS.canLoadShip)
            {
                choice.Add(StringResources.lbl_Shipped);
            }
            if (WS.canLoadInv)
            {
                choice.Add(StringResources.lbl_Invoiced);
            }
            completePicker.ItemsSource = choice;
            // The first allowed type is selected and trantp is derived from its text. For example,
            // with quotations not allowed but orders allowed, the first entry is the order label
            // and trantp becomes 0. The mapping expects the picker to have at least one entry.
            completePicker.SelectedIndex = 0;

            if (completePicker.SelectedItem.ToString() == StringResources.lbl_quotation) trantp = 3;
            if (completePicker.SelectedItem.ToString() == StringResources.lbl_Order) trantp = 0;
            if (completePicker.SelectedItem.ToString() == StringResources.lbl_Shipped) trantp = 1;
            if (completePicker.SelectedItem.ToString() == StringResources.lbl_Invoiced) trantp = 2;
        }

        /// <summary>
        /// Runs a new search. Reading the picker here is what updates trantp; changing the picker
        /// only adjusts the screen fields.
        /// </summary>
        async void SearchButtonClicked(object sender, EventArgs ev)
        {
            progress.On();

            string custNoInput = Customer_No?.Text ?? "";
            string custNameInput = Customer_Name?.Text ?? "";
            string orderNoInput = Order_No?.Text ?? "";
            string STNameInput = Ship_To_Name?.Text ?? "";
            string ShipInvNoInput = ShipInv_No?.Text ?? "";

            // trantp must be set before the refresh, which reads it to choose the list, the
            // header, the completed flag and element 6.
            if (completePicker.SelectedItem.ToString() == StringResources.lbl_quotation) trantp = 3;
            if (completePicker.SelectedItem.ToString() == StringResources.lbl_Order) trantp = 0;
            if (completePicker.SelectedItem.ToString() == StringResources.lbl_Shipped) trantp = 1;
            if (completePicker.SelectedItem.ToString() == StringResources.lbl_Invoiced) trantp = 2;

            string completed = string.Empty;

            if (trantp == 0 || (trantp == 3 && (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)))
            {
                if (IncludeCompletedCheckBox.IsChecked)
                {
                    completed = "1";
                }
                else
                {
                    completed = "0";
                }
            }
            else
            {
                completed = "0";
            }

            string[] userInputs = new string[10];
            if (IncludedDateRangeCheckBox.IsChecked)
            {
                if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) >= 0)
                {
                    userInputs = new string[] { custNoInput, custNameInput, orderNoInput, STNameInput, DateFrom.Date.ToString("yyyyMMdd"), DateTo.Date.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), completed, ShipInvNoInput };
                }
                else
                {
                    userInputs = new string[] { custNoInput, custNameInput, orderNoInput, STNameInput, DateFrom.Date.ToString("yyyyMMdd"), DateTo.Date.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), completed };
                }
            }
            else
            {
                if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) >= 0)
                {
                    userInputs = new string[] { custNoInput, custNameInput, orderNoInput, STNameInput, DateTime.MinValue.ToString("yyyyMMdd"), DateTime.MaxValue.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), completed, ShipInvNoInput };
                }
                else
                {
                    userInputs = new string[] { custNoInput, custNameInput, orderNoInput, STNameInput, DateTime.MinValue.ToString("yyyyMMdd"), DateTime.MaxValue.ToString("yyyyMMdd"), trantp.ToString(), lastItemNo.ToString(), completed };
                }
            }

            // needRenew makes the refresh drop the old rows, restart at offset 0 and store the
            // filters it builds as lastSearchInputs.
            needRenew = true;
            await refreshDocumentListView(userInputs);
            
            progress.Off();
        }

        /// <summary>
        /// Handles a picked row. Clearing SelectedItem later in this method raises the event again
        /// with a null item, and that call returns at once.
        /// </summary>
        async void DocumentIsChosen(object sender, SelectedItemChangedEventArgs ev)
        {
            progress.On();
            
            //Reset action
            Sale.nextAction = string.Empty;

            List<PostedInvoice> SobList = new List<PostedInvoice>();
            // A null selection only turns the progress indicator off.
            if (ev.SelectedItem == null)
            {
                progress.Off();
                return;
            }

            toPaymentOnly = false;
            viewOnly = false;

            // The list is disabled while the pick is processed, so a second tap can't start
            // another load. The finally block enables it again and turns progress off on every
            // return path inside the try.
            try {
                ((ListView)sender).IsEnabled = false;

                PostedInvoice selectedInvoice = (PostedInvoice)ev.SelectedItem;
                InvoiceInfo returnedInfo;

                if (trantp != 0 && trantp != 3) //Picked "Ship/ Invoice" in list
                {
                    // With OEINVAL, a shipped row gets sale_picker_i and neither mode flag, so it
                    // goes through the location check below and opens CustomerItem with default
                    // arguments. An invoiced row always ends up with toPaymentOnly or viewOnly.
                    if (trantp == 1)
                    {
                        if (WS.OEINVAL)
                        {
                            Sale.nextAction = StringResources.sale_picker_i;
                        }
                        else
                        {
                            if (WS.OEPAYMAL)
                            {
                                Sale.nextAction = StringResources.sale_picker_paymentOnly;
                                // toPaymentOnly and viewOnly are fields; they are reset at the
                                // start of each pick.
                                toPaymentOnly = true;
                            }
                            else
                            {
                                Sale.nextAction = StringResources.sale_picker_readonly;
                                viewOnly = true;
                            }
                        }
                    }
                    if (trantp == 2)
                    {
                        if (WS.OEPAYMAL)
                        {
                            Sale.nextAction = StringResources.sale_picker_paymentOnly;
                            toPaymentOnly = true;
                        }
                        else
                        {
                            Sale.nextAction = StringResources.sale_picker_readonly;
                            viewOnly = true;
                        }
                    }

                    // Older services and offline mode have only the order number, so the related
                    // shipments or invoices are looked up. None shows an error, one is loaded
                    // directly, and several open ShipOrInvList so the user can choose. Newer
                    // online services load the row's own shipNo directly.
                    if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) < 0 || Model.Functional.GetofflineOrOnlineData.getoffline()) //for old webservice not support new findShipOInvDoc
                    {
                        SobList = await GetofflineOrOnlineData.SearchOrderRelatedDoc(selectedInvoice.orderNo, trantp, WS.currentCompanyName, WS.currentUser);

                        if (SobList.Count == 1)
                        {
                            returnedInfo = await WS.GetCusAndOECommentInvoiceInfoWithTRANTP(selectedInvoice.orderNo, trantp, SobList[0].orderNo, false, WS.currentCompanyName, WS.currentDBID);
                        }
                        else if(SobList.Count < 1)
                        {
                            if (this.trantp == 1)
                            {
                                await this.DisplayAlert(StringResources.prompt_error, StringResources.err_no_shipment_for_orderNo, StringResources.prompt_ok);
                            }
                            else
                            {
                                await this.DisplayAlert(StringResources.prompt_error, StringResources.err_no_invoice_for_orderNo, StringResources.prompt_ok);
                            }
                            return;
                        }
                        else
                        {
                            // The popup takes over from here; the selection is cleared so the same
                            // row can be picked again.
                            await PopupNavigation.Instance.PushAsync(new ShipOrInvList(SobList, selectedInvoice.orderNo, this.trantp, 1), true);
                            ((ListView)sender).SelectedItem = null;
                            return;
                        }
                    }
                    else
                    {
                        returnedInfo = await WS.GetCusAndOECommentInvoiceInfoWithTRANTP(selectedInvoice.orderNo, trantp, selectedInvoice.shipNo, false, WS.currentCompanyName, WS.currentDBID);
                    }

                }
                else
                {
                    // Quotation or order rows. edit, paymentseparated and duplicate mark actions
                    // offered in the ChooseOEOrderAction popup, while toPaymentOnly and viewOnly
                    // lead straight to CustomerItem.
                    bool edit = false;
                    bool paymentseparated = false;
                    bool duplicate = false;

                    if (trantp == 3) //It is quotation
                    {
                        // Edit and payment rights for a quotation apply only while it isn't
                        // completed. A completed quotation can still be duplicated when OEQUOT or
                        // OEQUOTD is set and the CREATIVE customization or a Ver6900+ service is
                        // present.
                        if (!selectedInvoice.isCompleted)
                        {
                            edit = WS.OEQUOT;

                            paymentseparated = WS.OEORDAL || WS.OEPOORD;
                        }

                        if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                        {
                            if (WS.OEQUOT)
                            {
                                duplicate = true;
                            }
                        }

                        if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                        {
                            if (WS.OEQUOTD)
                            {
                                duplicate = true;
                            }
                        }

                        // View-only for a quotation needs OEQUOTV and neither edit nor
                        // paymentseparated. If duplicate is also set, the popup branch below is
                        // checked first and wins.
                        if (!edit && !paymentseparated && WS.OEQUOTV)
                        {
                            viewOnly = true;
                        }
                    }

                    if (trantp == 0) //It is order
                    {
                        if (!selectedInvoice.isCompleted)
                        {
                            // An open order is editable with OEPOORD, or with OEORDAL only while
                            // it is on hold; paymentseparated needs an order not on hold and
                            // OESHIPAL. Example: an open order on hold with only OEORDAL gives
                            // edit true and paymentseparated false.
                            edit = WS.OEPOORD || (WS.OEORDAL && selectedInvoice.onHold);

                            paymentseparated = !selectedInvoice.onHold && WS.OESHIPAL;
                        }

                        if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                        {
                            if (WS.OEPOORD || WS.OEORDAL)
                            {
                                duplicate = true;
                            }
                        }

                        // Without edit or paymentseparated, OEPAYMAL gives payment-only, which
                        // takes precedence over view-only through OEORDV.
                        if (!edit && !paymentseparated && WS.OEPAYMAL)
                        {
                            toPaymentOnly = true;
                        }
                        else if (!edit && !paymentseparated && !WS.OEPAYMAL && WS.OEORDV)
                        {
                            viewOnly = true;
                        }
                    }

                    //If any of them selected
                    if (edit || paymentseparated || duplicate)
                    {
                        // The popup handles the chosen action, and this method ends after clearing
                        // the selection.
                        await PopupNavigation.Instance.PushAsync(new ChooseOEOrderAction(selectedInvoice, trantp, 1, selectedInvoice.isCompleted), true);
                        ((ListView)sender).SelectedItem = null;
                        return;
                    }
                    else if (toPaymentOnly || viewOnly)
                    { //You can view it.
                        returnedInfo = await WS.GetCusAndOECommentInvoiceInfoWithTRANTP(selectedInvoice.orderNo, 0, string.Empty, true, WS.currentCompanyName, WS.currentDBID);

                        // A null result clears the selection and ends the pick without a message
                        // here.
                        if (returnedInfo == null)
                        {
                            ((ListView)sender).SelectedItem = null;
                            return;
                        }
                    }
                    else
                    { //No right to view
                        // The method ends after the message.
                        await this.DisplayAlert(StringResources.prompt_error,StringResources.err_noSecurityRightToDoFurtherAction, StringResources.prompt_ok);
                        return;
                    }
                }

                // The location-right check is skipped in payment-only and view-only modes. For
                // quotations and orders it shows a warning where Cancel ends the pick; a shipped
                // row reaching it gets an error and stops. Invoiced rows always carry a mode flag,
                // so they never fail here.
                if (!Utility.CheckDtlLocationsRight(returnedInfo.saleItems) && !toPaymentOnly && !viewOnly)
                {
                    if (trantp == 0 || trantp == 3)
                    {
                        if (trantp == 3)
                        {
                            if (!await this.DisplayAlert(StringResources.prompt_warn, StringResources.warn_ItemLineLocationRightNotLoadLine, StringResources.prompt_ok, StringResources.prompt_cancel))
                            {
                                return;
                            }
                        }

                        if (trantp == 0)
                        {
                            if (!await this.DisplayAlert(StringResources.prompt_warn, StringResources.warn_ItemLineLocationRightLineQtyToZero, StringResources.prompt_ok, StringResources.prompt_cancel))
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        await this.DisplayAlert(StringResources.prompt_error, StringResources.err_ItemLineLocationRight, StringResources.prompt_ok);
                        return;
                    }    
                }

                if (!await Utility.PrepareDocumentInfo(returnedInfo, false))
                { //If any of the preparations are wrongly done, return.
                    return;
                }

                //Add current pending payment to correct localtion.
                Localfunction.AddPendingPayment();

                // Payment-only and view-only open CustomerItem with those flags. Every other path
                // that reaches this point, such as a shipped row with OEINVAL, opens it with
                // default arguments.
                if (toPaymentOnly || viewOnly)
                {
                    await this.Navigation.PushAsync(new CustomerItem(false, toPaymentOnly, false, viewOnly));
                }
                else
                {
                    await this.Navigation.PushAsync(new CustomerItem());
                }

                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception e)
            {
                // Any exception from the lookups, popups or navigation is shown as an error
                // message.
                await this.DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
            }
            finally
            {
                ((ListView)sender).IsEnabled = true;
                progress.Off();
            }
        }

        /// <summary>
        /// Removes the first row whose orderNo matches from the bound collection, which updates the
        /// visible list. With no match nothing changes, and only one row is removed even if several
        /// share the number.
        /// </summary>
        public void DeleteListItem(string OrderNum)
        {
            if (searchResult.Where(x => x.orderNo == OrderNum).Count() > 0)
            {
                searchResult.Remove(searchResult.Where(x => x.orderNo == OrderNum).First());
            }
        }

        // DatePicker limit control -->
        private async void DateFrom_DateSelected(object sender, DateChangedEventArgs e)
        {
            // A start date after the stored end date is rejected and the picker goes back to the
            // last accepted start. Example: with the end on the 10th, choosing the 12th reverts,
            // while choosing the 10th is kept because equal dates pass.
            if (DateTime.Compare(DateFrom.Date, dateTo) > 0)
            {
                await this.DisplayAlert(StringResources.prompt_error, StringResources.err_dateTooLate, StringResources.prompt_ok);
                DateFrom.Date = dateFrom;
            }
            else
            {
                dateFrom = DateFrom.Date;
            }
        }

        private async void DateTo_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The matching check for the end date: a date earlier than the stored start is
            // rejected and reverted.
            if (DateTime.Compare(DateTo.Date, dateFrom) < 0)
            {
                await this.DisplayAlert(StringResources.prompt_error, StringResources.err_dateTooEarly, StringResources.prompt_ok);
                DateTo.Date = dateTo;
            }
            else
            {
                dateTo = DateTo.Date;
            }
        }

        /// <summary>
        /// Updates the filter fields for the newly picked type. trantp is not changed here; it is
        /// read from the picker on the next search.
        /// </summary>
        private void DocTypeChanged(object sender, EventArgs e)
        {
            // The include-completed box is usable only for orders, or for quotations with CREATIVE
            // or a Ver6900+ service, and only online. Otherwise it is unchecked and disabled, so
            // the completed flag goes out as "0".
            if (completePicker.SelectedItem.ToString() == StringResources.lbl_Order || (completePicker.SelectedItem.ToString() == StringResources.lbl_quotation && (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)))
            {
                if (!Model.Functional.GetofflineOrOnlineData.getoffline())
                {
                    IncludeCompletedCheckBox.IsEnabled = true;
                    IncludeCompletedCheckBox.Color = Color.FromHex("5681ba");
                }
                else
                {
                    IncludeCompletedCheckBox.IsChecked = false;
                    IncludeCompletedCheckBox.IsEnabled = false;
                    IncludeCompletedCheckBox.Color = Color.LightGray;
                }
            }
            else
            {
                IncludeCompletedCheckBox.IsChecked = false;
                IncludeCompletedCheckBox.IsEnabled = false;
                IncludeCompletedCheckBox.Color = Color.LightGray;
            }


            // On VerForCyroTor+ services, shipped and invoiced searches swap the customer name
            // field for the shipment or invoice number field and move Ship_To_Name to row 1. Every
            // other case restores the default layout.
            if (completePicker.SelectedItem.ToString() == StringResources.lbl_Shipped || completePicker.SelectedItem.ToString() == StringResources.lbl_Invoiced)
            {
                if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCyroTor) >= 0)
                {
                    Customer_Name.IsVisible = false;
                    Ship_To_Name.SetValue(Grid.RowProperty, 1);
                    ShipInv_No.IsVisible = true;
                    if (completePicker.SelectedItem.ToString() == StringResources.lbl_Shipped)
                    {
                        ShipInv_No.Placeholder = StringResources.lbl_ShipmentNo;
                    }
                    else
                    {
                        ShipInv_No.Placeholder = StringResources.lbl_InvoiceNo;
                    }
                }
                else
                {
                    ShipInv_No.IsVisible = false;
                    Ship_To_Name.SetValue(Grid.RowProperty, 0);
                    Customer_Name.IsVisible = true;
                }
            }
            else
            {
                ShipInv_No.IsVisible = false;
                Ship_To_Name.SetValue(Grid.RowProperty, 0);
                Customer_Name.IsVisible = true;
            }
            // Clearing runs on every type change, so filters typed for one type aren't carried
            // into the next search.
            ClearSearchInput();
        }

        /// <summary>
        /// The date pickers are enabled only while the range is on. When it is off, the refresh
        /// sends the full DateTime range instead of their dates.
        /// </summary>
        void DateRangeChecked(object sender, CheckedChangedEventArgs e)
        {
            if (e.Value)
            {
                DateFrom.IsEnabled = true;
                DateTo.IsEnabled = true;
            }
            else
            {
                DateFrom.IsEnabled = false;
                DateTo.IsEnabled = false;
            }
        }
        
        private void ClearButtonClicked(object sender, EventArgs e)
        {
            ClearSearchInput();
        }
        /// <summary>
        /// Clears the order number, ship-to, customer number and customer name filters; ShipInv_No,
        /// the dates and the checkboxes keep their values.
        /// </summary>
        private void ClearSearchInput()
        {
            Order_No.Text = "";
            Ship_To_Name.Text = "";
            Customer_No.Text = "";
            Customer_Name.Text = "";
        }
       
    }
}
