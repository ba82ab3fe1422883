/*
 * Builds a workload and collections PDF for one agency, or for all agencies, over a date range.
 * Each figure is set beside the same range one year earlier and beside an unfiltered to-date
 * total. The single method first runs many COUNT and SUM queries through the data-access object
 * and turns blank aggregates into "0". It then lays the results out in C1 preview render tables: a
 * parameter header, a long summary table whose labels carry drill-down hyperlinks, and a second
 * page of invoice-based fee, payment and collection-rate figures. The document is generated and
 * exported to the given path, which is returned; any exception closes the open data readers and is
 * rethrown.
 */
using System;
using System.Web;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Data.SqlTypes;
using C1.C1Preview;
using System.Drawing;

public partial class myReports
{
  /// <summary>
  /// dtFrom and dtThru are date strings parsed with the current culture. mAgency is an agency
  /// value, or "&lt;ALL&gt;" in any letter case for no agency filter. The method returns mPDFPath
  /// once the export has run, or an empty string when either date is empty.
  /// </summary>
  public  string WorkloadSnapshot(string dtFrom, string dtThru, string mAgency, myDataAccess data, string connectionString, string mPDFPath)
  {
    // These checkboxes are used only as local boolean switches; none of them is added to a form
    // here. With the values set just below, cbxCurrentOnly is false, so every query block takes
    // its else branch over the plain action, payment and hearing tables. The three payment-summary
    // sections and the summary line are all produced.
    System.Windows.Forms.CheckBox cbxCurrentOnly = new CheckBox();
    System.Windows.Forms.CheckBox cbxPymtSum1 = new CheckBox();
    System.Windows.Forms.CheckBox cbxPymtSum2 = new CheckBox();
    System.Windows.Forms.CheckBox cbxPymtSum3 = new CheckBox();
    System.Windows.Forms.CheckBox cbxShowSummary = new CheckBox();
    cbxCurrentOnly.Checked = false;
    cbxPymtSum1.Checked = true;
    cbxPymtSum2.Checked = true;
    cbxPymtSum3.Checked = true;
    cbxShowSummary.Checked = true;

    // This check runs before any parsing or query. An empty From or Thru returns an empty string
    // and no report is built. A null argument throws here, because Equals is called on it, instead
    // of returning.
    if (dtFrom.Equals(string.Empty) || dtThru.Equals(string.Empty))
    {
      return "";
    }

    // The readers are declared outside the try so the catch block can close whichever ones were
    // opened before a later step threw. Each stays null until its first query runs.
    OleDbDataReader rs = null;
    OleDbDataReader drEntryTypes = null;
    OleDbDataReader rsx = null;
    try
    {
      // mPerformFilter, mAcct and mLocations stay empty in this method, and mLocType stays "All".
      // They therefore add nothing to the SQL text, the header shows "ALL Locations", and the
      // empty mAcct selects the single-table location-type query below.
      string mPerformFilter = "";
      string mLocType = "All";
      string mAcct = "";
      string mLocations = "";
      // This is the account base for the dispatch rate: every license row created on or before the
      // Thru date, with no agency fragment applied. The count comes back as a string and is
      // converted to int.
      int mAcctTo = Convert.ToInt32(data.getOneField("SELECT Count(*) As tCnt FROM ALARM_LICENSES WHERE " + mPerformFilter + " created <= " + data.searchDate(dtThru), true));

      // The dispatch window is a fixed year ending on Thru, whatever From is. Going back 364 days
      // and using an inclusive BETWEEN covers 365 calendar days, Thru itself included.
      DateTime mAcctDt = DateTime.Parse(dtThru);
      DateTime mAcctDtFrom = mAcctDt.AddDays(-364);

      // Countable alarms are responses in that window with IgnoreAlarm = 0. Like the account base,
      // this count has no agency filter, so the rate describes all agencies even when one agency
      // is selected.
      int mAlarmCount = Convert.ToInt32(data.getOneField("SELECT Count(*) As tCnt FROM ALARM_RESPONSES WHERE IgnoreAlarm = 0 AND IncidentDate BETWEEN " + data.searchDate(mAcctDtFrom.ToShortDateString()) + " AND " + data.searchDate(mAcctDt.ToShortDateString()), true));
      double mDispatchRate = 0;

      // Guarding on the account count keeps the rate at 0, instead of dividing by zero, when no
      // licenses exist. For example, 150 countable alarms over 1000 accounts gives 0.15, which the
      // P format later shows as 15.00 %.
      if (mAcctTo > 0)
      {
        mDispatchRate = Convert.ToDouble(mAlarmCount) / mAcctTo;
      }

      string pFrom = "";
      string pThru = "";
      // The comparison period is the same From/Thru range moved back one calendar year. It is kept
      // in pFrom and pThru as strings, because both searchDate and the column heading take text.
      DateTime mDt1 = Convert.ToDateTime(dtFrom);
      DateTime mDt2 = Convert.ToDateTime(dtThru);
      // 29 February has no match in the year before a leap year, so it maps to 28 February of the
      // previous year, written directly as month/day/year. Every other day keeps its month and day
      // with Year - 1 and is formatted with ToShortDateString. Example: 29 Feb of year Y becomes
      // 2/28/(Y-1), while 15 Mar of year Y becomes 15 Mar of Y-1.
      if (mDt1.Month.Equals(2))
      {
        if (mDt1.Day.Equals(29))
        {
          pFrom = "2/28/" + (mDt1.Year - 1).ToString();
        }
        else
        {
          pFrom = (new System.DateTime(mDt1.Year - 1, mDt1.Month, mDt1.Day)).ToShortDateString();
        }
      }
      else
      {
        pFrom = (new System.DateTime(mDt1.Year - 1, mDt1.Month, mDt1.Day)).ToShortDateString();
      }

      // The same mapping is applied to the Thru date on its own, so each end of the range handles
      // 29 February independently.
      if (mDt2.Month.Equals(2))
      {
        if (mDt2.Day.Equals(29))
        {
          pThru = "2/28/" + (mDt2.Year - 1).ToString();
        }
        else
        {
          pThru = (new System.DateTime(mDt2.Year - 1, mDt2.Month, mDt2.Day)).ToShortDateString();
        }
      }
      else
      {
        pThru = (new System.DateTime(mDt2.Year - 1, mDt2.Month, mDt2.Day)).ToShortDateString();
      }

      string sqlARJmp = "";
      string sqlActJmp = "";
      string sqlHrgJmp = "";
      string sqlPymtJmp = "";
      string sqlACJmp = "";
      string sqlIALX = "";
      // Each two-slot array holds a SUM in [0] and a COUNT in [1], matching the column order of
      // the queries that refill them. They start at "0" because they are queried only when
      // cbxCurrentOnly is false; in the other mode the normalisation loops still walk over these
      // defaults.
      string[] sqlAcctColl = new string[2];
      string[] sqlAcctCollFrom = new string[2];
      string[] sqlAcctCollX = new string[2];
      string[] sqlCallColl = new string[2];
      string[] sqlCallCollFrom = new string[2];
      string[] sqlCallCollX = new string[2];
      // This flag is set to true only in the branch that fills the group arrays. The Collections
      // Breakdown section is therefore drawn only when its figures were actually queried.
      bool showVoidBreakdown = false;
      sqlAcctColl[0] = "0";
      sqlAcctColl[1] = "0";
      sqlAcctCollFrom[0] = "0";
      sqlAcctCollFrom[1] = "0";
      sqlAcctCollX[0] = "0";
      sqlAcctCollX[1] = "0";
      sqlCallColl[0] = "0";
      sqlCallColl[1] = "0";
      sqlCallCollFrom[0] = "0";
      sqlCallCollFrom[1] = "0";
      sqlCallCollX[0] = "0";
      sqlCallCollX[1] = "0";

      // Single quotes in the agency value are doubled so that it stays one string literal inside
      // the quoted SQL fragments. The unchanged mAgency is still used for the "<ALL>" test, the
      // full-name lookup and the heading text.
      string mAgencySql = mAgency.Replace("'", "''");

      // Every fragment ends in " AND ", so it can sit directly in front of the next predicate.
      // When the agency is "<ALL>" (compared upper-cased), the fragments stay empty and the
      // queries span all agencies. Each table gets its own fragment because the Agency column must
      // be qualified in joined queries.
      if (!mAgency.ToUpper().Equals("<ALL>"))
      {
        sqlARJmp = " ALARM_LICENSES.Agency = '" + mAgencySql + "' AND ";
        sqlActJmp = " ALARM_ACTIONS.Agency = '" + mAgencySql + "' AND ";
        sqlHrgJmp = " ALARM_HEARINGS.Agency = '" + mAgencySql + "' AND ";
        sqlPymtJmp = " ALARM_PAYMENTS.Agency = '" + mAgencySql + "' AND ";
        sqlACJmp = " ALARM_COMPANIES.Agency = '" + mAgencySql + "' AND ";
        sqlIALX = "LU2_LICENSE_FEE.Agency = '" + mAgencySql + "' AND ";
      }

      // Each metric is queried three times: for the current range, for the shifted previous range,
      // and as a to-date total with no date condition. In the to-date query, "(1 = 1)" closes the
      // WHERE after a fragment ending in AND, so one string pattern works with or without an
      // agency filter.
      string sqlResTotal = data.getOneField("SELECT Count(*) as tCnt FROM ALARM_LICENSES WHERE " + mAcct + " isBusiness = 0 AND " + sqlARJmp + " Created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), true);
      string sqlResTotalFrom = data.getOneField("SELECT Count(*) as tCnt FROM ALARM_LICENSES WHERE " + mAcct + " isBusiness = 0 AND " + sqlARJmp + " Created BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), true);
      string sqlResTotalX = data.getOneField("SELECT Count(*) as tCnt FROM ALARM_LICENSES WHERE " + mAcct + " isBusiness = 0 AND " + sqlARJmp + " (1 = 1)", true);
      // Detail SELECTs such as this one are not run here. Their text is stored in a row's
      // hyperlink so that the current-period records behind that row can be listed from the
      // report.
      string sqlResDtl = "SELECT ALARM_LICENSES.*, 'AR' As LicType FROM ALARM_LICENSES WHERE " + mAcct + " isBusiness = 0 AND " + sqlARJmp + " Created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
      string sqlLocTypes = "";

      // mAcct is empty, so the first branch lists license types straight from the fee lookup,
      // filtered only by agency; the joined form would limit them to types used by licenses.
      // sqlLocTypes is never empty text, so the location breakdown below always runs its query.
      if (mAcct.Equals(""))
      {
        sqlLocTypes = "SELECT DISTINCT LicenseType FROM LU2_LICENSE_FEE WHERE " + mAcct + sqlIALX + " (1 = 1) ORDER By LicenseType";
      }
      else
      {
        sqlLocTypes = "SELECT DISTINCT LicenseType FROM LU2_LICENSE_FEE, ALARM_LICENSES WHERE LU2_LICENSE_FEE.LicenseType = ALARM_LICENSES.LocationType AND " + mAcct + sqlIALX + " (1 = 1) ORDER By LicenseType";
      }

      // Non-residential is the complement of the residential test: isBusiness is null or non-zero.
      // Rows with no flag are therefore counted here and not as residential.
      string sqlBusTotal = data.getOneField("SELECT Count(*) as tCnt FROM ALARM_LICENSES WHERE " + mAcct + " (isBusiness Is Null OR isBusiness <> 0) AND " + sqlARJmp + " Created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), true);
      string sqlBusTotalFrom = data.getOneField("SELECT Count(*) as tCnt FROM ALARM_LICENSES WHERE " + mAcct + " (isBusiness Is Null OR isBusiness <> 0) AND " + sqlARJmp + " Created BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), true);
      string sqlBusTotalX = data.getOneField("SELECT Count(*) as tCnt FROM ALARM_LICENSES WHERE " + mAcct + " (isBusiness Is Null OR isBusiness <> 0) AND " + sqlARJmp + " (1 = 1)", true);
      string sqlBusDtl = "SELECT ALARM_LICENSES.*, 'AR' As LicType FROM ALARM_LICENSES WHERE " + mAcct + "  (isBusiness Is Null OR isBusiness <> 0) AND " + sqlARJmp + " Created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
      // Alarm companies are counted by their own Created date and filtered with the company-table
      // agency fragment, in the same three-period pattern as the licenses.
      string sqlIACCoTotals = data.getOneField("SELECT Count(*) as tCnt FROM ALARM_COMPANIES WHERE " + sqlACJmp + " Created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), true);
      string sqlIACCoTotalsFrom = data.getOneField("SELECT Count(*) as tCnt FROM ALARM_COMPANIES WHERE " + sqlACJmp + " Created BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), true);
      string sqlIACCoTotalsX = data.getOneField("SELECT Count(*) as tCnt FROM ALARM_COMPANIES WHERE " + sqlACJmp + " (1=1)", true);
      string sqlIACJmpDtl = "SELECT ALARM_COMPANIES.*, 'AC' As LicType FROM ALARM_COMPANIES WHERE " + sqlACJmp + " Created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
      // False-alarm counts join actions to licenses on AlarmNo, keep only 'AR' actions that have
      // an IncidentDate, and date them by ActionDate. The ignored and valid variants below add
      // IgnoreAlarm <> 0 or ValidAlarm <> 0 to this same base, so each is a subset of this total.
      string sqlFATotal = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " (Not IncidentDate Is Null) AND ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), true);
      string sqlFATotalFrom = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " (Not IncidentDate Is Null) AND ActionDate BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), true);
      string sqlFATotalX = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " (Not IncidentDate Is Null)", true);
      string sqlFADtl = "SELECT ALARM_ACTIONS.* FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + " " + sqlActJmp + " (Not IncidentDate Is Null) AND ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
      string sqlIgnTotal = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " IgnoreAlarm <> 0 AND (Not IncidentDate Is Null) AND ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), true);
      string sqlIgnTotalFrom = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " IgnoreAlarm <> 0 AND (Not IncidentDate Is Null) AND ActionDate BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), true);
      string sqlIgnTotalX = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " IgnoreAlarm <> 0 AND (Not IncidentDate Is Null)", true);
      string sqlFAOff = "SELECT ALARM_ACTIONS.* FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " IgnoreAlarm <> 0 AND (Not IncidentDate Is Null) AND ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + " ORDER By InvoiceNo";
      string sqlValTotal = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + " " + sqlActJmp + " (Not IncidentDate Is Null) AND ValidAlarm <> 0 AND ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), true);
      string sqlValTotalFrom = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + " " + sqlActJmp + " (Not IncidentDate Is Null) AND ValidAlarm <> 0 AND ActionDate BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), true);
      string sqlValTotalX = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + " " + sqlActJmp + " (Not IncidentDate Is Null) AND ValidAlarm <> 0", true);
      string sqlValDtl = "SELECT ALARM_ACTIONS.* FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " ValidAlarm <> 0 AND (Not IncidentDate Is Null) AND ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + " ORDER By InvoiceNo";
      // getXXFields with 2 returns COUNT in [0] and SUM(Charge) in [1], in query column order.
      // Rows later read [0] for the number of false alarms charged and [1] for the amount. Only
      // actions with Charge > 0 are included.
      string[] sqlARS = data.getXXFields("SELECT COUNT(*) As tCnt, SUM(Charge) As tCharge FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " Charge > 0 AND (Not IncidentDate Is Null) AND ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), 2);
      string[] sqlARDis = data.getXXFields("SELECT COUNT(*) As tCnt, SUM(Charge) As tCharge FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " Charge > 0 AND (Not IncidentDate Is Null) AND ActionDate BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), 2);
      string[] sqlARMod = data.getXXFields("SELECT COUNT(*) As tCnt, SUM(Charge) As tCharge FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " Charge > 0 AND (Not IncidentDate Is Null)", 2);
      string sqlARChg = "SELECT ALARM_ACTIONS.* FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " Charge > 0 AND (Not IncidentDate Is Null) AND ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + " ORDER By InvoiceNo";
      // When no rows match, the SUM comes back empty. Each empty slot is set to "0" so the charged
      // rows show 0 and currency formatting receives a number. These checks are written out one by
      // one here; loops do the same job for the later arrays.
      if (sqlARS[0].ToString().Equals(""))
      {
        sqlARS[0] = "0";
      }
      if (sqlARS[1].ToString().Equals(""))
      {
        sqlARS[1] = "0";
      }
      if (sqlARDis[0].ToString().Equals(""))
      {
        sqlARDis[0] = "0";
      }
      if (sqlARDis[1].ToString().Equals(""))
      {
        sqlARDis[1] = "0";
      }
      if (sqlARMod[0].ToString().Equals(""))
      {
        sqlARMod[0] = "0";
      }
      if (sqlARMod[1].ToString().Equals(""))
      {
        sqlARMod[1] = "0";
      }

      string sqlActTotal;
      string sqlActTotalFrom;
      string sqlActTotalX;
      string sqlARShow;
      // Both branches count actions in the range. The checked branch joins to licenses and keeps
      // only 'AR' actions; the unchecked branch, the one taken with the values set above, counts
      // every action for the agency.
      if (cbxCurrentOnly.Checked)
      {
        sqlActTotal = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), true);
        sqlActTotalFrom = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " ActionDate BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), true);
        sqlActTotalX = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " (1 = 1)", true);
        sqlARShow = "SELECT ALARM_ACTIONS.* FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
      }
      else
      {
        sqlActTotal = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_ACTIONS WHERE " + sqlActJmp + " ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), true);
        sqlActTotalFrom = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_ACTIONS WHERE " + sqlActJmp + " ActionDate BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), true);
        sqlActTotalX = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_ACTIONS WHERE " + sqlActJmp + " (1 = 1)", true);
        sqlARShow = "SELECT * FROM ALARM_ACTIONS WHERE " + sqlActJmp + " ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
      }

      string sqlCorrTotal;
      string sqlCorrTotalFrom;
      string sqlCorrTotalX;
      string sqlCollJmp;
      // Correspondence is counted as actions flagged needsLetter <> 0, using the same
      // joined-versus-plain choice as the action totals.
      if (cbxCurrentOnly.Checked)
      {
        sqlCorrTotal = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " needsLetter <> 0 AND ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), true);
        sqlCorrTotalFrom = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " needsLetter <> 0 AND ActionDate BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), true);
        sqlCorrTotalX = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " needsLetter <> 0", true);
        sqlCollJmp = "SELECT ALARM_ACTIONS.* FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " needsLetter <> 0 AND ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
      }
      else
      {
        sqlCorrTotal = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_ACTIONS WHERE needsLetter <> 0 AND " + sqlActJmp + " ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), true);
        sqlCorrTotalFrom = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_ACTIONS WHERE needsLetter <> 0 AND " + sqlActJmp + " ActionDate BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), true);
        sqlCorrTotalX = data.getOneField("SELECT Count(*) As tCnt FROM ALARM_ACTIONS WHERE needsLetter <> 0 AND " + sqlActJmp + " (1 = 1) ", true);
        sqlCollJmp = "SELECT ALARM_ACTIONS.* FROM ALARM_ACTIONS WHERE needsLetter <> 0 AND " + sqlActJmp + " ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
      }

      string[] sqlCollAC;
      string[] sqlCollACTo;
      string[] sqlCollACX;
      string sqlCollAJmp;
      // The billing arrays have five columns in this order: [0] Charge, [1] Payment, [2] Refund,
      // [3] Adjudication, [4] count. Gross Billing reads [0], its link reads [4], and the invoice
      // page reads all of [0] to [3].
      if (cbxCurrentOnly.Checked)
      {
        sqlCollAC = data.getXXFields("SELECT SUM(Charge) As tCharge, SUM(Payment) as tPaid, SUM(Refund) As tRefunded, SUM(Adjudication) As tAdjudicated, COUNT(*) AS tCnt FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " Charge > 0 AND ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), 5);
        sqlCollACTo = data.getXXFields("SELECT SUM(Charge) As tCharge, SUM(Payment) as tPaid, SUM(Refund) As tRefunded, SUM(Adjudication) As tAdjudicated, COUNT(*) AS tCnt FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " Charge > 0 AND ActionDate BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), 5);
        sqlCollACX = data.getXXFields("SELECT SUM(Charge) As tCharge, SUM(Payment) as tPaid, SUM(Refund) As tRefunded, SUM(Adjudication) As tAdjudicated, COUNT(*) AS tCnt FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " Charge > 0", 5);
        sqlCollAJmp = "SELECT ALARM_ACTIONS.* FROM ALARM_LICENSES, ALARM_ACTIONS WHERE ALARM_LICENSES.AlarmNo = ALARM_ACTIONS.AlarmNo AND ALARM_ACTIONS.LicType = 'AR' AND " + mAcct + sqlActJmp + " Charge > 0 AND ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
      }
      else
      {
        sqlCollAC = data.getXXFields("SELECT SUM(Charge) As tCharge, SUM(Payment) as tPaid, SUM(Refund) As tRefunded, SUM(Adjudication) As tAdjudicated, COUNT(*) As tCnt FROM ALARM_ACTIONS WHERE Charge > 0 AND " + sqlActJmp + " ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), 5);
        sqlCollACTo = data.getXXFields("SELECT SUM(Charge) As tCharge, SUM(Payment) as tPaid, SUM(Refund) As tRefunded, SUM(Adjudication) As tAdjudicated, COUNT(*) As tCnt FROM ALARM_ACTIONS WHERE Charge > 0 AND " + sqlActJmp + " ActionDate BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), 5);
        sqlCollACX = data.getXXFields("SELECT SUM(Charge) As tCharge, SUM(Payment) as tPaid, SUM(Refund) As tRefunded, SUM(Adjudication) As tAdjudicated, COUNT(*) As tCnt FROM ALARM_ACTIONS WHERE Charge > 0 AND " + sqlActJmp + " (1 = 1)", 5);
        sqlCollAJmp = "SELECT * FROM ALARM_ACTIONS WHERE Charge > 0 AND " + sqlActJmp + " ActionDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
      }
      for (int i = 0; i < sqlCollAC.Length; i++)
      {
        if (sqlCollAC[i].ToString().Equals(""))
          sqlCollAC[i] = "0";
      }
      for (int i = 0; i < sqlCollACTo.Length; i++)
      {
        if (sqlCollACTo[i].ToString().Equals(""))
          sqlCollACTo[i] = "0";
      }
      for (int i = 0; i < sqlCollACX.Length; i++)
      {
        if (sqlCollACX[i].ToString().Equals(""))
          sqlCollACX[i] = "0";
      }

      string[] sqlCollP;
      string[] sqlCollPTo;
      string[] sqlCollPX;
      string sqlCollPDtl;
      string voidPymtsLink2;
      string[] sqlIAP;
      string[] sqlIAPTo;
      string[] sqlIAPX;
      // Collections count only ActionType 'Payment' and 'Escrow Credit'; adjustments are 'Void
      // Payment' and 'Returned Ck'. Both are dated by the payment's created date. Every array here
      // is [0] SUM(Amount) and [1] COUNT. voidPymtsLink2 is the detail query behind the
      // adjustments row.
      if (cbxCurrentOnly.Checked)
      {
        sqlCollP = data.getXXFields("SELECT SUM(ALARM_PAYMENTS.Amount) As tSum, COUNT(*) As tCnt FROM ALARM_LICENSES, ALARM_PAYMENTS WHERE ALARM_LICENSES.AlarmNo = ALARM_PAYMENTS.AlarmNo AND ALARM_PAYMENTS.LicType = 'AR' AND " + mAcct + sqlPymtJmp + " ALARM_PAYMENTS.ActionType IN ('Payment', 'Escrow Credit') AND ALARM_PAYMENTS.created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), 2);
        sqlCollPTo = data.getXXFields("SELECT SUM(ALARM_PAYMENTS.Amount) As tSum, COUNT(*) As tCnt FROM ALARM_LICENSES, ALARM_PAYMENTS WHERE ALARM_LICENSES.AlarmNo = ALARM_PAYMENTS.AlarmNo AND ALARM_PAYMENTS.LicType = 'AR' AND " + mAcct + sqlPymtJmp + " ALARM_PAYMENTS.ActionType IN ('Payment', 'Escrow Credit') AND ALARM_PAYMENTS.created BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), 2);
        sqlCollPX = data.getXXFields("SELECT SUM(ALARM_PAYMENTS.Amount) As tSum, COUNT(*) As tCnt FROM ALARM_LICENSES, ALARM_PAYMENTS WHERE ALARM_LICENSES.AlarmNo = ALARM_PAYMENTS.AlarmNo AND ALARM_PAYMENTS.LicType = 'AR' AND " + mAcct + sqlPymtJmp + " ALARM_PAYMENTS.ActionType IN ('Payment', 'Escrow Credit')", 2);
        sqlCollPDtl = "SELECT ALARM_PAYMENTS.* FROM ALARM_LICENSES, ALARM_PAYMENTS WHERE ALARM_LICENSES.AlarmNo = ALARM_PAYMENTS.AlarmNo AND ALARM_PAYMENTS.LicType = 'AR' AND " + mAcct + sqlPymtJmp + " ALARM_PAYMENTS.ActionType IN ('Payment', 'Escrow Credit') AND ALARM_PAYMENTS.created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
        voidPymtsLink2 = "SELECT ALARM_PAYMENTS.* FROM ALARM_LICENSES, ALARM_PAYMENTS WHERE ALARM_LICENSES.AlarmNo = ALARM_PAYMENTS.AlarmNo AND ALARM_PAYMENTS.LicType = 'AR' AND " + mAcct + sqlPymtJmp + " ALARM_PAYMENTS.ActionType IN ('Void Payment', 'Returned Ck') AND ALARM_PAYMENTS.created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
        sqlIAP = data.getXXFields("SELECT SUM(ALARM_PAYMENTS.Amount) As tSum, COUNT(*) As tCnt FROM ALARM_LICENSES, ALARM_PAYMENTS WHERE ALARM_LICENSES.AlarmNo = ALARM_PAYMENTS.AlarmNo AND ALARM_PAYMENTS.LicType = 'AR' AND " + mAcct + sqlPymtJmp + " ALARM_PAYMENTS.ActionType IN ('Void Payment', 'Returned Ck') AND ALARM_PAYMENTS.created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), 2);
        sqlIAPTo = data.getXXFields("SELECT SUM(ALARM_PAYMENTS.Amount) As tSum, COUNT(*) As tCnt FROM ALARM_LICENSES, ALARM_PAYMENTS WHERE ALARM_LICENSES.AlarmNo = ALARM_PAYMENTS.AlarmNo AND ALARM_PAYMENTS.LicType = 'AR' AND " + mAcct + sqlPymtJmp + " ALARM_PAYMENTS.ActionType IN ('Void Payment', 'Returned Ck') AND ALARM_PAYMENTS.created BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), 2);
        sqlIAPX = data.getXXFields("SELECT SUM(ALARM_PAYMENTS.Amount) As tSum, COUNT(*) As tCnt FROM ALARM_LICENSES, ALARM_PAYMENTS WHERE ALARM_LICENSES.AlarmNo = ALARM_PAYMENTS.AlarmNo AND ALARM_PAYMENTS.LicType = 'AR' AND " + mAcct + sqlPymtJmp + " ALARM_PAYMENTS.ActionType IN ('Void Payment', 'Returned Ck')", 2);
      }
      else
      {
        sqlCollP = data.getXXFields("SELECT SUM(ALARM_PAYMENTS.Amount) As tSum, COUNT(*) As tCnt FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " ActionType IN ('Payment', 'Escrow Credit') AND created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), 2);
        sqlCollPTo = data.getXXFields("SELECT SUM(ALARM_PAYMENTS.Amount) As tSum, COUNT(*) As tCnt FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " ActionType IN ('Payment', 'Escrow Credit') AND created BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), 2);
        sqlCollPX = data.getXXFields("SELECT SUM(ALARM_PAYMENTS.Amount) As tSum, COUNT(*) As tCnt FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " ActionType IN ('Payment', 'Escrow Credit')", 2);
        sqlCollPDtl = "SELECT * FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " ActionType IN ('Payment', 'Escrow Credit') AND created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
        voidPymtsLink2 = "SELECT * FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " ActionType IN ('Void Payment', 'Returned Ck') AND created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
        sqlIAP = data.getXXFields("SELECT SUM(ALARM_PAYMENTS.Amount) As tSum, COUNT(*) As tCnt FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " ActionType IN ('Void Payment', 'Returned Ck') AND created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), 2);
        sqlIAPTo = data.getXXFields("SELECT SUM(ALARM_PAYMENTS.Amount) As tSum, COUNT(*) As tCnt FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " ActionType IN ('Void Payment', 'Returned Ck') AND created BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), 2);
        sqlIAPX = data.getXXFields("SELECT SUM(ALARM_PAYMENTS.Amount) As tSum, COUNT(*) As tCnt FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " ActionType IN ('Void Payment', 'Returned Ck')", 2);
      }
      for (int i = 0; i < sqlCollP.Length; i++)
      {
        if (sqlCollP[i].ToString().Equals(""))
          sqlCollP[i] = "0";
      }
      for (int i = 0; i < sqlCollPTo.Length; i++)
      {
        if (sqlCollPTo[i].ToString().Equals(""))
          sqlCollPTo[i] = "0";
      }
      for (int i = 0; i < sqlCollPX.Length; i++)
      {
        if (sqlCollPX[i].ToString().Equals(""))
          sqlCollPX[i] = "0";
      }
      // Collections are split into groups only in the unchecked mode. Account-related payments are
      // those whose invoice action has no IncidentDate and a LetterType whose LetterUse is 'AR
      // Status' or 'AC Status'. Call-related payments are those whose invoice action has an
      // IncidentDate. Both join payments to actions on InvoiceNo.
      if (cbxCurrentOnly.Checked.Equals(false))
      {
        showVoidBreakdown = true;
        sqlAcctColl = data.getXXFields("SELECT SUM(ALARM_PAYMENTS.Amount) As tSum, COUNT(*) As tCnt FROM ALARM_PAYMENTS, ALARM_ACTIONS, LU2_ALARM_LETTERS WHERE " + sqlPymtJmp + " ALARM_PAYMENTS.InvoiceNo = ALARM_ACTIONS.InvoiceNo AND ALARM_ACTIONS.IncidentDate Is Null AND ALARM_ACTIONS.LetterType = LU2_ALARM_LETTERS.LetterType AND LU2_ALARM_LETTERS.LetterUse IN ('AR Status','AC Status') AND ActionType IN ('Payment', 'Escrow Credit') AND ALARM_PAYMENTS.created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), 2);
        sqlAcctCollFrom = data.getXXFields("SELECT SUM(ALARM_PAYMENTS.Amount) As tSum, COUNT(*) As tCnt FROM ALARM_PAYMENTS, ALARM_ACTIONS, LU2_ALARM_LETTERS WHERE " + sqlPymtJmp + " ALARM_PAYMENTS.InvoiceNo = ALARM_ACTIONS.InvoiceNo AND ALARM_ACTIONS.IncidentDate Is Null AND ALARM_ACTIONS.LetterType = LU2_ALARM_LETTERS.LetterType AND LU2_ALARM_LETTERS.LetterUse IN ('AR Status','AC Status') AND ActionType IN ('Payment', 'Escrow Credit') AND ALARM_PAYMENTS.created BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), 2);
        sqlAcctCollX = data.getXXFields("SELECT SUM(ALARM_PAYMENTS.Amount) As tSum, COUNT(*) As tCnt FROM ALARM_PAYMENTS, ALARM_ACTIONS, LU2_ALARM_LETTERS WHERE " + sqlPymtJmp + " ALARM_PAYMENTS.InvoiceNo = ALARM_ACTIONS.InvoiceNo AND ALARM_ACTIONS.IncidentDate Is Null AND ALARM_ACTIONS.LetterType = LU2_ALARM_LETTERS.LetterType AND LU2_ALARM_LETTERS.LetterUse IN ('AR Status','AC Status') AND ActionType IN ('Payment', 'Escrow Credit')", 2);
        sqlCallColl = data.getXXFields("SELECT SUM(ALARM_PAYMENTS.Amount) As tSum, COUNT(*) As tCnt FROM ALARM_PAYMENTS, ALARM_ACTIONS WHERE " + sqlPymtJmp + " ALARM_PAYMENTS.InvoiceNo = ALARM_ACTIONS.InvoiceNo AND (Not ALARM_ACTIONS.IncidentDate Is Null) AND ALARM_PAYMENTS.ActionType IN ('Payment', 'Escrow Credit') AND ALARM_PAYMENTS.created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), 2);
        sqlCallCollFrom = data.getXXFields("SELECT SUM(ALARM_PAYMENTS.Amount) As tSum, COUNT(*) As tCnt FROM ALARM_PAYMENTS, ALARM_ACTIONS WHERE " + sqlPymtJmp + " ALARM_PAYMENTS.InvoiceNo = ALARM_ACTIONS.InvoiceNo AND (Not ALARM_ACTIONS.IncidentDate Is Null) AND ALARM_PAYMENTS.ActionType IN ('Payment', 'Escrow Credit') AND ALARM_PAYMENTS.created BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), 2);
        sqlCallCollX = data.getXXFields("SELECT SUM(ALARM_PAYMENTS.Amount) As tSum, COUNT(*) As tCnt FROM ALARM_PAYMENTS, ALARM_ACTIONS WHERE " + sqlPymtJmp + " ALARM_PAYMENTS.InvoiceNo = ALARM_ACTIONS.InvoiceNo AND (Not ALARM_ACTIONS.IncidentDate Is Null) AND ALARM_PAYMENTS.ActionType IN ('Payment', 'Escrow Credit')", 2);
      }
      // These loops also run in the checked mode, where the group arrays still hold their "0"
      // defaults, so the breakdown inputs are always numeric text.
      for (int i = 0; i < sqlAcctColl.Length; i++)
      {
        if (sqlAcctColl[i].ToString().Equals(""))
          sqlAcctColl[i] = "0";
      }
      for (int i = 0; i < sqlAcctCollFrom.Length; i++)
      {
        if (sqlAcctCollFrom[i].ToString().Equals(""))
          sqlAcctCollFrom[i] = "0";
      }
      for (int i = 0; i < sqlAcctCollX.Length; i++)
      {
        if (sqlAcctCollX[i].ToString().Equals(""))
          sqlAcctCollX[i] = "0";
      }
      for (int i = 0; i < sqlCallColl.Length; i++)
      {
        if (sqlCallColl[i].ToString().Equals(""))
          sqlCallColl[i] = "0";
      }
      for (int i = 0; i < sqlCallCollFrom.Length; i++)
      {
        if (sqlCallCollFrom[i].ToString().Equals(""))
          sqlCallCollFrom[i] = "0";
      }
      for (int i = 0; i < sqlCallCollX.Length; i++)
      {
        if (sqlCallCollX[i].ToString().Equals(""))
          sqlCallCollX[i] = "0";
      }
      // The adjustment arrays are normalised too, because Net Collections subtracts slot [0] of
      // each of them.
      for (int i = 0; i < sqlIAP.Length; i++)
      {
        if (sqlIAP[i].ToString().Equals(""))
          sqlIAP[i] = "0";
      }
      for (int i = 0; i < sqlIAPTo.Length; i++)
      {
        if (sqlIAPTo[i].ToString().Equals(""))
          sqlIAPTo[i] = "0";
      }
      for (int i = 0; i < sqlIAPX.Length; i++)
      {
        if (sqlIAPX[i].ToString().Equals(""))
          sqlIAPX[i] = "0";
      }

      string[] sqlIARefX;
      string[] sqlIARefXTo;
      string[] sqlIARefXX;
      string sqlIARefund;
      // Refunds are payments with ActionType 'Escrow Refund' or 'Refund'; [0] is SUM(amount) and
      // [1] is COUNT. The detail query sorts by AutoCount1, and [1] becomes the link count for the
      // Total Refunded row.
      if (cbxCurrentOnly.Checked)
      {
        sqlIARefX = data.getXXFields("SELECT SUM(amount) as tRefund, COUNT(*) As tCnt FROM ALARM_LICENSES, ALARM_PAYMENTS WHERE ALARM_PAYMENTS.ActionType IN ('Escrow Refund','Refund') AND ALARM_LICENSES.AlarmNo = ALARM_PAYMENTS.AlarmNo AND ALARM_PAYMENTS.LicType = 'AR' AND " + mAcct + sqlPymtJmp + " ALARM_PAYMENTS.created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), 2);
        sqlIARefXTo = data.getXXFields("SELECT SUM(amount) as tRefund, COUNT(*) As tCnt FROM ALARM_LICENSES, ALARM_PAYMENTS WHERE ALARM_PAYMENTS.ActionType IN ('Escrow Refund','Refund') AND ALARM_LICENSES.AlarmNo = ALARM_PAYMENTS.AlarmNo AND ALARM_PAYMENTS.LicType = 'AR' AND " + mAcct + sqlPymtJmp + " ALARM_PAYMENTS.created BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), 2);
        sqlIARefXX = data.getXXFields("SELECT SUM(amount) as tRefund, COUNT(*) As tCnt FROM ALARM_LICENSES, ALARM_PAYMENTS WHERE ALARM_PAYMENTS.ActionType IN ('Escrow Refund','Refund') AND ALARM_LICENSES.AlarmNo = ALARM_PAYMENTS.AlarmNo AND ALARM_PAYMENTS.LicType = 'AR' AND " + mAcct + sqlPymtJmp + " (1 = 1)", 2);
        sqlIARefund = "SELECT ALARM_PAYMENTS.* FROM ALARM_LICENSES, ALARM_PAYMENTS WHERE ALARM_PAYMENTS.ActionType IN ('Escrow Refund','Refund') AND ALARM_LICENSES.AlarmNo = ALARM_PAYMENTS.AlarmNo AND ALARM_PAYMENTS.LicType = 'AR' AND " + mAcct + sqlPymtJmp + "ALARM_PAYMENTS.created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + " ORDER BY AutoCount1";
      }
      else
      {
        sqlIARefX = data.getXXFields("SELECT SUM(amount) as tRefund, COUNT(*) As tCnt FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " ActionType IN ('Escrow Refund','Refund') AND  created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), 2);
        sqlIARefXTo = data.getXXFields("SELECT SUM(amount) as tRefund, COUNT(*) As tCnt FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " ActionType IN ('Escrow Refund','Refund') AND  created BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), 2);
        sqlIARefXX = data.getXXFields("SELECT SUM(amount) as tRefund, COUNT(*) As tCnt FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " ActionType IN ('Escrow Refund','Refund')", 2);
        sqlIARefund = "SELECT * FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " ALARM_PAYMENTS.ActionType IN ('Escrow Refund','Refund') AND created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + " ORDER BY AutoCount1";
      }
      for (int i = 0; i < sqlIARefX.Length; i++)
      {
        if (sqlIARefX[i].ToString().Equals(""))
          sqlIARefX[i] = "0";
      }
      for (int i = 0; i < sqlIARefXTo.Length; i++)
      {
        if (sqlIARefXTo[i].ToString().Equals(""))
          sqlIARefXTo[i] = "0";
      }
      for (int i = 0; i < sqlIARefXX.Length; i++)
      {
        if (sqlIARefXX[i].ToString().Equals(""))
          sqlIARefXX[i] = "0";
      }

      string[] sqlARCollHrg;
      string[] sqlARCollHrgTo;
      string[] sqlARCollHrgX;
      string sqlARCollHrgD;
      // Appealed amounts sum Adjudicated from hearing invoices joined to their hearing by
      // HearingNumber and dated by HearingDate. [0] is the sum and [1] is the number of invoice
      // rows, which the Total Appealed link carries as its count.
      if (cbxCurrentOnly.Checked)
      {
        sqlARCollHrg = data.getXXFields("SELECT SUM(ALARM_HEARINGS_INVOICES.Adjudicated) As tSum, COUNT(*) As tCnt FROM ALARM_LICENSES, ALARM_HEARINGS_INVOICES, ALARM_HEARINGS WHERE ALARM_LICENSES.AlarmNo = ALARM_HEARINGS.AlarmNo AND ALARM_HEARINGS.LicType = 'AR' AND " + mAcct + sqlHrgJmp + " ALARM_HEARINGS_INVOICES.HearingNumber = ALARM_HEARINGS.HearingNumber AND ALARM_HEARINGS.HearingDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), 2);
        sqlARCollHrgTo = data.getXXFields("SELECT SUM(ALARM_HEARINGS_INVOICES.Adjudicated) As tSum, COUNT(*) As tCnt FROM ALARM_LICENSES, ALARM_HEARINGS_INVOICES, ALARM_HEARINGS WHERE ALARM_LICENSES.AlarmNo = ALARM_HEARINGS.AlarmNo AND ALARM_HEARINGS.LicType = 'AR' AND " + mAcct + sqlHrgJmp + " ALARM_HEARINGS_INVOICES.HearingNumber = ALARM_HEARINGS.HearingNumber AND ALARM_HEARINGS.HearingDate BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), 2);
        sqlARCollHrgX = data.getXXFields("SELECT SUM(ALARM_HEARINGS_INVOICES.Adjudicated) As tSum, COUNT(*) As tCnt FROM ALARM_LICENSES, ALARM_HEARINGS_INVOICES, ALARM_HEARINGS WHERE ALARM_LICENSES.AlarmNo = ALARM_HEARINGS.AlarmNo AND ALARM_HEARINGS.LicType = 'AR' AND " + mAcct + sqlHrgJmp + " ALARM_HEARINGS_INVOICES.HearingNumber = ALARM_HEARINGS.HearingNumber", 2);
        sqlARCollHrgD = "SELECT ALARM_HEARINGS.* FROM ALARM_LICENSES, ALARM_HEARINGS_INVOICES, ALARM_HEARINGS WHERE ALARM_LICENSES.AlarmNo = ALARM_HEARINGS.AlarmNo AND ALARM_HEARINGs.LicType = 'AR' AND " + mAcct + sqlHrgJmp + " ALARM_HEARINGS_INVOICES.HearingNumber = ALARM_HEARINGS.HearingNumber AND ALARM_HEARINGS.HearingDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
      }
      else
      {
        sqlARCollHrg = data.getXXFields("SELECT SUM(ALARM_HEARINGS_INVOICES.Adjudicated) As tSum, COUNT(*) As tCnt FROM ALARM_HEARINGS_INVOICES, ALARM_HEARINGS WHERE " + sqlHrgJmp + " ALARM_HEARINGS_INVOICES.HearingNumber = ALARM_HEARINGS.HearingNumber AND ALARM_HEARINGS.HearingDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), 2);
        sqlARCollHrgTo = data.getXXFields("SELECT SUM(ALARM_HEARINGS_INVOICES.Adjudicated) As tSum, COUNT(*) As tCnt FROM ALARM_HEARINGS_INVOICES, ALARM_HEARINGS WHERE " + sqlHrgJmp + " ALARM_HEARINGS_INVOICES.HearingNumber = ALARM_HEARINGS.HearingNumber AND ALARM_HEARINGS.HearingDate BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), 2);
        sqlARCollHrgX = data.getXXFields("SELECT SUM(ALARM_HEARINGS_INVOICES.Adjudicated) As tSum, COUNT(*) As tCnt FROM ALARM_HEARINGS_INVOICES, ALARM_HEARINGS WHERE " + sqlHrgJmp + " ALARM_HEARINGS_INVOICES.HearingNumber = ALARM_HEARINGS.HearingNumber", 2);
        sqlARCollHrgD = "SELECT ALARM_HEARINGS_INVOICES.* FROM ALARM_HEARINGS_INVOICES, ALARM_HEARINGS WHERE " + sqlHrgJmp + " ALARM_HEARINGS_INVOICES.HearingNumber = ALARM_HEARINGS.HearingNumber AND ALARM_HEARINGS.HearingDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
      }
      for (int i = 0; i < sqlARCollHrg.Length; i++)
      {
        if (sqlARCollHrg[i].ToString().Equals(""))
          sqlARCollHrg[i] = "0";
      }
      for (int i = 0; i < sqlARCollHrgTo.Length; i++)
      {
        if (sqlARCollHrgTo[i].ToString().Equals(""))
          sqlARCollHrgTo[i] = "0";
      }
      for (int i = 0; i < sqlARCollHrgX.Length; i++)
      {
        if (sqlARCollHrgX[i].ToString().Equals(""))
          sqlARCollHrgX[i] = "0";
      }

      string sqlARHrgAll;
      string sqlARHrgAllFrom;
      string sqlARHrgAllTo;
      string sqlARHrgAllD;
      // These are plain counts of hearings by HearingDate. The to-date value is stored in
      // sqlARHrgAllTo and shown in the Totals column.
      if (cbxCurrentOnly.Checked)
      {
        sqlARHrgAll = data.getOneField("SELECT COUNT(*) As tCnt FROM ALARM_LICENSES, ALARM_HEARINGS WHERE ALARM_LICENSES.AlarmNo = ALARM_HEARINGS.AlarmNo AND ALARM_HEARINGS.LicType = 'AR' AND " + mAcct + sqlHrgJmp + " HearingDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), true);
        sqlARHrgAllFrom = data.getOneField("SELECT COUNT(*) As tCnt FROM ALARM_LICENSES, ALARM_HEARINGS WHERE ALARM_LICENSES.AlarmNo = ALARM_HEARINGS.AlarmNo AND ALARM_HEARINGS.LicType = 'AR' AND " + mAcct + sqlHrgJmp + " HearingDate BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), true);
        sqlARHrgAllTo = data.getOneField("SELECT COUNT(*) As tCnt FROM ALARM_LICENSES, ALARM_HEARINGS WHERE ALARM_LICENSES.AlarmNo = ALARM_HEARINGS.AlarmNo AND ALARM_HEARINGS.LicType = 'AR' AND " + mAcct + sqlHrgJmp + " (1 = 1)", true);
        sqlARHrgAllD = "SELECT ALARM_HEARINGS.* FROM ALARM_LICENSES, ALARM_HEARINGS WHERE ALARM_LICENSES.AlarmNo = ALARM_HEARINGS.AlarmNo AND ALARM_HEARINGs.LicType = 'AR' AND " + mAcct + sqlHrgJmp + " HearingDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
      }
      else
      {
        sqlARHrgAll = data.getOneField("SELECT COUNT(*) As tCnt FROM ALARM_HEARINGS WHERE " + sqlHrgJmp + " HearingDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), true);
        sqlARHrgAllFrom = data.getOneField("SELECT COUNT(*) As tCnt FROM ALARM_HEARINGS WHERE " + sqlHrgJmp + " HearingDate BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), true);
        sqlARHrgAllTo = data.getOneField("SELECT COUNT(*) As tCnt FROM ALARM_HEARINGS WHERE " + sqlHrgJmp + " (1 = 1)", true);
        sqlARHrgAllD = "SELECT * FROM ALARM_HEARINGS WHERE " + sqlHrgJmp + " HearingDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
      }
      // Summary Report
      InitializeComponent();
      // Report is configured only after the InitializeComponent call above. Non-reflowable
      // documents are allowed, and StartDoc opens the document that EndDoc closes at the end. All
      // four margins are 720 twips, which is half an inch.
      Report.AllowNonReflowableDocs = true;
      Report.StartDoc();
      // Visited links take the same attributes as unvisited ones, so rows that have been followed
      // do not change appearance.
      Report.Style.VisitedHyperlinkAttrs = Report.Style.HyperlinkAttrs;
      Report.PageLayout.PageSettings.RightMargin = new C1.C1Preview.Unit(720, C1.C1Preview.UnitTypeEnum.Twip);
      Report.PageLayout.PageSettings.LeftMargin = new C1.C1Preview.Unit(720, C1.C1Preview.UnitTypeEnum.Twip);
      Report.PageLayout.PageSettings.TopMargin = new C1.C1Preview.Unit(720, C1.C1Preview.UnitTypeEnum.Twip);
      Report.PageLayout.PageSettings.BottomMargin = new C1.C1Preview.Unit(720, C1.C1Preview.UnitTypeEnum.Twip);
      Report.PageLayout.PageHeader = new C1.C1Preview.RenderText("Workload Snapshot", C1.C1Preview.AlignHorzEnum.Center);
      Report.PageLayout.PageHeader.Style.Font = fontHdr;
      // The footer shows the generation time at the left and a centred note that the hyperlinks
      // list current-period records only. At the right, the [PageNo] tag is replaced by the page
      // number when the document is rendered.
      Report.PageLayout.PageFooter = new C1.C1Preview.RenderText(System.DateTime.Now.ToString(), C1.C1Preview.AlignHorzEnum.Left);
      Report.PageLayout.PageFooter.Children.Add(new C1.C1Preview.RenderText("Drilldowns for current period only", C1.C1Preview.AlignHorzEnum.Center));
      Report.PageLayout.PageFooter.Children.Add(new C1.C1Preview.RenderText("[PageNo]", C1.C1Preview.AlignHorzEnum.Right));
      Report.PageLayout.PageFooter.Style.Font = fontFooter;

      // t2 heads page one with the parameters and t9 holds the summary rows. t10 and t11 make up
      // the invoice page that follows.
      C1.C1Preview.RenderTable t1 = new C1.C1Preview.RenderTable(Report);
      C1.C1Preview.RenderTable t2 = new C1.C1Preview.RenderTable(Report);
      C1.C1Preview.RenderTable t10 = new C1.C1Preview.RenderTable(Report);
      C1.C1Preview.RenderTable t9 = new C1.C1Preview.RenderTable(Report);
      C1.C1Preview.RenderTable t11 = new C1.C1Preview.RenderTable(Report);

      t1.Style.Font = fontHdr;
      t2.Style.Font = fontBody;
      t2.Cols[0].Style.Font = fontBodyBold;
      t2.Cols[0].Width = new C1.C1Preview.Unit(1500, C1.C1Preview.UnitTypeEnum.Twip);
      // The header table grows as its cells are assigned. Its first column holds bold labels 1500
      // twips wide, and the second holds the values.
      t2.Cells[0, 0].Text = "From:";
      t2.Cells[0, 1].Text = dtFrom;
      t2.Cells[1, 0].Text = "Thru:";
      t2.Cells[1, 1].Text = dtThru;
      t2.Cells[2, 0].Text = "Agency";
      t2.Cells[2, 1].Text = data.getAgencyFullName(mAgency);
      t2.Cells[3, 0].Text = "Locations";
      t2.Cells[3, 1].Text = mLocations.Equals(string.Empty) ? "ALL Locations" : mLocations;

      Report.Body.Children.Add(t2);
      Report.Body.Children.Add(new C1.C1Preview.RenderText("\r\n"));
      t9.Style.Font = fontBody;
      // The summary has four columns: a 5100-twip label column, then three right-aligned 1800-twip
      // value columns for current, previous and to-date figures.
      t9.Cols[0].Width = new C1.C1Preview.Unit(5100, C1.C1Preview.UnitTypeEnum.Twip);
      t9.Cols[1].Width = new C1.C1Preview.Unit(1800, C1.C1Preview.UnitTypeEnum.Twip);
      t9.Cols[2].Width = new C1.C1Preview.Unit(1800, C1.C1Preview.UnitTypeEnum.Twip);
      t9.Cols[3].Width = new C1.C1Preview.Unit(1800, C1.C1Preview.UnitTypeEnum.Twip);
      t9.Cols[0].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Left;
      t9.Cols[1].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Right;
      t9.Cols[2].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Right;
      t9.Cols[3].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Right;
      // Row 0 holds the column headings. Marking the first row group as a page header repeats it
      // on every page the table spans. The headings print the actual current and previous ranges.
      t9.Rows.Insert(0, 1);
      t9.RowGroups[0, 1].PageHeader = true;
      t9.Rows[0].Style.Font = fontBodyBold;
      t9.Cells[0, 0].RenderObject = new C1.C1Preview.RenderText("Action Taken");
      t9.Cells[0, 1].RenderObject = new C1.C1Preview.RenderText("Current\r\n" + dtFrom + "\r\n" + dtThru);
      t9.Cells[0, 2].RenderObject = new C1.C1Preview.RenderText("Previous\r\n" + pFrom + "\r\n" + pThru);
      t9.Cells[0, 3].RenderObject = new C1.C1Preview.RenderText("Totals\r\nTo Date");
      t9.Rows[0].Style.BackColor = Color.LightGray;
      // i3 is the row cursor for t9. Up to the Net Collections footnote it points at the next free
      // row, and each block writes and then adds 1; after that, each section adds 1 before
      // writing. Assigning a cell beyond the last row is what extends the table.
      int i3 = 1;

      // Total Residential Registrations Entered
      var linkRes = new C1LinkTargetUser();
      // Each drill-down row gets its own link target and a hyperlink whose UserData packs four
      // '~'-separated fields. They are a record-type code, the detail SELECT for the current
      // range, a caption, and the current-period count shown in that row.
      var textRes = new RenderText("Total Residential Registrations Entered")
      {
        Hyperlink = new C1Hyperlink(linkRes) { UserData = "AL~" + sqlResDtl + "~Total Residential~" + sqlResTotal },
      };

      t9.Cells[i3, 0].RenderObject = textRes;

      // The counts are placed exactly as the query returned them, without number formatting.
      t9.Cells[i3, 1].Text = sqlResTotal;
      t9.Cells[i3, 2].Text = sqlResTotalFrom;
      t9.Cells[i3, 3].Text = sqlResTotalX;
      i3 += 1;

      // Total Non-Residential Registrations Entered
      var linkCom = new C1LinkTargetUser();
      var textCom = new RenderText("Total Non-Residential Registrations Entered")
      {
        Hyperlink = new C1Hyperlink(linkCom) { UserData = "AL~" + sqlBusDtl + "~Total Non-Residential~" + sqlBusTotal },
      };

      t9.Cells[i3, 0].RenderObject = textCom;

      t9.Cells[i3, 1].Text = sqlBusTotal;
      t9.Cells[i3, 2].Text = sqlBusTotalFrom;
      t9.Cells[i3, 3].Text = sqlBusTotalX;
      i3 += 1;

      // The location breakdown adds one row per license type, counting the licenses whose
      // LocationType equals that type in each of the three periods. The sums form a bold Total
      // row; for example, types with 3/2/10 and 1/0/4 give 4/2/14. The grey sub-heading and the
      // Total row appear only when the type list has rows.
      if (!sqlLocTypes.Equals(""))
      {
        rs = data.myDataReader(sqlLocTypes);
        if (rs.HasRows)
        {
          t9.Cells[i3, 0].Text = "           Location Breakdown (date created)";
          t9.Cells[i3, 1].Text = "#";
          t9.Cells[i3, 2].Text = "#";
          t9.Cells[i3, 3].Text = "#";
          t9.Rows[i3].Style.BackColor = Color.LightGray;
          i3 += 1;

          int locSumCur = 0;
          int locSumFrom = 0;
          int locSumX = 0;

          while (rs.Read())
          {
            string rLoc = rs["LicenseType"].ToString();
            // Each type name is quoted into the SQL with its apostrophes doubled, while the
            // displayed name keeps its original form. These counts ignore isBusiness, so they
            // cover both residential and non-residential licenses.
            string rLocSql = rLoc.Replace("'", "''");
            int locCur = Convert.ToInt32(data.getOneField("SELECT COUNT(*) As tCnt FROM ALARM_LICENSES WHERE LocationType = '" + rLocSql + "' AND " + sqlARJmp + " Created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), true));
            int locFrom = Convert.ToInt32(data.getOneField("SELECT COUNT(*) As tCnt FROM ALARM_LICENSES WHERE LocationType = '" + rLocSql + "' AND " + sqlARJmp + " Created BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), true));
            int locX = Convert.ToInt32(data.getOneField("SELECT COUNT(*) As tCnt FROM ALARM_LICENSES WHERE LocationType = '" + rLocSql + "' AND " + sqlARJmp + " (1=1)", true));

            t9.Cells[i3, 0].Text = "           " + rLoc;
            t9.Cells[i3, 1].Text = locCur.ToString();
            t9.Cells[i3, 2].Text = locFrom.ToString();
            t9.Cells[i3, 3].Text = locX.ToString();
            locSumCur += locCur;
            locSumFrom += locFrom;
            locSumX += locX;
            i3 += 1;
          }

          t9.Cells[i3, 0].Text = "           Total";
          t9.Cells[i3, 1].Text = locSumCur.ToString();
          t9.Cells[i3, 2].Text = locSumFrom.ToString();
          t9.Cells[i3, 3].Text = locSumX.ToString();
          t9.Rows[i3].Style.Font = fontBodyBold;
          i3 += 1;
        }
        // The reader is closed before any other reader is opened. A spacer row follows whether or
        // not any types were listed.
        rs.Close();
        t9.Cells[i3, 0].Text = " ";
        i3 += 1;
      }

      // Total Alarm Companies Entered
      var linkComp = new C1LinkTargetUser();
      var textComp = new RenderText("Total Alarm Companies Entered")
      {
        Hyperlink = new C1Hyperlink(linkComp) { UserData = "ACo~" + sqlIACJmpDtl + "~Total Alarm Companies~" + sqlIACCoTotals },
      };

      t9.Cells[i3, 0].RenderObject = textComp;

      t9.Cells[i3, 1].Text = sqlIACCoTotals;
      t9.Cells[i3, 2].Text = sqlIACCoTotalsFrom;
      t9.Cells[i3, 3].Text = sqlIACCoTotalsX;
      i3 += 1;

      // A spacer row holds a single space in one cell, so that the row exists and separates the
      // groups visually.
      t9.Cells[i3, 1].Text = " ";
      i3 += 1;

      // Total False Alarms Processed
      var linkArrJmp = new C1LinkTargetUser();
      var textArrJmp = new RenderText("Total False Alarms Processed")
      {
        Hyperlink = new C1Hyperlink(linkArrJmp) { UserData = "AS~" + sqlFADtl + "~Total False Alarms~" + sqlFATotal },
      };

      t9.Cells[i3, 0].RenderObject = textArrJmp;

      // The false-alarm total is the base for the ignored and valid rows further down, which show
      // subsets of it.
      t9.Cells[i3, 1].Text = sqlFATotal;
      t9.Cells[i3, 2].Text = sqlFATotalFrom;
      t9.Cells[i3, 3].Text = sqlFATotalX;
      i3 += 1;

      // Total False Alarms Charged
      var linkFAChg = new C1LinkTargetUser();
      // The charged-count row and the charge-amount row both link to the same detail query,
      // sqlARChg. The UserData count is the number charged, slot [0], even on the amount row.
      var textFAChg = new RenderText("Total False Alarms Charged")
      {
        Hyperlink = new C1Hyperlink(linkFAChg) { UserData = "AS~" + sqlARChg + "~Total False Alarms Charged~" + sqlARS[0].ToString() },
      };

      t9.Cells[i3, 0].RenderObject = textFAChg;

      t9.Cells[i3, 1].Text = sqlARS[0].ToString();
      t9.Cells[i3, 2].Text = sqlARDis[0].ToString();
      t9.Cells[i3, 3].Text = sqlARMod[0].ToString();
      i3 += 1;

      // Total False Alarms Charges
      var linkChgAmt = new C1LinkTargetUser();
      var textChgAmt = new RenderText("Total False Alarms Charges")
      {
        Hyperlink = new C1Hyperlink(linkChgAmt) { UserData = "AS~" + sqlARChg + "~Total False Alarms Charges~" + sqlARS[0].ToString() },
      };

      t9.Cells[i3, 0].RenderObject = textChgAmt;

      // Amounts go through data.currency as strings; the blank-to-"0" step above ensures each of
      // them is numeric text.
      t9.Cells[i3, 1].Text = data.currency(sqlARS[1].ToString());
      t9.Cells[i3, 2].Text = data.currency(sqlARDis[1].ToString());
      t9.Cells[i3, 3].Text = data.currency(sqlARMod[1].ToString());
      i3 += 1;

      // Total Ignored Alarms Processed
      var linkArrOff = new C1LinkTargetUser();
      var textArrOff = new RenderText("Total Ignored Alarms Processed")
      {
        Hyperlink = new C1Hyperlink(linkArrOff) { UserData = "AS~" + sqlFAOff + "~Total Ignored False Alarms~" + sqlIgnTotal },
      };

      t9.Cells[i3, 0].RenderObject = textArrOff;

      // Ignored alarms are shown in InvoiceNo order through their detail query, and the row
      // follows the same three-period layout as the totals above it.
      t9.Cells[i3, 1].Text = sqlIgnTotal;
      t9.Cells[i3, 2].Text = sqlIgnTotalFrom;
      t9.Cells[i3, 3].Text = sqlIgnTotalX;
      i3 += 1;

      // Total Valid Alarms Processed
      var textArrVal = new RenderText("Total Valid Alarms Processed")
      {
        Hyperlink = new C1Hyperlink(linkArrOff) { UserData = "AS~" + sqlValDtl + "~Total Valid False Alarms~" + sqlValTotal },
      };

      // This row's hyperlink is built on linkArrOff, the link target object also used by the
      // ignored-alarms row; the two rows differ only in their UserData.
      t9.Cells[i3, 0].RenderObject = textArrVal;

      t9.Cells[i3, 1].Text = sqlValTotal;
      t9.Cells[i3, 2].Text = sqlValTotalFrom;
      t9.Cells[i3, 3].Text = sqlValTotalX;
      i3 += 1;

      t9.Cells[i3, 1].Text = " ";
      i3 += 1;

      // The dispatch block is bordered above and below. The rate appears only in the Totals
      // column, and its two inputs sit under the previous-period column. All three figures use the
      // fixed year ending on Thru, not the selected range.
      t9.Rows[i3].Style.Borders.Top = new LineDef(Color.Black);
      t9.Cells[i3, 0].Text = "Dispatch Rate:";
      t9.Cells[i3, 1].Text = " ";
      t9.Cells[i3, 2].Text = " ";
      t9.Cells[i3, 3].Text = mDispatchRate.ToString("P");
      i3 += 1;

      t9.Cells[i3, 0].Text = "   Accounts (" + mLocType + ") before " + mAcctDt.ToShortDateString() + ":";
      // The label spans the first two columns to give the long text room, so the value goes in
      // column 2.
      t9.Cells[i3, 0].SpanCols = 2;
      t9.Cells[i3, 2].Text = mAcctTo.ToString();
      i3 += 1;

      t9.Cells[i3, 0].Text = "   Countable Alarms between " + mAcctDtFrom.ToShortDateString() + " - " + mAcctDt.ToShortDateString() + ":";
      t9.Cells[i3, 0].SpanCols = 2;
      t9.Cells[i3, 2].Text = mAlarmCount.ToString();
      t9.Rows[i3].Style.Borders.Bottom = new LineDef(Color.Black);
      i3 += 1;

      t9.Cells[i3, 1].Text = " ";
      i3 += 1;

      // Total Actions Performed
      var linkARShow = new C1LinkTargetUser();
      var textARShow = new RenderText("Total Actions Performed")
      {
        Hyperlink = new C1Hyperlink(linkARShow) { UserData = "AS~" + sqlARShow + "~Total Actions Performed~" + sqlActTotal },
      };

      t9.Cells[i3, 0].RenderObject = textARShow;

      // In the unchecked mode this counts every action in the range, not just false-alarm actions;
      // the same holds for the correspondence row.
      t9.Cells[i3, 1].Text = sqlActTotal;
      t9.Cells[i3, 2].Text = sqlActTotalFrom;
      t9.Cells[i3, 3].Text = sqlActTotalX;
      i3 += 1;

      // Total Correspondence Prepared
      var linkCollJmp = new C1LinkTargetUser();
      var textCollJmp = new RenderText("Total Correspondence Prepared")
      {
        Hyperlink = new C1Hyperlink(linkCollJmp) { UserData = "AS~" + sqlCollJmp + "~Total Correspondence Prepared~" + sqlCorrTotal },
      };

      t9.Cells[i3, 0].RenderObject = textCollJmp;

      t9.Cells[i3, 1].Text = sqlCorrTotal;
      t9.Cells[i3, 2].Text = sqlCorrTotalFrom;
      t9.Cells[i3, 3].Text = sqlCorrTotalX;
      i3 += 1;

      t9.Cells[i3, 1].Text = " ";
      i3 += 1;

      // Total Hearings Held
      var linkHrgD = new C1LinkTargetUser();
      var textHrgD = new RenderText("Total Hearings Held")
      {
        Hyperlink = new C1Hyperlink(linkHrgD) { UserData = "AH~" + sqlARHrgAllD + "~Total Hearing Held~" + sqlARHrgAll },
      };

      t9.Cells[i3, 0].RenderObject = textHrgD;

      // The three hearing counts come from the HearingDate queries, and the link lists the
      // current-range hearings.
      t9.Cells[i3, 1].Text = sqlARHrgAll;
      t9.Cells[i3, 2].Text = sqlARHrgAllFrom;
      t9.Cells[i3, 3].Text = sqlARHrgAllTo;
      i3 += 1;

      t9.Cells[i3, 1].Text = " ";
      i3 += 1;

      // Gross Billing
      var linkARCollAC = new C1LinkTargetUser();
      var textARCollAC = new RenderText("Gross Billing")
      {
        Hyperlink = new C1Hyperlink(linkARCollAC) { UserData = "AS~" + sqlCollAJmp + "~Gross Billing~" + sqlCollAC[4].ToString() },
      };

      // Gross Billing shows SUM(Charge) from slot [0] of each billing array. Its link count is
      // slot [4], the number of charged actions in the current range.
      t9.Cells[i3, 0].RenderObject = textARCollAC;

      t9.Cells[i3, 1].Text = data.currency(sqlCollAC[0].ToString());
      t9.Cells[i3, 2].Text = data.currency(sqlCollACTo[0].ToString());
      t9.Cells[i3, 3].Text = data.currency(sqlCollACX[0].ToString());
      i3 += 1;

      // Total Appealed
      var linkAppealed = new C1LinkTargetUser();
      var textAppealed = new RenderText("Total Appealed")
      {
        Hyperlink = new C1Hyperlink(linkAppealed) { UserData = "AHI~" + sqlARCollHrgD + "~Total Appealed~" + sqlARCollHrg[1].ToString() },
      };

      t9.Cells[i3, 0].RenderObject = textAppealed;

      // The appealed amounts are the sums of adjudicated hearing-invoice amounts in each period,
      // passed through currency formatting.
      t9.Cells[i3, 1].Text = data.currency(sqlARCollHrg[0].ToString());
      t9.Cells[i3, 2].Text = data.currency(sqlARCollHrgTo[0].ToString());
      t9.Cells[i3, 3].Text = data.currency(sqlARCollHrgX[0].ToString());
      i3 += 1;

      // Total Refunded
      var linkRefund = new C1LinkTargetUser();
      var textRefund = new RenderText("Total Refunded")
      {
        Hyperlink = new C1Hyperlink(linkRefund) { UserData = "AP~" + sqlIARefund + "~Total Refunded~" + sqlIARefX[1].ToString() },
      };

      t9.Cells[i3, 0].RenderObject = textRefund;

      // The refund sums come from slot [0], and the link count from the current array's slot [1].
      t9.Cells[i3, 1].Text = data.currency(sqlIARefX[0].ToString());
      t9.Cells[i3, 2].Text = data.currency(sqlIARefXTo[0].ToString());
      t9.Cells[i3, 3].Text = data.currency(sqlIARefXX[0].ToString());
      i3 += 1;

      // Total Collected
      var linkDispCA = new C1LinkTargetUser();
      var textDispCA = new RenderText("Total Collected")
      {
        Hyperlink = new C1Hyperlink(linkDispCA) { UserData = "AP~" + sqlCollPDtl + "~Total Collected~" + sqlCollP[1].ToString() },
      };

      t9.Cells[i3, 0].RenderObject = textDispCA;

      // Collected amounts are slot [0] of the payment arrays. The definition row under them is set
      // in the footer font, to read as a footnote.
      t9.Cells[i3, 1].Text = data.currency(sqlCollP[0].ToString());
      t9.Cells[i3, 2].Text = data.currency(sqlCollPTo[0].ToString());
      t9.Cells[i3, 3].Text = data.currency(sqlCollPX[0].ToString());
      i3 += 1;
      t9.Cells[i3, 0].Text = "       Defined as Payments and Escrow Credit";
      t9.Rows[i3].Style.Font = fontFooter;
      i3 += 1;

      // Total Voids/Returned Ck
      var linkVoids = new C1LinkTargetUser();
      var textVoids = new RenderText("Total Adjustments to Collections")
      {
        Hyperlink = new C1Hyperlink(linkVoids) { UserData = "AP~" + voidPymtsLink2 + "~Total Voids/Returned Ck~" + sqlIAP[1].ToString() },
      };

      t9.Cells[i3, 0].RenderObject = textVoids;

      // Adjustments use the void and returned-check arrays; this row is labelled "Total
      // Adjustments to Collections", while its link caption names voids and returned checks.
      t9.Cells[i3, 1].Text = data.currency(sqlIAP[0].ToString());
      t9.Cells[i3, 2].Text = data.currency(sqlIAPTo[0].ToString());
      t9.Cells[i3, 3].Text = data.currency(sqlIAPX[0].ToString());
      i3 += 1;
      t9.Cells[i3, 0].Text = "       Defined as Void Payments and Returned Ck";
      t9.Rows[i3].Style.Font = fontFooter;
      i3 += 1;

      // Net Collections
      t9.Cells[i3, 0].Text = "Net Collections";
      // Net Collections subtracts adjustments from collections for each period. For example, 800
      // collected less 50 in voids and returned checks gives $750.00. These values use the
      // culture's C format instead of data.currency.
      double sqlCollPC = Convert.ToDouble(sqlCollP[0]) - Convert.ToDouble(sqlIAP[0]);
      double sqlCollPA = Convert.ToDouble(sqlCollPTo[0]) - Convert.ToDouble(sqlIAPTo[0]);
      double sqlCollPX2 = Convert.ToDouble(sqlCollPX[0]) - Convert.ToDouble(sqlIAPX[0]);
      t9.Cells[i3, 1].Text = sqlCollPC.ToString("C");
      t9.Cells[i3, 2].Text = sqlCollPA.ToString("C");
      t9.Cells[i3, 3].Text = sqlCollPX2.ToString("C");
      i3 += 1;

      t9.Cells[i3, 0].Text = "       Defined as 'Total Collected' - 'Total Adjustments to Collections'";
      // The cursor is not advanced after this footnote. Each optional section below begins with i3
      // += 1, so nothing gets overwritten.
      t9.Rows[i3].Style.Font = fontFooter;

      // Payment/Adjustment entries by action type
      if (!cbxCurrentOnly.Checked && cbxPymtSum3.Checked)
      {
        // Each entry-type section lists the distinct values found over all dates for the agency,
        // so a listed type may have no entries in a given period. A section and its heading are
        // added only when the reader has rows, and the reader variable is closed and reused after
        // each section.
        drEntryTypes = data.myDataReader("SELECT DISTINCT ActionType FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " (1=1) ORDER By ActionType");
        if (drEntryTypes.HasRows)
        {
          i3 += 1;
          t9.Cells[i3, 0].Text = " ";
          i3 += 1;

          t9.Cells[i3, 0].Text = "Payment/Adjustment Entries";
          t9.Cells[i3, 0].Style.BackColor = Color.LightGray;
          t9.Cells[i3, 0].Style.Font = fontBodyBold;
          t9.Cells[i3, 0].SpanCols = 4;

          while (drEntryTypes.Read())
          {
            i3 += 1;
            string mEntryType = drEntryTypes["ActionType"].ToString();
            // For each ActionType, [0] is the current-period sum and [1] the count, followed by
            // separate sums for the previous range and to date. Apostrophes in the type are
            // doubled before quoting.
            string[] sqlARMods = data.getXXFields("SELECT SUM(Amount) As tPaid, COUNT(*) As tCnt FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " ActionType = '" + mEntryType.Replace("'", "''") + "' AND created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), 2);
            double sqlIAXLicPmt = Convert.ToDouble(data.getOneField("SELECT SUM(Amount) As tPaid FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " ActionType = '" + mEntryType.Replace("'", "''") + "' AND created BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), true));
            double sqlIAXLicPmtX = Convert.ToDouble(data.getOneField("SELECT SUM(Amount) As tPaid FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " ActionType = '" + mEntryType.Replace("'", "''") + "'", true));
            string ListLink = "SELECT * FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " ActionType = '" + mEntryType.Replace("'", "''") + "' AND created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + " ORDER By LicType, AlarmNo";

            var linkARMods = new C1LinkTargetUser();
            var textARMods = new RenderText("   " + mEntryType)
            {
              Hyperlink = new C1Hyperlink(linkARMods)
            };

            // An empty current count becomes "0" for the link, and an empty current sum shows as
            // 0.00. The previous and to-date sums are converted directly.
            if (sqlARMods[1].Equals(""))
              sqlARMods[1] = "0";

            var sqlARCol = 0.0;
            if (!sqlARMods[0].Equals(""))
            {
              sqlARCol = Convert.ToDouble(sqlARMods[0].ToString());
            }
            // Here UserData is set after construction, once the normalised count is known.
            textARMods.Hyperlink.UserData = "AP~" + ListLink + "~" + mEntryType + "~" + sqlARMods[1];

            t9.Cells[i3, 0].RenderObject = textARMods;
            t9.Cells[i3, 1].Text = sqlARCol.ToString("C");
            t9.Cells[i3, 2].Text = sqlIAXLicPmt.ToString("C");
            t9.Cells[i3, 3].Text = sqlIAXLicPmtX.ToString("C");
          }
        }
        drEntryTypes.Close();
      }

      // Category 1 entries
      if (!cbxCurrentOnly.Checked && cbxPymtSum1.Checked)
      {
        // Category 1 groups payments by PaymentType. The rows show sums only; the current count
        // travels in the link alone.
        drEntryTypes = data.myDataReader("SELECT DISTINCT PaymentType FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " (1=1) ORDER By PaymentType");
        if (drEntryTypes.HasRows)
        {
          i3 += 1;
          t9.Cells[i3, 0].Text = " ";
          i3 += 1;

          t9.Cells[i3, 0].Text = "Category 1 Entries";
          t9.Cells[i3, 0].Style.BackColor = Color.LightGray;
          t9.Cells[i3, 0].Style.Font = fontBodyBold;
          t9.Cells[i3, 0].SpanCols = 4;

          while (drEntryTypes.Read())
          {
            i3 += 1;
            string mEntryType = drEntryTypes["PaymentType"].ToString();
            string sqlARCount1 = data.getOneField("SELECT COUNT(*) As tCnt FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " PaymentType = '" + mEntryType.Replace("'", "''") + "' AND created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), true);
            double sqlIAXLicPmt = Convert.ToDouble(data.getOneField("SELECT SUM(Amount) As tPaid FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " PaymentType = '" + mEntryType.Replace("'", "''") + "' AND created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), true));
            double sqlIAXLicPmtFrom = Convert.ToDouble(data.getOneField("SELECT SUM(Amount) As tPaid FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " PaymentType = '" + mEntryType.Replace("'", "''") + "' AND created BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), true));
            double sqlIAXLicPmtX = Convert.ToDouble(data.getOneField("SELECT SUM(Amount) As tPaid FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " PaymentType = '" + mEntryType.Replace("'", "''") + "'", true));
            string PaymentLink = "SELECT * FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " PaymentType = '" + mEntryType.Replace("'", "''") + "' AND created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + " ORDER By LicType, AlarmNo";

            var linkARCount1 = new C1LinkTargetUser();
            var textARCount1 = new RenderText("   " + mEntryType)
            {
              Hyperlink = new C1Hyperlink(linkARCount1) { UserData = "AP~" + PaymentLink + "~" + mEntryType + "~" + sqlARCount1 },
            };

            t9.Cells[i3, 0].RenderObject = textARCount1;
            t9.Cells[i3, 1].Text = sqlIAXLicPmt.ToString("C");
            t9.Cells[i3, 2].Text = sqlIAXLicPmtFrom.ToString("C");
            t9.Cells[i3, 3].Text = sqlIAXLicPmtX.ToString("C");
          }
        }
        drEntryTypes.Close();
      }

      // Category 2 entries
      if (!cbxCurrentOnly.Checked && cbxPymtSum2.Checked)
      {
        // Category 2 follows the same pattern, grouped by PaymentType2. Its SUM columns are
        // aliased tCnt, which changes nothing because only the first field is read.
        drEntryTypes = data.myDataReader("SELECT DISTINCT PaymentType2 FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " (1=1) ORDER By PaymentType2");

        if (drEntryTypes.HasRows)
        {
          i3 += 1;
          t9.Cells[i3, 0].Text = " ";
          i3 += 1;

          t9.Cells[i3, 0].Text = "Category 2 Entries";
          t9.Cells[i3, 0].Style.BackColor = Color.LightGray;
          t9.Cells[i3, 0].Style.Font = fontBodyBold;
          t9.Cells[i3, 0].SpanCols = 4;

          while (drEntryTypes.Read())
          {
            i3 += 1;
            string mEntryType = drEntryTypes["PaymentType2"].ToString();
            string sqlARCount2 = data.getOneField("SELECT COUNT(*) As tCnt FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " PaymentType2 = '" + mEntryType.Replace("'", "''") + "' AND created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), true);
            double sqlIAXLicPmt = Convert.ToDouble(data.getOneField("SELECT SUM(Amount) As tCnt FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " PaymentType2 = '" + mEntryType.Replace("'", "''") + "' AND created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), true));
            double sqlIAXLicPmtFrom = Convert.ToDouble(data.getOneField("SELECT SUM(Amount) As tCnt FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " PaymentType2 = '" + mEntryType.Replace("'", "''") + "' AND created BETWEEN " + data.searchDate(pFrom) + " AND " + data.searchDate(pThru), true));
            double sqlIAXLicPmtX = Convert.ToDouble(data.getOneField("SELECT SUM(Amount) As tCnt FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " PaymentType2 = '" + mEntryType.Replace("'", "''") + "'", true));
            string PaymentLink = "SELECT * FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " PaymentType2 = '" + mEntryType.Replace("'", "''") + "' AND created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + " ORDER By LicType, AlarmNo";

            var linkARCount2 = new C1LinkTargetUser();
            var textARCount2 = new RenderText("   " + mEntryType)
            {
              Hyperlink = new C1Hyperlink(linkARCount2) { UserData = "AP~" + PaymentLink + "~" + mEntryType + "~" + sqlARCount2 },
            };

            t9.Cells[i3, 0].RenderObject = textARCount2;
            t9.Cells[i3, 1].Text = sqlIAXLicPmt.ToString("C");
            t9.Cells[i3, 2].Text = sqlIAXLicPmtFrom.ToString("C");
            t9.Cells[i3, 3].Text = sqlIAXLicPmtX.ToString("C");
          }
        }
        drEntryTypes.Close();
      }

      // Summary Calculations
      if (cbxShowSummary.Checked)
      {
        // The Date Range Summary for each period is charges minus (collected minus refunded plus
        // appealed). Example: charges 1000, collected 600, refunds 50 and appeals 100 give 1000 −
        // 650 = 350.
        double iCharge = Convert.ToDouble(sqlCollAC[0]);
        double iCollP = Convert.ToDouble(sqlCollP[0]);
        double iRefund = Convert.ToDouble(sqlIARefX[0]);
        double iAppeal = Convert.ToDouble(sqlARCollHrg[0]);
        double sumCur = iCharge - (iCollP - iRefund + iAppeal);

        double iCharge2 = Convert.ToDouble(sqlCollACTo[0]);
        double iCollP2 = Convert.ToDouble(sqlCollPTo[0]);
        double iRefund2 = Convert.ToDouble(sqlIARefXTo[0]);
        double iAppeal2 = Convert.ToDouble(sqlARCollHrgTo[0]);
        double sumFrom = iCharge2 - (iCollP2 - iRefund2 + iAppeal2);

        double iCharge3 = Convert.ToDouble(sqlCollACX[0]);
        double iCollP3 = Convert.ToDouble(sqlCollPX[0]);
        double iRefund3 = Convert.ToDouble(sqlIARefXX[0]);
        double iAppeal3 = Convert.ToDouble(sqlARCollHrgX[0]);
        double sumX = iCharge3 - (iCollP3 - iRefund3 + iAppeal3);

        i3 += 1;
        t9.Cells[i3, 0].Text = " ";
        i3 += 1;

        t9.Cells[i3, 0].Text = "Date Range Summary";
        t9.Cells[i3, 1].Text = sumCur.ToString("C");
        t9.Cells[i3, 2].Text = sumFrom.ToString("C");
        t9.Cells[i3, 3].Text = sumX.ToString("C");
      }

      // Collections breakdown
      if (showVoidBreakdown)
      {
        // This section runs only when the group arrays were queried. It opens with a bold heading
        // spanning two columns.
        i3 += 1;
        t9.Cells[i3, 0].Text = " ";
        i3 += 1;

        t9.Cells[i3, 0].Text = "Collections Breakdown by Group *";
        t9.Cells[i3, 0].SpanCols = 2;
        t9.Cells[i3, 0].Style.FontBold = true;

        // The loops above have already normalised these slots; the checks repeat that for the
        // values read here.
        if (sqlAcctColl[0].ToString().Equals(""))
          sqlAcctColl[0] = "0";
        if (sqlAcctCollFrom[0].ToString().Equals(""))
          sqlAcctCollFrom[0] = "0";
        if (sqlAcctCollX[0].ToString().Equals(""))
          sqlAcctCollX[0] = "0";

        if (sqlAcctColl[1].ToString().Equals(""))
          sqlAcctColl[1] = "0";
        if (sqlAcctCollFrom[1].ToString().Equals(""))
          sqlAcctCollFrom[1] = "0";
        if (sqlAcctCollX[1].ToString().Equals(""))
          sqlAcctCollX[1] = "0";

        if (sqlCallColl[0].ToString().Equals(""))
          sqlCallColl[0] = "0";
        if (sqlCallCollFrom[0].ToString().Equals(""))
          sqlCallCollFrom[0] = "0";
        if (sqlCallCollX[0].ToString().Equals(""))
          sqlCallCollX[0] = "0";
        if (sqlCallColl[1].ToString().Equals(""))
          sqlCallColl[1] = "0";
        if (sqlCallCollFrom[1].ToString().Equals(""))
          sqlCallCollFrom[1] = "0";
        if (sqlCallCollX[1].ToString().Equals(""))
          sqlCallCollX[1] = "0";

        // Other collections are whatever remains of all collections after the account-related and
        // call-related amounts. Example: 800 collected, 300 account-related and 400 call-related
        // leaves 100 other, which is 37.5%, 50% and 12.5%.
        double cPymtsAll = Convert.ToDouble(sqlCollP[0].ToString());
        double cPymtsAcct = Convert.ToDouble(sqlAcctColl[0].ToString()) + Convert.ToDouble(sqlCallColl[0].ToString());
        double cPymtsOther = cPymtsAll - cPymtsAcct;
        double cPymtsAcctAll = Convert.ToDouble(sqlAcctColl[0].ToString());
        double cPymtsCall = Convert.ToDouble(sqlCallColl[0].ToString());
        double pctAcct = 0;
        double pctCall = 0;
        double pctOther = 0;

        double cPymtsAll2 = Convert.ToDouble(sqlCollPTo[0].ToString());
        double cPymtsAcct2 = Convert.ToDouble(sqlAcctCollFrom[0].ToString()) + Convert.ToDouble(sqlCallCollFrom[0].ToString());
        double cPymtsOther2 = cPymtsAll2 - cPymtsAcct2;
        double cPymtsAcctAll2 = Convert.ToDouble(sqlAcctCollFrom[0].ToString());
        double cPymtsCall2 = Convert.ToDouble(sqlCallCollFrom[0].ToString());
        double pctAcct2 = 0;
        double pctCall2 = 0;
        double pctOther2 = 0;

        double cPymtsAll3 = Convert.ToDouble(sqlCollPX[0].ToString());
        double cPymtsAcct3 = Convert.ToDouble(sqlAcctCollX[0].ToString()) + Convert.ToDouble(sqlCallCollX[0].ToString());
        double cPymtsOther3 = cPymtsAll3 - cPymtsAcct3;
        double cPymtsAcctAll3 = Convert.ToDouble(sqlAcctCollX[0].ToString());
        double cPymtsCall3 = Convert.ToDouble(sqlCallCollX[0].ToString());
        double pctAcct3 = 0;
        double pctCall3 = 0;
        double pctOther3 = 0;

        // A period's percentages stay 0 when its total collected is zero or negative, which keeps
        // the divisions from running on zero.
        if (cPymtsAll > 0)
        {
          pctAcct = cPymtsAcctAll / cPymtsAll;
          pctCall = cPymtsCall / cPymtsAll;
          pctOther = cPymtsOther / cPymtsAll;
        }
        if (cPymtsAll2 > 0)
        {
          pctAcct2 = cPymtsAcctAll2 / cPymtsAll2;
          pctCall2 = cPymtsCall2 / cPymtsAll2;
          pctOther2 = cPymtsOther2 / cPymtsAll2;
        }
        if (cPymtsAll3 > 0)
        {
          pctAcct3 = cPymtsAcctAll3 / cPymtsAll3;
          pctCall3 = cPymtsCall3 / cPymtsAll3;
          pctOther3 = cPymtsOther3 / cPymtsAll3;
        }

        i3 += 1;
        // Each label carries the three periods' percentages in column order, while the matching
        // amounts fill the value columns.
        t9.Cells[i3, 0].Text = "Account-related Collections: (" + pctAcct.ToString("p") + ") (" + pctAcct2.ToString("p") + ") (" + pctAcct3.ToString("p") + ")";
        t9.Cells[i3, 1].Text = data.currency(cPymtsAcctAll.ToString());
        t9.Cells[i3, 2].Text = data.currency(cPymtsAcctAll2.ToString());
        t9.Cells[i3, 3].Text = data.currency(cPymtsAcctAll3.ToString());
        i3 += 1;

        t9.Cells[i3, 0].Text = "Alarm call-related Collections: (" + pctCall.ToString("p") + ") (" + pctCall2.ToString("p") + ") (" + pctCall3.ToString("p") + ")";
        t9.Cells[i3, 1].Text = data.currency(cPymtsCall.ToString());
        t9.Cells[i3, 2].Text = data.currency(cPymtsCall2.ToString());
        t9.Cells[i3, 3].Text = data.currency(cPymtsCall3.ToString());
        i3 += 1;

        t9.Cells[i3, 0].Text = "Other Collections: (" + pctOther.ToString("p") + ") (" + pctOther2.ToString("p") + ") (" + pctOther3.ToString("p") + ")";
        t9.Cells[i3, 1].Text = data.currency(cPymtsOther.ToString());
        t9.Cells[i3, 2].Text = data.currency(cPymtsOther2.ToString());
        t9.Cells[i3, 3].Text = data.currency(cPymtsOther3.ToString());

        // Detail of Other Collections
        double othrCollectD = 0;
        // The other-collections detail lists two groups of current-period payments and totals
        // them. The first is invoice payments whose action has no IncidentDate and a letter type
        // outside the account-status uses; the second is payments with InvoiceNo 0. dispSubtotal
        // records whether either group had rows, so the sub-total appears only then.
        bool dispSubtotal = false;

        // Grouped by LetterType, each row shows the letter type with its payment count in brackets
        // and the sum in the first value column.
        var sqlIAXD = "SELECT DISTINCT ALARM_ACTIONS.LetterType, SUM(ALARM_PAYMENTS.Amount) As tPaid, COUNT(*) As tCnt FROM ALARM_PAYMENTS, ALARM_ACTIONS WHERE " + sqlPymtJmp + " ALARM_ACTIONS.InvoiceNo = ALARM_PAYMENTS.InvoiceNo AND (ALARM_ACTIONS.IncidentDate Is Null) AND ALARM_PAYMENTS.ActionType IN ('Payment', 'Escrow Credit') AND (NOT ALARM_ACTIONS.LetterType IN (SELECT LetterType FROM LU2_ALARM_LETTERS WHERE LetterUse IN ('AR Status','AC Status'))) AND ALARM_PAYMENTS.created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + " GROUP By ALARM_ACTIONS.LetterType ORDER By ALARM_ACTIONS.LetterType";

        rsx = data.myDataReader(sqlIAXD);

        if (rsx.HasRows)
        {
          dispSubtotal = true;
          i3 += 1;
          t9.Cells[i3, 0].Text = "Detail of Other Collections";
          t9.Cells[i3, 0].SpanCols = 3;
          t9.Cells[i3, 0].Style.Font = fontBodyBold;

          while (rsx.Read())
          {
            i3 += 1;
            t9.Cells[i3, 0].Text = "   " + rsx["LetterType"].ToString() + " (" + rsx["tCnt"].ToString() + ")";
            t9.Cells[i3, 1].Text = data.currency(rsx["tPaid"].ToString());
            // The running total adds each row's tPaid, so the sub-total equals the sum of the
            // listed rows.
            othrCollectD += Convert.ToDouble(rsx["tPaid"].ToString());
          }
          i3 += 1;
          t9.Cells[i3, 0].Text = " ";
        }
        rsx.Close();

        // Payments not tied to an invoice are recognised by InvoiceNo = 0 and grouped by
        // ActionType. They add to the same running total as the letter-type rows.
        var sqlIAXH = "SELECT ActionType, SUM(Amount) As tPaid, COUNT(*) As tCnt FROM ALARM_PAYMENTS WHERE " + sqlPymtJmp + " ActionType IN ('Payment', 'Escrow Credit') AND InvoiceNo = 0 AND created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + " GROUP By ActionType ORDER By ActionType";
        rsx = data.myDataReader(sqlIAXH);

        if (rsx.HasRows)
        {
          dispSubtotal = true;
          i3 += 1;
          t9.Cells[i3, 0].Text = "   Other Payment, Escrow Credits not related to specific Invoices";
          t9.Cells[i3, 0].SpanCols = 3;
          t9.Cells[i3, 0].Style.Font = fontBodyBold;
          while (rsx.Read())
          {
            i3 += 1;
            t9.Cells[i3, 0].Text = "      " + rsx["ActionType"].ToString() + " (" + rsx["tCnt"].ToString() + ")";
            t9.Cells[i3, 1].Text = data.currency(rsx["tPaid"].ToString());
            othrCollectD += Convert.ToDouble(rsx["tPaid"].ToString());
          }
          i3 += 1;
          t9.Cells[i3, 0].Text = " ";
        }
        rsx.Close();

        if (dispSubtotal)
        {
          // The sub-total overwrites the blank spacer row left by the last group that had rows,
          // and a fresh blank row follows it.
          t9.Cells[i3, 0].Text = " Sub-total";
          t9.Cells[i3, 1].Text = othrCollectD.ToString("C");
          t9.Cells[i3, 1].Style.Font = fontBodyBold;
          i3 += 1;
          t9.Cells[i3, 0].Text = "   ";
        }
        else
        {
          i3 += 1;
          t9.Cells[i3, 0].Text = " ";
        }

        // Detail of Payment and Escrow Credit Actions by Alarm Company
        double othrCollectC = 0;
        // Company payments are LicType 'AC' actions tied to a license through RelatedAlarmNo,
        // filtered with the license table's agency fragment and grouped by LetterType. They have
        // their own sub-total, kept apart from othrCollectD.
        var sqlIAXL = "SELECT DISTINCT ALARM_ACTIONS.LetterType, SUM(ALARM_PAYMENTS.Amount) As tPaid, COUNT(*) As tCnt FROM ALARM_PAYMENTS, ALARM_ACTIONS, ALARM_LICENSES WHERE " + sqlARJmp + " ALARM_ACTIONS.LicType = 'AC' AND ALARM_ACTIONS.RelatedAlarmNo = ALARM_LICENSES.AlarmNo AND ALARM_ACTIONS.InvoiceNo = ALARM_PAYMENTS.InvoiceNo AND (ALARM_ACTIONS.IncidentDate Is Null) AND ALARM_PAYMENTS.ActionType IN ('Payment', 'Escrow Credit') AND ALARM_PAYMENTS.created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + " GROUP By ALARM_ACTIONS.LetterType ORDER By ALARM_ACTIONS.LetterType";

        rsx = data.myDataReader(sqlIAXL);

        if (rsx.HasRows)
        {
          i3 += 1;
          // The heading prints the raw mAgency value, which reads "<ALL>" when no agency filter is
          // set.
          t9.Cells[i3, 0].Text = "Payment/Escrow Credit Actions by Alarm Co for Accounts in Agency: " + mAgency;
          t9.Cells[i3, 0].SpanCols = 3;
          t9.Cells[i3, 0].Style.Font = fontBodyBold;

          while (rsx.Read())
          {
            i3 += 1;
            t9.Cells[i3, 0].Text = "   " + rsx["LetterType"].ToString() + " (" + rsx["tCnt"].ToString() + ")";
            t9.Cells[i3, 1].Text = data.currency(rsx["tPaid"].ToString());
            othrCollectC += Convert.ToDouble(rsx["tPaid"].ToString());
          }
          i3 += 1;
          t9.Cells[i3, 0].Text = " Sub-total";
          t9.Cells[i3, 1].Text = othrCollectC.ToString("C");
          t9.Cells[i3, 1].Style.Font = fontBodyBold;
          i3 += 1;
          t9.Cells[i3, 0].Text = " ";
        }
        rsx.Close();

        i3 += 1;
        // These footnotes span all four columns and restate the group definitions used by the
        // queries above.
        t9.Cells[i3, 0].Text = "* All Collections limited to 'Payment' and 'Escrow Credit'";
        t9.Cells[i3, 0].Style.Font = fontFooter;
        t9.Cells[i3, 0].SpanCols = 4;

        i3 += 1;
        t9.Cells[i3, 0].Text = "   Account-related: Payments for Invoices where letterUse = 'AR Status' or 'AC Status";
        t9.Cells[i3, 0].Style.Font = fontFooter;
        t9.Cells[i3, 0].SpanCols = 4;

        i3 += 1;
        t9.Cells[i3, 0].Text = "   Alarm call-related: Payments for Invoices where IncidentDate is valid";
        t9.Cells[i3, 0].Style.Font = fontFooter;
        t9.Cells[i3, 0].SpanCols = 4;

        i3 += 1;
        t9.Cells[i3, 0].Text = "   Other-related: All other Payments";
        t9.Cells[i3, 0].Style.Font = fontFooter;
        t9.Cells[i3, 0].SpanCols = 4;
      }

      // t9 is added to the body only after all of its rows are filled.
      Report.Body.Children.Add(t9);
      t10.Style.Font = fontBody;
      t10.Cols[0].Style.Font = fontBodyBold;
      t10.Cols[0].Width = new C1.C1Preview.Unit(1500, C1.C1Preview.UnitTypeEnum.Twip);
      t10.Cells[0, 0].Text = "From:";
      t10.Cells[0, 1].Text = dtFrom;
      t10.Cells[1, 0].Text = "Thru:";
      t10.Cells[1, 1].Text = dtThru;
      t10.Cells[2, 0].Text = "Agency";
      t10.Cells[2, 1].Text = data.getAgencyFullName(mAgency);

      // ia derives the current period's invoice figures from the billing array. [4] = charge −
      // adjudication, [5] = payment − refund, and [6] = [4] − [5]. Example: charge 1000, paid 600,
      // refunded 50, adjudicated 100 gives 900, 550 and 350 outstanding.
      double[] ia = new double[7];
      ia[0] = Convert.ToDouble(sqlCollAC[0].ToString());
      ia[1] = Convert.ToDouble(sqlCollAC[1].ToString());
      ia[2] = Convert.ToDouble(sqlCollAC[2].ToString());
      ia[3] = Convert.ToDouble(sqlCollAC[3].ToString());
      ia[4] = ia[0] - ia[3];
      ia[5] = ia[1] - ia[2];
      ia[6] = ia[4] - ia[5];

      // ib repeats the same derivation for the previous range, and ic below does it for the
      // to-date figures.
      double[] ib = new double[7];
      ib[0] = Convert.ToDouble(sqlCollACTo[0].ToString());
      ib[1] = Convert.ToDouble(sqlCollACTo[1].ToString());
      ib[2] = Convert.ToDouble(sqlCollACTo[2].ToString());
      ib[3] = Convert.ToDouble(sqlCollACTo[3].ToString());
      ib[4] = ib[0] - ib[3];
      ib[5] = ib[1] - ib[2];
      ib[6] = ib[4] - ib[5];

      double[] ic = new double[7];
      ic[0] = Convert.ToDouble(sqlCollACX[0].ToString());
      ic[1] = Convert.ToDouble(sqlCollACX[1].ToString());
      ic[2] = Convert.ToDouble(sqlCollACX[2].ToString());
      ic[3] = Convert.ToDouble(sqlCollACX[3].ToString());
      ic[4] = ic[0] - ic[3];
      ic[5] = ic[1] - ic[2];
      ic[6] = ic[4] - ic[5];

      int i2 = 0;
      // The invoice page starts on a fresh page: NewPage is called, and t10 is also marked to
      // break before itself.
      Report.NewPage();
      t10.BreakBefore = C1.C1Preview.BreakEnum.Page;
      Report.Body.Children.Add(t10);
      Report.Body.Children.Add(new C1.C1Preview.RenderText("\r\n"));
      t11.Style.Font = fontBody;
      // t11 has a 6500-twip label column and two 2000-twip value columns. Item amounts go in
      // column 1, derived net figures in column 2, and underscore rows draw the subtraction lines.
      t11.Cols[0].Width = new C1.C1Preview.Unit(6500, C1.C1Preview.UnitTypeEnum.Twip);
      t11.Cols[1].Width = new C1.C1Preview.Unit(2000, C1.C1Preview.UnitTypeEnum.Twip);
      t11.Cols[2].Width = new C1.C1Preview.Unit(2000, C1.C1Preview.UnitTypeEnum.Twip);
      t11.Cols[0].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Left;
      t11.Cols[1].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Right;
      t11.Cols[2].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Right;
      // Each of the three sections opens with a centred grey heading and then repeats the same
      // sequence of rows, fed from ia, ib or ic.
      t11.Cells[i2, 0].Text = "Current Period: " + dtFrom + " - " + dtThru;
      t11.Cells[i2, 0].SpanCols = 4;
      t11.Cells[i2, 0].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Center;
      t11.Cells[i2, 0].Style.BackColor = Color.LightGray;
      i2 += 1;
      t11.Cells[i2, 0].Text = " ";

      i2 += 1;
      t11.Cells[i2, 0].Text = "Total fees charged for date range of invoices involved";
      t11.Cells[i2, 1].Text = data.currency(ia[0].ToString());
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Cells[i2, 0].Text = "Successful appeals to date of invoices charged";
      t11.Cells[i2, 1].Text = data.currency(ia[3].ToString());
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Cells[i2, 0].Text = " ";
      t11.Cells[i2, 1].Text = "_____________";
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Rows[i2].Style.Font = fontBodyBold;
      t11.Cells[i2, 0].Text = "Net fees charged for date range of invoices involved";
      t11.Cells[i2, 1].Text = " ";
      t11.Cells[i2, 2].Text = data.currency(ia[4].ToString());
      i2 += 1;

      t11.Cells[i2, 0].Text = "Total Payments received to date for date range of invoices charged";
      t11.Cells[i2, 1].Text = data.currency(ia[1].ToString());
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Cells[i2, 0].Text = "Total Hearing Adjustment to date for date range of invoices charged";
      t11.Cells[i2, 1].Text = data.currency(ia[2].ToString());
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Cells[i2, 0].Text = " ";
      t11.Cells[i2, 1].Text = "_____________";
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Rows[i2].Style.Font = fontBodyBold;
      t11.Cells[i2, 0].Text = "Net payments for date range of invoices charged";
      t11.Cells[i2, 1].Text = " ";
      t11.Cells[i2, 2].Text = data.currency(ia[5].ToString());
      i2 += 1;

      t11.Cells[i2, 0].Text = " ";
      t11.Cells[i2, 1].Text = " ";
      t11.Cells[i2, 2].Text = "_____________";
      i2 += 1;

      t11.Rows[i2].Style.Font = fontBodyBold;
      t11.Cells[i2, 0].Text = "Outstanding invoices to date for date range charged";
      t11.Cells[i2, 1].Text = " ";
      t11.Cells[i2, 2].Text = data.currency(ia[6].ToString());
      i2 += 1;

      t11.Cells[i2, 0].Text = " ";
      t11.Cells[i2, 1].Text = " ";
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Cells[i2, 0].Text = "Collections rate to date for date range of invoices charged";
      t11.Cells[i2, 1].Text = " ";

      // The collection rate is net payments divided by net fees; for example, 550 / 900 shows as
      // 61.11%. When either value is exactly 0.0, the text 0.00% is written directly, which keeps
      // a zero divisor out of the division.
      if (ia[5].Equals(0.0) || ia[4].Equals(0.0))
      {
        t11.Cells[i2, 2].Text = "0.00%";
      }
      else
      {
        double cc = ia[5] / ia[4];
        t11.Cells[i2, 2].Text = Convert.ToString(cc.ToString("p"));
      }

      i2 += 1;
      t11.Cells[i2, 0].Text = " ";

      i2 += 1;
      t11.Cells[i2, 0].Text = " ";

      i2 += 1;
      // The previous-period section prints pFrom and pThru in its heading, so the heading shows
      // the shifted range the ib figures came from.
      t11.Cells[i2, 0].Text = "Previous Period: " + pFrom + "- " + pThru;
      t11.Cells[i2, 0].SpanCols = 4;
      t11.Cells[i2, 0].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Center;
      t11.Cells[i2, 0].Style.BackColor = Color.LightGray;
      i2 += 1;

      t11.Cells[i2, 0].Text = " ";
      i2 += 1;

      t11.Cells[i2, 0].Text = "Total fees charged for date range of invoices involved";
      t11.Cells[i2, 1].Text = data.currency(ib[0].ToString());
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Cells[i2, 0].Text = "Successful appeals to date of invoices charged";
      t11.Cells[i2, 1].Text = data.currency(ib[3].ToString());
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Cells[i2, 0].Text = " ";
      t11.Cells[i2, 1].Text = "_____________";
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Rows[i2].Style.Font = fontBodyBold;
      t11.Cells[i2, 0].Text = "Net fees charged for date range of invoices involved";
      t11.Cells[i2, 1].Text = " ";
      t11.Cells[i2, 2].Text = data.currency(ib[4].ToString());
      i2 += 1;

      t11.Cells[i2, 0].Text = "Total Payments received to date for date range of invoices charged";
      t11.Cells[i2, 1].Text = data.currency(ib[1].ToString());
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Cells[i2, 0].Text = "Total Refunds given to date for date range of invoices charged";
      t11.Cells[i2, 1].Text = data.currency(ib[2].ToString());
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Cells[i2, 0].Text = " ";
      t11.Cells[i2, 1].Text = "_____________";
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Rows[i2].Style.Font = fontBodyBold;
      t11.Cells[i2, 0].Text = "Net payments for date range of invoices charged";
      t11.Cells[i2, 1].Text = " ";
      t11.Cells[i2, 2].Text = data.currency(ib[5].ToString());
      i2 += 1;

      t11.Cells[i2, 0].Text = " ";
      t11.Cells[i2, 1].Text = " ";
      t11.Cells[i2, 2].Text = "_____________";
      i2 += 1;

      t11.Rows[i2].Style.Font = fontBodyBold;
      t11.Cells[i2, 0].Text = "Outstanding invoices to date for date range charged";
      t11.Cells[i2, 1].Text = " ";
      t11.Cells[i2, 2].Text = data.currency(ib[6].ToString());
      i2 += 1;

      t11.Cells[i2, 0].Text = " ";
      t11.Cells[i2, 1].Text = " ";
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Cells[i2, 0].Text = "Collections rate to date for date range of invoices charged";
      t11.Cells[i2, 1].Text = " ";

      // This is the same guard and rate formula, applied to the previous period's values.
      if (ib[5].Equals(0.0) || ib[4].Equals(0.0))
      {
        t11.Cells[i2, 2].Text = "0.00%";
      }
      else
      {
        double gg = ib[5] / ib[4];
        t11.Cells[i2, 2].Text = Convert.ToString(gg.ToString("p"));
      }

      i2 += 1;
      t11.Cells[i2, 0].Text = " ";

      i2 += 1;
      t11.Cells[i2, 0].Text = " ";

      i2 += 1;
      // The to-date section uses ic, which has no date condition, so it covers every charged
      // action for the agency.
      t11.Cells[i2, 0].Text = "Totals to Date";
      t11.Cells[i2, 0].SpanCols = 4;
      t11.Cells[i2, 0].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Center;
      t11.Cells[i2, 0].Style.BackColor = Color.LightGray;
      i2 += 1;

      t11.Cells[i2, 0].Text = " ";
      i2 += 1;

      t11.Cells[i2, 0].Text = "Total fees charged for date range of invoices involved";
      t11.Cells[i2, 1].Text = data.currency(ic[0].ToString());
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Cells[i2, 0].Text = "Successful appeals to date of invoices charged";
      t11.Cells[i2, 1].Text = data.currency(ic[3].ToString());
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Cells[i2, 0].Text = " ";
      t11.Cells[i2, 1].Text = "_____________";
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Rows[i2].Style.Font = fontBodyBold;
      t11.Cells[i2, 0].Text = "Net fees charged for date range of invoices involved";
      t11.Cells[i2, 1].Text = " ";
      t11.Cells[i2, 2].Text = data.currency(ic[4].ToString());
      i2 += 1;

      t11.Cells[i2, 0].Text = "Total Payments received to date for date range of invoices charged";
      t11.Cells[i2, 1].Text = data.currency(ic[1].ToString());
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Cells[i2, 0].Text = "Total Refunds given to date for date range of invoices charged";
      t11.Cells[i2, 1].Text = data.currency(ic[2].ToString());
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Cells[i2, 0].Text = " ";
      t11.Cells[i2, 1].Text = "_____________";
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Rows[i2].Style.Font = fontBodyBold;
      t11.Cells[i2, 0].Text = "Net payments for date range of invoices charged";
      t11.Cells[i2, 1].Text = " ";
      t11.Cells[i2, 2].Text = data.currency(ic[5].ToString());
      i2 += 1;

      t11.Cells[i2, 0].Text = " ";
      t11.Cells[i2, 1].Text = " ";
      t11.Cells[i2, 2].Text = "_____________";
      i2 += 1;

      t11.Rows[i2].Style.Font = fontBodyBold;
      t11.Cells[i2, 0].Text = "Outstanding invoices to date for date range charged";
      t11.Cells[i2, 1].Text = " ";
      t11.Cells[i2, 2].Text = data.currency(ic[6].ToString());
      i2 += 1;

      t11.Cells[i2, 0].Text = " ";
      t11.Cells[i2, 1].Text = " ";
      t11.Cells[i2, 2].Text = " ";
      i2 += 1;

      t11.Cells[i2, 0].Text = "Collections rate to date for date range of invoices charged";
      t11.Cells[i2, 1].Text = " ";

      // This is the same guard and rate formula, applied to the to-date values.
      if (ic[5].Equals(0.0) || ic[4].Equals(0.0))
      {
        t11.Cells[i2, 2].Text = "0.00%";
      }
      else
      {
        double cc = ic[5] / ic[4];
        t11.Cells[i2, 2].Text = Convert.ToString(cc.ToString("p"));
      }

      // The order of these calls matters. The last table is added, EndDoc closes the document
      // opened by StartDoc, Generate lays it out, and Export writes it to mPDFPath.
      Report.Body.Children.Add(t11);
      Report.EndDoc();
      Report.Generate();
      Report.Export(mPDFPath);

      // The caller receives the path it passed in, after the export call has returned.
      return mPDFPath;
    }

    catch (Exception)
    {
      // Any reader still assigned is closed before the exception is rethrown with throw;, which
      // keeps the original stack trace. rsx is reused for three queries, so only its latest reader
      // is closed here.
      if (rsx != null) { rsx.Close(); }
      if (drEntryTypes != null) { drEntryTypes.Close(); }
      if (rs != null) { rs.Close(); }
      throw;
    }
  }

}
