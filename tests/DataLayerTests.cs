/*
 * Checks myDataAccess against the database that TestDb.Create sets up, and xUnit builds a new
 * class instance per test, so each test gets its own data field. Most tests write through a
 * myDataAccess method and then read the stored row back with getXXFields or getOneField. The
 * letter tests first seed LU2_ALARM_LETTERS and its _CHANGES and _LINKS rows. They then bill an
 * account through addActionRecord and inspect the license, the new action row and any staff note
 * it produced.
 */
using System;
using System.Data;
using Xunit;

public class DataLayerTests
{
    private readonly myDataAccess data = TestDb.Create();
    /// <summary>
    /// Short date in the current culture, taken once per run; the expected itemized statements and
    /// the date that Bill passes are built from this same text.
    /// </summary>
    private static readonly string Today = DateTime.Today.ToShortDateString();

    [Fact]
    public void PermitIsRegisteredWithSoundKeysThenUpdated()
    {
        Assert.True(TestDb.AddPermit(data, "AR100", "Schmidt", "Anna", "Active", "Residential", ""));
        // getXXFields takes the number of columns to return and gives them back as strings in
        // SELECT order.
        string[] aRow = data.getXXFields("SELECT LastNameSoundex, LastNameMetaPhone, FullStreet, isBusiness, DateIssued FROM ALARM_LICENSES WHERE AlarmNo = 'AR100'", 5);
        // The soundex key is checked against ToSoundexCode itself, FullStreet holds the street
        // parts without the house number, and isBusiness reads 0 for a Residential location.
        Assert.Equal(new[] { data.ToSoundexCode("Schmidt"), "XMT", "N Main St", "0" }, new[] { aRow[0], aRow[1], aRow[2], aRow[3] });
        Assert.Equal(new DateTime(2026, 1, 5), DateTime.Parse(aRow[4]));

        // The full update renames the permit, gives street parts Oak, Ave and W with house number
        // 200, and sets a status date; the sound keys and FullStreet are rebuilt from these
        // values.
        data.updateLicenseRecordFull("<Default>", "AR100", "Smith", "Anna", "", "200", "", "Oak", "Ave", "W",
            "", "Austin", "TX", "78701", "", "", "Suspended", "Business", "", "", "", "", "a@b.c", "", "", "12/1/2026", "",
            "new comment", "", "", "", "", "", "", "", "", "", 0, 0, 0, 0, 0, 0, "", "", "", "", "", "", "", "", "", "", 0, "clerk");
        data.updateAdminNotes("AR", "AR100", "clerk", "admin note");
        aRow = data.getXXFields("SELECT LastName, LastNameSoundex, LastNameMetaPhone, FullStreet, CurrentStatus, Comments, Notes, updatedBy FROM ALARM_LICENSES WHERE AlarmNo = 'AR100'", 8);
        // Worked case: the new last name gives soundex S530 and metaphone SM0, and FullStreet
        // joins Oak, Ave and W while leaving out 200.
        Assert.Equal(new[] { "Smith", "S530", "SM0", "Oak Ave W", "Suspended", "new comment", "admin note", "clerk" }, aRow);

        // empty dates are stored as no date
        Assert.True(TestDb.AddPermit(data, "AR101", "Ng", "Al", "Pending", "", "", "<Default>", "", ""));
        // Same update again, but with the status back to Active and the status-date argument left
        // blank.
        data.updateLicenseRecordFull("<Default>", "AR100", "Smith", "Anna", "", "200", "", "Oak", "Ave", "W",
            "", "Austin", "TX", "78701", "", "", "Active", "Business", "", "", "", "", "a@b.c", "", "", "", "",
            "new comment", "", "", "", "", "", "", "", "", "", 0, 0, 0, 0, 0, 0, "", "", "", "", "", "", "", "", "", "", 0, "clerk");
        Assert.Equal(new[] { "Active", "" }, data.getXXFields("SELECT CurrentStatus, DateStatus FROM ALARM_LICENSES WHERE AlarmNo = 'AR100'", 2));
    }

    [Fact]
    public void ContactsAreAddedAndUpdated()
    {
        TestDb.AddPermit(data, "AR200", "Jones", "Bob", "Active", "Residential", "");
        // Adding a responsible party returns true, and the last two arguments become the ID
        // captions, with the final one landing in ID2Caption.
        Assert.True(data.addRelatedNameRecord("<Default>", "AR200", "Responsible Party", "AR", "Knight", "Carl", "", "5", "", "Elm", "St", "",
            "", "Austin", "TX", "78701", "(512) 555-0111", "", "", "", 0, "", "", "", "", "", "", "", "", "", "", "", 0, "", "", "", "ID One", "ID Two"));
        // An impossible day in a date argument makes the add return false.
        Assert.False(data.addRelatedNameRecord("<Default>", "AR200", "Contact", "AR", "Knight", "Dee", "", "5", "", "Elm", "St", "",
            "", "Austin", "TX", "78701", "", "", "", "", 0, "", "", "", "", "2/30/1990", "", "", "", "", "", "", 0, "", "", "", "", ""));
        // true marks the result as numeric, and Person_ID is then spliced unquoted into the next
        // queries.
        string mPersonID = data.getOneField("SELECT Person_ID FROM ALARM_RELATED_NAMES WHERE AlarmNo = 'AR200'", true);
        string[] aRow = data.getXXFields("SELECT LastNameMetaPhone, includeBusinessName, FullStreet, ID2Caption FROM ALARM_RELATED_NAMES WHERE Person_ID = " + mPersonID, 4);
        Assert.Equal(new[] { "NT", "0", "Elm St", "ID Two" }, aRow);

        // An update that carries the impossible date fails, while the same call with that argument
        // blank succeeds.
        Assert.False(data.updateRelatedNameRecord(mPersonID, "<Default>", "AR200", "Contact", "AR", "Wright", "Carl", "", "5", "", "Elm", "St", "",
            "", "Austin", "TX", "78701", "", "", "", "", 0, "", "", "", "", "2/30/1990", "", "", "", "", "", "", 0, "", "", "", "", ""));
        Assert.True(data.updateRelatedNameRecord(mPersonID, "<Default>", "AR200", "Contact", "AR", "Wright", "Carl", "", "5", "", "Elm", "St", "",
            "", "Austin", "TX", "78701", "", "", "", "", 0, "", "", "", "", "", "", "", "", "", "", "", 0, "", "", "", "", ""));
        // + joins text in this SQL, so one getOneField call checks both the new type and the
        // metaphone key of the new last name.
        Assert.Equal("Contact|RT", data.getOneField("SELECT PersonType + '|' + LastNameMetaPhone FROM ALARM_RELATED_NAMES WHERE Person_ID = " + mPersonID, false));

        // updateRelatedName takes no type or agency; it rewrites name, address and email and
        // recomputes the metaphone key, here FLPS.
        data.updateRelatedName(mPersonID, "Phillips", "Carl", "", "7", "", "Pine", "Rd", "", "", "Austin", "TX", "78701", "", "", "", "", "c@d.e");
        Assert.Equal("FLPS|7|Pine Rd|c@d.e", data.getOneField("SELECT LastNameMetaPhone + '|' + StrNum + '|' + FullStreet + '|' + email FROM ALARM_RELATED_NAMES WHERE Person_ID = " + mPersonID, false));
    }

    /// <summary>
    /// Seeds one &lt;Default&gt; letter row with charge 25. mFlags is raw SQL for the six flag
    /// columns in this order: set no-response, suspension and revoked, then clear the same three;
    /// -1 means true and 0 false.
    /// </summary>
    private void AddLetter(string mLetter, string mSendTo, int iMarkSent, int iNotifyDays, string mFlags)
    {
        data.UpdateRecord("INSERT INTO LU2_ALARM_LETTERS (Agency, LetterType, SendTo, Charge, MarkLetterAsSent, NotifyInDays, " +
            "SetNoResponseFlag, SetSuspensionFlag, SetRevokedFlag, ClearNoResponseFlag, ClearSuspensionFlag, ClearRevokedFlag) VALUES " +
            "('<Default>', '" + mLetter + "', '" + mSendTo + "', 25, " + iMarkSent + ", " + iNotifyDays + ", " + mFlags + ")");
    }

    /// <summary>
    /// Seeds one change that the letter applies: ChangeType picks the field, and for the NotifyWho
    /// types ChangeFrom holds the signon to remind.
    /// </summary>
    private void AddChange(string mLetter, string mType, string mFrom, string mTo)
    {
        data.UpdateRecord("INSERT INTO LU2_ALARM_LETTERS_CHANGES (Agency, LetterType, ChangeType, ChangeFrom, ChangeTo) VALUES " +
            "('<Default>', '" + mLetter + "', '" + mType + "', '" + mFrom + "', '" + mTo + "')");
    }

    /// <summary>
    /// Bills a &lt;Default&gt; permit with the given letter and charge on case C-1, dated Today,
    /// and returns the invoice number as a string.
    /// </summary>
    private string Bill(string mAlarmNo, string mLicType, string mLetter, string mCharge)
    {
        return data.addActionRecord("<Default>", mAlarmNo, mLicType, mLetter, mCharge, "0", "0", "0", true, "C-1", Today,
            0, -1, 1, "", "", 0, "", "", "", "", 0, 0, 0);
    }

    [Fact]
    public void LetterChangesStatusAndLocationSetsFlagsAndRemindsStaff()
    {
        TestDb.AddPermit(data, "AR300", "Brown", "Cy", "Active", "Residential", "");
        // The letter is marked as sent, sets a reminder in 7 days, and sets only the no-response
        // and suspension flags.
        AddLetter("3rd False Alarm", "Responsible Party [Default]", -1, 7, "-1, -1, 0, 0, 0, 0");
        AddChange("3rd False Alarm", "CurrentStatus", "Active", "Suspended");
        AddChange("3rd False Alarm", "Location", "Residential", "Watch List");
        AddChange("3rd False Alarm", "NotifyWho", "sgt.lee", "");

        string mInvoiceNo = Bill("AR300", "AR", "3rd False Alarm", "75");
        Assert.True(data.toInt(mInvoiceNo) > 0);

        string[] aLicense = data.getXXFields("SELECT CurrentStatus, LocationType, NoResponseDateSet, SuspensionDateSet, RevokedDateSet, DateStatus FROM ALARM_LICENSES WHERE AlarmNo = 'AR300'", 6);
        Assert.Equal("Suspended", aLicense[0]);
        Assert.Equal("Watch List", aLicense[1]);
        Assert.Equal(DateTime.Today, DateTime.Parse(aLicense[2]));
        Assert.Equal(DateTime.Today, DateTime.Parse(aLicense[3]));
        // Revoked stays empty, since its set flag is 0.
        Assert.Equal("", aLicense[4]);
        Assert.Equal(DateTime.Today, DateTime.Parse(aLicense[5]));

        string[] aAction = data.getXXFields("SELECT Charge, isOutstanding, feeInvolved, LetterSent, DateLetterSent, ItemizedStatement, CurrentStatus FROM ALARM_ACTIONS WHERE InvoiceNo = " + mInvoiceNo, 7);
        // Charge is the billed 75, not the letter's 25, and LetterSent is -1 from
        // MarkLetterAsSent.
        Assert.Equal(new[] { "75", "-1", "-1", "-1" }, new[] { aAction[0], aAction[1], aAction[2], aAction[3] });
        Assert.Equal(DateTime.Today, DateTime.Parse(aAction[4]));
        // The statement lists the status, the location and then each flag set, joined by CRLF.
        Assert.Equal("Status set to: Suspended\r\nLocation set to: Watch List\r\nNo Response Flag Set: " + Today + "\r\nSuspension Flag Set: " + Today, aAction[5]);
        // The action keeps the status the permit had before the letter changed it.
        Assert.Equal("Active", aAction[6]);

        string[] aNote = data.getXXFields("SELECT signon, ReminderDate, Notes FROM ALARM_NOTES", 3);
        Assert.Equal("sgt.lee", aNote[0]);
        // The reminder date is today plus NotifyInDays, which is 7 here.
        Assert.Equal(DateTime.Today.AddDays(7), DateTime.Parse(aNote[1]));
        // Note body: a header naming the letter and a blank line, then for each account a tab and
        // the number, last and first name, and the street and city lines.
        Assert.Equal("Account(s) receiving '3rd False Alarm' letter\r\n\r\n\tAR300\r\nBrown, Cy\r\n100 N Main St\r\nAustin, TX 78701\r\n", aNote[2]);

        // a second account billed the same day joins the same reminder
        TestDb.AddPermit(data, "AR301", "Gray", "Di", "Pending", "", "");
        Bill("AR301", "AR", "3rd False Alarm", "75");
        Assert.Equal("1", data.getOneField("SELECT COUNT(*) FROM ALARM_NOTES", true));
        Assert.Contains("\tAR301\r\nGray, Di", data.getOneField("SELECT Notes FROM ALARM_NOTES", false));

        // a flag set on another agency's permit notifies whom the letter's own agency names
        AddChange("3rd False Alarm", "NotifyWhoFlag", "lt.cho", "");
        TestDb.AddPermit(data, "AR302", "Hill", "Flo", "Active", "", "", "Travis");
        // Billed directly under the Travis agency, while the letter and its change rows exist only
        // under <Default>.
        data.addActionRecord("Travis", "AR302", "AR", "3rd False Alarm", "75", "0", "0", "0", true, "C-2", Today, 0, -1, 1, "", "", 0, "", "", "", "", 0, 0, 0);
        Assert.Contains("\tAR302\r\nHill, Flo", data.getOneField("SELECT Notes FROM ALARM_NOTES WHERE signon = 'lt.cho'", false));
    }

    [Fact]
    public void LetterClearsFlagAndSendsLinkedLetterToMonitoringCompany()
    {
        TestDb.AddCompany(data, "AC1", "Acme Alarms", "Active");
        // The last argument ties the permit to company AC1, which is where the MonitoredBy letter
        // goes.
        TestDb.AddPermit(data, "AR400", "Green", "Ed", "Active", "", "AC1");
        // Pre-sets the no-response flag so that the letter has a date to clear.
        data.UpdateRecord("UPDATE ALARM_LICENSES Set NoResponseDateSet = '11/2/2026' WHERE AlarmNo = 'AR400'");
        // Not marked sent and no reminder; the only flag on is the fourth one, clear no-response.
        AddLetter("Reinstated", "Responsible Party [Default]", 0, 0, "0, 0, 0, -1, 0, 0");
        AddLetter("Notice to Alarm Co", "MonitoredBy", 0, 0, "0, 0, 0, 0, 0, 0");
        // Links Reinstated to the company notice, so billing one bills both.
        data.UpdateRecord("INSERT INTO LU2_ALARM_LETTERS_LINKS (Agency, LetterType, LetterTypeLink) VALUES ('<Default>', 'Reinstated', 'Notice to Alarm Co')");

        string mInvoiceNo = Bill("AR400", "AR", "Reinstated", "0");

        Assert.Equal("", data.getOneField("SELECT NoResponseDateSet FROM ALARM_LICENSES WHERE AlarmNo = 'AR400'", false));
        string[] aAction = data.getXXFields("SELECT LetterSent, isOutstanding, ItemizedStatement FROM ALARM_ACTIONS WHERE InvoiceNo = " + mInvoiceNo, 3);
        // 0 because the letter isn't marked sent, and isOutstanding is 0 for a zero charge.
        Assert.Equal("0", aAction[0]);
        Assert.Equal("0", aAction[1]);
        Assert.Equal("No Response Flag Cleared: " + Today + "\r\nLinked Ltr: Notice to Alarm Co, sent to Alarm Co: AC1", aAction[2]);

        string[] aLinked = data.getXXFields("SELECT AlarmNo, LicType, Charge, RelatedAlarmNo, LinkedInvoiceNo, ItemizedStatement FROM ALARM_ACTIONS WHERE LetterType = 'Notice to Alarm Co'", 6);
        // The linked action sits on AC1 with type AC and takes the linked letter's own charge of
        // 25; it points back to the permit and its invoice.
        Assert.Equal(new[] { "AC1", "AC", "25", "AR400", mInvoiceNo, "Linked from Acct: AR400, Invoice: " + mInvoiceNo }, aLinked);
    }

    [Fact]
    public void PaymentIsRecorded()
    {
        // Returns true, and stores the amount, a created date, invoice 12, check 1001, the payment
        // type and the user.
        Assert.True(data.addPaymentRecord("<Default>", "AR500", "AR", "12", 40.5, "12/9/2026", "1001", "Payment", "Check", "paid at desk", "", data.connection, "clerk"));
        string[] aRow = data.getXXFields("SELECT Amount, created, InvoiceNo, CheckNo, PaymentType, createdBy FROM ALARM_PAYMENTS", 6);
        Assert.Equal("40.5", aRow[0]);
        Assert.Equal(new DateTime(2026, 12, 9), DateTime.Parse(aRow[1]));
        Assert.Equal(new[] { "12", "1001", "Check", "clerk" }, new[] { aRow[2], aRow[3], aRow[4], aRow[5] });
        Assert.False(data.addPaymentRecord("<Default>", "AR500", "AR", "12", 1, "not a date", "", "", "", "", "", data.connection, "clerk"));
    }

    [Fact]
    public void StaffNotesAreAddedAndUpdated()
    {
        data.addNotesRecord("<Default>", "clerk", "sgt.lee", "12/20/2026", "", Today, "call back", false);
        string mId = data.getOneField("SELECT AutoCount1 FROM ALARM_NOTES", true);
        // The update appends the new text after the old one on its own line, and replaces the
        // reminder date and the signon.
        data.updateNotesRecord(mId, "call back", "called", "12/24/2026", "clerk2");
        string[] aRow = data.getXXFields("SELECT Notes, ReminderDate, signon FROM ALARM_NOTES", 3);
        Assert.Equal("call back\r\ncalled", aRow[0]);
        Assert.Equal(new DateTime(2026, 12, 24), DateTime.Parse(aRow[1]));
        Assert.Equal("clerk2", aRow[2]);
    }

    [Fact]
    public void NextAccountNumberHasPrefixAndAdvances()
    {
        // There is no LU2_DEFAULT row yet, so the call returns -1.
        Assert.Equal("-1", data.getNextARACNum(myDataAccess.NumChoices.ARNum, "PD"));
        data.UpdateRecord("INSERT INTO LU2_DEFAULT (Agency, ARPrefix, NextARNumber, ACPrefix, NextACNumber, TempARPrefix, TempARNumber) VALUES ('<Default>', 'AR', 41, 'AC', 7, 'T', 1)");
        // Worked case: prefix AR plus counter 41 gives AR41 and stores 42, so the next call gives
        // AR42; the AC counter moves from 7 to 8 the same way.
        Assert.Equal("AR41", data.getNextARACNum(myDataAccess.NumChoices.ARNum, "PD"));
        Assert.Equal("AR42", data.getNextARACNum(myDataAccess.NumChoices.ARNum, "PD"));
        Assert.Equal("AC7", data.getNextARACNum(myDataAccess.NumChoices.ACNum, "PD"));
        Assert.Equal("8", data.getOneField("SELECT NextACNumber FROM LU2_DEFAULT", true));
    }

    [Fact]
    public void ConcurrentRequestsGetDistinctAccountNumbers()
    {
        data.UpdateRecord("INSERT INTO LU2_DEFAULT (Agency, ARPrefix, NextARNumber) VALUES ('<Default>', 'AR', 1)");
        System.Collections.Concurrent.ConcurrentBag<string> aNumbers = new System.Collections.Concurrent.ConcurrentBag<string>();
        // Forty separate instances on the same connection draw numbers at the same time.
        System.Threading.Tasks.Parallel.For(0, 40, i => aNumbers.Add(new myDataAccess(data.connection).getNextARACNum(myDataAccess.NumChoices.ARNum, "")));
        Assert.Equal(40, new System.Collections.Generic.HashSet<string>(aNumbers).Count);
        // The counter starts at 1 and ends at 41, one step for each request.
        Assert.Equal("41", data.getOneField("SELECT NextARNumber FROM LU2_DEFAULT", true));
    }

    [Fact]
    public void PasswordIsMadeOnceFromTheInvoiceAndKept()
    {
        TestDb.AddPermit(data, "AR600", "White", "Flo", "Active", "", "");
        // From invoice 1234, an eight-character password beginning with 234 is made and stored on
        // the license.
        string mPassword = data.getPassword("AR600", "AR", "1234");
        Assert.Equal(8, mPassword.Length);
        Assert.StartsWith("234", mPassword);
        // A later call with another invoice returns the stored password unchanged.
        Assert.Equal(mPassword, data.getPassword("AR600", "AR", "999"));
        Assert.Equal(mPassword, data.getOneField("SELECT [Password] FROM ALARM_LICENSES WHERE AlarmNo = 'AR600'", false));
        Assert.Equal("", data.getPassword("AR601", "AR", "1234"));
    }

    [Fact]
    public void SettingsAndLookups()
    {
        // Text1 is padded with spaces that getSetting trims; this row's Search1 is Cnvrsn.
        data.UpdateRecord("INSERT INTO LU2_VALUES (Agency, Search1, Search2, Search3, Text1) VALUES ('PD', 'Cnvrsn', 'Letters', 'Folder', ' L:\\ltrs ')");
        data.UpdateRecord("INSERT INTO LU2_VALUES (Agency, Search1, Search2, Search3, Text1) VALUES ('<Default>', 'DefaultAgencyName', '', '', 'City Police')");
        Assert.Equal("L:\\ltrs", data.getSetting("PD", "Letters", "Folder", "none", ""));
        // An empty agency still finds the PD row, and a missing key gives back the default.
        Assert.Equal("L:\\ltrs", data.getSetting("", "Letters", "Folder", "none", ""));
        Assert.Equal("none", data.getSetting("PD", "Letters", "Other", "none", ""));
        // <Default> maps to the DefaultAgencyName text, and an agency with no name row returns its
        // own code.
        Assert.Equal("City Police", data.getAgencyFullName("<Default>"));
        Assert.Equal("PD", data.getAgencyFullName("PD"));
        Assert.Equal("0", data.getLUValuesData("PD", "nothing", "", "", "Text1", true));

        // While htAgencyValues is not yet assigned, the answer is true.
        Assert.True(data.DoesAgencyUseDefaultSettings("PD", myDataAccess.DefaultSettingTypes.FAs));
        myDataAccess.tAgencyValues t = new myDataAccess.tAgencyValues();
        t.bUseDefaultLtrs = true;
        // Once a table is assigned, an agency answers from its own entry, and agencies not in the
        // table answer false.
        data.htAgencyValues = new System.Collections.Hashtable();
        data.htAgencyValues.Add("PD", t);
        Assert.True(data.DoesAgencyUseDefaultSettings("PD", myDataAccess.DefaultSettingTypes.Ltrs));
        Assert.False(data.DoesAgencyUseDefaultSettings("PD", myDataAccess.DefaultSettingTypes.FAs));
        Assert.False(data.DoesAgencyUseDefaultSettings("SO", myDataAccess.DefaultSettingTypes.Ltrs));

        TestDb.AddPermit(data, "AR700", "Black", "", "Active", "", "");
        TestDb.AddCompany(data, "AC7", "Beta Security", "Active");
        // With an empty first name no comma is added, and a company shows its name where a
        // person's name would be.
        Assert.Equal("Black\r\n100 N Main St\r\nAustin, TX 78701", data.getNameAndAddress("AR700", "AR"));
        Assert.Equal("Beta Security\r\n9 Commerce Dr\r\nAustin, TX 78702", data.getNameAndAddress("AC7", "AC"));
        Assert.Equal("Black", data.getLastFirstName("AR700", "AR"));
        Assert.Equal("Beta Security", data.getLastFirstName("AC7", "AC"));
    }

    [Fact]
    public void ExamQuestionsAndSettingsLiveInTheirOwnFile()
    {
        string mPath = TestDb.NewFile("AlarmSchool.sql");
        myDataAccess exam = new myDataAccess("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mPath);
        // The passing score comes before the question count, and both settings land in the exam
        // file's MainSettings table.
        data.updateAlarmSchoolSettings("80", "20", mPath);
        Assert.Equal(new[] { "20", "80" }, exam.getXXFields("SELECT NumberOfQuestions, PassingScore FROM MainSettings", 2));

        // The question methods return an empty string on success and error text otherwise, as with
        // the non-numeric correct response below.
        Assert.Equal("", data.addQuestion("Who resets?", "Owner", "Police", "", "", "", "", "", "", "", "", "1", mPath));
        Assert.Equal("", data.addQuestion("When?", "Now", "Later", "", "", "", "", "", "", "", "", "2", mPath));
        string mId = exam.getOneField("SELECT AutoCount1 FROM FalseAlarmQuestions WHERE Question = 'Who resets?'", true);
        Assert.Equal("", data.updateQuestion(mId, "Who resets the alarm?", "Owner", "Police", "Company", "", "", "", "", "", "", "", "3", mPath));
        Assert.Equal("Who resets the alarm?|Company|3", exam.getOneField("SELECT Question + '|' + Answer3 + '|' + CorrectResponse FROM FalseAlarmQuestions WHERE AutoCount1 = " + mId, false));
        Assert.Equal("", data.deleteQuestion(mId, mPath));
        Assert.Equal("1", exam.getOneField("SELECT COUNT(*) FROM FalseAlarmQuestions", true));
        Assert.NotEqual("", data.addQuestion("Bad", "", "", "", "", "", "", "", "", "", "", "x", mPath));
    }

    [Fact]
    public void GenericAccess()
    {
        // UpdateRecord returns the number of rows affected, 1 here, and 0 when the statement
        // fails.
        Assert.Equal(1, data.UpdateRecord("INSERT INTO ALARM_COMPANIES (AlarmNo, CompanyName, StatusDate) VALUES ('AC9', 'Gamma', #12/1/2026#)"));
        Assert.Equal(0, data.UpdateRecord("UPDATE NO_SUCH_TABLE Set x = 1"));
        // Column names match case-insensitively, and the date column comes back as a DateTime.
        var oReader = data.myDataReader("SELECT alarmno, COMPANYNAME, StatusDate FROM ALARM_COMPANIES WHERE StatusDate BETWEEN '11/30/2026' AND '12/1/2026'");
        Assert.True(oReader.HasRows);
        Assert.True(oReader.Read());
        Assert.Equal("Gamma", oReader["CompanyName"].ToString());
        Assert.Equal(new DateTime(2026, 12, 1), (DateTime)oReader["statusdate"]);
        Assert.False(oReader.Read());
        oReader.Close();
        Assert.Null(data.myDataReader("SELECT nothing FROM nowhere"));

        DataTable dt = data.myDataTable("SELECT AlarmNo, StatusDate FROM ALARM_COMPANIES");
        Assert.Equal("AC9", dt.Rows[0]["alarmno"]);
        Assert.Equal(typeof(DateTime), dt.Columns["StatusDate"].DataType);
        DataTable dt2 = new DataTable();
        data.myDataAdapter("SELECT CompanyName FROM ALARM_COMPANIES").Fill(dt2);
        Assert.Equal("Gamma", dt2.Rows[0][0]);

        // With no row, the numeric form gives 0, and getXXFields gives an array of empty strings
        // of the requested length.
        Assert.Equal("0", data.getOneField("SELECT AlarmNo FROM ALARM_COMPANIES WHERE AlarmNo = 'none'", true));
        Assert.Equal(new[] { "", "" }, data.getXXFields("SELECT AlarmNo, CompanyName FROM ALARM_COMPANIES WHERE AlarmNo = 'none'", 2));
        // The caller closes the connection it is handed; a connection that can't be opened comes
        // back as null.
        var conn = data.getConnection();
        Assert.NotNull(conn);
        conn.Close();
        Assert.Null(new myDataAccess("Provider=SQLOLEDB").getConnection());
    }

    [Fact]
    public void AuditTrailLogsEachChangedColumnWithRtfAsText()
    {
        string mOldRtf = @"{\rtf1\ansi Old remark}";
        string mNewRtf = @"{\rtf1\ansi New remark}";
        data.UpdateRecord("INSERT INTO ALARM_COMPANIES (AlarmNo, CompanyName, Phone1, Comments, updated) VALUES ('AC5', 'Delta Co', '555', '" + mNewRtf + "', '12/10/2026')");
        // The old values come as an array of rows, each row an object array in the same column
        // order as the new reader.
        object[] oOld = new object[] { new object[] { "AC5", "Delta {East}", "555", mOldRtf, new DateTime(2026, 11, 2) } };
        var dNew = data.myDataReader("SELECT AlarmNo, CompanyName, Phone1, Comments, updated FROM ALARM_COMPANIES WHERE AlarmNo = 'AC5'");
        // Returns true and logs one audit row that lists only the columns that differ, in the form
        // Name: old -> new.
        Assert.True(new myAuditTrail(data).compareData(0, "<Default>", "AC5", "AC", "Company", "clerk", oOld, dNew));
        var dFailed = data.myDataReader("SELECT AlarmNo FROM ALARM_COMPANIES");
        // An empty old-value array makes the call return false, and the reader is closed
        // afterwards, so Read throws.
        Assert.False(new myAuditTrail(data).compareData(0, "<Default>", "AC5", "AC", "Company", "clerk", new object[0], dFailed));
        Assert.Throws<InvalidOperationException>(() => dFailed.Read());
        string[] aRow = data.getXXFields("SELECT COUNT(*), MAX(RecordType), MAX(CreatedBy), MAX(Notes) FROM ALARM_TRAIL_AUDIT", 4);
        Assert.Equal(new[] { "1", "Company", "clerk" }, new[] { aRow[0], aRow[1], aRow[2] });
        // RTF values are logged as their text, braces in a plain value stay as they are, and dates
        // show as short dates.
        Assert.Equal("CompanyName: Delta {East} -> Delta Co\r\nComments: Old remark -> New remark\r\nupdated: 11/2/2026 -> 12/10/2026\r\n", aRow[3]);
    }
}
