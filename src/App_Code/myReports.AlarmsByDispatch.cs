/*
 * Builds a dispatch-group statistics report for alarm actions and exports it to the file path it
 * is given, which it then returns. It reads the dispatch-code list from LU2_VALUES and runs one
 * aggregate query per dispatch category, first grouped by letter type and then by alarm count.
 * Each section adds detail rows to a single six-column C1Preview table, with category subtotals
 * and section totals kept in local accumulators. A further block, switched on by a local flag that
 * is set to true, adds three location-type tables built from ALARM_ACTIONS joined to
 * ALARM_LICENSES. The method relies on the Report object, the font fields and mFontName shared
 * with the rest of the partial myReports class, and on myDataAccess for the connection, date
 * literals and agency names.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using System.Drawing;
using System.Windows;
using C1.C1Report;
using C1.C1Preview;
using System.Web.Configuration;
using System.Windows.Forms;

public partial class myReports {
    /// <summary>
    /// mAgency1 is either the literal "&lt;ALL&gt;" or one agency code; dtFrom and dtThru are shown
    /// as text and also passed to searchDate to build SQL date bounds. A non-empty mACLimit turns
    /// on the Charge &gt; 0 filter in the permitting tables. The return value is mPDFPath,
    /// unchanged, after the document has been exported there. Any exception is rethrown after the
    /// open reader is closed.
    /// </summary>
    public String alarmsByDispatch(string mAgency1, string dtFrom, string dtThru, string mPDFPath, String connection, string mACLimit) {
        // Declared outside the try block so that the catch handler can close whichever reader is
        // open when a query or conversion fails.
        OleDbDataReader dr = null;
        try {
            myDataAccess myData = new myDataAccess(connection);
            // The ListView is used only as an in-memory list of the dispatch codes and is never
            // shown. The item text holds Agency, SubItems[1] holds Text1 and SubItems[2] holds
            // Notes, because SubItems[0] is the item text itself.
            System.Windows.Forms.ListView myList = new System.Windows.Forms.ListView();

            String mAgency = "";
            // "<ALL>" leaves the agency condition empty, so every agency's dispatch codes are
            // loaded. Any other value is embedded as a quoted literal, with each single quote
            // doubled, and ends in AND so that it chains into the rest of the WHERE clause.
            if (!mAgency1.Equals("<ALL>")) {
                mAgency = " Agency = '" + mAgency1.Replace("'", "''") + "' AND ";
            }

            System.Windows.Forms.ListViewItem op;

            // Ordering by Text1 sets the order of the category rows in the header table and the
            // order of the category blocks in both breakdown sections.
            dr = myData.myDataReader("SELECT Agency, Text1, Notes from LU2_VALUES WHERE " + mAgency + " Search1 = 'DispatchCodes' ORDER By Text1");
            if (dr.HasRows) {
                while (dr.Read()) {
                    op = myList.Items.Add(dr["Agency"].ToString());
                    op.SubItems.Add(dr["Text1"].ToString());
                    op.SubItems.Add(dr["Notes"].ToString());
                }
            }
            // The reader must be closed before dr is reassigned, because the same variable is used
            // for every later query.
            dr.Close();

            // The report options are plain controls whose values are set in code below rather than
            // read from a form. They act only as flags that select header lines and SQL fragments.
            System.Windows.Forms.CheckBox chkIgnored = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.CheckBox chkPermitting = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.CheckBox chkACLimited = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.RadioButton chkStatusLetterDate = new System.Windows.Forms.RadioButton();
            chkIgnored.Checked = false;
            chkPermitting.Checked = true;
            // The only flag driven by a parameter: any non-empty mACLimit, whatever its value,
            // turns on the charge-limit note and the Charge > 0 condition.
            chkACLimited.Checked = !mACLimit.Equals("");
            chkStatusLetterDate.Checked = false;

            // Hyperlinks get no foreground or background colour and no underline, and the visited
            // style below reuses the same attribute object, so links look the same before and
            // after a click.
            C1.C1Preview.C1HyperlinkTextAttrs mTextAttrsHlinkNS = new C1.C1Preview.C1HyperlinkTextAttrs(System.Drawing.Color.Empty,  // foreground
                        System.Drawing.Color.Empty,  // background
                        false); // underline

            C1.C1Preview.RenderTable cRpt;
            C1.C1Preview.RenderTable r1;
            int i = 0;


            // These assignments go to class fields rather than locals, so they replace any fonts
            // another report method of this class left there. They must be set before the tables
            // below use them.
            fontHdr = new Font(mFontName, 12, FontStyle.Bold);
            fontBody = new Font(mFontName, 9, FontStyle.Regular);
            fontBodyBold = new Font(mFontName, 9, FontStyle.Bold);
            fontFooter = new Font(mFontName, 8, FontStyle.Regular);

            // InitializeComponent runs after the fonts are assigned and before any Report member
            // is used, and every later call goes through Report.
            InitializeComponent();

            // Everything from StartDoc to EndDoc builds the document; no output exists until
            // Generate and Export run at the end.
            Report.AllowNonReflowableDocs = true;
            Report.StartDoc();

            Report.Style.HyperlinkAttrs = mTextAttrsHlinkNS;
            Report.Style.VisitedHyperlinkAttrs = Report.Style.HyperlinkAttrs;

            Report.PageLayout.PageSettings.RightMargin = new C1.C1Preview.Unit(720, C1.C1Preview.UnitTypeEnum.Document);
            Report.PageLayout.PageSettings.LeftMargin = new C1.C1Preview.Unit(720, C1.C1Preview.UnitTypeEnum.Document);
            Report.PageLayout.PageSettings.TopMargin = new C1.C1Preview.Unit(720, C1.C1Preview.UnitTypeEnum.Document); // for 1/2 inch
            Report.PageLayout.PageSettings.BottomMargin = new C1.C1Preview.Unit(720, C1.C1Preview.UnitTypeEnum.Document);

            // The page header and footer repeat on every page. The footer timestamp is taken once,
            // when this line runs, so every page shows the same time.
            Report.PageLayout.PageHeader = new C1.C1Preview.RenderText("Dispatch Groups Statistics", C1.C1Preview.AlignHorzEnum.Center);
            Report.PageLayout.PageHeader.Style.Font = fontHdr;

            Report.PageLayout.PageFooter = new C1.C1Preview.RenderText(System.DateTime.Now.ToString(), C1.C1Preview.AlignHorzEnum.Left);
            // "[PageNo]" is a C1Preview text tag that is replaced with the current page number
            // when the page is rendered. It is right-aligned beside the left-aligned timestamp.
            Report.PageLayout.PageFooter.Children.Add(new C1.C1Preview.RenderText("[PageNo]", C1.C1Preview.AlignHorzEnum.Right));
            Report.PageLayout.PageFooter.Style.Font = fontFooter;

            // Body - Apply header criteria
            C1.C1Preview.RenderTable r = new C1.C1Preview.RenderTable(Report);
            r1 = new C1.C1Preview.RenderTable(Report);
            cRpt = new C1.C1Preview.RenderTable(Report);
            C1.C1Preview.RenderTable myTable = new C1.C1Preview.RenderTable(Report);

            // r is the criteria table at the top of the first page. Column 0 holds bold labels and
            // column 1 holds values, and the widths below leave column 1 the widest for long
            // agency names and incident-type lists.
            r.Style.Font = fontBody;

            r.Cols[0].Style.Font = fontBodyBold;
            r.Cols[0].Width = new C1.C1Preview.Unit(1500, C1.C1Preview.UnitTypeEnum.Document);
            r.Cols[1].Width = new C1.C1Preview.Unit(7000, C1.C1Preview.UnitTypeEnum.Document);
            r.Cols[2].Width = new C1.C1Preview.Unit(1000, C1.C1Preview.UnitTypeEnum.Document);
            r.Cols[3].Width = new C1.C1Preview.Unit(1000, C1.C1Preview.UnitTypeEnum.Document);

            r.Cells[0, 0].Text = "Agency:";
            // getAgencyFullName receives the raw parameter, including "<ALL>", and its result is
            // shown as is.
            r.Cells[0, 1].Text = myData.getAgencyFullName(mAgency1);

            r.Cells[1, 0].Text = "Date From:";
            r.Cells[1, 1].Text = dtFrom;

            r.Cells[2, 0].Text = "Date Thru:";
            r.Cells[2, 1].Text = dtThru;

            r.Cells[3, 0].Text = "Date Used:";
            r.Cells[3, 1].Text = "Action Date";

            // Rows 0 to 3 are fixed, so optional lines start at row 4 and i tracks the next free
            // row. Example: with mACLimit non-empty, row 4 is the charge-limit note and the first
            // dispatch code lands on row 5.
            i = 4;
            if (chkIgnored.Checked) {
                r.Cells[i, 0].Text = " ";
                r.Cells[i, 1].Text = "'Ignored Alarms' included in Counts";
                i++;
            }

            // The charge-limit note appears only when both flags are on. Since chkPermitting is
            // set to true above, in practice this depends only on mACLimit.
            if (chkACLimited.Checked) {
                if (chkPermitting.Checked) {
                    r.Cells[i, 0].Text = " ";
                    r.Cells[i, 1].Text = "Permitting-related actions limited to events with a charge > 0";
                    i++;
                }
            }

            int k = 0;
            // One header line per dispatch code, showing the category name (Text1) and its Notes
            // text, which is the incident-type list used in the queries below.
            for (k = 0; k < myList.Items.Count; k++) {
                r.Cells[i, 0].Text = myList.Items[k].SubItems[1].Text;
                r.Cells[i, 1].Text = myList.Items[k].SubItems[2].Text;
                i++;
            }

            Report.Body.Children.Add(r);

            // A line break rendered as a separate object gives vertical space between the criteria
            // table and the report table.
            Report.Body.Children.Add(new C1.C1Preview.RenderText("\r\n"));

            // Body -- Report contents
            cRpt.Cols[0].Width = new C1.C1Preview.Unit(2000, C1.C1Preview.UnitTypeEnum.Document);
            // cRpt is the single table that holds every section below. Columns 0 and 1 hold
            // labels, and columns 2 to 5 hold Count, Charged, Paid and Owed.
            cRpt.Cols[1].Width = new C1.C1Preview.Unit(2500, C1.C1Preview.UnitTypeEnum.Document);
            cRpt.Cols[2].Width = new C1.C1Preview.Unit(1500, C1.C1Preview.UnitTypeEnum.Document);
            cRpt.Cols[3].Width = new C1.C1Preview.Unit(1500, C1.C1Preview.UnitTypeEnum.Document);
            cRpt.Cols[4].Width = new C1.C1Preview.Unit(1500, C1.C1Preview.UnitTypeEnum.Document);
            cRpt.Cols[5].Width = new C1.C1Preview.Unit(1500, C1.C1Preview.UnitTypeEnum.Document);

            // Label columns are left-aligned and the four numeric columns are right-aligned, so
            // counts and currency line up on their last digit.
            cRpt.Cols[0].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Left;
            cRpt.Cols[1].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Left;
            cRpt.Cols[2].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Right;
            cRpt.Cols[3].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Right;
            cRpt.Cols[4].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Right;
            cRpt.Cols[5].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Right;

            // Set header row style
            cRpt.Rows.Insert(0, 1);
            // Row 0 becomes the section title below; its bold row font is overridden by the
            // 12-point cell font set there.
            cRpt.Rows[0].Style.Font = fontBodyBold;

            // The table is added to the body before its cells are filled. Every later cell write
            // goes into this same object, so the order of sections depends only on how i advances.
            Report.Body.Children.Add(cRpt);

            // With chkStatusLetterDate set to false, every date condition filters on ActionDate.
            // The alternative column name would be spliced into the same places.
            String mActionDate = " ActionDate ";
            if (chkStatusLetterDate.Checked) {
                mActionDate = " DateLetterSent ";
            }

            // Ignored actions are excluded from both dispatch breakdowns because chkIgnored is
            // false. The fragment ends in AND so that it can be dropped without breaking the WHERE
            // clause.
            String mAlarmIgnored = " ALARM_ACTIONS.IgnoreAlarm = 0 AND ";
            if (chkIgnored.Checked) {
                mAlarmIgnored = "";
            }

            // Row numbering restarts at 0 for cRpt; i now counts rows in this table, not in the
            // criteria table.
            i = 0;
            // Report contents --  Grouped by LetterType
            cRpt.Cells[i, 0].Text = "Breakdown of actions to Accounts grouped by Letter";
            // The title cell spans all six columns so that centring applies to the full table
            // width.
            cRpt.Cells[i, 0].SpanCols = 6;
            cRpt.Cells[i, 0].Style.Font = new System.Drawing.Font(mFontName, 12, FontStyle.Bold);
            cRpt.Cells[i, 0].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Center;
            i++;
            // Writing an empty string to column 0 is enough to give the table a spacer row at this
            // index.
            cRpt.Cells[i, 0].Text = "";
            i++;
            cRpt.Cells[i, 0].Text = "Category";
            cRpt.Cells[i, 1].Text = "Letter";
            cRpt.Cells[i, 2].Text = "Count";
            cRpt.Cells[i, 3].Text = "Charged";
            cRpt.Cells[i, 4].Text = "Paid";
            cRpt.Cells[i, 5].Text = "Owed";
            // Column-header row: the grey background marks it, and the same layout is repeated at
            // the top of every later section.
            cRpt.Rows[i].Style.BackColor = Color.LightGray;

            i++;
            // mCat1 variables hold section-wide totals across all categories, and mCat2 variables,
            // declared inside the loop, hold one category's subtotal. Refunded and Appealed are
            // accumulated but never printed; only Count, Charged, Paid and Owed appear.
            double mCat1Charged = 0.00; double mCat1Pymt = 0.00; double mCat1Refunded = 0.00; double mCat1Appealed = 0.00; double mCat1Owed = 0.00;
            int mAlarmCount = 0;

            int m = 0;
            // One block per dispatch code, in the order loaded from LU2_VALUES. Each block issues
            // its own query, so the number of queries equals the number of dispatch codes.
            for (m = 0; m < myList.Items.Count; m++) {
                double mCat2Charged = 0.00; double mCat2Pymt = 0.00; double mCat2Refunded = 0.00; double mCat2Appealed = 0.00; double mCat2Owed = 0.00;
                int mCat2AlarmCount = 0;
                string mCat = myList.Items[m].SubItems[1].Text;
                // Notes is placed verbatim inside IN ( ... ), so it must already be valid SQL list
                // text; an empty Notes value makes the statement invalid and the error reaches the
                // catch block.
                string mIncidentTypes = myList.Items[m].SubItems[2].Text;

                String mAgencyIncTypes = "";
                // The agency condition comes from the dispatch code's own Agency column, not from
                // mAgency1. A code stored with Agency "<ALL>" therefore counts actions from every
                // agency.
                if (!myList.Items[m].Text.Equals("<ALL>")) {
                    mAgencyIncTypes = " ALARM_ACTIONS.Agency = '" + myList.Items[m].Text.Replace("'", "''") + "' AND ";
                }

                // tOwed is Charge minus net payment (Payment minus Refund) minus Adjudication.
                // Example: Charge 100, Payment 60, Refund 10 and Adjudication 20 give 100 - (50 +
                // 20) = 30 owed. Rows are grouped by letter type, with the most frequent letter
                // first.
                dr = myData.myDataReader("SELECT ALARM_ACTIONS.LetterType, COUNT(*) As tCnt, SUM(ALARM_ACTIONS.Charge) As tCharged, SUM(ALARM_ACTIONS.Payment) As tPaid, SUM(ALARM_ACTIONS.Refund) As tRefunded, SUM(ALARM_ACTIONS.Adjudication) As tAppealed, SUM(Charge - ((payment - refund) + adjudication)) As tOwed FROM ALARM_ACTIONS, ALARM_RESPONSES WHERE ALARM_ACTIONS.CaseNo = ALARM_RESPONSES.CaseNo AND "
                    + mAlarmIgnored + mAgencyIncTypes + " " + mActionDate + " BETWEEN " + myData.searchDate(dtFrom) + " AND " + myData.searchDate(dtThru)
                    + " AND IncidentType IN (" + mIncidentTypes + ") GROUP By ALARM_ACTIONS.LetterType ORDER By COUNT(*) DESC");

                    while (dr.Read()) {
                    int mCount = Convert.ToInt32(dr["tCnt"].ToString());
                    double mCharged = Convert.ToDouble(dr["tCharged"].ToString());
                    double mPaid = Convert.ToDouble(dr["tPaid"].ToString());
                    double mRefunded = Convert.ToDouble(dr["tRefunded"].ToString());
                    double mAppealed = Convert.ToDouble(dr["tAppealed"].ToString());
                    double mOwed = Convert.ToDouble(dr["tOwed"].ToString());

                    // Each row feeds both levels at once. Example: two letter types with counts 5
                    // and 3 and charges $100 and $50 give a category subtotal of 8 and $150, and
                    // the same amounts are added to the section totals.
                    mCat2AlarmCount = mCat2AlarmCount + mCount;
                    mCat2Charged = mCat2Charged + mCharged;
                    mCat2Pymt = mCat2Pymt + mPaid;
                    mCat2Refunded = mCat2Refunded + mRefunded;
                    mCat2Appealed = mCat2Appealed + mAppealed;
                    mCat2Owed = mCat2Owed + mOwed;

                    mAlarmCount = mAlarmCount + mCount;
                    mCat1Charged = mCat1Charged + mCharged;
                    mCat1Pymt = mCat1Pymt + mPaid;
                    mCat1Refunded = mCat1Refunded + mRefunded;
                    mCat1Appealed = mCat1Appealed + mAppealed;
                    mCat1Owed = mCat1Owed + mOwed;

                    // The category name is repeated on every detail row rather than shown once per
                    // block. Amounts are formatted with "C", so the currency symbol follows the
                    // current culture.
                    cRpt.Cells[i, 0].Text = mCat;
                    cRpt.Cells[i, 1].Text = dr["LetterType"].ToString();
                    cRpt.Cells[i, 2].Text = mCount.ToString();
                    cRpt.Cells[i, 3].Text = mCharged.ToString("C");
                    cRpt.Cells[i, 4].Text = mPaid.ToString("C");
                    cRpt.Cells[i, 5].Text = mOwed.ToString("C");
                    i++;
                }
                // Closed before the next category reassigns dr.
                dr.Close();

                // The subtotal row is written even when the query returned no rows, so an empty
                // category still shows a count of 0 and $0.00 amounts.
                cRpt.Cells[i, 0].Text = "Subtotals";
                cRpt.Cells[i, 2].Text = mCat2AlarmCount.ToString();
                cRpt.Cells[i, 3].Text = mCat2Charged.ToString("C");
                cRpt.Cells[i, 4].Text = mCat2Pymt.ToString("C");
                cRpt.Cells[i, 5].Text = mCat2Owed.ToString("C");
                cRpt.Rows[i].Style.Font = fontBodyBold;
                i++;

                cRpt.Cells[i, 0].Text = " ";
                i++;
            }

            // Section totals are the sums of all category subtotals; with no dispatch codes at
            // all, only this zero row follows the column headers.
            cRpt.Cells[i, 0].Text = "Totals";
            cRpt.Cells[i, 2].Text = mAlarmCount.ToString();
            cRpt.Cells[i, 3].Text = mCat1Charged.ToString("C");
            cRpt.Cells[i, 4].Text = mCat1Pymt.ToString("C");
            cRpt.Cells[i, 5].Text = mCat1Owed.ToString("C");
            cRpt.Rows[i].Style.Font = fontBodyBold;
            i++;

            cRpt.Cells[i, 0].Text = " ";
            // MustBreak on this spacer row makes the alarm-count section start on a new page.
            cRpt.Rows[i].PageBreakBehavior = C1.C1Preview.PageBreakBehaviorEnum.MustBreak;
            i++;

            // Report contents -- Grouped by AlarmCount
            cRpt.Cells[i, 0].Text = "Breakdown of actions to Accounts grouped by Alarm Count";
            // The second section repeats the letter-type section with the same filters, the same
            // categories and the same accumulators, but groups by each action's AlarmCount value.
            cRpt.Cells[i, 0].SpanCols = 6;
            cRpt.Cells[i, 0].Style.Font = new System.Drawing.Font(mFontName, 12, FontStyle.Bold);
            cRpt.Cells[i, 0].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Center;

            i++;
            cRpt.Cells[i, 0].Text = "Category";
            cRpt.Cells[i, 1].Text = "Alarm Count*";
            cRpt.Cells[i, 2].Text = "Count";
            cRpt.Cells[i, 3].Text = "Charged";
            cRpt.Cells[i, 4].Text = "Paid";
            cRpt.Cells[i, 5].Text = "Owed";
            cRpt.Rows[i].Style.BackColor = Color.LightGray;

            i++;
            // The section totals are reset here, and the loop redeclares the mCat2 subtotals per
            // category, so nothing carries over from the letter-type section.
            mCat1Charged = 0.00; mCat1Pymt = 0.00; mCat1Refunded = 0.00; mCat1Appealed = 0.00; mCat1Owed = 0.00;
            mAlarmCount = 0;
            
            for (m = 0; m < myList.Items.Count; m++) {
                double mCat2Charged = 0.00; double mCat2Pymt = 0.00; double mCat2Refunded = 0.00; double mCat2Appealed = 0.00; double mCat2Owed = 0.00;
                int mCat2AlarmCount = 0;
                string mCat = myList.Items[m].SubItems[1].Text;
                string mIncidentTypes = myList.Items[m].SubItems[2].Text;

                String mAgencyIncTypes = "";
                if (!myList.Items[m].Text.Equals("<ALL>")) {
                    mAgencyIncTypes = " ALARM_ACTIONS.Agency = '" + myList.Items[m].Text.Replace("'", "''") + "' AND ";
                }

                // Identical to the letter-type query except for the grouping column. Ordering by
                // AlarmCount ascending lists the lowest counts, including any 0 rows explained by
                // the footnote, first in each category.
                dr = myData.myDataReader("SELECT ALARM_ACTIONS.AlarmCount, COUNT(*) As tCnt, SUM(ALARM_ACTIONS.Charge) As tCharged, SUM(ALARM_ACTIONS.Payment) As tPaid, SUM(ALARM_ACTIONS.Refund) As tRefunded, SUM(ALARM_ACTIONS.Adjudication) As tAppealed, SUM(Charge - ((payment - refund) + adjudication)) As tOwed FROM ALARM_ACTIONS, ALARM_RESPONSES WHERE ALARM_ACTIONS.CaseNo = ALARM_RESPONSES.CaseNo AND " 
                    + mAlarmIgnored + mAgencyIncTypes + " " + mActionDate + " BETWEEN " + myData.searchDate(dtFrom) + " AND " + myData.searchDate(dtThru)
                    + " AND IncidentType IN (" + mIncidentTypes + ") GROUP By ALARM_ACTIONS.AlarmCount ORDER By ALARM_ACTIONS.AlarmCount");

                while (dr.Read()) {
                    int mCount = Convert.ToInt32(dr["tCnt"].ToString());
                    double mCharged = Convert.ToDouble(dr["tCharged"].ToString());
                    double mPaid = Convert.ToDouble(dr["tPaid"].ToString());
                    double mRefunded = Convert.ToDouble(dr["tRefunded"].ToString());
                    double mAppealed = Convert.ToDouble(dr["tAppealed"].ToString());
                    double mOwed = Convert.ToDouble(dr["tOwed"].ToString());

                    mCat2AlarmCount = mCat2AlarmCount + mCount;
                    mCat2Charged = mCat2Charged + mCharged;
                    mCat2Pymt = mCat2Pymt + mPaid;
                    mCat2Refunded = mCat2Refunded + mRefunded;
                    mCat2Appealed = mCat2Appealed + mAppealed;
                    mCat2Owed = mCat2Owed + mOwed;

                    mAlarmCount = mAlarmCount + mCount;
                    mCat1Charged = mCat1Charged + mCharged;
                    mCat1Pymt = mCat1Pymt + mPaid;
                    mCat1Refunded = mCat1Refunded + mRefunded;
                    mCat1Appealed = mCat1Appealed + mAppealed;
                    mCat1Owed = mCat1Owed + mOwed;

                    cRpt.Cells[i, 0].Text = mCat;
                    // The AlarmCount value is shown as stored and is the grouping key; column 2
                    // still holds the number of actions with that count.
                    cRpt.Cells[i, 1].Text = dr["AlarmCount"].ToString();
                    cRpt.Cells[i, 2].Text = mCount.ToString();
                    cRpt.Cells[i, 3].Text = mCharged.ToString("C");
                    cRpt.Cells[i, 4].Text = mPaid.ToString("C");
                    cRpt.Cells[i, 5].Text = mOwed.ToString("C");
                    i++;
                }

                dr.Close();

                // As in the first section, the subtotal and spacer rows appear for each category,
                // even one with no matching actions.
                cRpt.Cells[i, 0].Text = "Subtotals";
                cRpt.Cells[i, 2].Text = mCat2AlarmCount.ToString();
                cRpt.Cells[i, 3].Text = mCat2Charged.ToString("C");
                cRpt.Cells[i, 4].Text = mCat2Pymt.ToString("C");
                cRpt.Cells[i, 5].Text = mCat2Owed.ToString("C");
                cRpt.Rows[i].Style.Font = fontBodyBold;
                i++;

                cRpt.Cells[i, 0].Text = " ";
                i++;
            }

            cRpt.Cells[i, 0].Text = "Totals";
            cRpt.Cells[i, 2].Text = mAlarmCount.ToString();
            cRpt.Cells[i, 3].Text = mCat1Charged.ToString("C");
            cRpt.Cells[i, 4].Text = mCat1Pymt.ToString("C");
            cRpt.Cells[i, 5].Text = mCat1Owed.ToString("C");
            cRpt.Rows[i].Style.Font = fontBodyBold;
            i++;

            cRpt.Cells[i, 0].Text = " ";
            i++;

            // This footnote explains the asterisk on the "Alarm Count*" column header.
            cRpt.Cells[i, 0].Text = "* '0' count indicates ignored or successfully appealed alarm calls";
            cRpt.Cells[i, 0].SpanCols = 6;
            cRpt.Cells[i, 0].Style.Font = new System.Drawing.Font(mFontName, 8, FontStyle.Regular);
            i++;

            // chkPermitting is set to true above, so this block of three location-type tables
            // always runs.
            if (chkPermitting.Checked) {
                // Skipping one row before setting MustBreak leaves the row after the footnote
                // empty, and the next section starts on a new page at the row below.
                i++; 
                cRpt.Rows[i].PageBreakBehavior = C1.C1Preview.PageBreakBehaviorEnum.MustBreak;

                // Report contents -- Grouped by LocationType
                cRpt.Cells[i, 0].Text = " ";
                i++;

                // This title uses a 14-point font, larger than the 12-point titles of the dispatch
                // sections.
                cRpt.Cells[i, 0].Text = "Breakdown of all actions to accounts grouped by Location Type";
                cRpt.Cells[i, 0].SpanCols = 6;
                cRpt.Cells[i, 0].Style.Font = new System.Drawing.Font(mFontName, 14, FontStyle.Bold);
                cRpt.Cells[i, 0].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Center;
                i++;
                cRpt.Cells[i, 0].Text = " ";
                i++;

                cRpt.Cells[i, 0].Text = "Location";
                cRpt.Cells[i, 1].Text = "Action";
                cRpt.Cells[i, 2].Text = "Count";
                cRpt.Cells[i, 3].Text = "Charged";
                cRpt.Cells[i, 4].Text = "Paid";
                cRpt.Cells[i, 5].Text = "Owed";
                cRpt.Rows[i].Style.BackColor = Color.LightGray;

                i++;
                // mLoc variables hold one location type's subtotal, and the reused mCat1 and
                // mAlarmCount variables hold this table's grand total.
                int mLocationPermits = 0;
                double mLocPermitCharges = 0; double mLocPermitsPayments = 0; double mLocPermitsOwed = 0;
                mCat1Charged = 0; mCat1Pymt = 0; mCat1Owed = 0;
                mAlarmCount = 0;
                string mAgencyIncTypes = "";

                // Unlike the dispatch sections, the location tables filter by the mAgency1
                // parameter and issue one query for all rows rather than one per dispatch code.
                if (!mAgency1.Equals("<ALL>")) {
                    mAgencyIncTypes = " ALARM_ACTIONS.Agency = '" + mAgency1.Replace("'", "''") + "' AND ";
                }
                // This query has no incident-type or ignored-alarm filter. Actions are matched to
                // ALARM_LICENSES by AlarmNo, so only actions with a matching license row are
                // counted. Grouping and ordering by LocationType first lets the loop detect group
                // changes.
                dr = myData.myDataReader("SELECT ALARM_LICENSES.LocationType, ALARM_ACTIONS.LetterType, COUNT(*) As tCnt, SUM(ALARM_ACTIONS.Charge) As tCharged, SUM(ALARM_ACTIONS.Payment) As tPaid, SUM(ALARM_ACTIONS.Charge - ((ALARM_ACTIONS.payment - ALARM_ACTIONS.refund) + ALARM_ACTIONS.adjudication)) As tOwed FROM ALARM_ACTIONS, ALARM_LICENSES WHERE ALARM_ACTIONS.AlarmNo = ALARM_LICENSES.AlarmNo AND "
                    + mAgencyIncTypes + " " + mActionDate + " BETWEEN " + myData.searchDate(dtFrom) + " AND " + myData.searchDate(dtThru) + " GROUP By ALARM_LICENSES.LocationType, ALARM_ACTIONS.LetterType ORDER By ALARM_LICENSES.LocationType, ALARM_ACTIONS.LetterType");

                // Control-break loop: rows arrive sorted by LocationType, so a change in that
                // value marks the end of a group, whose subtotal is written before the new row.
                String mLocationType = "";
                while (dr.Read()) {
                    // An empty string doubles as "no group seen yet". Rows whose LocationType is
                    // empty therefore do not start a group of their own and are totalled with the
                    // group that follows them.
                    if (mLocationType.Equals("")) {
                        mLocationType = dr["LocationType"].ToString();
                    }
                    // When the location type changes, the finished group's subtotal and a spacer
                    // are written and the accumulators are cleared before the current row is
                    // counted. Example: types A, A, B write A's subtotal just before the first B
                    // row.
                    if (!dr["LocationType"].ToString().Equals(mLocationType)) {
                        cRpt.Cells[i, 0].Text = "Subtotal";
                        cRpt.Cells[i, 2].Text = mLocationPermits.ToString();
                        cRpt.Cells[i, 3].Text = mLocPermitCharges.ToString("C");
                        cRpt.Cells[i, 4].Text = mLocPermitsPayments.ToString("C");
                        cRpt.Cells[i, 5].Text = mLocPermitsOwed.ToString("C");
                        cRpt.Rows[i].Style.Font = fontBodyBold;
                        i++;
                        cRpt.Cells[i, 0].Text = " ";
                        mLocationPermits = 0;
                        mLocPermitCharges = 0;
                        mLocPermitsPayments = 0;
                        mLocPermitsOwed = 0;
                        i++;
                        mLocationType = dr["LocationType"].ToString();
                    }

                    String mLocTypes = dr["LocationType"].ToString();
                    String mLetterType = dr["LetterType"].ToString();
                    int mCount = Convert.ToInt32(dr["tCnt"].ToString());
                    double mCharged = Convert.ToDouble(dr["tCharged"].ToString());
                    double mPaid = Convert.ToDouble(dr["tPaid"].ToString());
                    double mOwed = Convert.ToDouble(dr["tOwed"].ToString());

                    // The grand total and the current location subtotal grow together, so the
                    // grand total equals the sum of all printed subtotals.
                    mAlarmCount = mAlarmCount + mCount;
                    mCat1Charged = mCat1Charged + mCharged;
                    mCat1Pymt = mCat1Pymt + mPaid;
                    mCat1Owed = mCat1Owed + mOwed;
                    mLocationPermits = mLocationPermits + mCount;
                    mLocPermitCharges = mLocPermitCharges + mCharged;
                    mLocPermitsPayments = mLocPermitsPayments + mPaid;
                    mLocPermitsOwed = mLocPermitsOwed + mOwed;

                    cRpt.Cells[i, 0].Text = mLocTypes;
                    cRpt.Cells[i, 1].Text = mLetterType;
                    cRpt.Cells[i, 2].Text = mCount.ToString();
                    cRpt.Cells[i, 3].Text = mCharged.ToString("C");
                    cRpt.Cells[i, 4].Text = mPaid.ToString("C");
                    cRpt.Cells[i, 5].Text = mOwed.ToString("C");
                    i++;
                }
                // The last group never meets a change in location type inside the loop, so its
                // subtotal is written here after the reader closes. With no rows, this prints a
                // zero subtotal.
                dr.Close();
                cRpt.Cells[i, 0].Text = "Subtotal";
                cRpt.Cells[i, 2].Text = mLocationPermits.ToString();
                cRpt.Cells[i, 3].Text = mLocPermitCharges.ToString("C");
                cRpt.Cells[i, 4].Text = mLocPermitsPayments.ToString("C");
                cRpt.Cells[i, 5].Text = mLocPermitsOwed.ToString("C");
                cRpt.Rows[i].Style.Font = fontBodyBold;
                mLocationPermits = 0;
                mLocPermitCharges = 0;
                mLocPermitsPayments = 0;
                i++;
                cRpt.Cells[i, 0].Text = " ";
                i++;

                // Grand totals for the whole location table, accumulated row by row rather than
                // from the subtotals.
                cRpt.Cells[i, 0].Text = "Grand Totals";
                cRpt.Cells[i, 2].Text = mAlarmCount.ToString();
                cRpt.Cells[i, 3].Text = mCat1Charged.ToString("C");
                cRpt.Cells[i, 4].Text = mCat1Pymt.ToString("C");
                cRpt.Cells[i, 5].Text = mCat1Owed.ToString("C");
                cRpt.Rows[i].Style.Font = fontBodyBold;
                i++;
                // This row is left blank so that the status-letter table starts on a new page.
                cRpt.Rows[i].PageBreakBehavior = C1.C1Preview.PageBreakBehaviorEnum.MustBreak;

                // ----------------------------------  STATUS LETTERS STUFF
                // -- Report of All Account Action LetterTypes for Date Range
                cRpt.Cells[i, 0].Text = " ";
                i++;
                // The title includes both date bounds, because this table counts only actions
                // dated within the range.
                cRpt.Cells[i, 0].Text = "Permitting-related actions between " + dtFrom + " thru " + dtThru;
                cRpt.Cells[i, 0].SpanCols = 6;
                cRpt.Cells[i, 0].Style.Font = new System.Drawing.Font(mFontName, 14, FontStyle.Bold);
                cRpt.Cells[i, 0].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Center;
                i++;
                cRpt.Cells[i, 0].Text = " ";
                i++;

                // The embedded "\r\n" splits each column header over two lines inside its narrow
                // column.
                cRpt.Cells[i, 0].Text = "Location\r\nType";
                cRpt.Cells[i, 1].Text = "Account\r\nAction";
                cRpt.Cells[i, 2].Text = "Count";
                cRpt.Cells[i, 3].Text = "Charged\r\nDate Range";
                cRpt.Cells[i, 4].Text = "Paid\r\nTo Date";
                cRpt.Cells[i, 5].Text = "Owed\r\nTo Date";
                cRpt.Rows[i].Style.BackColor = Color.LightGray;

                i++;
                // The location and grand-total accumulators are cleared again, because this table
                // reuses the same variables as the previous one.
                mLocationPermits = 0;
                mLocPermitCharges = 0; mLocPermitsPayments = 0; mLocPermitsOwed = 0;
                mAlarmCount = 0;
                mCat1Charged = 0; mCat1Pymt = 0; mCat1Owed = 0;

                // When mACLimit is non-empty, only actions with a positive charge are counted,
                // matching the note written in the criteria table.
                String mACLimitT = "";
                if (chkACLimited.Checked) {
                    mACLimitT = " ALARM_ACTIONS.Charge > 0 AND ";
                }

                mAgencyIncTypes = "";

                if (!mAgency1.Equals("<ALL>")) {
                    mAgencyIncTypes = " ALARM_ACTIONS.Agency = '" + mAgency1.Replace("'", "''") + "' AND ";
                }
                    // Same shape as the location query, plus the optional Charge > 0 filter and a
                    // subquery that keeps only letter types whose LetterUse in LU2_ALARM_LETTERS
                    // is 'AR Status'.
                    dr = myData.myDataReader("SELECT ALARM_LICENSES.LocationType, ALARM_ACTIONS.LetterType, COUNT(*) As tCnt, SUM(ALARM_ACTIONS.Charge) As tCharged, SUM(ALARM_ACTIONS.Payment) As tPaid, SUM(ALARM_ACTIONS.Charge - ((ALARM_ACTIONS.payment - ALARM_ACTIONS.refund) + ALARM_ACTIONS.adjudication)) As tOwed FROM ALARM_ACTIONS, ALARM_LICENSES WHERE ALARM_ACTIONS.AlarmNo = ALARM_LICENSES.AlarmNo AND " 
                        + mACLimitT + mAgencyIncTypes + " " + mActionDate + " BETWEEN " + myData.searchDate(dtFrom) + " AND " + myData.searchDate(dtThru) + " AND ALARM_ACTIONS.LetterType IN (SELECT LetterType FROM LU2_ALARM_LETTERS WHERE LetterUse = 'AR Status') GROUP By ALARM_LICENSES.LocationType, ALARM_ACTIONS.LetterType ORDER By ALARM_LICENSES.LocationType, ALARM_ACTIONS.LetterType");

                    // The control-break key must be cleared, or the first row would be compared
                    // with the last location type from the previous table and emit an empty
                    // subtotal.
                    mLocationType = "";
                while (dr.Read()) {
                    if (mLocationType.Equals("")) {
                        mLocationType = dr["LocationType"].ToString();
                    }

                    if (!dr["LocationType"].ToString().Equals(mLocationType)) {
                        cRpt.Cells[i, 0].Text = "Subtotal";
                        cRpt.Cells[i, 2].Text = mLocationPermits.ToString();
                        cRpt.Cells[i, 3].Text = mLocPermitCharges.ToString("C");
                        cRpt.Cells[i, 4].Text = mLocPermitsPayments.ToString("C");
                        cRpt.Cells[i, 5].Text = mLocPermitsOwed.ToString("C");
                        cRpt.Rows[i].Style.Font = fontBodyBold;
                        i++;
                        cRpt.Cells[i, 0].Text = " ";
                        mLocationPermits = 0;
                        mLocPermitCharges = 0;
                        mLocPermitsPayments = 0;
                        mLocPermitsOwed = 0;
                        i++;
                        mLocationType = dr["LocationType"].ToString();
                    }

                    String mLocTypes = dr["LocationType"].ToString();
                    String mLetterType = dr["LetterType"].ToString();
                    int mCount = Convert.ToInt32(dr["tCnt"].ToString());
                    double mCharged = Convert.ToDouble(dr["tCharged"].ToString());
                    double mPaid = Convert.ToDouble(dr["tPaid"].ToString());
                    double mOwed = Convert.ToDouble(dr["tOwed"].ToString());

                    mAlarmCount = mAlarmCount + mCount;
                    mCat1Charged = mCat1Charged + mCharged;
                    mCat1Pymt = mCat1Pymt + mPaid;
                    mCat1Owed = mCat1Owed + mOwed;
                    mLocationPermits = mLocationPermits + mCount;
                    mLocPermitCharges = mLocPermitCharges + mCharged;
                    mLocPermitsPayments = mLocPermitsPayments + mPaid;
                    mLocPermitsOwed = mLocPermitsOwed + mOwed;

                    cRpt.Cells[i, 0].Text = mLocTypes;
                    cRpt.Cells[i, 1].Text = mLetterType;
                    cRpt.Cells[i, 2].Text = mCount.ToString();
                    cRpt.Cells[i, 3].Text = mCharged.ToString("C");
                    cRpt.Cells[i, 4].Text = mPaid.ToString("C");
                    cRpt.Cells[i, 5].Text = mOwed.ToString("C");
                    i++;
                }

                dr.Close();
                // Final subtotal for the last location type, written after the loop for the same
                // reason as in the previous table.
                cRpt.Cells[i, 0].Text = "Subtotal";
                cRpt.Cells[i, 2].Text = mLocationPermits.ToString();
                cRpt.Cells[i, 3].Text = mLocPermitCharges.ToString("C");
                cRpt.Cells[i, 4].Text = mLocPermitsPayments.ToString("C");
                cRpt.Cells[i, 5].Text = mLocPermitsOwed.ToString("C");
                cRpt.Rows[i].Style.Font = fontBodyBold;
                mLocationPermits = 0;
                mLocPermitCharges = 0;
                mLocPermitsPayments = 0;
                i++;
                cRpt.Cells[i, 0].Text = " ";
                i++;

                // Grand totals for the date-range table; the next table reuses the same variables
                // after resetting them.
                cRpt.Cells[i, 0].Text = "Account\r\nGrand Totals";
                cRpt.Cells[i, 2].Text = mAlarmCount.ToString();
                cRpt.Cells[i, 3].Text = mCat1Charged.ToString("C");
                cRpt.Cells[i, 4].Text = mCat1Pymt.ToString("C");
                cRpt.Cells[i, 5].Text = mCat1Owed.ToString("C");
                cRpt.Rows[i].Style.Font = fontBodyBold;
                i++;

                cRpt.Cells[i, 0].Text = " ";
                i++;

                // -- Report of All Account Action LetterTypes Outstanding as of Date
                cRpt.Cells[i, 0].Text = "Permitting-related actions through " + dtThru;
                // The third table counts the same status-letter actions cumulatively, from the
                // earliest dated action up to dtThru.
                cRpt.Cells[i, 0].SpanCols = 6;
                cRpt.Cells[i, 0].Style.Font = new System.Drawing.Font(mFontName, 14, FontStyle.Bold);
                cRpt.Cells[i, 0].Style.TextAlignHorz = C1.C1Preview.AlignHorzEnum.Center;
                i++;
                cRpt.Cells[i, 0].Text = " ";
                i++;

                cRpt.Cells[i, 0].Text = "Location\r\nType";
                cRpt.Cells[i, 1].Text = "Account\r\nAction";
                cRpt.Cells[i, 2].Text = "Count";
                // The Charged header names dtThru, because the charge total covers every matching
                // action on or before that date, not just the range.
                cRpt.Cells[i, 3].Text = "Charged\r\nthru " + dtThru;
                cRpt.Cells[i, 4].Text = "Paid\r\nTo Date";
                cRpt.Cells[i, 5].Text = "Owed\r\nTo Date";
                cRpt.Rows[i].Style.BackColor = Color.LightGray;
                i++;

                // Accumulators are cleared again so that this table's totals cover only its own
                // rows.
                mLocationPermits = 0;
                mLocPermitCharges = 0; mLocPermitsPayments = 0; mLocPermitsOwed = 0;
                mAlarmCount = 0;
                mCat1Charged = 0; mCat1Pymt = 0; mCat1Owed = 0;

                mAgencyIncTypes = "";
                if (!mAgency1.Equals("<ALL>")) {
                    mAgencyIncTypes = " ALARM_ACTIONS.Agency = '" + mAgency1.Replace("'", "''") + "' AND ";
                }
                // There is no lower date bound: every action dated on or before dtThru counts. The
                // IS NULL test leaves out actions with no date. The charge limit, agency and 'AR
                // Status' filters match the date-range table.
                dr = myData.myDataReader("SELECT ALARM_LICENSES.LocationType, ALARM_ACTIONS.LetterType, COUNT(*) As tCnt, SUM(ALARM_ACTIONS.Charge) As tCharged, SUM(ALARM_ACTIONS.Payment) As tPaid, SUM(ALARM_ACTIONS.Charge - ((ALARM_ACTIONS.payment - ALARM_ACTIONS.refund) + ALARM_ACTIONS.adjudication)) As tOwed FROM ALARM_ACTIONS, ALARM_LICENSES WHERE ALARM_ACTIONS.AlarmNo = ALARM_LICENSES.AlarmNo AND " 
                    + mACLimitT + mAgencyIncTypes + " "
                    + mActionDate + " <= " + myData.searchDate(dtThru) + " AND (Not " + mActionDate + " Is Null) " 
                    + "AND ALARM_ACTIONS.LetterType IN (SELECT LetterType FROM LU2_ALARM_LETTERS WHERE LetterUse = 'AR Status') " 
                    + "GROUP By ALARM_LICENSES.LocationType, ALARM_ACTIONS.LetterType ORDER By ALARM_LICENSES.LocationType, ALARM_ACTIONS.LetterType");


                // Reset so that the first row of this table starts a fresh group rather than
                // closing one from the previous table.
                mLocationType = "";
                while (dr.Read()) {
                    if (mLocationType.Equals("")) {
                        mLocationType = dr["LocationType"].ToString();
                    }

                    if (!dr["LocationType"].ToString().Equals(mLocationType)) {
                        cRpt.Cells[i, 0].Text = "Subtotal";
                        cRpt.Cells[i, 2].Text = mLocationPermits.ToString();
                        cRpt.Cells[i, 3].Text = mLocPermitCharges.ToString("C");
                        cRpt.Cells[i, 4].Text = mLocPermitsPayments.ToString("C");
                        cRpt.Cells[i, 5].Text = mLocPermitsOwed.ToString("C");
                        cRpt.Rows[i].Style.Font = fontBodyBold;
                        i++;
                        cRpt.Cells[i, 0].Text = " ";
                        mLocationPermits = 0;
                        mLocPermitCharges = 0;
                        mLocPermitsPayments = 0;
                        mLocPermitsOwed = 0;
                        i++;
                        mLocationType = dr["LocationType"].ToString();
                    }

                    String mLocTypes = dr["LocationType"].ToString();
                    String mLetterType = dr["LetterType"].ToString();
                    int mCount = Convert.ToInt32(dr["tCnt"].ToString());
                    double mCharged = Convert.ToDouble(dr["tCharged"].ToString());
                    double mPaid = Convert.ToDouble(dr["tPaid"].ToString());
                    double mOwed = Convert.ToDouble(dr["tOwed"].ToString());

                    mAlarmCount = mAlarmCount + mCount;
                    mCat1Charged = mCat1Charged + mCharged;
                    mCat1Pymt = mCat1Pymt + mPaid;
                    mCat1Owed = mCat1Owed + mOwed;
                    mLocationPermits = mLocationPermits + mCount;
                    mLocPermitCharges = mLocPermitCharges + mCharged;
                    mLocPermitsPayments = mLocPermitsPayments + mPaid;
                    mLocPermitsOwed = mLocPermitsOwed + mOwed;

                    cRpt.Cells[i, 0].Text = mLocTypes;
                    cRpt.Cells[i, 1].Text = mLetterType;
                    cRpt.Cells[i, 2].Text = mCount.ToString();
                    cRpt.Cells[i, 3].Text = mCharged.ToString("C");
                    cRpt.Cells[i, 4].Text = mPaid.ToString("C");
                    cRpt.Cells[i, 5].Text = mOwed.ToString("C");
                    i++;
                }
                dr.Close();
                // Final subtotal for the last location type in the cumulative table.
                cRpt.Cells[i, 0].Text = "Subtotal";
                cRpt.Cells[i, 2].Text = mLocationPermits.ToString();
                cRpt.Cells[i, 3].Text = mLocPermitCharges.ToString("C");
                cRpt.Cells[i, 4].Text = mLocPermitsPayments.ToString("C");
                cRpt.Cells[i, 5].Text = mLocPermitsOwed.ToString("C");
                cRpt.Rows[i].Style.Font = fontBodyBold;
                mLocationPermits = 0;
                mLocPermitCharges = 0;
                mLocPermitsPayments = 0;
                i++;
                cRpt.Cells[i, 0].Text = " ";
                i++;

                // The last row of the table; nothing is written after it, and no page break
                // follows.
                cRpt.Cells[i, 0].Text = "Account\r\nGrand Totals";
                cRpt.Cells[i, 2].Text = mAlarmCount.ToString();
                cRpt.Cells[i, 3].Text = mCat1Charged.ToString("C");
                cRpt.Cells[i, 4].Text = mCat1Pymt.ToString("C");
                cRpt.Cells[i, 5].Text = mCat1Owed.ToString("C");
                cRpt.Rows[i].Style.Font = fontBodyBold;
            } // End Location Type Section

            // EndDoc closes the document built since StartDoc; Generate then lays it out again,
            // reloading document info, before export.
            Report.EndDoc();
            Report.Generate(C1.C1Preview.RefreshModeEnum.ReloadDocumentInfo);

            // Export writes the generated document to mPDFPath; the method's result is only this
            // path, so a caller reads the file from there.
            Report.Export(mPDFPath);

            return mPDFPath;
        } catch (Exception) {
            // Only the most recently assigned reader can still be open here, because each earlier
            // one was closed before dr was reassigned. Using "throw;" keeps the original stack
            // trace for the caller.
            if (dr != null) { dr.Close(); }
            throw;
        }
    }
}
