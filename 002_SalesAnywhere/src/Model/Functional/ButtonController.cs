/*
 * Decides whether each of six action buttons (post, view, share, payment, void, print) is enabled.
 * There is one check method per screen kind, and each reads static state held elsewhere: the sale
 * and invoice in Sale, the cart and sale type in Utility, permission flags and customizations in
 * WS, the offline flag from GetofflineOrOnlineData, and the dunning page's posted flag. Callers
 * get a code from the getters and pass it to the check method that matches their screen. Each
 * check starts from enabled and turns the button off when a blocking condition holds. Nothing is
 * stored here, so a check must be run again after the sale state changes.
 */
using System;
using System.Linq;


namespace SalesAnywhere.Model.Functional
{
    public class ButtonController
    {
        /// <summary>
        /// Button codes 1 to 6.
        /// </summary>
        private const int BTN_POST = 1,
            BTN_VIEW = 2,
            BTN_SHARE = 3,
            BTN_PAYMENT = 4,
            BTN_VOID = 5,
            BTN_PRINT = 6;

        /// <summary>
        /// The codes are private constants, so outside code reads them through these getters and
        /// hands the value back to a CheckEnable method. Because the switch cases use the same
        /// constants, changing a value keeps the getter and the check in step.
        /// </summary>
        public static int GetBTN_POST()
        {
            return BTN_POST;
        }
        public static int GetBTN_VIEW()
        {
            return BTN_VIEW;
        }
        public static int GetBTN_SHARE()
        {
            return BTN_SHARE;
        }
        public static int GetBTN_PAYMENT()
        {
            return BTN_PAYMENT;
        }
        public static int GetBTN_VOID()
        {
            return BTN_VOID;
        }
        public static int GetBTN_PRINT()
        {
            return BTN_PRINT;
        }

        /// <summary>
        /// Checks buttons for the main sales screen. Some conditions return false at once. Others
        /// only set result to false and let later checks in the same case run; those later checks
        /// never turn it back on, except in the void case, where a later assignment overwrites
        /// result.
        /// </summary>
        public static Boolean CheckEnable(int buttonCode)
        {
            Boolean result = true;
            switch (buttonCode)
            {
                case BTN_POST://POST
                    // An empty or missing cart disables posting before any document-stage rule is
                    // looked at.
                    if (Utility.saleItemCollection == null || Utility.saleItemCollection.Count <1)//no item in cart
                        return false;

                    // The stage permission rules apply only when an invoice exists and no
                    // promotion is active. With no invoice, only the credit-note check below can
                    // disable posting. A document type that matches none of the listed stages goes
                    // straight to the on-hold check.
                    if(Sale.invoice != null && Utility.LastPromotion == null)
                    {
                        // Each stage and edit-mode pair needs its own WS permission flag. For a
                        // quotation not in edit mode, and for an order in edit mode, either of two
                        // flags is enough. At the invoice stage, posting is never enabled.
                        if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && Sale.isEdit)
                        {
                            if (!WS.OEQUOT)
                                return false;
                        }
                        else if (Sale.currentDocType == Utility.SALE_STAGE_QUOTATION && !Sale.isEdit)
                        {
                            if (!WS.OEORDAL && !WS.OEPOORD)
                                return false;
                        }
                        else if (Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit)
                        {
                            if (!WS.OEORDAL && !WS.OEPOORD)
                                return false;
                        }
                        else if (Sale.currentDocType == Utility.SALE_STAGE_ORDER && !Sale.isEdit)
                        {
                            if (!WS.OESHIPAL)
                                return false;
                        }
                        else if (Sale.currentDocType == Utility.SALE_STAGE_SHIPMENT)
                        {
                            if (!WS.OEINVAL)
                                return false;
                        }
                        else if (Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
                        {
                            return false;
                        }
                        // An invoice on hold can be posted only while it is being edited.
                        if (Sale.invoice.onHold && !Sale.isEdit)
                        {
                            return false;
                        }
                    }
                    if (Sale.invInfo != null && Sale.invInfo.creditNoteFlag == true)
                    {
                        result = false;
                    }
                    break;
                case BTN_VIEW://VIEW
                    // View, share, void and print are all off whenever the offline flag is set,
                    // whatever the sale state; payment has no such check.
                    if(GetofflineOrOnlineData.getoffline())
                    {
                        result = false;
                    }
                    else
                    {
                        if (Sale.invoice == null)
                            result = false;
                        // A sale opened from a QR scan, or one carrying a promotion, cannot be
                        // viewed even when an invoice exists.
                        if (Utility.bFromQR || Utility.LastPromotion != null) result = false;
                    }
                    break;
                case BTN_SHARE://SHARE
                    if (GetofflineOrOnlineData.getoffline())
                    {
                        result = false;
                    }
                    else
                    {
                        if (Sale.invoice == null)
                            result = false;
                        if (Utility.bFromQR || Utility.LastPromotion != null) result = false;
                        // On top of the view rules, a current document type of -1 also disables
                        // sharing.
                        if (Sale.currentDocType == -1) result = false;
                    }
                    break;
                // Quotes never take payment. The OE and AR sale types each need their own payment
                // permission flag in WS.
                case BTN_PAYMENT://Payment
                    if (Utility.currentType == Utility.SALE_TYPE_QUOTE)
                        return false;
                    if (!WS.OEPAYMAL && Utility.currentType == Utility.SALE_TYPE_OE)
                        return false;
                    if (!WS.ARPAYMAL && Utility.currentType == Utility.SALE_TYPE_AR)
                        return false;
                    if (Sale.invoice == null)
                        return false;
                    if (Sale.invInfo != null && Sale.invInfo.creditNoteFlag == true)
                    {
                        result = false;
                    }
                    if (Sale.currentDocType == 3)
                        return false;
                    if (Utility.bFromQR || Utility.LastPromotion != null) result = false;
                    break;
                case BTN_VOID://Void
                    if (GetofflineOrOnlineData.getoffline())
                    {
                        result = false;
                    }
                    else
                    {
                        // A company with the CYROTOR customization never gets the void button.
                        if (WS.customizations.Contains("CYROTOR"))
                        {
                            return false;
                        }
                        if (Sale.invoice == null)
                            return false;
                        // A payment already recorded on the invoice blocks voiding, and so does a
                        // net total of zero or less.
                        if (Sale.invInfo.payments != null && Sale.invInfo.payments.Count > 0)
                        {
                            return false;
                        }
                        if (Utility.currentType == Utility.SALE_TYPE_QUOTE)
                            return false;

                        if (Sale.invoice.netTotal <= 0)
                            return false;

                        // && binds tighter than ||, so void is enabled in two cases. The first is
                        // when the next post stage is invoice, the current type is -1 and the sale
                        // is not voided. The second is when the current type is already invoice,
                        // even for a voided sale. A credit note below can still set the result
                        // back to false.
                        if (Utility.nextPostDocType == Utility.SALE_STAGE_INVOICE && Sale.currentDocType == -1 && !Sale.isVoided || Sale.currentDocType == Utility.SALE_STAGE_INVOICE)
                            result = true;
                        else
                            result = false;

                        if (Sale.invInfo != null && Sale.invInfo.creditNoteFlag == true)
                        {
                            result = false;
                        }
                    }
                    
                    break;
                case BTN_PRINT:/*PRINT*/ 
                    if (GetofflineOrOnlineData.getoffline())
                    {
                        result = false;
                    }
                    else
                    {
                        if (Utility.currentType == Utility.SALE_TYPE_QUOTE)
                            return false;
                        if (Sale.invoice == null)
                            result = false;

                        if (Utility.bFromQR || Utility.LastPromotion != null) result = false;

                    }
                    break;
                default:
                    result = true;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Checks buttons for the AR sale screen. Posting is allowed only before an invoice exists
        /// and only with a non-empty cart. View, share, payment and void need an invoice, and a
        /// voided sale allows neither payment nor void.
        /// </summary>
        public static Boolean CheckEnable_salesAR(int buttonCode)
        {
            Boolean result = true;
            switch (buttonCode)
            {
                case BTN_POST://Post
                    if (Sale.invoice != null)
                        return false;
                    if (Utility.saleItemCollection == null || Utility.saleItemCollection.Count == 0)//no item in cart
                        return false;
                    break;
                case BTN_VIEW://view
                    if (Sale.invoice == null)
                        return false;
                    break;
                case BTN_SHARE://share
                    if (Sale.invoice == null)
                        result = false;
                    break;
                case BTN_PAYMENT://payment
                    if (Sale.invoice == null)
                        return false;
                    if (Sale.isVoided == true)
                        return false;
                    break;
                case BTN_VOID://void
                    if (Sale.invoice == null)
                        return false;
                    if (Sale.isVoided == true)
                        return false;
                    // Sale.invInfo is read here without a null test, so it has to be set whenever
                    // Sale.invoice is. Payments already recorded block voiding.
                    if (Sale.invInfo.payments != null && Sale.invInfo.payments.Count>0)
                    {
                        return false;
                    }
                    break;
                case BTN_PRINT://print
                    if (Sale.invoice == null) return false;
                    return false;
                default:
                    result = true;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Checks buttons for the AR document inquiry screen, where only payment and void have
        /// conditions. A credit note blocks both, and recorded payments also block void.
        /// Sale.invInfo must be set before a payment or void code is checked, since it is read
        /// without a null test.
        /// </summary>
        public static Boolean CheckEnable_DocInqAR(int buttonCode)
        {
            Boolean result = true;
            switch (buttonCode)
            {
                case BTN_PAYMENT://Payment
                    if (Sale.invInfo.creditNoteFlag == true)
                        return false;
                    break;
                case BTN_VOID://Void
                    if (Sale.invInfo.creditNoteFlag == true)
                    {
                        return false;
                    }
                    if (Sale.invInfo.payments != null && Sale.invInfo.payments.Count > 0)
                    {
                        return false;
                    }
                    break;
                case BTN_PRINT://Print
                    break;
                default:
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Checks buttons for the dunning page using only its static DunnPosted flag. Post is
        /// enabled until posting, and view and share only afterwards, so post and view are never on
        /// at the same time. Any other code is enabled.
        /// </summary>
        public static Boolean CheckEnable_Dunn(int buttonCode)
        {
            switch (buttonCode)
            {
                case BTN_POST:
                    if (Views.DunningPage.DunnPosted)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                case BTN_VIEW:
                    if (Views.DunningPage.DunnPosted)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                case BTN_SHARE:
                    if (Views.DunningPage.DunnPosted)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                default:
                    return true;
            }
        }
    }
}
