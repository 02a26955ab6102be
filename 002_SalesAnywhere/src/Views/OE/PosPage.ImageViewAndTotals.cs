/*
 * Builds a paged, tappable image grid of sale items, keeps the order-total labels and action
 * buttons in step with the current sale, and prepares the page each time it appears.
 * SearchInImageView gets a page of items either from a plain search or from ImageViewResults, a
 * per-item-group cache of result lists, and hands them to AddToDisplayItemGroupItems, which adds
 * one card per item to flexLayout. The next-page offset is the number of cards already in
 * flexLayout. AllItemsLoadedforImageView is set once a page comes back empty, and later next-page
 * calls then stop early. UpdateOrderTotals and UpdateOrderTotalsWithoutTax recompute Sale and
 * write the totals on the main thread. OnAppearing refreshes the list, tax, totals, customer
 * labels, default location, buttons and ship-via list, and may open NewPOSDocPopup.
 */
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.Object;
using SalesAnywhere.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : CustContentPage
    {
        /// <summary>
        /// Loads items into the image grid. With loadNextPage it appends the next page to the cards
        /// already shown; without it, it clears the grid and shows the first page or the cached
        /// list for the selected group.
        /// </summary>
        private async Task SearchInImageView(string itemNo, string itemDesc, bool fromSearch, bool loadNextPage = false)
        {
            // When no item group is selected, itemGroup stays empty. That empty value steers
            // paging to the plain search path further down.
            var itemGroup = "";
            if (searchItemGroup != null)
            {
                itemGroup = searchItemGroup.Id;
            }
            try
            {
                // The matching progress.Off() is in finally, so it also runs on the early returns
                // and after an error alert.
                progress.On();

                var offset = 0;
                if (loadNextPage)
                {
                    if (AllItemsLoadedforImageView)
                    {
                        return;
                    }
                    // The offset is the count of cards already shown. For example, 20 cards on
                    // screen sends "20" as the offset for the next request.
                    offset = flexLayout.Children.Count;
                    
                }
                else
                {
                    // A fresh load starts from an empty grid with offset 0.
                    flexLayout.Children.Clear();
                }

                ObservableCollection<SaleItem> saleItems = null;
                // `&` binds tighter than `||`, so this reads fromSearch || (no group and paging).
                // Items from this path are not stored in ImageViewResults.
                if (fromSearch || itemGroup == "" & loadNextPage)
                {
                    saleItems = await SearchActivity.SearchSaleItem(Utility.selectedCustomer.customerId, offset.ToString(), 0, itemNo, itemDesc, isOE, "");
                    // An empty page, including an empty first page, marks the end so later
                    // next-page calls return at once.
                    if (saleItems.Count == 0) { AllItemsLoadedforImageView = true; }
                }
                else if (ImageViewResults.Where(a => a.Item1 == itemGroup).Any())
                {
                    if (loadNextPage)
                    {
                        // existingList is the cached collection itself. Appending to it means that
                        // coming back to this group later shows every page loaded so far.
                        var existingList = ImageViewResults.Where(a => a.Item1 == itemGroup).First().Item2;

                        var nextPageList = await SearchActivity.SearchSaleItem(Utility.selectedCustomer.customerId, offset.ToString(), 0, itemNo, itemDesc, isOE, itemGroup);
                        if (nextPageList.Count > 0)
                        {
                            foreach (var item in nextPageList)
                            {
                                existingList.Add(item);
                            }
                            // Only the new page is rendered, because the earlier pages already
                            // have cards in the grid.
                            saleItems = nextPageList;
                        }
                        else
                        {
                            // No more items for this group. The flag stops paging, and nothing is
                            // added to the grid.
                            AllItemsLoadedforImageView = true;
                            return;
                        }
                    }
                    else
                    {
                        // Selecting a group again reuses its cached list with no request.
                        saleItems = ImageViewResults.Where(a => a.Item1 == itemGroup).First().Item2;
                    }
                }
                else
                {
                    // First visit to this group: the fetched list is stored under the group id,
                    // and the next line reads the same collection back.
                    ImageViewResults.Add(new Tuple<string, ObservableCollection<SaleItem>>(itemGroup, await SearchActivity.SearchSaleItem(Utility.selectedCustomer.customerId, offset.ToString(), 0, itemNo, itemDesc, isOE, itemGroup)));
                    saleItems = ImageViewResults.Where(a => a.Item1 == itemGroup).First().Item2;
                }

                if (GridViewItemGroup.SelectedItem != null)
                {
                    var itemGroupViewModel = ((SelectItemGroup<SaleItemGroup>)GridViewItemGroup.SelectedItem);
                    // If the user picked another group while the request was awaited, these items
                    // are not drawn. This keeps one group's cards out of another's grid. The cache
                    // above has already been updated.
                    if (itemGroup != itemGroupViewModel.ItemGroup.Id)
                    {
                        return;
                    }
                    AddToDisplayItemGroupItems(saleItems);
                }
                else
                {
                    AddToDisplayItemGroupItems(saleItems);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a bad image URL in AddToDisplayItemGroupItems, ends up in
                // this alert.
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(ex), StringResources.prompt_ok);
            }
            finally
            {
                progress.Off();
            }
        }
        /// <summary>
        /// Adds one card per item to flexLayout and does nothing for an empty collection. Each card
        /// nests like this: an outer layout bound to the item, a frame, a tappable inner layout
        /// holding the image and qty controls, then item number, description and a unit/price row.
        /// </summary>
        void AddToDisplayItemGroupItems(ObservableCollection<SaleItem> saleItems)
        {
            if (saleItems.Count > 0)
            {
                foreach (SaleItem s in saleItems)
                {
                    // new Uri throws on a null, relative or malformed imageUrl. That aborts the
                    // remaining cards for this call.
                    var Image = new FFImageLoading.Forms.CachedImage { Source = ImageSource.FromUri(new Uri(s.imageUrl)), HeightRequest = 90, DownsampleToViewSize = true };
                    // The qty label and entry start hidden. The tap handler gets them together
                    // with the image so it can toggle this card's own controls.
                    var qtyLabel = new Label { Text = StringResources.lbl_quantity, HorizontalTextAlignment = TextAlignment.Center, IsVisible = false };
                    var qtyInput = new Entry { HorizontalTextAlignment = TextAlignment.Center, IsVisible = false };
                    qtyInput.Focused += Entry_Focused;
                    qtyInput.Unfocused += Entry_Unfocused;
                    // The binding resolves against the SaleItem, which the entry inherits from
                    // stackLayout1's BindingContext, so typed quantities go to that item's
                    // POSInputQty.
                    qtyInput.SetBinding(Entry.TextProperty, "POSInputQty");
                    var stackLayout1 = new StackLayout { Padding = new Thickness(4), VerticalOptions = LayoutOptions.FillAndExpand, BindingContext = s };
                    var frame = new Frame { Padding = new Thickness(0, 5), BorderColor = Color.LightGray, BackgroundColor = Color.White, VerticalOptions = LayoutOptions.FillAndExpand };
                    var stackLayout2 = new StackLayout { HeightRequest = 160, WidthRequest = 140, Spacing = 0, BackgroundColor = Color.White, VerticalOptions = LayoutOptions.FillAndExpand };
                    var originalStackLayout = new StackLayout();
                    var Label1 = new Label { Text = s.itemNo, FontAttributes = FontAttributes.Bold, FontSize = 13, HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.EndAndExpand};
                    var Label2 = new Label { Text = s.description, FontSize = 12, HorizontalTextAlignment = TextAlignment.Center };
                    var priceStackLayout = new StackLayout { Spacing = 0, HeightRequest = 15, VerticalOptions = LayoutOptions.Start, Orientation = StackOrientation.Horizontal, Padding = new Thickness(5, 0) };
                    var Label3 = new Label { Text = s.puom, FontSize = 12, HorizontalOptions = LayoutOptions.Start };
                    var Label4 = new Label { Text = s.unitPriceFMT, FontSize = 12, HorizontalOptions = LayoutOptions.EndAndExpand };
                    var tapScanItemDetailView = new TapGestureRecognizer();
                    frame.Content = stackLayout2;
                    // A new handler is built per card, so tapping one card toggles only its own
                    // image and qty controls.
                    tapScanItemDetailView.Tapped += CreateQtyToggleHandler(Image, qtyLabel, qtyInput);
                    stackLayout2.GestureRecognizers.Add(tapScanItemDetailView);
                    originalStackLayout.Children.Add(Image);
                    originalStackLayout.Children.Add(qtyLabel);
                    originalStackLayout.Children.Add(qtyInput);
                    stackLayout2.Children.Add(originalStackLayout);
                    stackLayout2.Children.Add(Label1);
                    stackLayout2.Children.Add(Label2);
                    priceStackLayout.Children.Add(Label3);
                    priceStackLayout.Children.Add(Label4);
                    stackLayout2.Children.Add(priceStackLayout);
                    stackLayout1.Children.Add(frame);
                    flexLayout.Children.Add(stackLayout1);
                }
            }
        }
        /// <summary>
        /// After a payment posts, only the Void button is re-evaluated against its permission.
        /// </summary>
        public void PaymentPosted()
        {
            {
                VoidButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_VOID());
            }
        }

        void RefreshOrderPane()
        {
            ResetRightButtonEnabled();
        }
        void ResetRightButtonEnabled()
        {
            // Post needs its permission and a document that is not posted, payment-only or
            // view-only. Payment and Void only check permission and view-only. Print checks
            // permission alone.
            PostButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_POST()) && !isPosted && !isPaymentOnly && !isViewOnly;
            PaymentButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_PAYMENT()) && !isViewOnly;
            PrintButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_PRINT());
            VoidButton.IsEnabled= ButtonController.CheckEnable(ButtonController.GetBTN_VOID()) && !isViewOnly;
        }

        public void UpdateOrderTotals()
        {
            // The update is queued to the UI thread and runs after this method returns. Callers
            // must not expect the labels to be updated when it returns.
            Device.BeginInvokeOnMainThread(() => {
                // Any exception is swallowed, which can leave some labels updated and others
                // stale.
                try
                {
                    Sale.updateInfo();
                    Total_Qty_phone.Text = Utility.saleItemCollection.Count().ToString();
                    // The handler is detached while IsChecked is set in code, so refreshing the
                    // checkbox does not fire DiscIncludedOnChecked. It is reattached right after.
                    DiscIncludedMiscCheckBox_phone.CheckedChanged -= DiscIncludedOnChecked;
                    DiscIncludedMiscCheckBox_phone.IsChecked = Sale.docDiscIncludedMisc;
                    DiscIncludedMiscCheckBox_phone.CheckedChanged += DiscIncludedOnChecked;
                    Sub_Total_BeforeDisc_phone.Text = Sale.subTotalBeforeDiscFMT;
                    Doc_Disc_Per_phone.Text = Sale.docDiscPer.ToString();
                    Doc_Disc_Amt_phone.Text = Sale.docDiscAmtFMT;
                    Sub_Total_phone.Text = Sale.subtotalFMT;
                    // Because `&&` binds tighter than `||`, this reads (service version at least
                    // minVerforTaxAndOffline and currentDocType -1) or (an invoice with no error
                    // message, or one that is on hold). For example, an invoice with an error
                    // message that is not on hold blanks tax, total and balance.
                    if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.minVerforTaxAndOffline) >= 0 && Sale.currentDocType == -1 || (Sale.invoice != null && (string.IsNullOrEmpty(Sale.invoice.errorMsg) || (!string.IsNullOrEmpty(Sale.invoice.errorMsg) && Sale.invoice.onHold))))
                    {
                        Tax_phone.Text = Sale.taxFMT;
                        Total_phone.Text = Sale.totalFMT;
                        Balance_phone.Text = Sale.balanceFMT;
                    }
                    else
                    {
                        Tax_phone.Text = Total_phone.Text = Balance_phone.Text = string.Empty;
                    }
                }
                catch (Exception)
                {
                }
            });

        }

        /// <summary>
        /// Writes the same labels under the same tax condition as UpdateOrderTotals, but without a
        /// try/catch around the queued work.
        /// </summary>
        async void UpdateOrderTotalsWithoutTax()
        {
            Device.BeginInvokeOnMainThread(() => {
                Sale.updateInfo();
                Total_Qty_phone.Text = Utility.saleItemCollection.Count().ToString();
                DiscIncludedMiscCheckBox_phone.CheckedChanged -= DiscIncludedOnChecked;
                DiscIncludedMiscCheckBox_phone.IsChecked = Sale.docDiscIncludedMisc;
                DiscIncludedMiscCheckBox_phone.CheckedChanged += DiscIncludedOnChecked;
                Sub_Total_BeforeDisc_phone.Text = Sale.subTotalBeforeDiscFMT;
                Doc_Disc_Per_phone.Text = Sale.docDiscPer.ToString();
                Doc_Disc_Amt_phone.Text = Sale.docDiscAmtFMT;
                Sub_Total_phone.Text = Sale.subtotalFMT;
                if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.minVerforTaxAndOffline) >= 0 && Sale.currentDocType == -1 || (Sale.invoice != null && (string.IsNullOrEmpty(Sale.invoice.errorMsg) || (!string.IsNullOrEmpty(Sale.invoice.errorMsg) && Sale.invoice.onHold))))
                {
                    Tax_phone.Text = Sale.taxFMT;
                    Total_phone.Text = Sale.totalFMT;
                    Balance_phone.Text = Sale.balanceFMT;
                }
                else
                {
                    Tax_phone.Text = Total_phone.Text = Balance_phone.Text = string.Empty;
                }
            });
        }

        /// <summary>
        /// Fetches the customer again when nothing is cached, or when the selected id matches the
        /// cached one and loadedCusBefore is true. `&amp;` evaluates both sides. The fetched record
        /// gets its ship-to locations before it replaces selectedCustomer. In every case the
        /// customer display and ship-via are refreshed afterwards.
        /// </summary>
        public async Task RefreshCustomer(bool loadedCusBefore)
        {
            if (Utility.cachedSelectedCustomer == null || ((Utility.selectedCustomer.customerId == Utility.cachedSelectedCustomer.customerId) & loadedCusBefore))
            {
                Customer tempCustomer = await WS.GetCustomerInfoWithPXList(Utility.selectedCustomer.customerId, WS.currentCompanyName);
                tempCustomer.shipLocation = await WS.GetCustomerShipToLocation(tempCustomer.customerId, WS.currentCompanyName, WS.currentDBID);
                Utility.selectedCustomer = tempCustomer;
            }
            ReloadCustDisplay();
            initSetShipVia();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Sent to MessagingCenter subscribers so the orientation allowance set in OnAppearing
            // is withdrawn when the page leaves.
            MessagingCenter.Send<PosPage>(this, "preventLandScape");

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            MessagingCenter.Send<PosPage>(this, "allowLandScapePortrait");

            // Clearing ItemsSource first makes the list rebind even when the same collection
            // instance is assigned again.
            SaleItemList_phone.ItemsSource = null;
            SaleItemList_phone.ItemsSource = Utility.saleItemCollection;

            // Tax is calculated and awaited before UpdateOrderTotals queues its label writes, so
            // the totals show the new tax.
            await CalcDocTax(false);
            UpdateOrderTotals();
            SetAutoCalcTaxTapped();

            CustomerName_phone.Text = Utility.selectedCustomer.customerName;
            CustomerCurrency_phone.Text = Utility.selectedCustomer.currency;
            CustomerType_phone.Text = Utility.selectedCustomer.custTypeFMT;

            if (string.IsNullOrEmpty(Utility.defaultLocation))
            {
                WS.CanAccessLocation = (await GetofflineOrOnlineData.LoadAllPhyLoc(WS.currentDBID)).ToList();
                // Takes the first accessible location as the default. An empty location list leaves
                // the default unset.
                if (WS.CanAccessLocation.Count > 0)
                {
                    Utility.defaultLocation = WS.CanAccessLocation[0].Trim();
                }
            }

            PostButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_POST()) && !isPosted && !isPaymentOnly && !isViewOnly;
            ViewButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_VIEW());
            ShareButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_SHARE());
            VoidButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_VOID());
            PrintButton.IsEnabled = ButtonController.CheckEnable(ButtonController.GetBTN_PRINT());

            // Print is shown only on Android, and not for a quote document or for a new document
            // (type -1) in the quotation stage.
            if (Device.RuntimePlatform == Device.Android)
            {
                if (Sale.currentDocType == Utility.SALE_TYPE_QUOTE)
                {
                    PrintButton.IsVisible = false;
                }
                else if ((Utility.currentType == Utility.SALE_STAGE_QUOTATION) && Sale.currentDocType == -1)
                {
                    PrintButton.IsVisible = false;
                }
                else
                {
                    PrintButton.IsVisible = true;
                }
            }
            else
            {
                PrintButton.IsVisible = false;
            }

            // Payment and Void are hidden for a new quotation-stage document and for document type
            // 3. Otherwise they are shown.
            if ((Utility.currentType == Utility.SALE_STAGE_QUOTATION) && Sale.currentDocType == -1)
            {
                PaymentButton.IsVisible = false;
                VoidButton.IsVisible = false;
            }
            else if (Sale.currentDocType == 3)
            {
                PaymentButton.IsVisible = false;
                VoidButton.IsVisible = false;
            }
            else
            {
                PaymentButton.IsVisible = true;
                VoidButton.IsVisible = true;
            }

            picker.IsEnabled = PickerController.CheckEnabled(false, false, false);

            CanEdit();
            await VEHelper.SetFocus(entScan);

            // The ship-via list is loaded once per page instance. The flag skips the reload on
            // later appearances.
            if (!isGetDocShipViaBefore)
            {
                shipViaPicker.ItemsSource = await WS.LoadAllShipVia(WS.currentDBID);
                initSetShipVia();
                isGetDocShipViaBefore = true;
            }
            // Each branch compares the action label with a composed stage text. If the WS flags
            // for that stage are not all set, OK is disabled and NewPOSDocPopup is pushed. Longer
            // stage chains require every flag of the shorter ones as well.
            if (!WS.OEQUOT && ActionLabel.Text == StringResources.lbl_Action + " • " + StringResources.lbl_quotation)
            {
                OKButton.IsEnabled = false;
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new NewPOSDocPopup(true));
            }
            else if (!WS.OEORDAL && ActionLabel.Text == StringResources.lbl_Action + " • " + StringResources.lbl_Order)
            {
                OKButton.IsEnabled = false;
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new NewPOSDocPopup(true));
            }
            else if (!(WS.OEORDAL && WS.OEPOORD && WS.OESHIPAL) && ActionLabel.Text == StringResources.lbl_Action + " • " + StringResources.lbl_Order + " ▸ " + StringResources.lbl_shipment)
            {
                OKButton.IsEnabled = false;
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new NewPOSDocPopup(true));
            }
            else if (!(WS.OEORDAL && WS.OEPOORD && WS.OESHIPAL && WS.OEINVAL) && ActionLabel.Text == StringResources.lbl_Action + " • " + StringResources.lbl_Order + " ▸ " + StringResources.lbl_shipment + " ▸ " + StringResources.lbl_inv)
            {
                OKButton.IsEnabled = false;
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new NewPOSDocPopup(true));
            }
            else if (ActionLabel.Text == StringResources.lbl_Action + " • " + StringResources.prompt_error)
            {
                OKButton.IsEnabled = false;
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new NewPOSDocPopup(true));
            }

            RetSetKeepQuotation(false);
            refreshsummary();

            ReloadCustDisplay();
            ResetToolBarItems();
            SetDocDetailFeildsVisbleAndEnable();
            // Auto-assign stays enabled only while some lot/serial assignment is still incomplete.
            if (AutoAssignLotSerialButton.IsVisible)
            {
                AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
            }

            // Reset on every appearance.
            RightQtyAndCommitQty = null;
        }
    }
}
