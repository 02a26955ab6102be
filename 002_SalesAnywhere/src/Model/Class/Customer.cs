/*
 * Models customer records for the sales app. Customer carries account, billing, ship-to,
 * salesperson, tax and balance data, and derives display text from it: phone and fax numbers in
 * "(xxx) xxx-xxxx" form when WS.PHONEFMTED is true, a credit-available figure from limit minus
 * balance, and a letter for the customer type code. CustomerGroup and SalesAnywhereCustomerGroup
 * hold group settings and a selection flag. CustomerARDocment holds one receivables document whose
 * amounts and dates are turned into text on each read. None of the derived properties is cached,
 * so changing a stored field or the WS.PHONEFMTED flag changes the next read.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;
using SalesAnywhere.Model.Functional;

namespace SalesAnywhere.Model.Class
{
    /// <summary>
    /// Most members are plain get/set values filled from outside; the Fmt and FMT members are
    /// read-only views built from them on every read. The constructor sets only comment and
    /// shipLocation. The five salesperson codes and five names start empty through their
    /// initializers, and every other string starts null.
    /// </summary>
    public class Customer
    {
        public bool ShipLocEdited;
        public string customerId { get; set; }
        public string customerName { get; set; }
        public string averageDaysPay { get; set; }
        public string Group { get; set; }
        public string acctType { get; set; }
        public string acctSet { get; set; }
        public string termsCode { get; set; }
        public string billCycle { get; set; }
        public string intProfile { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string address3 { get; set; }
        public string address4 { get; set; }
        public string cityName { get; set; }
        public string state { get; set; }
        public string postal { get; set; }
        public string country { get; set; }
        public string contactName { get; set; }
        public string telephone { get; set; }
        /// <summary>
        /// When WS.PHONEFMTED is false, telephone is returned unchanged, possibly null. When the
        /// flag is true, telephone must not be null, since its Length is read. The first three
        /// characters go in parentheses, the next three follow after a space, and the rest come
        /// after a dash, with each piece trimmed. For example, "5551234567" gives "(555) 123-4567",
        /// "55512" gives "(555) 12", "55" gives "(55) ", and "" gives an empty string.
        /// </summary>
        public string telephoneFmt
        {
            get
            {
                string str = string.Empty;
                if (WS.PHONEFMTED)
                {
                    if (telephone.Length > 6)
                    {
                        str = "(" + telephone.Substring(0, 3).Trim() + ") " + telephone.Substring(3, 3).Trim() +
                              "-" + telephone.Substring(6).Trim();
                    }
                    else if (telephone.Length > 3)
                    {
                        str = "(" + telephone.Substring(0, 3).Trim() + ") " + telephone.Substring(3).Trim();
                    }
                    else if (telephone.Length > 0)
                    {
                        str = "(" + telephone.Substring(0).Trim() + ") ";
                    }
                }
                else
                {
                    str = telephone;
                }

                return str;
            }
        }
        public string fax { get; set; }
        /// <summary>
        /// Same layout as telephoneFmt, applied to fax; fax must be non-null while WS.PHONEFMTED is
        /// true, or reading its Length throws.
        /// </summary>
        public string faxFmt
        {
            get
            {
                string str = string.Empty;
                if (WS.PHONEFMTED)
                {
                    if (fax.Length > 6)
                    {
                        str = "(" + fax.Substring(0, 3).Trim() + ") " + fax.Substring(3, 3).Trim() + "-" +
                              fax.Substring(6).Trim();
                    }
                    else if (fax.Length > 3)
                    {
                        str = "(" + fax.Substring(0, 3).Trim() + ") " + fax.Substring(3).Trim();
                    }
                    else if (fax.Length > 0)
                    {
                        str = "(" + fax.Substring(0).Trim() + ") ";
                    }
                }
                else
                {
                    str = fax;
                }

                return str;
            }
        }
        public string currency { get; set; }
        public string decimals { get; set; }
        public string priceList { get; set; }
        public string defaultList { get; set; }
        public string thousandSeparator { get; set; }
        public string decimalSeparator { get; set; }
        public string currencySymbol { get; set; }
        public string terms { get; set; }
        public string custType { get; set; }
        public string Territory { get; set; }
        public string companyEmail { get; set; }
        public string contactPerson { get; set; }
        public string contactEmail { get; set; }
        /// <summary>
        /// This gates getCreditAvailable: when it is false, the N/A message is shown whatever
        /// amtOfCreditLimit and amtOfBalance hold.
        /// </summary>
        public bool hasSetCreditLimit { get; set; }
        public double amtOfCreditLimit { get; set; }
        public double amtOfBalance { get; set; }
        public double OutARBalance { get; set; }
        public double ARPendBalance { get; set; }
        public double OEPendBalance { get; set; }
        public double OtherPendBalance { get; set; }

        //MultiSites
        public string NatAcctNo { get; set; }
        public double NatOutARBalance { get; set; }

        /// <summary>
        /// Starts true, so credit available is computed unless a caller clears this; when it is
        /// false, getCreditAvailable returns the N/A message even with a limit set.
        /// </summary>
        public bool canGetamtOfBalance { get; set; } = true;
        /// <summary>
        /// Recomputed through getCreditAvailable on every read, so it follows later changes to the
        /// limit, the balance or decimals.
        /// </summary>
        public string CreditAvailableFMT => getCreditAvailable();
        /// <summary>
        /// Recomputed through getcustTypeFMT on every read from the current custType.
        /// </summary>
        public string custTypeFMT => getcustTypeFMT();
        public string shipToCode { get; set; }
        public string shipmentName { get; set; }
        public string shipmentAddress1 { get; set; }
        public string shipmentAddress2 { get; set; }
        public string shipmentAddress3 { get; set; }
        public string shipmentAddress4 { get; set; }
        public string shipmentContact { get; set; }
        public string shipmentCity { get; set; }
        public string shipmentState { get; set; }
        public string shipmentPostal { get; set; }
        public string shipmentCountry { get; set; }
        public string shipmentEmail { get; set; }
        public string description { get; set; }
        public string comment { get; set; }
        public string taxGroup { get; set; }

        /// <summary>
        /// These ten start as empty strings rather than null, so readers get "" when no salesperson
        /// is assigned.
        /// </summary>
        public string salesPersonCode1 { get; set; } = string.Empty;
        public string salesPersonCode2 { get; set; } = string.Empty;
        public string salesPersonCode3 { get; set; } = string.Empty;
        public string salesPersonCode4 { get; set; } = string.Empty;
        public string salesPersonCode5 { get; set; } = string.Empty;
        public string salesPersonName1 { get; set; } = string.Empty;
        public string salesPersonName2 { get; set; } = string.Empty;
        public string salesPersonName3 { get; set; } = string.Empty;
        public string salesPersonName4 { get; set; } = string.Empty;
        public string salesPersonName5 { get; set; } = string.Empty;
        public int lastLocPos { get; set; }
        public string defShipVia { get; set; }
        public int TaxClassCode1 { get; set; }
        public int TaxClassCode2 { get; set; }
        public int TaxClassCode3 { get; set; }
        public int TaxClassCode4 { get; set; }
        public int TaxClassCode5 { get; set; }
        public bool onHold { get; set; }

        public string defaultPaymentCode { get; set; }
        /// <summary>
        /// The constructor sets this to a new empty list, so a freshly built Customer has no null
        /// here.
        /// </summary>
        public List<LocationDetail> shipLocation { get; set; }
        public double salesPersonPCT1 { get; set; }
        public double salesPersonPCT2 { get; set; }
        public double salesPersonPCT3 { get; set; }
        public double salesPersonPCT4 { get; set; }
        public double salesPersonPCT5 { get; set; }

        public string ContactPhone { get; set; }
        /// <summary>
        /// Same three-part layout as telephoneFmt, built from ContactPhone, which must be set while
        /// WS.PHONEFMTED is true.
        /// </summary>
        public string ContactPhoneFmt
        {
            get
            {
                string str = string.Empty;
                if (WS.PHONEFMTED)
                {
                    if (ContactPhone.Length > 6)
                    {
                        str = "(" + ContactPhone.Substring(0, 3).Trim() + ") " + ContactPhone.Substring(3, 3).Trim() +
                              "-" + ContactPhone.Substring(6).Trim();
                    }
                    else if (ContactPhone.Length > 3)
                    {
                        str = "(" + ContactPhone.Substring(0, 3).Trim() + ") " +
                              ContactPhone.Substring(3).Trim();
                    }
                    else if (ContactPhone.Length > 0)
                    {
                        str = "(" + ContactPhone.Substring(0).Trim() + ") ";
                    }
                }
                else
                {
                    str = ContactPhone;
                }

                return str;
            }
        }
        public string ContactFax { get; set; }
        /// <summary>
        /// Same layout again, built from ContactFax; for example, "4165550000" gives "(416)
        /// 555-0000".
        /// </summary>
        public string ContactFaxFmt
        {
            get
            {
                string str = string.Empty;
                if (WS.PHONEFMTED)
                {
                    if (ContactFax.Length > 6)
                    {
                        str = "(" + ContactFax.Substring(0, 3).Trim() + ") " + ContactFax.Substring(3, 3).Trim() +
                              "-" + ContactFax.Substring(6).Trim();
                    }
                    else if (ContactFax.Length > 3)
                    {
                        str = "(" + ContactFax.Substring(0, 3).Trim() + ") " +
                              ContactFax.Substring(3).Trim();
                    }
                    else if (ContactFax.Length > 0)
                    {
                        str = "(" + ContactFax.Substring(0).Trim() + ") ";
                    }
                }
                else
                {
                    str = ContactFax;
                }

                return str;
            }
        }
        public string shipmentPhone { get; set; }
        /// <summary>
        /// Same layout, built from shipmentPhone; "12345678" gives "(123) 456-78", because
        /// everything after the sixth character goes after the dash.
        /// </summary>
        public string shipmentPhoneFmt
        {
            get
            {
                string str = string.Empty;
                if (WS.PHONEFMTED)
                {
                    if (shipmentPhone.Length > 6)
                    {
                        str = "(" + shipmentPhone.Substring(0, 3).Trim() + ") " +
                              shipmentPhone.Substring(3, 3).Trim() + "-" + shipmentPhone.Substring(6).Trim();
                    }
                    else if (shipmentPhone.Length > 3)
                    {
                        str = "(" + shipmentPhone.Substring(0, 3).Trim() + ") " + shipmentPhone.Substring(3).Trim();
                    }
                    else if (shipmentPhone.Length > 0)
                    {
                        str = "(" + shipmentPhone.Substring(0).Trim() + ") ";
                    }
                }
                else
                {
                    str = shipmentPhone;
                }

                return str;
            }
        }
        public string shipmentFax { get; set; }
        /// <summary>
        /// Same layout, built from shipmentFax, which must be non-null while WS.PHONEFMTED is true.
        /// </summary>
        public string shipmentFaxFmt
        {
            get
            {
                string str = string.Empty;
                if (WS.PHONEFMTED)
                {
                    if (shipmentFax.Length > 6)
                    {
                        str = "(" + shipmentFax.Substring(0, 3).Trim() + ") " + shipmentFax.Substring(3, 3).Trim() +
                              "-" + shipmentFax.Substring(6).Trim();
                    }
                    else if (shipmentFax.Length > 3)
                    {
                        str = "(" + shipmentFax.Substring(0, 3).Trim() + ") " + shipmentFax.Substring(3).Trim();
                    }
                    else if (shipmentFax.Length > 0)
                    {
                        str = "(" + shipmentFax.Substring(0).Trim() + ") ";
                    }
                }
                else
                {
                    str = shipmentFax;
                }

                return str;
            }
        }
        public string shipmentContactPhone { get; set; }
        /// <summary>
        /// Same layout, built from shipmentContactPhone; a four-character value such as "1234"
        /// takes the middle branch and gives "(123) 4".
        /// </summary>
        public string shipmentContactPhoneFmt
        {
            get
            {
                string str = string.Empty;
                if (WS.PHONEFMTED)
                {
                    if (shipmentContactPhone.Length > 6)
                    {
                        str = "(" + shipmentContactPhone.Substring(0, 3).Trim() + ") " +
                              shipmentContactPhone.Substring(3, 3).Trim() + "-" +
                              shipmentContactPhone.Substring(6).Trim();
                    }
                    else if (shipmentContactPhone.Length > 3)
                    {
                        str = "(" + shipmentContactPhone.Substring(0, 3).Trim() + ") " +
                              shipmentContactPhone.Substring(3).Trim();
                    }
                    else if (shipmentContactPhone.Length > 0)
                    {
                        str = "(" + shipmentContactPhone.Substring(0).Trim() + ") ";
                    }
                }
                else
                {
                    str = shipmentContactPhone;
                }

                return str;
            }
        }
        public string shipmentContactFax { get; set; }
        /// <summary>
        /// Same layout, built from shipmentContactFax; a value of one to three characters only gets
        /// wrapped in parentheses followed by a space.
        /// </summary>
        public string shipmentContactFaxFmt
        {
            get
            {
                string str = string.Empty;
                if (WS.PHONEFMTED)
                {
                    if (shipmentContactFax.Length > 6)
                    {
                        str = "(" + shipmentContactFax.Substring(0, 3).Trim() + ") " +
                              shipmentContactFax.Substring(3, 3).Trim() + "-" + shipmentContactFax.Substring(6).Trim();
                    }
                    else if (shipmentContactFax.Length > 3)
                    {
                        str = "(" + shipmentContactFax.Substring(0, 3).Trim() + ") " +
                              shipmentContactFax.Substring(3).Trim();
                    }
                    else if (shipmentContactFax.Length > 0)
                    {
                        str = "(" + shipmentContactFax.Substring(0).Trim() + ") ";
                    }
                }
                else
                {
                    str = shipmentContactFax;
                }

                return str;
            }
        }
        public string shipmentContactEmail { get; set; }

        /// <summary>
        /// Initialises comment to "" and shipLocation to an empty list. Every other property keeps
        /// its initializer or default, so the phone, fax and price list strings stay null until
        /// they are assigned.
        /// </summary>
        public Customer()
        {
            comment = "";

            shipLocation = new List<LocationDetail>();
        }

        /// <summary>
        /// Falls back to defaultList when priceList is null or "". For example, priceList "" with
        /// defaultList "STD" returns "STD". If defaultList is also null, null is returned.
        /// </summary>
        public string getPriceList()
        {
            if (string.IsNullOrEmpty(priceList))
            {
                return defaultList;
            }
            else
            {
                return priceList;
            }
        }

        /// <summary>
        /// Returns limit minus balance, formatted with decimals parsed as an int. For example, a
        /// limit of 5000, a balance of 1200 and decimals "2" pass 3800 and 2 to
        /// Utility.GetFormattedNumber. A balance above the limit passes a negative value through. A
        /// null decimals string converts to 0, while non-numeric text makes Convert.ToInt32 throw.
        /// </summary>
        public string getCreditAvailable()
        {
            if (hasSetCreditLimit == true)
            {
                if (canGetamtOfBalance == true)
                {
                    return Utility.GetFormattedNumber((Convert.ToDouble(amtOfCreditLimit)) -
                                                      Convert.ToDouble(amtOfBalance),
                        Convert.ToInt32(decimals));
                }
                else
                { 
                    // Reached when a limit is set but canGetamtOfBalance is false.
                    return StringResources.message_NA;
                }
            }
            else
            {
                return StringResources.message_NA;
            }
        }

        /// <summary>
        /// Maps custType codes "0" to "5" onto "Base" and "A" to "E"; for example, "3" gives "C".
        /// Any other value, including null or " 1" with a space, returns an empty string, since no
        /// default case sets str.
        /// </summary>
        public string getcustTypeFMT()
        {
            string str = string.Empty;
            switch (custType)
            {
                case "0":
                    {
                        str = "Base";
                        break;
                    }
                case "1":
                    {
                        str = "A";
                        break;
                    }
                case "2":
                    {
                        str = "B";
                        break;
                    }
                case "3":
                    {
                        str = "C";
                        break;
                    }
                case "4":
                    {
                        str = "D";
                        break;
                    }
                case "5":
                    {
                        str = "E";
                        break;
                    }
            }
            return str;
        }

    }

    /// <summary>
    /// Settings for one customer group. groupIDandDesc joins the ID and the description, so "WHL"
    /// and "Wholesale" give "WHL - Wholesale"; a null part joins as empty text.
    /// </summary>
    public class CustomerGroup
    {
        public string groupID { get; set; }
        public string taxGroupCode { get; set; }
        public string accountSetID { get; set; }
        public string termsCode { get; set; }
        public string billCycle { get; set; }
        public string intProfile { get; set; }
        public string groupDesc { get; set; }
        public string groupIDandDesc { get { return groupID + " - " + groupDesc;} }
        /// <summary>
        /// Starts at -1 instead of 0, so an unset account type differs from any non-negative code.
        /// </summary>
        public int accountType { get; set; } = -1;

    }

    /// <summary>
    /// Pairs a group ID with a Selected flag, without the other group settings.
    /// </summary>
    public class SalesAnywhereCustomerGroup
    {
        public string groupID { get; set; }
        public bool Selected { get; set; }
    }
    /// <summary>
    /// One receivables document for a customer: numeric amounts with Fmt text views that use
    /// Decimals, dates with FMT text views, and DocType mapped to a label.
    /// </summary>
    public class CustomerARDocment
    {
        public int DocType { get; set; }
        /// <summary>
        /// Translates the numeric DocType into a label: 1 gives "Invoice", 3 gives "Credit Note",
        /// 11 gives "Receipt" and 20 gives "Misc. Receipt". Codes with no case, such as 0 or 6 to
        /// 9, give an empty string.
        /// </summary>
        public string DocTypeFmt
        {
            get
            {
                string str = string.Empty;
                switch (DocType)
                {
                    case 1:
                        {
                            str = "Invoice";
                            break;
                        }
                    case 2:
                        {
                            str = "Debit Note";
                            break;
                        }
                    case 3:
                        {
                            str = "Credit Note";
                            break;
                        }
                    case 4:
                        {
                            str = "Intereest";
                            break;
                        }
                    case 5:
                        {
                            str = "Unapplied Cash";
                            break;
                        }
                    case 10:
                        {
                            str = "Prepayment";
                            break;
                        }
                    case 11:
                        {
                            str = "Receipt";
                            break;
                        }
                    case 19:
                        {
                            str = "Refund";
                            break;
                        }
                    case 20:
                        {
                            str = "Misc. Receipt";
                            break;
                        }
                }
                return str;
            }
        }
        public string DocNo { get; set; }
        public int NoOfPayment { get; set; }
        public DateTime DocDate { get; set; }
        public DateTime DueDate { get; set; }
        public bool FullyPaid { get; set; }
        public string Desc { get; set; }
        public double DocTotal { get; set; }
        /// <summary>
        /// Every Fmt amount below passes this document's Decimals to Utility.GetFormattedNumber, so
        /// Decimals should be set before they are read; while unset, it is passed as 0.
        /// </summary>
        public string DocTotalFmt => Utility.GetFormattedNumber(DocTotal, Decimals);
        public double AppliedAmt { get; set; }
        public string AppliedAmtFmt => Utility.GetFormattedNumber(AppliedAmt, Decimals);
        public double CurrentBalance { get; set; }
        public string CurrentBalanceFmt => Utility.GetFormattedNumber(CurrentBalance, Decimals);
        public double DiscountAvail { get; set; }
        public string DiscountAvailFmt => Utility.GetFormattedNumber(DiscountAvail, Decimals);
        public double TaxAmount { get; set; }
        public string TaxAmountFmt => Utility.GetFormattedNumber(TaxAmount, Decimals);
        public bool Retainage { get; set; }
        public double OrigRtg { get; set; }
        public string OrigRtgFmt => Utility.GetFormattedNumber(OrigRtg, Decimals);
        public double OutstandRtg { get; set; }
        public string OutstandRtgFmt => Utility.GetFormattedNumber(OutstandRtg, Decimals);
        public bool JobRelated { get; set; }
        public DateTime PostDate { get; set; }
        public string FiscYear { get; set; }
        public string FiscPeriod { get; set; }
        public string Terms { get; set; }
        public DateTime DiscountDate { get; set; }
        public string RtgTerms { get; set; }
        public DateTime RtgDueDate { get; set; }
        public string OrigDocument { get; set; }
        public string PONumber { get; set; }
        public string OrdNumber { get; set; }
        public string ShipNumber { get; set; }
        public string CheckReceiptNo { get; set; }
        public string CNTBTCH { get; set; }
        public string CNTITEM { get; set; }
        public int Decimals { get; set; }
        /// <summary>
        /// The yes/no text comes from the StringResources prompts rather than fixed strings.
        /// </summary>
        public string FullyPaidFMT => FullyPaid ? StringResources.prompt_yes : StringResources.prompt_no;
        public string RetainageFMT => Retainage ? StringResources.prompt_yes : StringResources.prompt_no;
        /// <summary>
        /// DateTime.MinValue, the value of an unset DateTime, shows as an empty string. Any other
        /// date uses the current culture's short date pattern "d", so the same date can read
        /// differently under different cultures.
        /// </summary>
        public string DocDateFMT => DocDate != DateTime.MinValue ? DocDate.ToString("d") : "";
        public string DueDateFMT => DueDate != DateTime.MinValue ? DueDate.ToString("d") : "";
        public string PostDateFMT => PostDate != DateTime.MinValue ? PostDate.ToString("d") : "";
        public string DiscountDateFMT => DiscountDate != DateTime.MinValue ? DiscountDate.ToString("d") : "";
        public string RtgDueDateFMT => RtgDueDate != DateTime.MinValue ? RtgDueDate.ToString("d") : "";
    }
}
