/*
 * Turns a sale on screen into a pending document kept in local SQLite files, and lists the price
 * lists an item has in a currency. Both posting methods follow the same path. They read the header
 * fields from the first row of a DataTable and the totals from the static Sale state. They look up
 * the customer's currency and its decimals. Then they insert each line with its lot and serial
 * child rows, keyed by the pending number and the line id, and insert the header last. The edit
 * path also stores the removed lines and re-links the stored order header, the pending record and
 * new payments to the pending number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Microsoft.Data.Sqlite;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.OfflineClass;
using SQLite;

namespace SalesAnywhere.Model.Functional
{
    partial class Localfunction
    {
        /// <summary>
        /// Returns the trimmed PRICELIST value of every OffICPRIC row for the given currency and
        /// item, or an empty list when the item is not known locally.
        /// </summary>
        public static List<string> LoadCcyItemPriceList(string ccy, string item)
        {
            SQLiteConnection conn = new SQLiteConnection(OfflineClass.OffOEItem.dbpath(), true);
            // The item is matched on itemNoNumberFormat, but the price query below uses
            // lineItem.itemNo. Callers must therefore pass the formatted number, and the stored
            // key is what reaches the price table.
            OffOEItem lineItem = conn.Table<OffOEItem>().Where(x => x.itemNoNumberFormat == item).FirstOrDefault();
            conn.Close();
            List<string> priceListz = new List<string>();
            // An unknown item returns the empty list without opening the price database.
            if (lineItem == null)
            {
                return priceListz;
            }

            // The values are bound as parameters rather than joined into the SQL text. Only the
            // PRICELIST column of the selected rows is read.
            string sql = "SELECT *  FROM OffICPRIC WHERE CURRENCY = @ccy AND ITEMNO = @itemNo";
            SqliteConnection c = new SqliteConnection("Data Source=" + OffICPRIC.dbpath());
            SqliteCommand cmd = new SqliteCommand(sql, c);
            // A null currency is bound as an empty string, so it only matches rows whose CURRENCY
            // is empty.
            cmd.Parameters.AddWithValue("@ccy", ccy ?? string.Empty);
            cmd.Parameters.AddWithValue("@itemNo", lineItem.itemNo);
            c.Open();
            var r = cmd.ExecuteReader();
            while (r.Read())
            {
                // Each matching row adds one entry in reader order. Duplicate price list codes are
                // kept, so two rows with "A" yield ["A", "A"].
                priceListz.Add(r["PRICELIST"].ToString().Trim());
            }
            c.Close();
            return priceListz;
        }

        /// <summary>
        /// Writes an edited order or document as a pending record named after the original number.
        /// Returns "successful", the text of a caught exception, or a fixed error string when a
        /// line insert fails.
        /// </summary>
        public static string PostEditOrdertoPending(string orderNo, DataTable headerTable, ObservableCollection<SaleItem> items, ObservableCollection<SaleItem> deletedItemList, string cmpName)
        {
            string result = string.Empty;
            try
            {
                SQLiteConnection conn = new SQLiteConnection(OfflineCustomer.dbpath(), true);
                // Only the first row is read. An empty table throws here, and the catch turns that
                // into the returned message.
                DataRow row = headerTable.Rows[0];
                string custId = row["customer_id"].ToString().Trim();
                // If no customer matches, offcust is null and the currency lookup on the next line
                // throws. That error also comes back as the message text.
                OfflineCustomer offcust = conn.Table<OfflineCustomer>().Where(x => x.customerId == custId).FirstOrDefault();
                // The currency row is read through the customer database connection. A missing
                // currency leaves csccd null, which fails when docDecimal is set.
                OffCSCCD csccd = conn.Table<OffCSCCD>().Where(y => y.CURID == offcust.currency).FirstOrDefault();
                conn.Close();

                Pending header = new Pending();
                // The header table is created before anything is inserted, so the final insert has
                // a table to land in.
                Pending.CreateTables(Pending.dbpath());
                // For example, order "1001" gives "Edit_O_1001", and with currentDocType 3 it
                // gives "Edit_Q_1001". The same number is stamped on every line, lot, serial,
                // deleted-line and payment row written below.
                string currentPendingNo = "Edit_O_" + orderNo;
                if (Sale.currentDocType == 3)
                {
                    currentPendingNo = "Edit_Q_" + orderNo;
                }
                // DocNo holds the literal "N/A". The original number is carried in originOrderNo
                // and originDocNo further down.
                header.DocNo = "N/A";
                header.pendingNo = currentPendingNo;
                header.customerNo = row["customer_id"].ToString().Trim();
                header.customerName = offcust.customerName;
                header.priceList = row["price_list"].ToString().Trim();
                header.shipmentName = row["shipment_name"].ToString().Trim();
                header.address1 = row["shipment_address_1"].ToString().Trim();
                header.address2 = row["shipment_address_2"].ToString().Trim();
                header.address3 = row["shipment_address_3"].ToString().Trim();
                header.address4 = row["shipment_address_4"].ToString().Trim();
                header.city = row["shipment_city"].ToString().Trim();
                header.state = row["shipment_state"].ToString().Trim();
                header.postalCode = row["shipment_postal"].ToString().Trim();
                header.country = row["shipment_country"].ToString().Trim();
                header.comment = row["comment"].ToString().Trim();
                header.ExpShipDate = row["expected_ship_date"].ToString().Trim();
                header.Reference = row["reference"].ToString().Trim();
                header.poNumber = row["po_no"].ToString().Trim();
                header.shipVia = row["shipVia"].ToString().Trim();
                // Flag columns go through an integer first: "1" gives true, "0" gives false, and
                // any other integer such as "2" also gives true. An empty or non-numeric value
                // throws a FormatException.
                header.disAmtOver = Convert.ToBoolean(Convert.ToInt32(row["docDiscAmtOver"].ToString().Trim()));
                header.docDiscIncludedMisc = Convert.ToBoolean(Convert.ToInt32(row["docDiscIncludedMisc"].ToString().Trim()));
                // The estimate discount fields start equal to the actual ones, parsed from the
                // same column.
                header.docDiscPer = Convert.ToDecimal(row["docDiscPer"].ToString().Trim());
                header.estimateDocDiscPer = Convert.ToDecimal(row["docDiscPer"].ToString().Trim());
                header.docDiscAmt = Convert.ToDecimal(row["docDiscAmt"].ToString().Trim());
                header.estimateDocDiscAmt = Convert.ToDecimal(row["docDiscAmt"].ToString().Trim());
                header.docShipDate = row["docShipDate"].ToString().Trim();
                header.shipLocation = row["shipToCode"].ToString().Trim();
                header.docLocation = row["docLocation"].ToString().Trim();
                header.isQuotToOrder = Convert.ToBoolean(Convert.ToInt32(row["isQuotToOrder"].ToString().Trim()));
                header.shipContact = row["shipment_contact"].ToString().Trim();
                header.shipment_phone = row["shipment_phone"].ToString().Trim();
                header.shipment_fax = row["shipment_fax"].ToString().Trim();
                header.shipment_email = row["shipment_email"].ToString().Trim();
                header.shipment_contactphone = row["shipment_contactphone"].ToString().Trim();
                header.shipment_contactfax = row["shipment_contactfax"].ToString().Trim();
                header.shipment_contactemail = row["shipment_contactemail"].ToString().Trim();
                header.IsAddDocSalesPerInfo = Convert.ToBoolean(Convert.ToInt32(row["IsAddDocSalesPerInfo"].ToString().Trim()));
                header.salesPersonCode1 = row["salesPersonCode1"].ToString().Trim();
                header.salesPersonCode2 = row["salesPersonCode2"].ToString().Trim();
                header.salesPersonCode3 = row["salesPersonCode3"].ToString().Trim();
                header.salesPersonCode4 = row["salesPersonCode4"].ToString().Trim();
                header.salesPersonCode5 = row["salesPersonCode5"].ToString().Trim();
                // An empty percentage becomes 0, and "12.5" becomes 12.5. A non-numeric value
                // throws.
                header.salesPersonPCT1 = string.IsNullOrEmpty(row["salesPersonPCT1"].ToString().Trim()) ? 0 : Convert.ToDouble(row["salesPersonPCT1"].ToString().Trim());
                header.salesPersonPCT2 = string.IsNullOrEmpty(row["salesPersonPCT2"].ToString().Trim()) ? 0 : Convert.ToDouble(row["salesPersonPCT2"].ToString().Trim());
                header.salesPersonPCT3 = string.IsNullOrEmpty(row["salesPersonPCT3"].ToString().Trim()) ? 0 : Convert.ToDouble(row["salesPersonPCT3"].ToString().Trim());
                header.salesPersonPCT4 = string.IsNullOrEmpty(row["salesPersonPCT4"].ToString().Trim()) ? 0 : Convert.ToDouble(row["salesPersonPCT4"].ToString().Trim());
                header.salesPersonPCT5 = string.IsNullOrEmpty(row["salesPersonPCT5"].ToString().Trim()) ? 0 : Convert.ToDouble(row["salesPersonPCT5"].ToString().Trim());
                // These flags mark the record as an edit without a signature, unlike the
                // new-document path, which stores the passed signature.
                header.PostForEdit = true;
                header.SignString = null;
                header.Edited = true;
                header.originOrderNo = orderNo;
                header.originDocNo = orderNo;
                header.currency = offcust.currency;
                // docDecimal comes from the customer's currency row, not from the header table.
                header.docDecimal = csccd.DECIMALS;
                // The totals are copied from the static Sale fields, so they must already be
                // computed for this document when the method is called. Each estimate field starts
                // equal to its actual value.
                header.subTotalBeforeDisc = (double)Sale.subTotalBeforeDisc;
                header.estimateSubTotalBeforeDisc = (double)Sale.subTotalBeforeDisc;
                header.tax = (double)Sale.tax;
                header.estimateTax = (double)Sale.tax;
                header.subtotal = (double)Sale.subtotal;
                header.estimateSubtotal = (double)Sale.subtotal;
                header.totalQty = (double)Sale.totalQty;
                header.total = (double)Sale.total;
                header.estimateTotal = (double)Sale.total;
                header.balance = (double)Sale.balance;
                header.estimateBalance = (double)Sale.balance;
                header.changes = (double)Sale.changes;
                header.estimateChanges = (double)Sale.changes;
                // postFlag records the current document type, the same value that chose the
                // Edit_O_ or Edit_Q_ prefix.
                header.postFlag = Sale.currentDocType;
                // For edits, the overall totals come from Sale.invInfo, while the new-document
                // path derives them from Sale.subtotal, tax and total.
                header.netTotalAll = Sale.invInfo.netTotalAll;
                header.taxTotalAll = Sale.invInfo.taxTotal;
                header.totalAll = Sale.invInfo.totalAll;
                header.onHold = Sale.invInfo.onHold;

                // The line, lot and serial tables are created before the loop, so the first
                // inserts have somewhere to go.
                Pending_item.CreateTables(Pending_item.dbpath());
                Pending_serial.CreateTables(Pending_serial.dbpath());
                Pending_lot.CreateTables(Pending_lot.dbpath());
                // These collected line objects are attached to the header once every line has been
                // written.
                ObservableCollection<Pending_item> pitems = new ObservableCollection<Pending_item>();
                foreach (Model.Class.SaleItem item in items)
                {
                    // A new object is built for each line, so the id read after its insert belongs
                    // to that line alone.
                    Pending_item pi = new Pending_item();
                    pi.pendingid = currentPendingNo;
                    pi.itemNo = item.itemNo;
                    pi.description = item.description;
                    pi.location = item.location;
                    pi.uom = item.uom;
                    pi.puom = item.puom;
                    pi.quantity = item.quantity;
                    pi.discount = item.discount;
                    pi.discountAmt = item.discountAmt;
                    pi.unitPrice = item.unitPrice;
                    pi.amount = item.amount;
                    pi.hasLot = item.hasLot;
                    pi.hasSerial = item.hasSerial;
                    pi.convertFactor = item.convertFactor;
                    pi.lineNo = item.lineNo;
                    pi.ordUniq = item.ordUniq;
                    pi.ori_u_px = item.ori_u_px;
                    pi.comment = item.comment;
                    pi.itemType = item.itemType;
                    pi.unitPriceDecimals = item.unitPriceDecimals;
                    pi.Override = item.Override;
                    pi.detailNo = item.detailNo;
                    pi.isCompleted = item.isCompleted;
                    pi.LinePriceList = item.LinePriceList;
                    pi.IsKittingItem = item.IsKittingItem;
                    pi.KittingNo = item.KittingNo;
                    pi.lineExpectedShipDate = item.lineExpectedShipDate;
                    pi.lineShipVia = item.lineShipVia;
                    pi.quantityCommit = item.quantityCommit;
                    pi.lineDisAmtOver = item.lineDisAmtOver;

                    // A return of -1 is treated as failure. Any other value lets the lot and
                    // serial rows for the line be written.
                    int success1 = SQLObjBase.Insert(Pending_item.dbpath(), pi);
                    string sqlcheck = "SELECT * FROM Pending_item";
                    Pending_item.Query(Pending_item.dbpath(), sqlcheck);
                    if (success1 != -1)
                    {
                        if (item.lotNo != null && item.lotNo.Count > 0)
                        {
                            foreach (Model.Class.LotItem lot in item.lotNo)
                            {
                                Pending_lot li = new Pending_lot();
                                // Lot rows are linked to their line through pi.id as it stands
                                // after the insert, and to the document through the pending
                                // number.
                                li.itemlineid = pi.id;
                                li.pendingid = currentPendingNo;
                                li.lot = lot.lot;
                                li.quantity = lot.quantity;
                                SQLObjBase.Insert(Pending_lot.dbpath(), li);
                            }
                        }
                        if (item.serialNo != null && item.serialNo.Count > 0)
                        {
                            // One serial row is written per serial string, so a line with three
                            // serials adds three rows.
                            foreach (string serial in item.serialNo)
                            {
                                Pending_serial si = new Pending_serial();
                                si.itemlineid = pi.id;
                                si.pendingid = currentPendingNo;
                                si.serial = serial;
                                SQLObjBase.Insert(Pending_serial.dbpath(), si);
                            }
                        } 
                    }
                    else
                    {
                        // Returning here leaves the lines, lots and serials already inserted in
                        // place. The header, the deleted lines and the updates below are not
                        // written.
                        return "Error: Can't Add document item to pending document.";
                    }
                    pitems.Add(pi);
                }
                header.Pending_item = pitems;
                // Lines removed during the edit are kept in their own table under the same pending
                // number. They copy the line fields except unitPriceDecimals and LinePriceList,
                // and no lot or serial rows are written for them.
                Pending_item_deleted.CreateTables(Pending_item_deleted.dbpath());
                foreach(SaleItem item in deletedItemList)
                {
                    Pending_item_deleted pi = new Pending_item_deleted();
                    pi.pendingid = currentPendingNo;
                    pi.itemNo = item.itemNo;
                    pi.description = item.description;
                    pi.location = item.location;
                    pi.uom = item.uom;
                    pi.puom = item.puom;
                    pi.quantity = item.quantity;
                    pi.discount = item.discount;
                    pi.discountAmt = item.discountAmt;
                    pi.unitPrice = item.unitPrice;
                    pi.amount = item.amount;
                    pi.hasLot = item.hasLot;
                    pi.hasSerial = item.hasSerial;
                    pi.convertFactor = item.convertFactor;
                    pi.lineNo = item.lineNo;
                    pi.ordUniq = item.ordUniq;
                    pi.Override = item.Override;
                    pi.ori_u_px = item.ori_u_px;
                    pi.comment = item.comment;
                    pi.itemType = item.itemType;
                    pi.detailNo = item.detailNo;
                    pi.isCompleted = item.isCompleted;
                    pi.IsKittingItem = item.IsKittingItem;
                    pi.KittingNo = item.KittingNo;
                    pi.lineExpectedShipDate = item.lineExpectedShipDate;
                    pi.lineShipVia = item.lineShipVia;
                    pi.quantityCommit = item.quantityCommit;
                    pi.lineDisAmtOver = item.lineDisAmtOver;
                    SQLObjBase.Insert(Pending_item_deleted.dbpath(), pi);
                }
                // Only document types 0 and 3 have their stored order header flagged. Other types
                // skip this step.
                if (Sale.currentDocType == 0 || Sale.currentDocType == 3)
                {
                    conn = new SQLiteConnection(OffOEORDH.dbpath(), true);
                    // The order header is matched on the original number. If none is found,
                    // nothing is updated.
                    OffOEORDH offhead = conn.Table<OffOEORDH>().Where(y => y.ORDNUMBER == orderNo).FirstOrDefault();
                    if (offhead != null)
                    {
                        offhead.Posted = true;
                        conn.Update(offhead);
                    }
                    conn.Close();
                }
                conn = new SQLiteConnection(Pending.dbpath(), true);
                // An existing pending record whose DocNo is the original number is pointed at the
                // new pending number through pendingDoc.
                Pending tp = conn.Table<Pending>().Where(x => x.DocNo == orderNo).FirstOrDefault();
                if (tp != null)
                {
                    tp.pendingDoc = currentPendingNo;
                    conn.Update(tp);
                }
                conn.Close();

                conn = new SQLiteConnection(OfflineClass.Pending_PaymentInfo.dbpath(), true);
                // Only payments flagged isNew for this document are moved to the pending number.
                // Earlier payments keep their link.
                var listPayment = conn.Table<Pending_PaymentInfo>().Where(x => x.DocNo == orderNo && x.isNew == true).ToList();
                foreach (Pending_PaymentInfo payment in listPayment)
                {
                    payment.pendingDoc = currentPendingNo;
                    conn.Update(payment);
                }

                conn.Close();

                // The header is inserted last, after the lines and the links, with a fresh
                // connection to the pending database.
                conn = new SQLiteConnection(Pending.dbpath(), true);
                conn.Insert(header);
                conn.Close();
                result = "successful";
            }
            catch(Exception ex)
            {
                // Any exception raised in the steps above becomes the return value, so callers
                // must tell "successful" apart from message text.
                result = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Writes a new document as a pending record with a freshly issued number and returns that
        /// number, or an error string when a line insert fails.
        /// </summary>
        public static string PostPendingNewDoc(DataTable headerTable, ObservableCollection<SaleItem> items, int currentStage, string SignString)
        {
            // There is no try/catch here. A missing row, customer, currency or bad numeric value
            // throws to the caller.
            SQLiteConnection conn = new SQLiteConnection(OfflineCustomer.dbpath(), true);
            DataRow row = headerTable.Rows[0];

            string custId = row["customer_id"].ToString().Trim();
            OfflineCustomer offcust = conn.Table<OfflineCustomer>().Where(x => x.customerId == custId).FirstOrDefault();
            OffCSCCD csccd = conn.Table<OffCSCCD>().Where(y => y.CURID == offcust.currency).FirstOrDefault();
            conn.Close();

            Pending header = new Pending();
            Pending.CreateTables(Pending.dbpath());
            // The pending number is issued from the pending database using the current document
            // type and the stage passed in.
            string currentPendingNo = Pending.GetPendingNo(Pending.dbpath(), Sale.currentDocType, currentStage);
            header.DocNo = "N/A";
            header.pendingNo = currentPendingNo;
            header.customerNo = row["customer_id"].ToString().Trim();
            header.customerName = offcust.customerName;
            header.priceList = row["price_list"].ToString().Trim();
            header.currentStage = currentStage;
            header.shipmentName = row["shipment_name"].ToString().Trim();
            header.address1 = row["shipment_address_1"].ToString().Trim();
            header.address2 = row["shipment_address_2"].ToString().Trim();
            header.address3 = row["shipment_address_3"].ToString().Trim();
            header.address4 = row["shipment_address_4"].ToString().Trim();
            header.city = row["shipment_city"].ToString().Trim();
            header.state = row["shipment_state"].ToString().Trim();
            header.postalCode = row["shipment_postal"].ToString().Trim();
            header.country = row["shipment_country"].ToString().Trim();
            header.comment = row["comment"].ToString().Trim();
            header.ExpShipDate = row["expected_ship_date"].ToString().Trim();
            // The pending number is put in front of the reference. For a number "P5" and reference
            // "ABC" the result is "P5 ABC", and with an empty reference it is just "P5".
            if (string.IsNullOrEmpty(row["reference"].ToString().Trim()))
            {
                header.Reference = currentPendingNo;
            }
            else
            {
                header.Reference = currentPendingNo + " " + row["reference"].ToString().Trim();
            }
            
            header.poNumber = row["po_no"].ToString().Trim();
            header.shipVia = row["shipVia"].ToString().Trim();
            header.disAmtOver = Convert.ToBoolean(Convert.ToInt32(row["docDiscAmtOver"].ToString().Trim()));
            header.docDiscIncludedMisc = Convert.ToBoolean(Convert.ToInt32(row["docDiscIncludedMisc"].ToString().Trim()));
            header.docDiscPer = Convert.ToDecimal(row["docDiscPer"].ToString().Trim());
            header.estimateDocDiscPer = Convert.ToDecimal(row["docDiscPer"].ToString().Trim());
            header.docDiscAmt = Convert.ToDecimal(row["docDiscAmt"].ToString().Trim());
            header.estimateDocDiscAmt = Convert.ToDecimal(row["docDiscAmt"].ToString().Trim());
            header.docShipDate = row["docShipDate"].ToString().Trim();
            header.shipLocation = row["shipToCode"].ToString().Trim();
            header.docLocation = row["docLocation"].ToString().Trim();
            header.isQuotToOrder = Convert.ToBoolean(Convert.ToInt32(row["isQuotToOrder"].ToString().Trim()));
            header.shipContact = row["shipment_contact"].ToString().Trim();
            header.shipment_phone = row["shipment_phone"].ToString().Trim();
            header.shipment_fax = row["shipment_fax"].ToString().Trim();
            header.shipment_email = row["shipment_email"].ToString().Trim();
            header.shipment_contactphone = row["shipment_contactphone"].ToString().Trim();
            header.shipment_contactfax = row["shipment_contactfax"].ToString().Trim();
            header.shipment_contactemail = row["shipment_contactemail"].ToString().Trim();
            header.IsAddDocSalesPerInfo = Convert.ToBoolean(Convert.ToInt32(row["IsAddDocSalesPerInfo"].ToString().Trim()));
            header.salesPersonCode1 = row["salesPersonCode1"].ToString().Trim();
            header.salesPersonCode2 = row["salesPersonCode2"].ToString().Trim();
            header.salesPersonCode3 = row["salesPersonCode3"].ToString().Trim();
            header.salesPersonCode4 = row["salesPersonCode4"].ToString().Trim();
            header.salesPersonCode5 = row["salesPersonCode5"].ToString().Trim();
            header.salesPersonPCT1 = string.IsNullOrEmpty(row["salesPersonPCT1"].ToString().Trim()) ? 0 : Convert.ToDouble(row["salesPersonPCT1"].ToString().Trim());
            header.salesPersonPCT2 = string.IsNullOrEmpty(row["salesPersonPCT2"].ToString().Trim()) ? 0 : Convert.ToDouble(row["salesPersonPCT2"].ToString().Trim());
            header.salesPersonPCT3 = string.IsNullOrEmpty(row["salesPersonPCT3"].ToString().Trim()) ? 0 : Convert.ToDouble(row["salesPersonPCT3"].ToString().Trim());
            header.salesPersonPCT4 = string.IsNullOrEmpty(row["salesPersonPCT4"].ToString().Trim()) ? 0 : Convert.ToDouble(row["salesPersonPCT4"].ToString().Trim());
            header.salesPersonPCT5 = string.IsNullOrEmpty(row["salesPersonPCT5"].ToString().Trim()) ? 0 : Convert.ToDouble(row["salesPersonPCT5"].ToString().Trim());
            // A new document is not an edit, so it has no origin numbers and carries the signature
            // string that was passed in.
            header.PostForEdit = false;
            header.SignString = SignString;
            header.Edited = false;
            header.originOrderNo = string.Empty;
            header.originDocNo = string.Empty;
            header.currency = offcust.currency;
            header.docDecimal = csccd.DECIMALS;
            header.subTotalBeforeDisc = (double)Sale.subTotalBeforeDisc;
            header.estimateSubTotalBeforeDisc = (double)Sale.subTotalBeforeDisc;
            header.tax = (double)Sale.tax;
            header.estimateTax = (double)Sale.tax;
            header.subtotal = (double)Sale.subtotal;
            header.estimateSubtotal = (double)Sale.subtotal;
            header.totalQty = (double)Sale.totalQty;
            header.total = (double)Sale.total;
            header.estimateTotal = (double)Sale.total;
            header.balance = (double)Sale.balance;
            header.estimateBalance = (double)Sale.balance;
            header.changes = (double)Sale.changes;
            header.estimateChanges = (double)Sale.changes;
            header.postFlag = Sale.currentDocType;
            // The overall totals here repeat Sale.subtotal, tax and total instead of reading
            // Sale.invInfo.
            header.netTotalAll = (double)Sale.subtotal;
            header.taxTotalAll = (double)Sale.tax;
            header.totalAll = (double)Sale.total;

            Pending_item pending_item = new Pending_item();
            Pending_item.CreateTables(Pending_item.dbpath());
            Pending_serial.CreateTables(Pending_serial.dbpath());
            Pending_lot.CreateTables(Pending_lot.dbpath());
            // The payment table is created here so that later payment rows for this pending
            // document have a table.
            Pending_PaymentInfo.CreateTables(Pending_PaymentInfo.dbpath());
            ObservableCollection<Pending_item> pitems = new ObservableCollection<Pending_item>();
            foreach (Model.Class.SaleItem item in items)
            {
                pending_item.pendingid = currentPendingNo;
                pending_item.itemNo = item.itemNo;
                pending_item.description = item.description;
                pending_item.location = item.location;
                pending_item.uom = item.uom;
                pending_item.puom = item.puom;
                pending_item.quantity = item.quantity;
                pending_item.discount = item.discount;
                pending_item.discountAmt = item.discountAmt;
                pending_item.unitPrice = item.unitPrice;
                pending_item.amount = item.amount;
                pending_item.hasLot = item.hasLot;
                pending_item.hasSerial = item.hasSerial;
                pending_item.Override = item.Override;
                pending_item.convertFactor = item.convertFactor;
                pending_item.lineNo = item.lineNo;
                pending_item.ordUniq = item.ordUniq;
                pending_item.ori_u_px = item.ori_u_px;
                pending_item.comment = item.comment;
                pending_item.itemType = item.itemType;
                pending_item.unitPriceDecimals = item.unitPriceDecimals;
                pending_item.detailNo = item.detailNo;
                pending_item.isCompleted = item.isCompleted;
                pending_item.LinePriceList = item.LinePriceList;
                pending_item.IsKittingItem = item.IsKittingItem;
                pending_item.KittingNo = item.KittingNo;
                pending_item.lineExpectedShipDate = item.lineExpectedShipDate;
                pending_item.lineShipVia = item.lineShipVia;
                pending_item.quantityCommit = item.quantityCommit;
                pending_item.lineDisAmtOver = item.lineDisAmtOver;

                // A return of -1 stops the method with the error string. Any other value continues
                // with this line's lots and serials.
                int success1 = SQLObjBase.Insert(Pending_item.dbpath(), pending_item);
                if (success1 != -1)
                {
                    if (item.lotNo != null && item.lotNo.Count > 0)
                    {
                        foreach (LotItem lot in item.lotNo)
                        {
                            Pending_lot li = new Pending_lot();
                            // Lot and serial rows use the line's id after its insert and the new
                            // pending number as their keys.
                            li.itemlineid = pending_item.id;
                            li.pendingid = currentPendingNo;
                            li.lot = lot.lot;
                            li.quantity = lot.quantity;
                            SQLObjBase.Insert(Pending_lot.dbpath(), li);
                        }
                    }
                    if (item.serialNo != null && item.serialNo.Count > 0)
                    {
                        foreach (string serial in item.serialNo)
                        {
                            Pending_serial si = new Pending_serial();
                            si.itemlineid = pending_item.id;
                            si.pendingid = currentPendingNo;
                            si.serial = serial;
                            SQLObjBase.Insert(Pending_serial.dbpath(), si);
                        }
                    }
                }
                else
                {
                    // Lines written before the failure stay in the database, and the header is not
                    // inserted.
                    return "Error: Can't Add document item to pending document.";
                }
                pitems.Add(pending_item);
            }
            header.Pending_item = pitems;
            // The header is inserted only after every line succeeded.
            conn = new SQLiteConnection(Pending.dbpath(), true);
            conn.Insert(header);
            conn.Close();
            // The caller gets the issued pending number on success. Both it and the error text are
            // plain strings.
            return currentPendingNo;
        }
    }
}
