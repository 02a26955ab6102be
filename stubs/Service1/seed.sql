-- Stand-in for the back-office (ERP) data behind the SalesAnywhere web service: the one seed of the
-- stand-in's SQLite file. Two sample companies, SAMINC and SAMLTD. No session rows: tests write their own.
-- Declared types decide the column types the web methods send: BOOLEAN -> bool, INTEGER -> int,
-- DECIMAL -> decimal, REAL -> double, TEXT -> string. Dates are TEXT yyyyMMdd.

CREATE TABLE Companies (LTDNAME TEXT PRIMARY KEY, LTDDESC TEXT, DBID TEXT, HomeCurrency TEXT,
  FracQty BOOLEAN, AgingDays TEXT, TaxNumber TEXT,
  defaultPOSCustomer TEXT, DEFPOSQ BOOLEAN, DEFPOSO BOOLEAN, DEFPOSS BOOLEAN, DEFPOSI BOOLEAN, isAutoCreatInv BOOLEAN);
CREATE TABLE Customizations (Name TEXT PRIMARY KEY);
CREATE TABLE Users (cmpName TEXT, userId TEXT COLLATE NOCASE, password TEXT, Permission TEXT,
  MaxDocDisPer DECIMAL, MaxLineDisPer DECIMAL, LocsQtySumBy INTEGER,
  Locations TEXT,   -- '' = every location, else '|WH1|WH2|'
  CustGroups TEXT,  -- '' = every customer group, else '|RETAIL|'
  PRIMARY KEY (cmpName, userId));
CREATE TABLE Sessions (userId TEXT COLLATE NOCASE, key TEXT, cmpName TEXT, dbID TEXT, uuid TEXT, loginTime TEXT);
CREATE TABLE Currencies (cmpName TEXT, Code TEXT, Decimals INTEGER, Symbol TEXT, ThouSep TEXT, DecSep TEXT, PRIMARY KEY (cmpName, Code));
CREATE TABLE PaymentCodes (cmpName TEXT, PaymCode TEXT, PaymType INTEGER, Description TEXT, PRIMARY KEY (cmpName, PaymCode));
CREATE TABLE ShipVias (cmpName TEXT, Code TEXT, Name TEXT, PRIMARY KEY (cmpName, Code));
CREATE TABLE Salespersons (cmpName TEXT, Code TEXT, Name TEXT, PRIMARY KEY (cmpName, Code));
-- Plain code lists: TERMS, BILLCYCLE, INTPROFILE, ACCTSET, CUSTGROUP.
CREATE TABLE CodeLists (cmpName TEXT, List TEXT, Code TEXT, Description TEXT, PRIMARY KEY (cmpName, List, Code));
CREATE TABLE TaxGroups (cmpName TEXT, Code TEXT, Description TEXT, Authority TEXT, Rate DECIMAL, PRIMARY KEY (cmpName, Code));
CREATE TABLE PriceLists (cmpName TEXT, PRICLIST TEXT, Description TEXT, PRIMARY KEY (cmpName, PRICLIST));
CREATE TABLE Customers (cmpName TEXT, IDCUST TEXT, NAMECUST TEXT, TEXTSTRE1 TEXT, TEXTSTRE2 TEXT, TEXTSTRE3 TEXT, TEXTSTRE4 TEXT,
  NAMECITY TEXT, CODESTTE TEXT, CODEPSTL TEXT, CODECTRY TEXT, TEXTPHON1 TEXT, TEXTPHON2 TEXT, EMAIL1 TEXT, EMAIL2 TEXT,
  NAMECTAC TEXT, CTACPHONE TEXT, CTACFAX TEXT, CODETERM TEXT, CUSTTYPE INTEGER, CODETERR TEXT,
  SWCHKLIMIT INTEGER, AMTCRLIMT DECIMAL, PRICLIST TEXT, CODECURN TEXT, IDGRP TEXT, IDACCTSET TEXT, BILLCYCLE TEXT, INTPROFILE TEXT,
  CODETAXGRP TEXT, TAXSTTS1 INTEGER, DEFSHIPVIA TEXT, PAYMCODE TEXT, SWHOLD INTEGER, IDNATACCT TEXT, AVGDAYSPAY INTEGER,
  PRIMARY KEY (cmpName, IDCUST));
CREATE TABLE CustSalespersons (cmpName TEXT, IDCUST TEXT, Seq INTEGER, Code TEXT, Pct DECIMAL, PRIMARY KEY (cmpName, IDCUST, Seq));
CREATE TABLE ShipTo (cmpName TEXT, IDCUST TEXT, LocCode TEXT, description TEXT, addressA TEXT, addressB TEXT, addressC TEXT, addressD TEXT,
  city TEXT, State TEXT, PostalCode TEXT, Country TEXT, telephone TEXT, fax TEXT, email TEXT,
  contactName TEXT, contactPhone TEXT, contactFax TEXT, contactEmail TEXT, PRIMARY KEY (cmpName, IDCUST, LocCode));
CREATE TABLE Locations (cmpName TEXT, LOCATION TEXT, Description TEXT, PRIMARY KEY (cmpName, LOCATION));
CREATE TABLE ItemGroups (cmpName TEXT, idgrp TEXT, desc TEXT, url TEXT, PRIMARY KEY (cmpName, idgrp));
-- ITEMNO is the unformatted number, FMTITEMNO the formatted one the app shows. TaxClass 1 = taxable, 2 = exempt.
CREATE TABLE Items (cmpName TEXT, ITEMNO TEXT, FMTITEMNO TEXT, DESC TEXT, StockUnit TEXT, DefaultUOM TEXT, idgrp TEXT,
  IsStockItem BOOLEAN, IsLot BOOLEAN, IsSerial BOOLEAN, AllowNegative BOOLEAN, IsKit BOOLEAN, DefaultKitNo TEXT,
  TaxClass INTEGER, url TEXT, PRIMARY KEY (cmpName, ITEMNO));
CREATE TABLE ItemUoms (cmpName TEXT, ITEMNO TEXT, UOM TEXT, CONVFACTOR DECIMAL, PRIMARY KEY (cmpName, ITEMNO, UOM));
CREATE TABLE ItemPrices (cmpName TEXT, PRICLIST TEXT, CURRENCY TEXT, ITEMNO TEXT, UOM TEXT, UNITPRICE DECIMAL,
  PRIMARY KEY (cmpName, PRICLIST, CURRENCY, ITEMNO, UOM));
CREATE TABLE ItemLoc (cmpName TEXT, ITEMNO TEXT, LOCATION TEXT, QtyOnHand DECIMAL, QtyOnPO DECIMAL, QtySalOrdr DECIMAL, QtyCommit DECIMAL,
  PRIMARY KEY (cmpName, ITEMNO, LOCATION));
CREATE TABLE Lots (cmpName TEXT, ITEMNO TEXT, LOCATION TEXT, LotNo TEXT, ExpireDate TEXT, StockDate TEXT, QtyAvail DECIMAL,
  PRIMARY KEY (cmpName, ITEMNO, LOCATION, LotNo));
CREATE TABLE Serials (cmpName TEXT, ITEMNO TEXT, LOCATION TEXT, SerialNo TEXT, ExpireDate TEXT, StockDate TEXT, Available BOOLEAN,
  PRIMARY KEY (cmpName, ITEMNO, SerialNo));
CREATE TABLE Kits (cmpName TEXT, ITEMNO TEXT, KittingNo TEXT, KitDescription TEXT, Component TEXT, CompQty DECIMAL, CompUom TEXT);
CREATE TABLE MiscCharges (cmpName TEXT, Code TEXT, Description TEXT, Currency TEXT, Amount DECIMAL, PRIMARY KEY (cmpName, Code, Currency));
-- Document numbers: Kind = ORDER, SHIP, INVOICE, QUOTE, ARINV, RECEIPT, PREPAY.
CREATE TABLE Counters (cmpName TEXT, Kind TEXT, Prefix TEXT, Next INTEGER, PRIMARY KEY (cmpName, Kind));
-- O/E documents. DocType: Q quotation, O order, S shipment, I invoice. A shipment or invoice names its order.
CREATE TABLE OEDocs (cmpName TEXT, DocNo TEXT, DocType TEXT, ORDNUMBER TEXT, CUSTOMER TEXT, BILNAME TEXT,
  SHPNAME TEXT, SHPLOCN TEXT, SHPADDR1 TEXT, SHPADDR2 TEXT, SHPADDR3 TEXT, SHPADDR4 TEXT, SHPCITY TEXT, SHPSTATE TEXT, SHPZIP TEXT, SHPCOUNTRY TEXT,
  SHPPHONE TEXT, SHPFAX TEXT, SHPEMAIL TEXT, SHPCONTACT TEXT,
  REFERENCE TEXT, PONUMBER TEXT, COMMENT TEXT, SHIPVIA TEXT, PRICELIST TEXT, LOCATION TEXT, TRANUSER TEXT, CURRENCY TEXT,
  DOCDATE TEXT, EXPDATE TEXT, SUBTOTAL DECIMAL, DISCPER DECIMAL, DISCAMT DECIMAL, TAX DECIMAL, TOTAL DECIMAL,
  ONHOLD BOOLEAN, COMPLETED BOOLEAN, SIGNATURE TEXT, SALESPER1 TEXT, SALESPLT1 DECIMAL, PRIMARY KEY (cmpName, DocNo));
CREATE TABLE OELines (cmpName TEXT, DocNo TEXT, LineNo INTEGER, DetailNo INTEGER, ITEMNO TEXT, DESC TEXT, LOCATION TEXT,
  UOM TEXT, PUOM TEXT, QTY DECIMAL, QTYSHIPPED DECIMAL, UNITPRICE DECIMAL, DISCPER DECIMAL, DISCAMT DECIMAL, AMOUNT DECIMAL,
  CONVFACTOR DECIMAL, PRICELIST TEXT, COMMENT TEXT, ITEMTYPE INTEGER, KITTINGNO TEXT, TaxClass INTEGER,
  PRIMARY KEY (cmpName, DocNo, LineNo));
-- Lots (Kind L) and serials (Kind S) of a document line.
CREATE TABLE OELotSerials (cmpName TEXT, DocNo TEXT, DetailNo INTEGER, Kind TEXT, Number TEXT, Qty DECIMAL);
-- A/R documents. DocType: IN invoice, CN credit note. Balance is what is still owed.
CREATE TABLE ARDocs (cmpName TEXT, IDINVC TEXT, IDCUST TEXT, DocType TEXT, SourceDoc TEXT, BatchNo INTEGER, DocDate TEXT, DueDate TEXT,
  CURRENCY TEXT, AMTNOTAX DECIMAL, TAX DECIMAL, TOTAL DECIMAL, BALANCE DECIMAL, TRANUSER TEXT, PRIMARY KEY (cmpName, IDINVC));
CREATE TABLE ARLines (cmpName TEXT, IDINVC TEXT, LineNo INTEGER, ITEMNO TEXT, DESC TEXT, UOM TEXT, QTY DECIMAL, UNITPRICE DECIMAL,
  DISCOUNT DECIMAL, AMOUNT DECIMAL, PRIMARY KEY (cmpName, IDINVC, LineNo));
-- Receipts and prepayments. Source OE or AR; DocNo is the document paid.
CREATE TABLE Payments (cmpName TEXT, PaymentNo TEXT, DocNo TEXT, IDCUST TEXT, PaymCode TEXT, CheckReceipt TEXT, Amount DECIMAL,
  CURRENCY TEXT, PayDate TEXT, TRANUSER TEXT, Source TEXT, BatchNo INTEGER, PRIMARY KEY (cmpName, PaymentNo));
CREATE TABLE Promotions (cmpName TEXT, PMID TEXT, PMDESC TEXT, PMTYPE TEXT, QTNO TEXT, ITEMNO TEXT, PRICELIST TEXT, CURID TEXT,
  VALIDFROM TEXT, VALIDTO TEXT, CUSUSELIM INTEGER, PMUSELIM INTEGER, PMIMAGE TEXT, PMDETAIL1 TEXT, PMDETAIL2 TEXT, PMDETAIL3 TEXT,
  PMDETAIL4 TEXT, ALLCUSGP BOOLEAN, CUSGPS TEXT, PRIMARY KEY (cmpName, PMID));
CREATE TABLE PromotionStats (cmpName TEXT, PromoID TEXT, IDCUST TEXT, DocNo TEXT, Amount DECIMAL, StatDate TEXT);
CREATE TABLE PaymentGateways (cmpName TEXT PRIMARY KEY, PAYGATE TEXT, DATA01 TEXT, DATA02 TEXT);
-- Offline data requests. Status: 0 queued, 100 ready, -1 failed.
CREATE TABLE OfflineRequests (Uuid TEXT PRIMARY KEY, cmpName TEXT, userId TEXT COLLATE NOCASE, DBID TEXT, period INTEGER, RequestTime TEXT,
  Status INTEGER, dbName TEXT, fileSize INTEGER, FBToken TEXT, PushLast BOOLEAN, Notified BOOLEAN, Downloaded BOOLEAN);

INSERT INTO Companies VALUES
 ('SAMINC', 'Sample Company Inc.', 'SAMINC', 'CAD', 0, '30,60,90,120', '123456789RT0001', 'C1000', 0, 1, 0, 0, 0),
 ('SAMLTD', 'Sample Company Ltd.', 'SAMLTD', 'GBP', 1, '30,60,90,120', 'GB123456789', '', 1, 1, 0, 0, 1),
 -- a third company, outside the two a trial licence may use
 ('SAMUSA', 'Sample Company USA', 'SAMUSA', 'USD', 0, '30,60,90,120', '', '', 0, 1, 0, 0, 0);

INSERT INTO Users VALUES
 ('SAMINC', 'ADMIN', 'ADMIN', '|ARINVAL|ARPAYMAL|ARINVINQ|ARTOTINQ|OEORDAL|OESHIPAL|OEINVAL|OEPAYMAL|OEORDINQ|OETOTINQ|OEALLUSER|OEPXEDIT|ARPXEDIT|OEQUOT|OEDUNN|PXINSTALLED|SHOWIMAGE|CHGPRICE|OEDOCDIST|OEITLDIST|SALESHIST|ADDCUST|VCREDSTAT|VCUSTDOC|OEQUOTV|OEQUOTD|OEORDV|OESHIPV|OEINVV|EDITCUST|OEORDCOM|', 25, 15, 1, '', ''),
 ('SAMINC', 'SALES1', 'SALES1', '|OEORDAL|OEPAYMAL|OEORDINQ|OEQUOT|OEQUOTV|OEORDV|SHOWIMAGE|', 10, 5, 2, '|WH1|', '|RETAIL|'),
 ('SAMINC', 'AR1', 'AR1', '|ARINVAL|ARPAYMAL|ARINVINQ|ARTOTINQ|OEDUNN|', 0, 0, 1, '', ''),
 ('SAMLTD', 'ADMIN', 'ADMIN', '|ARINVAL|ARPAYMAL|ARINVINQ|ARTOTINQ|OEORDAL|OESHIPAL|OEINVAL|OEPAYMAL|OEORDINQ|OETOTINQ|OEALLUSER|OEPXEDIT|OEQUOT|OEDUNN|ICALLOWFRACQTY|SALESHIST|ADDCUST|VCREDSTAT|VCUSTDOC|', 20, 10, 1, '', '');

INSERT INTO Currencies VALUES
 ('SAMINC', 'CAD', 2, '$', ',', '.'), ('SAMINC', 'USD', 2, 'US$', ',', '.'),
 ('SAMLTD', 'GBP', 2, '£', ',', '.');

INSERT INTO PaymentCodes VALUES
 ('SAMINC', 'CASH', 1, 'Cash'), ('SAMINC', 'CHECK', 2, 'Cheque'), ('SAMINC', 'VISA', 3, 'Credit card'),
 ('SAMLTD', 'CASH', 1, 'Cash'), ('SAMLTD', 'CARD', 3, 'Card');

INSERT INTO ShipVias VALUES
 ('SAMINC', 'PICKUP', 'Customer pick-up'), ('SAMINC', 'COURIER', 'Courier'), ('SAMINC', 'TRUCK', 'Own truck'),
 ('SAMLTD', 'POST', 'Royal post'), ('SAMLTD', 'PICKUP', 'Collection');

INSERT INTO Salespersons VALUES
 ('SAMINC', 'JS', 'Jane Smith'), ('SAMINC', 'BL', 'Bob Lee'), ('SAMLTD', 'AW', 'Alice Wong');

INSERT INTO CodeLists VALUES
 ('SAMINC', 'TERMS', 'NET30', 'Net 30 days'), ('SAMINC', 'TERMS', 'COD', 'Cash on delivery'),
 ('SAMINC', 'BILLCYCLE', 'MONTH', 'Monthly'), ('SAMINC', 'INTPROFILE', 'STD', 'Standard interest'),
 ('SAMINC', 'ACCTSET', 'CAD', 'Canadian receivables'), ('SAMINC', 'ACCTSET', 'USD', 'US receivables'),
 ('SAMINC', 'CUSTGROUP', 'RETAIL', 'Retail'), ('SAMINC', 'CUSTGROUP', 'WHOLE', 'Wholesale'),
 ('SAMLTD', 'TERMS', 'NET30', 'Net 30 days'), ('SAMLTD', 'BILLCYCLE', 'MONTH', 'Monthly'),
 ('SAMLTD', 'INTPROFILE', 'STD', 'Standard interest'), ('SAMLTD', 'ACCTSET', 'GBP', 'Receivables'),
 ('SAMLTD', 'CUSTGROUP', 'RETAIL', 'Retail');

INSERT INTO TaxGroups VALUES
 ('SAMINC', 'ONTARIO', 'Ontario HST', 'ONHST', 13), ('SAMINC', 'EXEMPT', 'Tax exempt', 'NONE', 0),
 ('SAMLTD', 'UKVAT', 'UK VAT', 'VAT', 20);

INSERT INTO PriceLists VALUES
 ('SAMINC', 'STD', 'Standard'), ('SAMINC', 'WHS', 'Wholesale'), ('SAMLTD', 'STD', 'Standard');

INSERT INTO Customers VALUES
 ('SAMINC', 'C1000', 'Cash Sales', '1 Main Street', '', '', '', 'Toronto', 'ON', 'M5V 1A1', 'Canada', '416-555-0100', '', 'sales@example.com', '',
  'Counter', '', '', 'COD', 1, 'EAST', 0, 0, 'STD', 'CAD', 'RETAIL', 'CAD', 'MONTH', 'STD', 'ONTARIO', 1, 'PICKUP', 'CASH', 0, '', 0),
 ('SAMINC', 'C1100', 'Northwind Traders', '200 King Street West', 'Suite 5', '', '', 'Toronto', 'ON', 'M5H 3T4', 'Canada', '416-555-0111', '416-555-0112', 'ap@northwind.example', '',
  'Mary Jones', '416-555-0113', '', 'NET30', 1, 'EAST', 1, 5000, 'STD', 'CAD', 'RETAIL', 'CAD', 'MONTH', 'STD', 'ONTARIO', 1, 'COURIER', 'CHECK', 0, '', 35),
 ('SAMINC', 'C1200', 'Blue Lake Wholesale', '45 Harbour Road', '', '', '', 'Hamilton', 'ON', 'L8L 1A1', 'Canada', '905-555-0120', '', 'orders@bluelake.example', '',
  'Tom Brown', '', '', 'NET30', 1, 'WEST', 1, 20000, 'WHS', 'CAD', 'WHOLE', 'CAD', 'MONTH', 'STD', 'ONTARIO', 1, 'TRUCK', 'CHECK', 0, '', 62),
 ('SAMINC', 'C1300', 'Maple Exports', '9 River Lane', '', '', '', 'Buffalo', 'NY', '14201', 'USA', '716-555-0130', '', 'buy@maple.example', '',
  'Ann Lee', '', '', 'NET30', 1, 'EXPORT', 0, 0, 'STD', 'USD', 'WHOLE', 'USD', 'MONTH', 'STD', 'EXEMPT', 2, 'COURIER', 'VISA', 1, '', 95),
 ('SAMLTD', 'L100', 'Cash Sales', '1 High Street', '', '', '', 'London', '', 'EC1A 1AA', 'United Kingdom', '020 5550 0100', '', 'shop@example.com', '',
  'Counter', '', '', 'NET30', 1, 'SOUTH', 0, 0, 'STD', 'GBP', 'RETAIL', 'GBP', 'MONTH', 'STD', 'UKVAT', 1, 'PICKUP', 'CASH', 0, '', 0),
 ('SAMLTD', 'L200', 'Thames Supplies', '22 Dock Road', '', '', '', 'London', '', 'E14 5AB', 'United Kingdom', '020 5550 0200', '', 'ap@thames.example', '',
  'Oliver King', '', '', 'NET30', 1, 'SOUTH', 1, 8000, 'STD', 'GBP', 'RETAIL', 'GBP', 'MONTH', 'STD', 'UKVAT', 1, 'POST', 'CARD', 0, '', 20);

INSERT INTO CustSalespersons VALUES
 ('SAMINC', 'C1100', 1, 'JS', 100), ('SAMINC', 'C1200', 1, 'JS', 60), ('SAMINC', 'C1200', 2, 'BL', 40), ('SAMLTD', 'L200', 1, 'AW', 100);

INSERT INTO ShipTo VALUES
 ('SAMINC', 'C1100', 'WAREHOUSE', 'Northwind warehouse', '300 Dock Street', '', '', '', 'Toronto', 'ON', 'M5A 1B2', 'Canada', '416-555-0114', '', 'dock@northwind.example', 'Sam Dock', '416-555-0115', '', ''),
 ('SAMINC', 'C1200', 'MAIN', 'Blue Lake main store', '45 Harbour Road', '', '', '', 'Hamilton', 'ON', 'L8L 1A1', 'Canada', '905-555-0120', '', '', 'Tom Brown', '', '', '');

INSERT INTO Locations VALUES
 ('SAMINC', 'WH1', 'Toronto warehouse'), ('SAMINC', 'WH2', 'Hamilton warehouse'), ('SAMLTD', 'MAIN', 'London store');

INSERT INTO ItemGroups VALUES
 ('SAMINC', 'TOOLS', 'Tools', ''), ('SAMINC', 'PARTS', 'Parts', ''), ('SAMLTD', 'GOODS', 'Goods', '');

INSERT INTO Items VALUES
 ('SAMINC', 'A1100', 'A1-100', 'Hammer', 'EA', 'EA', 'TOOLS', 1, 0, 0, 0, 0, '', 1, ''),
 ('SAMINC', 'A1200', 'A1-200', 'Screwdriver set', 'EA', 'EA', 'TOOLS', 1, 0, 0, 1, 0, '', 1, ''),
 ('SAMINC', 'B2100', 'B2-100', 'Wood screws', 'EA', 'BOX', 'PARTS', 1, 0, 0, 0, 0, '', 1, ''),
 ('SAMINC', 'B2200', 'B2-200', 'Sealant (lot)', 'EA', 'EA', 'PARTS', 1, 1, 0, 0, 0, '', 1, ''),
 ('SAMINC', 'C3100', 'C3-100', 'Power drill (serial)', 'EA', 'EA', 'TOOLS', 1, 0, 1, 0, 0, '', 1, ''),
 ('SAMINC', 'K4100', 'K4-100', 'Starter tool kit', 'EA', 'EA', 'TOOLS', 0, 0, 0, 0, 1, 'KIT1', 1, ''),
 ('SAMINC', 'S9100', 'S9-100', 'Installation service', 'HR', 'HR', 'PARTS', 0, 0, 0, 1, 0, '', 2, ''),
 ('SAMLTD', 'G100', 'G100', 'Tea caddy', 'EA', 'EA', 'GOODS', 1, 0, 0, 0, 0, '', 1, ''),
 ('SAMLTD', 'G200', 'G200', 'Loose tea', 'KG', 'KG', 'GOODS', 1, 0, 0, 0, 0, '', 1, '');

INSERT INTO ItemUoms VALUES
 ('SAMINC', 'A1100', 'EA', 1), ('SAMINC', 'A1200', 'EA', 1), ('SAMINC', 'B2100', 'EA', 1), ('SAMINC', 'B2100', 'BOX', 100),
 ('SAMINC', 'B2200', 'EA', 1), ('SAMINC', 'C3100', 'EA', 1), ('SAMINC', 'K4100', 'EA', 1), ('SAMINC', 'S9100', 'HR', 1),
 ('SAMLTD', 'G100', 'EA', 1), ('SAMLTD', 'G200', 'KG', 1);

INSERT INTO ItemPrices VALUES
 ('SAMINC', 'STD', 'CAD', 'A1100', 'EA', 24.99), ('SAMINC', 'STD', 'CAD', 'A1200', 'EA', 39.50),
 ('SAMINC', 'STD', 'CAD', 'B2100', 'EA', 0.12), ('SAMINC', 'STD', 'CAD', 'B2100', 'BOX', 10.00),
 ('SAMINC', 'STD', 'CAD', 'B2200', 'EA', 8.75), ('SAMINC', 'STD', 'CAD', 'C3100', 'EA', 149.00),
 ('SAMINC', 'STD', 'CAD', 'K4100', 'EA', 199.00), ('SAMINC', 'STD', 'CAD', 'S9100', 'HR', 85.00),
 ('SAMINC', 'WHS', 'CAD', 'A1100', 'EA', 19.99), ('SAMINC', 'WHS', 'CAD', 'B2100', 'BOX', 8.00),
 ('SAMINC', 'STD', 'USD', 'A1100', 'EA', 18.99), ('SAMINC', 'STD', 'USD', 'C3100', 'EA', 112.00),
 ('SAMLTD', 'STD', 'GBP', 'G100', 'EA', 12.00), ('SAMLTD', 'STD', 'GBP', 'G200', 'KG', 30.00);

INSERT INTO ItemLoc VALUES
 ('SAMINC', 'A1100', 'WH1', 120, 50, 0, 0), ('SAMINC', 'A1100', 'WH2', 30, 0, 0, 0),
 ('SAMINC', 'A1200', 'WH1', 40, 0, 0, 0), ('SAMINC', 'B2100', 'WH1', 5000, 0, 0, 0),
 ('SAMINC', 'B2200', 'WH1', 60, 0, 0, 0), ('SAMINC', 'C3100', 'WH1', 3, 5, 0, 0),
 ('SAMLTD', 'G100', 'MAIN', 25, 0, 0, 0), ('SAMLTD', 'G200', 'MAIN', 12.5, 0, 0, 0);

INSERT INTO Lots VALUES
 ('SAMINC', 'B2200', 'WH1', 'LOT-0001', '20271231', '20250105', 40),
 ('SAMINC', 'B2200', 'WH1', 'LOT-0002', '20280630', '20250301', 20);

INSERT INTO Serials VALUES
 ('SAMINC', 'C3100', 'WH1', 'SN-1001', '', '20250110', 1),
 ('SAMINC', 'C3100', 'WH1', 'SN-1002', '', '20250110', 1),
 ('SAMINC', 'C3100', 'WH1', 'SN-1003', '', '20250110', 1);

INSERT INTO Kits VALUES
 ('SAMINC', 'K4100', 'KIT1', 'Starter kit', 'A1100', 1, 'EA'),
 ('SAMINC', 'K4100', 'KIT1', 'Starter kit', 'A1200', 1, 'EA'),
 ('SAMINC', 'K4100', 'KIT1', 'Starter kit', 'B2100', 1, 'BOX');

INSERT INTO MiscCharges VALUES
 ('SAMINC', 'FREIGHT', 'Freight', 'CAD', 15.00), ('SAMINC', 'HANDLING', 'Handling', 'CAD', 5.00),
 ('SAMLTD', 'POSTAGE', 'Postage', 'GBP', 4.50);

INSERT INTO Counters VALUES
 ('SAMINC', 'ORDER', 'ORD', 1002), ('SAMINC', 'SHIP', 'SHI', 1002), ('SAMINC', 'INVOICE', 'INV', 1002), ('SAMINC', 'QUOTE', 'QUO', 1002),
 ('SAMINC', 'ARINV', 'ARI', 1002), ('SAMINC', 'RECEIPT', 'RCP', 1002), ('SAMINC', 'PREPAY', 'PRE', 1001),
 ('SAMLTD', 'ORDER', 'ORD', 1001), ('SAMLTD', 'SHIP', 'SHI', 1001), ('SAMLTD', 'INVOICE', 'INV', 1001), ('SAMLTD', 'QUOTE', 'QUO', 1001),
 ('SAMLTD', 'ARINV', 'ARI', 1002), ('SAMLTD', 'RECEIPT', 'RCP', 1001), ('SAMLTD', 'PREPAY', 'PRE', 1001);

-- Numbers are Prefix + Next padded to 7 digits (ORD0001002 is the next SAMINC order).
-- SAMINC: order ORD0001001 for Northwind, shipped and invoiced in full (SHI0001001, INV0001001), part paid;
-- quotation QUO0001001 for Blue Lake. A/R invoices ARI0001001 in both companies are unpaid.
INSERT INTO OEDocs VALUES
 ('SAMINC', 'ORD0001001', 'O', 'ORD0001001', 'C1100', 'Northwind Traders', 'Northwind warehouse', 'WAREHOUSE', '300 Dock Street', '', '', '', 'Toronto', 'ON', 'M5A 1B2', 'Canada',
  '416-555-0114', '', 'dock@northwind.example', 'Sam Dock', 'Spring stock', 'PO-778', '', 'COURIER', 'STD', 'WH1', 'ADMIN', 'CAD',
  '20250301', '20250305', 149.98, 0, 0, 19.50, 169.48, 0, 1, '', 'JS', 100),
 ('SAMINC', 'SHI0001001', 'S', 'ORD0001001', 'C1100', 'Northwind Traders', 'Northwind warehouse', 'WAREHOUSE', '300 Dock Street', '', '', '', 'Toronto', 'ON', 'M5A 1B2', 'Canada',
  '416-555-0114', '', 'dock@northwind.example', 'Sam Dock', 'Spring stock', 'PO-778', '', 'COURIER', 'STD', 'WH1', 'ADMIN', 'CAD',
  '20250303', '20250305', 149.98, 0, 0, 19.50, 169.48, 0, 1, '', 'JS', 100),
 ('SAMINC', 'INV0001001', 'I', 'ORD0001001', 'C1100', 'Northwind Traders', 'Northwind warehouse', 'WAREHOUSE', '300 Dock Street', '', '', '', 'Toronto', 'ON', 'M5A 1B2', 'Canada',
  '416-555-0114', '', 'dock@northwind.example', 'Sam Dock', 'Spring stock', 'PO-778', '', 'COURIER', 'STD', 'WH1', 'ADMIN', 'CAD',
  '20250303', '20250305', 149.98, 0, 0, 19.50, 169.48, 0, 1, '', 'JS', 100),
 ('SAMINC', 'QUO0001001', 'Q', '', 'C1200', 'Blue Lake Wholesale', 'Blue Lake main store', 'MAIN', '45 Harbour Road', '', '', '', 'Hamilton', 'ON', 'L8L 1A1', 'Canada',
  '905-555-0120', '', '', 'Tom Brown', 'Tool quote', '', 'Valid 30 days', 'TRUCK', 'WHS', 'WH1', 'SALES1', 'CAD',
  '20250310', '20250320', 199.90, 0, 0, 25.99, 225.89, 0, 0, '', 'JS', 60);

INSERT INTO OELines VALUES
 ('SAMINC', 'ORD0001001', 1, 1, 'A1100', 'Hammer', 'WH1', 'EA', 'EA', 2, 2, 24.99, 0, 0, 49.98, 1, 'STD', '', 1, '', 1),
 ('SAMINC', 'ORD0001001', 2, 2, 'B2100', 'Wood screws', 'WH1', 'BOX', 'BOX', 10, 10, 10.00, 0, 0, 100.00, 100, 'STD', 'Deliver to dock', 1, '', 1),
 ('SAMINC', 'SHI0001001', 1, 1, 'A1100', 'Hammer', 'WH1', 'EA', 'EA', 2, 2, 24.99, 0, 0, 49.98, 1, 'STD', '', 1, '', 1),
 ('SAMINC', 'SHI0001001', 2, 2, 'B2100', 'Wood screws', 'WH1', 'BOX', 'BOX', 10, 10, 10.00, 0, 0, 100.00, 100, 'STD', 'Deliver to dock', 1, '', 1),
 ('SAMINC', 'INV0001001', 1, 1, 'A1100', 'Hammer', 'WH1', 'EA', 'EA', 2, 2, 24.99, 0, 0, 49.98, 1, 'STD', '', 1, '', 1),
 ('SAMINC', 'INV0001001', 2, 2, 'B2100', 'Wood screws', 'WH1', 'BOX', 'BOX', 10, 10, 10.00, 0, 0, 100.00, 100, 'STD', 'Deliver to dock', 1, '', 1),
 ('SAMINC', 'QUO0001001', 1, 1, 'A1100', 'Hammer', 'WH1', 'EA', 'EA', 10, 0, 19.99, 0, 0, 199.90, 1, 'WHS', '', 1, '', 1);

INSERT INTO ARDocs VALUES
 ('SAMINC', 'INV0001001', 'C1100', 'IN', 'ORD0001001', 1, '20250303', '20250402', 'CAD', 149.98, 19.50, 169.48, 69.48, 'ADMIN'),
 ('SAMINC', 'ARI0001001', 'C1200', 'IN', '', 2, '20250115', '20250214', 'CAD', 500.00, 65.00, 565.00, 565.00, 'AR1'),
 ('SAMLTD', 'ARI0001001', 'L200', 'IN', '', 1, '20250201', '20250303', 'GBP', 120.00, 24.00, 144.00, 144.00, 'ADMIN');

INSERT INTO ARLines VALUES
 ('SAMINC', 'INV0001001', 1, 'A1100', 'Hammer', 'EA', 2, 24.99, 0, 49.98),
 ('SAMINC', 'INV0001001', 2, 'B2100', 'Wood screws', 'BOX', 10, 10.00, 0, 100.00),
 ('SAMINC', 'ARI0001001', 1, 'S9100', 'Installation service', 'HR', 5, 100.00, 0, 500.00),
 ('SAMLTD', 'ARI0001001', 1, 'G100', 'Tea caddy', 'EA', 10, 12.00, 0, 120.00);

INSERT INTO Payments VALUES
 ('SAMINC', 'RCP0001001', 'INV0001001', 'C1100', 'CHECK', 'CHQ 5521', 100.00, 'CAD', '20250310', 'ADMIN', 'OE', 1);

INSERT INTO Promotions VALUES
 ('SAMINC', 'PM001', 'Hammer week', 'I', '', 'A1100', 'STD', 'CAD', '20250101', '20301231', 1, 100, '', '10% off hammers', '', '', '', 1, '');

INSERT INTO PaymentGateways VALUES ('SAMINC', 'STRIPE', '', '');

-- documents (helper-8): what posting keeps beside the columns above.
-- OEDocs: DocType C is a credit note voiding an invoice. SOURCEDOC is the shipment an invoice bills, or the
-- invoice a credit note voids. DISCINCLMISC/DISAMTOVER: the document discount includes misc. charges / is an
-- amount. SHPPHONEC/SHPFAXC/SHPEMAILC: ship-to contact. Salespersons 2-5 beside SALESPER1.
-- OELines: DetailNo is shared by an order line and its shipment, invoice and credit note lines.
-- Payments: AppliedTo is the invoice a receipt or prepayment is applied to ('' = prepayment not yet applied).
ALTER TABLE OEDocs ADD COLUMN SOURCEDOC TEXT DEFAULT '';
ALTER TABLE OEDocs ADD COLUMN DISCINCLMISC BOOLEAN DEFAULT 0;
ALTER TABLE OEDocs ADD COLUMN DISAMTOVER BOOLEAN DEFAULT 0;
ALTER TABLE OEDocs ADD COLUMN SHPPHONEC TEXT DEFAULT '';
ALTER TABLE OEDocs ADD COLUMN SHPFAXC TEXT DEFAULT '';
ALTER TABLE OEDocs ADD COLUMN SHPEMAILC TEXT DEFAULT '';
ALTER TABLE OEDocs ADD COLUMN SALESPER2 TEXT DEFAULT '';
ALTER TABLE OEDocs ADD COLUMN SALESPER3 TEXT DEFAULT '';
ALTER TABLE OEDocs ADD COLUMN SALESPER4 TEXT DEFAULT '';
ALTER TABLE OEDocs ADD COLUMN SALESPER5 TEXT DEFAULT '';
ALTER TABLE OEDocs ADD COLUMN SALESPLT2 DECIMAL DEFAULT 0;
ALTER TABLE OEDocs ADD COLUMN SALESPLT3 DECIMAL DEFAULT 0;
ALTER TABLE OEDocs ADD COLUMN SALESPLT4 DECIMAL DEFAULT 0;
ALTER TABLE OEDocs ADD COLUMN SALESPLT5 DECIMAL DEFAULT 0;
ALTER TABLE OELines ADD COLUMN ORIUNITPRICE DECIMAL DEFAULT 0;
ALTER TABLE OELines ADD COLUMN PRICEOVER BOOLEAN DEFAULT 0;
ALTER TABLE OELines ADD COLUMN LINEEXPDATE TEXT DEFAULT '';
ALTER TABLE OELines ADD COLUMN LINESHIPVIA TEXT DEFAULT '';
ALTER TABLE OELines ADD COLUMN QTYCOMMIT DECIMAL DEFAULT 0;
ALTER TABLE OELines ADD COLUMN LINEDISAMTOVER BOOLEAN DEFAULT 0;
ALTER TABLE Payments ADD COLUMN AppliedTo TEXT DEFAULT '';
UPDATE OEDocs SET SOURCEDOC = 'SHI0001001' WHERE cmpName = 'SAMINC' AND DocNo = 'INV0001001';
UPDATE Payments SET AppliedTo = 'INV0001001' WHERE cmpName = 'SAMINC' AND PaymentNo = 'RCP0001001';
INSERT INTO Counters VALUES ('SAMINC', 'CREDIT', 'CRN', 1001), ('SAMLTD', 'CREDIT', 'CRN', 1001);

-- items/customers (helper-7)
-- ItemLoc holds the stock before the documents of OEDocs: on hand goes down by what an order's shipments or invoices
-- moved, sales orders and committed go up by the open orders' unshipped lines (computed by the stand-in).
-- Default price list of each company: prices fall back to it when the customer's list has none.
ALTER TABLE Companies ADD COLUMN DEFPRICE TEXT;
UPDATE Companies SET DEFPRICE = 'STD';
-- Currency of each account set (CodeLists ACCTSET) and source currency of each tax group.
ALTER TABLE CodeLists ADD COLUMN Currency TEXT;
UPDATE CodeLists SET Currency = Code WHERE List = 'ACCTSET';
ALTER TABLE TaxGroups ADD COLUMN SRCCURN TEXT;
UPDATE TaxGroups SET SRCCURN = (SELECT HomeCurrency FROM Companies WHERE LTDNAME = TaxGroups.cmpName);
-- Account type of a customer: 0 open item, 1 balance forward.
ALTER TABLE Customers ADD COLUMN SWBALFWD INTEGER DEFAULT 0;
-- What a customer group (CodeLists CUSTGROUP) gives a new customer.
CREATE TABLE CustGroupDefaults (cmpName TEXT, IDGRP TEXT, CODETAXGRP TEXT, IDACCTSET TEXT, SWBALFWD INTEGER, CODETERM TEXT,
  IDBILLCYCL TEXT, IDSVCCHG TEXT, PRIMARY KEY (cmpName, IDGRP));
INSERT INTO CustGroupDefaults VALUES
 ('SAMINC', 'RETAIL', 'ONTARIO', 'CAD', 0, 'COD', 'MONTH', 'STD'), ('SAMINC', 'WHOLE', 'ONTARIO', 'CAD', 0, 'NET30', 'MONTH', 'STD'),
 ('SAMLTD', 'RETAIL', 'UKVAT', 'GBP', 0, 'NET30', 'MONTH', 'STD');
-- SalesAnywhere customer groups of the customers: a user with Users.CustGroups sees only the customers of those groups.
CREATE TABLE CustSAGroups (cmpName TEXT, IDCUST TEXT, GroupID TEXT, PRIMARY KEY (cmpName, IDCUST, GroupID));
INSERT INTO CustSAGroups SELECT cmpName, IDCUST, IDGRP FROM Customers;
-- Manufacturer's (bar code) numbers of items and the unit they stand for.
CREATE TABLE ItemManu (cmpName TEXT, MANITEMNO TEXT, ITEMNO TEXT, UOM TEXT, PRIMARY KEY (cmpName, MANITEMNO, ITEMNO));
INSERT INTO ItemManu VALUES ('SAMINC', '0012345678905', 'A1100', 'EA'), ('SAMINC', '0012345678912', 'B2100', 'BOX');
-- Open purchase order lines: ItemLoc.QtyOnPO by document.
CREATE TABLE POLines (cmpName TEXT, PONUMBER TEXT, VDCODE TEXT, VDNAME TEXT, ITEMNO TEXT, LOCATION TEXT, POORDERED DECIMAL, DATE TEXT, EXPARRIVAL TEXT);
INSERT INTO POLines VALUES
 ('SAMINC', 'PO0000101', 'V100', 'Acme Tool Supply', 'A1100', 'WH1', 50, '20250220', '20250415'),
 ('SAMINC', 'PO0000102', 'V200', 'Drill Makers Ltd', 'C3100', 'WH1', 5, '20250225', '20250420');
-- Unit price limits on a price list (LOCATION '' = every location; CheckType 1 warning, 2 error; prices per UOM).
CREATE TABLE PriceChecks (cmpName TEXT, PRICLIST TEXT, CURRENCY TEXT, ITEMNO TEXT, LOCATION TEXT, CheckType INTEGER,
  MinPrice DECIMAL, MaxPrice DECIMAL, UOM TEXT);
INSERT INTO PriceChecks VALUES ('SAMINC', 'STD', 'CAD', 'A1100', '', 1, 15, 40, 'EA'), ('SAMINC', 'STD', 'CAD', 'C3100', '', 2, 120, 200, 'EA');
-- The text a promotion's QR code scans as (matched as it is: the stand-in decodes nothing). PM001's is "<P>PM001</P>"
-- run through the app's own EncryptionHelper.EncryptRC4 with the key bytes Utility.GetPromotion passes, as hex.
ALTER TABLE Promotions ADD COLUMN QRDATA TEXT;
UPDATE Promotions SET QRDATA = '129C58DA7E36A2F9F0ABBB3C' WHERE PMID = 'PM001';
-- The app knows payment gateway '0' (Stripe): it sends the card request and shows Stripe's logo only for it.
UPDATE PaymentGateways SET PAYGATE = '0' WHERE cmpName = 'SAMINC';
-- Card payment requests (PaymentRequest): Amount and Currency are kept as the app sent them, encrypted.
CREATE TABLE PaymentIntents (cmpName TEXT, IntentId TEXT PRIMARY KEY, ClientSecret TEXT, Amount TEXT, Currency TEXT, Created TEXT);

