-- The database of the alarm-permit and false-alarm billing system, in its plainest form for SQLite.
-- Flags are integers, -1 (yes) and 0 (no). Dates are DATETIME. Keys the code never inserts are numbered by the database.
CREATE TABLE ALARM_LICENSES (
  Agency TEXT, AlarmNo TEXT PRIMARY KEY, LocationType TEXT, CurrentStatus TEXT, DateStatus DATETIME,
  LastName TEXT, FirstName TEXT, MI TEXT, isBusiness INTEGER DEFAULT 0, TradingAs TEXT,
  StrNum TEXT, StrPrefix TEXT, Street TEXT, Suffix TEXT, StrDirection TEXT, Suite TEXT, FullStreet TEXT,
  City TEXT, State TEXT, Zip TEXT, Phone1 TEXT, Phone2 TEXT, PhoneCaptions TEXT, email TEXT,
  Escrow DOUBLE DEFAULT 0, MonitoredBy TEXT, SoldBy TEXT, ServicedBy TEXT, InstalledBy TEXT,
  DateIssued DATETIME, DateExpires DATETIME, DateInstalled DATETIME, DateInspected DATETIME,
  Notes TEXT, Comments TEXT, LocalSound TEXT, Reset TEXT, [Connection] TEXT,
  Custom1 TEXT, Custom2 TEXT, Custom3 TEXT, Custom4 TEXT, Custom5 TEXT, Custom6 TEXT,
  SpecialWatch INTEGER DEFAULT 0, SpecialWatchReason TEXT, BadAddress INTEGER DEFAULT 0, RestrictedInfo INTEGER DEFAULT 0,
  Bankrupt INTEGER DEFAULT 0, BankruptType TEXT, isExemptFromPaying INTEGER DEFAULT 0, isExempt INTEGER DEFAULT 0,
  PreviouslyRegistered INTEGER DEFAULT 0, WaiverType TEXT, RPLink TEXT, Beat TEXT, AlarmType TEXT,
  LastNameSoundex TEXT, LastNameMetaPhone TEXT, [Password] TEXT,
  NoResponseDateSet DATETIME, SuspensionDateSet DATETIME, RevokedDateSet DATETIME,
  created DATETIME, updated DATETIME, createdby TEXT, updatedby TEXT
);
CREATE TABLE ALARM_COMPANIES (
  Agency TEXT, AlarmNo TEXT PRIMARY KEY, CompanyName TEXT, CurrentStatus TEXT, StatusDate DATETIME,
  StrNum TEXT, FullStreet TEXT, Suite TEXT, City TEXT, State TEXT, Zip TEXT, Phone1 TEXT, Phone2 TEXT, email TEXT,
  Comments TEXT, [Password] TEXT, NoResponseDateSet DATETIME, SuspensionDateSet DATETIME, RevokedDateSet DATETIME,
  DateIssued DATETIME, DateExpires DATETIME, Escrow DOUBLE DEFAULT 0,
  created DATETIME, updated DATETIME, createdby TEXT, updatedby TEXT
);
CREATE TABLE ALARM_ACTIONS (
  InvoiceNo INTEGER PRIMARY KEY AUTOINCREMENT, Agency TEXT, AlarmNo TEXT, LicType TEXT, LetterType TEXT, CaseNo TEXT,
  Charge DOUBLE DEFAULT 0, Payment DOUBLE DEFAULT 0, Refund DOUBLE DEFAULT 0, Adjudication DOUBLE DEFAULT 0,
  feeInvolved INTEGER DEFAULT 0, isOutstanding INTEGER DEFAULT 0, NeedsLetter INTEGER DEFAULT 0,
  ActionDate DATETIME, DateLetterSent DATETIME, LetterSent INTEGER DEFAULT 0, MonitoredBy TEXT,
  RelatedAlarmNo TEXT, RelatedInvoiceNo INTEGER DEFAULT 0, RelatedCaseNo TEXT, ItemizedStatement TEXT, Comments TEXT,
  Invoices TEXT, HasInvoices INTEGER DEFAULT 0, IncidentDate DATETIME, ignoreAlarm INTEGER DEFAULT 0,
  validAlarm INTEGER DEFAULT 0, alarmCount INTEGER DEFAULT 0, LinkedInvoiceNo INTEGER DEFAULT 0, HearingNo INTEGER DEFAULT 0,
  inAbeyance INTEGER DEFAULT 0, CurrentStatus TEXT, PaymentRecNo INTEGER DEFAULT 0, exempt INTEGER DEFAULT 0,
  adjudicationgranted INTEGER DEFAULT 0, LastDelinquentDays INTEGER DEFAULT 0, ARInfoForAC TEXT,
  created DATETIME, updated DATETIME, createdby TEXT, updatedby TEXT
);
CREATE TABLE ALARM_PAYMENTS (
  AutoCount1 INTEGER PRIMARY KEY AUTOINCREMENT, Agency TEXT, AlarmNo TEXT, LicType TEXT, InvoiceNo INTEGER,
  Amount DOUBLE DEFAULT 0, CheckNo TEXT, ActionType TEXT, PaymentType TEXT, PaymentType2 TEXT, comments TEXT,
  systemDate DATETIME, created DATETIME, createdBy TEXT
);
CREATE TABLE ALARM_NOTES (
  AutoCount1 INTEGER PRIMARY KEY AUTOINCREMENT, Agency TEXT, signon TEXT, LetterType TEXT, ReminderDate DATETIME,
  Notes TEXT, created DATETIME, createdBy TEXT
);
CREATE TABLE ALARM_RELATED_NAMES (
  Person_ID INTEGER PRIMARY KEY AUTOINCREMENT, Agency TEXT, AlarmNo TEXT, LicType TEXT, PersonType TEXT,
  includeBusinessName INTEGER DEFAULT 0, LastName TEXT, FirstName TEXT, MI TEXT,
  StrNum TEXT, StrPrefix TEXT, Street TEXT, Suffix TEXT, StrDirection TEXT, Suite TEXT, FullStreet TEXT, AddressLine2 TEXT,
  City TEXT, State TEXT, Zip TEXT, Phone1 TEXT, Phone2 TEXT, Phone3 TEXT, Phone4 TEXT, PhoneCaptions TEXT, email TEXT,
  Race TEXT, Sex TEXT, DOB DATETIME, Hgt TEXT, Wgt TEXT, Hair TEXT, Eyes TEXT, DriversLicense TEXT, DLState TEXT,
  FailedBackground INTEGER DEFAULT 0, ID1 TEXT, ID2 TEXT, ID1Caption TEXT, ID2Caption TEXT,
  LastNameSoundex TEXT, LastNameMetaPhone TEXT, created DATETIME, updated DATETIME, createdby TEXT, updatedby TEXT
);
CREATE TABLE ALARM_TRAIL_AUDIT (
  AutoCount1 INTEGER PRIMARY KEY AUTOINCREMENT, Agency TEXT, InvoiceNo INTEGER, AlarmNo TEXT, LicType TEXT,
  RecordType TEXT, DateCreated DATETIME, TimeCreated TEXT, CreatedBy TEXT, Notes TEXT
);
CREATE TABLE LU2_VALUES (
  AutoCount1 INTEGER PRIMARY KEY AUTOINCREMENT, Agency TEXT, Search1 TEXT, Search2 TEXT, Search3 TEXT, Text1 TEXT,
  Notes TEXT, iValue2 INTEGER, iValue3 INTEGER
);
CREATE TABLE LU2_DEFAULT (
  Agency TEXT PRIMARY KEY, ARPrefix TEXT, NextARNumber INTEGER, ACPrefix TEXT, NextACNumber INTEGER,
  TempARPrefix TEXT, TempARNumber INTEGER
);
CREATE TABLE LU2_ALARM_LETTERS (
  Agency TEXT, LetterType TEXT PRIMARY KEY, LetterUse TEXT, MacroGroup TEXT, SendTo TEXT, Charge DOUBLE DEFAULT 0, MarkLetterAsSent INTEGER DEFAULT 0,
  NotifyInDays INTEGER DEFAULT 0, SetNoResponseFlag INTEGER DEFAULT 0, SetSuspensionFlag INTEGER DEFAULT 0,
  SetRevokedFlag INTEGER DEFAULT 0, ClearNoResponseFlag INTEGER DEFAULT 0, ClearSuspensionFlag INTEGER DEFAULT 0,
  ClearRevokedFlag INTEGER DEFAULT 0
);
CREATE TABLE LU2_ALARM_LETTERS_CHANGES (
  AutoCount1 INTEGER PRIMARY KEY AUTOINCREMENT, Agency TEXT, LetterType TEXT, ChangeType TEXT, ChangeFrom TEXT, ChangeTo TEXT
);
CREATE TABLE LU2_ALARM_LETTERS_LINKS (
  AutoCount1 INTEGER PRIMARY KEY AUTOINCREMENT, Agency TEXT, LetterType TEXT, LetterTypeLink TEXT
);
CREATE TABLE ALARM_RESPONSES (
  AutoCount1 INTEGER PRIMARY KEY AUTOINCREMENT, Agency TEXT, CaseNo TEXT, AlarmNo TEXT, IncidentType TEXT, Clearance TEXT,
  IncidentDate DATETIME, IncidentTime TEXT, IncidentLocation TEXT, FullAddress TEXT, IgnoreAlarm INTEGER DEFAULT 0,
  created DATETIME, updated DATETIME
);
CREATE TABLE ALARM_HEARINGS (
  HearingNumber INTEGER PRIMARY KEY AUTOINCREMENT, Agency TEXT, AlarmNo TEXT, LicType TEXT,
  HearingDate DATETIME, HearingTime TEXT, Comments TEXT, created DATETIME, updated DATETIME
);
CREATE TABLE ALARM_HEARINGS_INVOICES (
  AutoCount1 INTEGER PRIMARY KEY AUTOINCREMENT, HearingNumber INTEGER, InvoiceNo INTEGER, CaseNo TEXT,
  Charged DOUBLE DEFAULT 0, Adjudicated DOUBLE DEFAULT 0, Refunded DOUBLE DEFAULT 0, AdjudicationGranted INTEGER DEFAULT 0,
  InvoiceNoComments TEXT
);
CREATE TABLE LU2_LICENSE_FEE (
  AutoCount1 INTEGER PRIMARY KEY AUTOINCREMENT, Agency TEXT, LicenseType TEXT
);
