/*
 * Builds PDF reports with the C1 preview library: each report method calls InitializeComponent to
 * get a fresh C1PrintDocument in the Report field, fills it, then generates and exports it to a
 * caller-supplied path. The main path, accountsList, builds one SQL query from a search mode,
 * reads each matching record, looks up its response count and balance, renders a paged table with
 * links, and can write a CSV copy beside the PDF. getFileName and getPDFPath build the output path
 * those methods expect. RegistrationForm hands registration-form output to myRegForm instead.
 */
using System;
using System.Drawing;
using System.IO;
using System.Data.OleDb;
using System.Text;
using C1.C1Preview;

using System.Windows.Forms;

public partial class myReports
{

    protected RenderTable rtHdr;		// Header
    protected RenderTable rtTop;		// Sends top data
    protected RenderTable rtFtr;		// Footer
    protected RenderTable rtBdy;		// Body

    /// <summary>
    /// Replaced on every InitializeComponent call, so content never carries over between reports
    /// made by one instance.
    /// </summary>
    protected C1PrintDocument Report;

    /// <summary>
    /// Built once per instance and shared by every report it renders: 12pt bold headers, 9pt body
    /// text, 8pt footers.
    /// </summary>
    protected Font fontHdr = new Font(mFontName, 12, FontStyle.Bold);
    protected Font fontBody = new Font(mFontName, 9, FontStyle.Regular);
    protected Font fontBodyBold = new Font(mFontName, 9, FontStyle.Bold);
    protected Font fontFooter = new Font(mFontName, 8, FontStyle.Regular);

    public myReports()
    {
    }



    /// <summary>
    /// Writes four fixed text blocks to a new document, exports it to mPDFPath and returns that
    /// same path.
    /// </summary>
    public string blockNag(string mPDFPath)
    {
        InitializeComponent();		// Required to instatiate the C1 Report (Do NOT delete)

        // StartDoc/RenderBlockText/EndDoc builds a non-reflowable document, which this flag
        // permits; it is set before StartDoc.
        Report.AllowNonReflowableDocs = true;
        Report.StartDoc();

        Report.RenderBlockText("Test test, test text, test text");
        Report.RenderBlockText("Test test, test text, test text");
        Report.RenderBlockText("Test test, test text, test text");
        Report.RenderBlockText("Test test, test text, test text");

        // The document must be ended and generated before Export can write it out.
        Report.EndDoc();
        Report.Generate();
        Report.Export(mPDFPath);

        return mPDFPath;
    }


    /// <summary>
    /// mWhich picks the WHERE clause; an unknown value leaves mSQL empty. A non-empty mACLimit adds
    /// an extra condition, switches the links to the ac drill-down page and turns on CSV output.
    /// Returns "" when nothing matches, otherwise mPDFPath.
    /// </summary>
    public string accountsList(string mSearch, string mWhich, string connectionString, string mPDFPath,
        string mACLimit)
    {

        // Eleven columns, in the same order the loop appends each record's values.
        StringBuilder mCSVout = new StringBuilder("Account,LastName,FirstName,Address,City,State,Zip,Phone1," +
            "Status,Alarms,Outstanding\r\n");
        string mSQL = "";
        string mAnd = "";

        if (!mACLimit.Equals(""))
        {
            // mACLimit is added as given, so it must already be a valid SQL condition.
            mAnd = " AND " + mACLimit;
        }
        if (mWhich.Equals("name"))
        {
            // Check for commas ...

            string mLast = mSearch.Trim();
            string mTemp = mLast;

            // "Smith, Jo" becomes LastName LIKE 'Smith%' AND FirstName LIKE 'Jo%'. Text with no
            // comma matches on the last name only.
            int mPos = mLast.IndexOf(",");
            if (mPos > -1)
            {
                string mFirst = "";
                mLast = "";

                mLast = mTemp.Substring(0, mPos).Trim();		// LastName
                mFirst = mTemp.Substring(mPos + 1).Trim();		// FirstName

                // Doubling single quotes keeps a name like O'Neil inside the SQL string literal.
                mLast = mLast.Replace("'", "''");
                mFirst = mFirst.Replace("'", "''");

                mTemp = " LastName LIKE '" + mLast + "%' AND FirstName LIKE '" + mFirst + "%' ";
            }
            else
            {
                mTemp = " LastName LIKE '" + mTemp.Replace("'", "''") + "%' ";
            }


            mSQL = "SELECT AlarmNo, LastName, FirstName, StrNum + ' ' + FullStreet As tAddress, " +
                     "City, State, Zip, Phone1, CurrentStatus FROM ALARM_LICENSES WHERE " + mTemp + mAnd + " ORDER By LastName, FirstName";
        }
        else if (mWhich.Equals("status"))
        {
            mSQL = "SELECT  AlarmNo, LastName, FirstName, StrNum + ' ' + FullStreet As tAddress, City, State, Zip, Phone1, CurrentStatus " +
                    "FROM ALARM_LICENSES WHERE currentstatus = '" + mSearch.Replace("'", "''") + "'" + mAnd + " ORDER By LastName, FirstName";
        }
        else if (mWhich.Equals("location"))
        {
            mSQL = "SELECT  AlarmNo, LastName, FirstName, StrNum + ' ' + FullStreet As tAddress, City, State, Zip, Phone1, CurrentStatus " +
                    "FROM ALARM_LICENSES WHERE locationType = '" + mSearch.Replace("'", "''") + "'" + mAnd + " ORDER By LastName, FirstName";
        }
        else if (mWhich.Equals("address"))
        {
            // Check for commas ...

            string mLast = mSearch.Trim();
            string mTemp = mLast;

            // "12, Main" becomes StrNum LIKE '12%' AND FullStreet LIKE 'Main%'. Text with no comma
            // matches on the street only.
            int mPos = mLast.IndexOf(",");
            if (mPos > -1)
            {
                string mFirst = "";
                mLast = "";

                mLast = mTemp.Substring(0, mPos).Trim();		// StrNum
                mFirst = mTemp.Substring(mPos + 1).Trim();		// FullStreet

                mLast = mLast.Replace("'", "''");
                mFirst = mFirst.Replace("'", "''");

                mTemp = " StrNum LIKE '" + mLast + "%' AND FullStreet LIKE '" + mFirst + "%' "; ;
            }
            else
            {
                mTemp = " FullStreet LIKE '" + mTemp.Replace("'", "''") + "%' ";
            }
            mSQL = "SELECT AlarmNo, LastName, FirstName, StrNum + ' ' + FullStreet As tAddress, " +
                "City, State, Zip, Phone1, CurrentStatus FROM ALARM_LICENSES WHERE " + mTemp + mAnd + " ORDER By FullStreet, StrNum";
        }
        else if (mWhich.Equals("account"))
        {
            // mSearch itself is overwritten, so the Search cell at the top of the report also
            // shows the doubled quotes.
            mSearch = mSearch.Replace("'", "''");

            mSQL = "SELECT AlarmNo, LastName, FirstName, StrNum + ' ' + FullStreet As tAddress, " +
                "City, State, Zip, Phone1, CurrentStatus FROM ALARM_LICENSES WHERE AlarmNo LIKE '" + mSearch.Trim() + "%'" + mAnd +
                " ORDER By AlarmNo, LastName, FirstName";
        }
        else if (mWhich.Equals("invoiceNo"))
        {
            // Clean search
            long mLong = 0;
            // Text that is not a number becomes -1, so the invoice query stays a numeric
            // comparison. The report's Search cell then shows -1.
            if (!long.TryParse(mSearch, out mLong))
            {
                mSearch = "-1";
            }

            myDataAccess dba00 = new myDataAccess(connectionString);

            string[] mRV = dba00.getXXFields("SELECT LicType, AlarmNo FROM ALARM_ACTIONS WHERE InvoiceNo = " + mSearch, 2);

            // An empty LicType means no invoice was found.
            string mType = mRV[0].Trim();
            string mAlarmNo = mRV[1].Trim();

            if (mType.Equals(""))
            {
                // The query keeps the same column list as the others, so the HasRows check below
                // ends the method with "" unless some license has that number.
                mSQL = "SELECT AlarmNo, LastName, FirstName, StrNum + ' ' + FullStreet As tAddress, City, State, Zip, Phone1, CurrentStatus " +
                    "FROM ALARM_LICENSES WHERE AlarmNo = '-x'";

            }
            else if (mType.Equals("AR"))
            {
                mSQL = "SELECT AlarmNo, LastName, FirstName, StrNum + ' ' + FullStreet As tAddress, City, State, Zip, Phone1, CurrentStatus " +
                    "FROM ALARM_LICENSES WHERE AlarmNo = '" + mAlarmNo.Replace("'", "''") + "'";

            }
            else
            {
                // Any type other than AR is read from ALARM_COMPANIES. CompanyName is aliased as
                // LastName and an empty FirstName is added, so the loop reads the same column
                // names.
                mSQL = "SELECT AlarmNo, CompanyName As LastName, '' As FirstName, StrNum + ' ' + FullStreet As tAddress, City, State, Zip, Phone1, CurrentStatus " +
                    "FROM ALARM_COMPANIES WHERE AlarmNo = '" + mAlarmNo.Replace("'", "''") + "'";
            }
        }

        myDataAccess dba = new myDataAccess(connectionString);
        OleDbDataReader myReader1 = dba.myDataReader(mSQL);

        // When nothing matches, no PDF is made and "" is returned, so callers can test for an
        // empty result.
        if (!myReader1.HasRows)
        {
            myReader1.Close();
            return "";
        }

        // Runs only after the query has rows, so an empty search never creates a document.
        InitializeComponent();		// Required to instatiate the C1 Report (Do NOT delete)

        Report.AllowNonReflowableDocs = true;
        Report.StartDoc();

        // 720 twips is half an inch, which overrides the 1in margins set in InitializeComponent.
        Report.PageLayout.PageSettings.RightMargin = new C1.C1Preview.Unit(720, C1.C1Preview.UnitTypeEnum.Twip);
        Report.PageLayout.PageSettings.LeftMargin = new C1.C1Preview.Unit(720, C1.C1Preview.UnitTypeEnum.Twip);
        Report.PageLayout.PageSettings.TopMargin = new C1.C1Preview.Unit(720, C1.C1Preview.UnitTypeEnum.Twip);
        Report.PageLayout.PageSettings.BottomMargin = new C1.C1Preview.Unit(720, C1.C1Preview.UnitTypeEnum.Twip);

        Report.PageLayout.PageHeader = new RenderText("Matched Accounts", AlignHorzEnum.Center);
        Report.PageLayout.PageHeader.Style.Font = fontHdr;

        Report.PageLayout.PageFooter = new RenderText(DateTime.Now.ToString(), AlignHorzEnum.Left);
        // C1 replaces the [PageNo] tag with the page number when the document is generated.
        Report.PageLayout.PageFooter.Children.Add(new RenderText("[PageNo]", AlignHorzEnum.Right));
        Report.PageLayout.PageFooter.Style.Font = fontFooter;

        rtHdr = new RenderTable(Report);
        rtTop = new RenderTable(Report);
        rtBdy = new RenderTable(Report);
        rtFtr = new RenderTable(Report);

        rtTop.Style.Font = fontBody;

        rtTop.Cols[0].Style.Font = fontBodyBold;
        rtTop.Cols[0].Width = new C1.C1Preview.Unit(1500, C1.C1Preview.UnitTypeEnum.Twip);
        rtTop.Cols[1].Width = new C1.C1Preview.Unit(5000, C1.C1Preview.UnitTypeEnum.Twip);

        rtTop.Cells[0, 0].Text = "Search:";
        rtTop.Cells[0, 1].Text = mSearch;

        Report.Body.Children.Add(rtTop);
        Report.Body.Children.Add(new RenderText("\r\n"));

        rtBdy.Cols[0].Width = new C1.C1Preview.Unit(2000, C1.C1Preview.UnitTypeEnum.Twip);
        rtBdy.Cols[1].Width = new C1.C1Preview.Unit(5000, C1.C1Preview.UnitTypeEnum.Twip);

        rtBdy.Cols[0].Style.TextAlignHorz = AlignHorzEnum.Left;
        rtBdy.Cols[1].Style.TextAlignHorz = AlignHorzEnum.Left;
        rtBdy.Cols[2].Style.TextAlignHorz = AlignHorzEnum.Right;

        // Row 0 is inserted and marked as a page-header row group, so the column titles repeat on
        // every page.
        rtBdy.Rows.Insert(0, 1);
        rtBdy.RowGroups[0, 1].PageHeader = true;

        rtBdy.Rows[0].Style.Font = fontBodyBold;

        rtBdy.Cells[0, 0].RenderObject = new RenderText("Account\n\rNumber");
        rtBdy.Cells[0, 1].RenderObject = new RenderText("Name\r\nAddress");
        rtBdy.Cells[0, 2].RenderObject = new RenderText("FA Cnt\n\rOwed");

        rtBdy.Rows[0].Style.BackColor = Color.LightGray;

        // Each record takes two rows, a data row and a blank spacer. With three records, data
        // lands in rows 1, 3 and 5.
        int mRec = 1;
        while (myReader1.Read())
        {
            string mAlarmNo = myReader1["AlarmNo"].ToString();
            string mName = myReader1["LastName"].ToString();
            string cFirstName = myReader1["FirstName"].ToString();

            // The comma is added only when there is a first name, so company rows show just the
            // company name.
            if (!myReader1["FirstName"].ToString().Equals(""))
            {
                mName = mName + ", " + myReader1["FirstName"].ToString();
            }

            string mAddress = myReader1["tAddress"].ToString();
            string mStatus = myReader1["CurrentStatus"].ToString();
            string mCity = myReader1["City"].ToString();
            string mState = myReader1["State"].ToString();
            string mZip = myReader1["Zip"].ToString();
            string mPhone1 = myReader1["Phone1"].ToString();

            string mSQLCount = "SELECT COUNT(*) As tCnt FROM ALARM_RESPONSES WHERE IgnoreAlarm = 0 AND AlarmNo = '" + mAlarmNo.Replace("'", "''") + "'";
            string mCnt = dba.getOneField(mSQLCount, true);
            int mRespCnt = 0;

            // An empty count result is treated as zero responses.
            if (!mCnt.Equals(""))
            {
                mRespCnt = Convert.ToInt32(mCnt);
            }

            // Sums the AR charges, less net payment and adjudication. For example, charge 100,
            // payment 60, refund 10 and adjudication 20 gives 100 - (50 + 20) = 30.
            double mBalance = Convert.ToDouble(dba.getOneField("SELECT SUM(Charge - ((payment - refund) + adjudication)) As tOwed " +
                "FROM ALARM_ACTIONS WHERE Charge > 0 AND LicType = 'AR' AND AlarmNo = '" + mAlarmNo.Replace("'", "''") + "'", true));

            // Commas are stripped from every field because values are joined with bare commas and
            // no quoting. The "C" currency text loses its group separators too, for example
            // $1,250.00 becomes $1250.00 where the culture uses commas.
            mCSVout.Append(mAlarmNo + "," + myReader1["LastName"].ToString().Replace(",", "") + "," + cFirstName.Replace(",", "") + "," + mAddress.Replace(",", "") + "," +
                mCity.Replace(",", "") + "," + mState.Replace(",", "") + "," + mZip.Replace(",", "") + "," + mPhone1.Replace(",", "") + "," +
                mStatus.Replace(",","") + "," + mRespCnt.ToString().Replace(",", "") + "," + mBalance.ToString("C").Replace(",", "") + "\r\n");

            RenderText rt = new RenderText();
            C1LinkTargetFile linkTarget;

            // The link target depends on mACLimit, matching which page the caller came from.
            if (mACLimit.Equals(""))
            {
                linkTarget = new C1LinkTargetFile("../admin/DrillDown.aspx?Hist=" + myReader1["AlarmNo"].ToString());
            }
            else
            {
                linkTarget = new C1LinkTargetFile("../ac/acDrillDown.aspx?Hist=" + myReader1["AlarmNo"].ToString());
            }
            
            rt.Text = myReader1["AlarmNo"].ToString();
            rt.Hyperlink = new C1.C1Preview.C1Hyperlink(linkTarget);

            rtBdy.Cells[mRec, 0].RenderObject = rt;
            rtBdy.Cells[mRec, 1].Text = mName + "\r\n" + mAddress + "\r\nCurrent Status: " + mStatus;
            rtBdy.Cells[mRec, 2].Text = mRespCnt.ToString() + "\r\n" + mBalance.ToString("C");
            mRec++;
            // Blank line between entries
            rtBdy.Cells[mRec, 1].Text = " ";
            mRec++;
        }

        myReader1.Close();
        myReader1 = null;

        Report.Body.Children.Add(rtBdy);
        Report.EndDoc();
        Report.Generate();
        Report.Export(mPDFPath);

        // Reports csv file in mACLimit non-blank
        if (!mACLimit.Equals(""))
        {
            // Swaps .PDF for .CSV with no regard to case, so ...\PDFs\A1_x.pdf becomes
            // ...\PDFs\A1_x.CSV.
            string mCSV = System.Text.RegularExpressions.Regex.Replace(mPDFPath, "\\.PDF", ".CSV", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            TextWriter mSW = new StreamWriter(mCSV);
            mSW.Write(mCSVout.ToString());
            mSW.Close();
        }

        return mPDFPath;
    }

    /// <summary>
    /// Creates a new document on Letter paper with 1in margins. Each report method calls this
    /// before it uses Report.
    /// </summary>
    private void InitializeComponent()
    {
        this.Report = new C1.C1Preview.C1PrintDocument();

        this.Report.FontHandling = C1.C1Preview.FontHandling.NonLocalizationSupport;

        this.Report.PageLayouts.Default.PageSettings = new C1.C1Preview.C1PageSettings(false,
            System.Drawing.Printing.PaperKind.Letter, false, "1in", "1in", "1in", "1in");
    }


    /// <summary>
    /// The current culture formats the timestamp. Slashes, spaces, colons and backslashes are
    /// removed so the result fits in a file name, but other culture separators such as dots remain.
    /// </summary>
    public string getFileName(string mAlarmNo)
    {
        string mFileName = DateTime.Now.ToString();
        mFileName = mFileName.Replace("/", "");
        mFileName = mFileName.Replace(" ", "");
        mFileName = mFileName.Replace(":", "");
        mFileName = mFileName.Replace("\\", "");

        return (mAlarmNo + "_" + mFileName);

    }

    public string getPDFPath(string mPath1, string mFileName)
    {
        // PDF is saved in the PDFs subfolder of the folder holding mPath1 (full path of a page)
        //
        int mPos = mPath1.LastIndexOf("\\");
        // A path with no backslash makes mPos -1, and Substring then throws
        // ArgumentOutOfRangeException.
        string mPath = mPath1.Substring(0, mPos);
        mPath = mPath + "\\PDFs\\" + mFileName + ".pdf";

        return mPath;

    }

    /// <summary>
    /// Prepares Report, but the form itself is produced by myRegForm from the data access object,
    /// the XML file and the file name. Its return value is passed back unchanged.
    /// </summary>
    public string RegistrationForm(string mAlarmNo, string mLicType, string mPDFPath, string connection, string mXMLFile, string mFileName)
    {

        InitializeComponent();		// Required to instatiate the C1 Report (Do NOT delete)

        try
        {
            myDataAccess dba = new myDataAccess(connection);
            myRegForm mF = new myRegForm(dba, mXMLFile, mFileName);
            
            string mFrm = mF.generateForm(mAlarmNo, mLicType, mPDFPath);

            return mFrm;
        }
        catch (Exception)
        {
            // Any exception is rethrown with its original stack trace.
            throw;
        }
    }
}
