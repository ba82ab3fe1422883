// An example of the library, doing what the site's pages did: it makes a database from the shipped schema,
// registers two permits, bills false alarms to one of them, records a payment, writes the Top Offenders
// report and prints the report's text.
using System;
using System.IO;

/// <summary>
/// Main drives one myDataAccess object through steps that must run in this order: the schema script
/// and the '&lt;Default&gt;' lookup rows first, then Register for each permit, then billing,
/// payment and the report, each reading what the earlier steps stored. Register returns the alarm
/// number that later calls key on. The payment and report calls take the same object's connection.
/// </summary>
public static class Example
{
    public static void Main()
    {
        string mFolder = Path.Combine(Path.GetTempPath(), "alarm-permits-example");
        Directory.CreateDirectory(mFolder);
        string mDatabase = Path.Combine(mFolder, "alarms.db");
        // Deleting the database left by an earlier run lets the schema script create its tables
        // afresh; File.Delete does nothing when the file does not exist.
        File.Delete(mDatabase);
        myDataAccess data = new myDataAccess("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mDatabase);
        // The script is split at every semicolon, so no statement in it may contain a semicolon of
        // its own, even inside a quoted string.
        foreach (string mStatement in File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "AlarmPermits.sql")).Split(';'))
        {
            if (!mStatement.Trim().Equals("")) { data.UpdateRecord(mStatement); }
        }
        data.UpdateRecord("INSERT INTO LU2_DEFAULT (Agency, ARPrefix, NextARNumber) VALUES ('<Default>', 'AR', 1001)");
        data.UpdateRecord("INSERT INTO LU2_VALUES (Agency, Search1, Search2, Search3, Text1) VALUES ('<Default>', 'DefaultAgencyName', '', '', 'City Police Department')");
        data.UpdateRecord("INSERT INTO LU2_ALARM_LETTERS (Agency, LetterType, Charge, MarkLetterAsSent) VALUES ('<Default>', 'False Alarm Invoice', 75, -1)");

        // the registration page
        string mSmith = Register(data, "Smith", "Ann", "120", "Oak");
        string mJones = Register(data, "Jones", "Bob", "7", "Elm");
        Console.WriteLine("Registered " + mSmith + " (Smith) and " + mJones + " (Jones)");

        // the false-alarm billing page: three alarms at the Smiths'
        string mFirstInvoice = "";
        // i runs 3, 2, 1, so the alarms are dated three, two and one days ago, oldest first, while
        // 4 - i passes 1, 2, 3 for that argument.
        for (int i = 3; i >= 1; i--)
        {
            string mInvoiceNo = data.addActionRecord("<Default>", mSmith, "AR", "False Alarm Invoice", "75", "0", "0", "0", true,
                "2026-" + i, DateTime.Today.AddDays(-i).ToShortDateString(), 0, -1, 4 - i, "", "", 0, "", "", "", "", 0, 0, 0);
            // Only the first pass (i = 3, the oldest alarm) sets this, because later passes find
            // it non-empty.
            if (mFirstInvoice.Equals("")) { mFirstInvoice = mInvoiceNo; }
            Console.WriteLine("Billed invoice " + mInvoiceNo + " to " + mSmith);
        }

        // the cashier's page: the first invoice is paid
        data.addPaymentRecord("<Default>", mSmith, "AR", mFirstInvoice, 75, DateTime.Today.ToShortDateString(), "1042", "Payment", "Check", "", "", data.connection, "cashier");
        // The invoice number goes into the SQL unquoted, so this works only while it is numeric
        // text.
        data.UpdateRecord("UPDATE ALARM_ACTIONS Set Payment = 75, isOutstanding = 0 WHERE InvoiceNo = " + mFirstInvoice);
        Console.WriteLine("Recorded a payment of $75.00 on invoice " + mFirstInvoice);

        // the reports page
        string mReport = new myReports().topOffenders("<Default>", DateTime.Today.AddDays(-30).ToShortDateString(), DateTime.Today.ToShortDateString(),
            Path.Combine(mFolder, "TopOffenders.pdf"), data.connection, "1", ">=", "", "ALL", false);
        Console.WriteLine();
        // The 30-day window ending today covers all three alarms; the string topOffenders returns
        // is read as a file path and its whole text is printed.
        Console.WriteLine(File.ReadAllText(mReport));
    }

    private static string Register(myDataAccess data, string mLastName, string mFirstName, string mStrNum, string mStreet)
    {
        string mAlarmNo = data.getNextARACNum(myDataAccess.NumChoices.ARNum, "<Default>");
        data.addLicenseRecordFull("<Default>", mAlarmNo, mLastName, mFirstName, "", mStrNum, "", mStreet, "St", "", "", "Austin", "TX", "78701",
            data.fixPhone("5125550100"), "", "Active", "Residential", "", "", "", "", "", DateTime.Today.ToShortDateString(), DateTime.Today.AddYears(1).ToShortDateString(),
            "", "", "", "", "", "", "", "", "", "", "", "", 0, 0, 0, 0, 0, 0, "", "", "", "", "", "", "", "", "", "Burglar", 0);
        return mAlarmNo;
    }
}
