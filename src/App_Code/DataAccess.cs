/*
 * Reads and writes an OleDb database named by a connection string: accounts in ALARM_LICENSES and
 * ALARM_COMPANIES, their related names, action and invoice rows, notes, payments, audit rows and
 * LU2 lookup values, plus exam questions in a Jet file given by path. Small helpers (myDataReader,
 * getOneField, getXXFields, UpdateRecord) run SQL text built with sqlText, while the insert and
 * update methods bind positional ? parameters on connections they open and close themselves.
 * addActionRecord is the busiest path: it inserts an action row, finds its new InvoiceNo, applies
 * that letter type's rules to the account, posts reminder notes and calls itself for linked
 * letters. The state shared across calls is the connection string, the per-agency settings table
 * and a static lock around number allocation.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

/// <summary>
/// One instance carries one connection string, and most methods open a fresh OleDbConnection from
/// it per call. A reader returned by a helper keeps its own connection open until the caller closes
/// it.
/// </summary>
public class myDataAccess
{
    /// <summary>
    /// Maps an agency name to a boxed tAgencyValues. No method here fills it; while it is null,
    /// DoesAgencyUseDefaultSettings answers true for every agency and setting.
    /// </summary>
    public System.Collections.Hashtable htAgencyValues;

    /// <summary>
    /// Read by every database helper except addPaymentRecord and the exam methods, which take their
    /// own connection string or file path. searchDate also inspects it to pick the date literal
    /// style.
    /// </summary>
    private string _connection = "";
    public string connection
    {
        set { _connection = value; }
        get { return _connection; }
    }
    /// <summary>
    /// Leaves the connection string empty, so the connection property has to be set before any data
    /// method runs; with an empty string, opening fails and most methods fall into their catch
    /// results.
    /// </summary>
    public myDataAccess()
    {
    }
    public myDataAccess(string connection)
    {
        _connection = connection;
    }

    #region Constants
    /// <summary>
    /// Chooses which counter getNextARACNum reads and advances in LU2_DEFAULT: the next AR number,
    /// the next AC number, or the temporary AR number, each with its own prefix column.
    /// </summary>
    public enum NumChoices
    {
        ARNum,
        ACNum,
        ARTemp
    }

    public enum EscrowTypes
    {
        Credit,
        Debit,
        Refund,
        Void
    }

    /// <summary>
    /// Selects which flag DoesAgencyUseDefaultSettings reads from an agency's tAgencyValues; each
    /// member maps to exactly one bool field.
    /// </summary>
    public enum DefaultSettingTypes
    {
        RegFees,
        FAs,
        Ltrs,
        Delinquents,
        PaidAfter2pm
    }

    /// <summary>
    /// Per-agency switches stored as values in htAgencyValues. Because it is a struct, reading it
    /// out of the Hashtable unboxes a copy, so changing the copy does not alter the stored entry.
    /// </summary>
    public struct tAgencyValues
    {
        public bool bUsesDispatchCodes;
        public bool bUseDefaultRegFees;
        public bool bUseDefaultFAs;
        public bool bUseDefaultLtrs;
        public bool bUseDefaultDelinquents;
        public bool bDatePaymentTomorrowIfPaidAfter2pm;
    }
    #endregion

    #region Conversions
    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal, for example it's
    /// becomes it''s. A null becomes "", so a missing value compares as empty text in the WHERE
    /// clause.
    /// </summary>
    private string sqlText(string m)
    {
        if (m == null) { return ""; }
        return m.Replace("'", "''");
    }

    /// <summary>
    /// Normalizes a phone entry to dashed form. After trimming and removing brackets, spaces,
    /// dashes, underscores and colons, fewer than 10 characters gives "", and more than 10 keeps
    /// the first 10. For example "(555) 123-4567 x9" strips to "5551234567x9" and is cut to
    /// "5551234567".
    /// </summary>
    public string fixPhoneBack (string m)
    {
        string ret = m.Trim();
        if (ret.Equals("")) { return ""; }
        ret = ret.Replace("(", "");
        ret = ret.Replace(")", "");
        ret = ret.Replace(" ", "");
        ret = ret.Replace("-", "");
        ret = ret.Replace("_", "");
        ret = ret.Replace(":", "");
        ret = ret.Replace(" ", "");
        if (ret.Length < 10) { return "";}
        if (ret.Length > 10) { ret = ret.Substring(0, 10); }
      
        try
        {
            // Formats the ten characters as an Int64 with the custom pattern, so "5551234567"
            // becomes "555-123-4567". Letters left in the first ten characters make the conversion
            // throw, and the catch turns that into "".
            ret = Convert.ToInt64(ret).ToString("###-###-####");
        }
        catch
        {
            ret = "";
        }

        return ret;
    }
    /// <summary>
    /// Same cleanup and length rules as fixPhoneBack, but it does not strip a second time for
    /// spaces and produces the bracketed form.
    /// </summary>
    public string fixPhone(string m)
    {
        string ret = m.Trim();
        if (ret.Equals("")) { return ""; }
        ret = ret.Replace("(", "");
        ret = ret.Replace(")", "");
        ret = ret.Replace(" ", "");
        ret = ret.Replace("-", "");
        ret = ret.Replace("_", "");
        ret = ret.Replace(":", "");
        if (ret.Length < 10) { return ""; }
        if (ret.Length > 10) {ret = ret.Substring(0, 10);}


        try
        {
            // "5551234567" becomes "(555) 123-4567". A non-digit left in the first ten characters
            // makes Convert.ToInt64 throw, and the result is "".
            ret = Convert.ToInt64(ret).ToString("(###) ###-####");
        }
        catch
        {
            ret = "";
        }

        return ret;
    }
    /// <summary>
    /// Turns a date string into a literal ready to splice into SQL. A connection string containing
    /// .MDB in any letter case gets #...# delimiters, and any other gets quotes. The date is
    /// reparsed and written in the current culture's short date form, and text that does not parse
    /// makes DateTime.Parse throw to the caller.
    /// </summary>
    public string searchDate(string mDate)
    {
        string ret = "";
        if (_connection.ToUpper().IndexOf(".MDB") > -1)
        {
            ret = "#" + DateTime.Parse(mDate).ToShortDateString() + "#";
        }
        else
        {
            ret = "'" + DateTime.Parse(mDate).ToShortDateString() + "'";
        }
        return ret;
    }

    /// <summary>
    /// Returns 0 for "" and for anything Convert.ToInt32 rejects, such as "12.5", "abc" or a value
    /// above Int32.MaxValue. For this reason updateActionItemizedStatement's lookup of a
    /// non-numeric invoice searches for InvoiceNo 0.
    /// </summary>
    public int toInt(string m)
    {
        int iRet = 0;
        if (!m.Equals(""))
        {
            try
            {
                iRet = Convert.ToInt32(m);
            }
            catch { }
        }
        return iRet;
    }

    /// <summary>
    /// Same fallback rule as toInt: "" or unparsable text gives 0. Parsing follows the current
    /// culture's decimal separator.
    /// </summary>
    public double toDbl(string m)
    {
        double iRet = 0;
        if (!m.Equals(""))
        {
            try
            {
                iRet = Convert.ToDouble(m);
            }
            catch { }
        }
        return iRet;
    }

    #endregion

    #region Generic ADO.NET functions
    /// <summary>
    /// Only builds the adapter; no connection is opened here, because Fill or Update opens and
    /// closes one on demand. Construction errors give null.
    /// </summary>
    public System.Data.OleDb.OleDbDataAdapter myDataAdapter(string mSQL)
    {
        try
        {
            System.Data.OleDb.OleDbDataAdapter dAdapter = new System.Data.OleDb.OleDbDataAdapter(mSQL, _connection);
            return dAdapter;
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    /// <summary>
    /// Fill opens and closes the connection by itself. No matching rows gives an empty table, while
    /// a bad query or connection gives null, so callers can tell the two cases apart.
    /// </summary>
    public DataTable myDataTable(string mSQL)
    {
        System.Data.DataTable mTable = new DataTable();
        try
        {
            System.Data.OleDb.OleDbDataAdapter dAdapter =
                new System.Data.OleDb.OleDbDataAdapter(mSQL, _connection);
            dAdapter.Fill(mTable);

            return mTable;
        }
        catch (System.Exception ex)
        {
            return null;
        }
    }

    /// <summary>
    /// Returns an already open connection that the caller owns and must close. null means the open
    /// failed.
    /// </summary>
    public System.Data.OleDb.OleDbConnection getConnection()
    {
        System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(_connection);
        try
        {
            conn.Open();
            return conn;
        }
        catch (System.Exception ex) { }

        return null;
    }

    /// <summary>
    /// Runs one non-query statement on its own connection and returns the rows affected. A failed
    /// statement is swallowed and also returns 0, so callers such as getNextARACNum and getPassword
    /// treat 0 as "nothing written" without knowing why.
    /// </summary>
    public int UpdateRecord(string mSQL)
    {
        int iRet = 0;
        System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(_connection);
        System.Data.OleDb.OleDbCommand cmd = null;
        try
        {
            conn.Open();
            cmd = new System.Data.OleDb.OleDbCommand(mSQL, conn);
            cmd.CommandText = mSQL;
            iRet = cmd.ExecuteNonQuery();
        }
        catch (System.Exception ex)
        {
        }
        finally
        {
            cmd = null;
            // Closing here in finally releases the connection whether or not the statement threw.
            conn.Close();
            conn = null;
        }
        return iRet;
    }

    /// <summary>
    /// Returns the first column of the first row as text, or "" when there is no row. A database
    /// NULL also converts to "".
    /// </summary>
    public string getOneField(string mSQL, bool isNumber)
    {
        string iRet = "";

        try
        {
            System.Data.OleDb.OleDbDataReader oReader = myDataReader(mSQL);
            if (oReader.Read())
            {
                iRet = oReader[0].ToString();
            }
            oReader.Close();
            oReader = null;
            // With isNumber set, an empty or missing value is reported as "0", so numeric callers
            // can compare against "0" without a separate empty check. An exception before this
            // line leaves "", even with isNumber set.
            if (isNumber && iRet.Equals(string.Empty)) { iRet = "0"; }
        }
        catch (System.Exception ex) { }
        return iRet;
    }

    /// <summary>
    /// Executes a query and hands back a live reader that the caller must Close. null means the
    /// open or execute failed, and callers that call Read on it then throw into their own catch.
    /// </summary>
    public System.Data.OleDb.OleDbDataReader myDataReader(string mSQL)
    {
        System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(_connection);
        System.Data.OleDb.OleDbDataReader oResult;
        System.Data.OleDb.OleDbCommand cmd;
        try
        {
            conn.Open();
            cmd = new System.Data.OleDb.OleDbCommand(mSQL, conn);

            // CloseConnection ties the connection's life to the reader, so the caller's
            // reader.Close() also closes this connection, which no other reference keeps.
            oResult = cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }
        catch (System.Exception ex)
        {
            oResult = null;
            conn.Close();
        }
        finally
        {
            cmd = null;
            // Dropping the local reference does not close the connection; the open reader still
            // holds it until the caller closes the reader.
            conn = null;
        }
        return oResult;
    }

    /// <summary>
    /// Returns the first row's first Cnt columns as strings, pre-filled with "" so a query with no
    /// rows still gives an array of length Cnt. The explicit cases and the default loop both
    /// produce Cnt empty strings; Cnt 0 gives an empty array.
    /// </summary>
    public string[] getXXFields(string mSQL, int Cnt)
    {
        string[] ret;
        switch (Cnt) 
        { 
            case 1: ret = new string[1]; ret[0] = "";break;
            case 2: ret = new string[2]; ret[0] = ""; ret[1] = "";break;
            case 3: ret = new string[3]; ret[0] = ""; ret[1] = ""; ret[2] = "";break;
            case 4: ret = new string[4]; ret[0] = ""; ret[1] = ""; ret[2] = ""; ret[3] = "";break;
            case 5: ret = new string[5]; ret[0] = ""; ret[1] = ""; ret[2] = ""; ret[3] = ""; ret[4] = "";break;
            case 6: ret = new string[6]; ret[0] = ""; ret[1] = ""; ret[2] = ""; ret[3] = ""; ret[4] = ""; ret[5] = "";break;
            case 7: ret = new string[7]; ret[0] = ""; ret[1] = ""; ret[2] = ""; ret[3] = ""; ret[4] = ""; ret[5] = ""; ret[6] = "";break;
            case 8: ret = new string[8]; ret[0] = ""; ret[1] = ""; ret[2] = ""; ret[3] = ""; ret[4] = ""; ret[5] = ""; ret[6] = ""; ret[7] = "";break;
            case 9: ret = new string[9]; ret[0] = ""; ret[1] = ""; ret[2] = ""; ret[3] = ""; ret[4] = ""; ret[5] = ""; ret[6] = ""; ret[7] = ""; ret[8] = "";break;
            case 10: ret = new string[10]; ret[0] = ""; ret[1] = ""; ret[2] = ""; ret[3] = ""; ret[4] = ""; ret[5] = ""; ret[6] = ""; ret[7] = ""; ret[8] = ""; ret[9] = "";break;
            case 11: ret = new string[11]; ret[0] = ""; ret[1] = ""; ret[2] = ""; ret[3] = ""; ret[4] = ""; ret[5] = ""; ret[6] = ""; ret[7] = ""; ret[8] = ""; ret[9] = ""; ret[10] = "";break;
            case 12: ret = new string[12]; ret[0] = ""; ret[1] = ""; ret[2] = ""; ret[3] = ""; ret[4] = ""; ret[5] = ""; ret[6] = ""; ret[7] = ""; ret[8] = ""; ret[9] = ""; ret[10] = ""; ret[11] = "";break;
            case 13: ret = new string[13]; ret[0] = ""; ret[1] = ""; ret[2] = ""; ret[3] = ""; ret[4] = ""; ret[5] = ""; ret[6] = ""; ret[7] = ""; ret[8] = ""; ret[9] = ""; ret[10] = ""; ret[11] = ""; ret[12] = "";break;
            case 14: ret = new string[14]; ret[0] = ""; ret[1] = ""; ret[2] = ""; ret[3] = ""; ret[4] = ""; ret[5] = ""; ret[6] = ""; ret[7] = ""; ret[8] = ""; ret[9] = ""; ret[10] = ""; ret[11] = ""; ret[12] = ""; ret[13] = "";break;
            case 15: ret = new string[15]; ret[0] = ""; ret[1] = ""; ret[2] = ""; ret[3] = ""; ret[4] = ""; ret[5] = ""; ret[6] = ""; ret[7] = ""; ret[8] = ""; ret[9] = ""; ret[10] = ""; ret[11] = ""; ret[12] = ""; ret[13] = ""; ret[14] = "";break;
            default: ret = new System.String [Cnt];
                               for (int iCnt=0;iCnt<=(Cnt-1);iCnt++)
                               {
                               ret[iCnt] = "";
                               }
                               break; 
        }
       
        // This call has no surrounding try, so a failed query, a null reader or a Cnt larger than
        // the column count throws straight to the caller.
        System.Data.OleDb.OleDbDataReader lclReader = myDataReader(mSQL);
        if (!lclReader.Read())
        {
            lclReader.Close();
            lclReader = null;
            return ret;
        }
        // Only the first row is read. A NULL column becomes "", and for example Cnt 2 on "SELECT
        // LastName, FirstName" gives {LastName, FirstName} of that row.
        for (int iCnt = 0; iCnt < Cnt; iCnt++)
        {
            ret[iCnt] = lclReader[iCnt].ToString();
        }
        lclReader.Close();
        lclReader = null;
        return ret;
    }

    /// <summary>
    /// Looks up Text1 in LU2_VALUES by user and two keys, filtered by agency only when one is
    /// given. It returns defValue when there is no row, when the trimmed value is blank, or when
    /// anything throws.
    /// </summary>
    public string getSetting(string agency, string key1, string key2, string defValue, string mUser)
    {
        // An empty user is replaced by this fixed sign-on before the lookup, so empty and that
        // sign-on read the same rows.
        if (mUser.Equals(string.Empty)) { mUser = "Cnvrsn"; }
        string sReturn = "";
        try
        {
            System.Data.OleDb.OleDbDataReader values = null;
            // With no agency the WHERE has no Agency term, so several agencies' rows can match and
            // the first row returned wins.
            if (agency.Equals(string.Empty))
            {
                values =
                    myDataReader("SELECT * FROM LU2_VALUES WHERE Search1 = '" + sqlText(mUser) +
                                 "' AND Search2 = '" + sqlText(key1) + "' AND Search3 = '" + sqlText(key2) + "'");
            }
            else
            {
                values =
                    myDataReader("SELECT * FROM LU2_VALUES WHERE Agency = '" + sqlText(agency) + "' AND Search1 = '" + sqlText(mUser) +
                                 "' AND Search2 = '" + sqlText(key1) + "' AND Search3 = '" + sqlText(key2) + "'");
            }
            if (values.Read())
            {
                sReturn = values["Text1"].ToString();
            }
            else
            {
                sReturn = defValue;
            }
            values.Close();
            values = null;
            // Trimming happens before the blank test, so a value of only spaces falls back to
            // defValue. Values found are also returned trimmed.
            sReturn = sReturn.Trim();
            if (sReturn.Equals(""))
            {
                sReturn = defValue;
            }
        }
        catch (System.Exception ex)
        {
            sReturn = defValue;
        }
        return sReturn;
    }

    /// <summary>
    /// Maps a three-letter English month abbreviation to 1 to 12. Matching is case-sensitive, so
    /// "jan" or "January" falls to the default of 1.
    /// </summary>
    private int getMonthNumber(string mMonth)
    {
        int iPaidMonth = 1;
        switch (mMonth)
        {
            case "Jan": iPaidMonth = 1; break;
            case "Feb": iPaidMonth = 2; break;
            case "Mar": iPaidMonth = 3; break;
            case "Apr": iPaidMonth = 4; break;
            case "May": iPaidMonth = 5; break;
            case "Jun": iPaidMonth = 6; break;
            case "Jul": iPaidMonth = 7; break;
            case "Aug": iPaidMonth = 8; break;
            case "Sep": iPaidMonth = 9; break;
            case "Oct": iPaidMonth = 10; break;
            case "Nov": iPaidMonth = 11; break;
            case "Dec": iPaidMonth = 12; break;
            default: iPaidMonth = 1; break;
        }
        return iPaidMonth;
    }
    #endregion

    #region Add Action, License & Name/Address Records
    /// <summary>
    /// Inserts one ALARM_ACTIONS row and returns its InvoiceNo as a string. It then applies the
    /// letter type's rules to the account, writes reminder notes and recursively adds linked letter
    /// actions. It returns "" when the new row cannot be found again and "-1" when anything throws,
    /// including non-numeric Charge, Paid, Refund or Adjudicated. LicType "AR" means
    /// ALARM_LICENSES; any other value is looked up in ALARM_COMPANIES.
    /// </summary>
    public string addActionRecord(string Agency, string AlarmNo, string LicType, string LetterType, string Charge,
      string Paid, string Refund, string Adjudicated, bool NeedsLetter, string CCN, string IncidentDate, int ignoreAlarm, int validAlarm, int alarmCount,
      string RelatedAlarmNo, string RelatedCCN, int RelatedInvoiceNo, string MonitoredBy,
      string ItemizedStatment, string Comments, string Invoices, int LinkedInvoiceNo, int HearingNo, int LastDelinquentDays)
    {
        try
        {
            string sCurrentStatus = "";
            // The account's status is read before the insert and copied into the new row's
            // CurrentStatus, so the action records the status the account had when it was created.
            if (LicType.Equals("AR"))
            {
                sCurrentStatus = getOneField("SELECT CurrentStatus FROM ALARM_LICENSES WHERE AlarmNo = '" + sqlText(AlarmNo) + "'", false);
            }
            else
            {
                sCurrentStatus = getOneField("SELECT CurrentStatus FROM ALARM_COMPANIES WHERE AlarmNo = '" + sqlText(AlarmNo) + "'", false);
            }
            string mCurDate = DateTime.Today.ToShortDateString();
            // Column names and ? markers are built side by side so each column's position matches
            // its marker. The order here has to match the order of the Parameters.Add calls below.
            System.Text.StringBuilder q = new System.Text.StringBuilder("INSERT INTO ALARM_ACTIONS (");
            System.Text.StringBuilder vals = new System.Text.StringBuilder("VALUES (");
            q.Append("Agency, "); vals.Append("?, ");
            q.Append("AlarmNo, "); vals.Append("?, ");
            q.Append("LicType, "); vals.Append("?, ");
            q.Append("LetterType, "); vals.Append("?, ");
            q.Append("CaseNo, "); vals.Append("?, ");
            q.Append("Charge, "); vals.Append("?, ");
            q.Append("Payment, "); vals.Append("?, ");
            q.Append("Refund, "); vals.Append("?, ");
            q.Append("Adjudication, "); vals.Append("?, ");

            q.Append("feeInvolved, "); vals.Append("?, ");
            q.Append("isOutstanding, "); vals.Append("?, ");

            q.Append("NeedsLetter, "); vals.Append("?, ");
            q.Append("ActionDate, "); vals.Append("?, ");
            q.Append("DateLetterSent, "); vals.Append("?, ");
            q.Append("LetterSent, "); vals.Append("?, ");

            q.Append("MonitoredBy, "); vals.Append("?, ");
            q.Append("RelatedAlarmNo, "); vals.Append("?, ");
            q.Append("RelatedInvoiceNo, "); vals.Append("?, ");
            q.Append("RelatedCaseNo, "); vals.Append("?, ");
            q.Append("ItemizedStatement, "); vals.Append("?, ");
            q.Append("Comments, "); vals.Append("?, ");
            q.Append("Invoices, "); vals.Append("?, ");

            q.Append("created, "); vals.Append("?, ");
            q.Append("updated, "); vals.Append("?, ");
            q.Append("createdby, "); vals.Append("?, ");
            q.Append("updatedby, "); vals.Append("?, ");

            q.Append("IncidentDate, "); vals.Append("?, ");
            q.Append("ignoreAlarm, "); vals.Append("?, ");
            q.Append("validAlarm, "); vals.Append("?, ");
            q.Append("alarmCount, "); vals.Append("?, ");
            q.Append("LinkedInvoiceNo, "); vals.Append("?, ");
            q.Append("HearingNo, "); vals.Append("?, ");
            q.Append("HasInvoices, "); vals.Append("?, ");
            q.Append("inAbeyance, "); vals.Append("?, ");
            q.Append("CurrentStatus, "); vals.Append("?, ");

            q.Append("PaymentRecNo, "); vals.Append("?, ");
            q.Append("exempt, "); vals.Append("?, ");
            q.Append("adjudicationgranted, "); vals.Append("?, ");
            q.Append("LastDelinquentDays) "); vals.Append("?)");

            string mSQL = q.Append(vals).ToString();

            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(_connection);
            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(mSQL, conn);
            cmd.CommandText = mSQL;
            // OleDb binds ? markers by position, not by name, so these Add calls have to follow
            // the column list exactly. Inserting or moving one column means moving its parameter
            // to the same place.
            cmd.Parameters.Add("Agency", System.Data.OleDb.OleDbType.VarChar).Value = Agency;
            cmd.Parameters.Add("AlarmNo", System.Data.OleDb.OleDbType.VarChar).Value = AlarmNo;
            cmd.Parameters.Add("LicType", System.Data.OleDb.OleDbType.VarChar).Value = LicType;
            cmd.Parameters.Add("LetterType", System.Data.OleDb.OleDbType.VarChar).Value = LetterType;
            cmd.Parameters.Add("CaseNo", System.Data.OleDb.OleDbType.VarChar).Value = CCN;
            // The four money arguments are bound as strings to Double parameters and are also
            // parsed just below. An empty string there throws and ends the method with "-1".
            cmd.Parameters.Add("Charge", System.Data.OleDb.OleDbType.Double).Value = Charge;
            cmd.Parameters.Add("Payment", System.Data.OleDb.OleDbType.Double).Value = Paid;
            cmd.Parameters.Add("Refund", System.Data.OleDb.OleDbType.Double).Value = Refund;
            cmd.Parameters.Add("Adjudication", System.Data.OleDb.OleDbType.Double).Value = Adjudicated;
            double ChargeX = Convert.ToDouble(Charge);
            double PaidX = Convert.ToDouble(Paid);
            double RefundX = Convert.ToDouble(Refund);
            double AdjudicatedX = Convert.ToDouble(Adjudicated);
            // Flags use -1 for true and 0 for false. A row involves a fee when Charge is above
            // zero.
            cmd.Parameters.Add("feeInvolved", System.Data.OleDb.OleDbType.Integer).Value = ChargeX >0 ? -1 : 0;
            // The row is outstanding when the charge exceeds what has been settled, counted as
            // paid minus refunded plus adjudicated. For example Charge 50, Paid 20, Refund 0,
            // Adjudicated 10 gives 50 > 30, so -1; Paid 40 gives 50 > 50, false, so 0.
            cmd.Parameters.Add("isOutstanding", System.Data.OleDb.OleDbType.Integer).Value = ChargeX > (PaidX - RefundX + AdjudicatedX) ? -1 : 0;
            cmd.Parameters.Add("NeedsLetter", System.Data.OleDb.OleDbType.Integer).Value = (NeedsLetter ? -1 : 0);
            cmd.Parameters.Add("ActionDate", System.Data.OleDb.OleDbType.Date).Value = mCurDate;

            // With isNumber true, an unknown letter type yields "0", so both unknown types and
            // types whose MarkLetterAsSent is 0 leave the letter unsent with no sent date.
            string sMarkLtrAsSent = getOneField("SELECT MarkLetterAsSent FROM LU2_ALARM_LETTERS WHERE LetterType = '" + sqlText(LetterType) + "'", true);
            if (sMarkLtrAsSent.Equals("0") || sMarkLtrAsSent.Equals(string.Empty))
            {
                cmd.Parameters.Add("DateLetterSent", System.Data.OleDb.OleDbType.Date).Value = System.DBNull.Value;
                cmd.Parameters.Add("LetterSent", System.Data.OleDb.OleDbType.Integer).Value = 0;
            }
            else
            {
                cmd.Parameters.Add("DateLetterSent", System.Data.OleDb.OleDbType.Date).Value = mCurDate;
                cmd.Parameters.Add("LetterSent", System.Data.OleDb.OleDbType.Integer).Value = -1;
            }
            cmd.Parameters.Add("MonitoredBy", System.Data.OleDb.OleDbType.VarChar).Value = MonitoredBy;
            cmd.Parameters.Add("RelatedAlarmNo", System.Data.OleDb.OleDbType.VarChar).Value = RelatedAlarmNo;
            cmd.Parameters.Add("RelatedInvoiceNo", System.Data.OleDb.OleDbType.Numeric).Value = RelatedInvoiceNo;
            cmd.Parameters.Add("RelatedCaseNo", System.Data.OleDb.OleDbType.VarChar).Value = RelatedCCN;
            cmd.Parameters.Add("ItemizedStatement", System.Data.OleDb.OleDbType.LongVarChar).Value = ItemizedStatment;
            cmd.Parameters.Add("Comments", System.Data.OleDb.OleDbType.LongVarChar).Value = Comments;
            cmd.Parameters.Add("Invoices", System.Data.OleDb.OleDbType.LongVarChar).Value = Invoices;

            cmd.Parameters.Add("created", System.Data.OleDb.OleDbType.Date).Value = mCurDate;
            cmd.Parameters.Add("updated", System.Data.OleDb.OleDbType.Date).Value = mCurDate;
            cmd.Parameters.Add("createdby", System.Data.OleDb.OleDbType.VarChar).Value = "Web-Update";
            cmd.Parameters.Add("updatedby", System.Data.OleDb.OleDbType.VarChar).Value = "Web-Update";

            // An empty incident date is stored as NULL; any other text goes through
            // Convert.ToDateTime, and unparsable text throws and makes the method return "-1".
            if (IncidentDate.Equals(string.Empty))
            {
                cmd.Parameters.Add("incidentDate", System.Data.OleDb.OleDbType.Date).Value = System.DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add("incidentDate", System.Data.OleDb.OleDbType.Date).Value = Convert.ToDateTime(IncidentDate);
            }
            cmd.Parameters.Add("ignoreAlarm", System.Data.OleDb.OleDbType.Integer).Value = ignoreAlarm;
            cmd.Parameters.Add("validAlarm", System.Data.OleDb.OleDbType.Integer).Value = validAlarm;
            cmd.Parameters.Add("alarmCount", System.Data.OleDb.OleDbType.Integer).Value = alarmCount;

            cmd.Parameters.Add("LinkedInvoiceNo", System.Data.OleDb.OleDbType.Numeric).Value = LinkedInvoiceNo;
            cmd.Parameters.Add("HearingNo", System.Data.OleDb.OleDbType.Numeric).Value = HearingNo;
            
            // HasInvoices is derived from whether the Invoices text is empty, so the two columns
            // stay consistent for new rows.
            cmd.Parameters.Add("HasInvoices", System.Data.OleDb.OleDbType.Integer).Value = (Invoices.Equals(string.Empty) ? 0 : -1);
            
            cmd.Parameters.Add("inAbeyance", System.Data.OleDb.OleDbType.Integer).Value = 0;
            cmd.Parameters.Add("CurrentStatus", System.Data.OleDb.OleDbType.VarChar).Value = sCurrentStatus;
            
            cmd.Parameters.Add("PaymentRecNo", System.Data.OleDb.OleDbType.Numeric).Value = 0;
            cmd.Parameters.Add("exempt", System.Data.OleDb.OleDbType.Integer).Value = 0;
            cmd.Parameters.Add("adjudicationgranted", System.Data.OleDb.OleDbType.Integer).Value = 0;

            cmd.Parameters.Add("LastDelinquentDays", System.Data.OleDb.OleDbType.Numeric).Value = LastDelinquentDays;

            // The insert runs on its own connection, closed in finally even if the insert throws;
            // that exception still reaches the outer catch and gives "-1".
            try { conn.Open(); cmd.ExecuteNonQuery(); } finally { conn.Close(); }

            cmd.Connection.Close();
            cmd = null;

            conn.Close();
            conn = null;

            int iCnt;

            System.Data.OleDb.OleDbDataReader rstRecords = null;
          
            // Tries up to 100 times to read back the row just inserted, matching agency, account,
            // type, letter, today's ActionDate and createdBy 'Web-Update'. Newest first means that
            // when earlier same-day rows also match, the highest InvoiceNo is taken as the new
            // one.
            for (iCnt = 0; iCnt <= 99; iCnt++)
            {
                rstRecords =
                    myDataReader(
                    "SELECT InvoiceNo FROM ALARM_ACTIONS WHERE Agency = '" + sqlText(Agency) + "' AND AlarmNo = '" +
                    sqlText(AlarmNo) + "' AND LicType = '" + sqlText(LicType) + "' AND LetterType = '" + sqlText(LetterType) +
                    "' AND ActionDate = " + searchDate(DateTime.Today.ToShortDateString()) +
                    " AND createdBy = 'Web-Update' ORDER By InvoiceNo DESC");
                if (rstRecords.HasRows)
                {
                    break;
                }
                else
                {
                    rstRecords.Close();
                    rstRecords = null;
                }
            }
            // After 100 empty tries the loop has set the reader to null, so the method returns ""
            // without applying any letter rules or links.
            if (rstRecords == null) { return ""; }
            if (!rstRecords.HasRows)
            {
                rstRecords.Close();
                rstRecords = null;
                return "";
            }
            string mInvoiceNo = "";
            if (rstRecords.Read())
            {
                mInvoiceNo = rstRecords["InvoiceNo"].ToString();
            }
            rstRecords.Close();
            rstRecords = null;

            System.Text.StringBuilder mRecommentedLtrs = new System.Text.StringBuilder("");
            // Rule rows for status, location and notify changes are keyed by the letter type's own
            // Agency value, and a letter type with no agency uses the <Default> rule set.
            string sAgency = getOneField("SELECT Agency FROM LU2_ALARM_LETTERS WHERE LetterType = '" + sqlText(LetterType) + "'", false);
            if (sAgency.Equals("")) { sAgency = "<Default>"; }
            // At most one rule row is used. It stays open while the nested lookups below run,
            // because each helper opens its own connection.
            rstRecords = myDataReader("SELECT NotifyInDays, SetNoResponseFlag, SetSuspensionFlag, SetRevokedFlag, ClearNoResponseFlag, ClearSuspensionFlag, ClearRevokedFlag FROM LU2_ALARM_LETTERS WHERE LetterType = '" + sqlText(LetterType) + "'");
            if (rstRecords.Read())
            {
                System.Text.StringBuilder mMessage = new System.Text.StringBuilder("");
                bool bUpdateRecord = false;
                string mShortDate = DateTime.Today.ToShortDateString();


                //puting together our variables
                // searchDate(...)  converts the string date depending on the data base you are using
                // MS Access uses  #date#  MS SQL Server uses  'date'
                string mSQLDate = searchDate(DateTime.Today.ToShortDateString());
                string mLicenseStatus = "";
                string mLicenseLocation = "";
                string mNoResponse = "";
                string mRevoked = "";
                string mSuspension = "";

                System.Text.StringBuilder sbQ1 = new System.Text.StringBuilder();
                // Only AR accounts load location and the three flag dates; for other types those
                // stay "", so set-flag rules apply when configured and clear-flag rules never do.
                if (LicType.Equals("AR"))
                {
                    sbQ1.Append("UPDATE ALARM_LICENSES Set ");
                    string[] sRecInfo = getXXFields("SELECT CurrentStatus, LocationType, NoResponseDateSet, RevokedDateSet, SuspensionDateSet FROM ALARM_LICENSES WHERE AlarmNo = '" + sqlText(AlarmNo) + "'", 5);
                    mLicenseStatus = sRecInfo[0].ToString().Trim();
                    mLicenseLocation = sRecInfo[1].ToString().Trim();
                    mNoResponse = sRecInfo[2].ToString().Trim();
                    mRevoked = sRecInfo[3].ToString().Trim();
                    mSuspension = sRecInfo[4].ToString().Trim();
                }
                else
                {
                    // For non-AR accounts only the status is read, and the update targets
                    // ALARM_COMPANIES.
                    sbQ1.Append("UPDATE ALARM_COMPANIES Set ");
                    mLicenseStatus =
                      getOneField("SELECT CurrentStatus FROM ALARM_COMPANIES WHERE AlarmNo = '" + sqlText(AlarmNo) + "'", false);
                }
                // A rule of type CurrentStatus maps the account's present status to a new one for
                // this letter and agency. No matching rule gives "" and leaves the status alone.
                string sStatusChange = getOneField("SELECT ChangeTo FROM LU2_ALARM_LETTERS_CHANGES WHERE Agency = '" + sqlText(sAgency) + "' AND LetterType = '" + sqlText(LetterType) + "' AND ChangeType = 'CurrentStatus' AND ChangeFrom = '" + sqlText(mLicenseStatus) + "'", false);
                // The status changes only when both a rule and an existing status exist. AR rows
                // record the date in DateStatus and company rows in StatusDate.
                if (!sStatusChange.Equals(string.Empty) && !mLicenseStatus.Equals(string.Empty))
                {
                    bUpdateRecord = true;
                    mMessage.Append("Status set to: " + sStatusChange);
                    sbQ1.Append("CurrentStatus = '" + sqlText(sStatusChange) + "', ");
                    if (LicType.Equals("AR")) { sbQ1.Append("DateStatus = " + searchDate(DateTime.Today.ToShortDateString()) + ", "); }
                    else { sbQ1.Append("StatusDate = " + searchDate(DateTime.Today.ToShortDateString()) + ", "); }
                }
                // The location rule applies only when the account has a location, which in
                // practice means AR accounts because only that branch loads it.
                if (!mLicenseLocation.Equals(string.Empty))
                {
                    string sLocationChange = getOneField("SELECT ChangeTo FROM LU2_ALARM_LETTERS_CHANGES WHERE Agency = '" + sqlText(sAgency) + "' AND LetterType = '" + sqlText(LetterType) + "' AND ChangeType = 'Location' AND ChangeFrom = '" + sqlText(mLicenseLocation) + "'", false);
                    if (!sLocationChange.Equals(string.Empty))
                    {
                        bUpdateRecord = true;
                        if (mMessage.ToString().Equals(""))
                        {
                            mMessage.Append("Location set to: " + sLocationChange);
                        }
                        else
                        {
                            mMessage.Append("\r\nLocation set to: " + sLocationChange);
                        }
                        sbQ1.Append("LocationType = '" + sqlText(sLocationChange) + "', ");
                    }
                }
                System.Text.StringBuilder sbPhoneLog = new System.Text.StringBuilder("");
                // A flag rule counts as on for any stored text other than "0". The date is set
                // only when the flag is not already set, so an existing date is kept; each change
                // adds a line to the message and to the notify log.
                if (!rstRecords["SetNoResponseFlag"].ToString().Equals("0"))
                {
                    if (mNoResponse.Equals(string.Empty))
                    {
                        bUpdateRecord = true;
                        if (mMessage.ToString().Equals(""))
                        {
                            mMessage.Append("No Response Flag Set: " + mShortDate);
                        }
                        else
                        {
                            mMessage.Append("\r\nNo Response Flag Set: " + mShortDate);
                        }
                        sbQ1.Append("NoResponseDateSet = " + mSQLDate + ", ");
                        sbPhoneLog.Append("No Response Flag Set: " + mSQLDate + "\r\n");
                    }
                }
                if (!rstRecords["SetSuspensionFlag"].ToString().Equals("0"))
                {
                    if (mSuspension.Equals(string.Empty))
                    {
                        bUpdateRecord = true;
                        if (mMessage.ToString().Equals(""))
                        {
                            mMessage.Append("Suspension Flag Set: " + mShortDate);
                        }
                        else
                        {
                            mMessage.Append("\r\nSuspension Flag Set: " + mShortDate);
                        }
                        sbQ1.Append("SuspensionDateSet = " + mSQLDate + ", ");
                        sbPhoneLog.Append("Suspension Flag Set: " + mSQLDate + "\r\n");
                    }
                }
                if (!rstRecords["SetRevokedFlag"].ToString().Equals("0"))
                {
                    if (mRevoked.Equals(string.Empty))
                    {
                        bUpdateRecord = true;
                        if (mMessage.ToString().Equals(""))
                        {
                            mMessage.Append("Revoked Flag Set: " + mShortDate);
                        }
                        else
                        {
                            mMessage.Append("\r\nRevoked Flag Set: " + mShortDate);
                        }
                        sbQ1.Append("RevokedDateSet = " + mSQLDate + ", ");
                        sbPhoneLog.Append("Revoked Flag Set: " + mSQLDate + "\r\n");
                    }
                }
                //Clears
                if (!rstRecords["ClearNoResponseFlag"].ToString().Equals("0"))
                {
                    // Clear rules mirror the set rules: the date is nulled only when one is
                    // present, so clearing an unset flag records nothing. A letter whose rules
                    // both set and clear the same flag adds both clauses to the same UPDATE.
                    if (!mNoResponse.Equals(string.Empty))
                    {
                        bUpdateRecord = true;
                        if (mMessage.ToString().Equals(""))
                        {
                            mMessage.Append("No Response Flag Cleared: " + mShortDate);
                        }
                        else
                        {
                            mMessage.Append("\r\nNo Response Flag Cleared: " + mShortDate);
                        }
                        sbQ1.Append("NoResponseDateSet = null, ");
                        sbPhoneLog.Append("No Response Flag Cleared: " + mSQLDate + "\r\n");
                    }
                }
                if (!rstRecords["ClearSuspensionFlag"].ToString().Equals("0"))
                {
                    if (!mSuspension.Equals(string.Empty))
                    {
                        bUpdateRecord = true;
                        if (mMessage.ToString().Equals(""))
                        {
                            mMessage.Append("Suspension Flag Cleared: " + mShortDate);
                        }
                        else
                        {
                            mMessage.Append("\r\nSuspension Flag Cleared: " + mShortDate);
                        }
                        sbQ1.Append("SuspensionDateSet = null, ");
                        sbPhoneLog.Append("Suspension Flag Cleared: " + mSQLDate + "\r\n");
                    }
                }
                if (!rstRecords["ClearRevokedFlag"].ToString().Equals("0"))
                {
                    if (!mRevoked.Equals(string.Empty))
                    {
                        bUpdateRecord = true;
                        if (mMessage.ToString().Equals(""))
                        {
                            mMessage.Append("Revoked Flag Cleared: " + mShortDate);
                        }
                        else
                        {
                            mMessage.Append("\r\nRevoked Flag Cleared: " + mShortDate);
                        }
                        sbQ1.Append("RevokedDateSet = null, ");
                        sbPhoneLog.Append("Revoked Flag Cleared: " + mSQLDate + "\r\n");
                    }
                }
                // The tail is appended whether or not a change was found; it costs nothing because
                // the statement runs only when bUpdateRecord is true. The WHERE also requires the
                // caller's agency.
                sbQ1.Append("updated = " + mSQLDate + ", updatedBy = 'Web-Updated' WHERE AlarmNo = '" + sqlText(AlarmNo) + "' AND Agency = '" + sqlText(Agency) + "'");
                // The summary of changes is appended to the new action's itemized statement only
                // when the account update was attempted and the invoice number is known.
                if (bUpdateRecord)
                {
                    UpdateRecord(sbQ1.ToString());
                    if (!mMessage.ToString().Equals("") && !mInvoiceNo.Equals(""))
                    {
                        string comments = mMessage.ToString();
                        updateActionItemizedStatement(mInvoiceNo, comments);
                    }
                }
                // Flag changes produce a reminder note for each sign-on listed under NotifyWhoFlag
                // for this letter and agency. Errors in this block are swallowed so that the
                // status update already done and the link processing below still proceed.
                if (!sbPhoneLog.ToString().Equals(""))
                {
                    try
                    {
                        System.Data.OleDb.OleDbDataReader values =
                            myDataReader(
                            "SELECT ChangeFrom FROM LU2_ALARM_LETTERS_CHANGES WHERE Agency = '" + sqlText(sAgency) +
                            "' AND LetterType = '" + sqlText(LetterType) + "' AND ChangeType = 'NotifyWhoFlag'");

                        string sNameAddress = getNameAndAddress(AlarmNo, LicType);
                        // The note shows a tab and account number, the name and address block from
                        // getNameAndAddress, and the flag lines.
                        string aNote = "\t" + AlarmNo + "\r\n" +
                                        sNameAddress + "\r\n" +
                                        sbPhoneLog.ToString() + "\r\n";
                        // Flag-change reminders are dated one day ahead.
                        int iDays = 1;
                        DateTime dDate = DateTime.Today;
                        dDate = dDate.AddDays(iDays);
                        string sShortDate = dDate.ToShortDateString();
                        string mShortDate2 = DateTime.Today.ToShortDateString();
                        // A sign-on that already has a note for this letter type dated on that
                        // reminder day gets the text appended, so one note collects several
                        // accounts. Otherwise a new note is created with the letter caption.
                        while (values.Read())
                        {
                            if (!values["ChangeFrom"].ToString().Equals(string.Empty))
                            {
                                string mSignon = values["ChangeFrom"].ToString();
                                System.Data.OleDb.OleDbDataReader oReader =
                                    myDataReader("SELECT * FROM ALARM_NOTES WHERE signon = '" + sqlText(mSignon) +
                                                 "' AND LetterType = '" + sqlText(LetterType) + "' AND ReminderDate = " +
                                                 searchDate(sShortDate));
                                if (oReader.Read())
                                {
                                    string AutoCount1 = oReader["AutoCount1"].ToString();
                                    string Notes = oReader["Notes"].ToString();
                                    oReader.Close();
                                    oReader = null;
                                    updateNotesRecord(AutoCount1, Notes, aNote, "", "");
                                }
                                else
                                {
                                    oReader.Close();
                                    oReader = null;
                                    addNotesRecord(Agency, mSignon, mSignon, sShortDate, LetterType, mShortDate2,
                                                   aNote, true);
                                }
                            }
                        }
                        values.Close();
                        values = null;
                    }
                    catch (System.Exception ex) { }
                }
                // A NotifyInDays value other than 0 or blank schedules reminders that many days
                // ahead for the sign-ons listed under NotifyWho. For example 7 gives a reminder
                // date seven days after today. This block has no catch of its own, so an error
                // here ends the method with "-1".
                if (!rstRecords["NotifyInDays"].ToString().Equals("0") && !rstRecords["NotifyInDays"].ToString().Equals(string.Empty))
                {
                    System.Data.OleDb.OleDbDataReader values =
                          myDataReader("SELECT ChangeFrom FROM LU2_ALARM_LETTERS_CHANGES WHERE Agency = '" + sqlText(sAgency) + "' AND LetterType = '" + sqlText(LetterType) + "' AND ChangeType = 'NotifyWho'");

                    string sNameAddress = getNameAndAddress(AlarmNo, LicType);
                    string aNote = "\t" + AlarmNo + "\r\n" + sNameAddress + "\r\n";
                    // Convert.ToInt32 throws on text such as "7.5", which sends the method to its
                    // outer catch.
                    int iDays = Convert.ToInt32(rstRecords["NotifyInDays"].ToString());
                    DateTime dDate = DateTime.Today;
                    dDate = dDate.AddDays(iDays);
                    string sShortDate = dDate.ToShortDateString();
                    string mShortDate2 = DateTime.Today.ToShortDateString();
                    while (values.Read())
                    {
                        if (!values["ChangeFrom"].ToString().Equals(string.Empty))
                        {
                            string mSignon = values["ChangeFrom"].ToString();
                            System.Data.OleDb.OleDbDataReader oReader =
                                myDataReader("SELECT * FROM ALARM_NOTES WHERE signon = '" + sqlText(mSignon) +
                                             "' AND LetterType = '" + sqlText(LetterType) + "' AND ReminderDate = " +
                                             searchDate(sShortDate));
                            if (oReader.Read())
                            {
                                string AutoCount1 = oReader["AutoCount1"].ToString();
                                string Notes = oReader["Notes"].ToString();
                                oReader.Close();
                                oReader = null;
                                updateNotesRecord(AutoCount1, Notes, aNote, "", "");
                            }
                            else
                            {
                                oReader.Close();
                                oReader = null;
                                addNotesRecord(Agency, mSignon, mSignon, sShortDate, LetterType, mShortDate2, aNote, true);
                            }
                        }
                    }
                    values.Close();
                    values = null;
                }
            }
            // Closes the rules reader whether or not a rule row was found.
            rstRecords.Close();
            rstRecords = null;

            // Linked letters for this letter type and rule agency are processed in AutoCount1
            // order, one new action per link that finds a recipient.
            rstRecords =
                myDataReader(
                "SELECT * FROM LU2_ALARM_LETTERS_LINKS WHERE Agency = '" + sqlText(sAgency) + "' AND LetterType = '" + sqlText(LetterType) + "' ORDER By AutoCount1");
            while (rstRecords.Read())
            {
                string mLink = rstRecords["LetterTypeLink"].ToString();
                string mSendTo = "";
                string mCharge = "0";

                System.Data.OleDb.OleDbDataReader x =
                    myDataReader("SELECT SendTo, Charge FROM LU2_ALARM_LETTERS WHERE LetterType = '" + sqlText(mLink) + "'");
                if (x.Read())
                {
                    mSendTo = x["SendTo"].ToString();
                    mCharge = x["Charge"].ToString();
                    // A SendTo other than the default responsible party and the four company
                    // columns (compared without case) is treated as a related-person type.
                    if (!mSendTo.Equals("Responsible Party [Default]") && !mSendTo.ToUpper().Equals("MONITOREDBY") && !mSendTo.ToUpper().Equals("SOLDBY") && !mSendTo.ToUpper().Equals("SERVICEDBY") && !mSendTo.ToUpper().Equals("INSTALLEDBY"))
                    {
                        // The linked letter is added only when the account has a related name of
                        // that person type; otherwise the link is skipped silently.
                        string mNameCount = getOneField("SELECT AlarmNo FROM ALARM_RELATED_NAMES WHERE LicType = '" + sqlText(LicType) + "' AND AlarmNo = '" + sqlText(AlarmNo) + "' AND PersonType = '" + sqlText(mSendTo) + "'", false);
                        if (!mNameCount.Equals(""))
                        {
                            // Each linked action goes through this same method, so its own rules
                            // and links run too. Its result is not checked, and a nested "-1" does
                            // not stop this loop. Both the related and linked invoice fields point
                            // back to the current invoice.
                            addActionRecord(Agency, AlarmNo, LicType, mLink, mCharge, "0", "0", "0", true, "", "", 0, 0, 0, AlarmNo, "", Convert.ToInt32(mInvoiceNo), "", "Linked ltr from Invoice: " + mInvoiceNo, "", "", Convert.ToInt32(mInvoiceNo), 0, 0);
                        }
                    }
                    else
                    {
                        // Default routing: the linked letter goes to the same account, which
                        // covers the default responsible party and any company SendTo on a non-AR
                        // account.
                        string mNewAlarmNo = AlarmNo;
                        string mNewLicType = LicType;
                        string mComment = "Linked from Invoice: " + mInvoiceNo;
                        if (LicType.Equals("AR"))
                        {
                            // For an AR account a company SendTo names a column in ALARM_LICENSES
                            // holding a company number, and the letter is routed to that company
                            // as an AC action.
                            if (mSendTo.ToUpper().Equals("MONITOREDBY") || mSendTo.ToUpper().Equals("SOLDBY") || mSendTo.ToUpper().Equals("SERVICEDBY") || mSendTo.ToUpper().Equals("INSTALLEDBY"))
                            {
                                // mSendTo goes into the SQL as a column name, but the check above
                                // limits it (ignoring case) to one of the four company column
                                // names.
                                string mMCO = getOneField("SELECT " + mSendTo + " FROM ALARM_LICENSES WHERE AlarmNo = '" + sqlText(AlarmNo) + "'", false);
                                // The stored company number is kept only if a matching
                                // ALARM_COMPANIES row exists. A blank or unknown number clears the
                                // target, so no action is added for that link.
                                if (!mMCO.Equals("")) { mMCO = getOneField("SELECT AlarmNo FROM ALARM_COMPANIES WHERE AlarmNo = '" + sqlText(mMCO) + "'", false); }
                                if (mMCO.Equals(""))
                                {
                                    mNewAlarmNo = "";
                                    mNewLicType = "";
                                }
                                else
                                {
                                    mNewAlarmNo = mMCO;
                                    mNewLicType = "AC";
                                    mComment = "Linked from Acct: " + AlarmNo + ", Invoice: " + mInvoiceNo;
                                    if (mRecommentedLtrs.ToString().Equals(""))
                                    {
                                        mRecommentedLtrs.Append("Linked Ltr: " + mLink + ", sent to Alarm Co: " + mMCO);
                                    }
                                    else
                                    {
                                        mRecommentedLtrs.Append("\r\nLinked Ltr: " + mLink + ", sent to Alarm Co: " + mMCO);
                                    }
                                }
                            }
                        }
                        // Empty target values mean the company lookup failed, and this link adds
                        // nothing.
                        if (!mNewAlarmNo.Equals("") && !mNewLicType.Equals(""))
                        {
                            addActionRecord(Agency, mNewAlarmNo, mNewLicType, mLink, mCharge, "0", "0", "0", true, "", "", 0, 0, 0, AlarmNo, "", Convert.ToInt32(mInvoiceNo), "", mComment, "", "", Convert.ToInt32(mInvoiceNo), 0, 0);
                        }
                    }
                }
                x.Close();
                x = null;
            }
            rstRecords.Close();
            rstRecords = null;

            // The routing notes for company letters are appended to this action's itemized
            // statement after all links are processed.
            if (!mRecommentedLtrs.ToString().Equals(""))
            {
                updateActionItemizedStatement(mInvoiceNo, mRecommentedLtrs.ToString());
            }
            return mInvoiceNo;
        }
        catch (System.Exception ex)
        {
            return "-1";
        }
    }

    /// <summary>
    /// Inserts one ALARM_LICENSES row from the given fields and returns true only when the insert
    /// completes. Bad date text, a failed open or a rejected insert returns false. The last name is
    /// stored with phonetic codes so that it can later be searched by sound.
    /// </summary>
    public bool addLicenseRecordFull(string mAgency, string mAlarmNo, string mLastName, string mFirstName, string mMI, string mStrNum, string mPrefix, string mStreet, string mSuffix, string mDirection,
                                string mSuite, string mCity, string mState, string mZip, string mPhone1, string mPhone2, string mStatus, string mLocation,
                                string mMontoredBy, string mSoldBy, string mServicedBy, string mInstalledBy, string mEmail,
                                string mDtIssued, string mDtExpires, string mDtStatus, string mNotes, string mComments, string mLocalSound,
                                string mReset, string mConnection, string mCust1, string mCust2, string mCust3, string mCust4, string mCust5, string mCust6,
                                int iSpecialWatch, int iBadAddress, int iResrictedInfo, int iBankupt, int iIsExemptFromPaying, int iIsExempt, string mWatchReason,
                                string mPhoneCaptions, string mWaiverType, string mTradingAs, string mDtInstalled, string mDtInspected, string mRPLink, string mBankruptType, string mBeat, string mAlarmType, int iPreviouslyRegistered)
    {
        bool bRet = false;
        try
        {
            // Both codes come from the last name: myDoubleMetaphone's primary key and this class's
            // four-character Soundex.
            myDoubleMetaphone dm = new myDoubleMetaphone();
            dm.DoubleMetaphone(mLastName);
            string mDoubleMetaphoneLastName = dm.PrimaryKey.ToString();
            string mSoundexCodeLastName = ToSoundexCode(mLastName);
            dm = null;
            string mAddressLine2 =
                (mPrefix.Trim() + " " + mStreet.Trim() + " " + mSuffix.Trim() + " " + mDirection.Trim()).Trim().
                    Replace("     ", " ").Replace("    ", " ").Replace("   ", " ").Replace("  ", " ");
            string mCurDate = DateTime.Today.ToShortDateString();

            // As in addActionRecord, the column list and the Parameters.Add sequence below have to
            // stay in the same order because OleDb binds by position.
            System.Text.StringBuilder q = new System.Text.StringBuilder("INSERT INTO ALARM_LICENSES (");
            System.Text.StringBuilder vals = new System.Text.StringBuilder("VALUES (");
            q.Append("Agency, "); vals.Append("?, ");          
            q.Append("AlarmNo, "); vals.Append("?, ");             
            q.Append("LocationType, "); vals.Append("?, ");            
            q.Append("CurrentStatus, "); vals.Append("?, ");           
            q.Append("LastName, "); vals.Append("?, ");           
            q.Append("FirstName, "); vals.Append("?, ");            
            q.Append("MI, "); vals.Append("?, ");              
            q.Append("isBusiness, "); vals.Append("?, ");               
            q.Append("StrNum, "); vals.Append("?, ");            
            q.Append("StrPrefix, "); vals.Append("?, ");                
            q.Append("Street, "); vals.Append("?, ");          
            q.Append("Suffix, "); vals.Append("?, ");             
            q.Append("StrDirection, "); vals.Append("?, ");               
            q.Append("Suite, "); vals.Append("?, ");           
            q.Append("FullStreet, "); vals.Append("?, ");             
            q.Append("City, "); vals.Append("?, ");           
            q.Append("State, "); vals.Append("?, ");            
            q.Append("zip, "); vals.Append("?, ");             
            q.Append("Phone1, "); vals.Append("?, ");              
            q.Append("Phone2, "); vals.Append("?, ");              
            q.Append("Escrow, "); vals.Append("?, ");               
            q.Append("MonitoredBy, "); vals.Append("?, ");                
            q.Append("SoldBy, "); vals.Append("?, ");             
            q.Append("ServicedBy, "); vals.Append("?, ");                
            q.Append("InstalledBy, "); vals.Append("?, ");                 
            q.Append("created, "); vals.Append("?, ");            
            q.Append("updated, "); vals.Append("?, ");            
            q.Append("createdby, "); vals.Append("?, ");               
            q.Append("updatedby, "); vals.Append("?, ");               
            q.Append("DateExpires, "); vals.Append("?, ");                 
            q.Append("DateIssued, "); vals.Append("?, ");                
            q.Append("DateStatus, "); vals.Append("?, ");                
            q.Append("Notes, "); vals.Append("?, ");           
            q.Append("Comments, "); vals.Append("?, ");              
            q.Append("LocalSound, "); vals.Append("?, ");                
            q.Append("Reset, "); vals.Append("?, ");           
            q.Append("[Connection], "); vals.Append("?, ");                 
            q.Append("Custom1, "); vals.Append("?, ");             
            q.Append("Custom2, "); vals.Append("?, ");             
            q.Append("Custom3, "); vals.Append("?, ");             
            q.Append("Custom4, "); vals.Append("?, ");             
            q.Append("Custom5, "); vals.Append("?, ");             
            q.Append("Custom6, "); vals.Append("?, ");             
            q.Append("SpecialWatch, "); vals.Append("?, ");                
            q.Append("BadAddress, "); vals.Append("?, ");                
            q.Append("RestrictedInfo, "); vals.Append("?, ");                 
            q.Append("Bankrupt, "); vals.Append("?, ");              
            q.Append("isExemptFromPaying, "); vals.Append("?, ");                   
            q.Append("PreviouslyRegistered, "); vals.Append("?, ");
            q.Append("isExempt, "); vals.Append("?, ");            
            q.Append("SpecialWatchReason, "); vals.Append("?, ");                   
            q.Append("PhoneCaptions, "); vals.Append("?, ");                
            q.Append("WaiverType, "); vals.Append("?, ");               
            q.Append("TradingAs, "); vals.Append("?, ");              
            q.Append("DateInstalled, "); vals.Append("?, ");                
            q.Append("DateInspected, "); vals.Append("?, ");                
            q.Append("RPLink, "); vals.Append("?, ");          
            q.Append("BankruptType, "); vals.Append("?, ");                
            q.Append("Beat, "); vals.Append("?, ");           
            q.Append("LastNameSoundex, "); vals.Append("?, ");                 
            q.Append("LastNameMetaPhone, "); vals.Append("?, ");                 
            q.Append("email, "); vals.Append("?, ");            
            q.Append("AlarmType) "); vals.Append("?)");

            string mSQL = q.Append(vals).ToString();

            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(_connection);
            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(mSQL, conn);
            cmd.CommandText = mSQL;
            cmd.Parameters.Add("Agency", System.Data.OleDb.OleDbType.VarChar).Value = mAgency;
            cmd.Parameters.Add("AlarmNo", System.Data.OleDb.OleDbType.VarChar).Value = mAlarmNo;
            cmd.Parameters.Add("LocationType", System.Data.OleDb.OleDbType.VarChar).Value = mLocation;
            cmd.Parameters.Add("CurrentStatus", System.Data.OleDb.OleDbType.VarChar).Value = mStatus;
            cmd.Parameters.Add("LastName", System.Data.OleDb.OleDbType.VarChar).Value = mLastName;
            cmd.Parameters.Add("FirstName", System.Data.OleDb.OleDbType.VarChar).Value = mFirstName;
            cmd.Parameters.Add("MI", System.Data.OleDb.OleDbType.VarChar).Value = mMI;
            // A record with no first name is stored as a business (-1); any first name makes it a
            // person (0).
            cmd.Parameters.Add("isBusiness", System.Data.OleDb.OleDbType.Integer).Value = (mFirstName.Equals(string.Empty) ? -1 : 0);
            cmd.Parameters.Add("StrNum", System.Data.OleDb.OleDbType.VarChar).Value = mStrNum;
            cmd.Parameters.Add("StrPrefix", System.Data.OleDb.OleDbType.VarChar).Value = mPrefix;
            cmd.Parameters.Add("Street", System.Data.OleDb.OleDbType.VarChar).Value = mStreet;
            cmd.Parameters.Add("Suffix", System.Data.OleDb.OleDbType.VarChar).Value = mSuffix;
            cmd.Parameters.Add("StrDirection", System.Data.OleDb.OleDbType.VarChar).Value = mDirection;
            cmd.Parameters.Add("Suite", System.Data.OleDb.OleDbType.VarChar).Value = mSuite;
            // Joins the four street parts with single spaces and folds runs of 4, 3 and 2 spaces
            // into one. For example "N", "Main", "" and "E" give "N Main  E", which becomes "N
            // Main E".
            string FullStreet = (mPrefix + " " + mStreet + " " + mSuffix + " " + mDirection).Trim().Replace("    ", " ").Replace("   ", " ").Replace("  ", " ").Trim();
            cmd.Parameters.Add("FullStreet", System.Data.OleDb.OleDbType.VarChar).Value = FullStreet;
            cmd.Parameters.Add("City", System.Data.OleDb.OleDbType.VarChar).Value = mCity;
            cmd.Parameters.Add("State", System.Data.OleDb.OleDbType.VarChar).Value = mState;
            cmd.Parameters.Add("Zip", System.Data.OleDb.OleDbType.VarChar).Value = mZip;
            cmd.Parameters.Add("Phone1", System.Data.OleDb.OleDbType.VarChar).Value = mPhone1;
            cmd.Parameters.Add("Phone2", System.Data.OleDb.OleDbType.VarChar).Value = mPhone2;
            cmd.Parameters.Add("Escrow", System.Data.OleDb.OleDbType.Double).Value = 0;
            cmd.Parameters.Add("MonitoredBy", System.Data.OleDb.OleDbType.VarChar).Value = mMontoredBy;
            cmd.Parameters.Add("SoldBy", System.Data.OleDb.OleDbType.VarChar).Value = mSoldBy;
            cmd.Parameters.Add("ServicedBy", System.Data.OleDb.OleDbType.VarChar).Value = mServicedBy;
            cmd.Parameters.Add("InstalledBy", System.Data.OleDb.OleDbType.VarChar).Value = mInstalledBy;
            cmd.Parameters.Add("created", System.Data.OleDb.OleDbType.Date).Value = (DateTime.Today.ToShortDateString());
            cmd.Parameters.Add("updated", System.Data.OleDb.OleDbType.Date).Value = (DateTime.Today.ToShortDateString());
            cmd.Parameters.Add("createdBy", System.Data.OleDb.OleDbType.VarChar).Value = "Web-Update";
            cmd.Parameters.Add("updatedBy", System.Data.OleDb.OleDbType.VarChar).Value = "Web-Update";
            // Each optional date is NULL when empty and otherwise parsed with Convert.ToDateTime;
            // text that does not parse throws and the method returns false.
            if (mDtExpires.Equals(""))
            {
                cmd.Parameters.Add("DateExpires", System.Data.OleDb.OleDbType.Date).Value = System.DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add("DateExpires", System.Data.OleDb.OleDbType.Date).Value = Convert.ToDateTime(mDtExpires);
            }
            if (mDtIssued.Equals(""))
            {
                cmd.Parameters.Add("DateIssued", System.Data.OleDb.OleDbType.Date).Value = System.DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add("DateIssued", System.Data.OleDb.OleDbType.Date).Value = Convert.ToDateTime(mDtIssued);
            }
            if (mDtStatus.Equals(""))
            {
                cmd.Parameters.Add("DateStatus", System.Data.OleDb.OleDbType.Date).Value = System.DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add("DateStatus", System.Data.OleDb.OleDbType.Date).Value = Convert.ToDateTime(mDtStatus);
            }
            cmd.Parameters.Add("Notes", System.Data.OleDb.OleDbType.LongVarChar).Value = mNotes;
            cmd.Parameters.Add("Comments", System.Data.OleDb.OleDbType.LongVarChar).Value = mComments;
            cmd.Parameters.Add("LocalSound", System.Data.OleDb.OleDbType.VarChar).Value = mLocalSound;
            cmd.Parameters.Add("Reset", System.Data.OleDb.OleDbType.VarChar).Value = mReset;
            cmd.Parameters.Add("[Connection]", System.Data.OleDb.OleDbType.VarChar).Value = mConnection;
            cmd.Parameters.Add("Custom1", System.Data.OleDb.OleDbType.VarChar).Value = mCust1;
            cmd.Parameters.Add("Custom2", System.Data.OleDb.OleDbType.VarChar).Value = mCust2;
            cmd.Parameters.Add("Custom3", System.Data.OleDb.OleDbType.VarChar).Value = mCust3;
            cmd.Parameters.Add("Custom4", System.Data.OleDb.OleDbType.VarChar).Value = mCust4;
            cmd.Parameters.Add("Custom5", System.Data.OleDb.OleDbType.VarChar).Value = mCust5;
            cmd.Parameters.Add("Custom6", System.Data.OleDb.OleDbType.VarChar).Value = mCust6;
            cmd.Parameters.Add("SpecialWatch", System.Data.OleDb.OleDbType.Integer).Value = iSpecialWatch;
            cmd.Parameters.Add("BadAddress", System.Data.OleDb.OleDbType.Integer).Value = iBadAddress;
            cmd.Parameters.Add("RestrictedInfo", System.Data.OleDb.OleDbType.Integer).Value = iResrictedInfo;
            cmd.Parameters.Add("Bankrupt", System.Data.OleDb.OleDbType.Integer).Value = iBankupt;
            cmd.Parameters.Add("IsExemptFromPaying", System.Data.OleDb.OleDbType.Integer).Value = iIsExemptFromPaying;
            cmd.Parameters.Add("PreviouslyRegistered", System.Data.OleDb.OleDbType.Integer).Value = iPreviouslyRegistered;
            cmd.Parameters.Add("IsExempt", System.Data.OleDb.OleDbType.Integer).Value = iIsExempt;
            cmd.Parameters.Add("SpecialWatchReason", System.Data.OleDb.OleDbType.VarChar).Value = mWatchReason;
            cmd.Parameters.Add("PhoneCaptions", System.Data.OleDb.OleDbType.VarChar).Value = mPhoneCaptions;
            cmd.Parameters.Add("WaiverType", System.Data.OleDb.OleDbType.VarChar).Value = mWaiverType;
            cmd.Parameters.Add("TradingAs", System.Data.OleDb.OleDbType.VarChar).Value = mTradingAs;
            if (mDtInstalled.Equals(""))
            {
                cmd.Parameters.Add("DateInstalled", System.Data.OleDb.OleDbType.Date).Value = System.DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add("DateInstalled", System.Data.OleDb.OleDbType.Date).Value = Convert.ToDateTime(mDtInstalled);
            }
            if (mDtInspected.Equals(""))
            {
                cmd.Parameters.Add("DateInspected", System.Data.OleDb.OleDbType.Date).Value = System.DBNull.Value;
            }
            else
            {
                cmd.Parameters.Add("DateInspected", System.Data.OleDb.OleDbType.Date).Value = Convert.ToDateTime(mDtInspected);
            }
            cmd.Parameters.Add("RPLink", System.Data.OleDb.OleDbType.VarChar).Value = mRPLink;
            cmd.Parameters.Add("BankruptType", System.Data.OleDb.OleDbType.VarChar).Value = mBankruptType;
            cmd.Parameters.Add("Beat", System.Data.OleDb.OleDbType.VarChar).Value = mBeat;
            cmd.Parameters.Add("LastNameSoundex", System.Data.OleDb.OleDbType.VarChar).Value = mSoundexCodeLastName;
            cmd.Parameters.Add("LastNameMetaPhone", System.Data.OleDb.OleDbType.VarChar).Value = mDoubleMetaphoneLastName;
            cmd.Parameters.Add("email", System.Data.OleDb.OleDbType.VarChar).Value = mEmail;
            cmd.Parameters.Add("AlarmType", System.Data.OleDb.OleDbType.VarChar).Value = mAlarmType;

            // The connection is closed in finally; an exception from Open or the insert still
            // reaches the catch below and yields false.
            try { conn.Open(); cmd.ExecuteNonQuery(); } finally { conn.Close(); }

            cmd.Connection.Close();
            cmd = null;

            conn.Close();
            conn = null;
            bRet = true;
        }
        catch (Exception ex)
        {
            bRet = false;
        }
        return bRet;
    }

    /// <summary>
    /// Inserts one ALARM_RELATED_NAMES row tying a person of mPersonType to an account and returns
    /// true on success, false on any exception such as an unparsable DOB. Its PersonType is what
    /// addActionRecord matches when a linked letter targets a related person.
    /// </summary>
    public bool addRelatedNameRecord(string mAgency, string mAlarmNo, string mPersonType,  string mLicType, 
      string mLastName, string mFirstName, string mMI, string mStrNum, string mPrefix, string mStreet, string mSuffix, 
      string mDirection, string mSuite, string mCity, string mState, string mZip, string mPhone1, string mPhone2, 
      string mPhone3, string mPhone4, int iIncludeBusinessName,
      string mPhoneCaptions, string mEmail, string mRace, string mSex, string mDOB, string mHgt, string mWgt, string mHairs, string mEyes, string mDriversLicense, string mDLState,
      int iFailedBackground, string mAddressLine2, string mID1, string mID2, string mID1Caption, string mID2Caption)
    {
        bool bRet = false;
        try
        {
            myDoubleMetaphone dm = new myDoubleMetaphone();
            dm.DoubleMetaphone(mLastName);
            string mDoubleMetaphoneLastName = dm.PrimaryKey.ToString();
            string mSoundexCodeLastName = ToSoundexCode(mLastName);
            dm = null;
            string mCurDate = DateTime.Today.ToShortDateString();

            System.Text.StringBuilder q = new System.Text.StringBuilder("INSERT INTO ALARM_RELATED_NAMES (");
            System.Text.StringBuilder vals = new System.Text.StringBuilder("VALUES (");
            q.Append("Agency, "); vals.Append("?, ");               
            q.Append("AlarmNo, "); vals.Append("?, ");            
            q.Append("LicType, "); vals.Append("?, ");
            q.Append("PersonType, "); vals.Append("?, ");
 
 
            q.Append("includeBusinessName, "); vals.Append("?, "); 
            q.Append("LastName, "); vals.Append("?, ");              
            q.Append("FirstName, "); vals.Append("?, ");               
            q.Append("MI, "); vals.Append("?, ");               
            q.Append("StrNum, "); vals.Append("?, ");            
            q.Append("StrPrefix, "); vals.Append("?, ");                
            q.Append("Street, "); vals.Append("?, ");               
            q.Append("Suffix, "); vals.Append("?, ");               
            q.Append("StrDirection, "); vals.Append("?, ");                
            q.Append("Suite, "); vals.Append("?, ");            
            q.Append("FullStreet, "); vals.Append("?, ");              
            q.Append("City, "); vals.Append("?, ");             
            q.Append("State, "); vals.Append("?, ");            
            q.Append("zip, "); vals.Append("?, ");              
            q.Append("Phone1, "); vals.Append("?, ");              
            q.Append("Phone2, "); vals.Append("?, ");              
            q.Append("Phone3, "); vals.Append("?, ");              
            q.Append("Phone4, "); vals.Append("?, ");
            q.Append("PhoneCaptions, "); vals.Append("?, ");               
            q.Append("email, "); vals.Append("?, ");            
            q.Append("Race, "); vals.Append("?, ");          
            q.Append("Sex, "); vals.Append("?, ");            
            q.Append("DOB, "); vals.Append("?, ");            
            q.Append("Hgt, "); vals.Append("?, ");            
            q.Append("Wgt, "); vals.Append("?, ");            
            q.Append("Hair, "); vals.Append("?, ");            
            q.Append("Eyes, "); vals.Append("?, ");              
            q.Append("DriversLicense, "); vals.Append("?, ");                 
            q.Append("DLState, "); vals.Append("?, "); 
            q.Append("FailedBackground, "); vals.Append("?, ");                   
            q.Append("AddressLine2, "); vals.Append("?, ");                
            q.Append("LastNameSoundex, "); vals.Append("?, ");                 
            q.Append("LastNameMetaPhone, "); vals.Append("?, ");               
            q.Append("created, "); vals.Append("?, ");            
            q.Append("updated, "); vals.Append("?, ");            
            q.Append("createdby, "); vals.Append("?, ");            
            q.Append("updatedby, "); vals.Append("?, ");             
            q.Append("ID1, "); vals.Append("?, ");            
            q.Append("ID2, "); vals.Append("?, ");            
            q.Append("ID1Caption, "); vals.Append("?, ");
            q.Append("ID2Caption)"); vals.Append("?)");

            string mSQL = q.Append(vals).ToString();

            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(_connection);
            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(mSQL, conn);
            cmd.CommandText = mSQL;
            cmd.Parameters.Add("Agency", System.Data.OleDb.OleDbType.VarChar).Value = mAgency;
            cmd.Parameters.Add("AlarmNo", System.Data.OleDb.OleDbType.VarChar).Value = mAlarmNo;
            cmd.Parameters.Add("LicType", System.Data.OleDb.OleDbType.VarChar).Value = mLicType;
            cmd.Parameters.Add("PersonType", System.Data.OleDb.OleDbType.VarChar).Value = mPersonType;
            cmd.Parameters.Add("includeBusinessName", System.Data.OleDb.OleDbType.Integer).Value = iIncludeBusinessName;
            cmd.Parameters.Add("LastName", System.Data.OleDb.OleDbType.VarChar).Value = mLastName;
            cmd.Parameters.Add("FirstName", System.Data.OleDb.OleDbType.VarChar).Value = mFirstName;
            cmd.Parameters.Add("MI", System.Data.OleDb.OleDbType.VarChar).Value = mMI;
            cmd.Parameters.Add("StrNum", System.Data.OleDb.OleDbType.VarChar).Value = mStrNum;
            cmd.Parameters.Add("StrPrefix", System.Data.OleDb.OleDbType.VarChar).Value = mPrefix;
            cmd.Parameters.Add("Street", System.Data.OleDb.OleDbType.VarChar).Value = mStreet;
            cmd.Parameters.Add("Suffix", System.Data.OleDb.OleDbType.VarChar).Value = mSuffix;
            cmd.Parameters.Add("StrDirection", System.Data.OleDb.OleDbType.VarChar).Value = mDirection;
            cmd.Parameters.Add("Suite", System.Data.OleDb.OleDbType.VarChar).Value = mSuite;
            // Street parts are joined with single spaces and each double space becomes one space,
            // so one blank middle part collapses cleanly, for example "N Main  E" becomes "N Main
            // E".
            string FullStreet = (mPrefix + " " + mStreet + " " + mSuffix + " " + mDirection).Trim().Replace("  ", " ").Trim();
            cmd.Parameters.Add("FullStreet", System.Data.OleDb.OleDbType.VarChar).Value = FullStreet;
            cmd.Parameters.Add("City", System.Data.OleDb.OleDbType.VarChar).Value = mCity;
            cmd.Parameters.Add("State", System.Data.OleDb.OleDbType.VarChar).Value = mState;
            cmd.Parameters.Add("Zip", System.Data.OleDb.OleDbType.VarChar).Value = mZip;
            cmd.Parameters.Add("Phone1", System.Data.OleDb.OleDbType.VarChar).Value = mPhone1;
            cmd.Parameters.Add("Phone2", System.Data.OleDb.OleDbType.VarChar).Value = mPhone2;
            cmd.Parameters.Add("Phone3", System.Data.OleDb.OleDbType.VarChar).Value = mPhone3;
            cmd.Parameters.Add("Phone4", System.Data.OleDb.OleDbType.VarChar).Value = mPhone4;
            cmd.Parameters.Add("PhoneCaptions", System.Data.OleDb.OleDbType.VarChar).Value = mPhoneCaptions;
            cmd.Parameters.Add("email", System.Data.OleDb.OleDbType.VarChar).Value = mEmail;
            cmd.Parameters.Add("Race", System.Data.OleDb.OleDbType.VarChar).Value = mRace;
            cmd.Parameters.Add("Sex", System.Data.OleDb.OleDbType.VarChar).Value = mSex;
            if (mDOB.Equals("")) { cmd.Parameters.Add("DOB", System.Data.OleDb.OleDbType.Date).Value = System.DBNull.Value; }
            else { cmd.Parameters.Add("DOB", System.Data.OleDb.OleDbType.Date).Value = Convert.ToDateTime(mDOB); }
            cmd.Parameters.Add("Hgt", System.Data.OleDb.OleDbType.VarChar).Value = mHgt;
            cmd.Parameters.Add("Wgt", System.Data.OleDb.OleDbType.VarChar).Value = mWgt;
            cmd.Parameters.Add("Hair", System.Data.OleDb.OleDbType.VarChar).Value = mHairs;
            cmd.Parameters.Add("Eyes", System.Data.OleDb.OleDbType.VarChar).Value = mEyes;
            cmd.Parameters.Add("DriversLicense", System.Data.OleDb.OleDbType.VarChar).Value = mDriversLicense;
            cmd.Parameters.Add("DLState", System.Data.OleDb.OleDbType.VarChar).Value = mDLState;
            cmd.Parameters.Add("FailedBackground", System.Data.OleDb.OleDbType.Integer).Value = iFailedBackground;
            cmd.Parameters.Add("AddressLine2", System.Data.OleDb.OleDbType.VarChar).Value = mAddressLine2;
            cmd.Parameters.Add("LastNameSoundex", System.Data.OleDb.OleDbType.VarChar).Value = mSoundexCodeLastName;
            cmd.Parameters.Add("LastNameMetaPhone", System.Data.OleDb.OleDbType.VarChar).Value = mDoubleMetaphoneLastName;
            cmd.Parameters.Add("created", System.Data.OleDb.OleDbType.Date).Value = (DateTime.Today.ToShortDateString());
            cmd.Parameters.Add("updated", System.Data.OleDb.OleDbType.Date).Value = (DateTime.Today.ToShortDateString());
            cmd.Parameters.Add("createdBy", System.Data.OleDb.OleDbType.VarChar).Value = "Web-Update";
            cmd.Parameters.Add("updatedBy", System.Data.OleDb.OleDbType.VarChar).Value = "Web-Update";
            cmd.Parameters.Add("ID1", System.Data.OleDb.OleDbType.VarChar).Value = mID1;
            cmd.Parameters.Add("ID2", System.Data.OleDb.OleDbType.VarChar).Value = mID2;
            cmd.Parameters.Add("ID1Caption", System.Data.OleDb.OleDbType.VarChar).Value = mID1Caption;
            cmd.Parameters.Add("ID2Caption", System.Data.OleDb.OleDbType.VarChar).Value = mID2Caption;

            try { conn.Open(); cmd.ExecuteNonQuery(); } finally { conn.Close(); }

            cmd.Connection.Close();
            cmd = null;

            conn.Close();
            conn = null;
            bRet = true;
        }
        catch (Exception ex)
        {
            bRet = false;
        }
        return bRet;
    }
    #endregion

    #region Update Action, License & Name/Address Records
    /// <summary>
    /// Replaces the whole admin note text of one account and stamps updated and updatedby. "AC"
    /// writes Comments in ALARM_COMPANIES, and any other type writes Notes in ALARM_LICENSES.
    /// Errors are swallowed, so the caller cannot tell whether the row changed.
    /// </summary>
    public void updateAdminNotes(string mLicType, string mAlarmNo, string mUpdatedBy, string mNotes)
    {
        try
        {
            string mCurDate = DateTime.Today.ToShortDateString();
            string sSQL = "UPDATE ALARM_LICENSES Set updated = ?, updatedby = ?, Notes = ? where AlarmNo = ?";
            string sField = "Notes";
            // Both statements have four markers in the same order, so one set of parameters serves
            // either table.
            if (mLicType.Equals("AC")) { sSQL = "UPDATE ALARM_COMPANIES Set updated = ?, updatedby = ?, Comments = ? where AlarmNo = ?"; sField = "Comments"; }

            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(_connection);
            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(sSQL, conn);
            cmd.CommandText = sSQL;
            cmd.Parameters.Add("updated", System.Data.OleDb.OleDbType.Date).Value = mCurDate;
            cmd.Parameters.Add("updatedby", System.Data.OleDb.OleDbType.VarChar).Value = mUpdatedBy;
            cmd.Parameters.Add(sField, System.Data.OleDb.OleDbType.LongVarChar).Value = mNotes;
            cmd.Parameters.Add("AlarmNo", System.Data.OleDb.OleDbType.VarChar).Value = mAlarmNo;

            try { conn.Open(); cmd.ExecuteNonQuery(); } finally { conn.Close(); }
            cmd.Connection.Close();
            cmd = null;

            conn.Close();
            conn = null;
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Appends text to an action's ItemizedStatement on a new line, or sets it when the column is
    /// empty. Nothing happens when no row has that InvoiceNo, and errors are swallowed.
    /// </summary>
    public void updateActionItemizedStatement(string mInvoiceNo, string mNewComments)
    {
        try
        {
            // toInt makes a non-numeric invoice number search for 0, which usually finds no row,
            // so nothing is written.
            System.Data.OleDb.OleDbDataReader rstRecords =
                myDataReader("SELECT * FROM ALARM_ACTIONS WHERE InvoiceNo = " + toInt(mInvoiceNo).ToString());
            if (rstRecords.Read())
            {
                string mComments = rstRecords["ItemizedStatement"].ToString();
                if (mComments.Equals(string.Empty)) { mComments = mNewComments; }
                else { mComments = mComments + "\r\n" + mNewComments; }
                string mCurDate = DateTime.Today.ToShortDateString();
                string mSQL =
                    "UPDATE ALARM_ACTIONS Set ItemizedStatement = ?, Updated = ?, updatedby = ? WHERE InvoiceNo = ?";
                // The update runs on a second connection while the reader from the lookup is still
                // open on its own.
                System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(_connection);
                System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(mSQL, conn);
                cmd.CommandText = mSQL;
                cmd.Parameters.Add("ItemizedStatement", System.Data.OleDb.OleDbType.LongVarChar).Value = mComments;
                cmd.Parameters.Add("updated", System.Data.OleDb.OleDbType.Date).Value = mCurDate;
                cmd.Parameters.Add("updatedby", System.Data.OleDb.OleDbType.VarChar).Value = "Web-Update";
                cmd.Parameters.Add("InvoiceNo", System.Data.OleDb.OleDbType.Numeric).Value = Convert.ToInt32(mInvoiceNo);

                try { conn.Open(); cmd.ExecuteNonQuery(); } finally { conn.Close(); }
                cmd.Connection.Close();
                cmd = null;

                conn.Close();
                conn = null;
            }
            rstRecords.Close();
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Overwrites every stored field of one related-name row, found by its numeric Person_ID, and
    /// refreshes its phonetic codes. The created columns are not in the SET list, so the creation
    /// stamp survives. It returns false on any exception, including a non-numeric mRecNo.
    /// </summary>
    public bool updateRelatedNameRecord(string mRecNo, string mAgency, string mAlarmNo, string mPersonType, string mLicType,
      string mLastName, string mFirstName, string mMI, string mStrNum, string mPrefix, string mStreet, string mSuffix,
      string mDirection, string mSuite, string mCity, string mState, string mZip, string mPhone1, string mPhone2,
      string mPhone3, string mPhone4, int iIncludeBusinessName,
      string mPhoneCaptions, string mEmail, string mRace, string mSex, string mDOB, string mHgt, string mWgt, string mHairs, string mEyes, string mDriversLicense, string mDLState,
      int iFailedBackground, string mAddressLine2, string mID1, string mID2, string mID1Caption, string mID2Caption)
    {
        bool bRet = false;
        try
        {
            myDoubleMetaphone dm = new myDoubleMetaphone();
            dm.DoubleMetaphone(mLastName);
            string mDoubleMetaphoneLastName = dm.PrimaryKey.ToString();
            string mSoundexCodeLastName = ToSoundexCode(mLastName);
            dm = null;
            string mCurDate = DateTime.Today.ToShortDateString();

            System.Text.StringBuilder q = new System.Text.StringBuilder("UPDATE ALARM_RELATED_NAMES  SET ");
            q.Append("Agency = ?, ");            
            q.Append("AlarmNo = ?, ");             
            q.Append("LicType = ?, ");               
            q.Append("PersonType = ?, ");                   
            q.Append("includeBusinessName = ?, ");                   
            q.Append("LastName = ?, ");              
            q.Append("FirstName = ?, ");              
            q.Append("MI = ?, ");             
            q.Append("StrNum = ?, ");              
            q.Append("StrPrefix = ?, ");                
            q.Append("Street = ?, ");          
            q.Append("Suffix = ?, ");              
            q.Append("StrDirection = ?, ");                 
            q.Append("Suite = ?, ");            
            q.Append("FullStreet = ?, ");              
            q.Append("City = ?, ");            
            q.Append("State = ?, ");              
            q.Append("zip = ?, ");               
            q.Append("Phone1 = ?, ");               
            q.Append("Phone2 = ?, ");               
            q.Append("Phone3 = ?, ");               
            q.Append("Phone4 = ?, ");                
            q.Append("PhoneCaptions = ?, ");                 
            q.Append("email = ?, ");               
            q.Append("Race = ?, ");              
            q.Append("Sex = ?, ");               
            q.Append("DOB = ?, ");               
            q.Append("Hgt = ?, ");               
            q.Append("Wgt = ?, ");               
            q.Append("Hair = ?, ");               
            q.Append("Eyes = ?, ");               
            q.Append("DriversLicense = ?, ");                 
            q.Append("DLState = ?, ");
            q.Append("FailedBackground = ?, "); 
            q.Append("AddressLine2 = ?, ");                
            q.Append("LastNameSoundex = ?, ");                  
            q.Append("LastNameMetaPhone = ?, ");                
            q.Append("updated = ?, ");             
            q.Append("updatedby = ?, ");
            q.Append("ID1 = ?, ");
            q.Append("ID2 = ?, ");
            q.Append("ID1Caption = ?, ");
            q.Append("ID2Caption = ? ");
            // Person_ID is the last marker, so its parameter is added last, after all SET values.
            q.Append("WHERE Person_ID = ?");

            string mSQL = q.ToString();

            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(_connection);
            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(mSQL, conn);
            cmd.CommandText = mSQL;
            cmd.Parameters.Add("Agency", System.Data.OleDb.OleDbType.VarChar).Value = mAgency;
            cmd.Parameters.Add("AlarmNo", System.Data.OleDb.OleDbType.VarChar).Value = mAlarmNo;
            cmd.Parameters.Add("LicType", System.Data.OleDb.OleDbType.VarChar).Value = mLicType;
            cmd.Parameters.Add("PersonType", System.Data.OleDb.OleDbType.VarChar).Value = mPersonType;
            cmd.Parameters.Add("includeBusinessName", System.Data.OleDb.OleDbType.Integer).Value = iIncludeBusinessName;
            cmd.Parameters.Add("LastName", System.Data.OleDb.OleDbType.VarChar).Value = mLastName;
            cmd.Parameters.Add("FirstName", System.Data.OleDb.OleDbType.VarChar).Value = mFirstName;
            cmd.Parameters.Add("MI", System.Data.OleDb.OleDbType.VarChar).Value = mMI;
            cmd.Parameters.Add("StrNum", System.Data.OleDb.OleDbType.VarChar).Value = mStrNum;
            cmd.Parameters.Add("StrPrefix", System.Data.OleDb.OleDbType.VarChar).Value = mPrefix;
            cmd.Parameters.Add("Street", System.Data.OleDb.OleDbType.VarChar).Value = mStreet;
            cmd.Parameters.Add("Suffix", System.Data.OleDb.OleDbType.VarChar).Value = mSuffix;
            cmd.Parameters.Add("StrDirection", System.Data.OleDb.OleDbType.VarChar).Value = mDirection;
            cmd.Parameters.Add("Suite", System.Data.OleDb.OleDbType.VarChar).Value = mSuite;
            string FullStreet = (mPrefix + " " + mStreet + " " + mSuffix + " " + mDirection).Trim().Replace("  ", " ").Trim();
            cmd.Parameters.Add("FullStreet", System.Data.OleDb.OleDbType.VarChar).Value = FullStreet;
            cmd.Parameters.Add("City", System.Data.OleDb.OleDbType.VarChar).Value = mCity;
            cmd.Parameters.Add("State", System.Data.OleDb.OleDbType.VarChar).Value = mState;
            cmd.Parameters.Add("Zip", System.Data.OleDb.OleDbType.VarChar).Value = mZip;
            cmd.Parameters.Add("Phone1", System.Data.OleDb.OleDbType.VarChar).Value = mPhone1;
            cmd.Parameters.Add("Phone2", System.Data.OleDb.OleDbType.VarChar).Value = mPhone2;
            cmd.Parameters.Add("Phone3", System.Data.OleDb.OleDbType.VarChar).Value = mPhone3;
            cmd.Parameters.Add("Phone4", System.Data.OleDb.OleDbType.VarChar).Value = mPhone4;
            cmd.Parameters.Add("PhoneCaptions", System.Data.OleDb.OleDbType.VarChar).Value = mPhoneCaptions;
            cmd.Parameters.Add("email", System.Data.OleDb.OleDbType.VarChar).Value = mEmail;
            cmd.Parameters.Add("Race", System.Data.OleDb.OleDbType.VarChar).Value = mRace;
            cmd.Parameters.Add("Sex", System.Data.OleDb.OleDbType.VarChar).Value = mSex;
            if (mDOB.Equals("")) { cmd.Parameters.Add("DOB", System.Data.OleDb.OleDbType.Date).Value = System.DBNull.Value; }
            else { cmd.Parameters.Add("DOB", System.Data.OleDb.OleDbType.Date).Value = Convert.ToDateTime(mDOB); }
            cmd.Parameters.Add("Hgt", System.Data.OleDb.OleDbType.VarChar).Value = mHgt;
            cmd.Parameters.Add("Wgt", System.Data.OleDb.OleDbType.VarChar).Value = mWgt;
            cmd.Parameters.Add("Hair", System.Data.OleDb.OleDbType.VarChar).Value = mHairs;
            cmd.Parameters.Add("Eyes", System.Data.OleDb.OleDbType.VarChar).Value = mEyes;
            cmd.Parameters.Add("DriversLicense", System.Data.OleDb.OleDbType.VarChar).Value = mDriversLicense;
            cmd.Parameters.Add("DLState", System.Data.OleDb.OleDbType.VarChar).Value = mDLState;
            cmd.Parameters.Add("FailedBackground", System.Data.OleDb.OleDbType.Integer).Value = iFailedBackground;
            cmd.Parameters.Add("AddressLine2", System.Data.OleDb.OleDbType.VarChar).Value = mAddressLine2;
            cmd.Parameters.Add("LastNameSoundex", System.Data.OleDb.OleDbType.VarChar).Value = mSoundexCodeLastName;
            cmd.Parameters.Add("LastNameMetaPhone", System.Data.OleDb.OleDbType.VarChar).Value = mDoubleMetaphoneLastName;
            cmd.Parameters.Add("updated", System.Data.OleDb.OleDbType.Date).Value = (DateTime.Today.ToShortDateString());
            cmd.Parameters.Add("updatedBy", System.Data.OleDb.OleDbType.VarChar).Value = "Web-Update";
            cmd.Parameters.Add("ID1", System.Data.OleDb.OleDbType.VarChar).Value = mID1;
            cmd.Parameters.Add("ID2", System.Data.OleDb.OleDbType.VarChar).Value = mID2;
            cmd.Parameters.Add("ID1Caption", System.Data.OleDb.OleDbType.VarChar).Value = mID1Caption;
            cmd.Parameters.Add("ID2Caption", System.Data.OleDb.OleDbType.VarChar).Value = mID2Caption;
            cmd.Parameters.Add("Person_ID", System.Data.OleDb.OleDbType.Integer).Value = Convert.ToInt32(mRecNo);

            try { conn.Open(); cmd.ExecuteNonQuery(); } finally { conn.Close(); }

            cmd.Connection.Close();
            cmd = null;

            conn.Close();
            conn = null;
            bRet = true;
        }
        catch (Exception ex)
        {
            bRet = false;
        }
        return bRet;
    }


    /// <summary>
    /// Updates the address, contact, status, company and comment columns of one ALARM_LICENSES row
    /// found by AlarmNo alone, with updatedBy taken from mUser. The phonetic codes are recomputed
    /// from the new last name. Failures are swallowed.
    /// </summary>
    public void updateLicenseRecordFull(string mAgency, string mAlarmNo, string mLastName, string mFirstName, string mMI, string mStrNum, string mPrefix, string mStreet, string mSuffix, string mDirection,
                              string mSuite, string mCity, string mState, string mZip, string mPhone1, string mPhone2, string mStatus, string mLocation,
                              string mMontoredBy, string mSoldBy, string mServicedBy, string mInstalledBy, string mEmail,
                              string mDtIssued, string mDtExpires, string mDtStatus, string mNotes, string mComments, string mLocalSound,
                              string mReset, string mConnection, string mCust1, string mCust2, string mCust3, string mCust4, string mCust5, string mCust6,
                              int iSpecialWatch, int iBadAddress, int iResrictedInfo, int iBankupt, int iIsExemptFromPaying, int iIsExempt, string mWatchReason,
                              string mPhoneCaptions, string mWaiverType, string mTradingAs, string mDtInstalled, string mDtInspected, string mRPLink, string mBankruptType, string mBeat, string mAlarmType, int iPreviouslyRegistered, string mUser)
    {
        try
        {
            myDoubleMetaphone dm = new myDoubleMetaphone();
            dm.DoubleMetaphone(mLastName);
            string mDoubleMetaphoneLastName = dm.PrimaryKey.ToString();
            string mSoundexCodeLastName = ToSoundexCode(mLastName);
            dm = null;

            System.Text.StringBuilder q = new System.Text.StringBuilder("UPDATE ALARM_LICENSES SET ");
            q.Append("lastName = ? , firstName = ? , MI = ? , ");   
            q.Append("strNum = ? , StrPrefix = ? , Street = ? , Suffix = ? , StrDirection = ? , ");          
            q.Append("FullStreet = ? , suite = ? , city = ? , state = ? , zip = ? , ");          
            q.Append("locationType = ? , ");    
            q.Append("phone1 = ? , phone2 = ? , phoneCaptions = ? , "); 
            q.Append("currentStatus = ? , dateStatus = ? , ");     
            q.Append("monitoredBy = ? , SoldBy = ? , ServicedBy = ? , InstalledBy = ? , ");                  
            q.Append("updated = ? , updatedBy = ? , ");                  
            q.Append("comments = ? , email = ? , ");           
            q.Append("LastNameMetaPhone = ?, LastNameSoundex = ? ");             
            // Parameters below follow this SET order, which differs from the order used in
            // addLicenseRecordFull, for example FullStreet comes before suite here.
            q.Append("WHERE AlarmNo = ?");

            string mSQL = q.ToString();

            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(_connection);
            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(mSQL, conn);
            cmd.CommandText = mSQL;
            cmd.Parameters.Add("LastName", System.Data.OleDb.OleDbType.VarChar).Value = mLastName;
            cmd.Parameters.Add("FirstName", System.Data.OleDb.OleDbType.VarChar).Value = mFirstName;
            cmd.Parameters.Add("MI", System.Data.OleDb.OleDbType.VarChar).Value = mMI;
            cmd.Parameters.Add("StrNum", System.Data.OleDb.OleDbType.VarChar).Value = mStrNum;
            cmd.Parameters.Add("StrPrefix", System.Data.OleDb.OleDbType.VarChar).Value = mPrefix;
            cmd.Parameters.Add("Street", System.Data.OleDb.OleDbType.VarChar).Value = mStreet;
            cmd.Parameters.Add("Suffix", System.Data.OleDb.OleDbType.VarChar).Value = mSuffix;
            cmd.Parameters.Add("StrDirection", System.Data.OleDb.OleDbType.VarChar).Value = mDirection;
            string FullStreet = (mPrefix + " " + mStreet + " " + mSuffix + " " + mDirection).Trim().Replace("    ", " ").Replace("   ", " ").Replace("  ", " ").Trim();
            cmd.Parameters.Add("FullStreet", System.Data.OleDb.OleDbType.VarChar).Value = FullStreet;
            cmd.Parameters.Add("Suite", System.Data.OleDb.OleDbType.VarChar).Value = mSuite;
            cmd.Parameters.Add("City", System.Data.OleDb.OleDbType.VarChar).Value = mCity;
            cmd.Parameters.Add("State", System.Data.OleDb.OleDbType.VarChar).Value = mState;
            cmd.Parameters.Add("Zip", System.Data.OleDb.OleDbType.VarChar).Value = mZip;
            cmd.Parameters.Add("LocationType", System.Data.OleDb.OleDbType.VarChar).Value = mLocation;
            cmd.Parameters.Add("Phone1", System.Data.OleDb.OleDbType.VarChar).Value = mPhone1;
            cmd.Parameters.Add("Phone2", System.Data.OleDb.OleDbType.VarChar).Value = mPhone2;
            cmd.Parameters.Add("PhoneCaptions", System.Data.OleDb.OleDbType.VarChar).Value = mPhoneCaptions;
            cmd.Parameters.Add("CurrentStatus", System.Data.OleDb.OleDbType.VarChar).Value = mStatus;
            if (mDtStatus.Equals("")) { cmd.Parameters.Add("DateStatus", System.Data.OleDb.OleDbType.Date).Value = System.DBNull.Value; }
            else { cmd.Parameters.Add("DateStatus", System.Data.OleDb.OleDbType.Date).Value = Convert.ToDateTime(mDtStatus); }
            cmd.Parameters.Add("MonitoredBy", System.Data.OleDb.OleDbType.VarChar).Value = mMontoredBy;
            cmd.Parameters.Add("SoldBy", System.Data.OleDb.OleDbType.VarChar).Value = mSoldBy;
            cmd.Parameters.Add("ServicedBy", System.Data.OleDb.OleDbType.VarChar).Value = mServicedBy;
            cmd.Parameters.Add("InstalledBy", System.Data.OleDb.OleDbType.VarChar).Value = mInstalledBy;
            cmd.Parameters.Add("updated", System.Data.OleDb.OleDbType.Date).Value = (DateTime.Today.ToShortDateString());
            cmd.Parameters.Add("updatedBy", System.Data.OleDb.OleDbType.VarChar).Value = mUser;
            cmd.Parameters.Add("Comments", System.Data.OleDb.OleDbType.LongVarChar).Value = mComments;
            cmd.Parameters.Add("email", System.Data.OleDb.OleDbType.VarChar).Value = mEmail;
            cmd.Parameters.Add("LastNameMetaPhone", System.Data.OleDb.OleDbType.VarChar).Value = mDoubleMetaphoneLastName;
            cmd.Parameters.Add("LastNameSoundex", System.Data.OleDb.OleDbType.VarChar).Value = mSoundexCodeLastName;
            cmd.Parameters.Add("AlarmNo", System.Data.OleDb.OleDbType.VarChar).Value = mAlarmNo;

            try { conn.Open(); cmd.ExecuteNonQuery(); } finally { conn.Close(); }

            cmd.Connection.Close();
            cmd = null;

            conn.Close();
            conn = null;
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Rewrites name, address, phones and email of one related-name row and recomputes its phonetic
    /// codes. The Person_ID is bound as text, and errors are swallowed.
    /// </summary>
    public void updateRelatedName(string mPersonID, string mLastName, string mFirstName, string mMI, string mStrNum, string mPrefix, string mStreet, string mSuffix,
      string mDirection, string mSuite, string mCity, string mState, string mZip, string mPhone1, string mPhone2,
      string mPhone3, string mPhone4, string mEmail)
    {
        try
        {
            myDoubleMetaphone dm = new myDoubleMetaphone();
            dm.DoubleMetaphone(mLastName);
            string mDoubleMetaphoneLastName = dm.PrimaryKey.ToString();
            string mSoundexCodeLastName = ToSoundexCode(mLastName);
            dm = null;

            System.Text.StringBuilder q = new System.Text.StringBuilder("UPDATE ALARM_RELATED_NAMES SET ");
            q.Append("lastName = ? , firstName = ? , MI = ? , ");  
            q.Append("strNum = ? , StrPrefix = ? , Street = ? , Suffix = ? , StrDirection = ? , ");         
            q.Append("FullStreet = ? , suite = ? , city = ? , state = ? , zip = ? , ");         
            q.Append(" phone1 = ? , phone2 = ? , phone3 = ? , phone4 = ? , ");         
            q.Append("updated = ? , updatedby = ?, ");        
            q.Append("email = ? , LastNameMetaPhone = ?, LastNameSoundex = ? ");
            q.Append("WHERE Person_ID = ?");
                                                   
            string mSQL = q.ToString();

            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(_connection);
            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(mSQL, conn);
            cmd.CommandText = mSQL;
            cmd.Parameters.Add("LastName", System.Data.OleDb.OleDbType.VarChar).Value = mLastName;
            cmd.Parameters.Add("FirstName", System.Data.OleDb.OleDbType.VarChar).Value = mFirstName;
            cmd.Parameters.Add("MI", System.Data.OleDb.OleDbType.VarChar).Value = mMI;
            cmd.Parameters.Add("StrNum", System.Data.OleDb.OleDbType.VarChar).Value = mStrNum;
            cmd.Parameters.Add("StrPrefix", System.Data.OleDb.OleDbType.VarChar).Value = mPrefix;
            cmd.Parameters.Add("Street", System.Data.OleDb.OleDbType.VarChar).Value = mStreet;
            cmd.Parameters.Add("Suffix", System.Data.OleDb.OleDbType.VarChar).Value = mSuffix;
            cmd.Parameters.Add("StrDirection", System.Data.OleDb.OleDbType.VarChar).Value = mDirection;
            string FullStreet = (mPrefix + " " + mStreet + " " + mSuffix + " " + mDirection).Trim().Replace("    ", " ").Replace("   ", " ").Replace("  ", " ").Trim();
            cmd.Parameters.Add("FullStreet", System.Data.OleDb.OleDbType.VarChar).Value = FullStreet;
            cmd.Parameters.Add("Suite", System.Data.OleDb.OleDbType.VarChar).Value = mSuite;
            cmd.Parameters.Add("City", System.Data.OleDb.OleDbType.VarChar).Value = mCity;
            cmd.Parameters.Add("State", System.Data.OleDb.OleDbType.VarChar).Value = mState;
            cmd.Parameters.Add("Zip", System.Data.OleDb.OleDbType.VarChar).Value = mZip;
            cmd.Parameters.Add("Phone1", System.Data.OleDb.OleDbType.VarChar).Value = mPhone1;
            cmd.Parameters.Add("Phone2", System.Data.OleDb.OleDbType.VarChar).Value = mPhone2;
            cmd.Parameters.Add("Phone3", System.Data.OleDb.OleDbType.VarChar).Value = mPhone3;
            cmd.Parameters.Add("Phone4", System.Data.OleDb.OleDbType.VarChar).Value = mPhone4;
            cmd.Parameters.Add("updated", System.Data.OleDb.OleDbType.Date).Value = (DateTime.Today.ToShortDateString());
            cmd.Parameters.Add("updatedBy", System.Data.OleDb.OleDbType.VarChar).Value = "Web-Update";
            cmd.Parameters.Add("email", System.Data.OleDb.OleDbType.VarChar).Value = mEmail;
            cmd.Parameters.Add("LastNameMetaPhone", System.Data.OleDb.OleDbType.VarChar).Value = mDoubleMetaphoneLastName;
            cmd.Parameters.Add("LastNameSoundex", System.Data.OleDb.OleDbType.VarChar).Value = mSoundexCodeLastName;
            cmd.Parameters.Add("person_ID", System.Data.OleDb.OleDbType.VarChar).Value = mPersonID;

            try { conn.Open(); cmd.ExecuteNonQuery(); } finally { conn.Close(); }

            cmd.Connection.Close();
            cmd = null;

            conn.Close();
            conn = null;
        }
        catch (Exception ex)
        {
        }
    }
    #endregion

    #region Check Agency Settings
    /// <summary>
    /// Answers whether an agency uses the default for one kind of setting. A missing table means
    /// true for all; an agency not in the table means false; otherwise the matching flag from its
    /// tAgencyValues is returned.
    /// </summary>
    public bool DoesAgencyUseDefaultSettings(string Agency, DefaultSettingTypes d)
    {
        if (htAgencyValues == null) return true;
        else
        {
            // Contains is an exact key match, so agency names differing only in case or spacing
            // count as absent and give false.
            if (htAgencyValues.Contains(Agency))
            {
                bool ret = false;

                tAgencyValues t = (tAgencyValues)htAgencyValues[Agency];
               
                switch (d)
                {
                    case DefaultSettingTypes.RegFees: 
                        ret = t.bUseDefaultRegFees;
                        break;
                    case DefaultSettingTypes.FAs: 
                        ret = t.bUseDefaultFAs;
                        break;
                    case DefaultSettingTypes.Ltrs: 
                        ret = t.bUseDefaultLtrs;
                        break;
                    case DefaultSettingTypes.Delinquents: 
                        ret = t.bUseDefaultDelinquents;
                        break;
                    case DefaultSettingTypes.PaidAfter2pm: 
                        ret = t.bDatePaymentTomorrowIfPaidAfter2pm;
                        break;
                    default: ret = false; break;
                }
                return ret;
            }
            else { return false; }
        }
    }
    #endregion

    #region Get Numbers
    // one request at a time reads and advances the next number
    private static object _numLock = new object();

    /// <summary>
    /// Returns the next account number as prefix plus current counter and advances the stored
    /// counter by one. It returns "-1" when the counter row is missing, its value is not an
    /// integer, the update changes nothing, or anything throws.
    /// </summary>
    public string getNextARACNum(NumChoices t, string Agency)
    {
        try
        {
            lock (_numLock)
            {
            // The passed agency is replaced here, so every counter read and update works on the
            // <Default> row regardless of the argument.
            Agency = "<Default>";
            System.Data.OleDb.OleDbDataReader values = null;
            int Num = 0;
                        string sPrefix = "";
                        string mColName;
            switch (t)
            {
                case NumChoices.ARNum:
                             values = myDataReader("SELECT ARPrefix, NextARNumber FROM LU2_DEFAULT WHERE Agency = '" + Agency + "'");
                                    mColName = "NextARNumber";
                                    break;
                case NumChoices.ACNum:
                             values = myDataReader("SELECT ACPrefix, NextACNumber FROM LU2_DEFAULT WHERE Agency = '" + Agency + "'");
                             mColName = "NextACNumber";
                             break;
                case NumChoices.ARTemp:
                             values = myDataReader("SELECT TempARPrefix, TempARNumber FROM LU2_DEFAULT WHERE Agency = '" + Agency + "'");
                             mColName = "TempARNumber";
                             break;
                default: 
                             values = myDataReader("SELECT ARPrefix, NextARNumber FROM LU2_DEFAULT WHERE Agency = '" + Agency + "'");
                             mColName = "NextARNumber";
                             break;
            }
            
            // The lock is static, so it serializes this read-then-increment across all instances
            // in this process; it does not cover other processes writing the same row.
            if (values.Read())
            {
                Num = Convert.ToInt32(values[1].ToString());
                // With prefix "AR" and a stored counter of 1500 the result is "AR1500", and 1501
                // is written back below.
                sPrefix = values[0].ToString().Trim() + Num.ToString();
                sPrefix = sPrefix.Trim();
            }
            else
            {
                // When no <Default> row exists, the UPDATE below uses the same WHERE and changes
                // no rows, so the caller receives "-1" rather than this "1".
                sPrefix = "1";
            }
            values.Close();
            values = null;

            Num = Num+1;
            // A zero row count is treated as failure, and the number read above is not handed out.
            if (UpdateRecord("UPDATE LU2_DEFAULT Set " + mColName + " = " + Num.ToString() + " WHERE Agency = '" + Agency + "'") == 0) { return "-1"; }

            return sPrefix;
            }
        }
        catch (System.Exception ex) { return "-1"; }
    }
    #endregion

    #region Name & Address
    /// <summary>
    /// Builds a three-line name and address block for notes: "Last, First", then "StrNum FullStreet
    /// # Suite", then "City, State Zip". It returns "" when the account is not found. A null
    /// reader, from a failed query, throws to the caller.
    /// </summary>
    public string getNameAndAddress(string mAlarm, string LicType)
    {
        string retValue = "";
        System.Data.OleDb.OleDbDataReader values_NameAddress = null;
        
        if (LicType.Equals("AR"))
        {
            values_NameAddress = myDataReader("SELECT LastName, FirstName, StrNum, FullStreet, Suite, City, State, Zip, CurrentStatus FROM ALARM_LICENSES WHERE AlarmNo = '" + sqlText(mAlarm) + "'");
        }
        else
        {
            // Companies are selected with aliases so both tables yield the same column names; the
            // empty FirstName means no comma follows a company name.
            values_NameAddress = myDataReader("SELECT CompanyName As LastName, ''  As FirstName, StrNum, FullStreet, Suite, City, State, Zip, CurrentStatus FROM ALARM_COMPANIES WHERE AlarmNo = '" + sqlText(mAlarm) + "'");
        }
        if (values_NameAddress.Read())
        {
            // The ", First" part and the " # Suite" part appear only when those columns are
            // non-empty.
            retValue = values_NameAddress["LastName"].ToString() + (values_NameAddress["FirstName"].ToString().Equals(string.Empty) ? ""
              : ", " + values_NameAddress["FirstName"].ToString()) + "\r\n";
            retValue = retValue + values_NameAddress["StrNum"].ToString() + " " + values_NameAddress["FullStreet"].ToString()
              + (values_NameAddress["Suite"].ToString().Equals(string.Empty) ? "" : " # " + values_NameAddress["Suite"].ToString()) + "\r\n";
            retValue = retValue + values_NameAddress["City"].ToString() + ", " + values_NameAddress["State"].ToString()
                  + " " + values_NameAddress["Zip"].ToString();
        }
        else { retValue = ""; }
        values_NameAddress.Close();
        values_NameAddress = null;

        return retValue;
    }
    #endregion

    #region Add & Update Notes
    /// <summary>
    /// Inserts one ALARM_NOTES row assigned to sendTo with the given reminder date. When
    /// bAddLetterCaption is set, a heading naming the letter type and a blank line are placed above
    /// the note text. Errors are swallowed.
    /// </summary>
    public void addNotesRecord(string Agency, string sendTo, string createdBy, string reminderDate, string lettertype, string created, string notes, bool bAddLetterCaption)
    {
        try
        {
            if (bAddLetterCaption)
            {
                notes = "Account(s) receiving '" + lettertype + "' letter\r\n\r\n" + notes;
            }

            string mCurDate = DateTime.Today.ToShortDateString();

            System.Text.StringBuilder q = new System.Text.StringBuilder("INSERT INTO ALARM_NOTES (");
            System.Text.StringBuilder vals = new System.Text.StringBuilder("VALUES (");
            q.Append("Agency, "); vals.Append("?, ");
            q.Append("signon, "); vals.Append("?, ");
            q.Append("createdBy, "); vals.Append("?, ");
            q.Append("reminderDate, "); vals.Append("?, ");
            q.Append("LetterType, "); vals.Append("?, ");
            q.Append("created, "); vals.Append("?, ");
            q.Append("Notes) "); vals.Append("?)");
            string mSQL = q.Append(vals).ToString();

            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(_connection);
            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(mSQL, conn);
            cmd.CommandText = mSQL;
            cmd.Parameters.Add("Agency", System.Data.OleDb.OleDbType.VarChar).Value = Agency;
            cmd.Parameters.Add("signon", System.Data.OleDb.OleDbType.VarChar).Value = sendTo;
            cmd.Parameters.Add("createdBy", System.Data.OleDb.OleDbType.VarChar).Value = createdBy;
            // The reminder and created dates arrive as strings and are bound to Date parameters
            // without parsing here.
            cmd.Parameters.Add("reminderDate", System.Data.OleDb.OleDbType.Date).Value = reminderDate;
            cmd.Parameters.Add("LetterType", System.Data.OleDb.OleDbType.VarChar).Value = lettertype;
            cmd.Parameters.Add("created", System.Data.OleDb.OleDbType.Date).Value = created;
            cmd.Parameters.Add("Notes", System.Data.OleDb.OleDbType.LongVarChar).Value = notes;

            try { conn.Open(); cmd.ExecuteNonQuery(); } finally { conn.Close(); }
            cmd.Connection.Close();
            cmd = null;

            conn.Close();
            conn = null;
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Appends NewNotes to CurrentNotes, on a new line unless CurrentNotes is empty, and can also
    /// move the reminder date or reassign the note. An empty mNewDate or mNewAssignTo leaves that
    /// column unchanged. Errors are swallowed.
    /// </summary>
    public void updateNotesRecord(string mAutoCount1, string CurrentNotes, string NewNotes, string mNewDate, string mNewAssignTo)
    {
        try
        {
            string mCurDate = DateTime.Today.ToShortDateString();
            string sDt = "";
            string sAssignTo = "";
            // Optional clauses are added to the SQL in the same order as their parameters below,
            // Notes, then ReminderDate, then signon, then AutoCount1, because OleDb binds markers
            // by position.
            if (!mNewDate.Equals(string.Empty)) { sDt = ", ReminderDate = ? "; }
            if (!mNewAssignTo.Equals(string.Empty)) { sAssignTo = ", signon = ? "; }
            string mSQL = "UPDATE ALARM_NOTES Set Notes = ? " + sDt + sAssignTo + " WHERE AutoCount1 = ?";

            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(_connection);
            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(mSQL, conn);
            cmd.CommandText = mSQL;

            string mNotes = "";
            if (CurrentNotes.Equals(string.Empty)) { mNotes = NewNotes; }
            else { mNotes = CurrentNotes + "\r\n" + NewNotes; }

            // The combined text is written as the whole Notes value, so the caller has to pass the
            // note's current text; passing stale text would replace newer content.
            cmd.Parameters.Add("Notes", System.Data.OleDb.OleDbType.LongVarChar).Value = mNotes;
            if (!mNewDate.Equals(string.Empty)) { cmd.Parameters.Add("ReminderDate", System.Data.OleDb.OleDbType.Date).Value = Convert.ToDateTime(mNewDate); }
            if (!mNewAssignTo.Equals(string.Empty)) { cmd.Parameters.Add("signon", System.Data.OleDb.OleDbType.VarChar).Value = mNewAssignTo; }
            cmd.Parameters.Add("AutoCount1", System.Data.OleDb.OleDbType.Numeric).Value = Convert.ToInt32(mAutoCount1);
            try { conn.Open(); cmd.ExecuteNonQuery(); } finally { conn.Close(); }
            cmd.Connection.Close();
            cmd = null;

            conn.Close();
            conn = null;
        }
        catch (Exception ex)
        {
        }
    }
    #endregion

    #region Soundex and related functions
    /// <summary>
    /// Produces a four-character code: the name's first character in upper case followed by digit
    /// codes, padded with zeros. For example ROBERT gives R, skips O, adds 1 for B, skips E, adds 6
    /// for R and 3 for T, giving R163; LEE gives L000. An empty string returns "" and other errors
    /// return "".
    /// </summary>
    public String ToSoundexCode(String aString)
    {
        if (aString.Equals("")) return "";
        try
        {
            String myString = aString.ToUpper();
            System.Text.StringBuilder myRetVal = new System.Text.StringBuilder();
            int myLen = myString.Length;
            //Our first letter, per Knuth, is always the first letter of the string
            myRetVal.Append(myString.Substring(0, 1));
            for (int i = 1; i < myLen; ++i)
            {
                String myLetter = Transform(myString.Substring(i, 1));
                // A code is compared with the last character appended, not the last letter read.
                // Vowels and H/W are never appended, so equal codes on both sides of a vowel
                // collapse: TADAD gives T3 then skips the second 3. The first letter is kept as a
                // letter, so PF still appends 1.
                if (!myLetter.Equals(myRetVal.ToString().Substring(myRetVal.Length - 1)))
                {
                    if (!myLetter.Equals("A"))
                    {
                        if (!myLetter.Equals("S"))
                        {
                            if (!myLetter.Equals(" ")) myRetVal.Append(myLetter);
                        }
                    }
                }
            }
            //Fill in the rest of our return value with 0s
            myRetVal.Append("0000");
            // Padding with four zeros and keeping four characters gives a fixed length: a name
            // with one coded letter, such as LEE, becomes L000, and extra codes past the third are
            // dropped.
            return myRetVal.ToString().Substring(0, 4);
        }
        catch (Exception ex)
        {
            return "";
        }
    }

    /// <summary>
    /// Maps one upper-case letter to its Soundex class. Vowels and Y return A and H and W return S;
    /// both are markers that ToSoundexCode drops. Anything unmapped, such as digits, punctuation or
    /// accented letters, returns a space, which is also dropped.
    /// </summary>
    private String Transform(String aString)
    {
        switch (aString)
        {
            case "A":
            case "E":
            case "I":
            case "O":
            case "U":
            case "Y":
                return "A";

            case "H":
            case "W":
                return "S";

            case "B":
            case "F":
            case "P":
            case "V":
                return "1";

            case "C":
            case "G":
            case "J":
            case "K":
            case "Q":
            case "S":
            case "X":
            case "Z":
                return "2";

            case "D":
            case "T":
                return "3";

            case "L":
                return "4";

            case "M":
            case "N":
                return "5";

            case "R":
                return "6";

            default:
                return " ";
        }
    }
    #endregion

    #region Miscellaneous
    /// <summary>
    /// Parses a number and formats it as currency in the current culture; text that does not parse
    /// is shown as zero in that format.
    /// </summary>
    public string currency(string m)
    {
        double t = 0;
        if (!double.TryParse(m, out t)) { t = 0; }
        return t.ToString("C");
    }

    /// <summary>
    /// Keeps the text before the first space, so a date-and-time string loses its time part; text
    /// with no space is returned as is and "" stays "".
    /// </summary>
    public string shortDate(string m)
    {
        if (m.Equals("")) { return ""; }
        int i = m.IndexOf(" ");
        if (i.Equals(-1)) { return m; }
        string sDate = m.Substring(0, i).Trim();
        return sDate;
    }

    /// <summary>
    /// Returns "Last, First" for an AR account, or just the last name when the first name is blank,
    /// and the company name for any other type. An unknown account gives "".
    /// </summary>
    public string getLastFirstName(string mAlarmNo, string mLicType)
    {
        string ret = "";
        if (mLicType.Equals("AR"))
        {
            string[] aTemp = getXXFields("SELECT LastName, FirstName FROM ALARM_LICENSES WHERE AlarmNo = '" + sqlText(mAlarmNo) + "'", 2);
            ret = aTemp[0].ToString().Trim();
            if (!aTemp[1].ToString().Trim().Equals(""))
            {
                ret += ", " + aTemp[1].ToString().Trim();
            }
        }
        else
        {
            ret = getOneField("SELECT CompanyName FROM ALARM_COMPANIES WHERE AlarmNo = '" + sqlText(mAlarmNo) + "'", false);
        }
        return ret;
    }

    /// <summary>
    /// Inserts one ALARM_PAYMENTS row using the connection string passed in rather than this
    /// instance's connection, so the payment can go to another database. dtPaid becomes created,
    /// and today becomes systemDate. It returns false on any exception.
    /// </summary>
    public bool addPaymentRecord(string Agency, string AlarmNo, string LicType, string InvoiceNo, double dPaid, string dtPaid, string CheckNo, string ActionType, string PaymentCategory, string Comments, string PaymentCategory2, string connectionString1, string mSignon)
    {
        try
        {
            string mCurDate = DateTime.Today.ToShortDateString();

            System.Text.StringBuilder q = new System.Text.StringBuilder("INSERT INTO ALARM_PAYMENTS (");
            System.Text.StringBuilder vals = new System.Text.StringBuilder("VALUES (");
            q.Append("Agency, "); vals.Append("?, ");
            q.Append("AlarmNo, "); vals.Append("?, ");
            q.Append("LicType, "); vals.Append("?, ");
            q.Append("Amount, "); vals.Append("?, ");
            q.Append("created, "); vals.Append("?, ");
            q.Append("systemDate, "); vals.Append("?, ");
            q.Append("comments, "); vals.Append("?, ");
            q.Append("ActionType, "); vals.Append("?, ");
            q.Append("PaymentType, "); vals.Append("?, ");
            q.Append("PaymentType2, "); vals.Append("?, ");
            q.Append("InvoiceNo, "); vals.Append("?, ");
            q.Append("CheckNo, "); vals.Append("?, ");
            q.Append("createdBy) "); vals.Append("?)");

            string mSQL = q.Append(vals).ToString();

            // The command gets its connection by assignment instead of the constructor; the effect
            // is the same, and the connection is still closed in finally.
            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(connectionString1);

            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();
            
            cmd.Connection = conn;
            cmd.CommandText = mSQL;
            cmd.Parameters.Add("Agency", System.Data.OleDb.OleDbType.VarChar).Value = Agency;
            cmd.Parameters.Add("AlarmNo", System.Data.OleDb.OleDbType.VarChar).Value = AlarmNo;
            cmd.Parameters.Add("LicType", System.Data.OleDb.OleDbType.VarChar).Value = LicType;
            cmd.Parameters.Add("Amount", System.Data.OleDb.OleDbType.Double).Value = dPaid;
            cmd.Parameters.Add("created", System.Data.OleDb.OleDbType.Date).Value = dtPaid;
            cmd.Parameters.Add("systemDate", System.Data.OleDb.OleDbType.Date).Value = (DateTime.Today.ToShortDateString());
            cmd.Parameters.Add("comments", System.Data.OleDb.OleDbType.VarChar).Value = Comments;
            cmd.Parameters.Add("ActionType", System.Data.OleDb.OleDbType.VarChar).Value = ActionType;
            cmd.Parameters.Add("PaymentType", System.Data.OleDb.OleDbType.VarChar).Value = PaymentCategory;
            cmd.Parameters.Add("PaymentType2", System.Data.OleDb.OleDbType.VarChar).Value = PaymentCategory2;
            cmd.Parameters.Add("InvoiceNo", System.Data.OleDb.OleDbType.VarChar).Value = InvoiceNo;
            cmd.Parameters.Add("CheckNo", System.Data.OleDb.OleDbType.VarChar).Value = CheckNo;
            cmd.Parameters.Add("createdby", System.Data.OleDb.OleDbType.VarChar).Value = mSignon;
            
            try { conn.Open(); cmd.ExecuteNonQuery(); } finally { conn.Close(); }
            cmd.Connection.Close();
            cmd = null;

            conn.Close();
            conn = null;
            
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }
    #endregion

    #region Take Home Exam
    /// <summary>
    /// Writes the question count and passing score into MainSettings of the Jet file at mPath. The
    /// UPDATE has no WHERE, so every row in that table receives the values. There is no catch, so a
    /// non-numeric argument or a failed open throws to the caller.
    /// </summary>
    public void updateAlarmSchoolSettings(string mPassing, string mQuestions, string mPath)
    {
        string q = "UPDATE MainSettings Set NumberOfQuestions = ?, PassingScore = ?";
        System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mPath + ";Persist Security Info=False");
        System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(q, conn);
        // Parameters follow the SET order, so mQuestions is bound first even though mPassing comes
        // first in the method's arguments.
        cmd.Parameters.Add("NumberOfQuestions", System.Data.OleDb.OleDbType.Double).Value = Convert.ToDouble(mQuestions);
        cmd.Parameters.Add("PassingScore", System.Data.OleDb.OleDbType.Double).Value = Convert.ToDouble(mPassing);
        try { conn.Open(); cmd.ExecuteNonQuery(); } finally { conn.Close(); }
        cmd.Connection.Close();
        cmd = null;

        conn.Close();
        conn = null;

    }

    /// <summary>
    /// Inserts one exam question with ten answer texts and the number of the correct answer into
    /// the Jet file at mPath. It returns "" on success or the exception message on failure, so
    /// callers test for an empty string.
    /// </summary>
    public string addQuestion(string mQuestion, string mAnswer1, string mAnswer2, string mAnswer3, string mAnswer4, string mAnswer5, string mAnswer6, string mAnswer7, string mAnswer8, string mAnswer9, string mAnswer10, string mCorrectOne, string mPath)
    {
        try
        {
            System.Text.StringBuilder q = new System.Text.StringBuilder("INSERT INTO FalseAlarmQuestions (");
            System.Text.StringBuilder vals = new System.Text.StringBuilder("VALUES (");
            q.Append("Question, "); vals.Append("?, ");
            q.Append("Answer1, "); vals.Append("?, ");
            q.Append("Answer2, "); vals.Append("?, ");
            q.Append("Answer3, "); vals.Append("?, ");
            q.Append("Answer4, "); vals.Append("?, ");
            q.Append("Answer5, "); vals.Append("?, ");
            q.Append("Answer6, "); vals.Append("?, ");
            q.Append("Answer7, "); vals.Append("?, ");
            q.Append("Answer8, "); vals.Append("?, ");
            q.Append("Answer9, "); vals.Append("?, ");
            q.Append("Answer10, "); vals.Append("?, ");
            q.Append("CorrectResponse) "); vals.Append("?)");
            string mSQL = q.Append(vals).ToString();

            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mPath + ";Persist Security Info=False");

            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(mSQL, conn);
            cmd.Parameters.Add("Question", System.Data.OleDb.OleDbType.VarChar).Value = mQuestion;
            cmd.Parameters.Add("Answer1", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer1;
            cmd.Parameters.Add("Answer2", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer2;
            cmd.Parameters.Add("Answer3", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer3;
            cmd.Parameters.Add("Answer4", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer4;
            cmd.Parameters.Add("Answer5", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer5;
            cmd.Parameters.Add("Answer6", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer6;
            cmd.Parameters.Add("Answer7", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer7;
            cmd.Parameters.Add("Answer8", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer8;
            cmd.Parameters.Add("Answer9", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer9;
            cmd.Parameters.Add("Answer10", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer10;
            // The correct answer is parsed as a 16-bit integer; text such as "3" works, and blank
            // or non-numeric text throws and its message is returned.
            cmd.Parameters.Add("CorrectResponse", System.Data.OleDb.OleDbType.Integer).Value = Convert.ToInt16(mCorrectOne);

            try { conn.Open(); cmd.ExecuteNonQuery(); } finally { conn.Close(); }
            cmd.Connection.Close();
            cmd = null;

            conn.Close();
            conn = null;

            return "";
        }
        catch (Exception ex)
        {
            return ex.Message.ToString();
        }
    }

    /// <summary>
    /// Deletes one question by AutoCount1 from the Jet file at mPath. It returns "" on success or
    /// the exception message; a non-numeric id fails in Convert.ToInt32 before anything runs.
    /// </summary>
    public string deleteQuestion(string mAutoCount1, string mPath)
    {
        try
        {
            string mSQL = "DELETE FROM FalseAlarmQuestions WHERE AutoCount1 = ?";
            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mPath + ";Persist Security Info=False");
            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(mSQL, conn);
            cmd.Parameters.Add("AutoCount1", System.Data.OleDb.OleDbType.Integer).Value = Convert.ToInt32(mAutoCount1);
            try { conn.Open(); cmd.ExecuteNonQuery(); } finally { conn.Close(); }
            cmd.Connection.Close();
            cmd = null;
            conn.Close();
            conn = null;

            return "";
        }
        catch (Exception ex)
        {
            return ex.Message.ToString();
        }
    }

    /// <summary>
    /// Rewrites all eleven texts and the correct answer of one question found by AutoCount1 in the
    /// Jet file at mPath, and returns "" or the exception message. The id is bound last to match
    /// the WHERE marker.
    /// </summary>
    public string updateQuestion(string mAutoCount1, string mQuestion, string mAnswer1, string mAnswer2, string mAnswer3, string mAnswer4, string mAnswer5, string mAnswer6, string mAnswer7, string mAnswer8, string mAnswer9, string mAnswer10, string mCorrectOne, string mPath)
    {
        try
        {
            System.Text.StringBuilder q = new System.Text.StringBuilder("UPDATE FalseAlarmQuestions Set ");
            q.Append("Question = ?, ");                   
            q.Append("Answer1 = ?, ");                  
            q.Append("Answer2 = ?, ");                  
            q.Append("Answer3 = ?, ");                  
            q.Append("Answer4 = ?, ");                  
            q.Append("Answer5 = ?, ");                  
            q.Append("Answer6 = ?, ");                  
            q.Append("Answer7 = ?, ");                  
            q.Append("Answer8 = ?, ");                  
            q.Append("Answer9 = ?, ");                       
            q.Append("Answer10 = ?, ");                        
            q.Append("CorrectResponse = ? ");                     
            q.Append("WHERE AutoCount1 = ?");    
                                                                      
            string mSQL = q.ToString();

            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mPath + ";Persist Security Info=False");
            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(mSQL, conn);
            cmd.Parameters.Add("Question", System.Data.OleDb.OleDbType.VarChar).Value = mQuestion;
            cmd.Parameters.Add("Answer1", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer1;
            cmd.Parameters.Add("Answer2", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer2;
            cmd.Parameters.Add("Answer3", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer3;
            cmd.Parameters.Add("Answer4", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer4;
            cmd.Parameters.Add("Answer5", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer5;
            cmd.Parameters.Add("Answer6", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer6;
            cmd.Parameters.Add("Answer7", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer7;
            cmd.Parameters.Add("Answer8", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer8;
            cmd.Parameters.Add("Answer9", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer9;
            cmd.Parameters.Add("Answer10", System.Data.OleDb.OleDbType.VarChar).Value = mAnswer10;
            cmd.Parameters.Add("CorrectResponse", System.Data.OleDb.OleDbType.Integer).Value = Convert.ToInt16(mCorrectOne);
            cmd.Parameters.Add("AutoCount1", System.Data.OleDb.OleDbType.Integer).Value = Convert.ToInt16(mAutoCount1);

            try { conn.Open(); cmd.ExecuteNonQuery(); } finally { conn.Close(); }
            cmd.Connection.Close();
            cmd = null;
            conn.Close();
            conn = null;

            return "";
        }
        catch (Exception ex)
        {
            return ex.Message.ToString();
        }
    }
    #endregion

    /// <summary>
    /// Draws four cryptographic random bytes, reads them as an unsigned 32-bit value and reduces it
    /// into the range from minValue up to, but not including, maxValue. For example
    /// secureNext(10000, 99999) gives a five-digit number from 10000 to 99998.
    /// </summary>
    private static int secureNext(int minValue, int maxValue)
    {
        byte[] b = new byte[4];
        using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
        {
            rng.GetBytes(b);
        }
        // The range is maxValue minus minValue, so minValue has to be below maxValue.
        uint range = (uint)(maxValue - minValue);
        return minValue + (int)(BitConverter.ToUInt32(b, 0) % range);
    }

    /// <summary>
    /// Returns an account's stored password or, when it has none, creates and stores one. The new
    /// value is the last three characters of the invoice number, or of a random five-digit number
    /// when no invoice is given, followed by random digits, cut to eight characters.
    /// </summary>
    public string getPassword(string mAlarmNo, string mLicType, string mInvoiceNo)
    {
        string ret = "";
        try
        {
            if (mLicType.Equals("AR"))
            {
                ret = getOneField("SELECT [Password] FROM ALARM_LICENSES WHERE AlarmNo = '" + sqlText(mAlarmNo) + "'", false);
            }
            else
            {
                ret = getOneField("SELECT [Password] FROM ALARM_COMPANIES WHERE AlarmNo = '" + sqlText(mAlarmNo) + "'", false);
            }

            // Only a blank stored password leads to generating one; an existing password is
            // returned unchanged.
            if (ret.Equals(""))
            {
                string sRandomPassword = (secureNext(10000000, 99999999)).ToString();
                if (mInvoiceNo.Equals("")) { mInvoiceNo = secureNext(10000, 99999).ToString(); }
                string mInvoice = mInvoiceNo;
                // For invoice 98765 the part kept is "765"; with random digits 41529083 the joined
                // text is 76541529083, and the cut to eight characters leaves 76541529.
                if (mInvoice.Length > 3) { mInvoice = mInvoice.Substring(mInvoice.Length - 3); }
                sRandomPassword = mInvoice + sRandomPassword;
                if (sRandomPassword.Length > 8) { sRandomPassword = sRandomPassword.Substring(0, 8); }
                if (mLicType.Equals("AR"))
                {
                    // When the UPDATE changes no row, for example because the account does not
                    // exist, the generated value is discarded and "" is returned, so a password is
                    // only reported when it was saved.
                    if (UpdateRecord("UPDATE ALARM_LICENSES Set [Password] = '" + sqlText(sRandomPassword) + "' WHERE AlarmNo = '" + sqlText(mAlarmNo) + "'") == 0) { sRandomPassword = ""; }
                }
                else
                {
                    if (UpdateRecord("UPDATE ALARM_COMPANIES Set [Password] = '" + sqlText(sRandomPassword) + "' WHERE AlarmNo = '" + sqlText(mAlarmNo) + "'") == 0) { sRandomPassword = ""; }
                }

                ret = sRandomPassword;
            }

            return ret;
        }
        catch (Exception ex)
        {
            ret = "43470928";
            return ret ;
        }
    }

    /// <summary>
    /// Builds the folder for an account's letters as mLettersFolder, then ALARMED or COMPANY, then
    /// a bucket named by the number's last two characters, then the number itself. For example "L"
    /// and AR number A12345 give L\ALARMED\45\A12345. A blank number returns "".
    /// </summary>
    public string getDirectory(string mAlarmNo, string mLicType, string mLettersFolder)
    {
        mAlarmNo = mAlarmNo.Trim();
        if (mAlarmNo.Equals(string.Empty)) { return string.Empty; }
        string ret = "";
        try
        {
            if (mLicType.Equals("AR"))
            {
                if (mAlarmNo.Length > 2)
                {
                    // Numbers of one or two characters use themselves as the bucket, so "7" gives
                    // L\ALARMED\7\7.
                    ret = mLettersFolder + "\\ALARMED\\" + mAlarmNo.Substring(mAlarmNo.Length - 2) + "\\" + mAlarmNo;
                }
                else
                {
                    ret = mLettersFolder + "\\ALARMED\\" + mAlarmNo + "\\" + mAlarmNo;
                }
            }
            else
            {
                // Company numbers have angle brackets and slashes removed before the path is
                // built, so <Default> becomes Default and lands under L\COMPANY\lt\Default.
                mAlarmNo = mAlarmNo.Replace("<", "");
                mAlarmNo = mAlarmNo.Replace(">", "");
                mAlarmNo = mAlarmNo.Replace("/", "");
                mAlarmNo = mAlarmNo.Replace("\\", "");
                mAlarmNo = mAlarmNo.Trim();
                if (mAlarmNo.Length > 2)
                {
                    ret = mLettersFolder + "\\COMPANY\\" + mAlarmNo.Substring(mAlarmNo.Length - 2) + "\\" + mAlarmNo;
                }
                else
                {
                    ret = mLettersFolder + "\\COMPANY\\" + mAlarmNo + "\\" + mAlarmNo;
                }
            }
        }
        catch
        {
            ret = "";
        }
        return ret;
    }

    /// <summary>
    /// Translates only the literal &lt;Default&gt; agency into the DefaultAgencyName text from
    /// LU2_VALUES; every other agency, and &lt;Default&gt; when that value is blank or the lookup
    /// fails, is returned as passed.
    /// </summary>
    public string getAgencyFullName(string mAgency)
    {
        try
        {
            if (mAgency.Equals("<Default>"))
            {
                string t = getLUValuesData("<Default>", "DefaultAgencyName", "", "", "text1", false);
                if (!t.Equals("")) { mAgency = t; }
            }
        }
        catch { }

        return mAgency;
    }

    /// <summary>
    /// Reads one column of the LU2_VALUES row matching agency and all three search keys. fieldName
    /// goes into the SQL as is, so it has to be a column name; the key values are quoted with
    /// sqlText. isNumber has the same "0" default as getOneField.
    /// </summary>
    public string getLUValuesData(string agency, string search1, string search2, string search3, string fieldName, bool isNumber)
    {
        string ret;
        ret =
            getOneField(
                "SELECT " + fieldName + " FROM LU2_VALUES WHERE agency = '" + sqlText(agency) + "' AND Search1 = '" + sqlText(search1) +
                "' AND Search2 = '" + sqlText(search2) + "' AND Search3 = '" + sqlText(search3) + "'", isNumber);
        return ret;
    }

    /// <summary>
    /// Appends one row to ALARM_TRAIL_AUDIT, recording the invoice, account, record type, sign-on
    /// and notes with today's date and the current time. It returns false on any exception.
    /// </summary>
    public bool addTrailAuditRecord(int iInvoiceNo, string Agency, string AlarmNo, string LicType, string mType, string Signon, string Notes)
    {
        bool bRet = false;
        try
        {
            string mCurDate = DateTime.Today.ToShortDateString();
            // The time is kept as short time text in its own column, while DateCreated is today's
            // date at midnight after the short-date round trip.
            string mCurTime = System.DateTime.Now.ToShortTimeString();

            System.Text.StringBuilder q = new System.Text.StringBuilder("INSERT INTO ALARM_TRAIL_AUDIT (");
            System.Text.StringBuilder vals = new System.Text.StringBuilder("VALUES (");
            q.Append("Agency, "); vals.Append("?, ");
            q.Append("InvoiceNo, "); vals.Append("?, ");
            q.Append("AlarmNo, "); vals.Append("?, ");
            q.Append("LicType, "); vals.Append("?, ");
            q.Append("RecordType, "); vals.Append("?, ");
            q.Append("DateCreated, "); vals.Append("?, ");
            q.Append("TimeCreated, "); vals.Append("?, ");
            q.Append("CreatedBy, "); vals.Append("?, ");
            q.Append("Notes) "); vals.Append("?)");
            string mSQL = q.Append(vals).ToString();

            System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(_connection);
            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(mSQL, conn);
            cmd.CommandText = mSQL;
            // CommandTimeout is in seconds, so this insert may wait up to 6000 seconds before the
            // provider gives up.
            cmd.CommandTimeout = 6000;
            cmd.Parameters.Add("Agency", System.Data.OleDb.OleDbType.VarChar).Value = Agency;
            cmd.Parameters.Add("InvoiceNo", System.Data.OleDb.OleDbType.Numeric).Value = iInvoiceNo;
            cmd.Parameters.Add("AlarmNo", System.Data.OleDb.OleDbType.VarChar).Value = AlarmNo;
            cmd.Parameters.Add("LicType", System.Data.OleDb.OleDbType.VarChar).Value = LicType;
            cmd.Parameters.Add("RecordType", System.Data.OleDb.OleDbType.VarChar).Value = mType;
            cmd.Parameters.Add("DateCreated", System.Data.OleDb.OleDbType.Date).Value = Convert.ToDateTime(mCurDate);
            cmd.Parameters.Add("TimeCreated", System.Data.OleDb.OleDbType.VarChar).Value = mCurTime;
            cmd.Parameters.Add("CreatedBy", System.Data.OleDb.OleDbType.VarChar).Value = Signon;
            cmd.Parameters.Add("Notes", System.Data.OleDb.OleDbType.LongVarChar).Value = Notes;
          
            try { conn.Open(); cmd.ExecuteNonQuery(); } finally { conn.Close(); }
            cmd.Connection.Close();
            cmd = null;

            conn.Close();
            conn = null;
            bRet = true;
        }
        catch (Exception ex)
        {
            bRet = false;
        }
        return bRet;
    }
}
