/*
 * Builds PDF reports with the C1 preview library for the partial myReports class. paymentTally
 * selects payments and escrow credits from ALARM_PAYMENTS in a date range, optionally for one
 * agency. It lays them into one table, grouped by the value of the created column, with a totals
 * row per group, then adds a page of sums by PaymentType and PaymentType2. doCaseNo finds one
 * ALARM_RESPONSES row by case number, lists its non-blank fields and appends the related
 * ALARM_LICENSES record. Both call InitializeComponent before setting up Report, then run
 * StartDoc, fill Body, EndDoc, Generate and Export to mPDFFile, and return that path, or "" when
 * nothing was exported.
 */
using System;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using C1.C1Preview;
using System.Drawing;
public partial class myReports
{
    /// <summary>
    /// Returns mPDFFile after exporting, or "" when either date is empty or no payment row matches;
    /// mAgency1 is either the literal "&lt;ALL&gt;" or a single agency value.
    /// </summary>
    public string paymentTally(string mAgency1, string dtFrom, string dtThru, string mPDFFile, string mConnection)
    {
        // Returns before InitializeComponent, so no report state is touched for an empty date.
        if (dtFrom.Equals(string.Empty) || dtThru.Equals(string.Empty))
        {
            return "";
        }
        // mLabel names the column used three ways: the BETWEEN filter of the main query, the group
        // key read at 169, and the "Date Used" title cell; the summary queries at 302 and 303 name
        // created directly instead.
        string mLabel = "Created";

        // Must come before the Report settings below so they apply to the document
        // InitializeComponent prepares.
        InitializeComponent();
        myDataAccess data = new myDataAccess(mConnection);
        // The same attribute object is assigned to visited links at 31, so visited and unvisited
        // links render identically.
        C1HyperlinkTextAttrs lnkUnVisited = new C1HyperlinkTextAttrs(System.Drawing.Color.Empty, System.Drawing.Color.Empty, false);
        System.Drawing.Font fontTitle = new System.Drawing.Font(mFontName, 12, System.Drawing.FontStyle.Bold);
        System.Drawing.Font fontText = new System.Drawing.Font(mFontName, 9, System.Drawing.FontStyle.Regular);
        System.Drawing.Font fontBold = new System.Drawing.Font(mFontName, 10, System.Drawing.FontStyle.Bold);
        System.Drawing.Font fontNormal = new System.Drawing.Font(mFontName, 8, System.Drawing.FontStyle.Regular);
        Report.AllowNonReflowableDocs = true;
        Report.StartDoc();
        Report.Style.HyperlinkAttrs = lnkUnVisited;
        Report.Style.VisitedHyperlinkAttrs = Report.Style.HyperlinkAttrs;
        // 720 twips is half an inch (1440 twips per inch) on every side.
        Report.PageLayout.PageSettings.RightMargin = new Unit(720, UnitTypeEnum.Twip);
        Report.PageLayout.PageSettings.LeftMargin = new Unit(720, UnitTypeEnum.Twip);
        Report.PageLayout.PageSettings.TopMargin = new Unit(720, UnitTypeEnum.Twip);
        Report.PageLayout.PageSettings.BottomMargin = new Unit(720, UnitTypeEnum.Twip);
        Report.PageLayout.PageHeader = new RenderText("Payment Tally Sheet", AlignHorzEnum.Center);
        Report.PageLayout.PageHeader.Style.Font = fontTitle;

        // The footer shows the time the report was built on the left; "[PageNo]" is a C1 tag
        // replaced by the page number when rendering.
        Report.PageLayout.PageFooter = new RenderText(DateTime.Now.ToString(), AlignHorzEnum.Left);
        Report.PageLayout.PageFooter.Children.Add(new RenderText("[PageNo]", AlignHorzEnum.Right));
        Report.PageLayout.PageFooter.Style.Font = fontNormal;

        // tblMain is added to Body at 66 while still empty and filled later by addressing cells by
        // row index; tblTitle goes in first so it prints above it.
        RenderTable tblMain = new RenderTable(Report);
        RenderTable tblTitle = new RenderTable(Report);
        tblTitle.Style.Font = fontText;

        tblTitle.Cols[0].Style.Font = fontBold;

        // Title widths total 10500 twips, the same total as the main table's columns at 133 to
        // 139.
        tblTitle.Cols[0].Width = new Unit(1500, UnitTypeEnum.Twip);
        tblTitle.Cols[1].Width = new Unit(5000, UnitTypeEnum.Twip);
        tblTitle.Cols[2].Width = new Unit(2000, UnitTypeEnum.Twip);
        tblTitle.Cols[3].Width = new Unit(2000, UnitTypeEnum.Twip);

        tblTitle.Cells[0, 0].Text = "From:";
        tblTitle.Cells[0, 1].Text = dtFrom;
        tblTitle.Cells[1, 0].Text = "Thru:";
        tblTitle.Cells[1, 1].Text = dtThru;
        tblTitle.Cells[2, 0].Text = "Agency";
        // The title shows the agency's full name, while the second-page header at 286 shows
        // mAgency1 as passed, including "<ALL>".
        tblTitle.Cells[2, 1].Text = data.getAgencyFullName(mAgency1);
        tblTitle.Cells[3, 0].Text = "Date Used";
        tblTitle.Cells[3, 1].Text = mLabel;

        Report.Body.Children.Add(tblTitle);

        Report.Body.Children.Add(new RenderText("\r\n"));
        Report.Body.Children.Add(tblMain);

        string strShare = "";
        string strActionType = "";
        string strCategory = "";
        string strSQL = "";

        // Each WHERE fragment ends in AND so fragments can be chained directly in front of the
        // date condition.
        strActionType = " ActionType IN ('Payment','Escrow Credit') AND ";

        // "<ALL>" adds no agency condition; any other value is passed through sqlText and quoted.
        if (!mAgency1.Equals("<ALL>"))
        {
            strSQL = " Agency = '" + sqlText(mAgency1) + "' AND ";
        }

        string strOrder1 = "";
        string strOrder2 = "";

        // Sorting by created first keeps rows with equal created values adjacent, which the
        // group-change test at 171 depends on; InvoiceNo orders rows within a group.
        strOrder1 = " created, ";
        strOrder2 = " InvoiceNo"; 

        double dAmt = 0;

        OleDbDataReader dCats = null;
        OleDbDataReader dPays = null;
        OleDbDataReader rCat1 = null;
        OleDbDataReader rCat2 = null;
        try
        {
            // populate category array
            dCats = data.myDataReader("SELECT DISTINCT MacroGroup FROM LU2_ALARM_LETTERS ORDER By MacroGroup");

            string[] cats = new string[100];

            int iCnt = 0;

            while (dCats.Read())
            {
                cats[iCnt] = dCats["MacroGroup"].ToString();
                iCnt = iCnt + 1;
            }
            dCats.Close();
            iCnt = iCnt + 1;

            tCats[] totCats = new tCats[iCnt];
            for (int i = 0; i < (iCnt - 1); i++)
            {
                totCats[i].category = cats[i];
                totCats[i].amount = 0.00;
                totCats[i].cnt = 0;
            }
            totCats[iCnt - 1].category = "Unknown/Other";
            totCats[iCnt - 1].cnt = 0;
            totCats[iCnt - 1].amount = 0.00;

            ///////////////////// main section
            dPays = data.myDataReader("SELECT Agency, InvoiceNo, ActionType, PaymentType, Amount, AlarmNo, LicType, created, createdBy, CheckNo FROM ALARM_PAYMENTS WHERE " + strActionType + strShare + strSQL + strCategory + " " + mLabel + " BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + " ORDER By " + strOrder1 + strOrder2);

            // With no rows the method returns before EndDoc and Export, so no PDF file is written.
            if (!dPays.HasRows)
            {
                dPays.Close();
                return "";
            }

            string mGroup = "";

            tblMain.Style.Font = fontText;

            // Seven columns: check, date, invoice, account, name, amount (right aligned) and type;
            // widths sum to 10500 twips.
            tblMain.Cols[0].Width = new Unit(1500, UnitTypeEnum.Twip);
            tblMain.Cols[1].Width = new Unit(1000, UnitTypeEnum.Twip);
            tblMain.Cols[2].Width = new Unit(1200, UnitTypeEnum.Twip);
            tblMain.Cols[3].Width = new Unit(1500, UnitTypeEnum.Twip);
            tblMain.Cols[4].Width = new Unit(2900, UnitTypeEnum.Twip);
            tblMain.Cols[5].Width = new Unit(1200, UnitTypeEnum.Twip);
            tblMain.Cols[6].Width = new Unit(1200, UnitTypeEnum.Twip);

            tblMain.Cols[0].Style.TextAlignHorz = AlignHorzEnum.Left;
            tblMain.Cols[1].Style.TextAlignHorz = AlignHorzEnum.Left;
            tblMain.Cols[2].Style.TextAlignHorz = AlignHorzEnum.Left;
            tblMain.Cols[3].Style.TextAlignHorz = AlignHorzEnum.Left;
            tblMain.Cols[4].Style.TextAlignHorz = AlignHorzEnum.Left;
            tblMain.Cols[5].Style.TextAlignHorz = AlignHorzEnum.Right;
            tblMain.Cols[6].Style.TextAlignHorz = AlignHorzEnum.Left;
            tblMain.Rows.Insert(0, 1);

            int iRow = 0;
            int iFirst = 0;
            int iPayments = 0;

            dAmt = 0;

            // mLastGroup starts at a marker chosen to differ from the first row's created value,
            // so the first row opens a group; bFirst keeps that first opening from writing a
            // totals row for a group that does not exist.
            string mLastGroup = "zxsw3#";
            bool bFirst = true;

            while (dPays.Read())
            {
                var alarmNo = dPays["AlarmNo"].ToString();
                var licType = dPays["LicType"].ToString();
                var invoiceNo = dPays["InvoiceNo"].ToString();
                var checkNo = dPays["CheckNo"].ToString();
                var type = dPays["ActionType"].ToString();
                var amount = dPays["Amount"].ToString();
                var createdDate = dPays["created"].ToString();

                // The group key is the created value as text, so rows share a group only when
                // their created strings match exactly, time part included.
                mGroup = dPays[mLabel].ToString();

                // On a new group: write the previous group's totals and a blank spacer row
                // (skipped for the first group), reset the counters, then add a gray title row
                // spanning all 7 columns and a gray column-heading row.
                if (!(mLastGroup.Equals(mGroup)))
                {
                    // if not first payment group, dump last one
                    if (bFirst)
                    {
                        bFirst = false;
                    }
                    else
                    {
                        // The label spans columns 0 to 3; column 4 holds the count and column 5
                        // the formatted sum of the group just ended.
                        tblMain.Cells[iRow, 0].SpanCols = 4;
                        tblMain.Cells[iRow, 0].Text = "Totals (Payments/Escrow Credits ONLY}";
                        tblMain.Cells[iRow, 4].Text = iPayments.ToString();
                        tblMain.Cells[iRow, 5].Text = data.currency(dAmt.ToString());
                        tblMain.Cells[iRow, 6].Text = "";
                        tblMain.Rows[iRow].Style.Font = fontBold;
                        iRow++;
                        // Counters reset here, so each totals row covers only its own group's
                        // rows.
                        iPayments = 0;
                        dAmt = 0;
                        tblMain.Cells[iRow, 0].Text = " ";
                        iRow++;
                    }
                    mLastGroup = mGroup;
                    tblMain.Rows[iRow].Style.Font = fontBold;
                    tblMain.Cells[iRow, 0].SpanCols = 7;
                    tblMain.Cells[iRow, 0].RenderObject = new RenderText("Order by Date Paid");
                    tblMain.Rows[iRow].Style.BackColor = Color.LightGray;
                    iRow++;
                    tblMain.Cells[iRow, 0].RenderObject = new RenderText("Check #");
                    tblMain.Cells[iRow, 1].RenderObject = new RenderText("Date Pd");
                    tblMain.Cells[iRow, 2].RenderObject = new RenderText("Invoice");
                    tblMain.Cells[iRow, 3].RenderObject = new RenderText("Account");
                    tblMain.Cells[iRow, 4].RenderObject = new RenderText("Name");
                    tblMain.Cells[iRow, 5].RenderObject = new RenderText("Amount");
                    tblMain.Cells[iRow, 6].RenderObject = new RenderText("Type");
                    tblMain.Rows[iRow].Style.BackColor = Color.LightGray;
                    iRow++;
                }

                // One detail row per payment; iRow advances at 232, and by two more if a "Related
                // To:" block is added.
                tblMain.Cells[iRow, 0].Text = checkNo;
                tblMain.Cells[iRow, 1].Text = data.shortDate(createdDate);
                RenderText renderObject = new RenderText(invoiceNo);
                // The invoice cell carries a user link whose UserData is "IN~", then invoice,
                // alarm number and license type joined by "~"; e.g. invoice 123, alarm A1, type AC
                // gives "IN~123~A1~AC".
                C1LinkTarget t = new C1LinkTargetUser();
                renderObject.Hyperlink = new C1Hyperlink(t);
                renderObject.Hyperlink.UserData = ("IN~" + invoiceNo + "~" + alarmNo + "~" + licType);
                tblMain.Cells[iRow, 2].RenderObject = renderObject;
                RenderText value = new RenderText(alarmNo);
                C1LinkTarget target = new C1LinkTargetUser();
                value.Hyperlink = new C1Hyperlink(target);
                // The account link's UserData is license type then alarm number, e.g. "AC~A1".
                value.Hyperlink.UserData = (licType + "~" + alarmNo);
                tblMain.Cells[iRow, 3].RenderObject = value;
                var firstLast = data.getLastFirstName(alarmNo, licType);
                // Names longer than 20 characters are cut to their first 20; shorter names are
                // shown whole.
                if (firstLast.Length > 20)
                {
                    tblMain.Cells[iRow, 4].Text = firstLast.Substring(0, 20);
                }
                else
                {
                    tblMain.Cells[iRow, 4].Text = firstLast;
                }
                tblMain.Cells[iRow, 5].Text = data.currency(amount);
                tblMain.Cells[iRow, 6].Text = " " + type;
                iRow++;

                // For AC licenses with a nonzero invoice, ARInfoForAC is looked up by InvoiceNo,
                // placed unquoted in the SQL, so it is matched as a number.
                if (licType.Equals("AC") && !invoiceNo.Equals("0"))
                {
                    string m = data.getOneField("SELECT ARInfoForAC FROM ALARM_ACTIONS WHERE InvoiceNo = " + invoiceNo, false);
                    // A non-blank result adds a "Related To:" row with the text spanning columns 4
                    // to 6, then a blank spacer row.
                    if (!(m.Trim().Equals("")))
                    {
                        tblMain.Cells[iRow, 3].Text = "Related To:";
                        tblMain.Cells[iRow, 4].Text = m;
                        tblMain.Cells[iRow, 4].SpanCols = 3;
                        iRow++;
                        tblMain.Cells[iRow, 0].Text = " ";
                        iRow++;
                    }
                }

                if (type.Equals("Payment") || type.Equals("Escrow Credit"))
                {
                    iPayments += 1;
                    dAmt += Convert.ToDouble(amount);
                }

                iFirst += 1;
            }
            // The last group's totals are written after the loop, because inside the loop a
            // group's totals are written only when the next group begins.
            dPays.Close();
            tblMain.Cells[iRow, 0].SpanCols = 4;
            tblMain.Cells[iRow, 0].Text = "Totals (Payments/Escrow Credits ONLY}";
            tblMain.Cells[iRow, 4].Text = iPayments.ToString();
            tblMain.Cells[iRow, 2].Text = "";
            tblMain.Cells[iRow, 3].Text = "";
            tblMain.Cells[iRow, 3].Text = "";
            tblMain.Cells[iRow, 5].Text = data.currency(dAmt.ToString());
            tblMain.Cells[iRow, 6].Text = "";
            tblMain.Rows[iRow].Style.Font = fontBold;
            iRow += 1;

            //////////////////////////////// headers

            Report.NewPage();
            // The header repeats the date range and raw agency value for the summary section,
            // which starts on a new page.
            RenderTable tblHeader = new RenderTable(Report);
            tblHeader.Style.Font = fontText;

            tblHeader.Cols[0].Style.Font = fontBold;

            tblHeader.Cols[0].Width = new Unit(1500, UnitTypeEnum.Twip);
            tblHeader.Cols[1].Width = new Unit(5000, UnitTypeEnum.Twip);
            tblHeader.Cols[2].Width = new Unit(2000, UnitTypeEnum.Twip);
            tblHeader.Cols[3].Width = new Unit(2000, UnitTypeEnum.Twip);

            tblHeader.Cells[0, 0].Text = "From:";
            tblHeader.Cells[0, 1].Text = dtFrom;
            tblHeader.Cells[1, 0].Text = "Thru:";
            tblHeader.Cells[1, 1].Text = dtThru;
            tblHeader.Cells[2, 0].Text = "Agency";
            tblHeader.Cells[2, 1].Text = mAgency1;

            // This row begins the summary block; BeforeStart forces a page break before it, so the
            // summary starts on a fresh page.
            tblMain.Rows[iRow].PageBreakBehavior = PageBreakBehaviorEnum.BeforeStart;

            tblMain.Cells[iRow, 0].SpanCols = 7;
            // The whole header table sits inside one cell spanning all seven columns of tblMain.
            tblMain.Cells[iRow, 0].RenderObject = tblHeader;
            iRow += 1;

            tblMain.Cells[iRow, 0].Text = "\r\n";
            iRow += 1;

            tblMain.Cells[iRow, 0].SpanCols = 6;
            tblMain.Cells[iRow, 0].Text = "Totals by Payment Category";
            tblMain.Rows[iRow].Style.Font = fontBold;
            iRow += 1;

            // Both summary queries apply the same action-type and agency filters as the detail
            // query, plus Amount <> 0, and group by PaymentType and PaymentType2 respectively;
            // both readers are opened before either is read.
            rCat1 = data.myDataReader("SELECT PaymentType, SUM(Amount) As tTotal FROM ALARM_PAYMENTS WHERE Amount <> 0 AND " + strActionType + strShare + strSQL + strCategory + " created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + " GROUP By PaymentType ORDER By PaymentType");
            rCat2 = data.myDataReader("SELECT PaymentType2, SUM(Amount) As tTotal FROM ALARM_PAYMENTS WHERE Amount <> 0 AND " + strActionType + strShare + strSQL + strCategory + " created BETWEEN " + data.searchDate(dtFrom) + " AND " + data.searchDate(dtThru) + " GROUP By PaymentType2 ORDER By PaymentType2");

            // dAmt is reused as the running sum for category 1, then reset at 336 for category 2.
            dAmt = 0;
            int iTotal = 0;
            tblMain.Cells[iRow, 0].Text = "Payment Category 1";
            tblMain.Cells[iRow, 0].SpanCols = 3;
            tblMain.Cells[iRow, 0].Style.Font = fontBold;
            iRow += 1;

            while (rCat1.Read())
            {
                tblMain.Cells[iRow, 0].SpanCols = 3;
                tblMain.Cells[iRow, 0].Text = rCat1["PaymentType"].ToString();
                // Each category row shows its name spanning columns 0 to 2 and its SUM in the
                // amount column 5.
                tblMain.Cells[iRow, 5].Text = data.currency(rCat1["tTotal"].ToString());
                dAmt += Convert.ToDouble(rCat1["tTotal"].ToString());
                iRow += 1;
                iTotal += 1;
            }
            // The totals row adds up the per-type sums just printed; e.g. sums 100.00 and 50.00
            // give 150.00.
            tblMain.Cells[iRow, 0].Text = "Totals";
            tblMain.Cells[iRow, 5].Text = data.currency(dAmt.ToString());
            tblMain.Rows[iRow].Style.Font = fontBold;
            iRow += 1;
            rCat1.Close();

            tblMain.Cells[iRow, 0].Text = " ";
            iRow += 1;
            tblMain.Cells[iRow, 0].Text = " ";
            iRow += 1;

            tblMain.Cells[iRow, 0].Text = "Payment Category 2";
            tblMain.Cells[iRow, 0].SpanCols = 3;
            tblMain.Cells[iRow, 0].Style.Font = fontBold;
            iRow += 1;
            dAmt = 0;

            while (rCat2.Read())
            {
                tblMain.Cells[iRow, 0].SpanCols = 3;
                tblMain.Cells[iRow, 0].Text = rCat2["PaymentType2"].ToString();
                tblMain.Cells[iRow, 5].Text = data.currency(rCat2["tTotal"].ToString());
                dAmt += Convert.ToDouble(rCat2["tTotal"].ToString());
                iRow += 1;
                iTotal += 1;
            }
            tblMain.Cells[iRow, 0].Text = "Totals";
            tblMain.Cells[iRow, 5].Text = data.currency(dAmt.ToString());
            tblMain.Rows[iRow].Style.Font = fontBold;
            iRow += 1;
            rCat2.Close();

            // EndDoc closes the document before Generate lays it out without refreshing; Export
            // then writes the file at mPDFFile.
            Report.EndDoc();
            Report.Generate(RefreshModeEnum.NoRefresh);
            dPays.Close();
            Report.Export(mPDFFile);
            return mPDFFile;

        }
        catch (Exception)
        {
            // Any reader already opened is closed, then the original exception is rethrown
            // unchanged.
            if (rCat2 != null) { rCat2.Close(); }
            if (rCat1 != null) { rCat1.Close(); }
            if (dPays != null) { dPays.Close(); }
            if (dCats != null) { dCats.Close(); }
            throw;
        }
    }
    ////////////////////////////////////////////////////////////////////////////////////////


    public string doCaseNo(string mCaseNo, myDataAccess data, string mPDFFile)
    {
        // Returns mPDFFile when a response row exists for mCaseNo, otherwise "" from 504;
        // exceptions propagate to the caller.
        try
        {
            // The AlarmNo lookup matches mCaseNo as passed, while the row query at 377 matches its
            // upper-case form.
            string mAlarmNo = data.getOneField("SELECT AlarmNo FROM ALARM_RESPONSES WHERE CaseNo = '" + sqlText(mCaseNo) + "'", false);
            var reader = data.myDataReader("SELECT * FROM ALARM_RESPONSES WHERE CaseNo = '" + sqlText(mCaseNo.ToUpper()) + "'");
            // Without rows the report is never started: the reader is closed at 498 and "" is
            // returned.
            if (reader.HasRows)
            {
                var fontTitle = new System.Drawing.Font(mFontName, 12, System.Drawing.FontStyle.Bold);
                var fontText = new System.Drawing.Font(mFontName, 9, System.Drawing.FontStyle.Regular);
                var fontBold = new System.Drawing.Font(mFontName, 9, System.Drawing.FontStyle.Bold);
                var fontNormal = new System.Drawing.Font(mFontName, 8, System.Drawing.FontStyle.Regular);

                // Runs only once a row is known to exist; DefaultUnit is set to twips, so plain
                // numbers such as 1500 at 402 mean twips.
                InitializeComponent();
                Report.DefaultUnit = UnitTypeEnum.Twip;
                // The escaped backslash prints a single one, giving "Case\Incident No: " before
                // the case number.
                Report.PageLayout.PageHeader = new RenderText("Case\\Incident No: " + mCaseNo, AlignHorzEnum.Center);
                Report.PageLayout.PageHeader.Style.Font = fontTitle;

                Report.PageLayout.PageFooter = new RenderText(DateTime.Now.ToString(), AlignHorzEnum.Left);
                Report.PageLayout.PageFooter.Children.Add(new RenderText("[PageNo]", AlignHorzEnum.Right));
                Report.PageLayout.PageFooter.Style.Font = fontNormal;
                Report.AllowNonReflowableDocs = true;

                Report.StartDoc();
                RenderTable tblReg = new RenderTable();
                RenderTable tblLic = new RenderTable();

                tblReg.Cols[0].Style.Font = fontBold;
                tblReg.Cols[1].Style.Font = fontText;

                tblReg.Cols[0].Width = 1500;

                // Only the first matching response row is printed.
                if (reader.Read())
                {
                    tblReg.Rows[0].Style.BackColor = Color.LightGray;
                    tblReg.Cells[0, 0].Text = "AlarmNo:";
                    tblReg.Cells[0, 1].Text = mAlarmNo;
                    tblReg.Cells[1, 0].Text = "CaseNo:";
                    tblReg.Cells[1, 1].Text = mCaseNo;
                    tblReg.Cells[2, 0].Text = "Full Address:";
                    tblReg.Cells[2, 1].Text = reader["FullAddress"].ToString();
                    tblReg.Cells[3, 0].Text = "Incident Location:";
                    tblReg.Cells[3, 1].Text = reader["IncidentLocation"].ToString();
                    tblReg.Cells[4, 0].Text = "Incident Date:";

                    // The short date is parsed again to append the weekday, e.g. a date that
                    // parses to a Monday gives "<date> - Monday"; if parsing fails the cell is
                    // left unset.
                    var mDate = data.shortDate(reader["IncidentDate"].ToString());
                    if (mDate.Equals(string.Empty))
                    {
                        tblReg.Cells[4, 1].Text = "";
                    }
                    else
                    {
                        try
                        {
                            var dt = DateTime.Parse(mDate);
                            var theDay = dt.DayOfWeek;
                            tblReg.Cells[4, 1].Text = mDate + " - " + theDay.ToString();
                        }
                        catch
                        {

                        }
                    }

                    // Matching is a case-insensitive substring search in this list, so a column is
                    // also skipped when its name is a substring of it, e.g. "Date" or "No".
                    string mExclude = "FullAddress, IncidentLocation, IncidentDate, AlarmNo, CaseNo";

                    // Rows 0 to 4 hold the fixed fields above; other fields start at row 5.
                    int iRow = 5;
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        try
                        {
                            // A field is listed only when its name is not excluded and its value
                            // is non-blank after trimming.
                            if (mExclude.ToUpper().IndexOf(reader.GetName(i).ToString().ToUpper()).Equals(-1) && !reader[reader.GetName(i).ToString()].ToString().Trim().Equals(string.Empty))
                            {
                                tblReg.Cells[iRow, 0].Text = reader.GetName(i).ToString() + ":";
                                string mFld = reader.GetName(i).ToUpper();
                                // Fields whose upper-case name contains DATE, or equals CREATED or
                                // UPDATED, are shown through shortDate; values are read by the
                                // upper-case name.
                                if (mFld.IndexOf("DATE") > -1 || mFld.Equals("CREATED") || mFld.Equals("UPDATED"))
                                {
                                    tblReg.Cells[iRow, 1].Text = data.shortDate(reader[mFld].ToString());
                                }
                                else
                                {
                                    tblReg.Cells[iRow, 1].Text = reader[mFld].ToString();
                                }
                                // If a field throws before this step, iRow does not advance, so
                                // the next listed field writes over its label cell.
                                iRow += 1;
                            }
                        }
                        catch
                        {

                        }
                    }

                    Report.Body.Children.Add(tblReg);
                    Report.Body.Children.Add(new RenderText("\r\n"));
                    // The license is looked up by the AlarmNo from 376; only its first row is
                    // used, and the table is added only when a row exists.
                    OleDbDataReader rLic = data.myDataReader("SELECT * FROM ALARM_LICENSES WHERE AlarmNo = '" + sqlText(mAlarmNo) + "'");
                    if (rLic.Read())
                    {
                        tblLic.Cols[0].Style.Font = fontBold;
                        tblLic.Cols[1].Style.Font = fontText;

                        tblLic.Cols[0].Width = 1500;
                        tblLic.Rows[0].Style.BackColor = Color.LightGray;
                        tblLic.Rows[0].Style.TextAlignHorz = AlignHorzEnum.Center;
                        tblLic.Cells[0, 0].SpanCols = 2;
                        tblLic.Cells[0, 0].Text = "Related Registration Information";
                        tblLic.Cells[1, 0].Text = "Name:";
                        tblLic.Cells[1, 1].Text = rLic["LastName"].ToString();
                        tblLic.Cells[2, 0].Text = "Address:";
                        tblLic.Cells[2, 1].Text = rLic["StrNum"].ToString() + " " + rLic["FullStreet"].ToString();
                        // Row 3 has no label; it is the second address line with city, state and
                        // zip.
                        tblLic.Cells[3, 1].Text = rLic["City"].ToString() + ", " + rLic["State"].ToString() + " " + rLic["Zip"].ToString();
                        tblLic.Cells[4, 0].Text = "Status:";
                        tblLic.Cells[4, 1].Text = rLic["CurrentStatus"].ToString();
                        tblLic.Cells[5, 0].Text = "Issued:";
                        tblLic.Cells[5, 1].Text = data.shortDate(rLic["DateIssued"].ToString());
                        tblLic.Cells[6, 0].Text = "Expiration:";
                        tblLic.Cells[6, 1].Text = data.shortDate(rLic["DateExpires"].ToString());
                        Report.Body.Children.Add(tblLic);
                    }
                    rLic.Close();
                }
                // Closed before EndDoc; the report is generated, exported to mPDFFile and its path
                // returned.
                reader.Close();
                Report.EndDoc();
                Report.Generate();
                Report.Export(mPDFFile);
                return mPDFFile;
            }
            reader.Close();
        }
        catch (Exception)
        {
            // Rethrows unchanged, so callers see the original exception and stack trace.
            throw;
        }
        // Reached only when no response row matched the case number.
        return "";
    }
}
