/*
 * Builds a new database for each call and seeds permits, contacts and companies for the tests.
 * NewFile runs the schema script into a new temp file, and Create wraps that file in the
 * myDataAccess the tests use. The Add helpers fill every other field with fixed values, and the
 * expected report and form lines depend on those values.
 */
using System;
using System.IO;

// A new database file made from the shipped schema, and the rows the tests start from.
public static class TestDb
{
    public static string SchemaFile(string mName)
    {
        // Schema files are read from App_Data under the test run's base directory, so they must be
        // present in the build output.
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", mName);
    }

    public static string NewFile(string mSchema)
    {
        // A GUID file name gives every call its own database, so tests never share rows.
        string mPath = Path.Combine(Path.GetTempPath(), "alarm-" + Guid.NewGuid().ToString("N") + ".db");
        myDataAccess d = new myDataAccess("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mPath);
        // The script is split at every semicolon and blank pieces are skipped, so no statement may
        // contain a semicolon of its own.
        foreach (string mStatement in File.ReadAllText(SchemaFile(mSchema)).Split(';'))
        {
            if (!mStatement.Trim().Equals("")) { d.UpdateRecord(mStatement); }
        }
        return mPath;
    }

    public static myDataAccess Create()
    {
        return new myDataAccess("Provider=SQLOLEDB;Data Source=" + NewFile("AlarmPermits.sql"));
    }

    public static bool AddPermit(myDataAccess d, string mAlarmNo, string mLast, string mFirst, string mStatus, string mLocation, string mMonitoredBy, string mAgency = "<Default>", string mIssued = "1/5/2026", string mExpires = "1/5/2027")
    {
        // The street, city, state, zip and phone are fixed, and the reports are checked against
        // them, for example the street number 100 on forms.
        return d.addLicenseRecordFull(mAgency, mAlarmNo, mLast, mFirst, "", "100", "N", "Main", "St", "",
            "", "Austin", "TX", "78701", "(512) 555-0100", "", mStatus, mLocation,
            mMonitoredBy, "", "", "", "", mIssued, mExpires, "", "", "", "", "", "", "", "", "", "", "", "",
            0, 0, 0, 0, 0, 0, "", "", "", "", "", "", "", "", "", "Burglar", 0);
    }

    public static void AddContact(myDataAccess d, string mAlarmNo, string mPersonType, string mLast, string mFirst, string mPhone1)
    {
        // Every contact goes to the default agency with street number 5 and a fixed address, which
        // the responsible-party detail lines print.
        d.addRelatedNameRecord("<Default>", mAlarmNo, mPersonType, "AR", mLast, mFirst, "", "5", "", "Elm", "St", "",
            "", "Austin", "TX", "78701", mPhone1, "", "", "", 0, "", "", "", "", "", "", "", "", "", "", "", 0, "", "", "", "", "");
    }

    public static void AddCompany(myDataAccess d, string mAlarmNo, string mName, string mStatus)
    {
        // Every company gets the default agency and a fixed address and phone, which the
        // monitored-by labels and the company form print.
        d.UpdateRecord("INSERT INTO ALARM_COMPANIES (Agency, AlarmNo, CompanyName, CurrentStatus, StrNum, FullStreet, City, State, Zip, Phone1) VALUES " +
            "('<Default>', '" + mAlarmNo + "', '" + mName + "', '" + mStatus + "', '9', 'Commerce Dr', 'Austin', 'TX', '78702', '(512) 555-0900')");
    }
}
