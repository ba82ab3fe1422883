/*
 * Builds two printable reports with the C1Preview document engine on the shared Report object,
 * exports each to a file path, and returns that path. doHearing prints one hearing in four parts:
 * the license or company it belongs to, the charge, payment and refund figures, the hearing
 * details and comments, and a table of the hearing's invoices. doRegistration prints a license or
 * company record, its first responsible party and all its other related contacts. Both follow the
 * same order: InitializeComponent, header and footer, StartDoc, RenderTable objects added to
 * Report.Body, EndDoc, Generate, Export. Every read goes through myDataAccess, and on the normal
 * path each reader is closed before the next query opens one.
 */
using System;
// used to get Font and Color objects
using System.Drawing;
// used for the RichTextBox that converts RTF comments to text
using System.Windows.Forms;
// OleDb interface
using System.Data.OleDb;
using C1.C1Preview;

public partial class myReports
{
    /// <summary>
    /// Both methods build all their fonts from this one face, so changing it restyles both reports.
    /// </summary>
    private static string mFontName = "Times New Roman";
    protected struct tCats
    {
        public string category;
        public int cnt;
        public double amount;
    }

    /// <summary>
    /// Returns the exported path, or an empty string when the hearing number is not numeric; a
    /// hearing with no matching rows still yields a report with only its header and footer.
    /// </summary>
    public string doHearing(string mHearingNo, myDataAccess data, string mPDFFile)
    {
        try
        {
            long mHearingNum;
            // The parsed value is only a gate: the original text in mHearingNo is what goes into
            // every query below.
            if (!long.TryParse(mHearingNo, out mHearingNum))
                return "";

            // The license type picks the table for the account block below: "AR" reads
            // ALARM_LICENSES, any other value reads ALARM_COMPANIES.
            string mLicType = data.getOneField("SELECT LicType FROM ALARM_HEARINGS WHERE HearingNumber = " + mHearingNo, false);
            string mAlarmNo = data.getOneField("SELECT AlarmNo FROM ALARM_HEARINGS WHERE HearingNumber = " + mHearingNo, false);
            // Single quotes are doubled because the value is placed inside a quoted SQL literal.
            // For example, A'1 becomes A''1. A null result becomes an empty string.
            string mAlarmNoSql = (mAlarmNo ?? "").Replace("'", "''");

            // Sizes are in points: a 12-point bold heading, 9-point body text in regular and bold,
            // and 8-point text for the footer.
            Font HeadFont = new Font(mFontName, 12, FontStyle.Bold);
            Font TextFont = new Font(mFontName, 9, FontStyle.Regular);
            Font TextFontB = new Font(mFontName, 9, FontStyle.Bold);
            Font SmallFont = new Font(mFontName, 8, FontStyle.Regular);

            // Initialize designer generated code
            InitializeComponent();

            // Set row & column widths in twips
            Report.DefaultUnit = UnitTypeEnum.Twip;

            // Set page header and footer
            Report.PageLayout.PageHeader = new C1.C1Preview.RenderText("Hearing No: " + mHearingNo, AlignHorzEnum.Center);
            // The header text is the hearing number, centred on every page.
            Report.PageLayout.PageHeader.Style.Font = HeadFont;

            // The footer shows the full date and time of the run on the left. C1 replaces the
            // [PageNo] tag on the right with each page's number.
            Report.PageLayout.PageFooter = new RenderText(DateTime.Now.ToString(), AlignHorzEnum.Left);
            Report.PageLayout.PageFooter.Children.Add(new RenderText("[PageNo]", AlignHorzEnum.Right));
            Report.PageLayout.PageFooter.Style.Font = SmallFont;

            // Start rendering
            Report.StartDoc();

            OleDbDataReader drAR;
            if (mLicType.Equals("AR"))
                drAR = data.myDataReader("SELECT * FROM ALARM_LICENSES WHERE AlarmNo = '" + mAlarmNoSql + "'");
            else
                drAR = data.myDataReader("SELECT * FROM ALARM_COMPANIES WHERE AlarmNo = '" + mAlarmNoSql + "'");

            // Only the first matching row is used. With no row, the account block is skipped and
            // the report continues.
            if (drAR.Read())
            {
                RenderTable tblAR = new RenderTable();
                tblAR.Cols[0].Style.Font = TextFontB;
                tblAR.Cols[1].Style.Font = TextFont;
                // Because DefaultUnit was set to twips above, 1500 here is twips, about 1.04
                // inches at 1440 twips per inch.
                tblAR.Cols[0].Width = 1500;

                tblAR.Cells[0, 0].Text = "Name:";
                // A license prints only LastName; a company prints CompanyName.
                if (mLicType.Equals("AR"))
                    tblAR.Cells[0, 1].Text = drAR["LastName"].ToString(); 
                else
                    tblAR.Cells[0, 1].Text = drAR["CompanyName"].ToString();

                tblAR.Cells[1, 0].Text = "Address:";

                // The address takes two rows, and the second row has an empty label cell, so City,
                // State Zip sits under the street line.
                tblAR.Cells[1, 1].Text = drAR["StrNum"].ToString() + " " + drAR["FullStreet"].ToString();
                tblAR.Cells[2, 1].Text = drAR["City"].ToString() + ", " + drAR["State"].ToString() + " " + drAR["Zip"].ToString();

                tblAR.Cells[3, 0].Text = "Status:";
                tblAR.Cells[3, 1].Text = drAR["CurrentStatus"].ToString();
                tblAR.Cells[4, 0].Text = "Issued:";
                tblAR.Cells[4, 1].Text = data.shortDate(drAR["DateIssued"].ToString());
                tblAR.Cells[5, 0].Text = "Expiration:";
                tblAR.Cells[5, 1].Text = data.shortDate(drAR["DateExpires"].ToString());
                // Two label cells holding only line breaks add blank space between this table and
                // the next.
                tblAR.Cells[6, 0].Text = "\r\n"; 
                tblAR.Cells[7, 0].Text = "\r\n";
                Report.Body.Children.Add(tblAR);
            }
            drAR.Close();
            // Only the first action row for the hearing is read, so the three figures come from
            // that one row. With no row they stay 0 and print as zero in the current culture's
            // currency format.
            OleDbDataReader drA = data.myDataReader("SELECT Charge, Payment, Refund, InvoiceNo FROM ALARM_ACTIONS WHERE HearingNo = " + mHearingNo);
            double totCharge = 0, totPayment = 0, totRefund = 0;
            if (drA.Read())
            {
                totCharge = data.toDbl(drA["Charge"].ToString());
                totPayment = data.toDbl(drA["Payment"].ToString());
                totRefund = data.toDbl(drA["Refund"].ToString());
            }
            drA.Close();
            // The full hearing row is read again here for date, time and comments.
            OleDbDataReader drEnforce = data.myDataReader("SELECT * FROM ALARM_HEARINGS WHERE HearingNumber = " + mHearingNo);
            if (drEnforce.Read())
            {
                RenderTable tblEnforce = new RenderTable();
                tblEnforce.Rows[0].Style.Font = TextFontB;
                tblEnforce.Rows[0].Style.BackColor = Color.LightGray;

                tblEnforce.Cells[0, 0].Text = "Hearing\r\nNumber";
                tblEnforce.Cells[0, 1].Text = "Hearing Date\r\nTime";
                tblEnforce.Cells[0, 2].Text = "Amount\r\nCharged";
                tblEnforce.Cells[0, 3].Text = "Amount\r\nPaid";
                tblEnforce.Cells[0, 4].Text = "Amount\r\nRefunded";
                // The blank sixth header cell gives the table the column that the Comments cell
                // spans into.
                tblEnforce.Cells[0, 5].Text = " ";

                tblEnforce.Rows[1].Style.Font = TextFont;
                tblEnforce.Cells[1, 0].Text = drEnforce["HearingNumber"].ToString();
                tblEnforce.Cells[1, 1].Text = data.shortDate(drEnforce["HearingDate"].ToString()) + "\r\n" + drEnforce["HearingTime"].ToString();
                tblEnforce.Cells[1, 2].Text = totCharge.ToString("C");
                tblEnforce.Cells[1, 3].Text = totPayment.ToString("C");
                tblEnforce.Cells[1, 4].Text = totRefund.ToString("C");

                tblEnforce.Cells[2, 0].Text = "\r\n";
                tblEnforce.Cells[3, 0].Style.Font = TextFontB;
                tblEnforce.Cells[3, 0].Text = "Comments:";
                // Spanning 5 columns from column 1 covers columns 1 through 5, so the comments
                // fill the whole width to the right of the label.
                tblEnforce.Cells[3, 1].SpanCols = 5;
                tblEnforce.Cells[3, 1].Style.Font = TextFont;

                string mComments = drEnforce["Comments"].ToString();
                // Any text containing "{" is treated as RTF and drawn with formatting by
                // RenderRichText. doRegistration instead tests for a leading {\rtf and flattens it
                // to plain text.
                if (mComments.IndexOf("{") > -1)
                {
                    RenderRichText mRTF = new RenderRichText(mComments);
                    tblEnforce.Cells[3, 1].RenderObject = mRTF;
                    
                }
                else { 
                    tblEnforce.Cells[3, 1].Text = mComments;
                }
                tblEnforce.Cells[4, 0].Text = "\r\n";
                tblEnforce.Cells[5, 0].Text = "\r\n";
                Report.Body.Children.Add(tblEnforce);
            }
            drEnforce.Close();

            // drA is reused for the invoice list, ordered by AutoCount1 so rows print in that
            // order.
            drA = data.myDataReader("SELECT * FROM ALARM_HEARINGS_INVOICES WHERE HearingNumber = " + mHearingNo + " ORDER By AutoCount1");

            // HasRows is checked before Read so that the header row is created only when at least
            // one invoice exists.
            if (drA.HasRows)
            {
                RenderTable tblLin = new RenderTable();
                // The seven column widths total 9300 twips, about 6.46 inches.
                tblLin.Width = Unit.Auto;
                tblLin.Cols[0].Width = new Unit(1400, UnitTypeEnum.Twip);
                tblLin.Cols[1].Width = new Unit(1600, UnitTypeEnum.Twip);
                tblLin.Cols[2].Width = new Unit(1000, UnitTypeEnum.Twip);
                tblLin.Cols[3].Width = new Unit(1000, UnitTypeEnum.Twip);
                tblLin.Cols[4].Width = new Unit(1000, UnitTypeEnum.Twip);
                tblLin.Cols[5].Width = new Unit(750, UnitTypeEnum.Twip);
                tblLin.Cols[6].Width = new Unit(2550, UnitTypeEnum.Twip);
                tblLin.Cells[0, 0].Text = "Invoice";
                tblLin.Cells[0, 1].Text = "CaseNo";
                tblLin.Cells[0, 2].Text = "Charged";
                tblLin.Cells[0, 3].Text = "Adjud";
                tblLin.Cells[0, 4].Text = "Refunded";
                tblLin.Cells[0, 5].Text = "Granted?";
                tblLin.Cells[0, 6].Text = "Comments";
                tblLin.Rows[0].Style.Font = TextFontB;
                tblLin.Rows[0].Style.BackColor = Color.LightGray;

                // Data rows start at 1 because row 0 holds the shaded header.
                int rowCnt = 1;

                while (drA.Read())
                {
                    tblLin.Cells[rowCnt, 0].Text = drA["InvoiceNo"].ToString();
                    RenderText tCase = new RenderText(drA["CaseNo"].ToString());
                    tblLin.Cells[rowCnt, 1].RenderObject = tCase;
                    tblLin.Cells[rowCnt, 2].Text = data.currency(drA["Charged"].ToString());
                    tblLin.Cells[rowCnt, 3].Text = data.currency(drA["Adjudicated"].ToString());
                    tblLin.Cells[rowCnt, 4].Text = data.currency(drA["Refunded"].ToString());
                    // Only the exact text "0" prints N. Any other value prints Y, including the
                    // empty string that a null field gives.
                    tblLin.Cells[rowCnt, 5].Text = drA["AdjudicationGranted"].ToString().Equals("0") ? "N" : "Y";
                    tblLin.Cells[rowCnt, 6].Text = drA["InvoiceNoComments"].ToString();
                    rowCnt++;
                }
                Report.Body.Children.Add(tblLin);
            }
            drA.Close();
            // End render
            Report.EndDoc();
            // The document is built here, then exported to mPDFFile below; the return value is
            // that same path.
            Report.Generate(RefreshModeEnum.NoRefresh);

            Report.Generate();
            Report.Export(mPDFFile);
            return mPDFFile;
        }
        catch (Exception ex)
        {
            // Any failure, including a failed query, reaches the caller unchanged.
            throw;
        }
    }


    /// <summary>
    /// Returns mPath after export. It returns an empty string when mAlarmNo is empty or when no
    /// license or company row matches; in both cases nothing is exported.
    /// </summary>
    public string doRegistration(string mLicType, string mAlarmNo, myDataAccess data, string mPath)
    {

        if (!mAlarmNo.Equals(""))
        {
            try
            {
                string mAlarmNoSql = mAlarmNo.Replace("'", "''");
                string mLicTypeSql = mLicType.Replace("'", "''");

                InitializeComponent();

                // Set before StartDoc, because this document mixes Body children with the
                // RenderBlock calls used for the separator further down.
                Report.AllowNonReflowableDocs = true;
                // begin rendering
                Report.StartDoc();

                OleDbDataReader dr;
                // "AC" reads ALARM_COMPANIES, and any other type reads ALARM_LICENSES. The company
                // query aliases CompanyName as LastName and supplies empty FirstName, LocationType
                // and PhoneCaptions, so both queries return the same column names. That lets all
                // the code below read either one without branching.
                if (mLicType.Equals("AC"))
                    dr = data.myDataReader("SELECT CompanyName As LastName, '' As FirstName, StrNum, FullStreet, Suite, City, State, Zip, CurrentStatus, '' As LocationType, DateIssued, DateExpires, Phone1, Phone2, '' As PhoneCaptions, Comments FROM ALARM_COMPANIES WHERE AlarmNo = '" + mAlarmNoSql + "'");
                else
                    dr = data.myDataReader("SELECT LastName, FirstName, StrNum, FullStreet, Suite, City, State, Zip, CurrentStatus, LocationType, DateIssued, DateExpires, Phone1, Phone2, PhoneCaptions, Comments FROM ALARM_LICENSES WHERE AlarmNo = '" + mAlarmNoSql + "'");

                if (dr.Read())
                {
                    Font HeadFont = new Font(mFontName, 12, FontStyle.Bold);
                    Font TextFont = new Font(mFontName, 9, FontStyle.Regular);
                    Font TextFontB = new Font(mFontName, 9, FontStyle.Bold);
                    Font SmallFont = new Font(mFontName, 8, FontStyle.Regular);

                    // Set header and footer
                    if (mLicType.Equals("AC"))
                        Report.PageLayout.PageHeader = new C1.C1Preview.RenderText("Alarm Company: " + mAlarmNo, AlignHorzEnum.Center);
                    else
                        Report.PageLayout.PageHeader = new C1.C1Preview.RenderText("Account: " + mAlarmNo, AlignHorzEnum.Center);

                    Report.PageLayout.PageHeader.Style.Font = HeadFont;
                    // Unlike the hearing report, this footer carries only the short date, not the
                    // time.
                    Report.PageLayout.PageFooter = new RenderText(DateTime.Today.ToShortDateString(), AlignHorzEnum.Left);
                    Report.PageLayout.PageFooter.Children.Add(new RenderText("[PageNo]", AlignHorzEnum.Right));
                    Report.PageLayout.PageFooter.Style.Font = SmallFont;

                    RenderTable tblLic = new RenderTable();
                    tblLic.Cols[0].Style.Font = TextFontB;
                    tblLic.Cols[1].Style.Font = TextFont;
                    // The two columns total 9500 units of the document's default unit, with the
                    // wide second column holding the values.
                    tblLic.Cols[0].Width = 1500;
                    tblLic.Cols[1].Width = 8000;

                    // Only the AlarmNo row is shaded, setting it apart as a title line.
                    tblLic.Rows[0].Style.BackColor = Color.LightGray;

                    tblLic.Cells[0, 0].Text = "AlarmNo:";
                    tblLic.Cells[0, 1].Text = mAlarmNo;
                    string mPh1 = "Ph1";
                    string mPh2 = "Ph2";
                    // PhoneCaptions holds 3-character labels back to back. At least 6 characters
                    // are needed for two labels: "HOMCEL" gives HOM and CEL. Anything shorter,
                    // including the empty company alias, keeps Ph1 and Ph2.
                    string mCaptions = dr["PhoneCaptions"].ToString();
                    if (mCaptions.Length >= 6)
                    {
                        mPh1 = mCaptions.Substring(0, 3);
                        mPh2 = mCaptions.Substring(3, 3);
                    }
                    // Gives "Last, First", or just the last name when FirstName is empty, which is
                    // always the case for a company.
                    string mName = dr["LastName"].ToString() + (dr["FirstName"].ToString().Equals("") ? "" : ", " + dr["FirstName"].ToString());
                    // A suite is appended as " #" plus the suite only when present. City, State
                    // and Zip go on a second line.
                    string mAddr = dr["StrNum"].ToString() + " " + dr["FullStreet"].ToString() +
                        (dr["Suite"].ToString().Equals("") ? "" : " #" + dr["Suite"].ToString());
                    mAddr = mAddr + "\r\n" + dr["City"].ToString() + ", " + dr["State"].ToString() + " " + dr["Zip"].ToString();
                    tblLic.Cells[1, 0].Text = "Name:";
                    tblLic.Cells[1, 1].Text = mName;
                    tblLic.Cells[2, 0].Text = "Address:";
                    tblLic.Cells[2, 1].Text = mAddr;
                    tblLic.Cells[3, 0].Text = "Phones";
                    // Underscores in the stored numbers are turned into spaces and the ends are
                    // trimmed before printing.
                    tblLic.Cells[3, 1].Text = mPh1 + " " + dr["Phone1"].ToString().Replace("_", " ").Trim() + " / " + mPh2 + " " + dr["Phone2"].ToString().Replace("_", " ").Trim();
                    // When LocationType is empty, a single space in the label cell still keeps row
                    // 4 in place, so the later rows stay at fixed indexes.
                    if (!dr["LocationType"].ToString().Equals(""))
                    {
                        tblLic.Cells[4, 0].Text = "Location";
                        tblLic.Cells[4, 1].Text = dr["LocationType"].ToString();
                    }
                    else
                        tblLic.Cells[4, 0].Text = " ";
                    tblLic.Cells[5, 0].Text = "Status";
                    // OleDbDataReader matches column names without regard to case when no exact
                    // match exists, so "currentStatus" finds CurrentStatus.
                    tblLic.Cells[5, 1].Text = dr["currentStatus"].ToString();
                    tblLic.Cells[6, 0].Text = "Issued";
                    tblLic.Cells[6, 1].Text = data.shortDate(dr["DateIssued"].ToString());
                    tblLic.Cells[7, 0].Text = "Expiration";
                    tblLic.Cells[7, 1].Text = data.shortDate(dr["DateExpires"].ToString());
                    tblLic.Cells[8, 0].Text = "Comments";
                    
                    // Need to convert RTF to Text
                    string mCmts = dr["Comments"].ToString();
                    // Only text that starts with {\rtf is treated as RTF. Loading it into a
                    // RichTextBox and reading Text drops all formatting and keeps the plain words.
                    if (mCmts.StartsWith("{\\rtf"))
                    {
                        RichTextBox mRTB = new RichTextBox();
                        mRTB.Rtf = mCmts;
                        mCmts = mRTB.Text;
                    }

                    tblLic.Cells[8, 1].Text = mCmts;
                    // The reader is closed here, before dr is reused for the contact queries.
                    dr.Close();

                    Report.Body.Children.Add(tblLic);
                    LineDef mLine = new LineDef(Color.Black);

                    // A horizontal rule with blank text above and below separates the account
                    // block from the contacts table.
                    Report.RenderBlockText("\n\r");
                    Report.RenderBlockHorzLine(15, mLine);
                    Report.RenderBlockText("\n\r");


                    // Three columns hold the label, the name or address, and the phones; their
                    // widths total 10500.
                    RenderTable tblCont = new RenderTable();
                    tblCont.Cols[0].Style.Font = TextFont;
                    tblCont.Cols[1].Style.Font = TextFont;
                    tblCont.Cols[0].Width = 3000;
                    tblCont.Cols[1].Width = 4200;
                    tblCont.Cols[2].Width = 3300;
                    // The title cell spans the label and name columns and is centred over them.
                    tblCont.Cells[0, 0].SpanCols = 2;
                    tblCont.Cells[0, 0].Style.TextAlignHorz = AlignHorzEnum.Center;
                    tblCont.Cells[0, 0].Text = "Contact Names";
                    // Ordered by Person_id, but only the first row is read, so just one
                    // responsible party is printed, in rows 1 to 4.
                    dr = data.myDataReader("SELECT LastName, FirstName, StrNum, FullStreet, Suite, City, State, Zip, Phone1, Phone2, Phone3, Phone4, " +
                    					"PhoneCaptions FROM ALARM_RELATED_NAMES WHERE PersonType = 'Responsible Party' AND LicType = '" + mLicTypeSql +
                    					"' AND AlarmNo = '" + mAlarmNoSql + "' ORDER By Person_id");
                    if (dr.Read())
                    {

                        mName = dr["LastName"].ToString() + (dr["FirstName"].ToString().Equals("") ? "" : ", " + dr["FirstName"].ToString());
                        mAddr = dr["StrNum"].ToString() + " " + dr["FullStreet"].ToString() +
                            (dr["Suite"].ToString().Equals("") ? "" : " #" + dr["Suite"].ToString());
                        mAddr = mAddr + "\r\n" + dr["City"].ToString() + ", " + dr["State"].ToString() + " " + dr["Zip"].ToString();

                        mPh1 = "Ph1";
                        mPh2 = "Ph2";
                        string mPh3 = "Ph3", mPh4 = "Ph4";
                        mCaptions = dr["PhoneCaptions"].ToString();
                        // Contacts need at least 12 characters for four 3-character labels. A
                        // 6-character value such as "HOMCEL" falls short, so all four defaults
                        // stay.
                        if (mCaptions.Length >= 12)
                        {
                            mPh1 = mCaptions.Substring(0, 3);
                            mPh2 = mCaptions.Substring(3, 3);
                            mPh3 = mCaptions.Substring(6, 3);
                            mPh4 = mCaptions.Substring(9, 3);
                        }
                        tblCont.Cells[1, 0].Text = "Responsible Party:";
                        tblCont.Cells[1, 1].Text = mName;
                        tblCont.Cells[1, 2].Text = mPh1 + " " + dr["Phone1"].ToString().Replace("_", " ").Trim();
                        tblCont.Cells[2, 0].Text = "Address:";
                        tblCont.Cells[2, 1].Text = mAddr;
                        // Phones 2 and 3 share one cell on two lines, beside the two-line address.
                        tblCont.Cells[2, 2].Text = mPh2 + " " + dr["Phone2"].ToString().Replace("_", " ").Trim() + "\r\n" +
                            mPh3 + " " + dr["Phone3"].ToString().Replace("_", " ").Trim();
                        tblCont.Cells[3, 0].Text = " ";
                        tblCont.Cells[3, 2].Text = mPh4 + " " + dr["Phone4"].ToString().Replace("_", " ").Trim();
                        tblCont.Cells[4, 0].Text = " ";
                    }
                    dr.Close();
                    // Other contacts start at row 5 even when there is no responsible party, in
                    // which case rows 1 to 4 stay empty.
                    int mRow = 5;
                    // Ordered by PersonType, then Person_id, so contacts of the same type print
                    // together.
                    dr = data.myDataReader("SELECT PersonType, LastName, FirstName, StrNum, FullStreet, Suite, City, State, Zip, Phone1, Phone2, Phone3, Phone4, " +
                        "PhoneCaptions FROM ALARM_RELATED_NAMES WHERE PersonType <> 'Responsible Party' AND LicType = '" + mLicTypeSql +
                        "' AND AlarmNo = '" + mAlarmNoSql + "' ORDER By PersonType, Person_id");
                    // Each contact takes four rows: name, address, phone 4, and a blank spacer.
                    // For example, two contacts fill rows 5 to 8 and 9 to 12.
                    while (dr.Read())
                    {
                        mName = dr["LastName"].ToString() + (dr["FirstName"].ToString().Equals("") ? "" : ", " + dr["FirstName"].ToString());
                        mAddr = dr["StrNum"].ToString() + " " + dr["FullStreet"].ToString() +
                            (dr["Suite"].ToString().Equals("") ? "" : " #" + dr["Suite"].ToString());
                        mAddr = mAddr + "\r\n" + dr["City"].ToString() + ", " + dr["State"].ToString() + " " + dr["Zip"].ToString();

                        mPh1 = "Ph1";
                        mPh2 = "Ph2";
                        string mPh3 = "Ph3", mPh4 = "Ph4";
                        mCaptions = dr["PhoneCaptions"].ToString();
                        if (mCaptions.Length >= 12)
                        {
                            mPh1 = mCaptions.Substring(0, 3);
                            mPh2 = mCaptions.Substring(3, 3);
                            mPh3 = mCaptions.Substring(6, 3);
                            mPh4 = mCaptions.Substring(9, 3);
                        }

                        tblCont.Cells[mRow, 0].Text = dr["PersonType"].ToString() + ":";
                        tblCont.Cells[mRow, 1].Text = mName;
                        // Here Phone1 prints as stored, and Phones 2 to 4 are only trimmed;
                        // underscores are not replaced as they are for the responsible party.
                        tblCont.Cells[mRow, 2].Text = mPh1 + " " + dr["Phone1"].ToString();
                        mRow++;
                        tblCont.Cells[mRow, 0].Text = "Address:";
                        tblCont.Cells[mRow, 1].Text = mAddr;
                        tblCont.Cells[mRow, 2].Text = mPh2 + " " + dr["Phone2"].ToString().Trim() + "\r\n"
                            + mPh3 + " " + dr["Phone3"].ToString().Trim();
                        mRow++;
                        tblCont.Cells[mRow, 0].Text = " ";
                        tblCont.Cells[mRow, 2].Text = mPh4 + " " + dr["Phone4"].ToString().Trim();
                        mRow++;
                        tblCont.Cells[mRow, 0].Text = " ";
                        mRow++;
                    }
                    dr.Close();
                    // The contacts table is added after all its rows are filled, and after the
                    // separator, so it appears below the rule.
                    Report.Body.Children.Add(tblCont);
                    // End render
                    Report.EndDoc();
                    Report.Generate(RefreshModeEnum.NoRefresh);
                    // The document is written to mPath, and that path is returned as the sign of
                    // success.
                    Report.Export(mPath);
                    return mPath;
                }
                dr.Close();
                return "";

            }
            catch (Exception ex)
            {
                // Errors from the queries, the RTF conversion or the export reach the caller
                // unchanged.
                throw;
            }
        }
        else
            return "";
    }



 }
