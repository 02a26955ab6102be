/*
 * Holds one sale line as bindable properties: its item, quantities, prices, discounts, units,
 * lots, serials and shipping values. Each setter raises PropertyChanged through OnPropertyChanged
 * and also announces the formatted or derived properties that read its value. Formatted and
 * derived values such as quantityFMT, AmountWithoutDiscount and puomConvertRatio are computed on
 * each read, and their setters store nothing. LoadPrice sends AR lines to loadARPrice and OE or
 * quote lines to loadOEPrice, which await WS pricing calls and write the unit price, decimals,
 * units and amount back through the setters; loadDefaultPriceListBP fills only the base-price
 * fields. Some members read static Sale, Utility and WS state, either once at construction or on
 * every read, and the copy constructor duplicates a line into new list instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SalesAnywhere.Model.Functional;
using Xamarin.Forms;
using Plugin.DeviceSensors;
namespace SalesAnywhere.Model.Class
{
    /// <summary>
    /// Every setter returns early when the new value equals the stored one, so a binding gets one
    /// notification per real change. Strings are compared ordinally. Lists, arrays, the promotion
    /// and the command are compared by reference, so changing a list's contents in place raises
    /// nothing; assign a new list to notify.
    /// </summary>
    public class SaleItem : INotifyPropertyChanged
    {
        public const int ARUnitPriceDecimals = 6;
        #region customized fields

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills name with the calling property, so a bare call in a setter
        /// announces that property. Dependent properties are announced by passing their names as
        /// strings, and those strings must match the property names exactly or the bound view is
        /// not refreshed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            // The null-conditional invoke does nothing when there are no subscribers, which is the
            // case while a constructor runs its setters.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        string _itemNo;

        public string itemNo
        {
            get { return _itemNo; }
            set
            {
                if (string.Equals(_itemNo, value, StringComparison.Ordinal))
                    return;

                _itemNo = value;
                OnPropertyChanged();
            }
        }

        string _description;

        public string description
        {
            get { return _description; }
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                    return;

                _description = value;
                OnPropertyChanged();
            }
        }

        string _location;

        public string location
        {
            get { return _location; }
            set
            {
                if (string.Equals(_location, value, StringComparison.Ordinal))
                    return;

                _location = value;
                OnPropertyChanged();
            }
        }

        public string originallocation
        {
            get { return _originallocation; }
            set
            {
                if (string.Equals(_originallocation, value, StringComparison.Ordinal))
                    return;

                _originallocation = value;
                OnPropertyChanged();
            }
        }

        string _uom;

        public string uom
        {
            get { return _uom; }
            set
            {
                if (string.Equals(_uom, value, StringComparison.Ordinal))
                    return;

                _uom = value;
                OnPropertyChanged();
            }
        }

        string _puom;

        public string puom
        {
            get { return _puom; }
            set
            {
                if (string.Equals(_puom, value, StringComparison.Ordinal))
                    return;

                _puom = value;
                // The per-unit price text, the conversion ratio looked up by puom and the amount
                // built from that ratio all read puom, so they are re-announced before puom
                // itself.
                OnPropertyChanged("defaultUomUnitPriceFMT");
                OnPropertyChanged("puomConvertRatio");
                OnPropertyChanged("AmountWithoutDiscount");
                OnPropertyChanged("dPLbasePriceFMT");
                OnPropertyChanged();
            }
        }

        string _outStandingUom;

        public string outStandingUom
        {
            get { return _outStandingUom; }
            set
            {
                if (string.Equals(_outStandingUom, value, StringComparison.Ordinal))
                    return;

                _outStandingUom = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts true, so a new line begins with ShipAll on; the copy constructor overwrites it
        /// last with the source line's value.
        /// </summary>
        private bool _shipAll = true;
        public bool ShipAll
        {
            get { return _shipAll; }
            set
            {
                if (_shipAll == value)
                    return;

                _shipAll = value;
                OnPropertyChanged("ShipAllThumbColor");
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Computed on every read from static WS, Sale and Utility state plus itemType. Only an
        /// itemType change raises a notification for it, so a change to the static state reaches a
        /// bound view only when something else re-reads the property.
        /// </summary>
        public bool isShipAllToggle
        {
            get
            {
                // The first condition holds when the customizations list contains "CREATIVE", or
                // when the current web-service version compares equal to or above Ver6900.
                var customsAllowed = WS.customizations.Contains("CREATIVE") || Utility.CompareWebServiceVer(Utility.currentVersion, WS.Ver6900) >= 0;
                // The second condition needs the current document at the order stage, the next
                // posting at ship or ship-and-invoice, and the sale not in edit mode.
                var creativeAllowed =  Sale.currentDocType == Utility.SALE_STAGE_ORDER &&  (Utility.nextPostDocType == Utility.INQ_STAGE_SHIP_INVOICE ||  Utility.nextPostDocType == Utility.INQ_STAGE_SHIP) && !Sale.isEdit;
                // The third condition is limited to itemType "1" lines on an unposted sale. All
                // three must hold for true; for example, editing an order returns false whatever
                // the other two conditions say.
                var transClauseAllowed =  itemType == "1" && !Sale.isPosted;
                
                if (customsAllowed && creativeAllowed && transClauseAllowed)
                    return true;
                return false;

            }

        }
        public Color ShipAllThumbColor
        {
            get
            {
                // With ShipAll on, a quantity below outStandingQty gives Color.Default and
                // anything else gives Black: 3 against 5 outstanding is Default, 5 against 5 is
                // Black. With ShipAll off, only a zero quantity gives Default. The ShipAll,
                // quantity and outStandingQty setters all re-announce this property.
                return ShipAll ? (quantity < outStandingQty ? Color.Default : Color.Black) : quantity == 0 ? Color.Default : Color.Black;
            }
        }
        private double _quantity;

        public double quantity
        {
            get { return _quantity; }
            set
            {
                if (_quantity == value)
                    return;

                _quantity = value;
                // Every text and amount derived from quantity is re-announced along with quantity,
                // including the ship-all colour, which compares quantity with outStandingQty.
                OnPropertyChanged("ShipAllThumbColor");
                OnPropertyChanged("quantityFMTStr");
                OnPropertyChanged("quantityFMTAR");
                OnPropertyChanged("AmountWithoutDiscount");
                OnPropertyChanged();
                OnPropertyChanged("quantityFMT");

            }
        }

        /// <summary>
        /// The text always comes from quantity through Utility.GetFormatedQty. The setter stores
        /// nothing: assigning text only raises notifications when it differs from the current
        /// formatting, so to change the quantity set quantity.
        /// </summary>
        public string quantityFMT
        {
            get
            {
                return Utility.GetFormatedQty(quantity);
            }
            set
            {
                if (string.Equals(quantityFMT, value, StringComparison.Ordinal))
                    return;

                OnPropertyChanged("quantityFMTStr");
                OnPropertyChanged();
            }
        }
        public string quantityFMTStr
        {
            get
            {
                // itemType "2" lines show "N/A" instead of a quantity; loadOEPrice and
                // loadDefaultPriceListBP compute the amount of such lines from subQuantity rather
                // than quantity.
                return itemType == "2" ? "N/A" : quantityFMT;
            }
            set
            {
                if (string.Equals(quantityFMTStr, value, StringComparison.Ordinal))
                    return;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts as an empty string and is held apart from quantity; this class never parses it
        /// into quantity.
        /// </summary>
        string _POSInputQty = "";

        public string POSInputQty
        {
            get
            {
                return _POSInputQty;
            }
            set
            {
                if (string.Equals(_POSInputQty, value, StringComparison.Ordinal))
                    return;

                _POSInputQty = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Follows the quantityFMT pattern but formats through Utility.GetFormatedQtyAR. Assigning
        /// it never changes quantity.
        /// </summary>
        public string quantityFMTAR
        {
            get
            {
                return Utility.GetFormatedQtyAR(quantity);
            }
            set
            {
                if (string.Equals(quantityFMTAR, value, StringComparison.Ordinal))
                    return;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Compared with quantity by ShipAllThumbColor, so its setter re-announces that colour as
        /// well as its own text.
        /// </summary>
        private double _outStandingQty;

        public double outStandingQty
        {
            get { return _outStandingQty; }
            set
            {
                if (_outStandingQty == value)
                    return;

                _outStandingQty = value;
                OnPropertyChanged("ShipAllThumbColor");
                OnPropertyChanged("outStandingQtyFMT");
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Formatted from outStandingQty on each read; the setter stores nothing.
        /// </summary>
        public string outStandingQtyFMT
        {
            get
            {
                return Utility.GetFormatedQty(outStandingQty);
            }
            set
            {
                if (string.Equals(outStandingQtyFMT, value, StringComparison.Ordinal))
                    return;

                OnPropertyChanged();
            }
        }

        private double _originalquantityCommit;

        public double originalquantityCommit
        {
            get { return _originalquantityCommit; }
            set
            {
                if (_originalquantityCommit == value)
                    return;

                _originalquantityCommit = value;
                OnPropertyChanged();
            }
        }

        private double _quantityCommit;

        /// <summary>
        /// The numeric committed quantity; its setter also re-announces quantityCommitFMT, which
        /// formats it on each read.
        /// </summary>
        public double quantityCommit
        {
            get { return _quantityCommit; }
            set
            {
                if (_quantityCommit == value)
                    return;

                _quantityCommit = value;
                OnPropertyChanged();
                OnPropertyChanged("quantityCommitFMT");
            }
        }

        public string quantityCommitFMT
        {
            get
            {
                return Utility.GetFormatedQty(quantityCommit);
            }
            set
            {
                if (string.Equals(quantityCommitFMT, value, StringComparison.Ordinal))
                    return;

                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Text held apart from quantityCommit: setting one does not update the other.
        /// </summary>
        string quantityCommitStr = "";
        public string QuantityCommitStr
        {
            get
            {
                return quantityCommitStr;
            }
            set
            {
                if (string.Equals(quantityCommitStr, value, StringComparison.Ordinal))
                    return;

                quantityCommitStr = value;
                OnPropertyChanged();
            }
        }

        private double _qtyShpToDt;

        public double qtyShpToDt
        {
            get { return _qtyShpToDt; }
            set
            {
                if (_qtyShpToDt == value)
                    return;

                _qtyShpToDt = value;
                OnPropertyChanged();
            }
        }



        private bool _usedPromotionExists;

        /// <summary>
        /// The getter derives its answer from UsedPromotion being non-null, and the UsedPromotion
        /// setter re-announces this property whenever the promotion changes.
        /// </summary>
        public bool UsedPromotionExists
        {
            get
            {
                return UsedPromotion != null;
            }
            set
            {
                if (_usedPromotionExists == value)
                    return;

                _usedPromotionExists = value;
                OnPropertyChanged("UsedPromotionExists");
            }
        }
        /// <summary>
        /// Starts as "0", and discountFMT returns it unchanged, so the two always read the same
        /// text.
        /// </summary>
        string _discount = "0";
        public string discount
        {
            get { return _discount; }
            set
            {
                if (string.Equals(_discount, value, StringComparison.Ordinal))
                    return;

                _discount = value;
                OnPropertyChanged("discountFMT");
                OnPropertyChanged();
            }
        }

        public string discountFMT
        {
            get
            {
                return discount;
            }
            set
            {
                if (string.Equals(discountFMT, value, StringComparison.Ordinal))
                    return;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts as "0" and is only stored and announced here; neither the load methods nor the
        /// copy constructor read or write it.
        /// </summary>
        string _orignalDiscountAmt = "0";
        public string OrignalDiscountAmt
        {
            get { return _orignalDiscountAmt; }
            set
            {
                if (string.Equals(_orignalDiscountAmt, value, StringComparison.Ordinal))
                    return;

                _orignalDiscountAmt = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Numeric text starting at "0". hasDiscount, discountPosFormat and the amount formulas in
        /// the load methods all parse it, so text that is not a number makes those throw a
        /// FormatException.
        /// </summary>
        string _discountAmt = "0";

        public string discountAmt
        {
            get { return _discountAmt; }
            set
            {
                if (string.Equals(_discountAmt, value, StringComparison.Ordinal))
                    return;

                _discountAmt = value;
                // The formatted amount, the POS bracket text and hasDiscount all read discountAmt,
                // so each is re-announced.
                OnPropertyChanged("discountAmtFMT");
                OnPropertyChanged("discountPosFormat");
                OnPropertyChanged("hasDiscount");
                OnPropertyChanged();
            }
        }

        public string discountAmtFMT
        {
            get
            {
                // Formatted from the discountAmt text on each read; the setter stores nothing and
                // only re-announces the POS text when the formatting differs.
                return Utility.GetFormatedNumber_fromString(discountAmt);
            }
            set
            {
                if (string.Equals(discountAmtFMT, value, StringComparison.Ordinal))
                    return;

                OnPropertyChanged("discountPosFormat");
                OnPropertyChanged();
            }

        }

        public string discountPosFormat
        {
            get
            {
                // Convert.ToDecimal parses the text, and a null string gives 0. A non-zero value
                // such as "2.5" yields "(-" plus the formatted amount plus ")"; zero yields an
                // empty string, so nothing is shown.
                if (Convert.ToDecimal(discountAmt) != 0)
                {
                    return $"(-{discountAmtFMT})";
                }
                return string.Empty;
            }
        }

        public bool hasDiscount
        {
            get
            {
                return Convert.ToDouble(discountAmt) != 0;
            }
        }

        string _disAmt;

        public string disAmt
        {
            get { return _disAmt; }
            set
            {
                if (string.Equals(_disAmt, value, StringComparison.Ordinal))
                    return;

                _disAmt = value;
                OnPropertyChanged();
            }
        }
        string _disper;

        public string disper
        {
            get { return _disper; }
            set
            {
                if (string.Equals(_disper, value, StringComparison.Ordinal))
                    return;

                _disper = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Backing field of originallocation; it starts as an empty string rather than null.
        /// </summary>
        private string _originallocation = string.Empty;

        private double _originUnitPrice;


        public double originUnitPrice
        {
            get { return _originUnitPrice; }
            set
            {
                if (_originUnitPrice == value)
                    return;

                _originUnitPrice = value;
                OnPropertyChanged();
            }
        }


        private double _unitPrice;


        public double unitPrice
        {
            get { return _unitPrice; }
            set
            {
                if (_unitPrice == value)
                    return;

                _unitPrice = value;
                // The plain and per-unit price texts and AmountWithoutDiscount all read unitPrice,
                // so they are re-announced with it.
                OnPropertyChanged("unitPriceFMT");
                OnPropertyChanged("defaultUomUnitPriceFMT");
                OnPropertyChanged("AmountWithoutDiscount");
                OnPropertyChanged();
            }
        }

        public string unitPriceFMT
        {
            get
            {
                // Rounded to unitPriceDecimals, which the load methods set from the pricing reply;
                // before any price load it is 0.
                return Utility.GetFormattedNumber(unitPrice, unitPriceDecimals);
            }
            set
            {
                if (string.Equals(unitPriceFMT, value, StringComparison.Ordinal))
                    return;

                OnPropertyChanged();
            }
        }

        public string defaultUomUnitPriceFMT
        {
            // Joins the formatted unit price, a slash and puom. A null or empty puom leaves the
            // text ending in a bare slash.
            get { return $"{Utility.GetFormattedNumber(unitPrice, unitPriceDecimals)}/{puom}"; }
            set
            {
                if (string.Equals(defaultUomUnitPriceFMT, value, StringComparison.Ordinal))
                    return;

                OnPropertyChanged();
            }
        }

        int _unitPriceDecimals;
        /// <summary>
        /// Set by loadARPrice and loadOEPrice from the pricing reply. Its setter re-announces every
        /// text that formats a price with this precision.
        /// </summary>
        public int unitPriceDecimals
        {
            get { return _unitPriceDecimals; }
            set
            {
                if (_unitPriceDecimals == value)
                    return;

                _unitPriceDecimals = value;
                OnPropertyChanged("unitPriceFMT");
                OnPropertyChanged("defaultUomUnitPriceFMT");
                OnPropertyChanged("dPLbasePriceFMT");
                OnPropertyChanged();
            }
        }

        private double _amount;


        /// <summary>
        /// Inside this class only the load methods compute amount. Changing quantity, unitPrice or
        /// discountAmt does not update it until a price load runs again; AmountWithoutDiscount is
        /// the live value instead.
        /// </summary>
        public double amount
        {
            get { return _amount; }
            set
            {
                if (_amount == value)
                    return;

                _amount = value;
                OnPropertyChanged();
                OnPropertyChanged("amountFMT");
            }
        }

        public string amountFMT
        {
            get
            {
                // Formatted with Utility.GetFormatedNumber and not with unitPriceDecimals.
                return Utility.GetFormatedNumber(amount);
            }
            set
            {
                if (string.Equals(amountFMT, value, StringComparison.Ordinal))
                    return;

                OnPropertyChanged();
            }
        }

        public string AmountWithoutDiscount
        {
            get
            {
                // Computed on each read as unitPrice × quantity × convertFactor ÷
                // puomConvertRatio, with no discount applied. For example, unit price 10, quantity
                // 6, convertFactor 2 and ratio 4 give 30. A convertFactor of 0, its default before
                // a price load, gives 0.
                return Utility.GetFormatedNumber(unitPrice * quantity * convertFactor / puomConvertRatio);
            }
            set
            {
                if (string.Equals(AmountWithoutDiscount, value, StringComparison.Ordinal))
                    return;

                OnPropertyChanged();
            }
        }


        private bool _hasLot;


        public bool hasLot
        {
            get { return _hasLot; }
            set
            {
                if (_hasLot == value)
                    return;

                _hasLot = value;
                OnPropertyChanged();
            }
        }

        private bool _hasSerial;


        public bool hasSerial
        {
            get { return _hasSerial; }
            set
            {
                if (_hasSerial == value)
                    return;

                _hasSerial = value;
                OnPropertyChanged();
            }
        }

        private bool _manufacturing;


        public bool manufacturing
        {
            get { return _manufacturing; }
            set
            {
                if (_manufacturing == value)
                    return;

                _manufacturing = value;
                OnPropertyChanged();
            }
        }

        private double _convertFactor;


        /// <summary>
        /// Used by AmountWithoutDiscount and passed to HelperMethod.ChangeUOM during an OE price
        /// load, which then replaces it from the reply.
        /// </summary>
        public double convertFactor
        {
            get { return _convertFactor; }
            set
            {
                if (_convertFactor == value)
                    return;

                _convertFactor = value;
                OnPropertyChanged("AmountWithoutDiscount");
                OnPropertyChanged();
            }
        }

        private double _originalconvertFactor;


        public double originalconvertFactor
        {
            get { return _originalconvertFactor; }
            set
            {
                if (_originalconvertFactor == value)
                    return;

                _originalconvertFactor = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts as "-1"; LineNoAsInt parses this text on each read.
        /// </summary>
        string _lineNo = "-1";

        public string lineNo
        {
            get { return _lineNo; }
            set
            {
                if (string.Equals(_lineNo, value, StringComparison.Ordinal))
                    return;

                _lineNo = value;
                OnPropertyChanged("LineNoAsInt");
                OnPropertyChanged();
            }
        }

        public int LineNoAsInt
        {
            get
            {
                // int.TryParse leaves result at 0 on failure, so an empty, null or non-numeric
                // lineNo reads as 0, while the default "-1" reads as -1.
                int.TryParse(lineNo, out var result);
                return result;
            }
            // Stores nothing; lineNo stays the source, so assign lineNo to change the number.
            set
            {
                if (LineNoAsInt == value)
                    return;

                OnPropertyChanged();
            }
        }

        string _detailNo = "-1";

        public string detailNo
        {
            get { return _detailNo; }
            set
            {
                if (string.Equals(_detailNo, value, StringComparison.Ordinal))
                    return;

                _detailNo = value;
                OnPropertyChanged("DetailNoAsInt");
                OnPropertyChanged();
            }
        }

        public int DetailNoAsInt
        {
            get
            {
                // Parsed the same way as LineNoAsInt: text that fails to parse gives 0, and the
                // default "-1" gives -1.
                int.TryParse(detailNo, out var result);
                return result;
            }
        }

        string _ordUniq;

        public string ordUniq
        {
            get { return _ordUniq; }
            set
            {
                if (string.Equals(_ordUniq, value, StringComparison.Ordinal))
                    return;

                _ordUniq = value;
                OnPropertyChanged();
            }
        }

        private bool _editDiscount;


        public bool editDiscount
        {
            get { return _editDiscount; }
            set
            {
                if (_editDiscount == value)
                    return;

                _editDiscount = value;
                OnPropertyChanged();
            }
        }

        private bool _editUnitPrice;


        public bool editUnitPrice
        {
            get { return _editUnitPrice; }
            set
            {
                if (_editUnitPrice == value)
                    return;

                _editUnitPrice = value;
                OnPropertyChanged();
            }
        }

        private bool _override;


        public bool Override
        {
            get { return _override; }
            set
            {
                if (_override == value)
                    return;

                _override = value;
                OnPropertyChanged();
            }
        }

        private double _oriUnitPrice;


        /// <summary>
        /// Backed by _oriUnitPrice and kept apart from originUnitPrice; the two are copied
        /// separately and never synchronised here.
        /// </summary>
        public double ori_u_px
        {
            get { return _oriUnitPrice; }
            set
            {
                if (_oriUnitPrice == value)
                    return;

                _oriUnitPrice = value;
                OnPropertyChanged();
            }
        }

        string _comment = "";

        public string comment
        {
            get { return _comment; }
            set
            {
                if (string.Equals(_comment, value, StringComparison.Ordinal))
                    return;

                _comment = value;
                OnPropertyChanged("hasComment");
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True for any non-empty text, including whitespace only. The comment setter re-announces
        /// it.
        /// </summary>
        public bool hasComment { get { return !string.IsNullOrEmpty(comment); } }

        string _miscellcharge = "";

        public string miscellcharge
        {
            get { return _miscellcharge; }
            set
            {
                if (string.Equals(_miscellcharge, value, StringComparison.Ordinal))
                    return;

                _miscellcharge = value;
                OnPropertyChanged();
            }
        }

        string _itemType = "";

        public string itemType
        {
            get { return _itemType; }
            set
            {
                if (string.Equals(_itemType, value, StringComparison.Ordinal))
                    return;

                _itemType = value;
                // isShipAllToggle, the "N/A" quantity text, puomConvertRatio (only "1" looks up a
                // ratio) and AmountWithoutDiscount all read itemType, so each is re-announced.
                OnPropertyChanged("isShipAllToggle");
                OnPropertyChanged("quantityFMTStr");
                OnPropertyChanged("puomConvertRatio");
                OnPropertyChanged("AmountWithoutDiscount");
                OnPropertyChanged();
            }
        }

        private bool _priceListInstalled;

        public bool priceListInstalled
        {
            get { return _priceListInstalled; }
            set
            {
                if (_priceListInstalled == value)
                    return;

                _priceListInstalled = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Lots of the line as they were when editing began, keyed by item number, " _ " and location.
        /// </summary>
        public Dictionary<string, List<LotItem>> itemLotDictionaryEDITCopy = new Dictionary<string, List<LotItem>>();

        private List<UomItemInfo> _arUomList;


        /// <summary>
        /// loadOEPrice replaces this list with the reply's list instance, and the copy constructor
        /// builds new UomItemInfo entries.
        /// </summary>
        public List<UomItemInfo> arUomList
        {
            get { return _arUomList; }
            set
            {
                if (Equals(arUomList, value))
                    return;

                _arUomList = value;
                OnPropertyChanged();
            }
        }
        private List<string> _oeUomList;


        public List<string> oeUomList
        {
            get { return _oeUomList; }
            set
            {
                if (Equals(oeUomList, value))
                    return;

                _oeUomList = value;
                OnPropertyChanged();
            }
        }
        private List<UOM> _oeuomListConv;

        public List<UOM> oeuomListConv
        {
            get { return _oeuomListConv; }
            set
            {
                if (Equals(oeuomListConv, value))
                    return;

                _oeuomListConv = value;
                // puomConvertRatio searches this list, so assigning a new list re-announces the
                // ratio and the amount built from it.
                OnPropertyChanged("puomConvertRatio");
                OnPropertyChanged("AmountWithoutDiscount");
                OnPropertyChanged();
            }
        }

        private List<ItemTaxInfo> _taxes;


        /// <summary>
        /// Neither constructor assigns this list, so it stays null until a caller sets it.
        /// </summary>
        public List<ItemTaxInfo> Taxes
        {
            get { return _taxes; }
            set
            {
                if (Equals(Taxes, value))
                    return;

                _taxes = value;
                OnPropertyChanged();
            }
        }

        private List<string> _oeLocationList;

        public List<string> oeLocationList
        {
            get { return _oeLocationList; }
            set
            {
                if (Equals(oeLocationList, value))
                    return;

                _oeLocationList = value;
                OnPropertyChanged();
            }
        }

        private List<string> _serialNo;


        public List<string> serialNo
        {
            get { return _serialNo; }
            set
            {
                // The reference comparison means two different lists with the same serial numbers
                // still count as a change.
                if (Equals(serialNo, value))
                    return;

                _serialNo = value;
                OnPropertyChanged();
            }
        }

        private List<SerialItem> _originSerialInfo;

        public List<SerialItem> originSerialInfo
        {
            get { return _originSerialInfo; }
            set
            {
                if (Equals(originSerialInfo, value))
                    return;

                _originSerialInfo = value;
                OnPropertyChanged();
            }
        }

        private List<LotItem> _lotNo;

        public List<LotItem> lotNo
        {
            get { return _lotNo; }
            set
            {
                if (Equals(lotNo, value))
                    return;

                _lotNo = value;
                OnPropertyChanged();
            }
        }

        private List<LotItem> _originLotInfo;

        public List<LotItem> originLotInfo
        {
            get { return _originLotInfo; }
            set
            {
                if (Equals(originLotInfo, value))
                    return;

                _originLotInfo = value;
                OnPropertyChanged();
            }
        }

        private double _lotTotal;

        /// <summary>
        /// Only stored and copied here; it is not derived from lotNo.
        /// </summary>
        public double lotTotal
        {
            get { return _lotTotal; }
            set
            {
                if (_lotTotal == value)
                    return;

                _lotTotal = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A plain field, so changes raise no notification. The load methods use it instead of
        /// quantity for itemType "2" lines.
        /// </summary>
        public double subQuantity = 0.00;

        string _imagepath;

        public string imagepath
        {
            get { return _imagepath; }
            set
            {
                if (string.Equals(_imagepath, value, StringComparison.Ordinal))
                    return;

                _imagepath = value;
                OnPropertyChanged();
            }
        }

        string _imageUrl;

        public string imageUrl
        {
            get { return _imageUrl; }
            set
            {
                if (string.Equals(_imageUrl, value, StringComparison.Ordinal))
                    return;

                _imageUrl = value;
                // image_url and Getpath are both built from imageUrl, so they are re-announced
                // with it.
                OnPropertyChanged("image_url");
                OnPropertyChanged("Getpath");
                OnPropertyChanged();
            }
        }


        public Uri image_url
        {
            // A new Uri is built on each read. It throws on a null imageUrl and on text that is
            // not an absolute URI.
            get { return new Uri(imageUrl); }
            set
            {
                if (image_url == value)
                    return;

                OnPropertyChanged();
            }
        }

        private byte[] _signatureData;


        public byte[] SignatureData
        {
            get { return _signatureData; }
            set
            {
                // Compared by reference, so writing into the existing array raises nothing; assign
                // a new array to notify.
                if (Equals(SignatureData, value))
                    return;

                _signatureData = value;
                OnPropertyChanged();
            }
        }

        private bool _isNew;


        public bool isNew
        {
            get { return _isNew; }
            set
            {
                if (_isNew == value)
                    return;
                _isNew = value;
                OnPropertyChanged();
            }
        }

        private bool _isFromQR;


        public bool isFromQR
        {
            get { return _isFromQR; }
            set
            {
                if (_isFromQR == value)
                    return;

                _isFromQR = value;
                OnPropertyChanged();
            }
        }

        private bool _allowNegative;


        public bool AllowNegative
        {
            get { return _allowNegative; }
            set
            {
                if (_allowNegative == value)
                    return;

                _allowNegative = value;
                OnPropertyChanged();
            }
        }

        private bool _allowNegativeExists;


        public bool AllowNegativeExists
        {
            get { return _allowNegativeExists; }
            set
            {
                if (_allowNegativeExists == value)
                    return;

                _allowNegativeExists = value;
                OnPropertyChanged();
            }
        }

        private bool _isPriced;

        public bool isPriced
        {
            get { return _isPriced; }
            set
            {
                if (_isPriced == value)
                    return;

                _isPriced = value;
                OnPropertyChanged();
            }
        }

        private bool _isCompleted;

        /// <summary>
        /// Evaluated once per instance from static Sale, Utility and WS values at construction, so
        /// later changes to that state do not update it. It is true only when WS.OEORDCOM holds and
        /// one of three cases matches: current type -1 with the order stage next; the order stage
        /// while editing; or type 3 with the inquiry order stage next and no edit.
        /// </summary>
        private bool _canCommit = ((Sale.currentDocType == -1 && Utility.nextPostDocType == Utility.SALE_STAGE_ORDER) ||
            (Sale.currentDocType == Utility.SALE_STAGE_ORDER && Sale.isEdit) ||
            (Sale.currentDocType == 3 && Utility.nextPostDocType == Utility.INQ_STAGE_ORDER && !Sale.isEdit))
            && WS.OEORDCOM;
        public bool isCompleted
        {
            get { return _isCompleted; }
            set
            {
                if (_isCompleted == value)
                    return;

                _isCompleted = value;
                OnPropertyChanged();
            }
        }

        string _originLinePriceList;

        public string originLinePriceList
        {
            get { return _originLinePriceList; }
            set
            {
                if (string.Equals(_originLinePriceList, value, StringComparison.Ordinal))
                    return;

                _originLinePriceList = value;
                OnPropertyChanged();
            }
        }

        string _linePriceList;

        public string LinePriceList
        {
            get { return _linePriceList; }
            set
            {
                if (string.Equals(_linePriceList, value, StringComparison.Ordinal))
                    return;

                _linePriceList = value;
                OnPropertyChanged();
            }
        }

        private bool _useQuotationPrice;


        public bool useQuotationPrice
        {
            get { return _useQuotationPrice; }
            set
            {
                if (_useQuotationPrice == value)
                    return;

                _useQuotationPrice = value;
                OnPropertyChanged();
            }
        }


        private double _minQtyForPromotion;


        public double MinQtyForPromotion
        {
            get { return _minQtyForPromotion; }
            set
            {
                if (_minQtyForPromotion == value)
                    return;

                _minQtyForPromotion = value;
                OnPropertyChanged();
            }
        }

        private Promotion _usedPromotion;

        public Promotion UsedPromotion
        {
            get { return _usedPromotion; }
            set
            {
                // Compared with Equals, so an equal promotion raises nothing. Setting or clearing
                // the promotion re-announces UsedPromotionExists.
                if (Equals(_usedPromotion, value))
                    return;

                _usedPromotion = value;
                OnPropertyChanged("UsedPromotionExists");
                OnPropertyChanged();
            }
        }
        private bool _isStockItem = true;

        public bool IsStockItem
        {
            get { return _isStockItem; }
            set
            {
                if (_isStockItem == value)
                    return;

                _isStockItem = value;
                OnPropertyChanged();
            }
        }

        private bool _isKittingItem;

        public bool IsKittingItem
        {
            get { return _isKittingItem; }
            set
            {
                if (_isKittingItem == value)
                    return;

                _isKittingItem = value;
                OnPropertyChanged();
            }
        }

        private string _kittingNo;

        public string KittingNo
        {
            get { return _kittingNo; }
            set
            {
                if (string.Equals(_kittingNo, value, StringComparison.Ordinal))
                    return;

                _kittingNo = value;
                OnPropertyChanged();
            }
        }

        private string _defaultKittingNo;

        public string DefaultKittingNo
        {
            get { return _defaultKittingNo; }
            set
            {
                if (string.Equals(_defaultKittingNo, value, StringComparison.Ordinal))
                    return;

                _defaultKittingNo = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// The default is read from Sale.expectedShipDate when the object is created; the copy
        /// constructor then overwrites it with the source line's date.
        /// </summary>
        private DateTime _lineExpectedShipDate = Sale.expectedShipDate;

        public DateTime lineExpectedShipDate
        {
            get
            {
                return _lineExpectedShipDate;
            }
            set
            {
                if (DateTime.Equals(_lineExpectedShipDate, value))
                    return;

                _lineExpectedShipDate = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The default is read from Sale.shipVia at creation, and the copy constructor replaces it
        /// with the source line's value.
        /// </summary>
        private string _lineShipVia = Sale.shipVia;

        public string lineShipVia
        {
            get { return _lineShipVia; }
            set
            {
                if (string.Equals(_lineShipVia, value, StringComparison.Ordinal))
                    return;

                _lineShipVia = value;
                OnPropertyChanged();
            }
        }
        private int _indexForMiscPos;

        public int indexForMiscPos
        {
            get { return _indexForMiscPos; }
            set
            {
                if (_indexForMiscPos == value)
                    return;

                _indexForMiscPos = value;
                OnPropertyChanged();
            }
        }
        private bool _lineDisAmtOver;

        public bool lineDisAmtOver
        {
            get { return _lineDisAmtOver; }
            set
            {
                if (_lineDisAmtOver == value)
                    return;

                _lineDisAmtOver = value;
                OnPropertyChanged();
            }
        }

        private double _pricelistDisper;
        public double pricelistDisper
        {
            get { return _pricelistDisper; }
            set
            {
                if (_pricelistDisper == value)
                    return;

                _pricelistDisper = value;
                OnPropertyChanged();
            }
        }

        private bool isMenuItemEnabled = true;
        public bool IsMenuItemEnabled
        {
            get { return isMenuItemEnabled; }
            set
            {
                if (isMenuItemEnabled == value)
                    return;

                isMenuItemEnabled = value;
                OnPropertyChanged();
                // MenuItemCommand is set by both constructors, so bound menu items re-query it
                // here.
                MenuItemCommand.ChangeCanExecute();
            }
        }
        /// <summary>
        /// The private setter leaves assignment to the constructors. Each constructor builds a
        /// command whose action does nothing and whose CanExecute reads IsMenuItemEnabled.
        /// </summary>
        private Command _menuItemCommand;
        public Command MenuItemCommand
        {
            get { return _menuItemCommand; }
            private set
            {
                if (Equals(_menuItemCommand, value))
                    return;

                _menuItemCommand = value;
                OnPropertyChanged();
            }
        }

        #region Local POS variable

        private Color posOrderItemColor;

        public Color PosOrderItemColor
        {
            get { return posOrderItemColor; }
            set
            {
                if (posOrderItemColor == value)
                    return;

                posOrderItemColor = value;
                OnPropertyChanged();
            }
        }
        private bool standardPosUnitPricewithTaxStatus = false;
        /// <summary>
        /// Starts at -1 until a price load or the copy constructor sets it.
        /// </summary>
        double basePrice = -1;
        private bool standardPosUnitPrice = true;
        private bool syvoBexPosBasePriceCus = false;

        public bool StandardPosUnitPrice
        {
            get { return standardPosUnitPrice; }
            set
            {
                if (standardPosUnitPrice == value)
                    return;

                standardPosUnitPrice = value;
                OnPropertyChanged();
            }
        }

        public bool StandardPosUnitPricewithTaxStatus
        {
            get { return standardPosUnitPricewithTaxStatus; }
            set
            {
                if (standardPosUnitPricewithTaxStatus == value)
                    return;

                standardPosUnitPricewithTaxStatus = value;
                OnPropertyChanged();
            }
        }

        public bool SYVOBEXPosBasePriceCus
        {
            get { return syvoBexPosBasePriceCus; }
            set
            {
                if (syvoBexPosBasePriceCus == value)
                    return;

                syvoBexPosBasePriceCus = value;
                OnPropertyChanged();
            }
        }

        #endregion


        string _taxStatus = "";

        public string taxStatus
        {
            get { return _taxStatus; }
            set
            {
                if (string.Equals(_taxStatus, value, StringComparison.Ordinal))
                    return;

                _taxStatus = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// loadARPrice sets this to the new unit price only when the unit price is not user-edited,
        /// and loadDefaultPriceListBP takes it from the reply. The setter re-announces
        /// dPLbasePriceFMT.
        /// </summary>
        public double BasePrice
        {
            get
            {
                return basePrice;
            }
            set
            {
                if (this.basePrice == value)
                    return;

                basePrice = value;
                OnPropertyChanged("dPLbasePriceFMT");
                OnPropertyChanged();
            }
        }






        double _dPLbasePrice = 0;

        public double dPLbasePrice
        {
            get { return _dPLbasePrice; }
            set
            {
                if (_dPLbasePrice == value)
                    return;

                _dPLbasePrice = value;
                OnPropertyChanged("dPLbasePriceFMT");
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts empty; loadDefaultPriceListBP fills it from the reply's dPLUOM, or from its puom
        /// when that is empty.
        /// </summary>
        string _dPLUOM = string.Empty;


        public string dPLUOM
        {
            get { return _dPLUOM; }
            set
            {
                if (string.Equals(_dPLUOM, value, StringComparison.Ordinal))
                    return;

                _dPLUOM = value;
                OnPropertyChanged("dPLbasePriceFMT");
                OnPropertyChanged();
            }
        }

        public string dPLbasePriceFMT
        {
            // Joins dPLbasePrice, formatted with unitPriceDecimals, a slash and dPLUOM. Before
            // loadDefaultPriceListBP runs, the text ends with a bare slash.
            get { return $"{Utility.GetFormattedNumber(dPLbasePrice, unitPriceDecimals)}/{dPLUOM}"; }
            set
            {
                if (string.Equals(dPLbasePriceFMT, value, StringComparison.Ordinal))
                    return;

                OnPropertyChanged();
            }
        }

        private double _origQty;
        public double OrigQty
        {
            get { return _origQty; }
            set
            {
                if (_origQty == value)
                    return;

                _origQty = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts every list except Taxes as empty, so readers can enumerate them at once. It also
        /// creates MenuItemCommand, whose action does nothing and whose CanExecute follows
        /// IsMenuItemEnabled.
        /// </summary>
        public SaleItem() : base()
        {
            arUomList = new List<UomItemInfo>();
            oeUomList = new List<string>();
            oeLocationList = new List<string>();
            serialNo = new List<string>();
            originSerialInfo = new List<SerialItem>();
            lotNo = new List<LotItem>();
            originLotInfo = new List<LotItem>();
            oeuomListConv = new List<UOM>();
            MenuItemCommand = new Command(() => { }, () => IsMenuItemEnabled);
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so it sets the lists and
        /// MenuItemCommand itself. Scalars and strings are copied through the setters, and
        /// UsedPromotion is shared by reference. Members it does not assign, such as Taxes,
        /// SignatureData, isPriced and IsMenuItemEnabled, keep their field initialisers. CanCommit
        /// is evaluated afresh against the current static state.
        /// </summary>
        public SaleItem(SaleItem item)
        {
            itemNo = item.itemNo;
            description = item.description;
            location = item.location;
            originallocation = item.originallocation;
            uom = item.uom;
            outStandingUom = item.outStandingUom;
            puom = item.puom;
            quantity = item.quantity;
            outStandingQty = item.outStandingQty;
            discount = item.discount;
            discountAmt = item.discountAmt;
            disAmt = item.disAmt;
            disper = item.disper;
            originUnitPrice = item.originUnitPrice;
            unitPrice = item.unitPrice;
            amount = item.amount;
            hasLot = item.hasLot;
            hasSerial = item.hasSerial;
            manufacturing = item.manufacturing;
            convertFactor = item.convertFactor;
            originalconvertFactor = item.originalconvertFactor;
            lineNo = item.lineNo;
            detailNo = item.detailNo;
            ordUniq = item.ordUniq;
            editDiscount = item.editDiscount;
            editUnitPrice = item.editUnitPrice;
            Override = item.Override;
            ori_u_px = item.ori_u_px;
            comment = item.comment;
            miscellcharge = item.miscellcharge;


            originLinePriceList = item.originLinePriceList;
            LinePriceList = item.LinePriceList;
            itemType = item.itemType;
            isNew = item.isNew;
            AllowNegative = item.AllowNegative;
            priceListInstalled = item.priceListInstalled;

            // Lists whose element types have a copy constructor are copied entry by entry, so
            // edits to the copy's entries don't reach the source. String lists only need a new
            // list, and a null source list becomes an empty one.
            if (item.arUomList != null)
            {
                arUomList = item.arUomList.Select(x => new UomItemInfo(x)).ToList();
            }
            else
            {
                arUomList = new List<UomItemInfo>();
            }
            if (item.oeUomList != null)
            {
                oeUomList = item.oeUomList.ToList();
            }
            else
            {
                oeUomList = new List<string>();
            }
            if (item.oeuomListConv != null)
            {
                oeuomListConv = item.oeuomListConv.Select(x => new UOM(x)).ToList();
            }
            else
            {
                oeuomListConv = new List<UOM>();
            }
            if (item.oeLocationList != null)
            {
                oeLocationList = item.oeLocationList.ToList();
            }
            else
            {
                oeLocationList = new List<string>();
            }
            if (item.serialNo != null)
            {
                serialNo = item.serialNo.ToList();
            }
            else
            {
                serialNo = new List<string>();
            }
            if (item.originSerialInfo != null)
            {
                originSerialInfo = item.originSerialInfo.Select(x => new SerialItem(x)).ToList();
            }
            else
            {
                originSerialInfo = new List<SerialItem>();
            }
            if (item.lotNo != null)
            {
                lotNo = item.lotNo.Select(x => new LotItem(x)).ToList();
            }
            else
            {
                lotNo = new List<LotItem>();
            }
            if (item.originLotInfo != null)
            {
                originLotInfo = item.originLotInfo.Select(x => new LotItem(x)).ToList();
            }
            else
            {
                originLotInfo = new List<LotItem>();
            }

            lotTotal = item.lotTotal;
            subQuantity = item.subQuantity;


            imageUrl = item.imageUrl;
            isFromQR = item.isFromQR;
            unitPriceDecimals = item.unitPriceDecimals;
            isCompleted = item.isCompleted;

            MinQtyForPromotion = item.quantity;
            UsedPromotion = item.UsedPromotion;
            UsedPromotionExists = item.UsedPromotionExists;
            IsKittingItem = item.IsKittingItem;
            KittingNo = item.KittingNo;
            IsStockItem = item.IsStockItem;
            qtyShpToDt = item.qtyShpToDt;
            lineExpectedShipDate = item.lineExpectedShipDate;
            lineShipVia = item.lineShipVia;
            quantityCommit = item.quantityCommit;
            originalquantityCommit = item.originalquantityCommit;
            pricelistDisper = item.pricelistDisper;
            BasePrice = item.basePrice;
            StandardPosUnitPrice = item.standardPosUnitPrice;
            standardPosUnitPricewithTaxStatus = item.standardPosUnitPricewithTaxStatus;
            SYVOBEXPosBasePriceCus = item.syvoBexPosBasePriceCus;
            taxStatus = item.taxStatus;
            dPLbasePrice = item.dPLbasePrice;
            dPLUOM = item.dPLUOM;
            OrigQty = item.OrigQty;
            // The copy gets its own command bound to its own IsMenuItemEnabled, which starts true
            // from its initialiser.
            MenuItemCommand = new Command(() => { }, () => IsMenuItemEnabled);
            ShipAll = item.ShipAll;
        }

        public string Getpath
        {
            get
            {
                // Offline, the raw imageUrl is returned. Online, the text goes through Uri, which
                // throws on null or non-absolute text.
                return (GetofflineOrOnlineData.getoffline() ? this.imageUrl : new Uri(this.imageUrl).ToString());
            }
            set
            {
                if (string.Equals(Getpath, value, StringComparison.Ordinal))
                    return;

                OnPropertyChanged();
            }
        }


        public bool CanCommit
        {
            get
            {
                // Returns the value evaluated at construction unless a caller has assigned a
                // different one since.
                return _canCommit;
            }
            set
            {
                if (_canCommit == value)
                    return;

                _canCommit = value;
                OnPropertyChanged();
            }
        }

        public double puomConvertRatio
        {
            get
            {
                // Only itemType "1" lines look up the oeuomListConv entry whose unit equals puom.
                // A null list, no matching entry or any other item type gives 1. For example, with
                // puom "BOX" and a "BOX" entry whose convertRate is 12, the ratio is 12.
                return itemType == "1" ? oeuomListConv?.Where(x => x.unit == puom).FirstOrDefault()?.convertRate ?? 1 : 1;
            }
        }

        /// <summary>
        /// AR types go to loadARPrice, and OE or quote types go to loadOEPrice. Any other type does
        /// nothing and still returns true. Exceptions from the web calls reach the caller, so true
        /// only means that nothing threw.
        /// </summary>
        public async Task<bool> LoadPrice(int type, Customer customer, bool isPromotion = false)
        {
            try
            {
                if (type == Utility.SALE_TYPE_AR)
                {
                    await loadARPrice(customer);
                }
                else if (type == Utility.SALE_TYPE_OE || type == Utility.SALE_TYPE_QUOTE)
                {
                    // For a promotion, the selected customer's currency and LinePriceList are
                    // passed as they are. Otherwise a blank LinePriceList becomes null, and
                    // loadOEPrice skips its empty-puom check when given null.
                    if(isPromotion)
                        await loadOEPrice(customer, Utility.selectedCustomer.currency,LinePriceList);
                    else
                        await loadOEPrice(customer, null, string.IsNullOrWhiteSpace(LinePriceList) ? null : LinePriceList);

                }
                return true;
            }
            catch
            {
                throw;
            }
        }

        private async Task loadARPrice(Customer cust)
        {
            try
            {
                // Prices with the customer's own price list and currency, at the line's current
                // uom and quantity.
                PricingInfo pricingInfo = await WS.GetPricingInfo(cust.customerId, itemNo, cust.currency, uom, cust.getPriceList(), quantity, WS.currentCompanyName);

                // An empty puom in the reply while a line price list is set raises the invalid
                // customer currency or promotion message. With LinePriceList null, an empty puom
                // is accepted.
                if (string.IsNullOrEmpty(pricingInfo.puom) && LinePriceList != null)
                {
                    throw new Exception(StringResources.err_invalid_customer_cur_promotion);
                }

                // A user-edited unit price is kept. Otherwise unitPrice and BasePrice both take
                // the reply's price, so BasePrice follows each loaded AR price.
                if (!editUnitPrice)
                {
                    unitPrice = (double)pricingInfo.unitPrice;
                    BasePrice = unitPrice;
                }
                // The reply's decimals are applied even when an edited unit price is kept.
                unitPriceDecimals = pricingInfo.unitPriceDecimals;
                // For example, a unit price of 5, quantity 4 and discountAmt "2" give 18.
                // Double.Parse throws when discountAmt is not a number.
                amount = unitPrice * quantity - Double.Parse(discountAmt);
            }
            catch
            {
                throw;
            }
        }

        public async Task loadOEPrice(Customer customer, string specificCurrency = null, string specificPriceList = null)
        {
            try
            {
                // itemType "2" lines skip the web call; amount comes from the current unitPrice
                // and subQuantity less the discount, e.g. 8 × 3 − "4" = 20.
                if (itemType.Equals("2"))
                {
                    amount = unitPrice * subQuantity - Double.Parse(discountAmt);
                    return;
                }

                // Prices at the line's uom, quantity and location, with specificPriceList passed
                // through as given.
                OEPriceInfo priceInfo = await WS.GetOEPXInfo(customer.customerId, customer.currency, itemNo, uom, specificPriceList, quantity, location, WS.currentCompanyName, WS.currentDBID);

                // The empty-puom check runs only when a specific price list was supplied.
                if (string.IsNullOrEmpty(priceInfo.puom) && specificPriceList != null)
                {
                    throw new Exception(StringResources.err_invalid_customer_cur_promotion);
                }

                unitPriceDecimals = priceInfo.priceDecimals;
                // ChangeUOM receives priceInfo by ref and may rewrite it. When it returns true,
                // the line adopts the reply's uom and convertFactor before the rest is read from
                // priceInfo.
                if (HelperMethod.ChangeUOM(ref priceInfo, puom, uom, convertFactor))
                {
                    uom = priceInfo.uom;
                    convertFactor = priceInfo.convertFactor;
                }

                // These assignments run whatever ChangeUOM returned, so puom, convertFactor,
                // unitPrice and amount always follow the reply. Unlike loadARPrice, this
                // overwrites an edited unit price, and amount is the reply's amount minus
                // discountAmt.
                puom = priceInfo.puom;
                convertFactor = priceInfo.convertFactor;
                unitPrice = priceInfo.unitPrice;
                amount = priceInfo.amount - Double.Parse(discountAmt);
                isPriced = priceInfo.pricing;

                // The reply's list instance replaces arUomList, which raises a notification when
                // it is a different list.
                arUomList = priceInfo.arUomList;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Fills only BasePrice, dPLbasePrice and dPLUOM, leaving unitPrice, uom and amount
        /// unchanged. The exception is itemType "2", which recomputes amount from subQuantity and
        /// returns without a web call.
        /// </summary>
        public async Task loadDefaultPriceListBP(Customer customer, string specificPriceList = null)
        {
            if (itemType.Equals("2"))
            {
                amount = unitPrice * subQuantity - Double.Parse(discountAmt);
                return;
            }
            OEPriceInfo priceInfo = new OEPriceInfo();
            // A blank specificPriceList falls back to customer.getPriceList(). The empty-puom
            // check below still depends on specificPriceList being non-null, so a whitespace-only
            // value also triggers it.
            string customerPriceList = string.IsNullOrWhiteSpace(specificPriceList) ? customer.getPriceList() : specificPriceList;
            try
            {
                priceInfo = await WS.GetOEPXInfo(customer.customerId, customer.currency, itemNo, uom, customerPriceList, quantity, location, WS.currentCompanyName, WS.currentDBID);

                if (string.IsNullOrEmpty(priceInfo.puom) && specificPriceList != null)
                {
                    throw new Exception(StringResources.err_invalid_customer_cur_promotion);
                }
            }
            catch
            {
                throw;
            }

            // Reached only when the call and the check both succeed, because any exception is
            // rethrown before these assignments.
            BasePrice = priceInfo.basePrice;
            dPLbasePrice = priceInfo.dPLbasePrice;
            // An empty dPLUOM in the reply falls back to the reply's puom, so dPLbasePriceFMT
            // still shows a unit after the slash.
            if (!string.IsNullOrEmpty(priceInfo.dPLUOM))
            {
                dPLUOM = priceInfo.dPLUOM;
            }
            else
            {
                dPLUOM = priceInfo.puom;
            }

        }
    }
}
