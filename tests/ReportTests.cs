/*
 * Runs each myReports report against a seeded database and checks the text written to a temp file.
 * It also checks that a report returns an empty string when nothing matches and throws when its
 * target folder does not exist. Most tests first call Billed, which seeds two permits in different
 * agencies, three false-alarm invoices, one partial payment and the matching responses, and every
 * expected dollar figure comes from that set. Dates are made relative to today and percents use
 * the current culture, so the expected strings match the locale the tests run under.
 */
using System;
using System.IO;
using Xunit;

public class ReportTests
{
    private readonly myDataAccess data = TestDb.Create();
    private readonly myReports reports = new myReports();
    private readonly string mFile = Path.Combine(Path.GetTempPath(), "rpt-" + Guid.NewGuid().ToString("N") + ".pdf");
    // a report that cannot be written fails, unlike one that finds nothing
    private readonly string mMissing = Path.Combine(Path.GetTempPath(), "no-folder-" + Guid.NewGuid().ToString("N"), "rpt.pdf");
    /// <summary>
    /// ToShortDateString follows the current culture, so Today and Ago give dates in the same form
    /// the reports print.
    /// </summary>
    private static readonly string Today = DateTime.Today.ToShortDateString();
    /// <summary>
    /// Invoice numbers returned by addActionRecord in Billed. Tests use them to update, pay or link
    /// specific invoices.
    /// </summary>
    private string mInvoiceA, mInvoiceB, mInvoiceC;

    private static string Ago(int n)
    {
        return DateTime.Today.AddDays(-n).ToShortDateString();
    }

    /// <summary>
    /// The "p" format multiplies by 100 and applies the culture's percent pattern. Pct(0.5)
    /// therefore matches whatever the report prints for one half, with no percent symbol or spacing
    /// hard-coded.
    /// </summary>
    private static string Pct(double d)
    {
        return d.ToString("p");
    }

    // Brown (agency <Default>) has two false alarms, $50 (paid $20) and $75; Gray (agency SO) one of $50.
    private void Billed()
    {
        // Sets the default agency's display name, which reports print on their Agency line.
        data.UpdateRecord("INSERT INTO LU2_VALUES (Agency, Search1, Search2, Search3, Text1) VALUES ('<Default>', 'DefaultAgencyName', '', '', 'City Police')");
        // Defines the 1st False Alarm letter for the default agency with a charge of 50. The
        // invoices below use this letter type.
        data.UpdateRecord("INSERT INTO LU2_ALARM_LETTERS (Agency, LetterType, LetterUse, MacroGroup, SendTo, Charge, MarkLetterAsSent) VALUES ('<Default>', '1st False Alarm', 'AR FA', 'False Alarms', 'Responsible Party [Default]', 50, -1)");
        TestDb.AddCompany(data, "AC1", "Acme Alarms", "Active");
        TestDb.AddPermit(data, "AR1", "Brown", "Cy", "Active", "Residential", "AC1");
        // AR2 has no monitoring company and belongs to agency SO, so reports limited to <Default>
        // leave it out.
        TestDb.AddPermit(data, "AR2", "Gray", "Di", "Active", "Business", "", "SO");
        TestDb.AddContact(data, "AR1", "Responsible Party", "Knight", "Carl", "(512) 555-0111");
        // Invoice A is 50 for AR1 on case C-1 three days ago, B is 75 for AR1 on C-2 two days ago,
        // and C is 50 for AR2 on C-3 yesterday. With $20 paid on A, AR1 owes 30 + 75 = 105, and
        // the total owed is 105 + 50 = 155.
        mInvoiceA = data.addActionRecord("<Default>", "AR1", "AR", "1st False Alarm", "50", "0", "0", "0", true, "C-1", Ago(3), 0, -1, 1, "", "", 0, "", "", "", "", 0, 0, 0);
        mInvoiceB = data.addActionRecord("<Default>", "AR1", "AR", "1st False Alarm", "75", "0", "0", "0", true, "C-2", Ago(2), 0, -1, 2, "", "", 0, "", "", "", "", 0, 0, 0);
        mInvoiceC = data.addActionRecord("SO", "AR2", "AR", "1st False Alarm", "50", "0", "0", "0", true, "C-3", Ago(1), 0, -1, 1, "", "", 0, "", "", "", "", 0, 0, 0);
        // The invoice's Payment column is set directly and a payment row is also recorded, so both
        // the invoice and the payment records hold the $20.
        data.UpdateRecord("UPDATE ALARM_ACTIONS Set Payment = 20 WHERE InvoiceNo = " + mInvoiceA);
        data.addPaymentRecord("<Default>", "AR1", "AR", mInvoiceA, 20, Ago(1), "101", "Payment", "Check", "", "Mail", data.connection, "clerk");
        // Only case C-1 has a time, which is why only its top-offenders detail line carries an
        // @time suffix.
        Response("<Default>", "C-1", "AR1", "BURG", "FALSE", Ago(3), "10:15");
        Response("<Default>", "C-2", "AR1", "PANIC", "FALSE", Ago(2), "");
        Response("SO", "C-3", "AR2", "BURG", "CANCEL", Ago(1), "");
    }

    private void Response(string mAgency, string mCaseNo, string mAlarmNo, string mType, string mClearance, string mDate, string mTime)
    {
        // Every seeded response has IgnoreAlarm 0 and the same location and address, which the
        // case-number report reads back.
        data.UpdateRecord("INSERT INTO ALARM_RESPONSES (Agency, CaseNo, AlarmNo, IncidentType, Clearance, IncidentDate, IncidentTime, IncidentLocation, FullAddress, IgnoreAlarm) VALUES ('" +
            mAgency + "', '" + mCaseNo + "', '" + mAlarmNo + "', '" + mType + "', '" + mClearance + "', '" + mDate + "', '" + mTime + "', 'Front door', '100 N Main St', 0)");
    }

    private string Text(string mPath)
    {
        // Checks that the returned path is the requested file before reading it. A report that
        // returned an empty string therefore fails on this assert and never tries to read a file.
        Assert.Equal(mFile, mPath);
        return File.ReadAllText(mPath);
    }

    [Fact]
    public void ReceivingLettersListsStatusThenLetterWithChargedAndOwed()
    {
        Billed();
        string mText = Text(reports.receivingLetters("<ALL>", "1st False Alarm", "ALL", Ago(30), Today, mFile, data.connection));
        Assert.Contains("Account / Number | Account Name | Current / Status | Letter / Sent | Amount / Charged | Total / Owed", mText);
        // Total Owed is per invoice. Invoice A was 50 with 20 paid, so 30 is owed, while AR2's 50
        // is unpaid.
        Assert.Contains("AR1 | Brown, Cy | Active | 1st False Alarm | $50.00 | $30.00", mText);
        Assert.Contains("AR2 | Gray, Di | Active | 1st False Alarm | $50.00 | $50.00", mText);
        // A letter type with no matching letters gives an empty string instead of a file path.
        Assert.Equal("", reports.receivingLetters("<ALL>", "Revoked_Flag_Set", "ALL", Ago(30), Today, mFile, data.connection));
        Assert.ThrowsAny<Exception>(() => reports.receivingLetters("<ALL>", "1st False Alarm", "ALL", Ago(30), Today, mMissing, data.connection));
    }

    [Fact]
    public void DelinquentAccountsTotalsOwedAndSkipsBankrupt()
    {
        Billed();
        // -1 is the stored true value. Marking AR2 bankrupt must remove it from the list entirely.
        data.UpdateRecord("UPDATE ALARM_LICENSES Set Bankrupt = -1 WHERE AlarmNo = 'AR2'");
        string mText = Text(reports.delinquentAccounts("<ALL>", Ago(30), Today, mFile, data.connection));
        Assert.Contains("AR1 / Active | Brown, Cy / 100 N Main St / Austin, TX 78701", mText);
        // Without a threshold argument the report prints $1.00 as its minimum. AR1's 105 owed (50
        // - 20 + 75) appears both for the date range and as the grand total, with its two false
        // alarms in range.
        Assert.Contains("Outstanding >=: | $1.00", mText);
        Assert.Contains("Outstanding (Given Date Range) | $105.00 / Outstanding (Grand Total) | $105.00 / False Alarms (Given Date Range) | 2", mText);
        Assert.DoesNotContain("AR2", mText);
        Assert.ThrowsAny<Exception>(() => reports.delinquentAccounts("<ALL>", Ago(30), Today, mMissing, data.connection));
    }

    [Fact]
    public void AlarmStatsCountsByAlarmCountDispatchAndLocation()
    {
        Billed();
        string mText = Text(reports.alarmStats("<Default>", Ago(30), Today, mFile, data.connection, ""));
        Assert.Contains("Agency: | City Police", mText);
        // Rows are keyed by the alarm's number for that account. The first-alarm row has one alarm
        // (half of two), $50 charged, $30 owed and 20/50 = 40% collected. The second has $75
        // unpaid, so 0%. The total row shows 2 alarms, $125, $105 and 20/125 = 16%.
        Assert.Contains("1 | 1 | " + Pct(0.5) + " | $50.00 | $30.00 | " + Pct(0.4), mText);
        Assert.Contains("2 | 1 | " + Pct(0.5) + " | $75.00 | $75.00 | " + Pct(0), mText);
        Assert.Contains(" | 2 |  | $125.00 | $105.00 | " + Pct(20.0 / 125), mText);
        Assert.Contains("Total Accounts in the system thru " + Today + ": |  |  |  | 2", mText);
        // Incident type and clearance from the responses form the dispatch categories. Only C-2 is
        // PANIC / FALSE.
        Assert.Contains("PANIC / FALSE | 1 | $75.00 | $75.00 | " + Pct(0), mText);
        // Both of AR1's alarms fall under its Residential location type.
        Assert.Contains("Residential | 2 | $125.00 | $105.00 | " + Pct(20.0 / 125), mText);

        // an access limit holds for the percent of all alarms and for each category
        mText = Text(reports.alarmStats("<ALL>", Ago(30), Today, mFile, data.connection, "ALARM_LICENSES.AlarmNo = 'AR1'"));
        // With the limit only AR1's alarms count, so its first alarm is still 1 of 2, or 50%.
        // AR2's BURG case C-3 does not add to the BURG row, and its Business location does not
        // appear.
        Assert.Contains("1 | 1 | " + Pct(0.5) + " | $50.00 | $30.00", mText);
        Assert.Contains("BURG | 1 | $50.00 | $30.00", mText);
        Assert.DoesNotContain("Business", mText);
        Assert.ThrowsAny<Exception>(() => reports.alarmStats("<Default>", Ago(30), Today, mMissing, data.connection, ""));
    }

    [Fact]
    public void AccountsListShowsAlarmsAndOwedAndWritesCsvForAlarmCompanies()
    {
        Billed();
        // Name search "Br" plus an extra WHERE condition keeps only AR1. The call also writes a
        // CSV beside the file, with .CSV in place of .pdf.
        string mText = Text(reports.accountsList("Br", "name", data.connection, mFile, "AlarmNo LIKE 'AR%'"));
        Assert.Contains("AR1 | Brown, Cy / 100 N Main St / Current Status: Active | 2 / $105.00", mText);
        Assert.DoesNotContain("Gray", mText);
        string mCsv = File.ReadAllText(mFile.Replace(".pdf", ".CSV"));
        // The CSV has one header line and one line per account, with the outstanding amount
        // formatted as currency.
        Assert.Equal("Account,LastName,FirstName,Address,City,State,Zip,Phone1,Status,Alarms,Outstanding\r\n" +
            "AR1,Brown,Cy,100 N Main St,Austin,TX,78701,(512) 555-0100,Active,2,$105.00\r\n", mCsv);
        // A search that matches no account gives an empty string.
        Assert.Equal("", reports.accountsList("Zz", "name", data.connection, mFile, ""));
    }

    [Fact]
    public void TopOffendersKeepsToTheAgencyWithDetails()
    {
        Billed();
        // Agency <Default> with a minimum of 1 and >= keeps only AR1, since AR2 belongs to SO. The
        // contact and case detail lines checked below come from this call, which passes true as
        // its last argument.
        string mText = Text(reports.topOffenders("<Default>", Ago(30), Today, mFile, data.connection, "1", ">=", "", "ALL", true));
        Assert.Contains("Agency | City Police", mText);
        Assert.Contains("AR1 | Brown, Cy | 2 | $125.00 | $105.00", mText);
        // The RP line shows the responsible party's address from TestDb.AddContact.
        Assert.Contains("    RP | Knight, Carl / 5 Elm St / Austin, TX 78701", mText);
        // Cases are joined with " / ". Each case shows its number, its date with @time only when a
        // time was stored, its type and status, and then two counters that go 1 and then 2.
        Assert.Contains("C-1 | " + Ago(3) + "@10:15 | BURG | Counted | 1 | 1 / C-2 | " + Ago(2) + " | PANIC | Counted | 2 | 2", mText);
        // One account, two alarms, $125 charged and $105 owed.
        Assert.Contains("Totals | 1 | 2 | $125.00 | $105.00", mText);
        Assert.DoesNotContain("Gray", mText);
        Assert.ThrowsAny<Exception>(() => reports.topOffenders("<Default>", Ago(30), Today, mMissing, data.connection, "1", ">=", "", "ALL", true));
    }

    [Fact]
    public void TopOffendersOldUsesTheSearchTypeAndMinimum()
    {
        Billed();
        // With > and 1, AR1's two alarms qualify and AR2's single alarm does not.
        string mText = Text(reports.topOffendersOld("<ALL>", Ago(30), Today, mFile, data.connection, "1", ">", "", "ALL"));
        Assert.Contains("AR1 | Brown, Cy | 2 | $125.00 | $105.00", mText);
        Assert.DoesNotContain("AR2", mText);
        // Agency SO holds only AR2 with one alarm, so nothing is over the minimum and the result
        // is an empty string.
        Assert.Equal("", reports.topOffendersOld("SO", Ago(30), Today, mFile, data.connection, "1", ">", "", "ALL"));
        Assert.ThrowsAny<Exception>(() => reports.topOffendersOld("<ALL>", Ago(30), Today, mMissing, data.connection, "1", ">", "", "ALL"));
    }

    [Fact]
    public void AgingReportPutsWhatIsOwedIntoAgeBuckets()
    {
        Billed();
        // Two age brackets for the default agency: 30 to 59 days, and 60 with -1 as the upper end,
        // which the header shows as 60+. Ages below the first bracket form the 0/29 column.
        data.UpdateRecord("INSERT INTO LU2_VALUES (Agency, Search1, Search2, iValue2, iValue3) VALUES ('<Default>', 'AutoProcess', 'Delinquents', 30, 59)");
        data.UpdateRecord("INSERT INTO LU2_VALUES (Agency, Search1, Search2, iValue2, iValue3) VALUES ('<Default>', 'AutoProcess', 'Delinquents', 60, -1)");
        // Invoice B was lettered 45 days ago, so its $75 falls in 30/59. Invoice C, lettered 90
        // days ago, falls in 60+, and invoice A's $30 owed lands in 0/29.
        data.UpdateRecord("UPDATE ALARM_ACTIONS Set DateLetterSent = '" + Ago(45) + "' WHERE InvoiceNo = " + mInvoiceB);
        // The doubled quote is SQL escaping, so invoice C's agency is stored with an apostrophe.
        // Under <ALL> its $50 must still be reported.
        data.UpdateRecord("UPDATE ALARM_ACTIONS Set DateLetterSent = '" + Ago(90) + "', Agency = 'St. John''s' WHERE InvoiceNo = " + mInvoiceC);
        string mText = Text(reports.AgingReport("<ALL>", "", "", mFile, data.connection));
        Assert.Contains("Account / Number | Account Name | 0/29 | 30/59 | 60+ | Total", mText);
        Assert.Contains("AR1 | Brown, Cy | $30.00 | $75.00 | $0.00 | $105.00\r\nAR2 | Gray, Di | $0.00 | $0.00 | $50.00 | $50.00", mText);
        // The column totals are 30, 75 and 50, and the grand total is 155.
        Assert.Contains("Totals |  | $30.00 | $75.00 | $50.00 | $155.00", mText);
        Assert.ThrowsAny<Exception>(() => reports.AgingReport("<ALL>", "", "", mMissing, data.connection));
    }

    [Fact]
    public void AccountsWithEscrowTotalsPermitsAndCompanies()
    {
        Billed();
        // With only the company holding escrow, the checked output is the company section: AC1
        // with $12.50 escrow and $0.00 owed.
        data.UpdateRecord("UPDATE ALARM_COMPANIES Set Escrow = 12.5 WHERE AlarmNo = 'AC1'");
        Assert.Contains("AC1 | Acme Alarms | $12.50 | $0.00\r\nTotals | 1 | $12.50 | $0.00", Text(reports.AccountsWithEscrow("<ALL>", mFile, data.connection)));
        data.UpdateRecord("UPDATE ALARM_LICENSES Set Escrow = 40 WHERE AlarmNo = 'AR1'");
        string mText = Text(reports.AccountsWithEscrow("<ALL>", mFile, data.connection));
        Assert.Contains("AR1 | Brown, Cy | $40.00 | $105.00\r\nTotals | 1 | $40.00 | $105.00", mText);
        Assert.Contains("AC1 | Acme Alarms | $12.50 | $0.00", mText);
        // Grand totals add both sections: 2 accounts, 40 + 12.50 = 52.50 escrow and 105 owed.
        Assert.Contains("Grand Totals | 2 | $52.50 | $105.00", mText);
        data.UpdateRecord("UPDATE ALARM_LICENSES Set Escrow = 5 WHERE AlarmNo = 'AR2'");
        // For agency SO only AR2 appears. Its Totals line is followed directly by a blank line and
        // Grand Totals, so no company section appears, since AC1 is in <Default>.
        Assert.Contains("AR2 | Gray, Di | $5.00 | $50.00\r\nTotals | 1 | $5.00 | $50.00\r\n\r\nGrand Totals", Text(reports.AccountsWithEscrow("SO", mFile, data.connection)));
        Assert.ThrowsAny<Exception>(() => reports.AccountsWithEscrow("<ALL>", mMissing, data.connection));
    }

    [Fact]
    public void WorkloadSnapshotComparesPeriodsAndCollections()
    {
        Billed();
        string mText = Text(reports.WorkloadSnapshot(Ago(30), Today, "<ALL>", data, data.connection, mFile));
        Assert.Contains("Total Residential Registrations Entered | 2 | 0 | 2", mText);
        // Charges add all three invoices across agencies: 50 + 75 + 50 = 175. Collected is the $20
        // payment, which leaves 155 outstanding and a collections rate of 20/175.
        Assert.Contains("Total False Alarms Charges | $175.00 | $0.00 | $175.00", mText);
        Assert.Contains("Total Collected | $20.00 | $0.00 | $20.00", mText);
        Assert.Contains("Outstanding invoices to date for date range charged |   | $155.00", mText);
        Assert.Contains("Collections rate to date for date range of invoices charged |   | " + Pct(20.0 / 175), mText);
        // An empty start date makes the report return an empty string.
        Assert.Equal("", reports.WorkloadSnapshot("", Today, "<ALL>", data, data.connection, mFile));
        // Fee rows supply the license types that registrations are broken down by. The expected
        // text lists Business once, although two agencies have a row for it.
        data.UpdateRecord("INSERT INTO LU2_LICENSE_FEE (Agency, LicenseType) VALUES ('<Default>', 'Residential')");
        data.UpdateRecord("INSERT INTO LU2_LICENSE_FEE (Agency, LicenseType) VALUES ('<Default>', 'Business')");
        data.UpdateRecord("INSERT INTO LU2_LICENSE_FEE (Agency, LicenseType) VALUES ('SO', 'Business')");
        // A 15 escrow credit with invoice number "0". It is counted under other collections as 15
        // of 20 + 15 = 35 collected.
        data.addPaymentRecord("SO", "AR2", "AR", "0", 15, Ago(1), "102", "Escrow Credit", "Check", "", "Mail", data.connection, "clerk");
        mText = Text(reports.WorkloadSnapshot(Ago(30), Today, "<ALL>", data, data.connection, mFile));
        Assert.Contains("Business | 1 | 0 | 1\r\n           Residential | 1 | 0 | 1\r\n           Total | 2 | 0 | 2", mText);
        Assert.Contains("Escrow Credit (1) | $15.00", mText);
        Assert.Contains("Other Collections: (" + Pct(15.0 / 35) + ") (" + Pct(0) + ") (" + Pct(15.0 / 35) + ") | $15.00 | $0.00 | $15.00", mText);
        // every charge appealed, while payments stand
        data.UpdateRecord("UPDATE ALARM_ACTIONS Set Adjudication = Charge");
        // Pct(20.0 / 0) formats double positive infinity. The report must not print that as the
        // rate when adjudication matches every charge.
        Assert.DoesNotContain("invoices charged |   | " + Pct(20.0 / 0), Text(reports.WorkloadSnapshot(Ago(30), Today, "<ALL>", data, data.connection, mFile)));
        Assert.ThrowsAny<Exception>(() => reports.WorkloadSnapshot(Ago(30), Today, "<ALL>", data, data.connection, mMissing));
    }

    [Fact]
    public void PaymentTallyTotalsPaymentsByDateAndCategory()
    {
        Billed();
        // A $30 card payment and a -5 void on invoice B on the same day.
        data.addPaymentRecord("<Default>", "AR1", "AR", mInvoiceB, 30, Ago(1), "102", "Payment", "Card", "", "Online", data.connection, "clerk");
        data.addPaymentRecord("<Default>", "AR1", "AR", mInvoiceB, -5, Ago(1), "103", "Void Payment", "Card", "", "Online", data.connection, "clerk");
        string mText = Text(reports.paymentTally("<ALL>", Ago(30), Today, mFile, data.connection));
        Assert.Contains("101 | " + Ago(1) + " | " + mInvoiceA + " | AR1 | Brown, Cy | $20.00 |  Payment", mText);
        // Two payments total 20 + 30 = 50. The void stays out of the totals, and its receipt 103
        // does not appear at all.
        Assert.Contains("Totals (Payments/Escrow Credits ONLY} |  |  |  | 2 | $50.00 |", mText);
        // By payment type Card comes before Check, with 30 and 20 adding up to the same $50.
        Assert.Contains("Card |  |  |  |  | $30.00\r\nCheck |  |  |  |  | $20.00\r\nTotals |  |  |  |  | $50.00", mText);
        Assert.DoesNotContain("103", mText);
        Assert.ThrowsAny<Exception>(() => reports.paymentTally("<ALL>", Ago(30), Today, mMissing, data.connection));
    }

    [Fact]
    public void AlarmsByDispatchGroupsActionsByDispatchCode()
    {
        Billed();
        // The tripled quotes store the code list already quoted, as 'BURG'. The Panic group lists
        // two codes.
        data.UpdateRecord("INSERT INTO LU2_VALUES (Agency, Search1, Text1, Notes) VALUES ('<Default>', 'DispatchCodes', 'Burglary', '''BURG''')");
        data.UpdateRecord("INSERT INTO LU2_VALUES (Agency, Search1, Text1, Notes) VALUES ('<Default>', 'DispatchCodes', 'Panic', '''PANIC'',''HOLDUP''')");
        string mText = Text(reports.alarmsByDispatch("<ALL>", Ago(30), Today, mFile, data.connection, ""));
        Assert.Contains("Burglary | 'BURG'", mText);
        // The BURG case C-1 is invoice A: 1 alarm, $50 charged, $20 paid and $30 owed.
        Assert.Contains("Burglary | 1st False Alarm | 1 | $50.00 | $20.00 | $30.00\r\nSubtotals |  | 1 | $50.00 | $20.00 | $30.00", mText);
        Assert.Contains("Panic | 2 | 1 | $75.00 | $0.00 | $75.00", mText);
        // Totals count only invoices A and B: 2 alarms, $125 charged, $20 paid and $105 owed.
        // Invoice C still appears in the Business location line below.
        Assert.Contains("Totals |  | 2 | $125.00 | $20.00 | $105.00", mText);
        Assert.Contains("Residential | 1st False Alarm | 2 | $125.00 | $20.00 | $105.00", mText);
        Assert.Contains("Business | 1st False Alarm | 1 | $50.00 | $0.00 | $50.00", mText);
        Assert.DoesNotContain("limited to events with a charge", mText);
        // Passing "Y" as the last argument adds the note that permit actions are limited to a
        // charge above zero.
        Assert.Contains("Permitting-related actions limited to events with a charge > 0", Text(reports.alarmsByDispatch("<ALL>", Ago(30), Today, mFile, data.connection, "Y")));
        Assert.ThrowsAny<Exception>(() => reports.alarmsByDispatch("<ALL>", Ago(30), Today, mMissing, data.connection, ""));
    }

    [Fact]
    public void HearingShowsAccountTotalsRtfCommentsAndInvoices()
    {
        Billed();
        // The C# escapes leave an RTF document in Comments, and the report must print only its
        // text.
        data.UpdateRecord("INSERT INTO ALARM_HEARINGS (Agency, AlarmNo, LicType, HearingDate, HearingTime, Comments) VALUES ('<Default>', 'AR1', 'AR', '" + Ago(1) +
            "', '9:00 AM', '{\\rtf1\\ansi Owner showed the repair bill}')");
        // The new database holds only this hearing, so MAX returns its number.
        string mHearingNo = data.getOneField("SELECT MAX(HearingNumber) FROM ALARM_HEARINGS", true);
        // A Hearing action tied to that hearing number. Its amounts of 35 and 10 show on the
        // hearing line.
        data.addActionRecord("<Default>", "AR1", "AR", "Hearing", "35", "10", "0", "0", false, "", "", 0, 0, 0, "", "", 0, "", "", "", "", 0, Convert.ToInt32(mHearingNo), 0);
        // Links invoice B to the hearing with 75 charged and 25 adjudicated. AdjudicationGranted
        // -1 prints as Y.
        data.UpdateRecord("INSERT INTO ALARM_HEARINGS_INVOICES (HearingNumber, InvoiceNo, CaseNo, Charged, Adjudicated, Refunded, AdjudicationGranted, InvoiceNoComments) VALUES (" +
            mHearingNo + ", " + mInvoiceB + ", 'C-2', 75, 25, 0, -1, 'repair shown')");
        string mText = Text(reports.doHearing(mHearingNo, data, mFile));
        Assert.Contains("Hearing No: " + mHearingNo, mText);
        Assert.Contains("Name: | Brown\r\nAddress: | 100 N Main St\r\n | Austin, TX 78701\r\nStatus: | Active", mText);
        Assert.Contains(mHearingNo + " | " + Ago(1) + " / 9:00 AM | $35.00 | $10.00 | $0.00", mText);
        Assert.Contains("Comments: | Owner showed the repair bill", mText);
        Assert.Contains(mInvoiceB + " | C-2 | $75.00 | $25.00 | $0.00 | Y | repair shown", mText);
        // A hearing number that matches nothing gives an empty string.
        Assert.Equal("", reports.doHearing("x", data, mFile));
        Assert.ThrowsAny<Exception>(() => reports.doHearing(mHearingNo, data, mMissing));
    }

    [Fact]
    public void CaseNumberShowsTheResponseAndItsPermit()
    {
        Billed();
        string mText = Text(reports.doCaseNo("C-1", data, mFile));
        Assert.Contains("AlarmNo: | AR1\r\nCaseNo: | C-1\r\nFull Address: | 100 N Main St\r\nIncident Location: | Front door", mText);
        // The incident date is followed by the name of its weekday.
        Assert.Contains("Incident Date: | " + Ago(3) + " - " + DateTime.Today.AddDays(-3).DayOfWeek, mText);
        Assert.Contains("IncidentType: | BURG", mText);
        Assert.Contains("Name: | Brown", mText);
        // The case lookup ignores letter case, and the report echoes the number as it was typed.
        Assert.Contains("AlarmNo: | AR1\r\nCaseNo: | c-1\r\nFull Address: | 100 N Main St", Text(reports.doCaseNo("c-1", data, mFile)));
        // An unknown case number gives an empty string.
        Assert.Equal("", reports.doCaseNo("C-9", data, mFile));
        Assert.ThrowsAny<Exception>(() => reports.doCaseNo("C-1", data, mMissing));
    }

    [Fact]
    public void RegistrationShowsPermitRtfCommentsAndContacts()
    {
        Billed();
        // PhoneCaptions packs three-letter captions: Hom goes with phone 1, and Wrk with the empty
        // phone 2.
        data.UpdateRecord("UPDATE ALARM_LICENSES Set PhoneCaptions = 'HomWrk', Comments = '{\\rtf1\\ansi Gate code 1234}' WHERE AlarmNo = 'AR1'");
        TestDb.AddContact(data, "AR1", "Key Holder", "Wright", "Eve", "(512) 555-0122");
        string mText = Text(reports.doRegistration("AR", "AR1", data, mFile));
        Assert.Contains("Name: | Brown, Cy\r\nAddress: | 100 N Main St / Austin, TX 78701\r\nPhones | Hom (512) 555-0100 / Wrk", mText);
        // The RTF wrapper is removed from the comments. Text that is not RTF prints unchanged,
        // even when it contains braces, as the later check shows.
        Assert.Contains("Comments | Gate code 1234", mText);
        Assert.Contains("Responsible Party: | Knight, Carl | Ph1 (512) 555-0111", mText);
        Assert.Contains("Key Holder: | Wright, Eve | Ph1 (512) 555-0122", mText);
        // An empty or unknown account number gives an empty string.
        Assert.Equal("", reports.doRegistration("AR", "", data, mFile));
        Assert.Equal("", reports.doRegistration("AR", "AR9", data, mFile));
        data.UpdateRecord("UPDATE ALARM_LICENSES Set Comments = 'Gate {side}' WHERE AlarmNo = 'AR1'");
        Assert.Contains("Comments | Gate {side}", Text(reports.doRegistration("AR", "AR1", data, mFile)));
        Assert.ThrowsAny<Exception>(() => reports.doRegistration("AR", "AR1", data, mMissing));
    }

    [Fact]
    public void BlockNagWritesItsText()
    {
        // Splitting on the phrase and subtracting one counts how often it appears, which must be
        // four times.
        Assert.Equal(4, Text(reports.blockNag(mFile)).Split(new[] { "Test test, test text, test text" }, StringSplitOptions.None).Length - 1);
    }

    [Fact]
    public void FileNameAndPdfPath()
    {
        // Only the shape of the name is checked: the account prefix and an underscore, with no
        // slash, colon or space.
        string mName = reports.getFileName("AR1");
        Assert.StartsWith("AR1_", mName);
        Assert.DoesNotContain("/", mName);
        Assert.DoesNotContain(":", mName);
        Assert.DoesNotContain(" ", mName);
        // The PDF path replaces the page's file name with a PDFs folder in the same directory and
        // adds .pdf to the given name.
        Assert.Equal("C:\\site\\admin\\PDFs\\AR1_x.pdf", reports.getPDFPath("C:\\site\\admin\\report.aspx", "AR1_x"));
    }
}
