/*
 * Lets the user search for a customer and pick one, then hands that customer to the sales flow
 * chosen by the route code in toGo. Each constructor records the page on top of the navigation
 * stack, hooks list scrolling to RefreshCustomerListView, and may run a first search.
 * RefreshCustomerListView loads results into searchResult page by page, using needRenew, loadList
 * and lastItemNo to control paging. CustomerIsChosen loads the full customer record and ship-to
 * address, runs the currency, hold and credit checks, and stores the customer in Utility statics.
 * It then applies any home-page promotion and navigates by toGo. DrillDown_Clicked shows a detail
 * popup with the customer's receivable documents, and CancelButton_Clicked closes whatever popup
 * or page is on top.
 */
using Rg.Plugins.Popup.Services;
using SalesAnywhere.Model.Functional;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SalesAnywhere.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PosCustDisplayView : StackLayout
    {
        /// <summary>
        /// Route codes for toGo. The switch in CustomerIsChosen uses them to decide what follows a
        /// selection, and each value is distinct so each case matches one route. toQuotation_OE is
        /// also passed as the document-type argument when a quotation promotion is loaded.
        /// </summary>
        public const int toQuotation_OE = 3;
        public const int toSales_OE = 4;
        public const int toPos_OE = 5;
        public const int toSales_AR = 8;
        public const int fromQR = 6;
        public const int fromNewPOS = 7;
        public const int fromChangeCustomer = 9;
        /// <summary>
        /// When true, CustomerIsChosen ignores the OK button completely.
        /// </summary>
        public bool drilldownclick = false;
        /// <summary>
        /// The parameterless constructor leaves this at 0. No case in the switch matches 0, so the
        /// customer is stored but no navigation happens.
        /// </summary>
        public int toGo;

        /// <summary>
        /// The top page is captured once, at construction, and later navigation does not change it.
        /// currContentPage hosts every alert, pushes the next page, and is type-checked in the
        /// fromChangeCustomer route.
        /// </summary>
        private int contentPageIndex;
        private Page currContentPage;

        private string QuoteNumebr = "";
        /// <summary>
        /// Holds the customers accumulated over all loaded pages and is bound to Customer_List. A
        /// new search replaces it with a fresh collection, and each later page adds to the same
        /// instance.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<SalesAnywhere.Model.Class.Customer> searchResult = null;

        /// <summary>
        /// Set by SearchButtonClicked so that the next refresh starts again from the first page. It
        /// is cleared at the end of every refresh.
        /// </summary>
        private bool needRenew = false;
        /// <summary>
        /// Holds the number of customers already kept. Newer web services receive it as the paging
        /// offset for the next request.
        /// </summary>
        private int lastItemNo = 0;

        /// <summary>
        /// Turns false when a page returns nothing, or, on older services, after the first
        /// non-empty page. From then on, scrolling to the end triggers no more requests until a new
        /// search resets it.
        /// </summary>
        private bool loadList = true;

        public PosCustDisplayView()
        {
            // InitializeComponent must run first, because the named controls such as Customer_List
            // are null until it does.
            InitializeComponent();

            contentPageIndex = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
            currContentPage = Application.Current.MainPage.Navigation.NavigationStack[contentPageIndex];

            // Loads more results as the user scrolls. When the last loaded customer scrolls into
            // view, the next page is requested. The == compares object references, so only that
            // exact instance triggers the request.
            Customer_List.ItemAppearing += async (sender, e) =>
            {
                if (searchResult.Count > 0 && e.Item == searchResult[searchResult.Count - 1])
                {
                    await RefreshCustomerListView();
                }
            };

            // The first search runs unless the current page is PosPage and either the CREATIVE or
            // the SYVOBEX customization is present. For example, on PosPage with CREATIVE, the
            // list stays empty until the user presses Search.
            if (!(currContentPage is SalesAnywhere.Views.OE.PosPage) || ((currContentPage is SalesAnywhere.Views.OE.PosPage) && !Model.Functional.WS.customizations.Contains("CREATIVE") && !Model.Functional.WS.customizations.Contains("SYVOBEX")))
            {
                SearchButtonClicked(null, null);
            }
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but it takes the route code that
        /// CustomerIsChosen follows after a selection.
        /// </summary>
        public PosCustDisplayView(int chosenFunction)
        {
            InitializeComponent();

            contentPageIndex = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
            currContentPage = Application.Current.MainPage.Navigation.NavigationStack[contentPageIndex];
            toGo = chosenFunction;

            Customer_List.ItemAppearing += async (sender, e) =>
            {
                if (searchResult.Count > 0 && e.Item == searchResult[searchResult.Count - 1])
                {
                    await RefreshCustomerListView();
                }
            };

            // For fromNewPOS the list starts empty, and every other route searches immediately
            // with blank keywords.
            if (toGo != fromNewPOS)
            {
                SearchButtonClicked(null, null);
            }
        }

        /// <summary>
        /// Same as the one-argument constructor, and it also keeps docnum in QuoteNumebr.
        /// </summary>
        public PosCustDisplayView(int chosenFunction, string docnum)
        {
            InitializeComponent();

            contentPageIndex = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
            currContentPage = Application.Current.MainPage.Navigation.NavigationStack[contentPageIndex];
            toGo = chosenFunction;

            QuoteNumebr = docnum;

            Customer_List.ItemAppearing += async (sender, e) =>
            {
                if (searchResult.Count > 0 && e.Item == searchResult[searchResult.Count - 1])
                {
                    await RefreshCustomerListView();
                }
            };

            if (toGo != fromNewPOS)
            {
                SearchButtonClicked(null, null);
            }
        }

        /// <summary>
        /// The constructors also call this handler, with null arguments. Disabling the button keeps
        /// a second search from starting while one is awaited. Setting needRenew makes the refresh
        /// discard the old results and start at offset 0.
        /// </summary>
        private async void SearchButtonClicked(System.Object sender, System.EventArgs args)
        {
            SearchButton.IsEnabled = false;
                      
            needRenew = true;
           
            await RefreshCustomerListView();
            
            SearchButton.IsEnabled = true;
        }
        
        /// <summary>
        /// Fetches one page of matching customers and appends it to searchResult. Both a new search
        /// and end-of-list scrolling reach this method, and the shared paging fields decide whether
        /// it resets, loads or returns early.
        /// </summary>
        private async System.Threading.Tasks.Task RefreshCustomerListView()
        {
            if (needRenew)
            {
                // Resets paging for a new search. Binding an empty collection clears the visible
                // list while the request runs.
                loadList = true;
                searchResult = new System.Collections.ObjectModel.ObservableCollection<Model.Class.Customer>();
                Customer_List.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<Model.Class.Customer>();
                lastItemNo = 0;
            }
            // Once the end of the results has been reached, scroll-triggered calls stop here
            // without calling the service.
            if (!loadList)
                return;

            System.Collections.ObjectModel.ObservableCollection<Model.Class.Customer> tempCollection = null;

            try
            {
                // Each keyword falls back to an empty string when the entry or its text is null,
                // so the search never receives null.
                string custID_Keyword = Cust_ID?.Text ?? "";
                string custName_Keyword = Customer_Name?.Text ?? "";
                string custTel_Keyword = Phone_No?.Text ?? "";
                string custCity_Keyword = City_Name?.Text ?? "";
                string[] keyword = { custID_Keyword, custName_Keyword, custTel_Keyword, custCity_Keyword };
                // Services at or above VerForCreativeUAT take six keywords, with the offset and
                // "0" placed after the name. For example, after 50 customers are kept, the next
                // request sends "50" as the third keyword. Older services take the four keywords
                // alone.
                if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCreativeUAT) >= 0)
                {
                    keyword = new string[] { custID_Keyword, custName_Keyword, lastItemNo.ToString(), "0", custTel_Keyword, custCity_Keyword };
                }
                tempCollection = await SearchActivity.SearchCustomer(keyword);
            }
            catch (Exception e)
            {
                // After a failure, tempCollection stays null. The else branch below then stops
                // further loading, and the results already loaded stay bound.
                await currContentPage.DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
            }

            if (tempCollection != null && tempCollection.Count > 0)
            {
                foreach (Model.Class.Customer c in tempCollection)
                {
                    // Customers already in the list, as Customer equality defines it, are skipped,
                    // so overlapping pages do not show duplicates.
                    if (!searchResult.Contains(c))
                    {
                        searchResult.Add(c);
                    }
                }

                // Older services do not receive an offset, so one non-empty answer is treated as
                // the complete result.
                if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.VerForCreativeUAT) < 0)
                {
                    loadList = false;
                }
            }
            else
            {
                loadList = false;
            }

            // The next offset equals the number of customers kept. If a page held duplicates that
            // were skipped, this is lower than the rows fetched.
            lastItemNo = searchResult.Count;
            // The binding points back to searchResult, so customers added by later pages appear
            // through the ObservableCollection.
            Customer_List.ItemsSource = searchResult;
            needRenew = false;
        }

        private async void OKButton_Clicked(System.Object sender, System.EventArgs e)
        {
            await CustomerIsChosen();
        }

        /// <summary>
        /// Turns the selected list row into the active or pending customer and continues the flow
        /// named by toGo. Every early return still runs the finally block, which re-enables the
        /// list and clears the selection.
        /// </summary>
        private async System.Threading.Tasks.Task CustomerIsChosen()
        {
            if (drilldownclick == false)
            {
                var item = Customer_List.SelectedItem;
                // With no row selected, the button does nothing.
                if (item == null) return;
                try
                {
                    // The list is disabled while the awaited steps run, so a second selection
                    // cannot start another pass at the same time.
                    Customer_List.IsEnabled = false;
                    Model.Class.Customer selectedCustomer = item as Model.Class.Customer;
                    // When a promotion was last scanned, it is re-checked for this customer. A
                    // ReturnResult of "002" stops the selection after an error alert.
                    if (Utility.LastPromotion != null)
                    {
                        Model.Class.Promotion info = await Utility.GetPromotion(Utility.LastPromotion.ScannedString, selectedCustomer.customerId);
                        if (info.ReturnResult == "002")
                        {
                            await currContentPage.DisplayAlert(StringResources.prompt_error, StringResources.prompt_customerUseTimeExceeded, StringResources.prompt_ok);
                            return;
                        }
                    }

                    // The list row holds search fields only. The full record fetched here is the
                    // one stored and used by later steps.
                    Model.Class.Customer customerWithInfo = await WS.GetCustomerInfoWithPXList(selectedCustomer.customerId, WS.currentCompanyName);

                    // A promotion started from the home page must either cover all customers or
                    // list this customer's id in CustomerGroups. Otherwise the customer is refused
                    // with a message.
                    if (Utility.isPromotionFromHomePage && !Utility.LastPromotion.AllCustomers && !Utility.LastPromotion.CustomerGroups.Where(a => a == customerWithInfo.customerId).Any())
                    {
                        await currContentPage.DisplayAlert(StringResources.prompt_message, StringResources.prompt_promotion_not_for_customer, StringResources.prompt_ok);
                        return;
                    }

                    customerWithInfo.shipLocation = await WS.GetCustomerShipToLocation(selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID);

                    // Copies the first ship-to location into the shipment fields. With no
                    // locations, the shipment fields keep whatever GetCustomerInfoWithPXList
                    // returned.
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


                    // Check for Misc Chg validation in POS
                    System.Collections.Generic.List<Model.Class.SaleItem> salesItemChoose = new System.Collections.Generic.List<Model.Class.SaleItem>();
                    // Collects the item numbers of cart lines to drop once the new customer has
                    // been applied.
                    System.Collections.Generic.List<string> MiscNeedToRemove = new System.Collections.Generic.List<string>();
                    // Runs only when changing customer on a service at or above Ver6900. The
                    // cart's type "2" lines are matched by trimmed item number against the
                    // miscellaneous items found for the new customer's currency. For example, a
                    // cart line "FRT " with no "FRT" among the results is listed for removal.
                    if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0 && toGo == fromChangeCustomer)
                    {
                        salesItemChoose = (await SearchActivity.SearchMiscellaneousItem(customerWithInfo.currency, "0", string.Empty, string.Empty)).ToList();
                        foreach (Model.Class.SaleItem saleItem in Utility.saleItemCollection)
                        {
                            if (saleItem.itemType == "2" && salesItemChoose.Where(x => x.itemNo.Trim() == saleItem.itemNo.Trim()).Count() < 1)
                            {
                                MiscNeedToRemove.Add(saleItem.itemNo);
                            }
                        }

                        // Defaults to true, so no prompt appears when nothing is listed. If the
                        // user cancels, the whole change stops, and the cart and current customer
                        // stay as they were.
                        bool OKwantToRemoveItem = true;
                        if (MiscNeedToRemove.Count > 0)
                        {
                            string itemlist = string.Empty;
                            foreach (string a in MiscNeedToRemove)
                            {
                                itemlist += a + Environment.NewLine;
                            }
                            OKwantToRemoveItem = await currContentPage.DisplayAlert(StringResources.prompt_warn, string.Format(StringResources.warn_MiscChargeWillRemoveForCustomerCcy, customerWithInfo.currency) + Environment.NewLine + itemlist, StringResources.prompt_yes, StringResources.prompt_cancel);
                        }

                        if (!OKwantToRemoveItem)
                        {
                            return;
                        }
                    }

                    // On a customer change, the hold and credit check runs only when the next
                    // document stage is an order. If the user declines, nothing is stored.
                    if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                    {
                        if (toGo == fromChangeCustomer)
                        {
                            // After change customer, make sure the validation of onHold and creditLimit
                            if (Utility.nextPostDocType == Utility.SALE_STAGE_ORDER)
                            {
                                if (!await CheckOnHoldAndCreditLimit(customerWithInfo))
                                {
                                    return;
                                }
                            }
                        }
                    }

                    // When NewPOSDocPopup is on top, the choice goes only into
                    // tempSelectedCustomer for that popup to use. Otherwise it becomes
                    // selectedCustomer and the cached customer. The default customer is set from
                    // it only once, when a default code exists. The cart is emptied unless this is
                    // a customer change.
                    if (PopupNavigation.Instance.PopupStack != null && PopupNavigation.Instance.PopupStack.Count > 0 && PopupNavigation.Instance.PopupStack[PopupNavigation.Instance.PopupStack.Count - 1] is SalesAnywhere.Views.OE.NewPOSDocPopup)
                    {
                        Utility.tempSelectedCustomer = customerWithInfo;
                    }
                    else
                    {
                        Utility.selectedCustomer = customerWithInfo;
                        if (!string.IsNullOrWhiteSpace(WS.defaultCustomerCode))
                        {
                            if (Utility.defaultCustomer == null)
                            {
                                Utility.defaultCustomer = Utility.selectedCustomer;
                            }
                        }
                        Utility.cachedSelectedCustomer = Utility.selectedCustomer;
                        // clear all items when start a new doc
                        if (toGo != fromChangeCustomer)
                        {
                            Utility.saleItemCollection = new System.Collections.ObjectModel.ObservableCollection<Model.Class.SaleItem>();
                        }
                    }


                    // Applies a promotion started from the home page. Type "Q" loads the lines of
                    // the promotion's quotation, and type "I" adds or increments a single item.
                    if (Utility.isPromotionFromHomePage)
                    {
                        // the promotion hv been checked before
                        if (Utility.LastPromotion.Type == "Q")
                        {
                            Model.Class.InvoiceInfo returnedInfo = await WS.GetCusAndOECommentInvoiceInfoWithTRANTP(Utility.LastPromotion.QuotationNo, toQuotation_OE, string.Empty, false, WS.currentCompanyName, WS.currentDBID);
                            // If some quotation lines are at locations the user cannot access, the
                            // user can cancel or continue. Continuing removes those lines; the
                            // ToList copy makes removing during the loop possible.
                            if(!Utility.CheckDtlLocationsRight(returnedInfo.saleItems))
                            {
                                if(!await currContentPage.DisplayAlert(StringResources.prompt_warn, StringResources.warn_ItemLineLocationRightNotLoadLine, StringResources.prompt_ok, StringResources.prompt_cancel))
                                {
                                    return;
                                }

                            foreach(Model.Class.SaleItem s in returnedInfo.saleItems.ToList())
                                {
                                    if(!WS.CanAccessLocation.Contains(s.location))
                                    {
                                        returnedInfo.saleItems.Remove(s);
                                    }
                                }
                            }

                            // The cart is emptied before the check result is tested, so a failed
                            // PrepareDocumentInfo leaves an empty cart.
                            bool check = await Utility.PrepareDocumentInfo(returnedInfo, true);
                            Utility.saleItemCollection = new System.Collections.ObjectModel.ObservableCollection<Model.Class.SaleItem>();
                            if (check == false)
                            {
                                return;
                            }

                            // Each loaded line is tagged with the promotion, its quantity becomes
                            // the promotion minimum, and its location is forced to the default
                            // location.
                            Sale.currentDocType = -1;
                            returnedInfo.saleItems.ForEach(a =>
                            {
                                a.UsedPromotion = Utility.LastPromotion;
                                a.MinQtyForPromotion = a.quantity;
                                a.UsedPromotion = Utility.LastPromotion;
                                a.location = Utility.defaultLocation;
                            });

                            // Each line is added to the cart, its stock is looked up, and it is
                            // recorded as a new line in addedItemCollection so the document counts
                            // as edited.
                            foreach (Model.Class.SaleItem saleItem in returnedInfo.saleItems)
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
                            // Only the first returned item is used to build the sale line.
                            WS.OEItems = await WS.GetICItemNoInfoList(Utility.selectedCustomer.customerId, WS.currentCompanyName, WS.currentDBID, new System.Collections.Generic.List<string>() { Utility.LastPromotion.ItemNo });// don't specific location here 
                            if (WS.OEItems != null)
                            {
                                Model.Class.SaleItem tempItem = await WS.GetOESaleItem(WS.OEItems[0].itemNo, Utility.isPromotionFromHomePage, null, 1);
                                // A cart line with the same item, location and unit of measure
                                // gets one more unit. IndexOf of the null from FirstOrDefault
                                // gives -1, which leads to a new line instead. For example, an
                                // existing quantity of 2 becomes 3, and the price is reloaded for
                                // the selected customer.
                                int foundItemIndex = Utility.saleItemCollection.IndexOf(Utility.saleItemCollection.Where(x => x.itemNo.Equals(tempItem.itemNo) && x.location.Equals(tempItem.location) && x.uom.Equals(tempItem.uom)).FirstOrDefault());
                                tempItem.LinePriceList = Utility.LastPromotion.PriceList;
                                tempItem.UsedPromotion = Utility.LastPromotion;
                                // modify the same if added the same item
                                if (foundItemIndex >= 0)
                                {
                                    Utility.saleItemCollection[foundItemIndex].quantity += 1;

                                    await Utility.saleItemCollection[foundItemIndex].LoadPrice(Utility.currentType, Utility.selectedCustomer, false);

                                    if (Sale.currentDocType != -1)
                                    {
                                        Sale.hasEdit = true;
                                    }
                                }
                                else
                                {
                                    // modify the updated items list if purchased edited doc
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
                                await currContentPage.DisplayAlert(StringResources.prompt_error, StringResources.err_scanFailed_itemInfo, StringResources.prompt_ok);
                            }
                        }
                    }

                    // Remove Misc Charge if quit for New-or-Change seletion
                    if (MiscNeedToRemove.Count > 0)
                    {
                        // Drops the type "2" lines that the user agreed to remove in the currency
                        // check. At most one matching line is removed per listed code.
                        foreach(string miscCode in MiscNeedToRemove)
                        {
                            Model.Class.SaleItem miscItem = Utility.saleItemCollection.Where(x => x.itemType == "2" && x.itemNo == miscCode).FirstOrDefault();
                            if (miscItem != null)
                            {
                                Utility.saleItemCollection.Remove(miscItem);
                            }
                        }                        
                    }

                    // Clears the current invoice before routing, so the next page starts without a
                    // loaded invoice.
                    Sale.invoice = null;

                    switch (toGo)
                    {
                        // AR sales: the top popup is closed if there is one, then the AR sales
                        // page is pushed.
                        case toSales_AR:
                            {
                                Utility.bFromQR = false;
                                Utility.currentType = Utility.SALE_TYPE_AR;
                                if (PopupNavigation.Instance.PopupStack.Count > 0)
                                {
                                    await PopupNavigation.Instance.PopAsync(true);
                                }
                                await currContentPage.Navigation.PushAsync(new SalesAnywhere.Views.AR.SalesPage_AR());
                            }
                            break;

                        case toSales_OE:
                            {
                                // This check reads the on-hold and credit fields of the list row,
                                // not those of customerWithInfo. Declining stops before any
                                // navigation.
                                if (!await CheckOnHoldAndCreditLimit(selectedCustomer))
                                {
                                    return;
                                }

                                Utility.bFromQR = false;
                                Utility.currentType = Utility.SALE_TYPE_OE;
                                Sale.nextAction = "";
                                if (PopupNavigation.Instance.PopupStack.Count > 0)
                                {
                                    await PopupNavigation.Instance.PopAsync(true);
                                }
                                await currContentPage.Navigation.PushAsync(new SalesAnywhere.Views.OE.CustomerItem(false));
                            }
                            break;

                        case toQuotation_OE:
                            {
                                // Quotations run the hold and credit check only with the SYVOBEX
                                // or CREATIVE customization, and they set the next posting stage
                                // to quotation.
                                if (WS.customizations.Contains("SYVOBEX") || WS.customizations.Contains("CREATIVE"))
                                {
                                    if (!await CheckOnHoldAndCreditLimit(selectedCustomer))
                                    {
                                        return;
                                    }
                                }

                                Utility.bFromQR = false;
                                Utility.currentType = Utility.SALE_TYPE_QUOTE;
                                Utility.nextPostDocType = Utility.SALE_STAGE_QUOTATION;
                                Sale.nextAction = "";
                                if (PopupNavigation.Instance.PopupStack.Count > 0)
                                {
                                    await PopupNavigation.Instance.PopAsync(true);
                                }
                                await currContentPage.Navigation.PushAsync(new SalesAnywhere.Views.OE.SearchItem(false));
                            }
                            break;

                        case toPos_OE:
                            {
                                Utility.currentType = Utility.SALE_TYPE_OE;
                                if (PopupNavigation.Instance.PopupStack.Count > 0)
                                {
                                    await PopupNavigation.Instance.PopAsync(true);
                                }
                                await currContentPage.Navigation.PushAsync(new SalesAnywhere.Views.OE.PosPage(false));
                            }
                            break;

                        case fromNewPOS:
                            {
                                // Reached when NewPOSDocPopup is on top, so the customer was
                                // stored in tempSelectedCustomer above. If the top popup is
                                // another type, the cast throws, and the catch below shows an
                                // alert.
                                SalesAnywhere.Views.OE.NewPOSDocPopup popup = (SalesAnywhere.Views.OE.NewPOSDocPopup)PopupNavigation.Instance.PopupStack[PopupNavigation.Instance.PopupStack.Count - 1];
                                popup.SelectedCustomer();
                                await popup.SetCheckBoxVisibleAndGiveWarmingMessage(Utility.tempSelectedCustomer);
                            }
                            break;

                        // The current page applies the new customer itself. The popup is closed
                        // only when that page's AfterChangeCustomer returns true.
                        case fromChangeCustomer:
                            if (currContentPage is Views.OE.PosPage)
                            {
                                bool continuePOS = await ((Views.OE.PosPage)currContentPage).AfterChangeCustomer();
                                if (PopupNavigation.Instance.PopupStack.Count > 0 && continuePOS)
                                {
                                    await PopupNavigation.Instance.PopAsync(true);
                                }
                            }

                            if (currContentPage is Views.OE.CustomerItem)
                            {
                                //change customer from customeritem page
                                bool checkPOSOnHold = await ((Views.OE.CustomerItem)currContentPage).AfterChangeCustomer();
                                ((Views.OE.CustomerItem)currContentPage).initPicker();
                                if (PopupNavigation.Instance.PopupStack.Count > 0 && checkPOSOnHold)
                                {
                                    await PopupNavigation.Instance.PopAsync(true);
                                }
                            }

                            break;

                        // For fromQR and unknown codes, the customer stays stored and no
                        // navigation follows.
                        case fromQR:
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Any failure in the steps above shows the parsed error. The finally block
                    // still restores the list.
                    await currContentPage.DisplayAlert(StringResources.prompt_error, Utility.ParseError(e), StringResources.prompt_ok);
                }
                finally
                {
                    Customer_List.IsEnabled = true;
                    Customer_List.SelectedItem = null;
                }
            }
        }

        /// <summary>
        /// Returns whether to go on. An on-hold customer is reported first, and the credit check
        /// then runs only if a limit is set and the balance is strictly above it. Continue returns
        /// true and Cancel returns false. For example, a limit of 1000 with a balance of 1000
        /// passes silently, while 1000.01 prompts.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> CheckOnHoldAndCreditLimit(Model.Class.Customer customer)
        {
            if (customer.onHold)
            {
                return await currContentPage.DisplayAlert(StringResources.prompt_message, StringResources.msg_customerOnHold, StringResources.prompt_continue, StringResources.prompt_cancel);
            }
            else if (customer.hasSetCreditLimit && customer.amtOfBalance > customer.amtOfCreditLimit)
            {
                return await currContentPage.DisplayAlert(StringResources.prompt_message, StringResources.msg_CusCreditLimitExceeded, StringResources.prompt_continue, StringResources.prompt_cancel);
            }

            return true;
        }

        private async void DrillDown_Clicked(object sender, EventArgs args)
        {
            // If the detail popup is already on top, a second tap opens nothing.
            if (PopupNavigation.Instance.PopupStack != null && PopupNavigation.Instance.PopupStack.Count > 0 && PopupNavigation.Instance.PopupStack[PopupNavigation.Instance.PopupStack.Count - 1] is SalesAnywhere.Views.OE.PosCustDtlPage)
            {
                return;
            }
            var button = sender as Button;
            // The handler is detached while it works, so repeated taps on the same button are
            // ignored. The finally block attaches it again.
            button.Clicked -= DrillDown_Clicked;
            Model.Class.Customer customer = (Model.Class.Customer)button.CommandParameter;

            // This empty table is what the detail popup receives when the device is offline or the
            // service is older.
            System.Data.DataTable dtAR = new System.Data.DataTable("CustARDocs");

            try
            {
                if (WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0)
                {
                    //begin get the data of the ar
                    if (!GetofflineOrOnlineData.getoffline())//如果不是离线状态的话
                    {
                        // Builds a one-row parameter table with the customer id and
                        // includedFullyPaid set to "0".
                        System.Data.DataTable dt = new System.Data.DataTable("parameters");
                        System.Data.DataColumn column1 = new System.Data.DataColumn("custID", typeof(System.String));
                        System.Data.DataColumn column2 = new System.Data.DataColumn("includedFullyPaid", typeof(System.String));
                        dt.Columns.Add(column1);
                        dt.Columns.Add(column2);
                        System.Data.DataRow row = dt.NewRow();
                        row["custID"] = customer.customerId;
                        row["includedFullyPaid"] = "0";
                        dt.Rows.Add(row);
                        dtAR = await WS.GetCustARDocs(dt, WS.currentDBID, WS.currentCompanyName);

                        if (dtAR.Columns.Contains("CODESLSP1"))
                        {
                            customer.salesPersonCode1 = dtAR.Rows[0]["CODESLSP1"].ToString().Trim();
                            customer.salesPersonCode2 = dtAR.Rows[0]["CODESLSP2"].ToString().Trim();
                            customer.salesPersonCode3 = dtAR.Rows[0]["CODESLSP3"].ToString().Trim();
                            customer.salesPersonCode4 = dtAR.Rows[0]["CODESLSP4"].ToString().Trim();
                            customer.salesPersonCode5 = dtAR.Rows[0]["CODESLSP5"].ToString().Trim();
                            customer.salesPersonName1 = dtAR.Rows[0]["NAMESLSP1"].ToString().Trim();
                            customer.salesPersonName2 = dtAR.Rows[0]["NAMESLSP2"].ToString().Trim();
                            customer.salesPersonName3 = dtAR.Rows[0]["NAMESLSP3"].ToString().Trim();
                            customer.salesPersonName4 = dtAR.Rows[0]["NAMESLSP4"].ToString().Trim();
                            customer.salesPersonName5 = dtAR.Rows[0]["NAMESLSP5"].ToString().Trim();
                            if (!string.IsNullOrEmpty(dtAR.Rows[0]["PCTSASPLT1"].ToString()))
                            {
                                customer.salesPersonPCT1 = Convert.ToDouble(dtAR.Rows[0]["PCTSASPLT1"].ToString());
                            }
                            if (!string.IsNullOrEmpty(dtAR.Rows[0]["PCTSASPLT2"].ToString()))
                            {
                                customer.salesPersonPCT2 = Convert.ToDouble(dtAR.Rows[0]["PCTSASPLT2"].ToString());
                            }
                            if (!string.IsNullOrEmpty(dtAR.Rows[0]["PCTSASPLT3"].ToString()))
                            {
                                customer.salesPersonPCT3 = Convert.ToDouble(dtAR.Rows[0]["PCTSASPLT3"].ToString());
                            }
                            if (!string.IsNullOrEmpty(dtAR.Rows[0]["PCTSASPLT4"].ToString()))
                            {
                                customer.salesPersonPCT4 = Convert.ToDouble(dtAR.Rows[0]["PCTSASPLT4"].ToString());
                            }
                            if (!string.IsNullOrEmpty(dtAR.Rows[0]["PCTSASPLT5"].ToString()))
                            {
                                customer.salesPersonPCT5 = Convert.ToDouble(dtAR.Rows[0]["PCTSASPLT5"].ToString());
                            }
                        }

                        // A first row with blank TRXTYPETXT is removed before display. Its
                        // salesperson values have already been copied above.
                        if (string.IsNullOrEmpty(dtAR.Rows[0]["TRXTYPETXT"].ToString().Trim()))
                        {
                            dtAR.Rows.RemoveAt(0);
                        }
                    }
                }
                // The popup receives the customer, with any salesperson fields filled in, together
                // with the receivable document table.
                await PopupNavigation.Instance.PushAsync(new SalesAnywhere.Views.OE.PosCustDtlPage(customer, dtAR));
            }
            catch (Exception dre)
            {
                await currContentPage.DisplayAlert(StringResources.prompt_error, Utility.ParseError(dre), StringResources.prompt_ok);
            }
            finally
            {
                // Runs on success or failure, so the button always responds to taps again.
                button.Clicked += DrillDown_Clicked;
                button.Unfocus();
            }
        }

        /// <summary>
        /// Only the entries are cleared. The list keeps the old results until Search is pressed.
        /// </summary>
        void ClearButtonClicked(System.Object sender, System.EventArgs e)
        {
            Cust_ID.Text = "";
            Customer_Name.Text = "";
            Phone_No.Text = "";
            City_Name.Text = "";
        }

        private async void CancelButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // Inside NewPOSDocPopup, the popup finishes the selection itself. Any other top popup
            // is closed, and with no popup, the captured page's navigation pops a page.
            if (PopupNavigation.Instance.PopupStack != null && PopupNavigation.Instance.PopupStack.Count > 0 && PopupNavigation.Instance.PopupStack[PopupNavigation.Instance.PopupStack.Count - 1] is SalesAnywhere.Views.OE.NewPOSDocPopup)
            {
                (PopupNavigation.Instance.PopupStack[PopupNavigation.Instance.PopupStack.Count - 1] as SalesAnywhere.Views.OE.NewPOSDocPopup).FinishSelection();
            }
            else if (PopupNavigation.Instance.PopupStack != null && PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
            else
            {
                await currContentPage.Navigation.PopAsync();
            }
        }
    }
}
