/*
 * Runs the point-of-sale page's document actions: sharing the document's PDF, Bluetooth printing,
 * voiding, payment, deleting or inspecting a line, and the checks made before a post. Most of
 * these methods read and write shared static state on Sale, Utility and WS rather than page
 * fields. Sale.currentDocType is -1 for a new document, and setStage turns the action label into
 * Utility.nextPostDocType. CheckSerialAndLot and CheckSign read that pair, so they see whatever
 * stage setStage last wrote. On a failed check, the line being corrected is passed to
 * Lot_Serial_TabbedPage through Utility.temp_selectedItem and Utility.temp_selectedItemIndex.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Object;
using SalesAnywhere.Model.Functional;
using ZXing.Mobile;
using SalesAnywhere.Interface;
using Rg.Plugins.Popup.Services;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : CustContentPage
    {
        /// <summary>
        /// Produces the current document's PDF and hands it to the platform share sheet. While
        /// check_download is false, it asks the web service to render the report and then downloads
        /// it. OnFileDownloaded sets check_download once the file is saved, so later taps skip the
        /// service call and share the earlier pdfFileName again.
        /// </summary>
        private async void ShareButtonClicked(object sender, EventArgs e)
        {
            progress.On();

            if (!check_download)
            {
                string docNo = "";
                // docNo stays empty if currentDocType matches none of the four stages tested
                // below.
                int docType = -1;

                //get docNo and docType
                if (Sale.currentDocType == -1)
                {
                    //from inventory
                    docNo = Sale.invoice.invoiceNo;
                    // A new document takes its type from the stage setStage chose and its number
                    // from invoiceNo.
                    docType = Utility.nextPostDocType;
                }
                else
                {
                    //from sale
                    docType = Sale.currentDocType;
                    // Orders and quotations both send orderNo, a shipment sends shipNo and an
                    // invoice sends invoiceNo.
                    if (Sale.currentDocType == Utility.SALE_STAGE_ORDER || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                        docNo = Sale.invoice.orderNo;
                    else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
                        docNo = Sale.invoice.shipNo;
                    else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
                        docNo = Sale.invoice.invoiceNo;
                }

                try
                {
                    // The service returns only a file name, and the download path below is built
                    // from pdfDirectory and the company name.
                    pdfFileName = await WS.MSPrintOEReport(docNo, docType, Utility.selectedCustomer.customerId, WS.currentCompanyName);
                    pdfFullPath = pdfDirectory + "/" + WS.currentCompanyName + "/" + pdfFileName;

                    downloader.DefineFileName = pdfFileName;
                    // OnFileDownloaded records in check_download whether the file was saved, and
                    // that flag decides whether the next tap downloads again.
                    downloader.OnFileDownloaded += OnFileDownloaded;
                    await downloader.DownloadFile(pdfFullPath);
                }
                catch (Exception exc)
                {
                    // Any failure in rendering or downloading ends the action here with the
                    // progress indicator off, before the share step.
                    progress.Off();

                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(exc), StringResources.prompt_ok);
                    return;
                }
            }
            // Resolves the local path of the file from its name through the platform file store.
            reportFilePathOnLocal = DependencyService.Get<SalesAnywhere.Interface.IFileStore>().GetFilePath(pdfFileName);

            share = DependencyService.Get<IShare>();
            string title;
            string message;
            List<string> files;

            title = "";
            message = "";
            files = new List<string>();
            files.Add(reportFilePathOnLocal);
            // The file list holds the single local PDF, and the first argument is fixed text while
            // the message and title are empty.
            await share.Show("Title", message, "", title, files);

            progress.Off();
        }

        /// <summary>
        /// Opens the Bluetooth printer popup with the helper whose DeviceList was just read. When
        /// that list is empty, nothing is shown and no message appears. Exceptions from building
        /// the helper or pushing the popup are shown as an error alert.
        /// </summary>
        private async void PrintButtonClicked(object sender, EventArgs e)
        {
            try
            {
                BluetoothPrinter bluetoothHelper = new BluetoothPrinter();

                if (bluetoothHelper != null)
                {
                    if (bluetoothHelper.DeviceList.Count != 0)
                        await PopupHelper.PushAsync(this, new BTPrinterDetail(bluetoothHelper), true);
                }
                else
                {
                    throw new Exception("No default adapter");
                }
            }
            catch (Exception exc)
            {
                await DisplayAlert(StringResources.prompt_error, Utility.ParseError(exc), StringResources.prompt_ok);
            }
        }

        /// <summary>
        /// Download completion callback for the share flow. On failure it shows an alert without
        /// awaiting it and clears check_download, so the next share tap requests and downloads the
        /// report again.
        /// </summary>
        void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            if (e.FileSaved)
            {
                check_download = true;
            }
            else
            {
                DisplayAlert("Error", "Error Save File", "Close");
                check_download = false;
            }
        }

        /// <summary>
        /// Maps the action label and the current document state to Utility.nextPostDocType. Labels
        /// are matched by rebuilding the same localized text, e.g. lbl_Action + " • " + lbl_Order +
        /// " ▸ " + lbl_shipment, so any change to how the label is composed must be mirrored here.
        /// A new order with an unmatched label falls back to SALE_STAGE_INVOICE. An existing order
        /// with an unmatched label, or an existing invoice, leaves the previous value in place.
        /// </summary>
        private void setStage(object sender, EventArgs e)
        {
            if (Sale.currentDocType == -1)//new sale
            {
                if (Utility.currentType != Utility.SALE_TYPE_QUOTE)//sale order
                {
                    if (ActionLabel.Text == StringResources.lbl_Action + " • " + StringResources.lbl_Order)
                    {
                        Utility.nextPostDocType = Utility.SALE_STAGE_ORDER;
                    }
                    else if (ActionLabel.Text == StringResources.lbl_Action + " • " + StringResources.lbl_Order + " ▸ " + StringResources.lbl_shipment)
                    {
                        Utility.nextPostDocType = Utility.SALE_STAGE_SHIPMENT;
                    }
                    else
                    {
                        Utility.nextPostDocType = Utility.SALE_STAGE_INVOICE;
                    }
                }
                else//sale quotation
                {
                    // This holds in the else branch, since the outer test failed, so a new
                    // quotation always posts as SALE_STAGE_QUOTATION.
                    if (Utility.currentType == Utility.SALE_TYPE_QUOTE)
                    {
                        Utility.nextPostDocType = Utility.SALE_STAGE_QUOTATION;
                    }
                }
            }
            else//exist sale
            {
                // Existing documents take the INQ_ stage constants rather than the SALE_ ones, and
                // a shipment can only move to INQ_STAGE_INVOICE.
                if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)//ship
                {
                    Utility.nextPostDocType = Utility.INQ_STAGE_INVOICE;
                }
                else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
                {

                }
                else if (Sale.currentDocType == Utility.SALE_STAGE_ORDER)//order
                {
                    if (ActionLabel.Text == StringResources.lbl_Action + " • " + StringResources.lbl_shipment)
                    {
                        Utility.nextPostDocType = Utility.INQ_STAGE_SHIP;
                    }
                    else if (ActionLabel.Text == StringResources.lbl_Action + " • " + StringResources.lbl_shipment + " ▸ " + StringResources.lbl_inv)
                    {
                        Utility.nextPostDocType = Utility.INQ_STAGE_SHIP_INVOICE;
                    }
                }
                else if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)//quotation
                {
                    if (ActionLabel.Text == StringResources.lbl_Action + " • " + StringResources.lbl_Order)
                    {
                        Utility.nextPostDocType = Utility.INQ_STAGE_ORDER;
                    }
                    else if (ActionLabel.Text == StringResources.lbl_Action + " • " + StringResources.lbl_Order + " ▸ " + StringResources.lbl_shipment)
                    {
                        Utility.nextPostDocType = Utility.INQ_STAGE_SHIP;
                    }
                    else//ship n invoice
                    {
                        // Any other label on a quotation selects shipment plus invoice.
                        Utility.nextPostDocType = Utility.INQ_STAGE_SHIP_INVOICE;
                    }
                }
            }
        }

        /// <summary>
        /// Checks each line's serial and lot counts against its quantity in base units (quantity ×
        /// convertFactor). Returns true when the stage needs no check or every line passes. At the
        /// first failing line it alerts, sorts that line's serials and lots, stores a copy and its
        /// index, opens Lot_Serial_TabbedPage and returns false.
        /// </summary>
        private async Task<bool> CheckSerialAndLot()
        {
            bool val = true;

            // newSale and shipSale require exact counts. soToShip only requires that counts not
            // exceed the quantity.
            bool newSale = Sale.currentDocType == -1 && (Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT || Utility.nextPostDocType == Utility.SALE_STAGE_INVOICE);
            bool shipSale = Sale.currentDocType != -1 && (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP || Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE) && !Sale.isEdit;
            // With no parentheses && binds first, so this reads as (new document posting an order)
            // OR (existing order being edited).
            bool soToShip = Sale.currentDocType == -1 && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER || Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit;
            
            if (!newSale && !shipSale && !soToShip)
                return val;

            int cnt = 0;
            if (newSale || shipSale)
            {
                foreach (SaleItem saleItem in Utility.saleItemCollection)
                {
                    SaleItem tempItem = saleItem;
                    // For example, quantity 3 with convertFactor 12 needs exactly 36 serials. A
                    // null list counts as a mismatch, but it only stops the post when the item has
                    // serials.
                    if (tempItem.serialNo == null || tempItem.serialNo.Count != tempItem.quantity * tempItem.convertFactor)
                    {
                        if (tempItem.hasSerial)
                        {
                            await DisplayAlert(StringResources.prompt_message, StringResources.err_serialNotMatch, StringResources.prompt_ok);
                            Utility.temp_selectedItemIndex = cnt;
                            // The stored line gets an empty list in place of null so the editor
                            // and the Count test below can read it.
                            if (Utility.saleItemCollection[cnt].serialNo == null)
                                Utility.saleItemCollection[cnt].serialNo = new List<string>();
                            if (Utility.saleItemCollection[cnt].serialNo.Count > 0)
                                Utility.saleItemCollection[cnt].serialNo = Utility.saleItemCollection[cnt].serialNo.OrderBy(o => o).ToList();
                            if (Utility.saleItemCollection[cnt].lotNo.Count > 0)
                                Utility.saleItemCollection[cnt].lotNo = Utility.saleItemCollection[cnt].lotNo.OrderBy(o => o.lot).ToList();
                            // The editor works on this copy of the sorted line, not on the
                            // collection entry itself.
                            Utility.temp_selectedItem = new SaleItem(Utility.saleItemCollection[cnt]);
                            // The second constructor argument is 1 for an item with serials only
                            // and -1 when it also carries lots.
                            if (!tempItem.hasLot)
                                await Navigation.PushAsync(new Lot_Serial_TabbedPage(1, 1));
                            else
                                await Navigation.PushAsync(new Lot_Serial_TabbedPage(1, -1));
                            return false;
                        }
                    }
                    // Compares lotTotal with the same base quantity: e.g. lots summing to 30
                    // against 36 units fail.
                    if (tempItem.lotTotal != tempItem.quantity * tempItem.convertFactor && tempItem.hasLot)
                    {
                        await DisplayAlert(StringResources.prompt_message, StringResources.err_lotNotMatch, StringResources.prompt_ok);
                        Utility.temp_selectedItemIndex = cnt;
                        if (Utility.saleItemCollection[cnt].serialNo.Count > 0)
                            Utility.saleItemCollection[cnt].serialNo = Utility.saleItemCollection[cnt].serialNo.OrderBy(o => o).ToList();
                        if (Utility.saleItemCollection[cnt].lotNo.Count > 0)
                            Utility.saleItemCollection[cnt].lotNo = Utility.saleItemCollection[cnt].lotNo.OrderBy(o => o.lot).ToList();
                        Utility.temp_selectedItem = new SaleItem(Utility.saleItemCollection[cnt]);
                        // The first argument is 2 here against 1 in the serial case. The second is
                        // 2 without serials and -1 with both.
                        if (!tempItem.hasSerial)
                            await Navigation.PushAsync(new Lot_Serial_TabbedPage(2, 2));
                        else
                            await Navigation.PushAsync(new Lot_Serial_TabbedPage(2, -1));
                        return false;
                    }
                    // cnt follows the position of saleItem so the failing entry can be addressed
                    // by index in the collection.
                    cnt++;
                }
            }
            if (soToShip)
            {
                foreach (SaleItem saleItem in Utility.saleItemCollection)
                {
                    SaleItem tempItem = saleItem;
                    // Only excess fails here: with 36 units, 20 serials pass and 37 fail.
                    if (tempItem.hasSerial && tempItem.serialNo.Count > tempItem.quantity * tempItem.convertFactor)
                    {
                        await DisplayAlert(StringResources.prompt_message, StringResources.err_serialNotMatch, StringResources.prompt_ok);
                        Utility.temp_selectedItemIndex = cnt;
                        if (Utility.saleItemCollection[cnt].serialNo.Count > 0)
                            Utility.saleItemCollection[cnt].serialNo = Utility.saleItemCollection[cnt].serialNo.OrderBy(o => o).ToList();
                        if (Utility.saleItemCollection[cnt].lotNo.Count > 0)
                            Utility.saleItemCollection[cnt].lotNo = Utility.saleItemCollection[cnt].lotNo.OrderBy(o => o.lot).ToList();
                        Utility.temp_selectedItem = new SaleItem(Utility.saleItemCollection[cnt]);
                        if (!tempItem.hasLot)
                            await Navigation.PushAsync(new Lot_Serial_TabbedPage(1, 1));
                        else
                            await Navigation.PushAsync(new Lot_Serial_TabbedPage(1, -1));
                        return false;
                    }
                    if (tempItem.hasLot && tempItem.lotTotal > tempItem.quantity * tempItem.convertFactor)
                    {
                        await DisplayAlert(StringResources.prompt_message, StringResources.err_lotNotMatch, StringResources.prompt_ok);
                        Utility.temp_selectedItemIndex = cnt;
                        if (Utility.saleItemCollection[cnt].serialNo.Count > 0)
                            Utility.saleItemCollection[cnt].serialNo = Utility.saleItemCollection[cnt].serialNo.OrderBy(o => o).ToList();
                        if (Utility.saleItemCollection[cnt].lotNo.Count > 0)
                            Utility.saleItemCollection[cnt].lotNo = Utility.saleItemCollection[cnt].lotNo.OrderBy(o => o.lot).ToList();
                        Utility.temp_selectedItem = new SaleItem(Utility.saleItemCollection[cnt]);
                        if (!tempItem.hasSerial)
                            await Navigation.PushAsync(new Lot_Serial_TabbedPage(2, 2));
                        else
                            await Navigation.PushAsync(new Lot_Serial_TabbedPage(2, -1));
                        return false;
                    }
                    cnt++;
                }
            }
            return val;
        }

        /// <summary>
        /// Stops the post at the first kitting item whose KittingNo is null or empty, alerts, and
        /// opens Lot_Serial_TabbedPage(0, 3) on it. Unlike the serial check, the copy in
        /// temp_selectedItem is taken before the line's serials and lots are sorted. Returns true
        /// when no line is flagged, including for an empty collection.
        /// </summary>
        private async Task<bool> CheckKitting()
        {
            bool val = true;
            int cnt = 0;
            foreach (SaleItem saleItem in Utility.saleItemCollection)
            {
                if (saleItem.IsKittingItem && String.IsNullOrEmpty(saleItem.KittingNo))
                {
                    await DisplayAlert(StringResources.prompt_message, StringResources.err_kittingNoMissing, StringResources.prompt_ok);
                    Utility.temp_selectedItemIndex = cnt;
                    Utility.temp_selectedItem = new SaleItem(Utility.saleItemCollection[cnt]);
                    if (Utility.saleItemCollection[cnt].serialNo.Count > 0)
                        Utility.saleItemCollection[cnt].serialNo = Utility.saleItemCollection[cnt].serialNo.OrderBy(o => o).ToList();
                    if (Utility.saleItemCollection[cnt].lotNo.Count > 0)
                        Utility.saleItemCollection[cnt].lotNo = Utility.saleItemCollection[cnt].lotNo.OrderBy(o => o.lot).ToList();
                    await Navigation.PushAsync(new Lot_Serial_TabbedPage(0, 3));
                    return false;
                }
                cnt++;
            }
            return val;
        }

        /// <summary>
        /// Context-menu delete; the line comes from the menu item's CommandParameter. A line whose
        /// lineNo is not "-1" can only be removed where CanLineDelete allows and while the document
        /// has no shipNo. Lines of itemType "1" also need their trimmed location to be in
        /// WS.CanAccessLocation.
        /// </summary>
        public async void OnDelete(object sender, EventArgs e)
        {
            MenuItem menuItem = ((MenuItem)sender);
            SaleItem saleItem = (SaleItem)menuItem.CommandParameter;

            if (!CanLineDelete() && saleItem.lineNo != "-1")
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_cantDeleteItemForOrderToShipAndShipToInvAndPayOnly, StringResources.prompt_ok);
                return;
            }

            if (Sale.invoice != null && !String.IsNullOrEmpty(Sale.invoice.shipNo) && saleItem.lineNo != "-1")
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_cantDeleteItemForOrderShippedSomeItem, StringResources.prompt_ok);
                return;
            }

            if (saleItem.itemType == "1" && !WS.CanAccessLocation.Contains(saleItem.location.Trim()))
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_cantDeleteLineNoLocationAccessRight, StringResources.prompt_ok);
                return;
            }

            bool delete = true;
            // Reset on each call so the outcome of an earlier deletion does not carry into this
            // one.
            resetDocDiscount = false;

            //if enter doc discount then delete will reset back to 0
            if (Sale.currentDocType != -1)
            {
                // On an existing document, deleting an itemType "1" line needs confirmation when
                // OENOCONST is off and docDiscPer exceeds OEDOCDISTM. For example, with 15 against
                // 10 the user is asked, and cancelling keeps the line.
                if (saleItem.itemType == "1" && !WS.OENOCONST && (Convert.ToDouble(Sale.docDiscPer) > WS.OEDOCDISTM))
                {
                    delete = await DisplayAlert(StringResources.prompt_warn, StringResources.warn_Deleteitemwillremovediscount, StringResources.prompt_ok, StringResources.prompt_cancel);
                    resetDocDiscount = delete;
                }
            }

            //proceed delete
            if (delete)
            {
                if (resetDocDiscount)
                {
                    // Accepting the warning zeroes the discount percent and clears disAmtOver
                    // before the line is removed.
                    Sale.docDiscPer = 0;
                    Sale.disAmtOver = false;
                }
                DeleteItemLine(saleItem);
            }
        }

        /// <summary>
        /// Calls Utility.ClearSpecificLot for each lot with its quantity and
        /// Utility.ClearSpecificSerial for each serial, then removes the line. On an existing
        /// document, a line found in addedItemCollection is dropped from it. Otherwise, a line with
        /// an ordUniq or a lineNo other than "-1" is queued in removedItemCollection, and hasEdit
        /// is set.
        /// </summary>
        private void DeleteItemLine(SaleItem saleItem)
        {
            SaleItem item = saleItem;
            //Clear serial & lot

            if (item.hasLot && item.lotNo.Count > 0)
            {
                foreach (LotItem lotitem in item.lotNo)
                {
                    Utility.ClearSpecificLot(item.itemNo, item.location, lotitem.lot, lotitem.quantity);
                }
            }
            if (item.hasSerial && item.serialNo.Count > 0)
            {
                foreach (string serial in item.serialNo)
                {
                    Utility.ClearSpecificSerial(serial, item.itemNo, item.location);
                }
            }

            Utility.saleItemCollection.Remove(item);
            // Removing the last line also zeroes the document discount percent and amount, then
            // refreshes the summary.
            if (Utility.saleItemCollection.Count == 0)
            {
                Sale.docDiscPer = 0;
                Sale.docDiscAmt = 0;

                refreshsummary();
            }

            if (Sale.currentDocType != -1)
            {
                // Lines are matched on item, location, unit of measure and line number; IndexOf of
                // a null result gives -1 when there is no match.
                int i = Utility.addedItemCollection.IndexOf(Utility.addedItemCollection.Where(x => x.itemNo.Equals(item.itemNo) && x.location.Equals(item.location) && x.uom.Equals(item.uom) && x.lineNo == item.lineNo).FirstOrDefault());
                if (i >= 0)
                {
                    Utility.addedItemCollection.RemoveAt(i);
                }
                else
                {
                    // A line with neither an ordUniq nor a lineNo other than "-1" is discarded
                    // without being recorded.
                    if (!String.IsNullOrEmpty(item.ordUniq) || item.lineNo != "-1")
                    {
                        Utility.removedItemCollection.Add(item);
                    }
                }
                Sale.hasEdit = true;
            }

            // Rebuilds the picker at its current selection and reruns OnAppearing so the list and
            // summary reflect the removal.
            initPicker(picker.SelectedIndex);
            OnAppearing();
        }

        /// <summary>
        /// Opens the item detail page for the menu's line, but refuses lines of itemType "2" with
        /// an error. The progress indicator is switched off on both paths.
        /// </summary>
        public async void OnDetail(object sender, EventArgs e)
        {
            progress.On();
            MenuItem menuItem = ((MenuItem)sender);
            SaleItem saleItem = (SaleItem)menuItem.CommandParameter;

            if (saleItem.itemType.Equals("2"))
            {
                await DisplayAlert(StringResources.prompt_error, StringResources.err_detailMiscellaneous, StringResources.prompt_ok);
                progress.Off();
                return;
            }
            await Navigation.PushAsync(new ItemDetailPage(saleItem.itemNo, saleItem.description));
            progress.Off();
        }

        private void BtnDocScanClicked(object sender, EventArgs e)
        {
            Docscanner.Scan();
        }

        /// <summary>
        /// After confirmation, asks the web service to void the document's invoiceNo. A non-null
        /// reply is appended to the success message and sets invInfo.creditNoteFlag. Otherwise the
        /// errMsg field is shown if it is set, which can follow the exception alert. Declining
        /// skips the call, and the page reruns OnAppearing either way.
        /// </summary>
        private async void VoidButtonClicked(object sender, EventArgs e)
        {
            progress.On();

            if (await DisplayAlert(StringResources.prompt_warn, StringResources.warn_voidInv, StringResources.prompt_ok, StringResources.prompt_no))
            {
                string returnString = null;
                try
                {
                    returnString = await WS.VoidOEInvoice(Sale.invoice.invoiceNo, WS.currentCompanyName);
                }
                catch (Exception exc)
                {
                    await DisplayAlert(StringResources.prompt_error, Utility.ParseError(exc), StringResources.prompt_ok);
                }

                if (returnString != null)
                {
                    await DisplayAlert(StringResources.prompt_message, StringResources.msg_voidSucc + returnString, StringResources.prompt_confirm);
                    Sale.invInfo.creditNoteFlag = true;
                }
                else if (string.IsNullOrEmpty(errMsg) == false)
                {
                    await DisplayAlert(StringResources.prompt_error, errMsg, StringResources.prompt_confirm);
                }
            }

            progress.Off();
            OnAppearing();
            return;
        }

        /// <summary>
        /// Disables the button while the payment popup is pushed, so a second tap cannot open
        /// another one. clickedPaymentButton is set before the popup opens.
        /// </summary>
        private async void PaymentButtonClicked(object sender, EventArgs e)
        {
            progress.On();
            PaymentButton.IsEnabled = false;

            clickedPaymentButton = true;
            await PopupHelper.PushAsync(this, new PaymentPage(this), true);
            PaymentButton.IsEnabled = true;
            progress.Off();
            return;
        }

        /// <summary>
        /// Returns true when posting should wait: either an error was shown, or the signature popup
        /// was just opened. The popup opens when WS.REQSIGN is set, the page is not yet signed, and
        /// either a new document posts a shipment or invoice or an existing one posts anything but
        /// INQ_STAGE_ORDER. False means no signature is asked for now.
        /// </summary>
        private async Task<bool> CheckSign()
        {
            try
            {
                bool newSale = Sale.currentDocType == -1 && (Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT || Utility.nextPostDocType == Utility.SALE_STAGE_INVOICE);
                bool shipSale = Sale.currentDocType != -1 && !(Utility.nextPostDocType == Utility.INQ_STAGE_ORDER);
                bool requiredSign = newSale | shipSale;

                if (!Utility.IsSigned && WS.REQSIGN && requiredSign)
                {
                    SignaturePage signaturePage = new SignaturePage(this);
                    // Makes the skip button visible with a one-star grid width on the popup.
                    signaturePage.IsSkipButtonVisible = true;
                    signaturePage.SkipButtonWidth = new GridLength(1, GridUnitType.Star);
                    await PopupNavigation.Instance.PushAsync(signaturePage);
                    return true;
                }
                return false;
            }
            catch(Exception ex)
            {
                await DisplayAlert(StringResources.prompt_error, ex.Message, StringResources.prompt_ok);
                return true;
            }
        }

        /// <summary>
        /// Clearing SelectedItem deselects the tapped row of the phone list.
        /// </summary>
        void DummyEvent(object sender, EventArgs ev)
        {
            SaleItemList_phone.SelectedItem = null;
        }

        /// <summary>
        /// True for a new document, an order or a quotation. Shipments, invoices and any other type
        /// return false.
        /// </summary>
        private bool CanEdit()
        {
            //check if can edit doc like quantity, price, etc.
            if (Sale.currentDocType == -1 || Sale.currentDocType == Utility.SALE_STAGE_ORDER || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION) //new doc or order n quotation can edit
                return true;
            else //shipment and invoice nothing can be edited
                return false;
        }

        /// <summary>
        /// Allows deletion on new documents and quotations, and on orders only while Sale.isEdit is
        /// set. OnDelete consults it only for lines whose lineNo is not "-1".
        /// </summary>
        private bool CanLineDelete()
        {
            if (Sale.currentDocType == -1 || Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                return true;
            if (Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit)
                return true;

            return false;
        }
    }
}
