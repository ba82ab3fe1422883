/*
 * Builds a "Receiving Correspondence" report of alarm accounts whose letter or status flag falls
 * in a date range, and exports it to mPDFFile. One query picks the matching accounts; for each of
 * them a second query by AlarmNo fetches the holder's name, status and notes. The method then lays
 * out a criteria table and a body table on the shared Report document. Each account fills three
 * body rows: its data, its notes and a blank spacer. An empty result returns "" before any
 * document is started.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Drawing;
using C1.C1Report;
using C1.C1Preview;

public partial class myReports
{
    /// <summary>
    /// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. O'Neil
    /// becomes O''Neil; null is passed through as null.
    /// </summary>
    private static string sqlText(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    /// <summary>
    /// Returns mPDFFile once the report is exported, or "" when the query finds no rows and nothing
    /// is written.
    /// </summary>
    public string receivingLetters(string mAgency1, string mLetterName, string mCurrentStatus, string dtFrom, string dtThru, string mPDFFile, string mConnection)
    {
        myDataAccess d = new myDataAccess(mConnection);
        String SQLAgency = "";
        string strSQL = "";
        string SQLStatus = "";
        string SQLCon = "";
        string mAlarmNo = "";

        try
        {
            // The three flag names filter on the licence's own date column for that flag; any
            // other name is taken as a letter type and matched against the action's type and date.
            switch (mLetterName)
            {
                case "No_Response_Flag_Set":
                    SQLCon = " AND ALARM_LICENSES.NoResponseDateSet BETWEEN '" + sqlText(dtFrom) + "' AND '" + sqlText(dtThru) + "' ";
                    break;
                case "Suspended_Flag_Set":
                    SQLCon = " AND ALARM_LICENSES.SuspensionDateSet BETWEEN '" + sqlText(dtFrom) + "' AND '" + sqlText(dtThru) + "' ";
                    break;
                case "Revoked_Flag_Set":
                    SQLCon = " AND ALARM_LICENSES.RevokedDateSet BETWEEN '" + sqlText(dtFrom) + "' AND '" + sqlText(dtThru) + "' ";
                    break;
                default:
                    SQLCon = " AND ALARM_ACTIONS.LetterType = '" + sqlText(mLetterName) + "' AND ALARM_ACTIONS.ActionDate BETWEEN '" +
                        sqlText(dtFrom) + "' AND '" + sqlText(dtThru) + "' ";
                    break;
            }

            // The two "all" sentinels differ: status uses "ALL" while agency uses "<ALL>". Either
            // sentinel drops its filter.
            if (!mCurrentStatus.Equals("ALL"))
            {
                SQLStatus = " AND ALARM_LICENSES.CurrentStatus = '" + sqlText(mCurrentStatus) + "' ";
            }

            if (!mAgency1.Equals("<ALL>"))
            {
                SQLAgency = " AND ALARM_LICENSES.Agency = '" + sqlText(mAgency1) + "' ";
            }

            // Joins actions to licences on AlarmNo; DISTINCT folds repeated identical action rows
            // into one. tOwed is Charge - ((Payment - Refund) + Adjudication): with Charge 100,
            // Payment 60, Refund 10 and Adjudication 20 it gives 100 - (50 + 20) = 30.
            strSQL = "SELECT DISTINCT ALARM_ACTIONS.AlarmNo, ALARM_ACTIONS.LicType, ALARM_LICENSES.Agency, " +
                "ALARM_ACTIONS.LetterType, ALARM_ACTIONS.charge as TCharged, Charge - ((Payment - Refund) + Adjudication) " +
                "As tOwed FROM ALARM_ACTIONS, ALARM_LICENSES WHERE ALARM_ACTIONS.AlarmNo = ALARM_LICENSES.AlarmNo " +
                SQLAgency + SQLStatus + SQLCon + " ORDER BY ALARM_ACTIONS.AlarmNo";

            OleDbDataReader dr = d.myDataReader(strSQL);
            // On no rows the reader is closed and the method returns early, so the document and
            // fonts are never set up.
            if (!dr.HasRows)
            {
                dr.Close();
                return "";
            }

            InitializeComponent();

            // Empty colours and no underline, also used for visited links below, so account-number
            // links are drawn like plain text.
            C1HyperlinkTextAttrs htlAttrs = new C1HyperlinkTextAttrs(Color.Empty, Color.Empty, false);

            fontHdr = new Font(mFontName, 12, FontStyle.Bold);
            fontBody = new Font(mFontName, 9, FontStyle.Regular);
            fontBodyBold = new Font(mFontName, 9, FontStyle.Bold);
            fontFooter = new Font(mFontName, 8, FontStyle.Regular);

            Report.AllowNonReflowableDocs = true;
            Report.StartDoc();

            Report.Style.HyperlinkAttrs = htlAttrs;
            Report.Style.VisitedHyperlinkAttrs = Report.Style.HyperlinkAttrs;

            // set RPT layout
            Report.PageLayout.PageSettings.RightMargin = new Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.LeftMargin = new Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.TopMargin = new Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.BottomMargin = new Unit(720, UnitTypeEnum.Twip);

            Report.PageLayout.PageHeader = new RenderText("Receiving Correspondence", AlignHorzEnum.Center);
            Report.PageLayout.PageHeader.Style.Font = fontHdr;

            // The footer shows the time the report was built on the left and the page-number tag
            // on the right.
            Report.PageLayout.PageFooter = new RenderText(System.DateTime.Now.ToString(), AlignHorzEnum.Left);
            Report.PageLayout.PageFooter.Children.Add(new RenderText("[PageNo]", AlignHorzEnum.Right));
            Report.PageLayout.PageFooter.Style.Font = fontFooter;

            rtHdr = new RenderTable(Report);
            rtTop = new RenderTable(Report);
            rtBdy = new RenderTable(Report);
            rtFtr = new RenderTable(Report);

            // Set Body Formats
            rtTop.Style.Font = fontBody;
            rtTop.Cols[0].Style.Font = fontBodyBold;
            rtTop.Cols[0].Width = new Unit(1500, UnitTypeEnum.Twip);
            rtTop.Cols[1].Width = new Unit(5000, UnitTypeEnum.Twip);
            rtTop.Cols[2].Width = new Unit(2000, UnitTypeEnum.Twip);
            rtTop.Cols[3].Width = new Unit(2000, UnitTypeEnum.Twip);

            // Title Information Top
            rtTop.Cells[0, 0].Text = "From:";
            rtTop.Cells[0, 1].Text = dtFrom;
            rtTop.Cells[1, 0].Text = "Thru:";
            rtTop.Cells[1, 1].Text = dtThru;
            rtTop.Cells[2, 0].Text = "Letter";
            rtTop.Cells[2, 1].Text = mLetterName;
            rtTop.Cells[3, 0].Text = "Status";
            rtTop.Cells[3, 1].Text = mCurrentStatus;

            Report.Body.Children.Add(rtTop);
            Report.Body.Children.Add(new RenderText("\r\n"));

            // Set Column Formatting
            rtBdy.Cols[0].Width = new Unit(1400, UnitTypeEnum.Twip);
            // The six body columns total 10500 twips, about 7.3 inches; the two money columns are
            // right-aligned.
            rtBdy.Cols[1].Width = new Unit(3800, UnitTypeEnum.Twip);
            rtBdy.Cols[2].Width = new Unit(1400, UnitTypeEnum.Twip);
            rtBdy.Cols[3].Width = new Unit(1500, UnitTypeEnum.Twip);
            rtBdy.Cols[4].Width = new Unit(1200, UnitTypeEnum.Twip);
            rtBdy.Cols[5].Width = new Unit(1200, UnitTypeEnum.Twip);

            rtBdy.Cols[0].Style.TextAlignHorz = AlignHorzEnum.Left;
            rtBdy.Cols[1].Style.TextAlignHorz = AlignHorzEnum.Left;
            rtBdy.Cols[2].Style.TextAlignHorz = AlignHorzEnum.Left;
            rtBdy.Cols[3].Style.TextAlignHorz = AlignHorzEnum.Left;
            rtBdy.Cols[4].Style.TextAlignHorz = AlignHorzEnum.Right;
            rtBdy.Cols[5].Style.TextAlignHorz = AlignHorzEnum.Right;

            // Adds the title row at index 0 and marks it as the table's page header so column
            // titles repeat on each page; data rows therefore start at r = 1.
            rtBdy.Rows.Insert(0, 1);
            rtBdy.RowGroups[0, 1].PageHeader = true;
            rtBdy.Rows[0].Style.Font = fontBodyBold;
            // "\n\r" breaks each title onto two lines.
            rtBdy.Cells[0, 0].RenderObject = new RenderText("Account\n\rNumber");
            rtBdy.Cells[0, 1].RenderObject = new RenderText("Account Name");
            rtBdy.Cells[0, 2].RenderObject = new RenderText("Current\n\rStatus");
            rtBdy.Cells[0, 3].RenderObject = new RenderText("Letter\n\rSent");
            rtBdy.Cells[0, 4].RenderObject = new RenderText("Amount\n\rCharged");
            rtBdy.Cells[0, 5].RenderObject = new RenderText("Total\n\rOwed");
            rtBdy.Rows[0].Style.BackColor = Color.LightGray;

            // r is the next free body row. Each account takes three rows, so the first uses rows 1
            // to 3 and the second rows 4 to 6.
            int r = 1;
            int cntRows = 0;
            string mLName = "";
            String mNotes = "";
            String mStatus = "";

            while (dr.Read())
            {
                cntRows++;
                mAlarmNo = dr["AlarmNo"].ToString();
                mNotes = "";
                mStatus = "";
                mLName = "";

                // Only the first matching licence row is used. If none matches, name, status and
                // notes stay blank for this account.
                OleDbDataReader drTemp = d.myDataReader
                    ("SELECT LastName, FirstName, CurrentStatus, Notes FROM ALARM_LICENSES WHERE AlarmNo = '" + sqlText(mAlarmNo) + "'");
                if (drTemp.Read())
                {
                    // Without a first name only the last name is shown, otherwise "Last, First".
                    // The Trim afterwards removes padding around either form.
                    if (drTemp["FirstName"].ToString().Equals(String.Empty))
                    {
                        mLName = drTemp["LastName"].ToString();
                    }
                    else
                    {
                        mLName = drTemp["LastName"].ToString() + ", " + drTemp["FirstName"].ToString();
                    }
                    mStatus = drTemp["CurrentStatus"].ToString();
                    mNotes = drTemp["Notes"].ToString();
                }
                drTemp.Close();
                drTemp = null;
                mLName = mLName.Trim();

                RenderText txt = new RenderText();
                // The account number links to the drill-down page with AlarmNo as its Hist value.
                C1LinkTargetFile trgFile = new C1LinkTargetFile("../admin/DrillDown.aspx?Hist=" + dr["AlarmNo"].ToString());
                txt.Text = dr["AlarmNo"].ToString();

                txt.Hyperlink = new C1Hyperlink(trgFile);
                rtBdy.Cells[r, 0].RenderObject = txt;

                rtBdy.Cells[r, 1].Text = mLName;
                rtBdy.Cells[r, 2].Text = mStatus;
                rtBdy.Cells[r, 3].Text = dr["LetterType"].ToString();
                rtBdy.Cells[r, 4].Text = d.currency(dr["tCharged"].ToString());
                rtBdy.Cells[r, 5].Text = d.currency(dr["tOwed"].ToString());
                r++;
                // The notes row is labelled in bold with a two-space indent under the account
                // number.
                rtBdy.Cells[r, 0].Text = "  Notes:";
                rtBdy.Cells[r, 0].Style.Font = fontBodyBold;
                // Empty notes give a blank cell. Notes containing "}" are treated as RTF and
                // rendered as rich text; anything else is shown as plain text.
                if (mNotes.Equals(""))
                {
                    rtBdy.Cells[r, 1].Text = "";
                }
                else if (!mNotes.IndexOf("}").Equals(-1))
                {
                    RenderRichText rtf = new RenderRichText(mNotes);
                    rtf.Rtf = mNotes;
                    rtBdy.Cells[r, 1].RenderObject = rtf;
                }
                else
                {
                    rtBdy.Cells[r, 1].Text = mNotes;
                }
                // Spanning columns 1 to 5 lets the notes use the full width beside the label.
                rtBdy.Cells[r, 1].SpanCols = 5;
                r++;
                // A one-space spacer row separates this account from the next.
                rtBdy.Cells[r, 0].Text = " ";
                r++;
            }
            dr.Close();
            dr = null;

            Report.Body.Children.Add(rtBdy);

            // The document is ended and generated before it is exported; Export writes to
            // mPDFFile.
            Report.EndDoc();
            Report.Generate(RefreshModeEnum.Auto);
            Report.Export(mPDFFile);
        }
        catch (Exception)
        {
            // A bare throw passes any failure to the caller with its original stack trace.
            throw;
        }

        return mPDFFile;
    }
}
