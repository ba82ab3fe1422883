/*
 * Builds the "Top Offenders" report and writes it to mPDFFile. A grouped query counts, charges and
 * totals what is owed on alarm actions per alarm number, license type and agency, within a date
 * range and under several filters. If no rows come back it returns an empty string and builds
 * nothing. Otherwise it lays out the shared Report document with a criteria table and a body
 * table. For each body row it runs a second query for the account name and adds a drill-down
 * hyperlink. It then exports the document and returns the file path. Open readers are closed on
 * any exception before it is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Drawing;
using System.Data.OleDb;
using C1.C1Preview;

public partial class myReports
{
    public string topOffendersOld(string mAgency1, string dtFrom, string dtThru, string mPDFFile, string mConnection, string mMinimum, string mSearchType, string mACLimit, string mLocationType)
    {
        // Both readers are declared outside the try so the catch can close whichever is still
        // open; each is set to null after a normal close so the catch never closes it twice.
        OleDbDataReader dr = null;
        OleDbDataReader dr1 = null;
        try
        {
            myDataAccess d = new myDataAccess(mConnection);
            string sAgency;
            string sLocationType;
            string sLicType;
            string sqlStmt = "";
            // Actions flagged as ignored are always left out of the counts and sums.
            string sqlIgnore = " AND ALARM_ACTIONS.IgnoreAlarm = 0 ";
            string sqlAC = "";
            // When mACLimit is not empty it is a ready-made condition appended after AND. It also
            // decides which drill-down page the links point to further down.
            if (!mACLimit.Equals(""))
            {
                sqlAC = " AND " + mACLimit;
            }
            bool newCated = false;
            string sortCat = "";
            // The value "<ALL>" turns off the agency filter; otherwise single quotes are doubled
            // so the value stays one SQL literal.
            if (!mAgency1.Equals("<ALL>"))
            {
                sAgency = " AND ALARM_LICENSES.Agency = '" + mAgency1.Replace("'", "''") + "' ";
            }
            else
            {
                sAgency = "";
            }
            // "all" in any letter case turns off the location filter.
            if (!mLocationType.ToUpper().Equals("ALL"))
            {
                sLocationType = " AND ALARM_LICENSES.LocationType = '" + mLocationType.Replace("'", "''") + "' ";
            }
            else
            {
                sLocationType = "";
            }
            sLicType = "";

            // get all alarms, LicType, Acnt Name and counts
            sqlStmt = "SELECT ALARM_ACTIONS.AlarmNo, ALARM_ACTIONS.LicType, ALARM_LICENSES.Agency, " +
                "Count(ALARM_ACTIONS.CaseNo) As tCnt, SUM(ALARM_ACTIONS.charge) as TCharged, SUM(Charge - ((Payment - Refund) + Adjudication)) As tOwed " +
                "FROM ALARM_ACTIONS, ALARM_LICENSES " +
                "WHERE ALARM_ACTIONS.AlarmNo = ALARM_LICENSES.AlarmNo " +
                sAgency + sLocationType + sLicType + sqlIgnore + sqlAC +
                " AND ALARM_ACTIONS.incidentDate BETWEEN " + d.searchDate(dtFrom) + " AND " + d.searchDate(dtThru) +
                " GROUP by ALARM_ACTIONS.alarmNo, ALARM_ACTIONS.LicType, ALARM_LICENSES.Agency " +
                "HAVING Count(ALARM_ACTIONS.CaseNo) " + mSearchType + " " + mMinimum + 
                " ORDER BY Count(ALARM_ACTIONS.CaseNo) DESC";
            // The query returns one row per AlarmNo/LicType/Agency combination, so one alarm can
            // show twice if it has actions under two license types. tOwed is Charge - ((Payment -
            // Refund) + Adjudication): with charge 100, payment 60, refund 10 and adjudication 20,
            // owed is 100 - (50 + 20) = 30. HAVING builds a comparison from mSearchType and
            // mMinimum; ">=" and "3" keeps alarms with three or more cases. Rows come back highest
            // count first.
            dr = d.myDataReader(sqlStmt);

            // exit if no records
            if (!dr.HasRows)
            {
                // The empty string, not a path, tells the caller that no PDF was written.
                dr.Close();
                return "";
            }

            // start the report
            InitializeComponent();
            Color CLinkColor = Color.Empty;
            Color CLinkVisitedColor = Color.Empty;
            C1HyperlinkTextAttrs attrs = new C1HyperlinkTextAttrs(CLinkColor, CLinkVisitedColor, false);

            // define fonts
            fontHdr = new Font(mFontName, 12, FontStyle.Bold);
            fontBody = new Font(mFontName, 9, FontStyle.Regular);
            fontBodyBold = new Font(mFontName, 9, FontStyle.Bold);
            fontFooter = new Font(mFontName, 8, FontStyle.Regular);

            Report.AllowNonReflowableDocs = true;
            Report.StartDoc();
            // Visited links reuse the same attributes, so a link looks the same before and after
            // it is followed.
            Report.Style.HyperlinkAttrs = attrs;
            Report.Style.VisitedHyperlinkAttrs = Report.Style.HyperlinkAttrs;
            // page layout
            Report.PageLayout.PageSettings.RightMargin = new Unit(720, UnitTypeEnum.Twip);
            // All four margins are 720 twips, half an inch at 1440 twips per inch.
            Report.PageLayout.PageSettings.LeftMargin = new Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.TopMargin = new Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.BottomMargin = new Unit(720, UnitTypeEnum.Twip);
            // page header and footer
            Report.PageLayout.PageHeader = new RenderText("Top Offenders", AlignHorzEnum.Center);
            Report.PageLayout.PageHeader.Style.Font = fontHdr;
            // The footer shows the time the report was generated on the left and the "[PageNo]"
            // page-number placeholder on the right.
            Report.PageLayout.PageFooter = new RenderText(System.DateTime.Now.ToString(), AlignHorzEnum.Left);
            Report.PageLayout.PageFooter.Children.Add(new RenderText("[PageNo]", AlignHorzEnum.Right));
            Report.PageLayout.PageFooter.Style.Font = fontFooter;

            // make the table objects
            rtHdr = new RenderTable(Report);
            rtTop = new RenderTable(Report);
            rtBdy = new RenderTable(Report);
            rtFtr = new RenderTable(Report);

            // top section
            rtTop.Style.Font = fontBody;
            rtTop.Cols[0].Style.Font = fontBodyBold;
            // The top table's columns add up to 10500 twips; labels in column 0 are bold and the
            // values go in column 1.
            rtTop.Cols[0].Width = new Unit(1500, UnitTypeEnum.Twip);
            rtTop.Cols[1].Width = new Unit(5000, UnitTypeEnum.Twip);
            rtTop.Cols[2].Width = new Unit(2000, UnitTypeEnum.Twip);
            rtTop.Cols[3].Width = new Unit(2000, UnitTypeEnum.Twip);
            rtTop.Cells[0, 0].Text = "From:";
            rtTop.Cells[0, 1].Text = dtFrom;
            rtTop.Cells[1, 0].Text = "Thru:";
            rtTop.Cells[1, 1].Text = dtThru;
            rtTop.Cells[2, 0].Text = "Agency";
            // The agency code is turned into its full name for display; "<ALL>" is passed through
            // as well.
            rtTop.Cells[2, 1].Text = d.getAgencyFullName(mAgency1);
            rtTop.Cells[3, 0].Text = "Location";
            rtTop.Cells[3, 1].Text = mLocationType;

            // add to report
            Report.Body.Children.Add(rtTop);
            // A blank line separates the criteria table from the body table.
            Report.Body.Children.Add(new RenderText("\r\n"));

            // body section
            rtBdy.Cols[0].Width = new Unit(1500, UnitTypeEnum.Twip);
            // The body columns also add up to 10500 twips, so both tables line up at the same
            // width.
            rtBdy.Cols[1].Width = new Unit(4500, UnitTypeEnum.Twip);
            rtBdy.Cols[2].Width = new Unit(1500, UnitTypeEnum.Twip);
            rtBdy.Cols[3].Width = new Unit(1500, UnitTypeEnum.Twip);
            rtBdy.Cols[4].Width = new Unit(1500, UnitTypeEnum.Twip);

            // alignments
            rtBdy.Cols[0].Style.TextAlignHorz = AlignHorzEnum.Left;
            rtBdy.Cols[1].Style.TextAlignHorz = AlignHorzEnum.Left;
            rtBdy.Cols[2].Style.TextAlignHorz = AlignHorzEnum.Right;
            rtBdy.Cols[3].Style.TextAlignHorz = AlignHorzEnum.Right;
            rtBdy.Cols[4].Style.TextAlignHorz = AlignHorzEnum.Right;
            // add a row for the header
            rtBdy.Rows.Insert(0, 1);
            rtBdy.RowGroups[0, 1].PageHeader = true;                        // this allows header row to repeat on each page
            // header row 
            rtBdy.Rows[0].Style.Font = fontBodyBold;
            rtBdy.Cells[0, 0].RenderObject = new RenderText("Account\n\rNumber");
            rtBdy.Cells[0, 1].RenderObject = new RenderText("Account Name");
            rtBdy.Cells[0, 2].RenderObject = new RenderText("Alarm\n\rCount");
            rtBdy.Cells[0, 3].RenderObject = new RenderText("Amount\n\rCharged");
            rtBdy.Cells[0, 4].RenderObject = new RenderText("Total\n\rOwed");
            rtBdy.Rows[0].Style.BackColor = Color.LightGray;
            // aRow is the next free body row and starts after the header row.
            int aRow = 1;
            string sCat = "wq2232";
            List<string> aCats = new List<string>();
            string sAcntName;
            int colorRow = 0;

            // sql stmt to get license info
            sqlStmt = "SELECT LastName, FirstName FROM ALARM_LICENSES WHERE AlarmNo = '<isNo>'";
            string myAlarmNo;
            // Each summary row produces one body row in the same order as the query, so the
            // highest counts come first.
            while (dr.Read())
            {
                colorRow++;
                // if new category then insert a header
                if (newCated)
                {
                    if (sCat.Equals("wq2232"))
                    {                                               // handle first row in report
                        sCat = dr[sortCat].ToString();              // save the new header
                        aCats.Add(sCat);                            // add to the header tracking list
                        rtTop.Cells[5, 0].Text = sortCat;
                        rtTop.Cells[5, 1].Text = sCat;
                        aRow++;

                    }
                    else if (!sCat.Equals(dr[sortCat].ToString()))
                    {                   // these rows are for headers
                        sCat = dr[sortCat].ToString();				// save the new header
                        aCats.Add(sCat);                            // add to the header tracking list
                        rtBdy.Cells[aRow, 0].Text = " ";
                        aRow++;
                        rtBdy.Cells[aRow, 0].Text = sortCat + ": " + sCat;
                        rtBdy.Cells[aRow, 0].SpanCols = 3;
                        rtBdy.Rows[aRow].Style.BackColor = Color.LightGray;
                        aRow++;
                        rtBdy.Rows[aRow].Style.Font = fontBodyBold;
                        rtBdy.Cells[aRow, 0].RenderObject = new RenderText("Account\n\rNumber");
                        rtBdy.Cells[aRow, 1].RenderObject = new RenderText("Account Name");
                        rtBdy.Cells[aRow, 2].RenderObject = new RenderText("Alarm\n\rCount");
                        rtBdy.Cells[aRow, 3].RenderObject = new RenderText("Amount\n\rCharged");
                        rtBdy.Cells[aRow, 4].RenderObject = new RenderText("Total\n\rOwed");
                        rtBdy.Rows[aRow].Style.BackColor = Color.LightGray;
                        aRow++;
                    }
                }

                // get the account name
                myAlarmNo = dr["AlarmNo"].ToString();
                // A second reader is opened while dr is still open; it is closed and cleared
                // before the next record so only one lookup is open at a time.
                dr1 = d.myDataReader(sqlStmt.Replace("<isNo>", myAlarmNo.Replace("'", "''")));
                if (dr1.Read())
                {
                    // The name is shown as "Last, First", as just the last name when the first
                    // name is empty, or as an empty string when no license row matches.
                    if (dr1["FirstName"].ToString().Equals(string.Empty))
                    {
                        sAcntName = dr1["LastName"].ToString();
                    }
                    else
                    {
                        sAcntName = dr1["LastName"].ToString() + ", " + dr1["FirstName"].ToString();
                    }
                }
                else
                {
                    sAcntName = "";
                }
                dr1.Close();
                dr1 = null;

                // trim extra white space
                sAcntName = sAcntName.Trim();

                // make a drill down link to account
                RenderText aLABEL = new RenderText();
                C1LinkTargetFile drillDown;
                // An empty mACLimit links to the admin drill-down page; otherwise the link goes to
                // the ac page. Both pass the alarm number as Hist.
                if (mACLimit.Equals(""))
                {
                    drillDown = new C1LinkTargetFile("../admin/DrillDown.aspx?Hist=" + dr["AlarmNo"].ToString());
                }
                else
                {
                    drillDown = new C1LinkTargetFile("../ac/acDrillDown.aspx?Hist=" + dr["AlarmNo"].ToString());
                }
                aLABEL.Text = dr["AlarmNo"].ToString();
                aLABEL.Hyperlink = new C1Hyperlink(drillDown);
                // Column 0 holds a clickable alarm number instead of plain text.
                rtBdy.Cells[aRow, 0].RenderObject = aLABEL;

                // current processing line
                rtBdy.Cells[aRow, 1].Text = sAcntName;
                rtBdy.Cells[aRow, 2].Text = dr["tCnt"].ToString();
                // Charged and owed amounts are formatted as currency by the data-access helper.
                rtBdy.Cells[aRow, 3].Text = d.currency(dr["tCharged"].ToString());
                rtBdy.Cells[aRow, 4].Text = d.currency(dr["tOwed"].ToString());
                aRow++;

            }
            // The main reader is closed before the document is generated and exported.
            dr.Close();
            dr = null;
            Report.Body.Children.Add(rtBdy);
            // EndDoc closes the document, Generate rebuilds it, and Export writes it to the
            // requested path.
            Report.EndDoc();
            Report.Generate(RefreshModeEnum.Reload);
            Report.Export(mPDFFile);

            // Returning the path tells the caller that the report was produced.
            return mPDFFile;

        }
        catch (Exception e)
        {
            // Any open reader is closed, then the original exception is rethrown with its stack
            // trace intact.
            if (dr1 != null) { dr1.Close(); }
            if (dr != null) { dr.Close(); }
            throw;
        }
    }
}
