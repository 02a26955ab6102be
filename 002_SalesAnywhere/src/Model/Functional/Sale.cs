/*
 * Holds the totals of the sale document being worked on as static state shared across the app, and
 * recomputes them from Utility.saleItemCollection. updateInfo resets the running sums, adds each
 * line into quantity, miscellaneous and pre-discount amounts, rounds them to the selected
 * customer's decimals, then hands off to one of two discount routines chosen by disAmtOver. Those
 * routines either copy the document discount, subtotal and tax from a loaded invoice or calculate
 * them, then set total and work out balance and change from invInfo and its payments. The FMT
 * properties only format the current numbers for display.
 */
using System;
using SalesAnywhere.Model.Class;

namespace SalesAnywhere.Model.Functional
{
    public class Sale
    {
        #region getandsetmethods
        /// <summary>
        /// initInfo does not reset tax; within this class it changes only when a discount routine
        /// zeroes it or copies it from invoice.
        /// </summary>
        public static decimal tax { get; set; } = 0;
        /// <summary>
        /// Formats tax on every read; the setter discards any value given, so the text always
        /// follows tax, and the other FMT properties work the same way.
        /// </summary>
        public static string taxFMT
        {
            get { return Utility.GetFormatedNumber(tax); }
            set { }

        }

        public static decimal subTotalBeforeDisc { get; set; } = 0;
        public static string subTotalBeforeDiscFMT
        {
            get { return Utility.GetFormatedNumber(subTotalBeforeDisc); }
            set { }
        }
        /// <summary>
        /// Document discount as a percentage, for example 10 for 10%. It is the input on the
        /// percentage path, and the amount path recomputes it from docDiscAmt when hasEdit is set.
        /// </summary>
        public static decimal docDiscPer { get; set; } = (decimal)0.00;

        public static string docDiscPerFMT
        {
            get { return Utility.GetFormatedNumber(docDiscPer); }
            set { }
        }
        /// <summary>
        /// Document discount amount: derived from docDiscPer on the percentage path, or taken as
        /// entered on the amount path and reset to 0 when it exceeds the non-miscellaneous
        /// subtotal.
        /// </summary>
        public static decimal docDiscAmt { get; set; } = 0;
        public static string docDiscAmtFMT
        {
            get { return Utility.GetFormatedNumber(docDiscAmt); }
            set { }

        }
        public static decimal subtotal { get; set; } = 0;
        public static string subtotalFMT
        {
            get { return Utility.GetFormatedNumber(subtotal); }
            set { }
        }
        /// <summary>
        /// Sum of open miscellaneous lines, rounded to the customer's decimals; it is subtracted
        /// from the discount base unless docDiscIncludedMisc is set.
        /// </summary>
        public static decimal MiscTotalAmt { get; set; } = 0;
        /// <summary>
        /// Sums quantities only from lines in the quantity branch of updateInfo, so miscellaneous
        /// lines add nothing here.
        /// </summary>
        public static double totalQty { get; set; } = 0;
        public static string totalQtyFMT
        {
            get { return Utility.GetFormatedQty(totalQty); }
            set { }
        }
        public static string totalQtyFMTAR
        {
            get { return Utility.GetFormatedQtyAR(totalQty); }
            set { }
        }


        public static decimal total { get; set; } = 0;
        public static string totalFMT
        {
            get { return Utility.GetFormatedNumber(total); }
            set { }
        }
        public static decimal balance { get; set; } = 0;
        public static string balanceFMT
        {
            get { return Utility.GetFormatedNumber(balance); }
            set { }
        }
		public static bool isVoided { get; set; } = false;
        /// <summary>
        /// Starts at DocType.Unkonw, the value for a new document.
        /// </summary>
        public static int currentDocType = -1;

        /// <summary>
        /// currentDocType of a document not yet known (a new one).
        /// </summary>
        public static class DocType
        {
            public const int Unkonw = -1;
        }
        /// <summary>
        /// Set from a negative balance in the discount routines; initInfo does not reset it.
        /// </summary>
        public static decimal changes = 0;
        /// <summary>
        /// An instance property over the static changes field, so reading it needs a Sale object
        /// even though every instance shows the same value.
        /// </summary>
        public string changesFMT
        {
            get { return Utility.GetFormatedNumber(changes); }
            set { }

        }
        /// <summary>
        /// When set, the discount routines recalculate from the current figures instead of copying
        /// from invoice, and offline they also zero tax.
        /// </summary>
        public static bool hasEdit { get; set; } = false;
        /// <summary>
        /// Read only on the offline path: set on its own it forces recalculation but, unlike
        /// hasEdit, keeps the current tax.
        /// </summary>
        public static bool TaxEdited { get; set; } = false;
        public static bool noTaxNeeded { get; set; } = false;
        public static DateTime expectedShipDate { get; set; } = DateTime.Today;
        public static string reference { get; set; } = string.Empty;
        public static string shipVia { get; set; } = string.Empty;
        public static DateTime docShipDate { get; set; } = DateTime.Today;
        public static string poNumber { get; set; } = string.Empty;
        public static bool isEdit { get; set; } = false;
        /// <summary>
        /// Chooses the discount path in updateInfo: true treats docDiscAmt as the input, false
        /// treats docDiscPer as the input.
        /// </summary>
        public static bool disAmtOver = false;
        #endregion getandsetmethods

        /// <summary>
        /// Supplies the payments and the total that balance is measured against; the discount
        /// routines create an empty one if it is still null.
        /// </summary>
        public static InvoiceInfo invInfo = null;
        /// <summary>
        /// When non-null and the document is unedited, its stored figures replace the calculated
        /// ones.
        /// </summary>
        public static PostedInvoice invoice = null;
        public static string nextAction { get; set; }
        /// <summary>
        /// True applies the document discount to the whole pre-discount subtotal; false leaves the
        /// miscellaneous lines out of the discount base.
        /// </summary>
        public static bool docDiscIncludedMisc { get; set; } = false;
        public static bool isPosted { get; set; } = false;

        #region UIControl
        /// <summary>
        /// Recalculates all totals from scratch; each call starts with initInfo, so repeated calls
        /// do not double count. With no selected customer, only the line amounts and running sums
        /// are updated, and subtotal, total and balance stay at 0.
        /// </summary>
        public static void updateInfo()
        {
            initInfo();
            foreach (SaleItem e in Utility.saleItemCollection)
            {
                double itemDisc = 0;
                // A blank or non-numeric discount leaves itemDisc at 0, because TryParse writes 0
                // on failure.
                Double.TryParse(e.discountAmt, out itemDisc);
                // Quantity-priced lines, and every line of an AR sale, take this branch; all other
                // lines are treated as miscellaneous charges.
                if (e.itemType == "1" || Utility.currentType == Utility.SALE_TYPE_AR)
                {
                    // Example: quantity 2, unitPrice 10, convertFactor 12, puomConvertRatio 1 and
                    // a discount of 5 give 2 * 10 * 12 / 1 - 5 = 235.
                    e.amount = e.quantity * e.unitPrice * e.convertFactor / e.puomConvertRatio - itemDisc;
                    totalQty += e.quantity;
                }
                else
                {
                    e.amount = e.unitPrice - itemDisc;
                    MiscTotalAmt += e.isCompleted ? 0 : ((decimal)e.amount);
                }
                // Completed lines keep their recalculated amount but are left out of
                // subTotalBeforeDisc and of MiscTotalAmt above; quantity-priced ones still count
                // in totalQty.
                if (!e.isCompleted)
                {
                    subTotalBeforeDisc += (decimal)e.amount;
                }


            }

            if (Utility.selectedCustomer != null)
            {
                // Rounds away from zero to the customer's decimals, which are parsed from a
                // string, so a non-numeric value throws here; with 2 decimals, 12.345 becomes
                // 12.35.
                MiscTotalAmt = Decimal.Round(MiscTotalAmt, Int32.Parse(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero);
                subTotalBeforeDisc = Decimal.Round(subTotalBeforeDisc, Int32.Parse(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero);
                if(disAmtOver)
                {
                    UpdateforDocDiscAmtChanged();
                }
                else
                {
                    UpdateforDocDiscPerChanged();
                }
                
            }

        }

        /// <summary>
        /// Resets only the running sums and outputs; discounts, tax, changes and the flags keep
        /// their values between recalculations.
        /// </summary>
        private static void initInfo()
        {
            subTotalBeforeDisc = 0;
            MiscTotalAmt = 0;
            subtotal = 0;
            totalQty = 0;
            total = 0;
            balance = 0;
        }
        /// <summary>
        /// Derives docDiscAmt from docDiscPer, then subtotal, total and balance. Online, an
        /// unedited document with a loaded invoice copies percentage, amount, subtotal and tax from
        /// it. Offline, the same case copies only subtotal and tax, and it also requires TaxEdited
        /// to be false.
        /// </summary>
        private static void UpdateforDocDiscPerChanged()
        {
            if (!GetofflineOrOnlineData.getoffline())
            {
                if (!hasEdit)
                {
                    if (invoice != null)
                    {
                        docDiscPer = (decimal)invoice.docDiscPer;
                        docDiscAmt = (decimal)invoice.docDiscAmt;
                        subtotal = (decimal)invoice.subTotal;
                        tax = (decimal)invoice.tax;
                    }
                    else
                    {
                        if (docDiscIncludedMisc)
                        {
                            docDiscAmt = Decimal.Round(subTotalBeforeDisc * docDiscPer / 100, Int32.Parse(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            // Example: subTotalBeforeDisc 250 with 15 of miscellaneous charges and
                            // docDiscPer 10 gives (250 - 15) * 10 / 100 = 23.50 at 2 decimals, so
                            // subtotal becomes 226.50.
                            docDiscAmt = Decimal.Round((subTotalBeforeDisc - MiscTotalAmt) * docDiscPer / 100, Int32.Parse(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero);
                        }
                        subtotal = subTotalBeforeDisc - docDiscAmt;
                        // Online, whenever the figures are calculated rather than copied, tax is
                        // forced to 0 if Utility.CompareWebServiceVer ranks Utility.currentVersion
                        // below WS.minVerforTaxAndOffline.
                        if(Utility.CompareWebServiceVer(Utility.currentVersion, WS.minVerforTaxAndOffline) < 0)
                        {
                            tax = 0;
                        }
                    }
                }
                else
                {
                    if (docDiscIncludedMisc)
                    {
                        docDiscAmt = Decimal.Round(subTotalBeforeDisc * docDiscPer / 100, Int32.Parse(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        docDiscAmt = Decimal.Round((subTotalBeforeDisc - MiscTotalAmt) * docDiscPer / 100, Int32.Parse(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero);
                    }
                    subtotal = subTotalBeforeDisc - docDiscAmt;
                    if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.minVerforTaxAndOffline) < 0)
                    {
                        tax = 0;
                    }
                }
            }
            else
            {
                if (!hasEdit && !TaxEdited)
                {
                    if (invoice != null)
                    {
                        subtotal = (decimal)invoice.subTotal;
                        tax = (decimal)invoice.tax;
                    }
                    else
                    {
                        if (docDiscIncludedMisc)
                        {
                            docDiscAmt = Decimal.Round(subTotalBeforeDisc * docDiscPer / 100, Int32.Parse(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            docDiscAmt = Decimal.Round((subTotalBeforeDisc - MiscTotalAmt) * docDiscPer / 100, Int32.Parse(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero);
                        }
                        subtotal = subTotalBeforeDisc - docDiscAmt;
                    }
                }
                else
                {
                    if (docDiscIncludedMisc)
                    {
                        docDiscAmt = Decimal.Round(subTotalBeforeDisc * docDiscPer / 100, Int32.Parse(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        docDiscAmt = Decimal.Round((subTotalBeforeDisc - MiscTotalAmt) * docDiscPer / 100, Int32.Parse(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero);
                    }
                    subtotal = subTotalBeforeDisc - docDiscAmt;
                    if (hasEdit)
                    {
                        // Offline, an edited document loses its tax, while TaxEdited on its own
                        // keeps the current tax value.
                        tax = 0;
                    }
                }
            }


            // total uses whichever tax the branches above left: copied, zeroed, or unchanged from
            // before.
            total = tax + subtotal;

            decimal paymentAllAmount = 0;
            if (invInfo != null)
            {
                foreach (PaymentInfo p in invInfo.payments)
                {
                    // A payment whose amount cannot be converted is skipped rather than stopping
                    // the sum.
                    try
                    {
                        paymentAllAmount += (decimal)p.amount;
                    }
                    catch (Exception) { }
                }

            }
            else
            {
                invInfo = new InvoiceInfo();
            }
            // paymentAll is rewritten on each recalculation, and is 0 for a newly created invInfo.
            invInfo.paymentAll = (double)paymentAllAmount;
            if (Utility.currentType == Utility.SALE_TYPE_AR)
            {
                // Balance is measured against invInfo's own totals, not the total just computed:
                // AR uses total, and other sale types use totalAll.
                balance = Convert.ToDecimal(invInfo.total) - paymentAllAmount;
            }
            else
            {
                balance = Convert.ToDecimal(invInfo.totalAll) - paymentAllAmount;
            }
            // Overpayment moves into changes and balance is floored at 0; for example, totalAll
            // 100 with 120 paid gives changes 20 and balance 0.
            if (balance < 0)
            {
                changes = -balance;
                balance = 0;
            }
        }
        /// <summary>
        /// Counterpart of the percentage routine that takes docDiscAmt as the input. It drops an
        /// amount above the non-miscellaneous subtotal, subtracts the amount rounded to the
        /// customer's decimals, and when hasEdit is set it back-computes docDiscPer at the end.
        /// Unlike the percentage routine, it is public.
        /// </summary>
        public static void UpdateforDocDiscAmtChanged()
        {

            if (!GetofflineOrOnlineData.getoffline())
            {
                if (!hasEdit)
                {
                    if (invoice != null)
                    {
                        docDiscPer = (decimal)invoice.docDiscPer;
                        docDiscAmt = (decimal)invoice.docDiscAmt;
                        subtotal = (decimal)invoice.subTotal;
                        tax = (decimal)invoice.tax;
                    }
                    else
                    {
                        // The cap applies only when miscellaneous lines are outside the discount
                        // base; with docDiscIncludedMisc set, any amount is accepted.
                        if (docDiscAmt > (subTotalBeforeDisc - MiscTotalAmt) && !docDiscIncludedMisc)
                        {
                            docDiscAmt = 0;
                        }
                        // docDiscAmt itself stays unrounded; only the value subtracted here is
                        // rounded.
                        subtotal = subTotalBeforeDisc - Decimal.Round(docDiscAmt, Int32.Parse(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero);
                        if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.minVerforTaxAndOffline) < 0)
                        {
                            tax = 0;
                        }
                    }
                }
                else
                {
                    if (docDiscAmt > (subTotalBeforeDisc - MiscTotalAmt) && !docDiscIncludedMisc)
                    {
                        docDiscAmt = 0;
                    }
                    subtotal = subTotalBeforeDisc - Decimal.Round(docDiscAmt, Int32.Parse(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero);
                    if (Utility.CompareWebServiceVer(Utility.currentVersion, WS.minVerforTaxAndOffline) < 0)
                    {
                        tax = 0;
                    }
                }
            }
            else
            {
                if (!hasEdit && !TaxEdited)
                {
                    if (invoice != null)
                    {
                        subtotal = (decimal)invoice.subTotal;
                        tax = (decimal)invoice.tax;
                    }
                    else
                    {
                        if (docDiscAmt > (subTotalBeforeDisc - MiscTotalAmt) && !docDiscIncludedMisc)
                        {
                            docDiscAmt = 0;
                        }
                        subtotal = subTotalBeforeDisc - Decimal.Round(docDiscAmt, Int32.Parse(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero);
                    }
                }
                else
                {
                    if (docDiscAmt > (subTotalBeforeDisc - MiscTotalAmt) && !docDiscIncludedMisc)
                    {
                        docDiscAmt = 0;
                    }
                    subtotal = subTotalBeforeDisc - Decimal.Round(docDiscAmt, Int32.Parse(Utility.selectedCustomer.decimals), MidpointRounding.AwayFromZero);
                    if (hasEdit)
                    {
                        tax = 0;
                    }
                }
            }


            total = tax + subtotal;
            decimal paymentAllAmount = 0;
            if (invInfo != null)
            {
                foreach (PaymentInfo p in invInfo.payments)
                {
                    try
                    {
                        paymentAllAmount += (decimal)p.amount;
                    }
                    catch (Exception) { }
                }

            }
            else
            {
                invInfo = new InvoiceInfo();
            }
            invInfo.paymentAll = (double)paymentAllAmount;
            if (Utility.currentType == Utility.SALE_TYPE_AR)
            {
                balance = Convert.ToDecimal(invInfo.total) - paymentAllAmount;
            }
            else
            {
                balance = Convert.ToDecimal(invInfo.totalAll) - paymentAllAmount;
            }
            if (balance < 0)
            {
                changes = -balance;
                balance = 0;
            }
            if (hasEdit)
            {
                // Back-computes the percentage to 5 decimals, with a zero base giving 0; for
                // example, 20 off a base of 235 gives 8.51064.
                if(docDiscIncludedMisc)
                {
                    docDiscPer = subTotalBeforeDisc == 0 ? 0 : Math.Round(docDiscAmt / subTotalBeforeDisc * 100, 5, MidpointRounding.AwayFromZero);
                }
                else
                {
                    docDiscPer = (subTotalBeforeDisc - MiscTotalAmt) == 0 ? 0 : Math.Round(docDiscAmt / (subTotalBeforeDisc - MiscTotalAmt) * 100, 5, MidpointRounding.AwayFromZero);
                }
            }
        }
        #endregion
    }
}
