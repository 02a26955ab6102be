/*
 * Resets and configures the point-of-sale page for one sales document and checks stock for its
 * lines. ResetOrder clears the page for a new or copied document and picks the next posting stage
 * from the q/o/s/i flags. SetOrder sets up the page for a document whose lines and Sale.invInfo
 * are already loaded. Both read and write the static Utility and Sale state and the page flags
 * isEdit, isPaymentOnly and isViewOnly. Both also clear the cached RightQtyAndCommitQty, which
 * HasEnoughInLocation fills again on its next call.
 */
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Extensions;
using SalesAnywhere.Functional;
using SalesAnywhere.Model;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.Functional;
using SalesAnywhere.ViewModel;
using Stripe;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere.Views.OE
{
    public partial class PosPage : SalesAnywhere.Object.CustContentPage
    {
        /// <summary>
        /// Clears the page for a new document. When Sale.currentDocType is -1, the flags choose the
        /// document type and stage: q picks a quote over order entry, and i, s and o are tested in
        /// that order, so i wins when several are set. Pass copy as true to keep the current sale
        /// lines in Utility.saleItemCollection.
        /// </summary>
        public async Task ResetOrder(bool q, bool o, bool s, bool i, bool copy = false)
        {
            ShipTotal.Text = StringResources.lbl_total;
            ShipAllButton.IsVisible = false;
            // Clearing the cached right-side and committed quantities makes the next
            // HasEnoughInLocation call fetch them again.
            RightQtyAndCommitQty = null;
            Utility.IsSigned = false;
            Utility.SignString = "";
            // A new 16-character random UUID is drawn on every reset; SetOrder does the same.
            Utility.UUID = RandomStringGenerator.GetRandString(16);
            // Fresh, empty change-tracking collections. SetOrder later fills removedItemCollection
            // with lines it drops.
            Utility.removedItemCollection = new ObservableCollection<SaleItem>();
            Utility.addedItemCollection = new ObservableCollection<SaleItem>();
            Sale.hasEdit = false;
            Sale.invoice = null;
            Sale.invInfo = new InvoiceInfo();
            SaleItemList_phone.IsEnabled = true;
            isGetDocShipViaBefore = false;
            isPaymentOnly = false;
            isViewOnly = false;
            this.OKButton.IsEnabled = true;
            // Both commit buttons start disabled. Only the branches that post to or edit an order
            // turn them on again.
            CommitAllButton.IsEnabled = false;
            UnCommitAllButton.IsEnabled = false;
            // A currentDocType of -1 takes the new-document path. Any other value means a loaded
            // document, and its stage picks the label and the OK button state.
            if (Sale.currentDocType == -1)
            {
                isEdit = false;
                Sale.isEdit = isEdit;
                if (q)
                {
                    Utility.currentType = Utility.SALE_TYPE_QUOTE;
                    Utility.nextPostDocType = Utility.SALE_STAGE_QUOTATION;
                    ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.lbl_quotation;
                }
                else
                {
                    ActionLabel.Text = StringResources.lbl_Action + " • ";
                    Utility.currentType = Utility.SALE_TYPE_OE;
                }

                // If none of i, s or o is set, nextPostDocType keeps whatever value it had before.
                // With q set, that value is the quotation stage assigned above.
                if (i)
                {
                    Utility.nextPostDocType = Utility.SALE_STAGE_INVOICE;
                    ActionLabel.Text += StringResources.lbl_Order + " ▸ " + StringResources.lbl_shipment + " ▸ " + StringResources.lbl_inv;
                }
                else if (s)
                {
                    Utility.nextPostDocType = Utility.SALE_STAGE_SHIPMENT;
                    ActionLabel.Text += StringResources.lbl_Order + " ▸ " + StringResources.lbl_shipment;
                }
                else if (o)
                {
                    Utility.nextPostDocType = Utility.SALE_STAGE_ORDER;
                    ActionLabel.Text += StringResources.lbl_Order;
                    // Commit All is offered only when the next stage is an order. Uncommit All
                    // always follows the same enabled state.
                    CommitAllButton.IsEnabled = IsLeftCommitEnable();
                    UnCommitAllButton.IsEnabled = CommitAllButton.IsEnabled;
                }
                Sale.disAmtOver = false;
                SetCustomDefaultShipVia();
            }
            else
            {
                // For an unedited loaded quotation, the next stage uses the INQ_ constants instead
                // of the SALE_STAGE ones, and OK is disabled for every chosen stage.
                if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                {
                    if (isPaymentOnly)
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_paymentOnly;
                    }
                    else if (isViewOnly)
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_readonly;
                    }
                    else if (isEdit)
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_edit;
                    }
                    else
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • ";
                        if (i)
                        {
                            Utility.nextPostDocType = Utility.INQ_STAGE_SHIP_INVOICE;
                            ActionLabel.Text += StringResources.lbl_Order + " ▸ " + StringResources.lbl_shipment + " ▸ " + StringResources.lbl_inv;
                            OKButton.IsEnabled = false;
                        }
                        else if (s)
                        {
                            Utility.nextPostDocType = Utility.INQ_STAGE_SHIP;
                            ActionLabel.Text += StringResources.lbl_Order + " ▸ " + StringResources.lbl_shipment;
                            OKButton.IsEnabled = false;
                        }
                        else if (o)
                        {
                            Utility.nextPostDocType = Utility.INQ_STAGE_ORDER;
                            ActionLabel.Text += StringResources.lbl_Order;
                            OKButton.IsEnabled = false;
                            CommitAllButton.IsEnabled = IsLeftCommitEnable();
                            UnCommitAllButton.IsEnabled = CommitAllButton.IsEnabled;
                        }
                    }
                }

                if (Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                {
                    if (isPaymentOnly)
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_paymentOnly;
                    }
                    else if (isViewOnly)
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_readonly;
                    }
                    else if (isEdit)
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_edit;
                        CommitAllButton.IsEnabled = IsLeftCommitEnable();
                        UnCommitAllButton.IsEnabled = CommitAllButton.IsEnabled;
                    }
                    else
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • ";
                        // The document is already an order, so the label starts at shipment and
                        // there is no o branch. With neither i nor s set, nextPostDocType is left
                        // unchanged.
                        if (i)
                        {
                            Utility.nextPostDocType = Utility.INQ_STAGE_SHIP_INVOICE;
                            ActionLabel.Text += StringResources.lbl_shipment + " ▸ " + StringResources.lbl_inv;
                            OKButton.IsEnabled = false;
                        }
                        else if (s)
                        {
                            Utility.nextPostDocType = Utility.INQ_STAGE_SHIP;
                            ActionLabel.Text += StringResources.lbl_shipment;
                            OKButton.IsEnabled = false;
                        }
                    }
                }
                if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
                {
                    if (isPaymentOnly)
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_paymentOnly;
                    }
                    else if (isViewOnly)
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_readonly;
                    }
                    else if (WS.OEINVAL)
                    {
                        Utility.nextPostDocType = Utility.INQ_STAGE_INVOICE;
                        ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.lbl_inv;
                        OKButton.IsEnabled = false;
                    }
                }
                else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
                {
                    ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_paymentOnly;
                    OKButton.IsEnabled = false;
                }

                // Payment-only or view-only mode turns OK off, whatever the stage branches set.
                if (isPaymentOnly || isViewOnly)
                {
                    OKButton.IsEnabled = false;
                }
                Sale.isEdit = isEdit;
                // The document discount-override flag is kept only while editing or when the
                // loaded document is a quotation.
                if (!isEdit && Sale.currentDocType != Utility.SALE_STAGE_QUOTATION)
                {
                    Sale.disAmtOver = false;
                }
            }
            if (!copy)
            {
                // Without copy, the lines are replaced by a new empty collection. With copy, the
                // previous document's lines carry over into the new one.
                Utility.saleItemCollection = new ObservableCollection<SaleItem>();
            }
            Utility.initCacheSerialAndLot();

            if (Utility.currentType == Utility.SALE_TYPE_QUOTE)
            {
                PrintButton.IsVisible = false;
                VoidButton.IsVisible = false;
                PaymentButton.IsVisible = false;
            }

            if (Sale.currentDocType == Utility.SALE_TYPE_QUOTE)
            {
                PrintButton.IsVisible = false;
                VoidButton.IsVisible = false;
                PaymentButton.IsVisible = false;
            }

            // The list must be rebound here, because ResetOrder may have created a new collection
            // and the old binding would still point to the old instance.
            SaleItemList_phone.ItemsSource = Utility.saleItemCollection;
            RightCommitButton.IsVisible = IsRightCommitVisible();
            AutoAssignLotSerialButton.IsVisible = IsAutoAssignLotSerialVisible();
            if (AutoAssignLotSerialButton.IsVisible)
            {
                // The auto-assign button matters only when it is shown, and it is disabled once
                // every lot and serial is assigned.
                AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
            }

            // Tax is awaited first so that UpdateOrderTotals and RefreshOrderPane work from the
            // recalculated tax.
            await CalcDocTax(false);
            UpdateOrderTotals();
            RefreshOrderPane();

            poNoInput.Text = "";
            referenceInput.Text = "";
            CommentEditor.Text = "";
            // Both ship dates default to today's date for a new document.
            expectedShipDate.Date = DateTime.Today;
            docShipDate.Date = DateTime.Today;
            searchItemGroup = null;
            Item_Listview.ItemsSource = new ObservableCollection<SelectItem<SaleItem>>();
            searchItemList = new ObservableCollection<SelectItem<SaleItem>>();
            searchMiscellaneousItemList = new ObservableCollection<SelectItem<SaleItem>>();
            ImageViewResults = new List<Tuple<string, ObservableCollection<SaleItem>>>();
            SetDocDiscountLbl();
            ReloadLeftPane();
            ResetToolBarItems();
            SetDocDetailFeildsVisbleAndEnable();
            ReceiptButton.IsEnabled = false;
            RightCommitButton.Text = StringResources.lbl_commitAll;
        }

        /// <summary>
        /// Clears the item search pane: search texts and results, the misc list (hidden) and the
        /// item list (shown), the group selection and the image grid. It also resets the document
        /// number to the new-document caption. SetOrder calls it and then overwrites CurrentDocNo,
        /// so that assignment must stay after this call.
        /// </summary>
        private void ReloadLeftPane()
        {
            ItemMiscSwitch.Text = StringResources.lbl_miscellaneousCharge;
            searchMiscellaneousItemList = new ObservableCollection<SelectItem<SaleItem>>();
            this.tempSelectMiscList = new List<SaleItem>();
            lastMiscItem = 0;
            ItemNo.Text = "";
            ItemDes.Text = "";
            itemNoSearch = "";
            itemDescSearch = "";
            miscItemNoSearch = "";
            miscItemDescSearch = "";
            Misc_Listview.ItemsSource = null;
            Misc_ListviewStack.IsVisible = false;
            Item_Listview.ItemsSource = null;
            Item_ListviewStack.IsVisible = true;
            CurrentDocNo.Text = StringResources.lbl_newDocDisplayPos;
            GridViewItemGroup.SelectedItem = null;
            ImageViewResults = new List<Tuple<string, ObservableCollection<SaleItem>>>();
            flexLayout.Children.Clear();
        }

        /// <summary>
        /// Prepares the page for a loaded document. Unlike ResetOrder, it keeps
        /// Utility.saleItemCollection and Sale.invInfo and reads both, so the caller must load them
        /// first. The o/s/i flags only matter for an unedited quotation or order.
        /// </summary>
        public async Task SetOrder(bool o, bool s, bool i)
        {
            ShipTotal.Text = StringResources.lbl_total;
            Utility.removedItemCollection = new ObservableCollection<SaleItem>();
            Utility.addedItemCollection = new ObservableCollection<SaleItem>();
            Utility.UUID = RandomStringGenerator.GetRandString(16);
            Sale.hasEdit = false;
            // Only when not editing: lines of item type "1" stored at a location missing from
            // WS.CanAccessLocation are dealt with, and Sale.hasEdit is set so the change counts as
            // an edit.
            if (!this.isEdit)
            {
                if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION || Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                {
                    if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                    {
                        // The loop runs over a ToList snapshot because removing from an
                        // ObservableCollection while enumerating it would throw. Each removed
                        // quotation line is recorded in removedItemCollection.
                        foreach (var item in Utility.saleItemCollection.ToList())
                        {
                            if (!WS.CanAccessLocation.Contains(item.location) && item.itemType == "1")
                            {
                                Utility.removedItemCollection.Add(item);
                                Utility.saleItemCollection.Remove(item);
                                Sale.hasEdit = true;
                            }
                        }
                    }
                    else
                    {
                        foreach (var item in Utility.saleItemCollection.ToList())
                        {
                            if (!WS.CanAccessLocation.Contains(item.location) && item.itemType == "1")
                            {
                                // Order lines at a location the user cannot access stay on the
                                // document, but their quantity is set to 0.
                                item.quantity = 0;
                                Sale.hasEdit = true;
                            }
                        }
                    }
                }
            }
            this.OKButton.IsEnabled = true;
            CommitAllButton.IsEnabled = false;
            UnCommitAllButton.IsEnabled = false;
            RightQtyAndCommitQty = null;
            isGetDocShipViaBefore = false;
            // With currentDocType -1, no stage branch runs, and the label and Utility.currentType
            // keep their earlier values.
            if (Sale.currentDocType != -1)
            {
                if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION)
                {
                    if (isPaymentOnly)
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_paymentOnly;
                    }
                    else if (isViewOnly)
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_readonly;
                    }
                    else if (isEdit)
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_edit;
                    }
                    else
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • ";
                        if (i)
                        {
                            Utility.nextPostDocType = Utility.INQ_STAGE_SHIP_INVOICE;
                            ActionLabel.Text += StringResources.lbl_Order + " ▸ " + StringResources.lbl_shipment + " ▸ " + StringResources.lbl_inv;
                        }
                        else if (s)
                        {
                            Utility.nextPostDocType = Utility.INQ_STAGE_SHIP;
                            ActionLabel.Text += StringResources.lbl_Order + " ▸ " + StringResources.lbl_shipment;
                        }
                        else if (o)
                        {
                            Utility.nextPostDocType = Utility.INQ_STAGE_ORDER;
                            ActionLabel.Text += StringResources.lbl_Order;
                            CommitAllButton.IsEnabled = IsLeftCommitEnable();
                            UnCommitAllButton.IsEnabled = CommitAllButton.IsEnabled;
                        }
                        // Starting a conversion from a quotation unchecks the keep-quotation box.
                        keepQuotCheckBox.IsChecked = false;
                    }
                    // currentType follows the stage of the loaded document: a quotation gives the
                    // quote type, and an order, shipment or invoice gives order entry.
                    Utility.currentType = Utility.SALE_TYPE_QUOTE;
                }

                if (Sale.currentDocType == Utility.SALE_STAGE_ORDER)
                {
                    if (isPaymentOnly)
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_paymentOnly;
                    }
                    else if (isViewOnly)
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_readonly;
                    }
                    else if (isEdit)
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_edit;
                        CommitAllButton.IsEnabled = IsLeftCommitEnable();
                        UnCommitAllButton.IsEnabled = CommitAllButton.IsEnabled;
                    }
                    else
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • ";
                        if (i)
                        {
                            Utility.nextPostDocType = Utility.INQ_STAGE_SHIP_INVOICE;
                            ActionLabel.Text += StringResources.lbl_shipment + " ▸ " + StringResources.lbl_inv;
                            OKButton.IsEnabled = false;
                        }
                        else if (s)
                        {
                            Utility.nextPostDocType = Utility.INQ_STAGE_SHIP;
                            ActionLabel.Text += StringResources.lbl_shipment;
                            OKButton.IsEnabled = false;
                        }
                    }
                    Utility.currentType = Utility.SALE_TYPE_OE;
                }
                if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
                {
                    // For payment-only or view-only mode on a shipment, the label depends on
                    // WS.OEPAYMAL. Unlike in ResetOrder, OK is disabled for a shipment in every
                    // case.
                    if (isPaymentOnly || isViewOnly)
                    {
                        if (WS.OEPAYMAL)
                        {
                            ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_paymentOnly;
                        }
                        else
                        {
                            ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_readonly;
                        }
                    }
                    else if (WS.OEINVAL)
                    {
                        Utility.nextPostDocType = Utility.INQ_STAGE_INVOICE;
                        ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.lbl_inv;
                    }
                    OKButton.IsEnabled = false;
                    Utility.currentType = Utility.SALE_TYPE_OE;
                }
                else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
                {
                    if (WS.OEPAYMAL)
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_paymentOnly;
                    }
                    else
                    {
                        ActionLabel.Text = StringResources.lbl_Action + " • " + StringResources.sale_picker_readonly;
                    }
                    OKButton.IsEnabled = false;
                    Utility.currentType = Utility.SALE_TYPE_OE;
                }
            }
            if (isPaymentOnly || isViewOnly)
            {
                OKButton.IsEnabled = false;
            }
            // This clears the discount-override flag for any document that is not being edited.
            // ResetOrder, by contrast, also keeps it for quotations.
            if (!isEdit)
            {
                Sale.disAmtOver = false;
            }
            // Receipts are enabled for a loaded document, while ResetOrder disables them for a new
            // one.
            ReceiptButton.IsEnabled = true;
            Sale.isEdit = isEdit;
            Item_Listview.ItemsSource = new ObservableCollection<SelectItem<SaleItem>>();
            searchItemList = new ObservableCollection<SelectItem<SaleItem>>();
            searchMiscellaneousItemList = new ObservableCollection<SelectItem<SaleItem>>();
            Utility.initCacheSerialAndLot();
            ReloadLeftPane();

            // The displayed number follows the stage: a shipment shows shipNo, an invoice shows
            // invoiceNo, and every other stage, quotations included, shows orderNo.
            if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
            {
                CurrentDocNo.Text = Sale.invInfo.shipNo;
            }
            else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
            {
                CurrentDocNo.Text = Sale.invInfo.invoiceNo;
            }
            else
            {
                CurrentDocNo.Text = Sale.invInfo.orderNo;
            }

            RightCommitButton.Text = StringResources.lbl_commitAll;
            RightCommitButton.IsVisible = IsRightCommitVisible();
            AutoAssignLotSerialButton.IsVisible = IsAutoAssignLotSerialVisible();
            if (AutoAssignLotSerialButton.IsVisible)
            {
                AutoAssignLotSerialButton.IsEnabled = !FullyAssignLotSerial();
            }

            // All four action buttons are made visible, which undoes the hiding that ResetOrder
            // applies to quotes.
            PostButton.IsVisible = true;
            PaymentButton.IsVisible = true;
            PrintButton.IsVisible = true;
            VoidButton.IsVisible = true;
            this.SaleItemList_phone.IsEnabled = true;
            SetDocDiscountLbl();
            // Tax is recalculated and awaited before the totals and the order pane are refreshed.
            await CalcDocTax(true);
            UpdateOrderTotals();
            RefreshOrderPane();
            ResetToolBarItems();
        }
        /// <summary>
        /// Selects the given line, scrolls it into view and loads its stock information; a null
        /// item only clears the selection. Being async void, the method cannot be awaited, and its
        /// exceptions do not reach the caller.
        /// </summary>
        async void HighlightAddedItem(SaleItem item)
        {
            // Clearing the selection first means that selecting the line that is already selected
            // still counts as a change.
            this.SaleItemList_phone.SelectedItem = null;
            this.SaleItemList_phone.SelectedItem = item;
            if (item != null)
            {
                this.SaleItemList_phone.ScrollTo(item, ScrollToPosition.MakeVisible, true);

                // Lines of item type "2" get their location details reset instead of a stock
                // lookup.
                if (item.itemType != "2")
                {
                    await GetStockInfo(item);
                }
                else
                {
                    resetLoctaionInfo();
                }
            }
        }
        /// <summary>
        /// Returns whether the location can supply the quantity, plus the available quantity there.
        /// The available quantity is also stored in the qtyInLocation field. Quantity already held
        /// in RightQtyAndCommitQty for the same item and location counts against the stock.
        /// </summary>
        public async Task<Tuple<bool, decimal>> HasEnoughInLocation(string itemNo, string location, decimal quantity)
        {
            try
            {
                // When the page is posting a new quotation or order, or a loaded document is
                // heading to INQ_STAGE_ORDER or INQ_STAGE_INVOICE, there is no stock check, and
                // the result is (true, 0).
                var isQuotOrOrder =
                (Sale.currentDocType == -1 && (Utility.nextPostDocType == Utility.SALE_STAGE_ORDER || Utility.nextPostDocType == Utility.SALE_STAGE_QUOTATION))
                ||
                (Sale.currentDocType != -1 && (Utility.nextPostDocType == Utility.INQ_STAGE_ORDER || Utility.nextPostDocType == Utility.INQ_STAGE_INVOICE));
                if (isQuotOrOrder)
                {
                    return new Tuple<bool, decimal>(true, 0.00m);
                }
                var stockInfoList = Utility.GetStockInfo(itemNo);
                // An empty cache for the item triggers one fetch and a re-read. If the fetch still
                // yields no rows, FirstOrDefault gives null and the location counts as 0 available.
                if (stockInfoList.Count == 0)
                {
                    await Utility.AddStockInfo(itemNo);
                    stockInfoList = Utility.GetStockInfo(itemNo);
                }

                // Only the cached location is trimmed; the location argument is compared as
                // passed. If no stock row matches, temp is null and the location has 0 available.
                var temp = stockInfoList.Where(x => x.location.Trim().Equals(location)).FirstOrDefault();
                // decimal.Parse throws on a non-numeric available_quantity, and the catch below
                // rethrows the exception to the caller.
                qtyInLocation = temp == null ? 0 : decimal.Parse(temp.available_quantity);
                if (RightQtyAndCommitQty == null)
                {
                    // Loaded once on first use after a reset, then reused for later checks until
                    // ResetOrder or SetOrder clears it.
                    this.RightQtyAndCommitQty = await GetRightQtyAndCommitQty();
                }
                // Stock falls short when available < requested + committed, where committed is the
                // first matching RightQtyAndCommitQty entry or 0 if none matches. For example, 10
                // available, 4 requested and 7 committed gives 10 < 11, so the result is (false,
                // 10).
                if (qtyInLocation < quantity + (decimal)((RightQtyAndCommitQty.Where(x => x.itemNo == itemNo && x.location == location).ToList().Count == 0) ? 0.0 : RightQtyAndCommitQty.Where(x => x.itemNo == itemNo && x.location == location).First().quantity))
                {
                    return new Tuple<bool, decimal>(false, qtyInLocation);
                }
                else
                {
                    return new Tuple<bool, decimal>(true, qtyInLocation);
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
