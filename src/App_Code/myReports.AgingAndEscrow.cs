/*
 * Builds two PDF reports with the C1 preview library from OLE DB queries against the alarm tables:
 * an aging report of outstanding charges and a list of accounts holding escrow. AgingReport reads
 * outstanding charged actions and day-range bucket definitions from LU2_VALUES. It then folds the
 * actions into one row per agency, licence type and account in a DataTable built by
 * CreateDataTable, and renders those rows sorted by total owed. AccountsWithEscrow streams licence
 * rows and then company rows with positive escrow straight into a report table, running a separate
 * query for each account's outstanding balance. Both methods call InitializeComponent, fill the
 * shared Report between StartDoc and EndDoc, export to the given path and return it. They return
 * an empty string when there is nothing to print, and on any error they close the open reader and
 * rethrow.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using C1.C1Report;
using C1.C1Preview;
using System.Net.Mail;
using System.Collections.Generic;
using System.Drawing;



public partial class myReports
{
    /// <summary>
    /// mAgency is "&lt;ALL&gt;" or one agency code, and dtFrom/dtThru are date strings passed to
    /// db.searchDate; give both dates or neither, because if only one is empty the BETWEEN branch
    /// still runs with it. Returns "" when no action matches, otherwise the path the PDF was
    /// exported to.
    /// </summary>
    public string AgingReport(string mAgency, string dtFrom, string dtThru, string mPDFFile, string mConnection)
    {

        myDataAccess db;
        string mAgency1 = "";
        string Where = "";
        string Where2 = "";
        string Where3 = "";

        OleDbDataReader rd1 = null;
        try
        {
            db = new myDataAccess(mConnection);

            mAgency1 = "";

            // The agency test ignores case here, so "<all>" also drops the filter. The fragment
            // ends in " AND " so it can be placed directly before the remaining predicates, and
            // doubled quotes keep a name like O'Neil inside the SQL string literal.
            if (!mAgency.ToUpper().Equals("<ALL>"))
            {
                mAgency1 = " Agency = '" + mAgency.Replace("'", "''") + "' AND ";
            }

            // With no dates given, any action that has a letter date qualifies. Like the agency
            // fragment, each choice ends in " AND " so that "Charge > 0" closes the chain.
            if (dtFrom.Equals(string.Empty) && dtThru.Equals(string.Empty))
            {
                Where = " (Not DateLetterSent Is Null) AND ";
            }
            else
            {
                Where = " DateLetterSent BETWEEN " + db.searchDate(dtFrom) + " AND " + db.searchDate(dtThru) + " AND ";
            }

            string mSQL = "";

            if ((!Where2.Equals(string.Empty)) || (!Where3.Equals(string.Empty)))
            {
                mSQL = "SELECT ALARM_ACTIONS.Agency, ALARM_ACTIONS.AlarmNo, ALARM_ACTIONS.LicType, ALARM_ACTIONS.DateLetterSent, "
                    + "ALARM_ACTIONS.IncidentDate, (ALARM_ACTIONS.charge - ((ALARM_ACTIONS.payment - ALARM_ACTIONS.refund) + ALARM_ACTIONS.adjudication)) As tOwed "
                    + "FROM ALARM_ACTIONS, ALARM_LICENSES WHERE ALARM_ACTIONS.LicType = 'AR' "
                    + "AND ALARM_ACTIONS.AlarmNo = ALARM_LICENSES.AlarmNo AND "
                    + mAgency1 + Where3 + Where2 + Where
                    + " ALARM_ACTIONS.Charge > 0 "
                    + "AND ALARM_ACTIONS.IsOutstanding <> 0 "
                    + "ORDER By ALARM_ACTIONS.Agency, ALARM_ACTIONS.LicType, ALARM_ACTIONS.AlarmNo, ALARM_ACTIONS.DateLetterSent";
            }
            else
            {
                // tOwed is the open balance per action: charge minus net payments (payment less
                // refund) minus adjudication. For example, charge 100, payment 60, refund 10 and
                // adjudication 20 give 100 - (50 + 20) = 30. The ORDER BY puts all actions of one
                // account next to each other, which the grouping loop below depends on.
                mSQL = "SELECT Agency, AlarmNo, LicType, DateLetterSent, IncidentDate, "
                     + "(charge - ((payment - refund) + adjudication)) As tOwed "
                     + "FROM ALARM_ACTIONS WHERE " + mAgency1 + Where + " Charge > 0 AND IsOutstanding <> 0 "
                     + "ORDER By Agency, LicType, AlarmNo, DateLetterSent";
            }

            // open the database

            rd1 = db.myDataReader(mSQL);

            // No matching actions means no report is built: the reader is closed and the empty
            // string tells the caller that nothing was exported.
            if (!rd1.HasRows)
            {
                rd1.Close();
                return "";
            }

            // Holds one row per account, with running sums in a1..a10 (one column per bucket) and
            // in totals.
            DataTable dt = this.CreateDataTable();

            OleDbDataReader rd2 = null;

            // Only the exact string "<ALL>" reads the bucket ranges stored under the '<Default>'
            // agency; any other value reads the ranges stored for that agency. Rows come in
            // ascending iValue2, the start day of each range.
            if (mAgency.Equals("<ALL>"))
            {
                rd2 = db.myDataReader("SELECT DISTINCT iValue2, iValue3 "
                                                  + "FROM LU2_VALUES WHERE Search1 = 'AutoProcess' AND Search2 = 'Delinquents' "
                                                  + "AND Agency = '<Default>' ORDER By iValue2");


            }
            else
            {
                rd2 = db.myDataReader("SELECT DISTINCT iValue2, iValue3 "
                                                  + "FROM LU2_VALUES WHERE Search1 = 'AutoProcess' AND Search2 = 'Delinquents' "
                                                  + "AND Agency = '" + mAgency.Replace("'", "''") + "' ORDER By iValue2");

            }

            // Slot i describes bucket i as a window counted back from today: dtFrom1 is its newer
            // edge, dtThru1 its older edge, and dtBucket its column heading. The lookup rows plus
            // the leading bucket must fit into these ten slots and into the ten a-columns.
            DateTime[] dtFrom1 = new DateTime[10];
            DateTime[] dtThru1 = new DateTime[10];

            string[] dtBucket = new string[10];
            // Sentinel older edge that marks an open-ended bucket; the test at the assignment loop
            // compares against this exact value.
            DateTime mThruLimit = System.DateTime.Parse("01/01/1900 00:00:01");

            int iBuckets = 0;


            while (rd2.Read())
            {

                int d1 = db.toInt(rd2["iValue2"].ToString());
                int d2 = db.toInt(rd2["iValue3"].ToString());

                // The first lookup row also creates a leading bucket from today back to one day
                // before its start. With a first row of (31, 60), bucket 0 covers today through
                // today-30 and is labelled "0/30".
                if (iBuckets.Equals(0))
                {
                    dtFrom1[iBuckets] = System.DateTime.Today;
                    dtThru1[iBuckets] = System.DateTime.Today.AddDays(-1 * (d1 - 1));
                    dtBucket[iBuckets] = "0/" + System.Convert.ToString(d1 - 1);
                    iBuckets++;
                }

                // Continuing the example, row (31, 60) gives a newer edge of today-31 and an older
                // edge of today-60 with the label "31/60". A later row (91, -1) gives today-91
                // with the sentinel and the label "91+", so three lookup rows yield four buckets.
                dtFrom1[iBuckets] = System.DateTime.Today.AddDays(-1 * (d1));

                // iValue3 of -1 means the range has no upper day limit, so every older letter date
                // falls into it.
                if (rd2["iValue3"].ToString().Equals("-1"))
                {
                    dtThru1[iBuckets] = mThruLimit;
                    dtBucket[iBuckets] = d1.ToString() + "+";
                }
                else
                {
                    dtThru1[iBuckets] = System.DateTime.Today.AddDays(-1 * (d2));
                    dtBucket[iBuckets] = d1.ToString() + "/" + d2.ToString();
                }


                iBuckets++;
            }

            rd2.Close();


            // we start with a sort value that is out of range
            string mLoopValue = "2w#4rt";
            string mTemp;
            string mRowAgency;
            string mRowAlarmNo;
            string mRowLicType;
            string mRowOwed;

            // Each action row either starts a new account row or adds to the current one. The
            // account key is the concatenation of agency, licence type and account number,
            // compared with the key of the previous action.
            while (rd1.Read())
            {
                // lets use this as a bookmark value

                mTemp = rd1["Agency"].ToString() + rd1["LicType"].ToString() + rd1["AlarmNo"].ToString();
                mRowAgency = rd1["Agency"].ToString();
                mRowAlarmNo = rd1["AlarmNo"].ToString();
                mRowLicType = rd1["LicType"].ToString();
                mRowOwed = rd1["tOwed"].ToString();

                // A changed key starts a new DataTable row. The name has apostrophes removed and
                // is cut to its first 20 characters so it fits the 2500-twip name column.
                if (!mLoopValue.Equals(mTemp))
                {

                    string mName = db.getLastFirstName(mRowAlarmNo, mRowLicType);
                    mName = mName.Replace("'", "");
                    if (mName.Length > 20)
                    {
                        mName = mName.Substring(0, 20);
                    }

                    // Remember this account so its following actions add to the row about to be
                    // created rather than create another.
                    mLoopValue = mRowAgency + mRowLicType + mRowAlarmNo;

                    DataRow dtNewRow = dt.NewRow();

                    dtNewRow["id"] = System.Guid.NewGuid().ToString();
                    dtNewRow["Agency"] = mRowAgency;
                    dtNewRow["AlarmNo"] = mRowAlarmNo;
                    dtNewRow["LicType"] = mRowLicType;
                    dtNewRow["Name"] = mName;

                    dtNewRow["a1"] = 0;
                    dtNewRow["a2"] = 0;
                    dtNewRow["a3"] = 0;
                    dtNewRow["a4"] = 0;
                    dtNewRow["a5"] = 0;
                    dtNewRow["a6"] = 0;
                    dtNewRow["a7"] = 0;
                    dtNewRow["a8"] = 0;
                    dtNewRow["a9"] = 0;
                    dtNewRow["a10"] = 0;


                    dtNewRow["totals"] = 0;

                    dt.Rows.Add(dtNewRow);

                }

                DateTime mLetterDate;

                // The letter date is never null here, because both WHERE variants require
                // DateLetterSent to be set; the text is parsed with the current culture.
                mLetterDate = System.DateTime.Parse(rd1["DateLetterSent"].ToString());

                // Every bucket is tested. An action sent 45 days ago passes only the "31/60"
                // window (today-31 >= date >= today-60), so its tOwed goes to a2 and to totals.
                for (int mX = 0; mX < iBuckets; mX++)
                {

                    string mColumn = "a" + System.Convert.ToString(mX + 1);

                    // An open-ended bucket only needs the letter date to be on or before its newer
                    // edge.
                    if (dtThru1[mX].Equals(mThruLimit))
                    {
                        if (mLetterDate <= dtFrom1[mX])
                        {

                            DataRow[] foundRows;
                            // The account row is found again by its three key fields, with quotes
                            // doubled for the DataTable filter syntax. The amounts are added only
                            // when exactly one row matches.
                            foundRows = dt.Select("AlarmNo = '" + mRowAlarmNo.Replace("'", "''") + "' AND Agency = '" + mRowAgency.Replace("'", "''") + "' AND LicType = '" + mRowLicType.Replace("'", "''") + "'");

                            int fRows;

                            fRows = foundRows.Count();

                            if (fRows.Equals(1))
                            {

                                // The bucket column and the row total grow by the same amount, so
                                // totals equals the sum of a1..aN.
                                foundRows[0][mColumn] = System.Convert.ToDouble(foundRows[0][mColumn].ToString()) + System.Convert.ToDouble(mRowOwed);
                                foundRows[0]["totals"] = System.Convert.ToDouble(foundRows[0]["totals"].ToString()) + System.Convert.ToDouble(mRowOwed);
                            }
                        }
                    }
                    else
                    {
                        // A bounded bucket includes both of its edges.
                        if (mLetterDate <= dtFrom1[mX] && mLetterDate >= dtThru1[mX])
                        {

                            DataRow[] foundRows;
                            foundRows = dt.Select("AlarmNo = '" + mRowAlarmNo.Replace("'", "''") + "' AND Agency = '" + mRowAgency.Replace("'", "''") + "' AND LicType = '" + mRowLicType.Replace("'", "''") + "'");


                            if (foundRows.Count().Equals(1))
                            {

                                foundRows[0][mColumn] = System.Convert.ToDouble(foundRows[0][mColumn].ToString()) + System.Convert.ToDouble(mRowOwed);
                                foundRows[0]["totals"] = System.Convert.ToDouble(foundRows[0]["totals"].ToString()) + System.Convert.ToDouble(mRowOwed);
                            }
                        }

                    }
                }


            }

            // The action reader is closed before rendering starts; from here on, the report is
            // built only from dt and the bucket arrays.
            rd1.Close();
            //--------------------------------------------------------------------------------------

            this.InitializeComponent();
            // Visited links are given the same attributes as normal links, so both kinds look the
            // same.
            C1.C1Preview.C1HyperlinkTextAttrs hva = new C1.C1Preview.C1HyperlinkTextAttrs(System.Drawing.Color.Empty, System.Drawing.Color.Empty, false);

            // All fonts use the family in mFontName: 12-point bold for the title, 9-point for
            // table text and headings, 8-point for the footer.
            System.Drawing.Font reportTitleFont = new System.Drawing.Font(mFontName, 12, System.Drawing.FontStyle.Bold);
            System.Drawing.Font tableFlowFont = new System.Drawing.Font(mFontName, 9, System.Drawing.FontStyle.Regular);
            System.Drawing.Font tableHeadFont = new System.Drawing.Font(mFontName, 9, System.Drawing.FontStyle.Bold);
            System.Drawing.Font reportFootFont = new System.Drawing.Font(mFontName, 8, System.Drawing.FontStyle.Regular);


            // configure needed settings
            Report.AllowNonReflowableDocs = true;
            // Everything added to Report from here until EndDoc becomes part of the exported
            // document.
            Report.StartDoc();
            Report.Style.HyperlinkAttrs = hva;
            Report.Style.VisitedHyperlinkAttrs = Report.Style.HyperlinkAttrs;
            // 720 twips is half an inch (1440 twips per inch) on each side.
            Report.PageLayout.PageSettings.RightMargin = new C1.C1Preview.Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.LeftMargin = new C1.C1Preview.Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.TopMargin = new C1.C1Preview.Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.BottomMargin = new C1.C1Preview.Unit(720, UnitTypeEnum.Twip);

            // configure the layout and hyperlink style
            Report.PageLayout.PageHeader = new C1.C1Preview.RenderText("Aging Report", C1.C1Preview.AlignHorzEnum.Center);
            Report.PageLayout.PageHeader.Style.Font = reportTitleFont;

            // The footer shows the time the report was built on the left and the page number on
            // the right.
            Report.PageLayout.PageFooter = new C1.C1Preview.RenderText(System.DateTime.Now.ToString(), C1.C1Preview.AlignHorzEnum.Left);
            Report.PageLayout.PageFooter.Children.Add(new C1.C1Preview.RenderText("[PageNo]", C1.C1Preview.AlignHorzEnum.Right));
            Report.PageLayout.PageFooter.Style.Font = reportFootFont;

            //start creating rows needed info

            // set table style so that all cells use the same font and other formatting is similar
            RenderTable mt1 = new RenderTable(Report);
            RenderTable mt2 = new RenderTable(Report);


            mt1.Style.Font = tableFlowFont;

            // set the header font
            mt1.Cols[0].Style.Font = tableHeadFont;

            // Twip widths: 1500 is just over an inch, and 5000 leaves room for a long agency name.
            mt1.Cols[0].Width = new C1.C1Preview.Unit(1500, UnitTypeEnum.Twip);
            mt1.Cols[1].Width = new C1.C1Preview.Unit(5000, UnitTypeEnum.Twip);
            mt1.Cols[2].Width = new C1.C1Preview.Unit(2000, UnitTypeEnum.Twip);
            mt1.Cols[3].Width = new C1.C1Preview.Unit(2000, UnitTypeEnum.Twip);

            mt1.Cells[0, 0].Text = "Agency";
            // The first row shows the agency's full name as returned by db.getAgencyFullName for
            // the value passed in, including "<ALL>".
            mt1.Cells[0, 1].Text = db.getAgencyFullName(mAgency);

            // The From and Thru rows appear only when a start date was given.
            if (!dtFrom.Equals(string.Empty))
            {
                mt1.Cells[1, 0].Text = "From:";
                mt1.Cells[1, 1].Text = dtFrom;
                mt1.Cells[2, 0].Text = "Thru:";
                mt1.Cells[2, 1].Text = dtThru;
            }


            Report.Body.Children.Add(mt1);

            // add an empty line

            RenderText ro = new RenderText("\r\n");
            // An empty text line separates the header block from the aging table.
            Report.Body.Children.Add(ro);

            // next table          

            mt2.Cols[0].Width = new C1.C1Preview.Unit(1500, UnitTypeEnum.Twip);
            // Column 0 holds the account number and column 1 the name; the bucket columns start at
            // index 2.
            mt2.Cols[1].Width = new C1.C1Preview.Unit(2500, UnitTypeEnum.Twip);
            mt2.Cols[0].Style.TextAlignHorz = AlignHorzEnum.Left;
            mt2.Cols[1].Style.TextAlignHorz = AlignHorzEnum.Left;

            int jj = 0;
            // Each bucket gets a right-aligned 1500-twip column. With four buckets these are
            // columns 2 to 5.
            for (jj = 0; jj < iBuckets; jj++)
            {

                mt2.Cols[jj + 2].Width = new C1.C1Preview.Unit(1500, UnitTypeEnum.Twip);
                mt2.Cols[jj + 2].Style.TextAlignHorz = AlignHorzEnum.Right;

            }

            // After the loop, jj equals iBuckets, so this column is the one after the last bucket
            // and holds the row total (column 6 in the example).
            mt2.Cols[jj + 2].Width = new C1.C1Preview.Unit(1500, UnitTypeEnum.Twip);
            mt2.Cols[jj + 2].Style.TextAlignHorz = AlignHorzEnum.Right;

            // The inserted row 0 is marked as a page header, so the column headings repeat at the
            // top of every page the table spans.
            mt2.Rows.Insert(0, 1);
            mt2.RowGroups[0, 1].PageHeader = true;

            // config header

            //// line 1
            mt2.Rows[0].Style.Font = tableHeadFont;

            mt2.Cells[0, 0].RenderObject = new C1.C1Preview.RenderText("Account\r\nNumber");
            mt2.Cells[0, 1].RenderObject = new C1.C1Preview.RenderText("Account Name");

            for (jj = 0; jj < iBuckets; jj++)
            {
                // The headings are the range labels built from the lookup rows, such as "0/30",
                // "31/60" and "91+".
                mt2.Cells[0, jj + 2].Text = dtBucket[jj].ToString();
            }

            mt2.Cells[0, jj + 2].Text = "Total";

            mt2.Rows[0].Style.BackColor = Color.LightGray;

            // at seconds we start line
            int mDataValueRows = 2;

            // Entries 0 to iBuckets-1 collect the column sums per bucket, and entry iBuckets
            // collects the sum of the row totals.
            double[] mTotal = new double[iBuckets + 1];

            for (int kk = 0; kk < iBuckets; kk++)
            {
                mTotal[kk] = 0;
            }

            dt.DefaultView.Sort = "[totals] DESC";

            // Accounts are printed largest total owed first.
            foreach (DataRow foundData in dt.Select("", "[totals] DESC"))
            {
                mRowAlarmNo = foundData["AlarmNo"].ToString();
                mRowLicType = foundData["LicType"].ToString();

                mt2.Cells[mDataValueRows, 0].Text = mRowAlarmNo;
                mt2.Cells[mDataValueRows, 1].Text = foundData["Name"].ToString();

                for (jj = 0; jj < iBuckets; jj++)
                {
                    mTemp = "a" + System.Convert.ToString(jj + 1);
                    // Each bucket cell is formatted with db.currency, and its value is added to
                    // that bucket's column sum.
                    mt2.Cells[mDataValueRows, jj + 2].Text = db.currency(foundData[mTemp].ToString());
                    mTotal[jj] += System.Convert.ToDouble(foundData[mTemp].ToString());
                }
                // Here jj again equals iBuckets, so the account total goes into the last mTotal
                // entry and the Total column.
                mTotal[jj] += System.Convert.ToDouble(foundData["totals"].ToString());
                mt2.Cells[mDataValueRows, jj + 2].Text = db.currency(foundData["totals"].ToString());

                mDataValueRows = mDataValueRows + 1;

            }

            // The totals row follows the last account row directly.
            RenderText mText4 = new RenderText("Totals");

            mt2.Cells[mDataValueRows, 0].RenderObject = mText4;
            // The loop runs to iBuckets inclusive so that the Total column also receives its sum.
            for (jj = 0; jj <= iBuckets; jj++)
            {
                mt2.Cells[mDataValueRows, jj + 2].Text = db.currency(mTotal[jj].ToString());
            }

            mt2.Rows[mDataValueRows].Style.Font = tableHeadFont;

            // insert the summary table
            Report.Body.Children.Add(mt2);

            // finish the doc and save it
            Report.EndDoc();
            // The document is generated with a forced refresh and then written to mPDFFile.
            Report.Generate(C1.C1Preview.RefreshModeEnum.ForceRefresh);
            Report.Export(mPDFFile);

            // A non-empty return value tells the caller that a file was written at this path.
            return mPDFFile;

        }
        catch (Exception)
        {
            // The action reader is closed on any failure, and the bare throw passes the original
            // exception on with its stack trace.
            if (rd1 != null) { rd1.Close(); }
            throw;
        }
    }

    /// <summary>
    /// Builds the empty work table for AgingReport. Its column names must match the ones
    /// AgingReport writes and reads: string keys, a name, ten Double bucket columns a1..a10 and a
    /// Double totals column.
    /// </summary>
    private DataTable CreateDataTable()
    {

        DataTable dt = new DataTable();

        //Define column 1
        DataColumn col = new DataColumn();
        // The types are resolved from their full names, so they are System.String and
        // System.Double.
        col.DataType = Type.GetType("System.String");
        col.ColumnName = "id";
        dt.Columns.Add(col);

        col = new DataColumn();
        col.DataType = Type.GetType("System.String");
        col.ColumnName = "Agency";
        dt.Columns.Add(col);

        col = new DataColumn();
        col.DataType = Type.GetType("System.String");
        col.ColumnName = "AlarmNo";
        dt.Columns.Add(col);

        col = new DataColumn();
        col.DataType = Type.GetType("System.String");
        col.ColumnName = "LicType";
        dt.Columns.Add(col);

        col = new DataColumn();
        col.DataType = Type.GetType("System.String");
        col.ColumnName = "Name";
        dt.Columns.Add(col);

        // Ten bucket columns, a1 to a10, hold the sums; bucket index i is stored in column "a" +
        // (i + 1).
        col = new DataColumn();
        col.DataType = Type.GetType("System.Double");
        col.ColumnName = "a1";
        dt.Columns.Add(col);

        col = new DataColumn();
        col.DataType = Type.GetType("System.Double");
        col.ColumnName = "a2";
        dt.Columns.Add(col);

        col = new DataColumn();
        col.DataType = Type.GetType("System.Double");
        col.ColumnName = "a3";
        dt.Columns.Add(col);

        col = new DataColumn();
        col.DataType = Type.GetType("System.Double");
        col.ColumnName = "a4";
        dt.Columns.Add(col);

        col = new DataColumn();
        col.DataType = Type.GetType("System.Double");
        col.ColumnName = "a5";
        dt.Columns.Add(col);

        col = new DataColumn();
        col.DataType = Type.GetType("System.Double");
        col.ColumnName = "a6";
        dt.Columns.Add(col);

        col = new DataColumn();
        col.DataType = Type.GetType("System.Double");
        col.ColumnName = "a7";
        dt.Columns.Add(col);

        col = new DataColumn();
        col.DataType = Type.GetType("System.Double");
        col.ColumnName = "a8";
        dt.Columns.Add(col);

        col = new DataColumn();
        col.DataType = Type.GetType("System.Double");
        col.ColumnName = "a9";
        dt.Columns.Add(col);

        col = new DataColumn();
        col.DataType = Type.GetType("System.Double");
        col.ColumnName = "a10";
        dt.Columns.Add(col);


        // totals is the sum of all bucket columns for the row and is the sort key for the report.
        col = new DataColumn();
        col.DataType = Type.GetType("System.Double");
        col.ColumnName = "totals";
        dt.Columns.Add(col);

        return dt;

    }

    /// <summary>
    /// Lists alarm licences (shown as AR) and alarm companies (shown as AC) whose Escrow is above
    /// zero, optionally for one agency, ordered by account number. Each section gets its own totals
    /// row, followed by grand totals across both. Returns "" when neither table has such an
    /// account.
    /// </summary>
    public string AccountsWithEscrow(string mAgency1, string mPDFFile, string mConnection)
    {

        myDataAccess db = new myDataAccess(mConnection);
        string mSort = "";
        string mSort2 = "";
        string mWhere = "";

        // Both queries use the same ordering, and the clause text itself is printed as the
        // "Order:" line of the header.
        mSort = " ORDER By AlarmNo";
        mSort2 = mSort;

        if (!mAgency1.Equals("<ALL>"))
        {
            // Unlike AgingReport, this agency test is case-sensitive. The fragment ends in " AND "
            // so the escrow condition can follow it.
            mWhere = " Agency = '" + mAgency1.Replace("'", "''") + "' AND ";
        }

        OleDbDataReader rd1 = null;
        try
        {
            // let's get the alarm license stuff

            string mSQL = "SELECT AlarmNo, LastName, FirstName, Escrow, StrNum, FullStreet, Suite, City, State, Zip, Phone1, Phone2 "
                        + "FROM ALARM_LICENSES WHERE " + mWhere + " Escrow > 0 " + mSort;


            string mSQL2 = "SELECT AlarmNo, CompanyName, Escrow, StrNum, FullStreet, Suite, City, State, Zip, Phone1, Phone2 "
                         + "FROM ALARM_COMPANIES WHERE " + mWhere + " Escrow > 0 " + mSort2;

            // The company table is only counted at first; its rows are read after the licence
            // section has been printed.
            string mCountSQL2 = "SELECT COUNT(*) FROM ALARM_COMPANIES WHERE " + mWhere + " Escrow > 0";

            // open the database

            rd1 = db.myDataReader(mSQL);

            // No report is produced only when there are no licence rows and the company count is
            // zero.
            if (!rd1.HasRows && System.Convert.ToInt32(db.getOneField(mCountSQL2, true)) == 0)
            {
                rd1.Close();
                return "";
            }

            //--------------------------------------------------------------------------------------

            this.InitializeComponent();
            C1.C1Preview.C1HyperlinkTextAttrs hva = new C1.C1Preview.C1HyperlinkTextAttrs(System.Drawing.Color.Empty, System.Drawing.Color.Empty, false);

            System.Drawing.Font reportTitleFont = new System.Drawing.Font(mFontName, 12, System.Drawing.FontStyle.Bold);
            System.Drawing.Font tableFlowFont = new System.Drawing.Font(mFontName, 9, System.Drawing.FontStyle.Regular);
            System.Drawing.Font tableHeadFont = new System.Drawing.Font(mFontName, 9, System.Drawing.FontStyle.Bold);
            System.Drawing.Font reportFootFont = new System.Drawing.Font(mFontName, 8, System.Drawing.FontStyle.Regular);


            // configure needed settings
            Report.AllowNonReflowableDocs = true;
            Report.StartDoc();
            Report.Style.HyperlinkAttrs = hva;
            Report.Style.VisitedHyperlinkAttrs = Report.Style.HyperlinkAttrs;
            Report.PageLayout.PageSettings.RightMargin = new C1.C1Preview.Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.LeftMargin = new C1.C1Preview.Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.TopMargin = new C1.C1Preview.Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.BottomMargin = new C1.C1Preview.Unit(720, UnitTypeEnum.Twip);

            // configure the layout and hyperlink style
            Report.PageLayout.PageHeader = new C1.C1Preview.RenderText("List Accounts With Escrow", C1.C1Preview.AlignHorzEnum.Center);
            Report.PageLayout.PageHeader.Style.Font = reportTitleFont;

            Report.PageLayout.PageFooter = new C1.C1Preview.RenderText(System.DateTime.Now.ToString(), C1.C1Preview.AlignHorzEnum.Left);
            Report.PageLayout.PageFooter.Children.Add(new C1.C1Preview.RenderText("[PageNo]", C1.C1Preview.AlignHorzEnum.Right));
            Report.PageLayout.PageFooter.Style.Font = reportFootFont;


            // set table style so that all cells use the same font and other formatting is similar
            RenderTable mt1 = new RenderTable(Report);
            RenderTable mt2 = new RenderTable(Report);


            mt1.Style.Font = tableFlowFont;

            // set the header font
            mt1.Cols[0].Style.Font = tableHeadFont;




            mt1.Cols[0].Width = new C1.C1Preview.Unit(1500, UnitTypeEnum.Twip);
            mt1.Cols[1].Width = new C1.C1Preview.Unit(5000, UnitTypeEnum.Twip);
            mt1.Cols[2].Width = new C1.C1Preview.Unit(2000, UnitTypeEnum.Twip);
            mt1.Cols[3].Width = new C1.C1Preview.Unit(2000, UnitTypeEnum.Twip);

            mt1.Cells[0, 0].Text = "Agency:";
            mt1.Cells[0, 1].Text = db.getAgencyFullName(mAgency1);

            mt1.Cells[1, 0].Text = "Order:";
            // This prints the trimmed ORDER BY clause, "ORDER By AlarmNo".
            mt1.Cells[1, 1].Text = mSort.Trim();


            // add the table into the report
            Report.Body.Children.Add(mt1);

            // add an empty line

            RenderText ro = new RenderText("\r\n");
            Report.Body.Children.Add(ro);

            // next table          

            mt2.Cols[0].Width = new C1.C1Preview.Unit(1500, UnitTypeEnum.Twip);
            // The four columns take 10500 twips in total: account, name, escrow and outstanding.
            mt2.Cols[1].Width = new C1.C1Preview.Unit(6000, UnitTypeEnum.Twip);
            mt2.Cols[2].Width = new C1.C1Preview.Unit(1500, UnitTypeEnum.Twip);
            mt2.Cols[3].Width = new C1.C1Preview.Unit(1500, UnitTypeEnum.Twip);

            mt2.Cols[0].Style.TextAlignHorz = AlignHorzEnum.Left;
            mt2.Cols[1].Style.TextAlignHorz = AlignHorzEnum.Left;

            mt2.Cols[2].Style.TextAlignHorz = AlignHorzEnum.Right;
            mt2.Cols[3].Style.TextAlignHorz = AlignHorzEnum.Right;

            // lets insert a line to repeat the headers

            mt2.Rows.Insert(0, 1);
            // Row 0 repeats as the heading row on every page.
            mt2.RowGroups[0, 1].PageHeader = true;

            // config header

            //// line 1
            mt2.Rows[0].Style.Font = tableHeadFont;

            mt2.Cells[0, 0].RenderObject = new C1.C1Preview.RenderText("Account");
            mt2.Cells[0, 1].RenderObject = new C1.C1Preview.RenderText("Account Name");
            mt2.Cells[0, 2].RenderObject = new C1.C1Preview.RenderText("Escrow Amount");
            mt2.Cells[0, 3].RenderObject = new C1.C1Preview.RenderText("Outstanding");

            mt2.Rows[0].Style.BackColor = Color.LightGray;

            // Data rows start directly under the heading row at index 1.
            int mDataValueRows = 1;

            Report.Body.Children.Add(mt2);

            // iCount, alarmEscrow and dOwed are per-section sums and are reset before the company
            // section; iGrandCount, alarmTotalEscrow and dGrandOwed span both sections for the
            // grand totals.
            int iCount = 0;
            int iGrandCount = 0;
            double alarmEscrow = 0;
            double alarmTotalEscrow = 0;
            double dOwed = 0;
            double dGrandOwed = 0;

            bool RowDisp = true;

            string mName;
            string mAlarmNo;
            string mOwed;

            C1.C1Preview.RenderText mText;
            C1.C1Preview.C1LinkTarget mR2;

            C1.C1Preview.RenderText mText2;
            C1.C1Preview.C1LinkTarget mR3;

            // The licence section and its totals row appear only when at least one licence has
            // escrow.
            if (rd1.HasRows)
            {

                while (rd1.Read())
                {

                    mAlarmNo = rd1["AlarmNo"].ToString();
                    // get the outstanding

                    mOwed = db.getOneField("SELECT SUM(Charge - ((payment - refund) + adjudication)) As tOwed FROM ALARM_ACTIONS WHERE Charge > 0 AND isOutstanding <> 0 AND LicType = 'AR' AND AlarmNo = '" + mAlarmNo.Replace("'", "''") + "'", true);

                    RowDisp = true;

                    if (RowDisp)
                    {

                        // The account number is a user-defined hyperlink. Its UserData holds the
                        // "AR" type and the account number separated by "~".
                        mText = new C1.C1Preview.RenderText(rd1["AlarmNo"].ToString());
                        mR2 = new C1.C1Preview.C1LinkTargetUser();
                        mText.Hyperlink = new C1.C1Preview.C1Hyperlink(mR2);
                        mText.Hyperlink.UserData = "AR~" + rd1["AlarmNo"].ToString();
                        mt2.Cells[mDataValueRows, 0].RenderObject = mText;

                        // The name is printed as "Last, First", or as the last name alone when the
                        // first name is empty.
                        if (rd1["FirstName"].ToString().Equals(string.Empty))
                        {
                            mName = rd1["LastName"].ToString();
                        }
                        else
                        {
                            mName = rd1["LastName"].ToString() + ", " + rd1["FirstName"].ToString();
                        }

                        mt2.Cells[mDataValueRows, 1].Text = mName;



                        // The escrow amount links as well, with UserData "EscrowList~AR~" followed
                        // by the account number.
                        mText2 = new C1.C1Preview.RenderText(db.currency(rd1["Escrow"].ToString()));
                        mR3 = new C1.C1Preview.C1LinkTargetUser();
                        mText2.Hyperlink = new C1.C1Preview.C1Hyperlink(mR3);
                        mText2.Hyperlink.UserData = "EscrowList~AR~" + rd1["AlarmNo"].ToString() + "~";
                        mt2.Cells[mDataValueRows, 2].RenderObject = mText2;



                        mt2.Cells[mDataValueRows, 3].Text = db.currency(mOwed);

                        // The outstanding balance from the per-account SUM query is added to both
                        // the section sum and the grand sum.
                        dOwed = dOwed + System.Convert.ToDouble(mOwed);
                        dGrandOwed = dGrandOwed + System.Convert.ToDouble(mOwed);

                        alarmEscrow = alarmEscrow + System.Convert.ToDouble(rd1["Escrow"].ToString());
                        alarmTotalEscrow = alarmTotalEscrow + System.Convert.ToDouble(rd1["Escrow"].ToString());

                        iCount = iCount + 1;

                        iGrandCount = iGrandCount + 1;

                        mDataValueRows = mDataValueRows + 1;

                    }

                }

                // Totals row for licences: the number of accounts, the escrow sum and the
                // outstanding sum.
                mt2.Cells[mDataValueRows, 0].Text = "Totals";
                mt2.Cells[mDataValueRows, 1].Text = iCount.ToString();
                mt2.Cells[mDataValueRows, 2].Text = db.currency(alarmEscrow.ToString());
                mt2.Cells[mDataValueRows, 3].Text = db.currency(dOwed.ToString());

                mt2.Rows[mDataValueRows].Style.Font = tableHeadFont;

                mDataValueRows = mDataValueRows + 1;

            }

            rd1.Close();

            //---------------
            //next ACCOUNT SESSION 

            rd1 = db.myDataReader(mSQL2);

            // The company section is printed only when companies with escrow exist.
            if (rd1.HasRows)
            {

                // Restart the section sums; the grand sums keep the licence values.
                alarmEscrow = 0;
                iCount = 0;
                dOwed = 0;

                // A blank spacer row, then a gray heading row whose cell spans all four columns.
                mt2.Cells[mDataValueRows, 1].Text = " ";
                mDataValueRows = mDataValueRows + 1;

                mt2.Cells[mDataValueRows, 0].Text = "Alarm Company Escrow";
                mt2.Cells[mDataValueRows, 0].SpanCols = 4;
                mt2.Cells[mDataValueRows, 0].Style.Font = tableHeadFont;
                mt2.Cells[mDataValueRows, 0].Style.TextAlignHorz = AlignHorzEnum.Center;

                mt2.Rows[mDataValueRows].Style.BackColor = Color.LightGray;
                mDataValueRows = mDataValueRows + 1;

                while (rd1.Read())
                {

                    mAlarmNo = rd1["AlarmNo"].ToString();
                    // get the outstanding

                    mOwed = db.getOneField("SELECT SUM(Charge - ((payment - refund) + adjudication)) As tOwed FROM ALARM_ACTIONS WHERE Charge > 0 AND isOutstanding <> 0 AND LicType = 'AC' AND AlarmNo = '" + mAlarmNo.Replace("'", "''") + "'", true);

                    RowDisp = true;

                    if (RowDisp)
                    {

                        // Company links use "AC" in place of "AR", and the balance query above
                        // also filters on LicType 'AC'.
                        mText = new C1.C1Preview.RenderText(rd1["AlarmNo"].ToString());
                        mR2 = new C1.C1Preview.C1LinkTargetUser();
                        mText.Hyperlink = new C1.C1Preview.C1Hyperlink(mR2);
                        mText.Hyperlink.UserData = "AC~" + rd1["AlarmNo"].ToString();
                        mt2.Cells[mDataValueRows, 0].RenderObject = mText;



                        // Companies show the company name in place of a person's name.
                        mName = rd1["CompanyName"].ToString();

                        mt2.Cells[mDataValueRows, 1].Text = mName;


                        mText2 = new C1.C1Preview.RenderText(db.currency(rd1["Escrow"].ToString()));
                        mR3 = new C1.C1Preview.C1LinkTargetUser();
                        mText2.Hyperlink = new C1.C1Preview.C1Hyperlink(mR3);
                        mText2.Hyperlink.UserData = "EscrowList~AC~" + rd1["AlarmNo"].ToString();
                        mt2.Cells[mDataValueRows, 2].RenderObject = mText2;

                        mt2.Cells[mDataValueRows, 3].Text = db.currency(mOwed);

                        dOwed = dOwed + System.Convert.ToDouble(mOwed);
                        dGrandOwed = dGrandOwed + System.Convert.ToDouble(mOwed);

                        alarmEscrow = alarmEscrow + System.Convert.ToDouble(rd1["Escrow"].ToString());
                        alarmTotalEscrow = alarmTotalEscrow + System.Convert.ToDouble(rd1["Escrow"].ToString());

                        iCount = iCount + 1;

                        iGrandCount = iGrandCount + 1;

                        mDataValueRows = mDataValueRows + 1;

                    }

                }

            // The company totals row is inside the HasRows block, so it is printed only when
            // company rows exist.
            mt2.Cells[mDataValueRows, 0].Text = "Totals";
            mt2.Cells[mDataValueRows, 1].Text = iCount.ToString();
            mt2.Cells[mDataValueRows, 2].Text = db.currency(alarmEscrow.ToString());
            mt2.Cells[mDataValueRows, 3].Text = db.currency(dOwed.ToString());

            mt2.Rows[mDataValueRows].Style.Font = tableHeadFont;

            mDataValueRows = mDataValueRows + 1;
            }

            // A blank row separates the sections from the grand totals.
            mt2.Cells[mDataValueRows, 0].Text = " ";

            mDataValueRows = mDataValueRows + 1;

            rd1.Close();

            // grand totals of both sections
            mt2.Cells[mDataValueRows, 0].Text = "Grand Totals";
            // The grand totals cover licences and companies together.
            mt2.Cells[mDataValueRows, 1].Text = iGrandCount.ToString();
            mt2.Cells[mDataValueRows, 2].Text = db.currency(alarmTotalEscrow.ToString());
            mt2.Cells[mDataValueRows, 3].Text = db.currency(dGrandOwed.ToString());

            mt2.Rows[mDataValueRows].Style.Font = tableHeadFont;

            // finish the doc and save it
            Report.EndDoc();
            // The document is generated with a forced refresh and exported to mPDFFile, whose path
            // is returned.
            Report.Generate(C1.C1Preview.RefreshModeEnum.ForceRefresh);
            Report.Export(mPDFFile);

            return mPDFFile;

        }
        catch (Exception)
        {
            // Whichever reader is open at the time of the failure is closed before the exception
            // is rethrown unchanged.
            if (rd1 != null) { rd1.Close(); }
            throw;
        }
    }



}
