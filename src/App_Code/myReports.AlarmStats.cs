/*
 * Builds a false-alarm statistics report for one agency, or for all of them, over an incident-date
 * range. It exports the report to the given path and returns that path, or returns an empty string
 * when no actions match. All queries over ALARM_ACTIONS share one filter: the optional caller
 * predicate, license type 'AR', each action joined to its license by AlarmNo, AlarmCount above
 * zero, IgnoreAlarm zero, the optional agency, and IncidentDate between the two dates. A first
 * table echoes the parameters. A second groups actions by AlarmCount with drill-down links and
 * money totals, then adds account counts. A third, on its own page, breaks the same actions down
 * by dispatch type, clearance, their pairing and location. One reader variable is reused for each
 * query and closed before the next, and the catch block closes the current one before rethrowing.
 */
using System;
using System.Data.OleDb;
using System.Drawing;
using System.Drawing.Printing;
using System.Data.SqlClient;
using C1.C1Preview;
using System.Windows.Forms;

public partial class myReports
{
    /// <summary>
    /// Parameters arrive as text. The dates go through data.searchDate for the SQL and are printed
    /// unchanged in the header. mACLimit is raw SQL. mAgency1 is either an agency value or the
    /// literal "&lt;ALL&gt;".
    /// </summary>
    public string alarmStats(string mAgency1, string dtFrom, string dtThru, string mPDFPath, string connection, string mACLimit)
    {
        // Declared outside the try so that the catch can close whichever reader is open when a
        // query or rendering step throws.
        OleDbDataReader dsLoadReader = null;
        try
        {
            // This one data-access object runs every query, resolves the agency name and formats
            // currency.
            myDataAccess data = new myDataAccess(connection);
            string sAgency = "";
            string sStatus = "";
            string mAgency = "";
            bool mRestricted = false;
            string sqlACLimit = "";

            // mACLimit is spliced in verbatim with a trailing AND, so a caller must pass a
            // complete boolean SQL condition. An empty value adds nothing to the WHERE clause, and
            // a null value throws here before any query runs.
            if (!mACLimit.Equals(""))
            {
                sqlACLimit = " " + mACLimit + " AND ";
            }
            // Any value other than "<ALL>" restricts actions to that agency. Doubling single
            // quotes keeps the value inside the SQL string literal, so A'B becomes A''B. Like the
            // limit, the fragment ends with AND so that the date test can follow it.
            if (!mAgency1.Equals("<ALL>")) {
                mAgency = " ALARM_ACTIONS.Agency = '" + mAgency1.Replace("'", "''") + "' AND ";
            }
           
            string sqlAlarmCounts,sqlAccounts;
            // Lists once each AlarmNo that has at least one matching action. It is read later only
            // to count the accounts that have false alarms.
            sqlAccounts = "SELECT DISTINCT ALARM_ACTIONS.AlarmNo FROM ALARM_ACTIONS, ALARM_LICENSES WHERE "
                + sqlACLimit + " ALARM_ACTIONS.LicType = 'AR' AND ALARM_ACTIONS.AlarmNo = ALARM_LICENSES.AlarmNo " +
                    "AND ALARM_ACTIONS.AlarmCount > 0 AND ALARM_ACTIONS.IgnoreAlarm = 0 AND "
                    + mAgency + " ALARM_ACTIONS.IncidentDate BETWEEN "
                    + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);


            // Groups matching actions by AlarmCount and returns, per group, the row count, the
            // summed Charge and the summed amount still owed. Owed is Charge minus net payment
            // minus adjudication: Charge 100, payment 60, refund 10 and adjudication 20 give 100 -
            // ((60 - 10) + 20) = 30. Ordering by AlarmCount fixes the row order of the summary
            // table.
            sqlAlarmCounts = "SELECT ALARM_ACTIONS.AlarmCount, COUNT(*) As tCnt, SUM(ALARM_ACTIONS.Charge) As tCharged, " +
                "SUM(ALARM_ACTIONS.Charge - ((ALARM_ACTIONS.payment - ALARM_ACTIONS.refund) + ALARM_ACTIONS.adjudication)) as tOwed " +
                "FROM ALARM_ACTIONS, ALARM_LICENSES WHERE " + sqlACLimit + " ALARM_ACTIONS.LicType = 'AR' AND ALARM_ACTIONS.AlarmNo = ALARM_LICENSES.AlarmNo " +
                    "AND ALARM_ACTIONS.AlarmCount > 0 AND ALARM_ACTIONS.IgnoreAlarm = 0 AND "
                    + mAgency + " ALARM_ACTIONS.IncidentDate BETWEEN "
                    + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + " GROUP By ALARM_ACTIONS.AlarmCount ORDER By ALARM_ACTIONS.AlarmCount";

            string sqlDrillDown;
            int totalCaseCount = 0;

            // This reader stays open while the total count is fetched and the document layout is
            // built. Its rows are read only once the summary table header is in place.
            dsLoadReader = data.myDataReader(sqlAlarmCounts);
            // The total case count uses the same filter without grouping, so it equals the sum of
            // the groups' tCnt values. It serves as the denominator of the percent column.
            if (dsLoadReader.HasRows)
            {
                // get total number of cases
                totalCaseCount = Convert.ToInt32(data.getOneField("SELECT COUNT(*) As tCnt FROM ALARM_ACTIONS, ALARM_LICENSES WHERE " + sqlACLimit + " ALARM_ACTIONS.LicType = 'AR' AND ALARM_ACTIONS.AlarmNo = ALARM_LICENSES.AlarmNo " +
                    "AND ALARM_ACTIONS.AlarmCount > 0 AND ALARM_ACTIONS.IgnoreAlarm = 0 AND "
                    + mAgency + " ALARM_ACTIONS.IncidentDate BETWEEN "
                    + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru), true));
            }
            else
            {
                // With no grouped rows there is nothing to report. No document is started or
                // exported, and the caller gets an empty string instead of a path.
                dsLoadReader.Close();
                return "";
            }
            // Base query for the drill-down links. It selects every column of the matching actions
            // under the same filter and is narrowed per summary row by appending an AlarmCount
            // test.
            sqlDrillDown = "SELECT ALARM_ACTIONS.* FROM ALARM_ACTIONS, ALARM_LICENSES WHERE " + sqlACLimit + " ALARM_ACTIONS.LicType = 'AR' AND ALARM_ACTIONS.AlarmNo = ALARM_LICENSES.AlarmNo " +
                    "AND ALARM_ACTIONS.AlarmCount > 0 AND ALARM_ACTIONS.IgnoreAlarm = 0 AND "
                    + mAgency + " ALARM_ACTIONS.IncidentDate BETWEEN "
                    + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru);
            // Set the hyperlink attributes
            C1.C1Preview.C1HyperlinkTextAttrs hyperlinkAttrs = new C1.C1Preview.C1HyperlinkTextAttrs(Color.Empty, Color.Empty, false);

            // Create some fonts
            Font fontAttr = new Font(mFontName, 12, FontStyle.Bold);
            Font fontDetail = new Font(mFontName, 9, FontStyle.Regular);
            Font fontDetailHeader = new Font(mFontName, 10, FontStyle.Bold);
            Font smallFont = new Font(mFontName, 8, FontStyle.Regular);

            // Create the controls and set their properties
            InitializeComponent();

            // Enabled before StartDoc, which opens the document that EndDoc later closes. The
            // whole body is added between those two calls.
            Report.AllowNonReflowableDocs = true;

            // Start the report
            Report.StartDoc();

            // Set the default hyperlink attributes
            Report.Style.HyperlinkAttrs = hyperlinkAttrs;
            // Visited links share the same attributes object, so a clicked count looks the same as
            // an unclicked one.
            Report.Style.VisitedHyperlinkAttrs = Report.Style.HyperlinkAttrs;

            // Set margins
            Report.PageLayout.PageSettings.RightMargin = new C1.C1Preview.Unit(720, UnitTypeEnum.Twip);
            // 720 twips is half an inch at 1440 twips per inch, so every margin is 0.5 in.
            Report.PageLayout.PageSettings.LeftMargin = new C1.C1Preview.Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.TopMargin = new C1.C1Preview.Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.BottomMargin = new C1.C1Preview.Unit(720, UnitTypeEnum.Twip);

            // Now build the report

            // Create the page header
            Report.PageLayout.PageHeader = new C1.C1Preview.RenderText("Alarm Statistics By Date Range", C1.C1Preview.AlignHorzEnum.Center);
            Report.PageLayout.PageHeader.Style.Font = fontAttr;

            // Create the page footer
            Report.PageLayout.PageFooter = new C1.C1Preview.RenderText(DateTime.Now.ToString(), C1.C1Preview.AlignHorzEnum.Left);
            // [PageNo] is a C1Preview tag that is replaced by the page number on each page. The
            // timestamp to its left is fixed when the footer is built.
            Report.PageLayout.PageFooter.Children.Add(new C1.C1Preview.RenderText("[PageNo]", C1.C1Preview.AlignHorzEnum.Right));
            Report.PageLayout.PageFooter.Style.Font = smallFont;

            // Create the table and fill in the cells with data
            C1.C1Preview.RenderTable table = new C1.C1Preview.RenderTable(Report);
            // Three tables: table holds the parameter echo, table1 holds the AlarmCount summary
            // and the account counts, and table2 holds the category breakdowns.
            C1.C1Preview.RenderTable table1 = new C1.C1Preview.RenderTable(Report);
            C1.C1Preview.RenderTable table2 = new C1.C1Preview.RenderTable(Report);

             // Set the table's font and column widths
            table.Style.Font = fontDetail;
            table.Cols[0].Style.Font = fontDetailHeader;
            // The widths total 1500 + 5000 + 2000 + 2000 = 10500 twips, about 7.3 in, although
            // only columns 0 and 1 receive text.
            table.Cols[0].Width = new C1.C1Preview.Unit(1500, UnitTypeEnum.Twip);
            table.Cols[1].Width = new C1.C1Preview.Unit(5000, UnitTypeEnum.Twip);
            table.Cols[2].Width = new C1.C1Preview.Unit(2000, UnitTypeEnum.Twip);
            table.Cols[3].Width = new C1.C1Preview.Unit(2000, UnitTypeEnum.Twip);

            table.Cells[0, 0].Text = "Agency:";
            // Shows the name resolved by data.getAgencyFullName, which receives "<ALL>" as well
            // when no agency filter applies.
            table.Cells[0, 1].Text = data.getAgencyFullName(mAgency1);

            table.Cells[1, 0].Text = "Inc Date From:";
            // The dates are printed exactly as the caller passed them, not in the form searchDate
            // produces for the SQL.
            table.Cells[1, 1].Text = dtFrom;
            table.Cells[2, 0].Text = "Inc Date Thru:";
            table.Cells[2, 1].Text = dtThru;

            Report.Body.Children.Add(table);
            // A text holding only a line break leaves a blank line between the parameter table and
            // the summary table.
            Report.Body.Children.Add(new C1.C1Preview.RenderText("\r\n"));
           
            // Set the table's column widths and alignment
            table1.Cols[0].Width = new C1.C1Preview.Unit(1000, UnitTypeEnum.Twip);
            // Six columns total 3 x 1000 + 3 x 2000 = 9000 twips, or 6.25 in. The count columns
            // are narrow and the money and percent columns wider. Every column after the first is
            // right-aligned so the figures line up.
            table1.Cols[1].Width = new C1.C1Preview.Unit(1000, UnitTypeEnum.Twip);
            table1.Cols[2].Width = new C1.C1Preview.Unit(1000, UnitTypeEnum.Twip);
            table1.Cols[3].Width = new C1.C1Preview.Unit(2000, UnitTypeEnum.Twip);
            table1.Cols[4].Width = new C1.C1Preview.Unit(2000, UnitTypeEnum.Twip);
            table1.Cols[5].Width = new C1.C1Preview.Unit(2000, UnitTypeEnum.Twip);
            table1.Cols[0].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Left;
            table1.Cols[1].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Right;
            table1.Cols[2].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Right;
            table1.Cols[3].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Right;
            table1.Cols[4].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Right;
            table1.Cols[5].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Right;

            // Add a row for headers
            table1.Rows.Insert(0, 1);

            // Marks row 0 as a header group so that it repeats at the top of each page the table
            // spans. It was inserted first, so data rows start at index 1.
            table1.RowGroups[0,1].PageHeader = true;

            // Fill in the cells
            table1.Rows[0].Style.Font = fontDetailHeader;
            // Each heading is a RenderText containing \r\n, which splits it into a two-line column
            // heading.
            table1.Cells[0, 0].RenderObject = new C1.C1Preview.RenderText("Alarm\r\nCount");
            table1.Cells[0, 1].RenderObject = new C1.C1Preview.RenderText("Total\r\nOccurred");
            table1.Cells[0, 2].RenderObject = new C1.C1Preview.RenderText("Percent\r\nof Total #");
            table1.Cells[0, 3].RenderObject = new C1.C1Preview.RenderText("Total\r\nCharges");
            table1.Cells[0, 4].RenderObject = new C1.C1Preview.RenderText("Total\r\nOutstanding");
            table1.Cells[0, 5].RenderObject = new C1.C1Preview.RenderText("Percent\r\nPaid");

            // Add colors for headers
            table1.Rows[0].Style.BackColor = Color.LightGray;

            // fill the cells with data
            Report.Body.Children.Add(table1);

            // row is the next table1 row to write. It starts at 1 under the header and keeps
            // advancing through the totals, spacer rows and account counts, so each later block
            // lands below the previous one. Writing a cell at a new row index is how the table
            // gains rows.
            int row = 1;
            string alarmCnt;
            int iCnt;
            string totalCharges;
            string totalOwed;
            // Running figures across all AlarmCount groups. totalLicenseCount sums tCnt, and the
            // doubles sum charges, owed amounts and paid amounts for the grand-total row.
            int totalLicenseCount = 0;
            double dGrandCharges = 0;
            double dGrandOwed = 0;
            double dGrandPaid = 0;
            int totalRowCount = 0;

            while (dsLoadReader.Read())
            {
                // tCnt is kept as text for the link label and the zero test, and as an int for the
                // percentage.
                alarmCnt = dsLoadReader["tCnt"].ToString();
                iCnt = Convert.ToInt32(alarmCnt);
                totalCharges = dsLoadReader["tCharged"].ToString();
                totalOwed = dsLoadReader["tOwed"].ToString();

                table1.Cells[row, 0].Text = dsLoadReader["AlarmCount"].ToString();
                // A count of exactly "0" is shown as plain text. Any other count becomes a
                // hyperlink whose user data carries the drill-down query for its AlarmCount.
                if (alarmCnt.Equals("0"))
                {
                    table1.Cells[row, 1].Text = alarmCnt;
                }
                else
                {
                    C1.C1Preview.RenderText link = new C1.C1Preview.RenderText(alarmCnt);
                    // C1LinkTargetUser gives the link no built-in destination; what a click means
                    // comes only from the UserData set below.
                    C1.C1Preview.C1LinkTarget target = new C1.C1Preview.C1LinkTargetUser();
                    link.Hyperlink = new C1.C1Preview.C1Hyperlink(target);
                    string sqlDrillDownCount = sqlDrillDown + " AND ALARM_ACTIONS.AlarmCount = " + dsLoadReader["AlarmCount"].ToString();
                    // UserData packs four fields separated by '~': the tag "AC", the drill-down
                    // SQL, the title "False Alarms" and the count. For AlarmCount 3 with 12
                    // actions, the string ends with "AlarmCount = 3~False Alarms~12".
                    link.Hyperlink.UserData = "AC~" + sqlDrillDownCount + "~False Alarms~" + alarmCnt;
                    table1.Cells[row, 1].RenderObject = link;
                }
                // Gives this group's share of all matching actions. With 12 of 200 the ratio is
                // 0.06, which the "p" format shows as 6.00 %, with spacing and symbol set by the
                // current culture. When the total is not positive, the cell is left blank instead
                // of dividing.
                if (totalCaseCount > 0)
                {
                    double dPct = (Convert.ToDouble(iCnt) / Convert.ToDouble(totalCaseCount));
                    table1.Cells[row, 2].Text = dPct.ToString("p");
                }
                else
                {
                    table1.Cells[row, 2].Text = "";
                }
                table1.Cells[row, 3].Text = data.currency(totalCharges);
                table1.Cells[row, 4].Text = data.currency(totalOwed);
                dGrandOwed = dGrandOwed + Convert.ToDouble(totalOwed);
                dGrandCharges = dGrandCharges + Convert.ToDouble(totalCharges);

                // Percent paid is (charges - owed) / charges: charges 500 and owed 125 give 375
                // paid and 75.00 %. The paid amount is added to dGrandPaid only in this branch, so
                // a group whose charge text is exactly "0" adds nothing and gets a blank cell.
                if (totalCharges.Equals("0"))
                {
                    table1.Cells[row, 5].Text = "";
                }
                else
                {
                    double c = Convert.ToDouble(totalCharges);
                    double o = Convert.ToDouble(totalOwed);
                    double p = c - o;
                    dGrandPaid = dGrandPaid + p;
                    double p1 = p / c;
                    table1.Cells[row, 5].Text = p1.ToString("p");
                }

                // After the loop, totalLicenseCount is the sum of every group's tCnt, the same
                // quantity that totalCaseCount counts in a single query.
                totalLicenseCount = totalLicenseCount + Convert.ToInt32(alarmCnt);
                totalRowCount++;
                row++;
            }
            // Closed before the variable is pointed at the accounts reader, so this reader is not
            // left open.
            dsLoadReader.Close();

            // Insert a blank row
            table1.Cells[row, 0].Text = " ";
            row = row + 1;

            // In the totals row, the count goes in column 1 and the money in columns 3 and 4.
            // Column 2 stays empty because the group shares together make up the whole.
            table1.Cells[row, 1].Text = totalLicenseCount.ToString();
            table1.Cells[row, 3].Text = data.currency(dGrandCharges.ToString());
            table1.Cells[row, 4].Text = data.currency(dGrandOwed.ToString());
            // The overall percent paid uses only the paid amounts from groups with non-zero
            // charges: 1000 charged with 250 paid shows 25.00 %. With no positive charge total,
            // the cell stays empty.
            if (dGrandCharges > 0)
            {
                double p2 = dGrandPaid / dGrandCharges;
                table1.Cells[row, 5].Text = p2.ToString("p");
            }
            table1.Rows[row].Style.Font = fontDetailHeader;
            row++;
            // Insert 2 blank rows
            table1.Cells[row, 0].Text = " ";
            row = row + 1;
            table1.Cells[row, 0].Text = " ";
            row = row + 1;


            // The distinct AlarmNo rows are counted by reading the reader to its end, so ct is the
            // number of accounts with at least one matching action.
            dsLoadReader = data.myDataReader(sqlAccounts);
            if (dsLoadReader.HasRows)
            {
                int ct = 0;
                while (dsLoadReader.Read())
                {
                    ct++;
                }
                dsLoadReader.Close();

                int iTotalLicenseCount = 0;
                // The account base counts every ALARM_LICENSES row created on or before the end
                // date. Unlike the action queries, it ignores the agency, the caller's limit and
                // the start date.
                iTotalLicenseCount = Convert.ToInt32(data.getOneField("SELECT COUNT(*) As tCnt FROM ALARM_LICENSES WHERE  created <= " + data.searchDate(dtThru), true));

                table1.Cells[row, 0].Text = "Distinct Accounts having False Alarms in the given date range:";
                // SpanCols = 4 stretches the label across columns 0 to 3, which leaves column 4
                // for the figure.
                table1.Cells[row, 0].SpanCols = 4;
                table1.Cells[row, 4].Text = ct.ToString() + (mRestricted ? " *" : "");
                row = row + 1;

                table1.Cells[row, 0].Text = "Total Accounts in the system thru " + dtThru + ":";
                table1.Cells[row, 0].SpanCols = 4;
                table1.Cells[row, 4].Text = iTotalLicenseCount.ToString() + (mRestricted ? " *" : "");
                row = row + 1;

                // Accounts without false alarms are the base minus ct: 1000 accounts with 150
                // alarmed give 850.
                int iNoAlarms = iTotalLicenseCount - ct;
                table1.Cells[row, 0].Text = "Total Accounts with NO False Alarms in the given date range:";
                table1.Cells[row, 0].SpanCols = 4;
                table1.Cells[row, 4].Text = iNoAlarms.ToString() + (mRestricted ? " *" : "");
                row = row + 1;

                // Both operands are converted to double, so the share is a fraction: 850 / 1000 =
                // 0.85, shown as 85.00 %.
                double p3 = Convert.ToDouble(iNoAlarms) / Convert.ToDouble(iTotalLicenseCount);
                table1.Cells[row, 0].Text = "Percentage of Accounts that did NOT have a chargable False Alarm:";
                table1.Cells[row, 0].SpanCols = 4;
                table1.Cells[row, 4].Text = p3.ToString("p") + (mRestricted ? " *" : "");
                row = row + 1;

                // The footnote rows appear only when sAgency or sStatus holds text. They explain
                // the " *" markers appended to the figures when mRestricted is set.
                if (!sAgency.Equals(string.Empty))
                {
                    table1.Cells[row, 0].Text = "          * Limited to Accounts with current Location of: " + sAgency;
                    table1.Cells[row, 0].SpanCols = 4;
                    row = row + 1;
                }

                if (!sStatus.Equals(string.Empty))
                {
                    table1.Cells[row, 0].Text = "          * Limited to Accounts with current Status of: " + sStatus;
                    table1.Cells[row, 0].SpanCols = 4;
                    row = row + 1;
                }
            }
            else
            {
                // With no distinct accounts, the whole account block is skipped and only the
                // reader is closed.
                dsLoadReader.Close();
            }

            bool bBlank = false;
            int iCount = 0;
            double dCharged = 0;
            double dOwed = 0;
            double dPaid = 0;
            double dblCharged = 0;
            double dblOwed = 0;
            double dblPaid = 0;
            
            // table2 is a separate table, so row restarts at 1, below table2's own header row.
            row = 1;
            // Set the table's column widths and alignment
            table2.Cols[0].Width = new C1.C1Preview.Unit(3000, UnitTypeEnum.Twip);
            // The widths total 3000 + 1000 + 2000 + 2000 = 8000 twips. The fifth column, which
            // holds percent paid, gets no width here but is right-aligned like the other figures.
            table2.Cols[1].Width = new C1.C1Preview.Unit(1000, UnitTypeEnum.Twip);
            table2.Cols[2].Width = new C1.C1Preview.Unit(2000, UnitTypeEnum.Twip);
            table2.Cols[3].Width = new C1.C1Preview.Unit(2000, UnitTypeEnum.Twip);
            table2.Cols[0].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Left;
            table2.Cols[1].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Right;
            table2.Cols[2].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Right;
            table2.Cols[3].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Right;
            table2.Cols[4].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Right;

            table2.Rows.Insert(0, 1);

            // Repeats the column headings on each page this table spans.
            table2.RowGroups[0, 1].PageHeader = true;

            // Fill in the cells
            table2.Rows[0].Style.Font = fontDetailHeader;
            table2.Cells[0, 0].RenderObject = new C1.C1Preview.RenderText("Category");
            table2.Cells[0, 1].RenderObject = new C1.C1Preview.RenderText("Total\r\nOccurred");
            table2.Cells[0, 2].RenderObject = new C1.C1Preview.RenderText("Total\r\nCharges");
            table2.Cells[0, 3].RenderObject = new C1.C1Preview.RenderText("Total\r\nOutstanding");
            table2.Cells[0, 4].RenderObject = new C1.C1Preview.RenderText("Percent\r\nPaid");
            
            // Add colors for headers
            table2.Rows[0].Style.BackColor = Color.LightGray;

            // Four breakdowns fill table2 in this order: dispatch type, clearance,
            // dispatch/clearance pair and location. Each one resets iCount, dCharged and dOwed,
            // then writes a shaded heading row if its query has rows, one row per group, a Totals
            // row and a spacer row.
            string sqlDispatch, sqlLocation, sqlClearance, sqlDispatchClearance;

            bBlank = true;
            iCount = 0;
            dCharged = 0;
            dOwed = 0;

            // Adds ALARM_RESPONSES, joined on CaseNo, and groups by its IncidentType. Counts and
            // sums are taken over the joined rows, so an action that matches two response rows
            // contributes twice.
            sqlDispatch = "SELECT ALARM_RESPONSES.IncidentType, COUNT(*) As tCnt, SUM(ALARM_ACTIONS.Charge) As tCharged, " +
                "SUM(ALARM_ACTIONS.Charge - ((ALARM_ACTIONS.payment - ALARM_ACTIONS.refund) + ALARM_ACTIONS.adjudication)) as tOwed " +
                "FROM ALARM_ACTIONS, ALARM_LICENSES, ALARM_RESPONSES WHERE " + sqlACLimit +
                " ALARM_RESPONSES.CaseNo = ALARM_ACTIONS.CaseNo AND ALARM_ACTIONS.LicType = 'AR' AND ALARM_ACTIONS.AlarmNo = ALARM_LICENSES.AlarmNo " +
                    "AND ALARM_ACTIONS.AlarmCount > 0 AND ALARM_ACTIONS.IgnoreAlarm = 0 AND "
                    + mAgency + " ALARM_ACTIONS.IncidentDate BETWEEN "
                    + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + " GROUP By ALARM_RESPONSES.IncidentType ORDER By ALARM_RESPONSES.IncidentType";

            dsLoadReader = data.myDataReader(sqlDispatch);
            // The heading row is written only when the query has rows, but the Totals row below is
            // written in every case. An empty section therefore shows a count of 0 and zero
            // amounts.
            if (dsLoadReader.HasRows)
            {
                table2.Cells[row, 0].Text = "Dispatch:";
                table2.Rows[row].Style.Font = fontDetailHeader;
                table2.Rows[row].Style.BackColor = Color.LightGray;
                row++;
            }

            while (dsLoadReader.Read())
            {
                table2.Cells[row, 0].Text = dsLoadReader["IncidentType"].ToString();
                table2.Cells[row, 1].Text = dsLoadReader["tCnt"].ToString();
                table2.Cells[row, 2].Text = data.currency(dsLoadReader["tCharged"].ToString());
                table2.Cells[row, 3].Text = data.currency(dsLoadReader["tOwed"].ToString());
                // Adds to the section's running totals. dblCharged, dblOwed and dblPaid hold only
                // the current group's figures.
                iCount += Convert.ToInt32(dsLoadReader["tCnt"].ToString());
                dblCharged = Convert.ToDouble(dsLoadReader["tCharged"].ToString());
                dblOwed = Convert.ToDouble(dsLoadReader["tOwed"].ToString());
                dblPaid = dblCharged - dblOwed;
                dCharged = dCharged + dblCharged;
                dOwed = dOwed + dblOwed;
                
                // A group with nothing paid shows 0.00 % without a division. Otherwise the value
                // is paid / charged: 200 charged and 50 owed give 150 / 200 = 75.00 %.
                if (dblPaid.Equals(0.0))
                {
                    dPaid = 0.0;
                }
                else
                {
                    dPaid = dblPaid / dblCharged;  // will display as a percent 
                }
                table2.Cells[row, 4].Text = dPaid.ToString("p");
                row++;
            }

            table2.Cells[row, 0].Text = "Totals";
            table2.Cells[row, 1].Text = iCount.ToString();
            // Section totals use the current culture's "c" format rather than data.currency, and
            // the Totals row has no percent-paid cell.
            table2.Cells[row, 2].Text = dCharged.ToString("c");
            table2.Cells[row, 3].Text = dOwed.ToString("c");
            table2.Rows[row].Style.Font = fontDetailHeader;
            row++;

            // Closed before the next section points dsLoadReader at a new query.
            dsLoadReader.Close();
  
            if (bBlank) 
            { 
                table2.Cells[row, 0].Text = " ";
                row++;
            }

            bBlank = true;
            iCount = 0;
            dCharged = 0;
            dOwed = 0;
            // Same shape as the dispatch query, but grouped by ALARM_RESPONSES.Clearance, which
            // labels each row.
            sqlClearance = "SELECT ALARM_RESPONSES.Clearance, COUNT(*) As tCnt, SUM(ALARM_ACTIONS.Charge) As tCharged, " +
                "SUM(ALARM_ACTIONS.Charge - ((ALARM_ACTIONS.payment - ALARM_ACTIONS.refund) + ALARM_ACTIONS.adjudication)) as tOwed " +
                "FROM ALARM_ACTIONS, ALARM_LICENSES, ALARM_RESPONSES WHERE " + sqlACLimit +
                " ALARM_RESPONSES.CaseNo = ALARM_ACTIONS.CaseNo AND ALARM_ACTIONS.LicType = 'AR' AND ALARM_ACTIONS.AlarmNo = ALARM_LICENSES.AlarmNo " +
                    "AND ALARM_ACTIONS.AlarmCount > 0 AND ALARM_ACTIONS.IgnoreAlarm = 0 AND "
                    + mAgency + " ALARM_ACTIONS.IncidentDate BETWEEN "
                    + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + " GROUP By ALARM_RESPONSES.Clearance ORDER By ALARM_RESPONSES.Clearance";

            dsLoadReader = data.myDataReader(sqlClearance);
            if (dsLoadReader.HasRows)
            {
                table2.Cells[row, 0].Text = "Clearance:";
                table2.Rows[row].Style.Font = fontDetailHeader;
                table2.Rows[row].Style.BackColor = Color.LightGray;
                row++;
            }
            while (dsLoadReader.Read())
            {
                table2.Cells[row, 0].Text = dsLoadReader["Clearance"].ToString();
                table2.Cells[row, 1].Text = dsLoadReader["tCnt"].ToString();
                table2.Cells[row, 2].Text = data.currency(dsLoadReader["tCharged"].ToString());
                table2.Cells[row, 3].Text = data.currency(dsLoadReader["tOwed"].ToString());
                iCount += Convert.ToInt32(dsLoadReader["tCnt"].ToString());
                dblCharged = Convert.ToDouble(dsLoadReader["tCharged"].ToString());
                dblOwed = Convert.ToDouble(dsLoadReader["tOwed"].ToString());
                dblPaid = dblCharged - dblOwed;
                dCharged = dCharged + dblCharged;
                dOwed = dOwed + dblOwed;

                if (dblPaid.Equals(0.0))
                {
                    dPaid = 0.0;
                }
                else
                {
                    dPaid = dblPaid / dblCharged;  // will display as a percent 
                }
                table2.Cells[row, 4].Text = dPaid.ToString("p");
                row++;
            }

            table2.Cells[row, 0].Text = "Totals";
            table2.Cells[row, 1].Text = iCount.ToString();
            table2.Cells[row, 2].Text = dCharged.ToString("c");
            table2.Cells[row, 3].Text = dOwed.ToString("c");
            table2.Rows[row].Style.Font = fontDetailHeader;
            row++;
            dsLoadReader.Close();
            if (bBlank)
            {
                table2.Cells[row, 0].Text = " ";
                row++;
            }

            bBlank = true;
            iCount = 0;
            dCharged = 0;
            dOwed = 0;
            // Groups by the text IncidentType + ' / ' + Clearance, so each distinct pair becomes
            // one row labelled tCode, ordered by that combined text.
            sqlDispatchClearance = "SELECT ALARM_RESPONSES.IncidentType + ' / ' + ALARM_RESPONSES.Clearance As tCode, COUNT(*) As tCnt, SUM(ALARM_ACTIONS.Charge) As tCharged, " +
                "SUM(ALARM_ACTIONS.Charge - ((ALARM_ACTIONS.payment - ALARM_ACTIONS.refund) + ALARM_ACTIONS.adjudication)) as tOwed FROM " +
                "ALARM_ACTIONS, ALARM_LICENSES, ALARM_RESPONSES WHERE " + sqlACLimit +
                " ALARM_RESPONSES.CaseNo = ALARM_ACTIONS.CaseNo AND ALARM_ACTIONS.LicType = 'AR' AND ALARM_ACTIONS.AlarmNo = ALARM_LICENSES.AlarmNo " +
                    "AND ALARM_ACTIONS.AlarmCount > 0 AND ALARM_ACTIONS.IgnoreAlarm = 0 AND "
                    + mAgency + " ALARM_ACTIONS.IncidentDate BETWEEN "
                    + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) +
                    " GROUP By ALARM_RESPONSES.IncidentType + ' / ' + ALARM_RESPONSES.Clearance ORDER By ALARM_RESPONSES.IncidentType + ' / ' + ALARM_RESPONSES.Clearance";

            dsLoadReader = data.myDataReader(sqlDispatchClearance);
            if (dsLoadReader.HasRows)
            {
                table2.Cells[row, 0].Text = "Dispatch / Clearance:";
                table2.Rows[row].Style.Font = fontDetailHeader;
                table2.Rows[row].Style.BackColor = Color.LightGray;
                row++;
            }
            while (dsLoadReader.Read())
            {
                table2.Cells[row, 0].Text = dsLoadReader["tCode"].ToString();
                table2.Cells[row, 1].Text = dsLoadReader["tCnt"].ToString();
                table2.Cells[row, 2].Text = data.currency(dsLoadReader["tCharged"].ToString());
                table2.Cells[row, 3].Text = data.currency(dsLoadReader["tOwed"].ToString());
                iCount += Convert.ToInt32(dsLoadReader["tCnt"].ToString());
                dblCharged = Convert.ToDouble(dsLoadReader["tCharged"].ToString());
                dblOwed = Convert.ToDouble(dsLoadReader["tOwed"].ToString());
                dblPaid = dblCharged - dblOwed;
                dCharged = dCharged + dblCharged;
                dOwed = dOwed + dblOwed;

                if (dblPaid.Equals(0.0))
                {
                    dPaid = 0.0;
                }
                else
                {
                    dPaid = dblPaid / dblCharged;  // will display as a percent 
                }
                table2.Cells[row, 4].Text = dPaid.ToString("p");
                row++;
            }

            table2.Cells[row, 0].Text = "Totals";
            table2.Cells[row, 1].Text = iCount.ToString();
            table2.Cells[row, 2].Text = dCharged.ToString("c");
            table2.Cells[row, 3].Text = dOwed.ToString("c");
            table2.Rows[row].Style.Font = fontDetailHeader;
            row++;
            dsLoadReader.Close();
            if (bBlank)
            {
                table2.Cells[row, 0].Text = " ";
                row++;
            }

            bBlank = true;
            iCount = 0;
            dCharged = 0;
            dOwed = 0;
            // Location is taken from the license record, so this query needs no ALARM_RESPONSES
            // join. It uses the same two-table join and filter as the AlarmCount summary, so its
            // Totals count equals that summary's total.
            sqlLocation = "SELECT ALARM_LICENSES.LocationType, COUNT(*) As tCnt, SUM(ALARM_ACTIONS.Charge) As tCharged, " +
                "SUM(ALARM_ACTIONS.Charge - ((ALARM_ACTIONS.payment - ALARM_ACTIONS.refund) + ALARM_ACTIONS.adjudication)) as tOwed " +
                "FROM ALARM_ACTIONS, ALARM_LICENSES WHERE " + sqlACLimit +
                " ALARM_ACTIONS.LicType = 'AR' AND ALARM_ACTIONS.AlarmNo = ALARM_LICENSES.AlarmNo " +
                    "AND ALARM_ACTIONS.AlarmCount > 0 AND ALARM_ACTIONS.IgnoreAlarm = 0 AND "
                    + mAgency + " ALARM_ACTIONS.IncidentDate BETWEEN "
                    + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + " GROUP By ALARM_LICENSES.LocationType ORDER By ALARM_LICENSES.LocationType";


            dsLoadReader = data.myDataReader(sqlLocation);
            if (dsLoadReader.HasRows)
            {
                table2.Cells[row, 0].Text = "Location:";
                table2.Rows[row].Style.Font = fontDetailHeader;
                table2.Rows[row].Style.BackColor = Color.LightGray;
                row++;
            }
            while (dsLoadReader.Read())
            {
                table2.Cells[row, 0].Text = dsLoadReader["LocationType"].ToString();
                table2.Cells[row, 1].Text = dsLoadReader["tCnt"].ToString();
                table2.Cells[row, 2].Text = data.currency(dsLoadReader["tCharged"].ToString());
                table2.Cells[row, 3].Text = data.currency(dsLoadReader["tOwed"].ToString());
                iCount += Convert.ToInt32(dsLoadReader["tCnt"].ToString());
                dblCharged = Convert.ToDouble(dsLoadReader["tCharged"].ToString());
                dblOwed = Convert.ToDouble(dsLoadReader["tOwed"].ToString());
                dblPaid = dblCharged - dblOwed;
                dCharged = dCharged + dblCharged;
                dOwed = dOwed + dblOwed;

                if (dblPaid.Equals(0.0))
                {
                    dPaid = 0.0;
                }
                else
                {
                    dPaid = dblPaid / dblCharged;  // will display as a percent 
                }
                table2.Cells[row, 4].Text = dPaid.ToString("p");
                row++;
            }

            table2.Cells[row, 0].Text = "Totals";
            table2.Cells[row, 1].Text = iCount.ToString();
            table2.Cells[row, 2].Text = dCharged.ToString("c");
            table2.Cells[row, 3].Text = dOwed.ToString("c");
            table2.Rows[row].Style.Font = fontDetailHeader;
            row++;
            dsLoadReader.Close();

            // this will keep the table on its own page
            table2.BreakBefore = BreakEnum.Page;

            Report.Body.Children.Add(table2);
        
            
            // EndDoc closes the document opened by StartDoc. Only after that are the pages
            // generated and exported.
            Report.EndDoc();
            // make sure the report will reflect our most current values.
            Report.Generate();
            // The file written here is the one whose path is returned. The earlier empty string is
            // the only result that means no report was produced.
            Report.Export(mPDFPath);
            return mPDFPath;
        }
        catch (Exception)
        {
            // Closes the reader that was current when the failure occurred. The bare throw then
            // passes the original exception and its stack trace on to the caller.
            if (dsLoadReader != null) { dsLoadReader.Close(); }
            throw;
        }
    }
}
