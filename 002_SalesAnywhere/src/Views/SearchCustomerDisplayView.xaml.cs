/*
 * Searches customers by ID, name, phone and city, and shows the matches in a list that fetches the
 * next page whenever its last row scrolls into view. Choosing a row checks the customer's credit
 * limit, promotion usage and eligibility, and miscellaneous charges in the customer's currency. It
 * then loads the customer's full details and first ship-to address into shared state and routes on
 * the host-set toGo value. Paging shares searchResult, loadList, needRenew and lastItemNo.
 * Progress is shown on a SearchCustomer_Page at the top of the navigation stack, or on a
 * ChangeCustomerPhone popup at the top of the popup stack.
 */
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using SalesAnywhere.Views.AR;
using SalesAnywhere.Views.OE;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchCustomerDisplayView : StackLayout
    {
        /// <summary>
        /// Results gathered across every page of the current search; rows already present are not
        /// added again.
        /// </summary>
        private ObservableCollection<Customer> searchResult;
        /// <summary>
        /// Whether another page may be requested. It turns false once a fetch fails or returns
        /// nothing, and after the first successful fetch when the service version is below
        /// VerForCreativeUAT.
        /// </summary>
        private bool loadList = true;
        /// <summary>
        /// Set by SearchButtonClicked so the next refresh discards earlier results and starts again
        /// from offset zero; each refresh clears it when done.
        /// </summary>
        private bool needRenew;
        /// <summary>
        /// Number of results already held. On newer services it is sent as the paging offset.
        /// </summary>
        private int lastItemNo;
        /// <summary>
        /// Routing mode, compared against the constants below in CustomerIsChosen. It is read only
        /// when a row is chosen, so the host can set it after construction.
        /// </summary>
        public int toGo;
        public string QuoteNumebr = "";
        /// <summary>
        /// toQuotation_OE also serves as the document type argument when a quotation promotion is
        /// loaded.
        /// </summary>
        public const int toQuotation_OE = 3;
        public const int toSales_OE = 4;
        public const int fromChangeCustomerPhone = 7;
        public const int toSales_AR = 8;
        /// <summary>
        /// Index and page at the top of the navigation stack. Each handler re-reads them because
        /// this view may sit in a page or under a popup.
        /// </summary>
        private int contentPageIndex;
        private Page currContentPage;

        public SearchCustomerDisplayView()
        {
            InitializeComponent();

            // Shows the HomePage progress indicator only while the constructor runs.
            contentPageIndex = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
            currContentPage = Application.Current.MainPage.Navigation.NavigationStack[contentPageIndex];
            if (currContentPage is HomePage)
            {
                ((HomePage)currContentPage).progress.On();
            }


            //get data while customer scrolls to bottom
            Customer_List.ItemAppearing += async (sender, e) => {
                if (searchResult.Count > 0 && e.Item == searchResult[searchResult.Count - 1])
                {
                    await RefreshCustomerListView();
                }
            };

            // Runs the first search at once with whatever the filter entries hold; the null sender
            // and args are never read by the handler.
            SearchButtonClicked(null, null);

            // Selection is wired after the first search has started.
            Customer_List.ItemSelected += CustomerIsChosen;

            // SearchButtonClicked is async void and not awaited, so this runs as soon as the
            // search hits its first pending await, not after results arrive.
            if (currContentPage is HomePage)
            {
                ((HomePage)currContentPage).progress.Off();
            }
        }

        /// <summary>
        /// Starts a fresh search: shows progress on the host, forces a reset through needRenew,
        /// awaits the refresh, then hides progress and resets the SearchCustomer_Page toolbar.
        /// </summary>
        private async void SearchButtonClicked(object sender, EventArgs args)
        {
            contentPageIndex = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
            currContentPage = Application.Current.MainPage.Navigation.NavigationStack[contentPageIndex];
            // The host is either a SearchCustomer_Page on the navigation stack or a
            // ChangeCustomerPhone popup on top of the popup stack; with neither, no indicator is
            // shown.
            if (currContentPage is SearchCustomer_Page)
            {
                ((SearchCustomer_Page)currContentPage).progress.On();
            }else if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack != null && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack[Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count - 1] is ChangeCustomerPhone)
            {
                ((ChangeCustomerPhone)Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack[Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count - 1]).progress.On();
            }
            
            
            // Without this, a new search would append to the previous results and keep the old
            // offset.
            needRenew = true;
            await RefreshCustomerListView();

            if (currContentPage is SearchCustomer_Page)
            {
                ((SearchCustomer_Page)currContentPage).progress.Off();
                ((SearchCustomer_Page)currContentPage).ResetToolBarItems();
            }else if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack != null && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack[Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count - 1] is ChangeCustomerPhone)
            {
                ((ChangeCustomerPhone)Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack[Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count - 1]).progress.Off();
            }
            
        }

        /// <summary>
        /// Fetches one page of customers and appends new ones to searchResult. After a reset it
        /// first clears the list and offset; it does nothing once loadList is false.
        /// </summary>
        private async Task RefreshCustomerListView()
        {
            if (needRenew)
            {
                loadList = true;
                searchResult = new ObservableCollection<Customer>();
                // A fresh empty source clears the visible rows while the request is pending.
                Customer_List.ItemsSource = new ObservableCollection<Customer>();
                lastItemNo = 0;
            }

            // Reached from scroll events after the last page, so no further service call is made.
            if (!loadList)
            {
                return;
            }
            ObservableCollection<Customer> tempCollection = null;
            try{
                // The null-conditional reads turn missing entries into empty strings.
                string cid = Cust_ID?.Text ?? "";
                string cname = Customer_Name?.Text ?? "";
                string tele = Phone_No?.Text ?? "";
                string city = City_Name?.Text ?? "";

                string[] result = new string[] { cid, cname, tele, city };
                // Older services take four fields {id, name, phone, city}. Newer ones take six,
                // with the offset and "0" inserted after the name. For example, after 20 results
                // the array is {id, name, "20", "0", phone, city}.
                if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCreativeUAT) >= 0)
                {
                    result = new string[] { cid, cname, lastItemNo.ToString(), "0", tele, city };
                }


                // SearchActivity.SearchCustomer receives the filter array built above.
                tempCollection = await SearchActivity.SearchCustomer(result);
            }
            catch (Exception ex)
            {
                
                // The error is shown on whatever page is now on top. tempCollection stays null, so
                // paging stops until a new search.
                contentPageIndex = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
                currContentPage = Application.Current.MainPage.Navigation.NavigationStack[contentPageIndex];
                await currContentPage.DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            if (tempCollection != null && tempCollection.Count > 0)
            {
                foreach (Customer obj in tempCollection)
                {
                    // Duplicate rows across pages are skipped using Customer's Equals.
                    if (!searchResult.Contains(obj))
                    {
                        searchResult.Add(obj);
                    }
                }
                // Older services return everything at once, so no more pages are requested.
                if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCreativeUAT) < 0)
                {
                    loadList = false;
                }
            }
            else
            {
                loadList = false;
            }
            // The next offset. For example, 20 results then 15 more gives 20 and then 35.
            lastItemNo = searchResult.Count;
            // Swaps the placeholder collection for the real one so later appends show directly in
            // the list.
            Customer_List.ItemsSource = searchResult;
            needRenew = false;
        }

        /// <summary>
        /// Only empties the filter entries; a new search still needs the search button.
        /// </summary>
        private void ClearButtonClicked(object sender, EventArgs e)
        {
            Cust_ID.Text = "";
            Customer_Name.Text = "";
            Phone_No.Text = "";
            City_Name.Text = "";
        }

        /// <summary>
        /// Handles a chosen row. The checks run in order and any of them can stop the flow. It then
        /// commits Utility.selectedCustomer, applies any home-page promotion, removes dropped
        /// miscellaneous charges and navigates by toGo. The finally block always restores progress
        /// and selection.
        /// </summary>
        private async void CustomerIsChosen(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem in finally raises this event again with null, and that call is
            // ignored here.
            if (e.SelectedItem == null) return;

            try
            {
                contentPageIndex = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
                currContentPage = Application.Current.MainPage.Navigation.NavigationStack[contentPageIndex];
                if (currContentPage is SearchCustomer_Page)
                {
                    ((SearchCustomer_Page)currContentPage).progress.On();
                }
                else if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack != null && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack[Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count - 1] is ChangeCustomerPhone)
                {
                    ((ChangeCustomerPhone)Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack[Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count - 1]).progress.On();
                }



                Customer selectedCustomer = (Customer)e.SelectedItem;

                // The over-credit warning applies only to new OE sales. Cancel leaves without
                // changing any state, and finally still runs.
                if (selectedCustomer.hasSetCreditLimit
                    && this.toGo == toSales_OE
                    && (selectedCustomer.amtOfBalance > selectedCustomer.amtOfCreditLimit)
                )
                {
                    if (!await currContentPage.DisplayAlert(
                        StringResources.prompt_warn, StringResources.msg_custOverCreditLimitOrderwillOnHold, StringResources.prompt_ok, StringResources.prompt_cancel))
                    { 
                        return; 
                    }
                }

                if (Utility.LastPromotion != null)
                {
                    // A previously scanned promotion is re-queried for this customer. A "002"
                    // result blocks the choice with the usage-exceeded message.
                    if ((await Utility.GetPromotion(Utility.LastPromotion.ScannedString, selectedCustomer.customerId)).ReturnResult == "002")
                    {
                        await currContentPage.DisplayAlert(StringResources.prompt_error, StringResources.prompt_customerUseTimeExceeded, StringResources.prompt_ok);
                        return;
                    }
                }


                // Full customer details, which the rest of this method builds on and finally
                // stores as the selected customer.
                Customer customerWithInfo = await WS.GetCustomerInfoWithPXList(selectedCustomer.customerId, WS.currentCompanyName);
                // A home-page promotion that is not for all customers needs the customer ID to be
                // listed in CustomerGroups; otherwise the choice is refused.
                if (Utility.isPromotionFromHomePage && !Utility.LastPromotion.AllCustomers && !(Utility.LastPromotion.CustomerGroups.Where(c => c == customerWithInfo.customerId).Any()))
                {
                    await currContentPage.DisplayAlert(StringResources.prompt_message, StringResources.prompt_promotion_not_for_customer, StringResources.prompt_ok);

                    if (currContentPage is SearchCustomer_Page)
                    {
                        ((SearchCustomer_Page)currContentPage).progress.Off();
                    }
                    else if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack != null && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack[Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count - 1] is ChangeCustomerPhone)
                    {
                        ((ChangeCustomerPhone)Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack[Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count - 1]).progress.Off();
                    }
                    return;
                }
                // The returned ship-to list is attached to the customer.
                List<LocationDetail> returnedList = await WS.GetCustomerShipToLocation(selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID);

                customerWithInfo.shipLocation = returnedList;
                // The first ship-to location fills the shipment fields. With an empty list they
                // keep the values from GetCustomerInfoWithPXList.
                if (customerWithInfo.shipLocation.Count >= 1)
                {
                    customerWithInfo.shipmentAddress1 = customerWithInfo.shipLocation[0].address1;
                    customerWithInfo.shipmentAddress2 = customerWithInfo.shipLocation[0].address2;
                    customerWithInfo.shipmentAddress3 = customerWithInfo.shipLocation[0].address3;
                    customerWithInfo.shipmentAddress4 = customerWithInfo.shipLocation[0].address4;
                    customerWithInfo.shipmentState = customerWithInfo.shipLocation[0].state;
                    customerWithInfo.shipmentCountry = customerWithInfo.shipLocation[0].country;
                    customerWithInfo.shipmentCity = customerWithInfo.shipLocation[0].city;
                    customerWithInfo.shipmentPostal = customerWithInfo.shipLocation[0].postalCode;
                    customerWithInfo.shipmentName = customerWithInfo.shipLocation[0].description;
                    customerWithInfo.shipmentPhone = customerWithInfo.shipLocation[0].telephone;
                    customerWithInfo.shipmentFax = customerWithInfo.shipLocation[0].fax;
                    customerWithInfo.shipmentEmail = customerWithInfo.shipLocation[0].email;
                    customerWithInfo.shipmentContact = customerWithInfo.shipLocation[0].contactName;
                    customerWithInfo.shipmentContactPhone = customerWithInfo.shipLocation[0].contactPhone;
                    customerWithInfo.shipmentContactFax = customerWithInfo.shipLocation[0].contactFax;
                    customerWithInfo.shipmentContactEmail = customerWithInfo.shipLocation[0].contactEmail;
                }


                // These two lists are filled only when changing the customer on a service at
                // Ver6900 or later; otherwise nothing is removed later.
                var MiscCurrentlyExist = new List<SaleItem>();
                var MiscNeedToRemove = new List<string>();
               
               
                if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0 && toGo == fromChangeCustomerPhone)
                {

                    // Miscellaneous charges available in the new customer's currency.
                    MiscCurrentlyExist = (await SearchActivity.SearchMiscellaneousItem(customerWithInfo.currency, "0", string.Empty, string.Empty)).ToList();

                    foreach (SaleItem saleItem in Utility.saleItemCollection)
                    {
                        // Existing lines of itemType "2" whose trimmed item number is not in that
                        // list are marked for removal.
                        if (saleItem.itemType == "2" && MiscCurrentlyExist.Where(x => x.itemNo.Trim() == saleItem.itemNo.Trim()).Count() < 1)
                        {
                            MiscNeedToRemove.Add(saleItem.itemNo);
                        }
                    }

                    var done = true;
                    // The warning lists each marked code on its own line. Cancel returns before
                    // the customer is committed, so the order stays unchanged.
                    if (MiscNeedToRemove.Count > 0)
                    {
                        string msg = "";
                        foreach (string s in MiscNeedToRemove) {
                            msg += s + Environment.NewLine;
                        }

                        done = await currContentPage.DisplayAlert(
                            StringResources.prompt_warn,
                            $"{string.Format(StringResources.warn_MiscChargeWillRemoveForCustomerCcy, customerWithInfo.currency)}{Environment.NewLine}{msg}",
                            StringResources.prompt_yes, StringResources.prompt_cancel
                        );
                    }
                    if (!done) { return; }

                }
                // The customer is committed only after every check above has passed.
                Utility.selectedCustomer = customerWithInfo;
                // A new sale starts with no lines, while a customer change keeps the current
                // lines.
                if (toGo != fromChangeCustomerPhone)
                {
                    Utility.saleItemCollection = new ObservableCollection<SaleItem>();
                }
                

                if (Utility.isPromotionFromHomePage)
                {
                    // A type "Q" promotion loads its referenced quotation as a new document, with
                    // toQuotation_OE as the document type.
                    if (Utility.LastPromotion.Type == "Q")
                    {
                        InvoiceInfo returnedInfo = await WS.GetCusAndOECommentInvoiceInfoWithTRANTP(Utility.LastPromotion.QuotationNo, toQuotation_OE, string.Empty, false, WS.currentCompanyName, WS.currentDBID);

                        if (!Utility.CheckDtlLocationsRight(returnedInfo.saleItems))
                        {
                            // Declining keeps the customer already committed but leaves without
                            // loading the quotation. Accepting drops the lines at locations
                            // outside WS.CanAccessLocation.
                            if (!await currContentPage.DisplayAlert(StringResources.prompt_warn, StringResources.warn_ItemLineLocationRightNotLoadLine, StringResources.prompt_ok, StringResources.prompt_cancel))
                            {
                                return;
                            }
                            // Iterates a ToList copy so lines can be removed from the original
                            // list during the loop.
                            foreach (SaleItem item in returnedInfo.saleItems.ToList())
                            {
                                if (!WS.CanAccessLocation.Contains(item.location))
                                {
                                    returnedInfo.saleItems.Remove(item);
                                }
                            }
                        }

                        // The item collection is emptied after preparation and refilled below from
                        // the quotation's lines.
                        bool prepared = await Utility.PrepareDocumentInfo(returnedInfo, true);
                        Utility.saleItemCollection = new ObservableCollection<SaleItem>();
                        if (!prepared)
                        {
                            if (currContentPage is SearchCustomer_Page)
                            {
                                ((SearchCustomer_Page)currContentPage).progress.Off();
                                return;
                            }
                            else if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack != null && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack[Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count - 1] is ChangeCustomerPhone)
                            {
                                ((ChangeCustomerPhone)Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack[Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count - 1]).progress.Off();
                            }
                            return;
                        }

                        // -1 marks the document as not yet saved.
                        Sale.currentDocType = -1;
                        List<SaleItem> relatedItems = returnedInfo.saleItems;
                        // Each quotation line is tied to the promotion, its loaded quantity
                        // becomes the promotion minimum, and its location is replaced with the
                        // default location.
                        relatedItems.ForEach(a => { a.UsedPromotion = Utility.LastPromotion; a.MinQtyForPromotion = a.quantity; a.UsedPromotion = Utility.LastPromotion;a.location = Utility.defaultLocation; });

                        // Each line gets stock info, is flagged new and is tracked in
                        // addedItemCollection so it is saved as an added line.
                        foreach (SaleItem saleItem in relatedItems)
                        {
                            Utility.saleItemCollection.Add(saleItem);
                            await Utility.AddStockInfo(saleItem.itemNo);
                            saleItem.isNew = true;
                            Utility.addedItemCollection.Add(saleItem);
                            Sale.hasEdit = true;


                        }
                    }
                    else if (Utility.LastPromotion.Type == "I")
                    {
                        Sale.currentDocType = -1;
                        if (currContentPage is SearchCustomer_Page)
                        {
                            ((SearchCustomer_Page)currContentPage).progress.On();
                        }
                        else if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack != null && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack[Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count - 1] is ChangeCustomerPhone)
                        {
                            ((ChangeCustomerPhone)Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack[Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count - 1]).progress.On();
                        }
                        // A type "I" promotion adds its single item, looked up for the selected
                        // customer.
                        WS.OEItems = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, new List<string>() { Utility.LastPromotion.ItemNo });
                        if (WS.OEItems != null)
                        {
                            SaleItem tempItem = await WS.GetOESaleItem(WS.OEItems[0].itemNo, Utility.isPromotionFromHomePage, null, 1d);
                            // Finds an existing line with the same item, location and UOM; IndexOf
                            // gives -1 when there is none.
                            int index = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection.Where(x => x.itemNo.Equals(tempItem.itemNo) && x.location.Equals(tempItem.location) && x.uom.Equals(tempItem.uom)).FirstOrDefault());

                            tempItem.LinePriceList = Utility.LastPromotion.PriceList;
                            tempItem.UsedPromotion = Utility.LastPromotion;
                            if (index >= 0)
                            {
                                // A matching line gains one unit and its price is reloaded for the
                                // new quantity, instead of a second line being added.
                                Utility.saleItemCollection[index].quantity += 1;
                                await Utility.saleItemCollection[index].LoadPrice(Utility.currentType, Utility.selectedCustomer, false);
                                if (Sale.currentDocType != -1)
                                {
                                    Sale.hasEdit = true;
                                }
                            }
                            else
                            {
                                if (Sale.currentDocType != -1)
                                {
                                    tempItem.isNew = true;
                                    Utility.addedItemCollection.Add(tempItem);
                                    Sale.hasEdit = true;
                                }

                                Utility.saleItemCollection.Add(tempItem);                          
                                await Utility.AddStockInfo(tempItem.itemNo);

                            }
                        }
                        else
                        {
                            // A failed item lookup only shows an error; navigation still goes
                            // ahead.
                            await currContentPage.DisplayAlert(StringResources.prompt_error, StringResources.err_scanFailed_itemInfo, StringResources.prompt_ok);
                        }
                    }
                    
                }
                // Removes the first line of type "2" for each code the user agreed to drop in the
                // currency check.
                if (MiscNeedToRemove.Count > 0)
                {
                    foreach (string miscCode in MiscNeedToRemove)
                    {
                        SaleItem temp = Utility.saleItemCollection.Where(x => x.itemType == "2" && x.itemNo == miscCode).FirstOrDefault();
                        if (temp != null)
                        {
                            Utility.saleItemCollection.Remove(temp);
                        }
                    }
                }
                Sale.invoice = null;
                // AR, OE and quotation modes push their next page. The customer-change mode
                // updates the current CustomerItem page instead.
                switch (toGo)
                {
                    case toSales_AR:
                        Utility.bFromQR = false;
                        Utility.currentType = Utility.SALE_TYPE_AR;
                        await currContentPage.Navigation.PushAsync(new SalesPage_AR());

                        break;
                    case toSales_OE:
                        Utility.bFromQR = false;
                        Utility.currentType = Utility.SALE_TYPE_OE;
                        Sale.nextAction = string.Empty;
                        await currContentPage.Navigation.PushAsync(new CustomerItem(false, false, false, false));

                        break;
                    case toQuotation_OE:
                        Utility.bFromQR = false;
                        Utility.currentType = Utility.SALE_TYPE_QUOTE;
                        // Quotation mode also records the quotation stage for the next post.
                        Utility.nextPostDocType = Utility.SALE_STAGE_QUOTATION;
                        Sale.nextAction = string.Empty;
                        await currContentPage.Navigation.PushAsync(new SearchItem(false));
                        break;
                    case fromChangeCustomerPhone:
                        // Requires a CustomerItem at the top of the navigation stack and a
                        // ChangeCustomerPhone popup on top; otherwise the casts throw and the
                        // catch shows the error.
                        var successful = await ((CustomerItem)currContentPage).AfterChangeCustomer();
                        ((CustomerItem)currContentPage).initPicker();
                        ((ChangeCustomerPhone)Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack[Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count - 1]).progress.Off();
                        // The popup closes only when AfterChangeCustomer reports success, so on
                        // failure the user stays in it.
                        if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0 & successful)
                        {
                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                        }
                        break;
                    // Any other toGo value stores the customer without navigating.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                await currContentPage.DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            finally
            {
                // Runs after early returns too, so progress never stays on. Clearing the selection
                // lets the same row be chosen again.
                if (currContentPage is SearchCustomer_Page)
                {
                    ((SearchCustomer_Page)currContentPage).ResetToolBarItems();
                    ((SearchCustomer_Page)currContentPage).progress.Off();
                }
                else if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack != null && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack[Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count - 1] is ChangeCustomerPhone)
                {
                    ((ChangeCustomerPhone)Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack[Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count - 1]).progress.Off();
                }
                ((ListView)sender).SelectedItem = null;
            }

        }

        /// <summary>
        /// Closes the top popup when one is open; otherwise pops the page last recorded in
        /// currContentPage.
        /// </summary>
        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack != null && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            }
            else
            {
                await currContentPage.Navigation.PopAsync();
            }
        }
    }
}
