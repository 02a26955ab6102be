using System;
using System.Collections.Generic;
using System.Linq;

namespace SalesAnywhere
{
    /// <summary>
    /// Parses a GS1 element string (AI followed by data, repeated) into GTIN, batch, expiry, serial
    /// and quantity. Construct with the data, then call Parse().
    /// </summary>
    public class GS1
    {
		/// <summary>
		/// Sentinel meaning no AI 17 was found; Expiry keeps this value.
		/// </summary>
		public static DateTime NoExpiry = DateTime.MinValue;

		#region private fields and consts

		/// <summary>
		/// Only these AIs, plus "91", have their data stored; every other AI in searchTable is
		/// consumed and discarded.
		/// </summary>
		private const string aiGTIN = "01";
		private const string aiBatch = "10";
		private const string aiExpiry = "17";
		private const string aiSerial = "21";
		private const string aiQuantity = "30";

		/// <summary>
		/// Index of the group separator ending the current variable-length field, or -1. dataCode
		/// sets it and parseCode consumes and resets it, so those two calls must stay paired.
		/// </summary>
		int GS = -1;

        // parsed values
		string gtin = String.Empty;
		string batch = String.Empty;
		string serial = String.Empty;
		DateTime expiry = NoExpiry;
		/// <summary>
		/// Stays 0 when the code has no AI 30.
		/// </summary>
		int quantity;

        // status
		bool parseError;

        // original data
        string originalData;
        #endregion

        #region public props
        public string GTIN
		{
			get { return this.gtin; }
		}

		public string Batch
		{
			get { return this.batch; }
		}

		public string Serial
		{
			get { return this.serial; }
		}

		public DateTime Expiry
		{
			get { return this.expiry; }
		}

		public int Quantity
		{
			get { return this.quantity; }
		}
		#endregion

		#region constructors
		public GS1(string data)
        {
            // No parsing happens here; Parse() must be called before reading the properties.
            this.originalData = data;
        }
		#endregion

		#region AI Library
		// The GS1AIInfo record type for ai search table
		class GS1AIInfo
        {
            public string AI;
            /// <summary>
            /// Exact data length for fixed entries; maximum data length for variable entries.
            /// </summary>
            public int length;
            /// <summary>
            /// Variable entries may end early at a group separator or at the end of the code.
            /// </summary>
            public bool variable;
            public string type;
            public bool fix;

            public GS1AIInfo(string AI, string type, int length, bool variable, bool fix)
            {
                this.AI = AI;
                this.length = length;
                this.variable = variable;
                this.type = type;
                this.fix = fix;
            }
        }

        // searchTable holds all the source information about the AIs
        static Dictionary<string, GS1AIInfo> searchTable =
            new Dictionary<string, GS1AIInfo> {
            { "00", new GS1AIInfo("00", "string", 18, true, false) },    // Serial shipping container code
            { "01", new GS1AIInfo("01", "string", 14, false, false) },   // Global Trade Item Number (GTIN)
            { "02", new GS1AIInfo("02", "string", 14, false, false) },   // GTIN of trade items contained in a logistic unit
            { "10", new GS1AIInfo("10", "string", 20, true, false) },    // Batch or lot number
            { "11", new GS1AIInfo("11", "date", 6, false, false) },      // Production date (YYMMDD)
            { "12", new GS1AIInfo("12", "date", 6, false, false) },      // Due date (YYMMDD)
            { "13", new GS1AIInfo("13", "date", 6, false, false) },      // Packaging date (YYMMDD)
            { "15", new GS1AIInfo("15", "date", 6, false, false) },      // Sell by date - (YYMMDD)
            { "16", new GS1AIInfo("16", "date", 6, false, false) },      // Expiry date (YYMMDD)
            { "17", new GS1AIInfo("17", "date", 6, false, false) },      // Expiry date (YYMMDD)
            { "20", new GS1AIInfo("20", "string", 2, false, false) },    // Internal product variant
            { "21", new GS1AIInfo("21", "string", 20, true, false) },    // Serial number
            { "240", new GS1AIInfo("240", "string", 30, true, false) },  // Additional product identification
            { "241", new GS1AIInfo("241", "string", 30, true, false) },  // Customer part number
            { "242", new GS1AIInfo("242", "string", 6, true, false) },   // Made-to-Order variation number
            { "243", new GS1AIInfo("243", "string", 20, true, false) },  // Packaging component number
            { "250", new GS1AIInfo("250", "string", 30, true, false) },  // Secondary serial number
            { "251", new GS1AIInfo("251", "string", 30, true, false) },  // Reference to source entity
            { "254", new GS1AIInfo("254", "string", 20, true, false) },  // GLN extension component
            { "30", new GS1AIInfo("30", "string", 8, true, false) },     // Quantity
            { "310", new GS1AIInfo("310", "string", 6, false, true) },   // Net weight in kilograms
            { "311", new GS1AIInfo("311", "string", 6, false, true) },   // Length or first dimension in metres
            { "312", new GS1AIInfo("312", "string", 6, false, true) },   // Width or diameter in metres
            { "313", new GS1AIInfo("313", "string", 6, false, true) },   // Depth, thickness, height or second dimension in metres
            { "314", new GS1AIInfo("314", "string", 6, false, true) },   // Area in square metres
            { "315", new GS1AIInfo("315", "string", 6, false, true) },   // Net volume in litres
            { "316", new GS1AIInfo("316", "string", 6, false, true) },   // Net volume in cubic metres
            { "320", new GS1AIInfo("320", "string", 6, false, true) },   // Net weight in pounds
            { "321", new GS1AIInfo("321", "string", 6, false, true) },   // Length or first dimension in inches
            { "322", new GS1AIInfo("322", "string", 6, false, true) },   // Length or first dimension in feet
            { "323", new GS1AIInfo("323", "string", 6, false, true) },   // Length or first dimension in yards
            { "324", new GS1AIInfo("324", "string", 6, false, true) },   // Width or diameter in inches
            { "325", new GS1AIInfo("325", "string", 6, false, true) },   // Width or diameter in feet
            { "326", new GS1AIInfo("326", "string", 6, false, true) },   // Width or diameter in yards
            { "327", new GS1AIInfo("327", "string", 6, false, true) },   // Depth, thickness, height or second dimension in inches
            { "328", new GS1AIInfo("328", "string", 6, false, true) },   // Depth, thickness, height or second dimension in feet
            { "329", new GS1AIInfo("329", "string", 6, false, true) },   // Depth, thickness, height or second dimension in yards
            { "330", new GS1AIInfo("330", "string", 6, false, true) },   // Gross weight in kilograms
            { "331", new GS1AIInfo("331", "string", 6, false, true) },   // Length or first dimension in metres, logistic
            { "332", new GS1AIInfo("332", "string", 6, false, true) },   // Width or diameter in metres, logistic
            { "333", new GS1AIInfo("333", "string", 6, false, true) },   // Depth, thickness, height or second dimension in metres, logistic
            { "334", new GS1AIInfo("334", "string", 6, false, true) },   // Area in square metres, logistic
            { "335", new GS1AIInfo("335", "string", 6, false, true) },   // Volume in litres, logistic
            { "336", new GS1AIInfo("336", "string", 6, false, true) },   // Volume in cubic metres, logistic
            { "340", new GS1AIInfo("340", "string", 6, false, true) },   // Gross weight in pounds
            { "341", new GS1AIInfo("341", "string", 6, false, true) },   // Length or first dimension in inches, logistic
            { "342", new GS1AIInfo("342", "string", 6, false, true) },   // Length or first dimension in feet, logistic
            { "343", new GS1AIInfo("343", "string", 6, false, true) },   // Length or first dimension in yards, logistic
            { "344", new GS1AIInfo("344", "string", 6, false, true) },   // Width or diameter in inches, logistic
            { "345", new GS1AIInfo("345", "string", 6, false, true) },   // Width or diameter in feet, logistic
            { "346", new GS1AIInfo("346", "string", 6, false, true) },   // Width or diameter in yards, logistic
            { "347", new GS1AIInfo("347", "string", 6, false, true) },   // Depth, thickness, height or second dimension in inches, logistic
            { "348", new GS1AIInfo("348", "string", 6, false, true) },   // Depth, thickness, height or second dimension in feet, logistic
            { "349", new GS1AIInfo("349", "string", 6, false, true) },   // Depth, thickness, height or second dimension in yards, logistic
            { "350", new GS1AIInfo("350", "string", 6, false, true) },   // Area in square inches
            { "351", new GS1AIInfo("351", "string", 6, false, true) },   // Area in square feet
            { "352", new GS1AIInfo("352", "string", 6, false, true) },   // Area in square yards
            { "353", new GS1AIInfo("353", "string", 6, false, true) },   // Area in square inches, logistic
            { "354", new GS1AIInfo("354", "string", 6, false, true) },   // Area in square feet, logistic
            { "355", new GS1AIInfo("355", "string", 6, false, true) },   // Area in square yards, logistic
            { "356", new GS1AIInfo("356", "string", 6, false, true) },   // Net weight in troy ounces
            { "357", new GS1AIInfo("357", "string", 6, false, true) },   // Net weight (or volume) in ounces
            { "360", new GS1AIInfo("360", "string", 6, false, true) },   // Net volume in quarts
            { "361", new GS1AIInfo("361", "string", 6, false, true) },   // Net volume in gallons
            { "362", new GS1AIInfo("362", "string", 6, false, true) },   // Gross volume in quarts, logistic
            { "363", new GS1AIInfo("363", "string", 6, false, true) },   // Gross volume in gallons, logistic
            { "364", new GS1AIInfo("364", "string", 6, false, true) },   // Net volume in cubic inches
            { "365", new GS1AIInfo("365", "string", 6, false, true) },   // Net volume in cubic feet
            { "366", new GS1AIInfo("366", "string", 6, false, true) },   // Net volume in cubic yards
            { "367", new GS1AIInfo("367", "string", 6, false, true) },   // Gross volume in cubic inches, logistic
            { "368", new GS1AIInfo("368", "string", 6, false, true) },   // Gross volume in cubic feet, logistic
            { "369", new GS1AIInfo("369", "string", 6, false, true) },   // Gross volume in cubic yards, logistic
            { "337", new GS1AIInfo("337", "string", 6, false, true) },   // Kilograms per square metres
            { "37", new GS1AIInfo("37", "string", 8, true, false) },     // Count of trade items contained in a logistic unit
            { "390", new GS1AIInfo("390", "string", 15, true, true) },   // Amount payable - single monetary area
            { "391", new GS1AIInfo("391", "string", 15, true, true) },   // Amount payable - with ISO currency code
            { "392", new GS1AIInfo("392", "string", 15, true, true) },   // Amount payable for a variable measure product - single monetary area
            { "393", new GS1AIInfo("393", "string", 15, true, true) },   // Amount payable for a variable measure product - with ISO currency code
            { "394", new GS1AIInfo("394", "string", 4, false, true) },   // Percentage discountof a coupon
            { "402", new GS1AIInfo("402", "string", 17, false, false) }, // Global Shipment Identification Number (GSIN)
            { "403", new GS1AIInfo("403", "string", 30, true, false) },  // Routing code
            { "410", new GS1AIInfo("410", "string", 13, false, false) }, // Ship to - deliver to - Global Location Number
            { "411", new GS1AIInfo("411", "string", 13, false, false) }, // Bill to - invoice to - Global Location Number
            { "412", new GS1AIInfo("412", "string", 13, false, false) }, // Purchased from - Global Location Number
            { "413", new GS1AIInfo("413", "string", 13, false, false) }, // Ship for - deliver for - forward to - Global Location Number
            { "414", new GS1AIInfo("414", "string", 13, false, false) }, // Identification of a physical location - Global Location Number
            { "415", new GS1AIInfo("415", "string", 13, false, false) }, // Billing party - Global Location Number
            { "416", new GS1AIInfo("416", "string", 13, false, false) }, // Production or service location - Global Location Number
            { "420", new GS1AIInfo("420", "string", 20, false, false) }, // Ship to - deliver to - postal code within a single postal authority
            { "421", new GS1AIInfo("421", "string", 12, false, false) }, // Ship to - deliver to - postal code with three-digit ISO country code
            { "422", new GS1AIInfo("422", "string", 3, false, false) },  // Country of origin of a trade item - three-digit ISO country code
            { "423", new GS1AIInfo("423", "string", 15, false, false) }, // Country of initial process of a trade item - list of three-digit ISO country codes
            { "424", new GS1AIInfo("424", "string", 3, false, false) },  // Country of processing - three-digit ISO country code
            { "425", new GS1AIInfo("425", "string", 15, false, false) }, // Country of disassembly - list of three-digit ISO country codes
            { "426", new GS1AIInfo("426", "string", 3, false, false) },  // Country covering full process chain - three-digit ISO country code
            { "427", new GS1AIInfo("427", "string", 3, true, false) },   // ISO country code - 3-digit country code
            { "7001", new GS1AIInfo("7001", "string", 13, false, false) },  // NATO stock number (NSN)
            { "7002", new GS1AIInfo("7002", "string", 30, true, false) },   // UN/ECE meat carcasses and cuts classification
            { "7003", new GS1AIInfo("7003", "string", 10, false, false) },  // Expiry time (format is YYMMDDHHMM)
            { "7004", new GS1AIInfo("7004", "string", 4, true, false) },    // Active potency
            { "7005", new GS1AIInfo("7005", "string", 12, true, false) },   // Catch area
            { "7006", new GS1AIInfo("7006", "string", 6, false, false) },   // First freeze date (format YYMMDD)
            { "7007", new GS1AIInfo("7007", "string", 12, false, false) },  // Harvest date
            { "7008", new GS1AIInfo("7008", "string", 3, true, false) },    // Species for fishery purposes
            { "7009", new GS1AIInfo("7009", "string", 10, true, false) },   // Fishing gear type
            { "7010", new GS1AIInfo("7010", "string", 2, true, false) },    // Production method
            { "7020", new GS1AIInfo("7020", "string", 20, true, false) },   // Refurbishment lot ID
            { "7021", new GS1AIInfo("7021", "string", 20, true, false) },   // Functional status
            { "7022", new GS1AIInfo("7022", "string", 20, true, false) },   // Revision status
            { "7030", new GS1AIInfo("7030", "string", 33, true, false) },   // M49 Standard: Country of processing - up to 3 N+3-digit ISO country code
            { "7031", new GS1AIInfo("7031", "string", 33, true, false) },   // M49 Standard: Country of origin of a trade item - up to 3 N+3-digit ISO country code
            { "7032", new GS1AIInfo("7032", "string", 33, true, false) },   // M49 Standard: Country covering full process chain - up to 3 N+3-digit ISO country code
            { "7038", new GS1AIInfo("7038", "string", 33, true, false) },   // M49 Standard: Country of birth: fattened animal in the production process - up to 3 N+3-digit ISO country code
            { "7039", new GS1AIInfo("7039", "string", 33, true, false) },   // M49 Standard: Ship to/deliver to postal code: up to 3 digits representing the numeric country code - up to n+2-digit postal code
            { "710", new GS1AIInfo("710", "string", 20, true, false) },     // National Healthcare Reimbursement Number (NHRN) - Germany PZN
            { "711", new GS1AIInfo("711", "string", 20, true, false) },     // National Healthcare Reimbursement Number (NHRN) - France CIP
            { "712", new GS1AIInfo("712", "string", 20, true, false) },     // National Healthcare Reimbursement Number (NHRN) - Spain CN
            { "713", new GS1AIInfo("713", "string", 20, true, false) },     // National Healthcare Reimbursement Number (NHRN) - Brasil DRN
            { "8001", new GS1AIInfo("8001", "string", 14, false, false) },  // Roll products - width, length, core diameter, direction, joints
            { "8002", new GS1AIInfo("8002", "string", 20, true, false) },   // Electronic serial number (ESN) for cellular mobile telephones
            { "8005", new GS1AIInfo("8005", "string", 6, false, false) },   // Price per unit of measure
            { "8006", new GS1AIInfo("8006", "string", 33, false, false) },  // Identification of an individual trade item piece - Global Trade Item Number (GTIN), Component/Part Identifier (CPID), Serial Number
            { "8007", new GS1AIInfo("8007", "string", 34, true, false) },   // International bank account number (IBAN)
            { "8008", new GS1AIInfo("8008", "string", 12, false, false) },  // Date and time of production (format YYMMDDHH or YYMMDDHHMM or YYMMDDHHMMSS)
            { "8011", new GS1AIInfo("8011", "string", 12, true, false) },   // CPID serial number
            { "8012", new GS1AIInfo("8012", "string", 20, true, false) },   // Version number - Software version number
            { "8017", new GS1AIInfo("8017", "string", 18, false, false) },  // Global Individual Asset Identifier (GIAI) - Assembly
            { "8018", new GS1AIInfo("8018", "string", 18, false, false) },  // Global Service Relation Number (GSRN) - Provider
            { "8019", new GS1AIInfo("8019", "string", 10, true, false) },   // Service relation number - instead of GSRN
            { "8020", new GS1AIInfo("8020", "string", 25, true, false) },   // Payment slip reference number
            { "8110", new GS1AIInfo("8110", "string", 70, true, false) },   // Coupon Code Identification for the North America region - GS1 DataBar
            { "8111", new GS1AIInfo("8111", "string", 25, false, false) },  // Loyalty Points of a coupon
            { "8112", new GS1AIInfo("8112", "string", 70, false, false) },  // Coupon Code Identification for the Europe region - GS1 DataBar
            { "8200", new GS1AIInfo("8200", "string", 70, true, false) },   // Extended Packaging URL
            // Application Identifiers 90—99 are reserved for internal company use. - They do not conflict with other AIs.
            { "90", new GS1AIInfo("90", "string", 30, true, false) },       // Information mutually agreed between trading partners
            { "91", new GS1AIInfo("91", "string", 30, true, false) },       // Company internal information
            { "92", new GS1AIInfo("92", "string", 30, true, false) },       // Company internal information
            { "93", new GS1AIInfo("93", "string", 30, true, false) },       // Company internal information
            { "94", new GS1AIInfo("94", "string", 30, true, false) },       // Company internal information
            { "95", new GS1AIInfo("95", "string", 30, true, false) },       // Company internal information
            { "96", new GS1AIInfo("96", "string", 30, true, false) },       // Company internal information
            { "97", new GS1AIInfo("97", "string", 30, true, false) },       // Company internal information
            { "98", new GS1AIInfo("98", "string", 30, true, false) },       // Company internal information
            { "99", new GS1AIInfo("99", "string", 30, true, false) }        // Internal
        };

        // The AIM identifiers recognized as GS1 AI strings
        static string[] AimID = new string[] {
            "]C1", // GS1-128 or GS1 Databar
            "]c1",
            "]D2", // GS1 Datamatrix
            "]d2",
            "]Q3", // GS1 QR code
            "]q3"
        };
		#endregion

		#region public methods
		/// <summary>
		/// Matches the AIM symbology prefix exactly against the listed upper- and lower-case forms;
		/// anything else, including null, returns false.
		/// </summary>
		public static bool IsGS1(string aimID)
        {
            return AimID.Contains(aimID);
        }

        /// <summary>
        /// Parses the specified code and sets the public fields to the extracted values.
        /// </summary>
        /// <returns>True if parsing was error free, otherwise false.</returns>
        public bool Parse()
        {
            // Only the error flag is reset; values extracted by an earlier call are kept if the
            // data no longer contains their AI.
            parseError = false;
            Parse(this.originalData);
            return !parseError;
        }
		#endregion

		#region private methods

        /// <summary>
		/// Basic parsing of the barCode is made by this method.
		/// </summary>
		/// <param name="code">A parsed string must be passed.</param>
		void Parse(string code) {
			// Recursive: identifies the AI at the front, extracts its data, strips AI plus data,
			// and parses the rest. Recursion depth equals the number of AIs.
			string currentAI, currentAI3, currentAI4;
			if (code.Length > 0) {
				if (code.Length >= 2) {
					currentAI = code.Substring(0, 2);
				} else {
					currentAI = "";
				}
				if (code.Length >= 3) {
					currentAI3 = code.Substring(0, 3);
				} else {
					currentAI3 = "";
				}
				if (code.Length >= 4) {
					currentAI4 = code.Substring(0, 4);
				} else {
					currentAI4 = "";
				}
				// A one-character remainder cannot hold an AI and ends parsing.
				if (currentAI == "" & currentAI3 == "" & currentAI4 == "") {
					return;
				}

				// The 2-, 3- and 4-digit lookups are not exclusive. This relies on no table key
				// being a prefix of a longer key, e.g. "24" is absent so "240" is reached through
				// the 3-digit lookup.
				if (searchTable.ContainsKey(currentAI))
				{
					switch (currentAI) {
						// AI 91 data is stored in gtin, exactly like AI 01.
						case "91" :
						case aiGTIN :
							gtin = extractStr(code, currentAI);
							code = parseCode(code, currentAI);
							currentAI = "";
							Parse(code);
							break;
						case aiBatch :
							batch = extractStr(code, currentAI);
							code = parseCode(code, currentAI);
							currentAI = "";
							Parse(code);
							break;
						case aiExpiry : expiry = extractDate(code, currentAI);
							code = parseCode(code, currentAI);
							currentAI = "";
							Parse(code);
							break;
						case aiSerial :
							serial = extractStr(code, currentAI);
							code = parseCode(code, currentAI);
							currentAI = "";
							Parse(code);
							break;
						case aiQuantity : quantity = extractInt(code, currentAI);
							// A quantity of 0, including the 0 returned when AI 30 data is not
							// numeric, is stored as 1.
							if (quantity == 0) { quantity = 1; }
							code = parseCode(code, currentAI);
							currentAI = "";
							Parse(code);
							break;
						// AI is in the table but not stored; skip its data and continue.
						default: Parse(parseCode(code, currentAI));
							break;
					}
				}
				// If none of the three lookups match, parsing stops without setting parseError and
				// the rest of the code is ignored.
				if (searchTable.ContainsKey(currentAI3)) {
					Parse(parseCode(code, currentAI3));
				}
				if (searchTable.ContainsKey(currentAI4)) {
					Parse(parseCode(code, currentAI4));
				}
				currentAI3 = "";
				currentAI4 = "";
			} else {
				currentAI = "";
				currentAI3 = "";
				currentAI4 = "";
			}
		}

        /// <summary>
        /// This method parses the barcode to find out if there has been found any other 
        /// GS1 AIs, so it can paste up the next AI.
        /// </summary>
		/// <param name="inCode"> A parsed string must be passed. Usually the whole barcode at first.</param>
        /// <param name="currentAI">The currently found AI in the barcode.</param>
        /// <returns>A string containing the parsed in barcode without the found AI and its data.</returns>
        public string parseCode(string inCode, string currentAI)
        {
            // After an error every helper returns "" or a default, so the recursion unwinds
            // without changing any more fields.
            if (parseError) { 
                return ""; 
            }
            try
            {
				//Parse w/o AI and data.
                inCode = inCode.Substring(searchTable[currentAI].AI.Length + dataCode(inCode, currentAI).Length);
                // GS was set by the dataCode call just above; when set, one more character (the
                // separator) is removed.
                if (GS != -1) {
					// Step over FNC1/GS when found in barCode.
					inCode = inCode.Substring(1);
					GS = -1;
                }
                return inCode;
            }
            catch (ArgumentOutOfRangeException)
            {
                // Thrown when a field is cut short by the end of the code.
                parseError = true;
                return "";
            }
        }

        /// <summary>
        /// Extracts data from the barcode based on AI information in the 
        /// search table.
        /// </summary>
        /// <param name="inCode">A parsed string must be passed.</param>
        /// <param name="currentAI">The current ai (G1 AI).</param>
        /// <returns>A string containing the extracted data.</returns>
        public string dataCode(string inCode, string currentAI)
        {
            if (parseError) { 
                return ""; 
            }

            // Variable fields end at a group separator, at their maximum length, or at the end of
            // the code, whichever comes first.
            if (searchTable[currentAI].variable) {
				//if GS is ok before total length of the code.
				GS = indexOfGS(testCode(inCode, currentAI), 0);
                if (GS != -1) {
					//Take the variable length code-data and step over the GS.
					inCode = inCode.Substring(searchTable[currentAI].AI.Length, GS-searchTable[currentAI].AI.Length);
					return inCode;
                }
                if (GS == -1) {
					//If code is fine just take the variable length code-data or just the ai gluing rest of the code together.
					if (inCode.Length >= searchTable[currentAI].AI.Length + searchTable[currentAI].length) {
						inCode = inCode.Substring(searchTable[currentAI].AI.Length, searchTable[currentAI].length);
					} else {
						// The field runs to the end of the code; GS is used here only as an end
						// index and is reset so parseCode does not skip a separator.
						GS = inCode.Length;
						inCode = inCode.Substring(searchTable[currentAI].AI.Length, GS-searchTable[currentAI].AI.Length);
						GS = -1;
					}
					return inCode;
				}
			}
			// This is the parsing of the fixed length AI-data.
			try {
				// Fixed-length data is exactly searchTable length characters after the AI; shorter
				// input sets parseError.
				inCode = inCode.Substring(searchTable[currentAI].AI.Length, searchTable[currentAI].length);
				return inCode;
			} catch (ArgumentOutOfRangeException) {
				parseError = true;
				return "";
			}
        }

		/// <summary>
		/// Searches in a testCode (code of limited size) to find if the index will match between barCode (inCode) size and the limited size.
		/// Also checks to see if there are any GS1 control code ASCII29 / GS characters.
		/// </summary>
		/// <param name="testCode">The testcode is a small part of the whole barcode. TestCode contains just a few more characters than the search table size for the specific AI, so parsing does not match the ai.data or ai.data.</param>
		/// <returns>a integer value for the first occurrence of the GS control code (1D hex).</returns>
		public static int indexOfGS(string testCode, int start) {
			// ASCII 29 (group separator) marks the end of a variable-length field. Returns -1 when
			// it is absent.
			string sGS = Convert.ToChar(29).ToString();
			return testCode.IndexOf(sGS, start);
		}

		/// <summary>
		/// Takes a barcode string and returns the shorter part of it, for easy testing of GSCS.
		/// </summary>
		/// <param name="inCode">Barcode as string.</param>
		/// <param name="currentAI">Currently parsed AI.</param>
		/// <returns>The shorter part of barcode as a string.</returns>
		public string testCode(string inCode, string currentAI) {
			if (parseError) { 
				return ""; 
			}
			// Window of AI + max + 1 characters, e.g. AI "10": 2 + 20 + 1 = 23, so a separator
			// directly after a full-length field is still found.
			if (inCode.Length >= searchTable[currentAI].AI.Length + searchTable[currentAI].length + 1) {
				inCode = inCode.Substring(0, searchTable[currentAI].AI.Length + searchTable[currentAI].length + 1);
			} else { 
				// Shorter input is returned whole.
				inCode = inCode.Substring(0, inCode.Length);
			}

			return inCode;
		}

        /// <summary>
        /// The methods covert a barcode string c.q. the info dataCode(inCode) to 
        /// a DateTime.
        /// </summary>
        /// <param name="code">A barcode string is parsed to this method.</param>
        /// <param name="currentAI">The DateTime variable is returned to the calling method.</param>
        public DateTime extractDate(string code, string currentAI)
        {
			if (parseError) { 
				return new DateTime(); 
			}
			code = dataCode(code, currentAI);
			DateTime Today = DateTime.Today;
			DateTime validResult = new DateTime();
			// Data shorter than 6 characters (YYMMDD) returns a default DateTime without setting
			// parseError.
			if (code.Length < 6 || String.IsNullOrEmpty(code)) {
				return validResult;
			}
			try {
			int day = int.Parse(code.Substring(4, 2));
			// YY is placed in 19YY unless that year is 50 or more years before the current year,
			// in which case it becomes 20YY.
			if (Today.Year - (int.Parse("19" + code.Substring(0, 2))) >= 50) {
				// Day 00 is built as day 1 and moved to the month's end below.
				validResult = new DateTime(int.Parse("20" + code.Substring(0, 2)), int.Parse(code.Substring(2, 2)), day == 0 ? 1 : day);
				} else {
				validResult = new DateTime(int.Parse("19" + code.Substring(0, 2)), int.Parse(code.Substring(2, 2)), day == 0 ? 1 : day);
			}
			// Day 00 denotes the last day of the month.
			if (day == 0) {
				// Adds DaysInMonth - 1 days, e.g. a 30-day month moves day 1 to day 30.
				validResult = validResult.AddDays(DateTime.DaysInMonth(validResult.Year, validResult.Month) - 1);
			}
			} catch (FormatException) {
				parseError = true;
				return validResult;
			} catch (IndexOutOfRangeException) {
				parseError = true;
				return new DateTime();
			} catch (ArgumentOutOfRangeException) {
				parseError = true;
				return new DateTime();
			}

			return validResult;   
		}

        /// <summary>
        /// This method converts a barcode string c.q. dataCode(inCode) to an
        /// output string.
        /// </summary>
        /// <param name="code">A barcode string is parsed to this method.</param>
        /// <param name="currentAI">The encapsulated barcode data is returned to the calling method.</param>
        public string extractStr(string code, string currentAI)
        {
            // No conversion beyond dataCode; the result is "" after an error.
            return dataCode(code, currentAI);
        }

        /// <summary>
        /// This method converts dataCode(inCode) into an int variable, and directs the
        /// int variable back to the calling method.
        /// </summary>
        /// <param name="code">A barcode string is passed to the method.</param>
        /// <param name="currentAI">The int-converted barcode data is returned to the calling method.</param>
        public int extractInt(string code, string currentAI)
        {
			code = dataCode(code, currentAI);
            int result;
            // Empty or non-numeric data sets parseError and yields 0. TryParse also accepts
            // surrounding whitespace and a leading sign.
            if (!int.TryParse(code, out result)) {
                parseError = true;
                return 0;
            }
            return result;
        }
		#endregion
	}


}
