/*
 * Builds a PDF report of delinquent alarm accounts. One grouped query picks the accounts whose
 * outstanding balance meets a threshold within the letter-sent date range. For each account,
 * further lookups fetch its status, phones, name and address, invoice lines and false-alarm
 * counts. The output is a criteria table followed by a main table, where each account gets a gray
 * summary row, a nested invoice table, a nested totals table and a blank spacer row. The report is
 * built on the class's Report document between StartDoc and EndDoc, then generated and exported,
 * and the export path is returned.
 */
using System;
using C1.C1Preview;
using System.Drawing;
using System.Data.OleDb;

public partial class myReports
{
    /// <summary>
    /// mAgency1 is either "&lt;ALL&gt;" or an agency value. dtFrom and dtThru go through searchDate
    /// for SQL and are printed as given in the header. Returns an empty string when nothing
    /// qualifies, otherwise mPDFFile after exporting to it.
    /// </summary>
    public string delinquentAccounts(string mAgency1, string dtFrom, string dtThru, string mPDFFile, string connection)
    {
        myDataAccess mdac = new myDataAccess(connection);

        string mGroupBy = "";
        string mWhere = "";

        // Each WHERE fragment ends in " AND ", so the fixed conditions in mSql complete the clause
        // whether or not the agency filter is present.
        if (!mAgency1.Equals("<ALL>"))
        {
            mWhere = " ALARM_ACTIONS.Agency = '" + mAgency1.Replace("'", "''") + "' AND ";
        }

        string mDateRange = "";
        // The text returned by searchDate is spliced into the SQL as-is, so it must already be a
        // date literal the database accepts.
        mDateRange = " DateLetterSent BETWEEN " + mdac.searchDate(dtFrom) + " AND " + mdac.searchDate(dtThru) + " AND ";

        string mSql = "";
        // The threshold is kept as a string so it can be concatenated into the HAVING clause and
        // also formatted with currency for the header.
        string mOutstanding = "1";
        // Per group, owed = Charge - ((payment - refund) + adjudication). For example, charge 100,
        // payment 30, refund 5 and adjudication 10 give 100 - (25 + 10) = 65, which passes the >=
        // 1 test. Grouping by Agency, LicType and AlarmNo yields one row per combination, so each
        // row becomes one account block below.
        mSql = "SELECT Agency, AlarmNo, LicType, SUM(Charge - ((payment - refund) + adjudication)) As tOwed, COUNT(*) As tCnt FROM ALARM_ACTIONS WHERE " + mGroupBy + mWhere + mDateRange + " Charge > 0 AND IsOutstanding <> 0 GROUP By Agency, LicType, AlarmNo HAVING SUM(Charge - ((payment - refund) + adjudication)) >= " + mOutstanding + " ORDER By Agency, LicType, AlarmNo";

        // Declared outside the try so the catch block can close whichever readers were opened.
        OleDbDataReader mRead = null;
        OleDbDataReader mcRead = null;
        try
        {
            mRead = mdac.myDataReader(mSql);

            // Returns before any report setup, so no file is produced when no account qualifies.
            if (!mRead.HasRows)
            {
                mRead.Close();
                return ("");
            }

            this.InitializeComponent();

            C1.C1Preview.C1HyperlinkTextAttrs hpStyle1 = new C1HyperlinkTextAttrs(Color.Empty, Color.Empty, false);
            System.Drawing.Font tFont1 = new System.Drawing.Font(mFontName, 12, System.Drawing.FontStyle.Bold);
            System.Drawing.Font tFont2 = new System.Drawing.Font(mFontName, 9, System.Drawing.FontStyle.Regular);
            System.Drawing.Font tFont3 = new System.Drawing.Font(mFontName, 9, System.Drawing.FontStyle.Bold);
            System.Drawing.Font tFont4 = new System.Drawing.Font(mFontName, 8, System.Drawing.FontStyle.Regular);

            Report.AllowNonReflowableDocs = true;
            Report.StartDoc();

            Report.Style.HyperlinkAttrs = hpStyle1;
            Report.Style.VisitedHyperlinkAttrs = Report.Style.HyperlinkAttrs;
            // 720 twips is half an inch at 1440 twips per inch, applied to all four margins.
            Report.PageLayout.PageSettings.RightMargin = new C1.C1Preview.Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.LeftMargin = new C1.C1Preview.Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.TopMargin = new C1.C1Preview.Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.BottomMargin = new C1.C1Preview.Unit(720, UnitTypeEnum.Twip);

            Report.PageLayout.PageHeader = new RenderText("Delinquent Account Report", AlignHorzEnum.Center);
            Report.PageLayout.PageHeader.Style.Font = tFont1;
            Report.PageLayout.PageFooter = new RenderText(System.DateTime.Now.ToString(), AlignHorzEnum.Left);
            // "[PageNo]" is a C1Preview expression that is rendered as the current page number.
            Report.PageLayout.PageFooter.Children.Add(new RenderText("[PageNo]", AlignHorzEnum.Right));
            Report.PageLayout.PageFooter.Style.Font = tFont4;



            // tbl1 holds the selection criteria. tbl4 holds every account block, with its rows
            // filled by index as accounts are processed.
            RenderTable tbl1 = new RenderTable(Report);
            RenderTable tbl4 = new RenderTable(Report);

            tbl1.Style.Font = tFont2;
            tbl1.Cols[0].Style.Font = tFont3;
            tbl1.Cols[0].Width = new Unit(1500, UnitTypeEnum.Twip);
            tbl1.Cols[1].Width = new Unit(8000, UnitTypeEnum.Twip);
            tbl1.Cols[2].Width = new Unit(500, UnitTypeEnum.Twip);
            tbl1.Cols[3].Width = new Unit(500, UnitTypeEnum.Twip);

            tbl1.Cells[0, 0].Text = "Agency";
            tbl1.Cells[0, 1].Text = mdac.getAgencyFullName(mAgency1);

            tbl1.Cells[1, 0].Text = "From:";
            tbl1.Cells[1, 1].Text = dtFrom;

            tbl1.Cells[2, 0].Text = "Thru:";
            tbl1.Cells[2, 1].Text = dtThru;

            tbl1.Cells[3, 0].Text = "Outstanding >=:";
            tbl1.Cells[3, 1].Text = mdac.currency(mOutstanding);
            // Rows 0 to 3 are fixed; the bankrupt note describes the AR filter applied in the
            // loop.
            int RowCnt = 4;

            tbl1.Cells[RowCnt, 0].Text = "Bankrupt:";
            tbl1.Cells[RowCnt, 1].Text = "EXCLUDED";
            RowCnt++;

            Report.Body.Children.Add(tbl1);
            Report.Body.Children.Add(new RenderText("\r\n"));

            tbl4.SplitHorzBehavior = SplitBehaviorEnum.SplitIfNeeded;
            tbl4.SplitVertBehavior = SplitBehaviorEnum.SplitIfNeeded;
            tbl4.Cols[0].Width = new Unit(1500, UnitTypeEnum.Twip);
            tbl4.Cols[1].Width = new Unit(5000, UnitTypeEnum.Twip);
            tbl4.Cols[2].Width = new Unit(2000, UnitTypeEnum.Twip);
            tbl4.Cols[0].Style.TextAlignHorz = AlignHorzEnum.Left;
            tbl4.Cols[1].Style.TextAlignHorz = AlignHorzEnum.Left;
            tbl4.Cols[2].Style.TextAlignHorz = AlignHorzEnum.Left;

            // RowCnt is reused as the next free row of tbl4.
            RowCnt = 0;

            Boolean mInclude;
            mInclude = true;

            while (mRead.Read())
            {
                mInclude = true;
                string mAlarmNo;
                mAlarmNo = mRead["AlarmNo"].ToString();
                string mLicType;
                mLicType = mRead["LicType"].ToString();
                string mAlarmNoSql = mAlarmNo.Replace("'", "''");
                string mLicTypeSql = mLicType.Replace("'", "''");

                // Only AR accounts are checked for bankruptcy, and only a Bankrupt value of "0"
                // keeps them. Any other returned value drops the account; non-AR accounts are
                // always kept.
                if (mLicType.Equals("AR"))
                {
                    mInclude = mdac.getOneField("SELECT Bankrupt FROM ALARM_LICENSES WHERE AlarmNo = '" + mAlarmNoSql + "'", true).Equals("0");
                }

                if (mInclude)
                {

                    string[] mStatusPhones;
                    // AR accounts read status and phones from ALARM_LICENSES, and others from
                    // ALARM_COMPANIES. Three fields are requested because indexes 0 to 2 are used
                    // below.
                    if (mLicType.Equals("AR"))
                    {
                        mStatusPhones = mdac.getXXFields("SELECT CurrentStatus, Phone1, Phone2 FROM ALARM_LICENSES WHERE AlarmNo = '" + mAlarmNoSql + "'", 3);
                    }
                    else
                    {
                        mStatusPhones = mdac.getXXFields("SELECT CurrentStatus, Phone1, Phone2 FROM ALARM_COMPANIES WHERE AlarmNo = '" + mAlarmNoSql + "'", 3);
                    }

                    string maddress = mdac.getNameAndAddress(mAlarmNo, mLicType);

                    RenderText tp = new RenderText(mRead["AlarmNo"].ToString() + "\r\n" + mStatusPhones[0]);
                    tp.Hyperlink = new C1Hyperlink(new C1LinkTargetUser());
                    // The user link data is tilde-separated. Its first token is the license type
                    // here and "IN" for invoice links, followed by the identifying values.
                    tp.Hyperlink.UserData = mLicType + "~" + mRead["AlarmNo"].ToString();

                    tbl4.Cells[RowCnt, 0].RenderObject = tp;
                    tbl4.Cells[RowCnt, 0].Text = mAlarmNo + "\r\n" + mStatusPhones[0];
                    tbl4.Cells[RowCnt, 1].Text = maddress;
                    tbl4.Cells[RowCnt, 2].Text = mStatusPhones[1] + "\r\n" + mStatusPhones[2];
                    tbl4.Rows[RowCnt].Style.BackColor = Color.LightGray;
                    RowCnt += 1;

                    string mTotal;
                    // Grand total across all dates and without the IsOutstanding filter, requiring
                    // only Charge > 0. The date-range figure is summed separately from the invoice
                    // lines.
                    mTotal = mdac.getOneField("SELECT SUM(Charge - ((payment - refund) + adjudication)) as tOwed FROM ALARM_ACTIONS WHERE Charge > 0 AND AlarmNo = '" + mAlarmNoSql + "'", true);
                    string mCntFA;
                    string mTotFA;
                    // Non-AR accounts keep these defaults and show 0 false alarms.
                    mCntFA = "0";
                    mTotFA = "0";

                    if (mLicType.Equals("AR"))
                    {
                        // mCntFA counts every non-ignored incident and is printed as the grand
                        // total. mTotFA adds the letter-sent date range and is printed as the
                        // date-range count.
                        mCntFA = mdac.getOneField("SELECT COUNT(*) As tCnt FROM ALARM_ACTIONS WHERE (Not IncidentDate Is Null) AND IgnoreAlarm = 0 AND AlarmNo = '" + mAlarmNoSql + "'", true);
                        mTotFA = mdac.getOneField("SELECT COUNT(*) As tCnt FROM ALARM_ACTIONS WHERE (Not IncidentDate Is Null) AND IgnoreAlarm = 0 AND AlarmNo = '" + mAlarmNoSql + "' AND DateLetterSent BETWEEN " + mdac.searchDate(dtFrom) + " AND " + mdac.searchDate(dtThru), true);
                    }

                    // The per-account invoice table has five columns totalling 8500 twips, with
                    // the money columns right-aligned.
                    RenderTable tbl5 = new RenderTable(Report);
                    tbl5.SplitHorzBehavior = SplitBehaviorEnum.SplitIfNeeded;
                    tbl5.SplitVertBehavior = SplitBehaviorEnum.SplitIfNeeded;
                    tbl5.Cols[0].Width = new Unit(1500, UnitTypeEnum.Twip);
                    tbl5.Cols[1].Width = new Unit(1500, UnitTypeEnum.Twip);
                    tbl5.Cols[2].Width = new Unit(2500, UnitTypeEnum.Twip);
                    tbl5.Cols[3].Width = new Unit(1500, UnitTypeEnum.Twip);
                    tbl5.Cols[4].Width = new Unit(1500, UnitTypeEnum.Twip);
                    tbl5.Cols[0].Style.TextAlignHorz = AlignHorzEnum.Left;
                    tbl5.Cols[1].Style.TextAlignHorz = AlignHorzEnum.Left;
                    tbl5.Cols[2].Style.TextAlignHorz = AlignHorzEnum.Left;
                    tbl5.Cols[3].Style.TextAlignHorz = AlignHorzEnum.Right;
                    tbl5.Cols[4].Style.TextAlignHorz = AlignHorzEnum.Right;

                    // Lists the outstanding invoice lines for this AlarmNo and LicType within the
                    // date range. It has no agency condition, unlike the grouped query.
                    mcRead = mdac.myDataReader("SELECT InvoiceNo, LetterType, DateLetterSent, Charge, (Charge - ((payment - refund) + Adjudication)) As tOwed FROM ALARM_ACTIONS WHERE " + mGroupBy + " AlarmNo = '" + mAlarmNoSql + "' AND LicType = '" + mLicTypeSql + "' AND Charge > 0 AND IsOutstanding <> 0 AND DateLetterSent BETWEEN " + mdac.searchDate(dtFrom) + " AND " + mdac.searchDate(dtThru) + " ORDER By InvoiceNo");
                    int crRow = 0;
                    double tThisOnesOwe = 0.00;
                    tbl5.Cells[crRow, 0].Text = "InvoiceNo";
                    tbl5.Cells[crRow, 1].Text = "Date Sent";
                    tbl5.Cells[crRow, 2].Text = "Letter";
                    tbl5.Cells[crRow, 3].Text = "Charge";
                    tbl5.Cells[crRow, 4].Text = "Owed";
                    // Row 0 holds the headings, so data rows start at 1.
                    crRow = 1;

                    while (mcRead.Read())
                    {
                        RenderText tt = new RenderText(mcRead["InvoiceNo"].ToString());
                        tt.Hyperlink = new C1Hyperlink(new C1LinkTargetUser());
                        tt.Hyperlink.UserData = "IN~" + mcRead["InvoiceNo"].ToString() + "~" + mAlarmNo + "~" + mLicType;

                        tbl5.Cells[crRow, 0].RenderObject = tt;
                        tbl5.Cells[crRow, 1].Text = mdac.shortDate(mcRead["DateLetterSent"].ToString());
                        tbl5.Cells[crRow, 2].Text = mcRead["LetterType"].ToString();
                        tbl5.Cells[crRow, 3].Text = mdac.currency(mcRead["Charge"].ToString());
                        tbl5.Cells[crRow, 4].Text = mdac.currency(mcRead["tOwed"].ToString());
                        tThisOnesOwe += Convert.ToDouble(mcRead["tOwed"].ToString());

                        crRow += 1;
                    }
                    // Closed before the next account reuses mcRead for a new reader.
                    mcRead.Close();

                    // The nested invoice table spans all three tbl4 columns. CanSplit lets a long
                    // invoice list break across pages.
                    tbl4.Cells[RowCnt, 0].RenderObject = tbl5;
                    tbl4.Rows[RowCnt].CanSplit = true;
                    tbl4.Cells[RowCnt, 0].SpanCols = 3;
                    RowCnt += 1;

                    RenderTable tbl6 = new RenderTable(Report);
                    tbl6.SplitHorzBehavior = SplitBehaviorEnum.SplitIfNeeded;
                    tbl6.SplitVertBehavior = SplitBehaviorEnum.SplitIfNeeded;
                    tbl6.Cols[0].Width = new Unit(3000, UnitTypeEnum.Twip);
                    tbl6.Cols[1].Width = new Unit(1500, UnitTypeEnum.Twip);
                    tbl6.Cols[2].Width = new Unit(6000, UnitTypeEnum.Twip);
                    tbl6.Cols[0].Style.TextAlignHorz = AlignHorzEnum.Left;
                    tbl6.Cols[1].Style.TextAlignHorz = AlignHorzEnum.Right;
                    tbl6.Cols[2].Style.TextAlignHorz = AlignHorzEnum.Left;

                    // The first two rows contrast the date-range sum accumulated above with the
                    // all-dates total from mTotal.
                    tbl6.Cells[0, 0].Text = "Outstanding (Given Date Range)";
                    tbl6.Cells[0, 1].Text = mdac.currency(tThisOnesOwe.ToString());
                    tbl6.Cells[1, 0].Text = "Outstanding (Grand Total)";
                    tbl6.Cells[1, 1].Text = mdac.currency(mTotal);
                    tbl6.Cells[2, 0].Text = "False Alarms (Given Date Range)";
                    tbl6.Cells[2, 1].Text = mTotFA;
                    tbl6.Cells[3, 0].Text = "False Alarms (Grand Total)";
                    tbl6.Cells[3, 1].Text = mCntFA;

                    tbl4.Cells[RowCnt, 0].RenderObject = tbl6;
                    tbl4.Cells[RowCnt, 0].SpanCols = 3;
                    RowCnt += 1;

                    // A blank row separates one account block from the next.
                    tbl4.Cells[RowCnt, 0].Text = " ";
                    RowCnt += 1;
                }
            }

            mRead.Close();

            Report.Body.Children.Add(tbl4);

            mRead.Close();
            // EndDoc must follow all body additions. Generate lays out the pages before Export
            // writes them to mPDFFile.
            Report.EndDoc();

            Report.Generate();
            Report.Export(mPDFFile);

            return (mPDFFile);
        }
        catch (Exception ex)
        {
            // Closes any open readers, then rethrows with the original stack so the caller sees
            // the failure.
            if (mcRead != null) { mcRead.Close(); }
            if (mRead != null) { mRead.Close(); }
            throw;
        }
    }
}
