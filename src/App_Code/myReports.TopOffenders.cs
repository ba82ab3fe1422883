/*
 * Builds a "Top Offenders" PDF that lists alarm accounts whose action count in a date range meets
 * a minimum, using the C1 Preview document model. A grouped SQL query produces one row per
 * account, and the loop reads those rows in count-descending order. For each row it runs lookup
 * queries for the name, address, phones, responsible party and incident list, then adds the
 * results as cells of a single body table. The report fields (Report, the fonts and the tables)
 * live on the partial class and are set up here in a fixed order: InitializeComponent, StartDoc,
 * layout, body content, EndDoc, Generate and Export. The method returns the PDF path, or an empty
 * string when no account qualifies.
 */
using C1.C1Preview;
using System;
using System.Data.OleDb;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

public partial class myReports
{
    /// <summary>
    /// Dates, agency, location type and the minimum count are spliced into SQL text, so each one is
    /// either escaped or converted first; bDetails adds the per-account detail rows under each
    /// summary row.
    /// </summary>
    public string topOffenders(string mAgency1, string dtFrom, string dtThru, string mPDFFile, string mConnection, string mMinimum, string mSearchType, string mACLimit, string mLocationType, bool bDetails)
    {
        // Both readers are declared outside the try block so the catch handler can close whichever
        // one is still open before rethrowing.
        OleDbDataReader rdr = null;
        OleDbDataReader r1 = null;
        try
        {
            string sLocationType = "";
            string sAgency = "";
            string sActionAgency = "";
            string sqlStmt = "";
            // Actions flagged IgnoreAlarm are left out of the grouped counts and also of the
            // detail incident query, which reuses this fragment.
            string sqlIgnore = " AND ALARM_ACTIONS.IgnoreAlarm = 0 ";
            mLocationType = mLocationType.Trim();
            // Doubling single quotes keeps the date text inside its quoted SQL literal; a null
            // date becomes an empty literal.
            string sFrom = (dtFrom ?? "").Replace("'", "''");
            string sThru = (dtThru ?? "").Replace("'", "''");
            // The round trip through Int32 puts only digits into the HAVING clause; text that is
            // not a number throws FormatException, while null converts to 0 and so admits every
            // group.
            string sMinimum = System.Convert.ToInt32(mMinimum).ToString();
            // "ALL" or a blank value means no location filter.
            if (!mLocationType.Equals("ALL") && !mLocationType.Equals(""))
            {
                sLocationType = " AND ALARM_LICENSES.LocationType = '" + mLocationType.Replace("'", "''") + "' ";
            }
            // "<ALL>" skips the agency filter; otherwise the agency is matched on both tables, and
            // the actions-table form is kept for the detail query later.
            if (!mAgency1.Equals("<ALL>"))
            {
                sAgency = " AND ALARM_LICENSES.Agency = '" + mAgency1.Replace("'", "''") + "' ";
                sActionAgency = " AND ALARM_ACTIONS.Agency = '" + mAgency1.Replace("'", "''") + "' ";
            }
            // The two statements differ only in that a non-empty mACLimit is inserted verbatim as
            // one more AND condition.
            if (mACLimit.Equals(""))
            {
                // Grouping is by AlarmNo, LicType and Agency, so one AlarmNo can yield several
                // rows, and each of them counts as an account in the totals; tOwed sums Charge
                // minus (Payment minus Refund plus Adjudication), e.g. 100 - ((40 - 0) + 10) = 50.
                sqlStmt = "SELECT ALARM_ACTIONS.AlarmNo, ALARM_ACTIONS.LicType, ALARM_LICENSES.Agency, Count(ALARM_ACTIONS.CaseNo) As tCnt, SUM(ALARM_ACTIONS.charge) as TCharged, SUM(Charge - ((Payment - Refund) + Adjudication)) As tOwed FROM ALARM_ACTIONS, ALARM_LICENSES WHERE ALARM_ACTIONS.AlarmNo = ALARM_LICENSES.AlarmNo " + sAgency + sLocationType + sqlIgnore + " AND ALARM_ACTIONS.incidentDate BETWEEN '" + sFrom + "' AND '" + sThru + "' GROUP by ALARM_ACTIONS.alarmNo, ALARM_ACTIONS.LicType, ALARM_LICENSES.Agency HAVING Count(ALARM_ACTIONS.CaseNo) >= " + sMinimum + " ORDER BY Count(ALARM_ACTIONS.CaseNo) DESC";
            }
            else
            {
                sqlStmt = "SELECT ALARM_ACTIONS.AlarmNo, ALARM_ACTIONS.LicType, ALARM_LICENSES.Agency, Count(ALARM_ACTIONS.CaseNo) As tCnt, SUM(ALARM_ACTIONS.charge) as TCharged, SUM(Charge - ((Payment - Refund) + Adjudication)) As tOwed FROM ALARM_ACTIONS, ALARM_LICENSES WHERE ALARM_ACTIONS.AlarmNo = ALARM_LICENSES.AlarmNo " + sAgency + sLocationType + sqlIgnore + " AND " + mACLimit + " AND ALARM_ACTIONS.incidentDate BETWEEN '" + sFrom + "' AND '" + sThru + "' GROUP by ALARM_ACTIONS.alarmNo, ALARM_ACTIONS.LicType, ALARM_LICENSES.Agency HAVING Count(ALARM_ACTIONS.CaseNo) >= " + sMinimum + " ORDER BY Count(ALARM_ACTIONS.CaseNo) DESC";
            }
            myDataAccess data = new myDataAccess(mConnection);
            rdr = data.myDataReader(sqlStmt);
            // With no qualifying rows the report is never built and no PDF is written; callers get
            // "" instead of a path.
            if (!rdr.HasRows)
            {
                rdr.Close();
                return "";
            }
            InitializeComponent();
            // Empty colors and no underline make the account-number links look like plain text in
            // both normal and visited states.
            C1HyperlinkTextAttrs attrs = new C1HyperlinkTextAttrs(Color.Empty, Color.Empty, false);
            fontHdr = new Font(mFontName, 12, FontStyle.Bold);
            fontBody = new Font(mFontName, 9, FontStyle.Regular);
            fontBodyBold = new Font(mFontName, 9, FontStyle.Bold);
            fontFooter = new Font(mFontName, 8, FontStyle.Regular);
            Report.AllowNonReflowableDocs = true;
            Report.StartDoc();
            Report.Style.HyperlinkAttrs = attrs;
            Report.Style.VisitedHyperlinkAttrs = Report.Style.HyperlinkAttrs;
            // 720 twips is half an inch (1440 twips per inch) on every margin.
            Report.PageLayout.PageSettings.RightMargin = new Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.LeftMargin = new Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.TopMargin = new Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.BottomMargin = new Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageHeader = new RenderText("Top Offenders", AlignHorzEnum.Center);
            Report.PageLayout.PageHeader.Style.Font = fontHdr;
            // The footer timestamp is taken once, when the report is built, and the right-hand
            // "[PageNo]" tag is filled in per page by the preview engine.
            Report.PageLayout.PageFooter = new RenderText(DateTime.Now.ToString(), AlignHorzEnum.Left);
            Report.PageLayout.PageFooter.Children.Add(new RenderText("[PageNo]", AlignHorzEnum.Right));
            Report.PageLayout.PageFooter.Style.Font = fontFooter;
            rtHdr = new RenderTable(Report);
            rtTop = new RenderTable(Report);
            rtBdy = new RenderTable(Report);
            rtFtr = new RenderTable(Report);
            rtTop.Style.Font = fontBody;
            rtTop.Cols[0].Style.Font = fontBodyBold;
            rtTop.Cols[0].Width = new Unit(1500, UnitTypeEnum.Twip);
            rtTop.Cols[1].Width = new Unit(5000, UnitTypeEnum.Twip);
            rtTop.Cols[2].Width = new Unit(2000, UnitTypeEnum.Twip);
            rtTop.Cols[3].Width = new Unit(2000, UnitTypeEnum.Twip);
            // Criteria block: bold labels in column 0 and the values as passed in, with the agency
            // code shown by its full name.
            rtTop.Cells[0, 0].Text = "From:";
            rtTop.Cells[0, 1].Text = dtFrom;
            rtTop.Cells[1, 0].Text = "Thru:";
            rtTop.Cells[1, 1].Text = dtThru;
            rtTop.Cells[2, 0].Text = "Agency";
            rtTop.Cells[2, 1].Text = data.getAgencyFullName(mAgency1);
            rtTop.Cells[3, 0].Text = "Location";
            rtTop.Cells[3, 1].Text = mLocationType;
            Report.Body.Children.Add(rtTop);
            Report.Body.Children.Add(new RenderText("\r\n"));
            rtBdy.Cols[0].Width = new Unit(1500, UnitTypeEnum.Twip);
            rtBdy.Cols[1].Width = new Unit(4500, UnitTypeEnum.Twip);
            rtBdy.Cols[2].Width = new Unit(1500, UnitTypeEnum.Twip);
            rtBdy.Cols[3].Width = new Unit(1500, UnitTypeEnum.Twip);
            rtBdy.Cols[4].Width = new Unit(1500, UnitTypeEnum.Twip);
            rtBdy.Cols[0].Style.TextAlignHorz = AlignHorzEnum.Left;
            rtBdy.Cols[1].Style.TextAlignHorz = AlignHorzEnum.Left;
            rtBdy.Cols[2].Style.TextAlignHorz = AlignHorzEnum.Right;
            rtBdy.Cols[3].Style.TextAlignHorz = AlignHorzEnum.Right;
            rtBdy.Cols[4].Style.TextAlignHorz = AlignHorzEnum.Right;
            // Inserting a row at index 0 and marking it as a page-header group makes the column
            // headings repeat at the top of every page.
            rtBdy.Rows.Insert(0, 1);
            rtBdy.RowGroups[0, 1].PageHeader = true;
            rtBdy.Rows[0].Style.Font = fontBodyBold;
            // "\n\r" splits each heading across two lines.
            rtBdy.Cells[0, 0].RenderObject = new RenderText("Account\n\rNumber");
            rtBdy.Cells[0, 1].RenderObject = new RenderText("Account Name");
            rtBdy.Cells[0, 2].RenderObject = new RenderText("Alarm\n\rCount");
            rtBdy.Cells[0, 3].RenderObject = new RenderText("Amount\n\rCharged");
            rtBdy.Cells[0, 4].RenderObject = new RenderText("Total\n\rOwed");
            rtBdy.Rows[0].Style.BackColor = Color.LightGray;
            // Body data starts at row 1 because row 0 holds the headings; row advances once per
            // summary row and once per detail row.
            int row = 1;
            string sAcntName = "";
            int iAccounts = 0;
            int iAlarms = 0;
            double dTAmt = 0;
            double dTOwed = 0;
            while (rdr.Read())
            {
                // Running totals come from the grouped values, so the final Alarm Count total is
                // the sum of tCnt across all listed groups.
                iAccounts++;
                iAlarms += System.Convert.ToInt32(rdr["tCnt"].ToString());
                dTAmt += System.Convert.ToDouble(rdr["tCharged"].ToString());
                dTOwed += System.Convert.ToDouble(rdr["tOwed"].ToString());
                string cAddress = "";
                string cPhones = "";
                string sAlarmNo = rdr["AlarmNo"].ToString();
                // Name and contact details come from a separate lookup per account; if no license
                // row matches, the name cell stays empty.
                r1 = data.myDataReader("SELECT LastName, FirstName, StrNum, FullStreet, Suite, City, State, Zip, PhoneCaptions, Phone1, Phone2 FROM ALARM_LICENSES WHERE AlarmNo = '" + sAlarmNo.Replace("'", "''") + "'");
                if (r1.Read())
                {
                    // The name is shown as "Last, First", or just "Last" when there is no first
                    // name.
                    if (r1["FirstName"].ToString().Equals(string.Empty))
                    {
                        sAcntName = r1["LastName"].ToString();
                    }
                    else
                    {
                        sAcntName = r1["LastName"].ToString() + ", " + r1["FirstName"].ToString();
                    }
                    if (bDetails)
                    {
                        cAddress = r1["StrNum"].ToString() + " " + r1["FullStreet"].ToString() + (r1["Suite"].ToString().Equals("") ? "" : " #" + r1["Suite"].ToString());
                        cAddress = cAddress + "\r\n" + r1["City"].ToString() + ", " + r1["State"].ToString() + " " + r1["Zip"].ToString();
                        string sCaptions = r1["PhoneCaptions"].ToString().Trim() ;
                        // Padding guarantees at least six characters for the two 3-character
                        // captions: an empty caption gives "Ph " and "Ph ", and "Cel" becomes
                        // "CelPh Ph Ph", which gives "Cel" and "Ph ".
                        if (sCaptions.Length <= 5) { sCaptions += "Ph Ph Ph"; }
                        cPhones = sCaptions.Substring(0, 3) + ": " + r1["Phone1"].ToString().Trim();
                        cPhones = cPhones + "\r\n" + sCaptions.Substring(3, 3) + ": " + r1["Phone2"].ToString().Trim();
                    }
                }
                else
                {
                    sAcntName = "";
                }
                // The reader is closed and cleared before the next lookup reuses the variable, so
                // the catch handler does not close it again.
                r1.Close();
                r1 = null;
                sAcntName = sAcntName.Trim();
                RenderText rtt1 = new RenderText(rdr["AlarmNo"].ToString());
                // A user link target carries no navigation of its own; the "AR~" plus AlarmNo
                // payload is stored on the link for the hosting viewer to interpret when it is
                // clicked.
                C1LinkTarget t1 = new C1LinkTargetUser();
                rtt1.Hyperlink = new C1Hyperlink(t1);
                rtt1.Hyperlink.UserData = "AR~" + rdr["AlarmNo"].ToString();
                rtBdy.Cells[row, 0].RenderObject = rtt1;
                rtBdy.Cells[row, 1].Text = sAcntName;
                rtBdy.Cells[row, 2].Text = rdr["tCnt"].ToString();
                // Per-row money goes through data.currency, while the totals row uses the "C"
                // format string.
                rtBdy.Cells[row, 3].Text = data.currency(rdr["tCharged"].ToString());
                rtBdy.Cells[row, 4].Text = data.currency(rdr["tOwed"].ToString());
                row++;
                // The detail row puts the two-line address under Account Name and the two phone
                // lines in columns 3–4, left-aligned despite the column's right alignment.
                if (bDetails)
                {
                    rtBdy.Cells[row, 1].Text = cAddress;
                    rtBdy.Cells[row, 3].Text = cPhones;
                    rtBdy.Cells[row, 3].SpanCols = 2;
                    rtBdy.Cells[row, 3].Style.TextAlignHorz = AlignHorzEnum.Left ;
                    row++;
                }
                // The RP row is always added in detail mode; when no Responsible Party record
                // exists it shows only the label with empty cells.
                if (bDetails)
                {
                    string cRPName = "";
                    string cRPPhones = "";
                    r1 = data.myDataReader("SELECT LastName, FirstName, StrNum, FullStreet, Suite, City, State, Zip, PhoneCaptions, Phone1, Phone2 FROM ALARM_RELATED_NAMES WHERE PersonType = 'Responsible Party' AND LicType = 'AR' AND AlarmNo = '" + sAlarmNo.Replace("'", "''") + "'");
                    if (r1.Read())
                    {
                        if (r1["FirstName"].ToString().Equals(string.Empty))
                        {
                            cRPName = r1["LastName"].ToString();
                        }
                        else
                        {
                            cRPName = r1["LastName"].ToString() + ", " + r1["FirstName"].ToString();
                        }
                        cRPName = cRPName + "\r\n" + r1["StrNum"].ToString() + " " + r1["FullStreet"].ToString() + (r1["Suite"].ToString().Equals("") ? "" : " #" + r1["Suite"].ToString());
                        cRPName = cRPName + "\r\n" + r1["City"].ToString() + ", " + r1["State"].ToString() + " " + r1["Zip"].ToString();
                        string sCaptions = r1["PhoneCaptions"].ToString() ;
                        // Here the captions are not trimmed, and anything shorter than six
                        // characters gets "Ph Ph Ph " appended, so both 3-character slices stay in
                        // range.
                        if (sCaptions.Length < 6) { sCaptions += "Ph Ph Ph "; }
                        cRPPhones = sCaptions.Substring(0, 3) + ": " + r1["Phone1"].ToString().Trim();
                        cRPPhones = cRPPhones + "\r\n" + sCaptions.Substring(3, 3) + ": " + r1["Phone2"].ToString().Trim();
                    }
                    r1.Close();
                    rtBdy.Cells[row, 0].Text = "    RP";
                    rtBdy.Cells[row, 1].Text = cRPName;
                    rtBdy.Cells[row, 3].Text = cRPPhones;
                    rtBdy.Cells[row, 3].SpanCols = 2;
                    rtBdy.Cells[row, 3].Style.TextAlignHorz = AlignHorzEnum.Left;
                    row++;
                }
                if (bDetails)
                {
                    // Unlike the main query, the dates are formatted through data.searchDate, and
                    // the action-side agency filter and the ignore filter are reapplied so the
                    // listed cases match the counted ones.
                    r1 = data.myDataReader("SELECT CaseNo, IncidentDate, IgnoreAlarm, AlarmCount FROM ALARM_ACTIONS WHERE AlarmNo = '" + sAlarmNo.Replace("'", "''") + "' AND incidentDate BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + sActionAgency + sqlIgnore + " ORDER by IncidentDate");
                    if (r1.HasRows)
                    {
                        // The incident list is a nested table placed in one body cell spanning
                        // columns 1–4; it is added only when the query returns rows.
                        RenderTable rTable1 = new RenderTable();
                        rTable1.Cols[0].Width = new Unit(1400, UnitTypeEnum.Twip);
                        rTable1.Cols[1].Width = new Unit(2300, UnitTypeEnum.Twip);
                        rTable1.Cols[2].Width = new Unit(1800, UnitTypeEnum.Twip);
                        rTable1.Cols[3].Width = new Unit(1200, UnitTypeEnum.Twip);
                        rTable1.Cols[4].Width = new Unit(700, UnitTypeEnum.Twip);
                        rTable1.Cols[5].Width = new Unit(700, UnitTypeEnum.Twip);
                        rTable1.Cols[4].Style.TextAlignHorz = AlignHorzEnum.Right;
                        rTable1.Cols[5].Style.TextAlignHorz = AlignHorzEnum.Right;
                        rTable1.Cells[0, 0].Text = "CaseNo";
                        rTable1.Cells[0, 1].Text = "Date";
                        rTable1.Cells[0, 2].Text = "Call Type";
                        rTable1.Cells[0, 3].Text = "Action";
                        rTable1.Cells[0, 4].Text = "Count";
                        rTable1.Cells[0, 5].Text = "Sqnc";
                        rTable1.Rows[0].Style.Font = fontBodyBold;
                        // iSeq is both the nested table's row index (row 0 is its header) and the
                        // displayed sequence number.
                        int iSeq = 1;
                        while (r1.Read())
                        {
                            string caseNo = r1["CaseNo"].ToString();
                            string incidentDate = data.shortDate(r1["IncidentDate"].ToString());
                            // Time and call type are fetched with one extra query each per case;
                            // an empty time drops the "@" suffix.
                            string incidentTime = data.getOneField("SELECT IncidentTime FROM ALARM_RESPONSES WHERE CaseNo = '" + caseNo.Replace("'", "''") + "'", false);
                            string callType = data.getOneField("SELECT IncidentType FROM ALARM_RESPONSES WHERE CaseNo = '" + caseNo.Replace("'", "''") + "'", false);
                            string isIgnored = r1["IgnoreAlarm"].ToString().Equals("0") ? "Counted" : "Ignored";
                            string alarmCount = r1["AlarmCount"].ToString();
                            rTable1.Cells[iSeq, 0].Text = caseNo;
                            rTable1.Cells[iSeq, 1].Text = incidentDate + (incidentTime.Equals("") ? "" : "@" + incidentTime);
                            // Call types are cut to six characters, so "BURGLARY" shows as
                            // "BURGLA".
                            rTable1.Cells[iSeq, 2].Text = (callType.Length > 6) ? callType.Substring(0, 6) : callType;
                            rTable1.Cells[iSeq, 3].Text = isIgnored;
                            rTable1.Cells[iSeq, 4].Text = alarmCount;
                            rTable1.Cells[iSeq, 5].Text = iSeq.ToString();
                            iSeq++;
                        }
                        rtBdy.Cells[row, 1].RenderObject = rTable1;
                        rtBdy.Cells[row, 1].SpanCols = 4;
                        rtBdy.Cells[row, 1].Style.TextAlignHorz = AlignHorzEnum.Left;
                        row++;
                    }
                    r1.Close();
                }
                // In detail mode a blank row separates one account's block from the next.
                if (bDetails)
                {
                    rtBdy.Cells[row, 0].Text = " ";
                    row++;
                }
            }
            rdr.Close();
            rdr = null;
            // The totals row shows the number of listed groups under Account Name, plus the summed
            // count, charges and amounts owed.
            rtBdy.Cells[row, 0].Text = "Totals";
            rtBdy.Cells[row, 1].Text = iAccounts.ToString();
            rtBdy.Cells[row, 2].Text = iAlarms.ToString();
            rtBdy.Cells[row, 3].Text = dTAmt.ToString("C");
            rtBdy.Cells[row, 4].Text = dTOwed.ToString("C");
            rtBdy.Rows[row].Style.Font = fontBodyBold;
            Report.Body.Children.Add(rtBdy);
            Report.EndDoc();
            // Layout runs only after EndDoc closes the document; the result is then written to
            // mPDFFile, whose path is returned to the caller.
            Report.Generate();
            Report.Generate();
            Report.Export(mPDFFile);
            return mPDFFile;
        }
        catch (Exception)
        {
            // Any failure closes the open readers and then rethrows the original exception
            // unchanged; no partial path is returned.
            if (r1 != null) { r1.Close(); }
            if (rdr != null) { rdr.Close(); }
            throw;
        }
    }
}
