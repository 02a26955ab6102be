/*
 * Moves a sale being edited into the local pending-document store and reads it back.
 * PostPendingInqDoc builds a Pending header from the header table's first row, the customer and
 * currency records and the static Sale totals. It then writes each line with its lots and serials,
 * records deleted lines, marks the offline order or shipment as posted, relinks an earlier pending
 * header and its new payments, and inserts the new header last. PrepareDocumentInfo and
 * PreparePaymentInfo load a pending document's lines and payments with their child rows, and
 * pendingUpdateInfo recomputes its balance and change from the combined payments.
 * GetUnFormatItemNo maps a formatted or plain item number to the stored item number.
 */
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.OfflineClass;
using SQLite;
using SQLiteNetExtensions.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace SalesAnywhere.Model.Functional
{
    partial class Localfunction
    {
        #region - Pending -
        /// <summary>
        /// Saves the current sale as a new pending document and returns its pending number, or a
        /// text starting with "Error:" if a line cannot be inserted. Callers must check the
        /// returned text to tell the two cases apart. headerTable must have at least one row, and
        /// only row 0 is read. The static Sale state (document type, totals, invoice info) must
        /// already describe the same sale as the arguments.
        /// </summary>
        public static string PostPendingInqDoc(string shipNo, string orderNo, int currentStage, DataTable headerTable, ObservableCollection<SaleItem> items, ObservableCollection<SaleItem> deletedItemList, string SignString)
        {

            string result = string.Empty;
            
            SQLiteConnection conn = new SQLiteConnection(OfflineCustomer.dbpath(), true);
            DataRow headerRow = headerTable.Rows[0];
            var custId = headerRow["customer_id"].ToString().Trim();
            OfflineCustomer offcust = conn.Table<OfflineCustomer>().Where(x => (x.customerId == custId)).FirstOrDefault();
            OffCSCCD offCurrency = conn.Table<OffCSCCD>().Where(y => (y.CURID == offcust.currency)).FirstOrDefault();
            conn.Close();

            Pending pendingCls = new Pending();

            // Tables are created before the pending number is generated, so GetPendingNo always
            // runs against an existing Pending table.
            Pending.CreateTables(Pending.dbpath());
            
            string pendingNo = Pending.GetPendingNo(Pending.dbpath(), Sale.currentDocType, currentStage);

            // The new pending header carries no document number of its own. Only the earlier
            // document that it continues is looked up by DocNo further down.
            pendingCls.DocNo = "N/A";

            pendingCls.pendingNo = pendingNo;
            pendingCls.customerNo = headerRow["customer_id"].ToString().Trim();
            pendingCls.customerName = offcust.customerName;
            pendingCls.priceList = headerRow["price_list"].ToString().Trim();
            pendingCls.currentStage = currentStage;

            pendingCls.shipmentName = headerRow["shipment_name"].ToString().Trim();
            pendingCls.address1 = headerRow["shipment_address_1"].ToString().Trim();
            pendingCls.address2 = headerRow["shipment_address_2"].ToString().Trim();
            pendingCls.address3 = headerRow["shipment_address_3"].ToString().Trim();
            pendingCls.address4 = headerRow["shipment_address_4"].ToString().Trim();
            pendingCls.city = headerRow["shipment_city"].ToString().Trim();
            pendingCls.state = headerRow["shipment_state"].ToString().Trim();
            pendingCls.postalCode = headerRow["shipment_postal"].ToString().Trim();
            pendingCls.country = headerRow["shipment_country"].ToString().Trim();

            pendingCls.comment = headerRow["comment"].ToString().Trim();
            pendingCls.ExpShipDate = headerRow["expected_ship_date"].ToString().Trim();
            
            // The pending number is always put first in the reference. For example, pending number
            // P001 with reference ABC gives "P001 ABC", and an empty reference gives just "P001".
            if (string.IsNullOrEmpty(headerRow["reference"].ToString().Trim()))
            {
                pendingCls.Reference = pendingNo;
            }
            else
            {
                pendingCls.Reference = pendingNo + " " + headerRow["reference"].ToString().Trim();
            }
            pendingCls.poNumber = headerRow["po_no"].ToString().Trim();
            pendingCls.shipVia = headerRow["shipVia"].ToString().Trim();
            // The flag columns are stored as integer text. "1" becomes true, "0" false and any
            // other nonzero integer true. Text that is not an integer throws a FormatException,
            // which ends the method before any pending row is written.
            pendingCls.disAmtOver = Convert.ToBoolean(Convert.ToInt32(headerRow["docDiscAmtOver"].ToString().Trim()));
            pendingCls.docDiscIncludedMisc = Convert.ToBoolean(Convert.ToInt32(headerRow["docDiscIncludedMisc"].ToString().Trim()));
            // Each document discount value is stored twice, as the working value and as its
            // estimate copy. Both start equal here.
            pendingCls.docDiscPer = Convert.ToDecimal(headerRow["docDiscPer"].ToString().Trim());
            pendingCls.estimateDocDiscPer = Convert.ToDecimal(headerRow["docDiscPer"].ToString().Trim());
            pendingCls.docDiscAmt = Convert.ToDecimal(headerRow["docDiscAmt"].ToString().Trim());
            pendingCls.estimateDocDiscAmt = Convert.ToDecimal(headerRow["docDiscAmt"].ToString().Trim());
            pendingCls.docShipDate = headerRow["docShipDate"].ToString().Trim();
            pendingCls.shipLocation = headerRow["shipToCode"].ToString().Trim();
            pendingCls.docLocation = headerRow["docLocation"].ToString().Trim();
            pendingCls.isQuotToOrder = Convert.ToBoolean(Convert.ToInt32(headerRow["isQuotToOrder"].ToString().Trim()));

            pendingCls.shipContact = headerRow["shipment_contact"].ToString().Trim();
            pendingCls.shipment_phone = headerRow["shipment_phone"].ToString().Trim();
            pendingCls.shipment_fax = headerRow["shipment_fax"].ToString().Trim();
            pendingCls.shipment_email = headerRow["shipment_email"].ToString().Trim();
            pendingCls.shipment_contactphone = headerRow["shipment_contactphone"].ToString().Trim();
            pendingCls.shipment_contactfax = headerRow["shipment_contactfax"].ToString().Trim();
            pendingCls.shipment_contactemail = headerRow["shipment_contactemail"].ToString().Trim();

            pendingCls.IsAddDocSalesPerInfo = Convert.ToBoolean(Convert.ToInt32(headerRow["IsAddDocSalesPerInfo"].ToString().Trim()));
            pendingCls.salesPersonCode1 = headerRow["salesPersonCode1"].ToString().Trim();
            pendingCls.salesPersonCode2 = headerRow["salesPersonCode2"].ToString().Trim();
            pendingCls.salesPersonCode3 = headerRow["salesPersonCode3"].ToString().Trim();
            pendingCls.salesPersonCode4 = headerRow["salesPersonCode4"].ToString().Trim();
            pendingCls.salesPersonCode5 = headerRow["salesPersonCode5"].ToString().Trim();
            // An empty commission percentage is stored as 0 instead of being parsed. Non-numeric
            // text still throws.
            pendingCls.salesPersonPCT1 = string.IsNullOrEmpty(headerRow["salesPersonPCT1"].ToString().Trim()) ? 0 : Convert.ToDouble(headerRow["salesPersonPCT1"].ToString().Trim());
            pendingCls.salesPersonPCT2 = string.IsNullOrEmpty(headerRow["salesPersonPCT2"].ToString().Trim()) ? 0 : Convert.ToDouble(headerRow["salesPersonPCT2"].ToString().Trim());
            pendingCls.salesPersonPCT3 = string.IsNullOrEmpty(headerRow["salesPersonPCT3"].ToString().Trim()) ? 0 : Convert.ToDouble(headerRow["salesPersonPCT3"].ToString().Trim());
            pendingCls.salesPersonPCT4 = string.IsNullOrEmpty(headerRow["salesPersonPCT4"].ToString().Trim()) ? 0 : Convert.ToDouble(headerRow["salesPersonPCT4"].ToString().Trim());
            pendingCls.salesPersonPCT5 = string.IsNullOrEmpty(headerRow["salesPersonPCT5"].ToString().Trim()) ? 0 : Convert.ToDouble(headerRow["salesPersonPCT5"].ToString().Trim());
            pendingCls.PostForEdit = false;
            pendingCls.SignString = SignString;
            pendingCls.Edited = false;
            pendingCls.originOrderNo = orderNo;

            // The origin document number follows the current stage. Types 0 and 3 use the order
            // number, 1 the shipment number and 2 the invoice number. Any other type leaves
            // originDocNo unset.
            if (Sale.currentDocType == 0 || Sale.currentDocType == 3)
            {
                pendingCls.originDocNo = orderNo;
            }
            else if (Sale.currentDocType == 1)
            {
                pendingCls.originDocNo = shipNo;
            }
            else if (Sale.currentDocType == 2)
            {
                pendingCls.originDocNo = Sale.invoice.invoiceNo;
            }

            pendingCls.currency = offcust.currency;
            pendingCls.docDecimal = offCurrency.DECIMALS;

            // Totals come from the static Sale state, not from the arguments, and are cast to
            // double. As with the discounts, each one except totalQty also seeds its estimate
            // copy.
            pendingCls.subTotalBeforeDisc = (double)Sale.subTotalBeforeDisc;
            pendingCls.estimateSubTotalBeforeDisc = (double)Sale.subTotalBeforeDisc;
            pendingCls.tax = (double)Sale.tax;
            pendingCls.estimateTax = (double)Sale.tax;
            pendingCls.subtotal = (double)Sale.subtotal;
            pendingCls.estimateSubtotal = (double)Sale.subtotal;
            pendingCls.totalQty = (double)Sale.totalQty;
            pendingCls.total = (double)Sale.total;
            pendingCls.estimateTotal = (double)Sale.total;
            pendingCls.balance = (double)Sale.balance;
            pendingCls.estimateBalance = (double)Sale.balance;
            pendingCls.changes = (double)Sale.changes;
            pendingCls.estimateChanges = (double)Sale.changes;
            pendingCls.postFlag = Sale.currentDocType;
            pendingCls.hadEdited = Sale.TaxEdited;

            pendingCls.invoice_shipNo = shipNo;
            pendingCls.invoice_orderNo = orderNo;
            pendingCls.netTotalAll = Sale.invInfo.netTotalAll;
            pendingCls.taxTotalAll = Sale.invInfo.taxTotalAll;
            pendingCls.totalAll = Sale.invInfo.totalAll;


            // Decides which earlier document this pending entry continues. The first flag is set
            // when the next stage is an order or shipment and no current document type is set
            // (-1). The second flag is set when the current type is the order or shipment stage.
            bool checkInvoiceAttemptFromOrder = (Utility.nextPostDocType == Utility.SALE_STAGE_ORDER || Utility.nextPostDocType == Utility.SALE_STAGE_SHIPMENT) && Sale.currentDocType == -1;
            bool checkInvoiceAttemptFromQuote = Sale.currentDocType == Utility.SALE_STAGE_ORDER || Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT;

            string docNo = string.Empty;

            // In either continuation case, the shipment number is used when there is one,
            // otherwise the order number. For example, shipNo "" and orderNo "O12" give docNo
            // "O12". In all other cases the invoice number is used. docNo selects the earlier
            // header and payments relinked below.
            if (checkInvoiceAttemptFromOrder || checkInvoiceAttemptFromQuote)
            {
                if (string.IsNullOrEmpty(Sale.invoice.shipNo))
                {
                    docNo = Sale.invoice.orderNo;
                }
                else
                {
                    docNo = Sale.invoice.shipNo;
                }
            }
            else
            {
                docNo = Sale.invoice.invoiceNo;
            }

            //item

            Pending_item.CreateTables(Pending_item.dbpath());
            // All child tables are created up front so the inserts in the loops below never hit a
            // missing table.
            Pending_serial.CreateTables(Pending_serial.dbpath());
            Pending_lot.CreateTables(Pending_lot.dbpath());
            Pending_PaymentInfo.CreateTables(Pending_PaymentInfo.dbpath());

            // Lines are written one by one, so a failure partway leaves the earlier lines, lots
            // and serials already saved under this pending number; the earlier header and
            // payments are relinked only after all lines are written.
            ObservableCollection<Pending_item> pendingItemList = new ObservableCollection<Pending_item>();

            foreach (SaleItem row in items)
            {
                Pending_item pentry = new Pending_item();
                pentry.pendingid = pendingNo;
                pentry.itemNo = row.itemNo;
                pentry.description = row.description;
                pentry.location = row.location;
                pentry.uom = row.uom;
                pentry.puom = row.puom;
                pentry.quantity = row.quantity;
                pentry.outStandingQty = row.outStandingQty;
                pentry.discount = row.discount;
                pentry.discountAmt = row.discountAmt;
                pentry.unitPrice = row.unitPrice;
                pentry.amount = row.amount;
                pentry.hasLot = row.hasLot;
                pentry.hasSerial = row.hasSerial;
                pentry.convertFactor = row.convertFactor;
                pentry.lineNo = row.lineNo;
                pentry.ordUniq = row.ordUniq;
                pentry.ori_u_px = row.ori_u_px;
                pentry.comment = row.comment;
                pentry.itemType = row.itemType;
                pentry.unitPriceDecimals = row.unitPriceDecimals;
                pentry.detailNo = row.detailNo;
                pentry.isCompleted = row.isCompleted;
                pentry.IsKittingItem = row.IsKittingItem;
                pentry.KittingNo = row.KittingNo;
                pentry.lineExpectedShipDate = row.lineExpectedShipDate;
                pentry.lineShipVia = row.lineShipVia;
                pentry.quantityCommit = row.quantityCommit;
                pentry.LinePriceList = row.LinePriceList;
                pentry.lineDisAmtOver = row.lineDisAmtOver;
                pentry.isNew = row.isNew;

                // Insert signals failure with -1. Lot and serial rows point at their line through
                // pentry.id, which is read only after this insert.
                int itementry = Pending_item.Insert(Pending_item.dbpath(), pentry);

                //insert lot serial
                if (itementry != -1)
                {
                    // A null or empty lot list and a null or empty serial list both mean the line
                    // has no lot or serial rows. A line can have both.
                    if (row.lotNo != null)
                    {
                        if (row.lotNo.Count > 0)
                        {
                            foreach (LotItem line in row.lotNo)
                            {
                                Pending_lot drow = new Pending_lot();
                                drow.itemlineid = pentry.id;
                                drow.pendingid = pendingNo;
                                drow.lot = line.lot;
                                drow.quantity = line.quantity;
                                Pending_lot.Insert(Pending_lot.dbpath(), drow);
                            }
                        }
                    }
                    if (row.serialNo != null)
                    {
                        if (row.serialNo.Count > 0)
                        {
                            foreach (string line in row.serialNo)
                            {
                                Pending_serial dsrow = new Pending_serial();
                                dsrow.itemlineid = pentry.id;
                                dsrow.pendingid = pendingNo;
                                dsrow.serial = line;
                                Pending_serial.Insert(Pending_serial.dbpath(), dsrow);
                            }
                        }
                    }
                }
                else
                {
                    // Returning here skips the deleted lines, the posted flags, the relinking and
                    // the header insert. Lines already written for this pending number stay in
                    // their tables.
                    return "Error: Can't Add document item to pending document.";
                }
                // Every line that reaches this point is also kept on the header object as
                // pendingCls.Pending_item.
                pendingItemList.Add(pentry);
            }

            pendingCls.Pending_item = pendingItemList;

            Pending_item_deleted.CreateTables(Pending_item_deleted.dbpath());

            // Deleted lines are stored in their own table under the same pending number. Unlike
            // the active lines, they carry Override but no lots, serials, LinePriceList or isNew,
            // and the insert result is not checked.
            foreach (SaleItem row in deletedItemList)
            {
                Pending_item_deleted pentry = new Pending_item_deleted();
                pentry.pendingid = pendingNo;
                pentry.itemNo = row.itemNo;
                pentry.description = row.description;
                pentry.location = row.location;
                pentry.uom = row.uom;
                pentry.puom = row.puom;
                pentry.quantity = row.quantity;
                pentry.discount = row.discount;
                pentry.discountAmt = row.discountAmt;
                pentry.unitPrice = row.unitPrice;
                pentry.amount = row.amount;
                pentry.hasLot = row.hasLot;
                pentry.hasSerial = row.hasSerial;
                pentry.convertFactor = row.convertFactor;
                pentry.lineNo = row.lineNo;
                pentry.ordUniq = row.ordUniq;
                pentry.Override = row.Override;
                pentry.ori_u_px = row.ori_u_px;
                pentry.comment = row.comment;
                pentry.itemType = row.itemType;
                pentry.detailNo = row.detailNo;
                pentry.isCompleted = row.isCompleted;
                pentry.IsKittingItem = row.IsKittingItem;
                pentry.KittingNo = row.KittingNo;
                pentry.lineExpectedShipDate = row.lineExpectedShipDate;
                pentry.lineShipVia = row.lineShipVia;
                pentry.quantityCommit = row.quantityCommit;
                pentry.lineDisAmtOver = row.lineDisAmtOver;

                Pending_item_deleted.Insert(Pending_item_deleted.dbpath(), pentry);
            }

            // For order-stage types 0 and 3, the matching offline order header is flagged as
            // posted. If no order matches orderNo, nothing changes.
            if (Sale.currentDocType == 0 || Sale.currentDocType == 3)
            {
                //update offorder
                conn = new SQLiteConnection(OffOEORDH.dbpath(), true);
                OffOEORDH offh = conn.Table<OffOEORDH>().Where(y => (y.ORDNUMBER == orderNo)).FirstOrDefault();
                if (offh != null)
                {
                    offh.Posted = true;
                    conn.Update(offh);
                }
                conn.Close();
            }

            // For the shipment type 1, the matching offline shipment header is flagged as posted
            // in the same way.
            if (Sale.currentDocType == 1)
            {
                //update offship
                conn = new SQLiteConnection(OffOESHIH.dbpath(), true);
                OffOESHIH offh = conn.Table<OffOESHIH>().Where(y => (y.SHINUMBER == shipNo)).FirstOrDefault(); ;
                if (offh != null)
                {
                    offh.Posted = true;
                    conn.Update(offh);
                }
                conn.Close();
            }

            //update original order or shipment to pending
            conn = new SQLiteConnection(Pending.dbpath(), true);
            // Only the first earlier pending header whose DocNo equals docNo gets the new pending
            // number as its pendingDoc, linking the old entry forward to this one.
            Pending po = conn.Table<Pending>().Where(x => (x.DocNo == docNo)).FirstOrDefault();
            if (po != null)
            {
                po.pendingDoc = pendingNo;
                conn.Update(po);
            }
            conn.Close();

            //update original payment method to pending
            conn = new SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
            // Only payment rows still marked isNew for that document are moved to the new pending
            // number. Older payments keep their current pendingDoc.
            List<Pending_PaymentInfo> paymentInfoList = conn.Table<Pending_PaymentInfo>().Where(x => (x.DocNo == docNo) && (x.isNew == true)).ToList();
            foreach (Pending_PaymentInfo paymentPend in paymentInfoList)
            {
                paymentPend.pendingDoc = pendingNo;
                conn.Update(paymentPend);
            }
            conn.Close();

            //header
            conn = new SQLiteConnection(Pending.dbpath(), true);
            // The header is inserted last, so a Pending row with this number exists only when
            // every line was written.
            conn.Insert(pendingCls);
            conn.Close();

            result = pendingNo;

            return result;
        }
        #endregion

        #region - Get Item Unformated -
        /// <summary>
        /// Returns the stored item number for a formatted or plain item number, or an empty string
        /// if neither matches. The formatted column is tried first. For example, "A-100" matching
        /// itemNoNumberFormat returns that item's itemNo, say "A100". "A100" itself matches on the
        /// second lookup and returns "A100".
        /// </summary>
        public static string GetUnFormatItemNo(string FormatItemNo)
        {
            string result = string.Empty;
            SQLiteConnection conn = new SQLiteConnection(OffOEItem.dbpath(), true);
            OffOEItem item = conn.Table<OffOEItem>().Where(y => (y.itemNoNumberFormat == FormatItemNo)).FirstOrDefault();
            conn.Close();

            if (item == null)
            {
                conn = new SQLiteConnection(OffOEItem.dbpath(), true);
                item = conn.Table<OffOEItem>().Where(y => (y.itemNo == FormatItemNo)).FirstOrDefault();
                conn.Close();
            }
            if (item != null)
            {
                result = item.itemNo;
            }
            return result;
        }
        #endregion
        #region - Prepare Data -
        /// <summary>
        /// Returns the lines saved under a pending number, with their child rows loaded. All lines
        /// in the table are read with their children and then filtered in memory, so the cost grows
        /// with the whole table, not just this document. An unknown number gives an empty
        /// collection.
        /// </summary>
        public static ObservableCollection<Pending_item> PrepareDocumentInfo(string pendingNo, string source)
        {
            ObservableCollection<Pending_item> items = new ObservableCollection<Pending_item>();

            SQLiteConnection conn = new SQLiteConnection(Pending_item.dbpath(), true);
            List<Pending_item> ItemInfoList = conn.GetAllWithChildren<Pending_item>().Where(x => (x.pendingid == pendingNo)).ToList();
            conn.Close();

            foreach (Pending_item item in ItemInfoList)
            {
                items.Add(item);
            }

            return items;
        }
        /// <summary>
        /// Returns the payment rows whose pendingid matches, with children loaded. It uses the same
        /// load-all-then-filter approach as PrepareDocumentInfo and returns an empty collection
        /// when none match.
        /// </summary>
        public static ObservableCollection<Pending_PaymentInfo> PreparePaymentInfo(string pendingNo, string source)
        {
            ObservableCollection<Pending_PaymentInfo> items = new ObservableCollection<Pending_PaymentInfo>();


            SQLiteConnection conn = new SQLiteConnection(Pending_PaymentInfo.dbpath(), true);
            List<Pending_PaymentInfo> paymentInfoList = conn.GetAllWithChildren<Pending_PaymentInfo>().Where(x => (x.pendingid == pendingNo)).ToList();
            conn.Close();

            foreach (Pending_PaymentInfo payment in paymentInfoList)
            {
                items.Add(payment);
            }


            return items;
        }
        #endregion
        #region - Update Pending Information -
        /// <summary>
        /// Recomputes the stored balance and change of one pending header from all of its payments.
        /// A Pending row with this pending number must exist, because Docs is read without a null
        /// check.
        /// </summary>
        public static void pendingUpdateInfo(string pendingNo)
        {
            SQLiteConnection conn = new SQLiteConnection(Pending_item.dbpath(), true);
            List<Pending_item> itemList = conn.GetAllWithChildren<Pending_item>().Where(x => (x.pendingid == pendingNo)).ToList();
            conn.Close();

            conn = new SQLiteConnection(Pending.dbpath(), true);
            Pending Docs = conn.Table<Pending>().Where(x => (x.pendingNo == pendingNo)).FirstOrDefault();
            conn.Close();

            double creditAmt = 0;
            double changes = Docs.changes;

            // combineAllPymt supplies the payments whose amounts are summed as the amount already
            // paid.
            foreach (var item in combineAllPymt(pendingNo))
            {
                creditAmt += item.amount;
            }

            // The balance is measured against totalAll, the invoice-wide total, not against total.
            double balance = Docs.totalAll - creditAmt;

            // Overpayment becomes change. For example, totalAll 100 with payments of 120 gives
            // balance -20, so changes becomes 20 and balance 0. When the payments do not exceed
            // the total, the stored change is kept as it was.
            if (balance < 0)
            {
                changes = -balance;
                balance = 0;
            }

            Docs.balance = balance;
            Docs.changes = changes;

            conn = new SQLiteConnection(Pending.dbpath(), true);
            conn.Update(Docs);
            conn.Close();

        }

        #endregion
    }
}
