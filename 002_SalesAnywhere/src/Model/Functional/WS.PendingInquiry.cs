/*
 * Builds DataTables from pending sales documents held in local SQLite tables and sends them
 * through WSInterface to post or edit an order, shipment or invoice. It then reads numbers and
 * totals from the first row of the returned table. Each posting method loads the Pending header by
 * its number and reads that document's item, lot, serial, added-line and deleted-line rows. It
 * turns every field into strings, laid out in the column order that PostConfig gives, and brackets
 * the remote call with SetLongTimeOut and SetShortTimeOut. PendingInqDocPostToWeb also copies the
 * returned line and detail numbers onto its in-memory item list and writes some failures onto the
 * Pending row. The remaining methods forward print, serial, lot and fractional-quantity queries to
 * WSInterface or GetofflineOrOnlineData and rethrow any exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Services.Protocols;
using SalesAnywhere.Control;
using SalesAnywhere.Model.Class;
using SalesAnywhere.Model.OfflineClass;
using SalesAnywhere.Views.OE;
using SQLite;
using Xamarin.Forms;

namespace SalesAnywhere.Model.Functional
{
    public static partial class WS
    {
        #region Document InquiryMethods
        /// <summary>
        /// Posts one pending document as a partial order, shipment or invoice. It returns a
        /// PostedInvoice built from the reply, or null when the service gives back no table. It
        /// packs the Pending header and its lines into five tables: header, items, lots, serials
        /// and removed lines. It chooses the signed or unsigned service call, then pairs the
        /// returned line and detail numbers with the local items by position.
        /// </summary>
        public static async Task<PostedInvoice> PendingInqDocPostToWeb(string pendingNo)
        {
            // The long timeout covers the remote posting call; the matching SetShortTimeOut is
            // reached only at the end of the normal path.
            SetLongTimeOut();
            Pending pending = Pending.Get(Pending.dbpath(), pendingNo);

            // Each record type supplies its own dbpath, and a connection is opened for each read
            // and closed right after, so no connection stays open across the awaited service call.
            SQLiteConnection itemDB = new SQLiteConnection(Pending_item.dbpath(), true);
            // Query order matters twice: it sets the zero-based lineNo sent with each item's lots
            // and serials, and it is the order used to match reply rows back to items.
            List<Pending_item> pending_Items = itemDB.Table<Pending_item>().Where(x => x.pendingid == pendingNo).ToList();
            itemDB.Close();

            // Stays null unless the service returns a table.
            PostedInvoice resultInvoice = null;

            // The PostConfig column arrays fix each table's column order, so every value list
            // below must add its strings in exactly that order; adding a field means changing the
            // matching column and type arrays too.
            DataTable ItemInfo = DataTableHelper.CreateTable("ItemInfo", PostConfig.docInq_itemCols, PostConfig.docInq_itemTypes);
            DataTable datLotItem = DataTableHelper.CreateTable("datLotItem", PostConfig.oeLotCols, PostConfig.oeLotTypes);
            DataTable datSerialItem = DataTableHelper.CreateTable("datSerialItem", PostConfig.oeSerialCols, PostConfig.oeSerialTypes);
            DataTable removedItem = DataTableHelper.CreateTable("ToBeDeleted", PostConfig.docInq_removeItemCols, PostConfig.docInq_removeItemTypes);
            DataTable HeaderList = DataTableHelper.CreateTable("HeaderList", PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes);

            // Header values follow PostConfig.oeHeadersCols slot by slot; flags are sent as "1" or
            // "0" and numbers through ToString.
            List<string> OrdHeaderValueList = new List<string>();

            OrdHeaderValueList.Add(pending.customerNo);
            OrdHeaderValueList.Add(pending.priceList);
            OrdHeaderValueList.Add(pending.shipmentName);
            OrdHeaderValueList.Add(pending.address1);
            OrdHeaderValueList.Add(pending.address2);
            OrdHeaderValueList.Add(pending.address3);
            OrdHeaderValueList.Add(pending.address4);
            OrdHeaderValueList.Add(pending.city);
            OrdHeaderValueList.Add(pending.state);
            OrdHeaderValueList.Add(pending.postalCode);
            OrdHeaderValueList.Add(pending.country);
            OrdHeaderValueList.Add(pending.comment);
            OrdHeaderValueList.Add(pending.ExpShipDate);
            OrdHeaderValueList.Add(pending.Reference);
            OrdHeaderValueList.Add(pending.poNumber);
            OrdHeaderValueList.Add(pending.shipVia);
            OrdHeaderValueList.Add(pending.disAmtOver ? "1" : "0");
            OrdHeaderValueList.Add(pending.docDiscIncludedMisc ? "1" : "0");
            OrdHeaderValueList.Add(pending.docDiscPer.ToString());
            OrdHeaderValueList.Add(pending.docDiscAmt.ToString());
            OrdHeaderValueList.Add(pending.docShipDate);
            OrdHeaderValueList.Add(pending.shipLocation);
            OrdHeaderValueList.Add(pending.docLocation);
            // A constant "0" fills the slot between docLocation and shipContact; dropping it would
            // shift every later header column by one.
            OrdHeaderValueList.Add("0");
            OrdHeaderValueList.Add(pending.shipContact);
            OrdHeaderValueList.Add(pending.shipment_phone);
            OrdHeaderValueList.Add(pending.shipment_fax);
            OrdHeaderValueList.Add(pending.shipment_email);
            OrdHeaderValueList.Add(pending.shipment_contactphone);
            OrdHeaderValueList.Add(pending.shipment_contactfax);
            OrdHeaderValueList.Add(pending.shipment_contactemail);
            //Used for Add document sales per info
            OrdHeaderValueList.Add(pending.IsAddDocSalesPerInfo ? "1" : "0");
            OrdHeaderValueList.Add(pending.salesPersonCode1);
            OrdHeaderValueList.Add(pending.salesPersonCode2);
            OrdHeaderValueList.Add(pending.salesPersonCode3);
            OrdHeaderValueList.Add(pending.salesPersonCode4);
            OrdHeaderValueList.Add(pending.salesPersonCode5);
            OrdHeaderValueList.Add(pending.salesPersonPCT1.ToString());
            OrdHeaderValueList.Add(pending.salesPersonPCT2.ToString());
            OrdHeaderValueList.Add(pending.salesPersonPCT3.ToString());
            OrdHeaderValueList.Add(pending.salesPersonPCT4.ToString());
            OrdHeaderValueList.Add(pending.salesPersonPCT5.ToString());
            // The header table gets exactly one row, built from the Pending record.
            HeaderList = DataTableHelper.AddRowToTable(HeaderList, PostConfig.oeHeadersCols, PostConfig.oeHeadersTypes, OrdHeaderValueList);

            foreach (Pending_item item in pending_Items)
            {
                // Zero-based position of the item in pending_Items, e.g. the third item gives 2;
                // it goes into each of that item's lot and serial rows to tie them to this item
                // row.
                int lineNo = pending_Items.IndexOf(item);

                List<string> pending_item_value = new List<string>();
                pending_item_value.Add(item.itemNo);
                pending_item_value.Add(item.description);
                pending_item_value.Add(item.location);
                pending_item_value.Add(item.uom);
                pending_item_value.Add(item.puom);
                pending_item_value.Add(item.quantity.ToString());
                pending_item_value.Add(item.discountAmt);
                pending_item_value.Add(item.unitPrice.ToString());
                pending_item_value.Add(item.amount.ToString());
                pending_item_value.Add(item.hasLot ? "1" : "0");
                pending_item_value.Add(item.hasSerial ? "1" : "0");
                pending_item_value.Add(item.convertFactor.ToString());
                // lineNo and detailNo are sent as stored; the write-back below treats "-1" in both
                // as an item still waiting for numbers from the service.
                pending_item_value.Add(item.lineNo);
                pending_item_value.Add(item.detailNo);
                pending_item_value.Add(item.ordUniq);
                pending_item_value.Add(item.discount);
                pending_item_value.Add(item.comment);
                pending_item_value.Add(item.itemType);
                // The line ship date is formatted with SageDateFormat, not the default date
                // format.
                pending_item_value.Add(item.lineExpectedShipDate.ToString(SageDateFormat));
                pending_item_value.Add(item.lineShipVia);
                pending_item_value.Add(item.quantityCommit.ToString());
                pending_item_value.Add(item.LinePriceList);
                pending_item_value.Add(item.lineDisAmtOver ? "1" : "0");
                pending_item_value.Add(item.KittingNo);
                ItemInfo = DataTableHelper.AddRowToTable(ItemInfo, PostConfig.docInq_itemCols, PostConfig.docInq_itemTypes, pending_item_value);

                itemDB = new SQLiteConnection(Pending_lot.dbpath(), true);
                // Lots are filtered by both the item row id and the pending number, so lots
                // belonging to other pending documents are left out.
                List<Pending_lot> pendingItemLots = itemDB.Table<Pending_lot>().Where(x => x.itemlineid == item.id && x.pendingid == pendingNo).ToList();
                itemDB.Close();

                // counter gives each lot of this item a 1-based sequence number; it is reset
                // before the serial loop, so serials also start at 1 for every item.
                int counter = 0;
                foreach (Pending_lot lotDetail in pendingItemLots)
                {
                    List<string> pending_item_lot_value = new List<string>();
                    pending_item_lot_value.Add(lotDetail.lot);

                    // The stored lot quantity is divided by the item's convertFactor and rounded
                    // to four decimals, e.g. 25 with factor 12 gives 2.0833, and 24 with factor 12
                    // gives 2.
                    double qty = Math.Round(lotDetail.quantity / item.convertFactor, 4);

                    pending_item_lot_value.Add(qty.ToString());
                    pending_item_lot_value.Add((counter + 1).ToString());
                    pending_item_lot_value.Add(item.uom);
                    pending_item_lot_value.Add(item.itemNo);
                    pending_item_lot_value.Add(item.location);
                    pending_item_lot_value.Add(item.detailNo);
                    pending_item_lot_value.Add(lineNo.ToString());
                    counter++;

                    datLotItem = DataTableHelper.AddRowToTable(datLotItem, PostConfig.oeLotCols, PostConfig.oeLotTypes, pending_item_lot_value);
                }

                itemDB = new SQLiteConnection(Pending_serial.dbpath(), true);
                // Serials use the same item-and-document filter as lots; each serial becomes one
                // row with no quantity column.
                List<Pending_serial> pendingItemSerials = itemDB.Table<Pending_serial>().Where(x => x.itemlineid == item.id && x.pendingid == pendingNo).ToList();
                itemDB.Close();

                counter = 0;
                foreach (Pending_serial serialDetail in pendingItemSerials)
                {
                    List<string> pending_item_serial_value = new List<string>();
                    pending_item_serial_value.Add(serialDetail.serial);
                    pending_item_serial_value.Add((counter + 1).ToString());
                    pending_item_serial_value.Add(item.uom);
                    pending_item_serial_value.Add(item.itemNo);
                    pending_item_serial_value.Add(item.location);
                    pending_item_serial_value.Add(item.detailNo);
                    pending_item_serial_value.Add(lineNo.ToString());
                    counter++;

                    datSerialItem = DataTableHelper.AddRowToTable(datSerialItem, PostConfig.oeSerialCols, PostConfig.oeSerialTypes, pending_item_serial_value);
                }
            }

            //Edit doc posting
            itemDB = new SQLiteConnection(Pending_item_deleted.dbpath(), true);
            // Lines removed from an existing document are sent only by their lineNo, detailNo and
            // ordUniq in the ToBeDeleted table.
            List<Pending_item_deleted> pending_DeletedItems = itemDB.Table<Pending_item_deleted>().Where(x => x.pendingid == pendingNo).ToList();
            itemDB.Close();

            foreach (Pending_item_deleted item in pending_DeletedItems)
            {
                List<string> pending_deleted_item_value = new List<string>();
                pending_deleted_item_value.Add(item.lineNo);
                pending_deleted_item_value.Add(item.detailNo);
                pending_deleted_item_value.Add(item.ordUniq);

                DataTableHelper.AddRowToTable(removedItem, PostConfig.docInq_removeItemCols, PostConfig.docInq_removeItemTypes, pending_deleted_item_value);
            }

            try
            {
                // The empty table is replaced by whatever the awaited call returns, which may be
                // null.
                DataTable resultTable = new DataTable();
                // A non-empty SignString selects the signed call, which takes the signature as an
                // extra argument. A null SignString throws here and is handled by the general
                // catch below.
                if (pending.SignString.Length > 0)
                {
                    resultTable = await WSInterface.MSOEInvInqPostShipOrInvPartialSign(pending.invoice_shipNo, pending.invoice_orderNo, currentCompanyName, pending.currentStage, currentUser, HeaderList, ItemInfo, datLotItem, datSerialItem, removedItem, pending.SignString, currentDBID);
                }
                else
                {
                    resultTable = await WSInterface.MSOEInvInqPostShipOrInvPartial(pending.invoice_shipNo, pending.invoice_orderNo, currentCompanyName, pending.currentStage, currentUser, HeaderList, ItemInfo, datLotItem, datSerialItem, removedItem, currentDBID);
                }
                // A null table is handled by the else branch, which saves PendingDetails.errMsg on
                // the Pending row; the method then returns null.
                if (resultTable != null)
                {
                    resultInvoice = new PostedInvoice();
                    // The first row carries the document-level values; a reply with no rows throws
                    // here, and the general catch records the failure on the Pending row.
                    DataRow resultRow = resultTable.Rows[0];
                    // The stage decides what NUMBER means: for an invoice it is the invoice
                    // number, with SHIPNO and ORDERNO also read; for a shipment it is the ship
                    // number plus ORDERNO; for an order it is the order number.
                    int invoicePostFlag = Utility.getInvoicePostFlagByPostParam(pending.currentStage);
                    resultInvoice.onHold = Convert.ToBoolean(resultRow["onhold"]);
                    if (!resultInvoice.onHold)
                    {
                        if (invoicePostFlag == Utility.SALE_STAGE_INVOICE)
                        {
                            resultInvoice.invoiceNo = resultRow["NUMBER"].ToString();
                            resultInvoice.shipNo = resultRow["SHIPNO"].ToString();
                            resultInvoice.orderNo = resultRow["ORDERNO"].ToString();
                        }
                        else if (invoicePostFlag == Utility.SALE_STAGE_SHIPMENT)
                        {
                            resultInvoice.shipNo = resultRow["NUMBER"].ToString();
                            resultInvoice.orderNo = resultRow["ORDERNO"].ToString();
                        }
                        else if (invoicePostFlag == Utility.SALE_STAGE_ORDER)
                        {
                            resultInvoice.orderNo = resultRow["NUMBER"].ToString();
                        }
                    }
                    else
                    {
                        // When the reply reports the document on hold, NUMBER is taken as the
                        // order number, whatever the stage.
                        resultInvoice.orderNo = resultRow["NUMBER"].ToString();
                    }
                    resultInvoice.errorMsg = resultRow["ErrorMsg"].ToString();
                    // doubleTemp is reused for every total, and double.TryParse sets it to 0 on
                    // failure, so a non-numeric column gives 0 instead of the previous field's
                    // value.
                    double doubleTemp = 0;
                    double.TryParse(resultRow["INVNETNOTX"].ToString(), out doubleTemp);
                    resultInvoice.subTotal = doubleTemp;//subtotal for all items selected in confirm order
                    double.TryParse(resultRow["INVNETWTX"].ToString(), out doubleTemp);
                    resultInvoice.netTotal = doubleTemp;//nettotal for all items selected in confirm order
                    double.TryParse(resultRow["TaxTotal"].ToString(), out doubleTemp);
                    resultInvoice.tax = doubleTemp;//taxtotal for all items selected in confirm order
                    // docNo always receives NUMBER, whatever the stage or hold state.
                    resultInvoice.docNo = resultRow["NUMBER"].ToString();
                    double.TryParse(resultRow["NETNOTXTotal"].ToString(), out doubleTemp);
                    resultInvoice.netTotalAll = doubleTemp;//subtotal for all items in this doc
                    double.TryParse(resultRow["ETAXTOTTotal"].ToString(), out doubleTemp);
                    resultInvoice.taxTotalAll = doubleTemp;//taxtotal for all items selected in this doc
                    double.TryParse(resultRow["NETWTXTotal"].ToString(), out doubleTemp);
                    resultInvoice.totalAll = doubleTemp;//nettotal for all items selected in this doc
                    // Convert.ToBoolean throws for values it cannot convert, such as DBNull, so
                    // these flag columns must be present in the reply.
                    resultInvoice.disAmtOver = Convert.ToBoolean(resultRow["DISAMTOVER"]);
                    resultInvoice.docDiscIncludedMisc = Convert.ToBoolean(resultRow["IDISONMISC"]);
                    double.TryParse(resultRow["INVDISCPER"].ToString(), out doubleTemp);
                    resultInvoice.docDiscPer = doubleTemp;
                    double.TryParse(resultRow["INVDISCAMT"].ToString(), out doubleTemp);
                    resultInvoice.docDiscAmt = doubleTemp;
                    double.TryParse(resultRow["INVSUBTOT"].ToString(), out doubleTemp);
                    resultInvoice.subTotalBeforeDisc = doubleTemp;
                    // This same NUMBER is written as ordUniq onto every item that gets matched
                    // below.
                    string docNoStr = resultTable.Rows[0]["NUMBER"].ToString();

                    // Maps each reply row's detailNo to its lineNo, so each row counts as one
                    // line. A repeated detailNo makes Add throw an ArgumentException, and the
                    // general catch records it on the Pending row before rethrowing.
                    Dictionary<string, int> lineAndDetailNoPair = new Dictionary<string, int>();
                    foreach (DataRow row in resultTable.Rows)
                    {
                        lineAndDetailNoPair.Add(row["detailNo"].ToString(), Convert.ToInt32(row["lineNo"]));
                    }

                    // The write-back runs only when the reply has exactly one row per posted item;
                    // with 3 items and 2 rows, no item is updated and a message is appended
                    // instead.
                    if (pending_Items.Count == lineAndDetailNoPair.Count)
                    {
                        int i = 0;
                        // Dictionary entries are paired with pending_Items by the running index i,
                        // so matching goes by position, not by item number.
                        foreach (var item in lineAndDetailNoPair)
                        {
                            // An item with both numbers at "-1" takes the returned pair, while an
                            // item that already has numbers must carry the same detailNo as the
                            // entry at its position.
                            if (pending_Items[i].detailNo == "-1" && pending_Items[i].lineNo == "-1")
                            {
                                pending_Items[i].ordUniq = docNoStr;
                                pending_Items[i].lineNo = item.Value.ToString();
                                pending_Items[i].detailNo = item.Key;
                            }
                            else if (pending_Items[i].detailNo == item.Key)
                            {
                                pending_Items[i].ordUniq = docNoStr;
                                pending_Items[i].lineNo = item.Value.ToString();
                                pending_Items[i].detailNo = item.Key;
                            }
                            else
                            {
                                // The message is appended once for each mismatched position, so
                                // two mismatches add it twice.
                                resultInvoice.errorMsg += "Some line can not update lineno and detailno, Can't do further posting.";
                            }
                            i++;
                        }
                    }
                    else
                    {
                        resultInvoice.errorMsg += "Return line not same as post line, Can't update lineno and detailno for further posting.";
                    }
                }
                else
                {
                    pending.PostFailMessage = PendingDetails.errMsg;
                    // Update writes back the whole Pending record loaded at the start, now with
                    // PostFailMessage set.
                    itemDB = new SQLiteConnection(Pending.dbpath(), true);
                    itemDB.Update(pending);
                    itemDB.Close();
                }
            }
            catch (SoapException ex)
            {
                // SOAP faults propagate without touching the Pending row's PostFailMessage.
                throw ex;
            }
            catch (Exception ex)
            {
                // Any other failure, including indexing or conversion errors while reading the
                // reply, first stores PendingDetails.errMsg on the Pending record and then
                // rethrows.
                pending.PostFailMessage = PendingDetails.errMsg;
                itemDB = new SQLiteConnection(Pending.dbpath(), true);
                itemDB.Update(pending);
                itemDB.Close();
                throw ex;
            }
            SetShortTimeOut();
            return resultInvoice;
        }

        /// <summary>
        /// Sends edits of an existing order to EditOrder in three tables: current lines (isNew
        /// false), added lines and removed lines, all selected by pending number. It returns a
        /// dictionary with the keys INVNETNOTX, Taxtotal and INVNETWTX read from the first reply
        /// row, or null when no table comes back. Exceptions go to the caller.
        /// </summary>
        public static async Task<Dictionary<string, double>> InqDocChangedPostToWeb(string pendingNo)
        {
            SetLongTimeOut();
            Pending pending = Pending.Get(Pending.dbpath(), pendingNo);
            SQLiteConnection itemDB = new SQLiteConnection(Pending_item.dbpath(), true);
            // Lines flagged isNew are left out here; new lines reach the service only through the
            // Pending_item_added rows read below.
            List<Pending_item> src_itemInfo = itemDB.Table<Pending_item>().Where(x => x.pendingid == pendingNo && x.isNew == false).ToList();
            itemDB.Close();

            Dictionary<string, double> resultDict = null;
            DataTable ItemInfo = DataTableHelper.CreateTable("ItemInfo", PostConfig.docInq_itemCols, PostConfig.docInq_itemTypes);
            DataTable removedItem = DataTableHelper.CreateTable("ToBeDeleted", PostConfig.docInq_removeItemCols, PostConfig.docInq_removeItemTypes);
            DataTable addedItem = DataTableHelper.CreateTable("NewlyAddedItem", PostConfig.docInq_addItemCols, PostConfig.docInq_addItemTypes);

            foreach (Pending_item item in src_itemInfo)
            {
                List<string> pending_deleted_item_value = new List<string>();
                pending_deleted_item_value.Add(item.itemNo);//0
                pending_deleted_item_value.Add(item.description);//1
                pending_deleted_item_value.Add(item.location);//2
                pending_deleted_item_value.Add(item.uom);//3
                pending_deleted_item_value.Add(item.puom);//4
                pending_deleted_item_value.Add(item.quantity.ToString());//5
                pending_deleted_item_value.Add(item.discountAmt);//6
                pending_deleted_item_value.Add(item.unitPrice.ToString());//7
                pending_deleted_item_value.Add(item.amount.ToString());//8
                pending_deleted_item_value.Add(item.hasLot ? "1" : "0");//9
                pending_deleted_item_value.Add(item.hasSerial ? "1" : "0");//10
                pending_deleted_item_value.Add(item.convertFactor.ToString());//11
                pending_deleted_item_value.Add(item.lineNo);//12
                pending_deleted_item_value.Add(item.detailNo);//13
                pending_deleted_item_value.Add(item.ordUniq);//14
                pending_deleted_item_value.Add(item.discount);//15
                pending_deleted_item_value.Add(item.comment);//16
                pending_deleted_item_value.Add(item.itemType);
                // The last six values are appended in the same order as the item rows in
                // PendingInqDocPostToWeb, so both methods fill the docInq_itemCols layout
                // identically.
                pending_deleted_item_value.AddRange(new[] { item.lineExpectedShipDate.ToString(SageDateFormat), item.lineShipVia, item.quantityCommit.ToString(), item.LinePriceList, item.lineDisAmtOver ? "1" : "0", item.KittingNo });
                DataTableHelper.AddRowToTable(ItemInfo, PostConfig.docInq_itemCols, PostConfig.docInq_itemTypes, pending_deleted_item_value);
            }

            itemDB = new SQLiteConnection(Pending_item_added.dbpath(), true);
            List<Pending_item_added> pending_AddedItems = itemDB.Table<Pending_item_added>().Where(x => x.pendingid == pendingNo).ToList();
            itemDB.Close();

            // Added-line rows use the shorter docInq_addItemCols layout: there is no detailNo, so
            // ordUniq moves up to index 13. The line ship date, ship via, committed quantity,
            // price list, discount override and kitting fields are not sent.
            foreach (Pending_item_added item in pending_AddedItems)
            {
                List<string> pending_added_item_value = new List<string>();
                pending_added_item_value.Add(item.itemNo);//0
                pending_added_item_value.Add(item.description);//1
                pending_added_item_value.Add(item.location);//2
                pending_added_item_value.Add(item.uom);//3
                pending_added_item_value.Add(item.puom);//4
                pending_added_item_value.Add(item.quantity.ToString());//5
                pending_added_item_value.Add(item.discountAmt);//6
                pending_added_item_value.Add(item.unitPrice.ToString());//7
                pending_added_item_value.Add(item.amount.ToString());//8
                pending_added_item_value.Add(item.hasLot ? "1" : "0");//9
                pending_added_item_value.Add(item.hasSerial ? "1" : "0");//10
                pending_added_item_value.Add(item.convertFactor.ToString());//11
                pending_added_item_value.Add(item.lineNo);//12
                pending_added_item_value.Add(item.ordUniq);//13
                pending_added_item_value.Add(item.discount);//14
                pending_added_item_value.Add(item.comment);//15
                pending_added_item_value.Add(item.itemType);//16
                DataTableHelper.AddRowToTable(addedItem, PostConfig.docInq_addItemCols, PostConfig.docInq_addItemTypes, pending_added_item_value);
            }

            itemDB = new SQLiteConnection(Pending_item_deleted.dbpath(), true);
            List<Pending_item_deleted> pending_DeletedItems = itemDB.Table<Pending_item_deleted>().Where(x => x.pendingid == pendingNo).ToList();
            itemDB.Close();

            foreach (Pending_item_deleted item in pending_DeletedItems)
            {
                List<string> pending_deleted_item_value = new List<string>();
                pending_deleted_item_value.Add(item.lineNo);
                pending_deleted_item_value.Add(item.detailNo);
                pending_deleted_item_value.Add(item.ordUniq);
                DataTableHelper.AddRowToTable(removedItem, PostConfig.docInq_removeItemCols, PostConfig.docInq_removeItemTypes, pending_deleted_item_value);
            }

            try
            {
                DataTable resultTable = null;
                // EditOrder takes the current lines, the removed lines and the added lines.
                resultTable = await WSInterface.EditOrder(pending.invInfo_orderNo, ItemInfo, removedItem, addedItem, currentCompanyName);
                if (resultTable != null)
                {
                    // Callers read the totals by these exact key strings, and each value falls
                    // back to 0 when its column cannot be parsed.
                    resultDict = new Dictionary<string, double>();
                    DataRow resultRow = resultTable.Rows[0];
                    double doubleTemp = 0;
                    double.TryParse(resultRow["INVNETNOTX"].ToString(), out doubleTemp);
                    resultDict.Add("INVNETNOTX", doubleTemp);
                    double.TryParse(resultRow["Taxtotal"].ToString(), out doubleTemp);
                    resultDict.Add("Taxtotal", doubleTemp);
                    double.TryParse(resultRow["INVNETWTX"].ToString(), out doubleTemp);
                    resultDict.Add("INVNETWTX", doubleTemp);
                }
            }
            catch (SoapException ex)
            {
                // Both catch clauses rethrow, so any failure reaches the caller with resultDict
                // never returned.
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            SetShortTimeOut();
            return resultDict;
        }

        /// <summary>
        /// Builds the same three tables and makes the same EditOrder call as
        /// InqDocChangedPostToWeb, but a failed call does not propagate. Its text, prefixed with
        /// the order number and StringResources.txt_EditDocError, is appended to
        /// Localfunction.ErrorString and the method returns null. Because of that, SetShortTimeOut
        /// also runs after a failed EditOrder call.
        /// </summary>
        public static async Task<Dictionary<string, double>> InqDocChangedPostToWebForPostAll(string pendingNo)
        {
            SetLongTimeOut();
            Pending pending = Pending.Get(Pending.dbpath(), pendingNo);
            SQLiteConnection itemDB = new SQLiteConnection(Pending_item.dbpath(), true);
            List<Pending_item> src_itemInfo = itemDB.Table<Pending_item>().Where(x => x.pendingid == pendingNo && x.isNew == false).ToList();
            itemDB.Close();

            Dictionary<string, double> resultDict = null;
            DataTable ItemInfo = DataTableHelper.CreateTable("ItemInfo", PostConfig.docInq_itemCols, PostConfig.docInq_itemTypes);
            DataTable removedItem = DataTableHelper.CreateTable("ToBeDeleted", PostConfig.docInq_removeItemCols, PostConfig.docInq_removeItemTypes);
            DataTable addedItem = DataTableHelper.CreateTable("NewlyAddedItem", PostConfig.docInq_addItemCols, PostConfig.docInq_addItemTypes);

            foreach (Pending_item item in src_itemInfo)
            {
                List<string> pending_deleted_item_value = new List<string>();
                pending_deleted_item_value.Add(item.itemNo);// 0
                pending_deleted_item_value.Add(item.description);// 1
                pending_deleted_item_value.Add(item.location);// 2
                pending_deleted_item_value.Add(item.uom);// 3  
                pending_deleted_item_value.Add(item.puom);// 4 
                pending_deleted_item_value.Add(item.quantity.ToString());// 5
                pending_deleted_item_value.Add(item.discountAmt);// 6
                pending_deleted_item_value.Add(item.unitPrice.ToString());// 7
                pending_deleted_item_value.Add(item.amount.ToString());// 8
                pending_deleted_item_value.Add(item.hasLot ? "1" : "0");// 9
                pending_deleted_item_value.Add(item.hasSerial ? "1" : "0");// 10
                pending_deleted_item_value.Add(item.convertFactor.ToString());// 11
                pending_deleted_item_value.Add(item.lineNo);// 12
                pending_deleted_item_value.Add(item.detailNo);// 13
                pending_deleted_item_value.Add(item.ordUniq);// 14
                pending_deleted_item_value.Add(item.discount);// 15
                pending_deleted_item_value.Add(item.comment);// 16
                pending_deleted_item_value.Add(item.itemType);
                pending_deleted_item_value.AddRange(new[] { item.lineExpectedShipDate.ToString(SageDateFormat), item.lineShipVia, item.quantityCommit.ToString(), item.LinePriceList, item.lineDisAmtOver ? "1" : "0", item.KittingNo });
                DataTableHelper.AddRowToTable(ItemInfo, PostConfig.docInq_itemCols, PostConfig.docInq_itemTypes, pending_deleted_item_value);
            }

            itemDB = new SQLiteConnection(Pending_item_added.dbpath(), true);
            List<Pending_item_added> pending_AddedItems = itemDB.Table<Pending_item_added>().Where(x => x.pendingid == pendingNo).ToList();
            itemDB.Close();

            foreach (Pending_item_added item in pending_AddedItems)
            {
                List<string> pending_added_item_value = new List<string>();
                pending_added_item_value.Add(item.itemNo);//0
                pending_added_item_value.Add(item.description);//1
                pending_added_item_value.Add(item.location);//2
                pending_added_item_value.Add(item.uom);//3
                pending_added_item_value.Add(item.puom);//4
                pending_added_item_value.Add(item.quantity.ToString());//5
                pending_added_item_value.Add(item.discountAmt);//6
                pending_added_item_value.Add(item.unitPrice.ToString());//7
                pending_added_item_value.Add(item.amount.ToString());//8
                pending_added_item_value.Add(item.hasLot ? "1" : "0");//9
                pending_added_item_value.Add(item.hasSerial ? "1" : "0");//10
                pending_added_item_value.Add(item.convertFactor.ToString());//11
                pending_added_item_value.Add(item.lineNo);//12
                pending_added_item_value.Add(item.ordUniq);//13
                pending_added_item_value.Add(item.discount);//14
                pending_added_item_value.Add(item.comment);//15
                // The item type is the last value of an added row, matching the final column of
                // docInq_addItemCols.
                pending_added_item_value.Add(item.itemType);
                DataTableHelper.AddRowToTable(addedItem, PostConfig.docInq_addItemCols, PostConfig.docInq_addItemTypes, pending_added_item_value);
            }

            itemDB = new SQLiteConnection(Pending_item_deleted.dbpath(), true);
            List<Pending_item_deleted> pending_DeletedItems = itemDB.Table<Pending_item_deleted>().Where(x => x.pendingid == pendingNo).ToList();
            itemDB.Close();

            foreach (Pending_item_deleted item in pending_DeletedItems)
            {
                List<string> pending_deleted_item_value = new List<string>();
                pending_deleted_item_value.Add(item.lineNo);
                pending_deleted_item_value.Add(item.detailNo);
                pending_deleted_item_value.Add(item.ordUniq);
                DataTableHelper.AddRowToTable(removedItem, PostConfig.docInq_removeItemCols, PostConfig.docInq_removeItemTypes, pending_deleted_item_value);
            }

            try
            {
                DataTable resultTable = null;
                resultTable = await WSInterface.EditOrder(pending.invInfo_orderNo, ItemInfo, removedItem, addedItem, currentCompanyName);
                if (resultTable != null)
                {
                    resultDict = new Dictionary<string, double>();
                    DataRow resultRow = resultTable.Rows[0];
                    double doubleTemp = 0;
                    double.TryParse(resultRow["INVNETNOTX"].ToString(), out doubleTemp);
                    resultDict.Add("INVNETNOTX", doubleTemp);
                    double.TryParse(resultRow["Taxtotal"].ToString(), out doubleTemp);
                    resultDict.Add("Taxtotal", doubleTemp);
                    double.TryParse(resultRow["INVNETWTX"].ToString(), out doubleTemp);
                    resultDict.Add("INVNETWTX", doubleTemp);
                }
            }
            catch (SoapException ex)
            {
                // Each failure adds one line ending in Environment.NewLine, so errors from several
                // documents pile up in ErrorString in the order the calls were made.
                Localfunction.ErrorString += pending.invInfo_orderNo + " " + StringResources.txt_EditDocError + " " + ex.ToString() + Environment.NewLine;
            }
            catch (Exception ex)
            {
                Localfunction.ErrorString += pending.invInfo_orderNo + " " + StringResources.txt_EditDocError + " " + ex.ToString() + Environment.NewLine;
            }
            SetShortTimeOut();
            return resultDict;

        }
        #endregion

        #region Document Print
        /// <summary>
        /// Forwards a report print request to WSInterface.PrintOEReport with the arguments
        /// unchanged and returns its string result; both catch clauses rethrow, so callers see
        /// every exception.
        /// </summary>
        public static async Task<String> MSPrintOEReport(string docNo, int postFlag, string custNo, String cmpName)
        {
            try
            {
                return await WSInterface.PrintOEReport(docNo, postFlag, custNo, cmpName);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Same pass-through as MSPrintOEReport, but for WSInterface.PrintOEPickSlip.
        /// </summary>
        public static async Task<String> MSPrintOEPickSlip(string docNo, int postFlag, string custNo, String cmpName)
        {
            try
            {
                return await WSInterface.PrintOEPickSlip(docNo, postFlag, custNo, cmpName);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        #endregion

        #region Serial Lot Methods

        /// <summary>
        /// Checks a serial number through GetofflineOrOnlineData; cmpName is passed before
        /// location, the reverse of this method's own parameter order.
        /// </summary>
        public static async Task<String> CheckSerialForIssue(string serialNo, string itemNo, string location, string cmpName)
        {
            try
            {
                return await GetofflineOrOnlineData.CheckSerialForIssues(serialNo, itemNo, cmpName, location);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Uses the same argument reordering as CheckSerialForIssue, with cmpName ahead of
        /// location.
        /// </summary>
        public static async Task<String> GetSerialFmt(string serialNo, string itemNo, string location, string cmpName)
        {
            try
            {
                return await GetofflineOrOnlineData.GetSerialFmt(serialNo, itemNo, cmpName, location);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// The lot check passes location before cmpName, matching its own parameters, unlike the
        /// two serial methods above.
        /// </summary>
        public static async Task<String> CheckLotForIssue(string lotNo, string itemNo, string location, string cmpName)
        {
            try
            {
                return await GetofflineOrOnlineData.CheckLotForIssues(lotNo, itemNo, location, cmpName);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Queries WSInterface directly rather than GetofflineOrOnlineData and returns the
        /// service's boolean unchanged.
        /// </summary>
        public static async Task<bool> isICFracQty(string cmpName)
        {
            try
            {
                return await WSInterface.isICFracQty(cmpName);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Passes cmpName first, then lot number, item code and location, and returns
        /// GetofflineOrOnlineData's decimal stock figure unchanged.
        /// </summary>
        public static async Task<decimal> CheckLotStock(string cmpName, string strLotNum, string itemcode, string loc)
        {

            try
            {
                return await GetofflineOrOnlineData.CheckLotStock(cmpName, strLotNum, itemcode, loc);
            }
            catch (SoapException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }


        }
        #endregion
    }
}
