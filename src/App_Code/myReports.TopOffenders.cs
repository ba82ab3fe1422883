using C1.C1Preview;
using System;
using System.Data.OleDb;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

public partial class myReports
{
    public string topOffenders(string mAgency1, string dtFrom, string dtThru, string mPDFFile, string mConnection, string mMinimum, string mSearchType, string mACLimit, string mLocationType, bool bDetails)
    {
        try
        {
            string ADD1 = "";
            string ADD2 = "";
            string AGENCY1 = "";
            string AGENCY2 = "";
            string SQL = "";
            string COUNTED = " AND ALARM_ACTIONS.IgnoreAlarm = 0 ";
            string RESPONSIBLEPARTY = " AND ALARM_ACTIONS.IgnoreAlarm = 0 ";
            mLocationType = mLocationType.Trim();
            string FROMDATE = (dtFrom ?? "").Replace("'", "''");
            string THRUDATE = (dtThru ?? "").Replace("'", "''");
            string MINIMUM = System.Convert.ToInt32(mMinimum).ToString();
            if (!mLocationType.Equals("ALL") && !mLocationType.Equals(""))
            {
                ADD1 = " AND ALARM_LICENSES.LocationType = '" + mLocationType.Replace("'", "''") + "' ";
            }
            if (!mAgency1.Equals("<ALL>"))
            {
                AGENCY1 = " AND ALARM_LICENSES.Agency = '" + mAgency1.Replace("'", "''") + "' ";
                AGENCY2 = " AND ALARM_ACTIONS.Agency = '" + mAgency1.Replace("'", "''") + "' ";
            }
            if (mACLimit.Equals(""))
            {
                SQL = "SELECT ALARM_ACTIONS.AlarmNo, ALARM_ACTIONS.LicType, ALARM_LICENSES.Agency, Count(ALARM_ACTIONS.CaseNo) As tCnt, SUM(ALARM_ACTIONS.charge) as TCharged, SUM(Charge - ((Payment - Refund) + Adjudication)) As tOwed FROM ALARM_ACTIONS, ALARM_LICENSES WHERE ALARM_ACTIONS.AlarmNo = ALARM_LICENSES.AlarmNo " + AGENCY1 + ADD1 + ADD2 + COUNTED + " AND ALARM_ACTIONS.incidentDate BETWEEN '" + FROMDATE + "' AND '" + THRUDATE + "' GROUP by ALARM_ACTIONS.alarmNo, ALARM_ACTIONS.LicType, ALARM_LICENSES.Agency HAVING Count(ALARM_ACTIONS.CaseNo) >= " + MINIMUM + " ORDER BY Count(ALARM_ACTIONS.CaseNo) DESC";
            }
            else
            {
                SQL = "SELECT ALARM_ACTIONS.AlarmNo, ALARM_ACTIONS.LicType, ALARM_LICENSES.Agency, Count(ALARM_ACTIONS.CaseNo) As tCnt, SUM(ALARM_ACTIONS.charge) as TCharged, SUM(Charge - ((Payment - Refund) + Adjudication)) As tOwed FROM ALARM_ACTIONS, ALARM_LICENSES WHERE ALARM_ACTIONS.AlarmNo = ALARM_LICENSES.AlarmNo " + AGENCY1 + ADD1 + ADD2 + COUNTED + " AND " + mACLimit + " AND ALARM_ACTIONS.incidentDate BETWEEN '" + FROMDATE + "' AND '" + THRUDATE + "' GROUP by ALARM_ACTIONS.alarmNo, ALARM_ACTIONS.LicType, ALARM_LICENSES.Agency HAVING Count(ALARM_ACTIONS.CaseNo) >= " + MINIMUM + " ORDER BY Count(ALARM_ACTIONS.CaseNo) DESC";
            }
            myDataAccess conn = new myDataAccess(mConnection);
            OleDbDataReader rdr = conn.myDataReader(SQL);
            if (!rdr.HasRows)
            {
                rdr.Close();
                return "";
            }
            InitializeComponent();
            C1HyperlinkTextAttrs attrs = new C1HyperlinkTextAttrs(Color.Empty, Color.Empty, false);
            fontHdr = new Font(mFontName, 12, FontStyle.Bold);
            fontBody = new Font(mFontName, 9, FontStyle.Regular);
            fontBodyBold = new Font(mFontName, 9, FontStyle.Bold);
            fontFooter = new Font(mFontName, 8, FontStyle.Regular);
            Report.AllowNonReflowableDocs = true;
            Report.StartDoc();
            Report.Style.HyperlinkAttrs = attrs;
            Report.Style.VisitedHyperlinkAttrs = Report.Style.HyperlinkAttrs;
            Report.PageLayout.PageSettings.RightMargin = new Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.LeftMargin = new Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.TopMargin = new Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageSettings.BottomMargin = new Unit(720, UnitTypeEnum.Twip);
            Report.PageLayout.PageHeader = new RenderText("Top Offenders", AlignHorzEnum.Center);
            Report.PageLayout.PageHeader.Style.Font = fontHdr;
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
            rtTop.Cells[0, 0].Text = "From:";
            rtTop.Cells[0, 1].Text = dtFrom;
            rtTop.Cells[1, 0].Text = "Thru:";
            rtTop.Cells[1, 1].Text = dtThru;
            rtTop.Cells[2, 0].Text = "Agency";
            rtTop.Cells[2, 1].Text = conn.getAgencyFullName(mAgency1);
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
            rtBdy.Rows.Insert(0, 1);
            rtBdy.RowGroups[0, 1].PageHeader = true;
            rtBdy.Rows[0].Style.Font = fontBodyBold;
            rtBdy.Cells[0, 0].RenderObject = new RenderText("Account\n\rNumber");
            rtBdy.Cells[0, 1].RenderObject = new RenderText("Account Name");
            rtBdy.Cells[0, 2].RenderObject = new RenderText("Alarm\n\rCount");
            rtBdy.Cells[0, 3].RenderObject = new RenderText("Amount\n\rCharged");
            rtBdy.Cells[0, 4].RenderObject = new RenderText("Total\n\rOwed");
            rtBdy.Rows[0].Style.BackColor = Color.LightGray;
            int roww = 1;
            string cLicNo = "";
            int ii = 0;
            int jj = 0;
            double dTAmt = 0;
            double dTOwed = 0;
            while (rdr.Read())
            {
                ii++;
                jj += System.Convert.ToInt32(rdr["tCnt"].ToString());
                dTAmt += System.Convert.ToDouble(rdr["tCharged"].ToString());
                dTOwed += System.Convert.ToDouble(rdr["tOwed"].ToString());
                string cAddress = "";
                string cPhones = "";
                string LABEL = rdr["AlarmNo"].ToString();
                OleDbDataReader r1 = conn.myDataReader("SELECT LastName, FirstName, StrNum, FullStreet, Suite, City, State, Zip, PhoneCaptions, Phone1, Phone2 FROM ALARM_LICENSES WHERE AlarmNo = '" + LABEL.Replace("'", "''") + "'");
                if (r1.Read())
                {
                    if (r1["FirstName"].ToString().Equals(string.Empty))
                    {
                        cLicNo = r1["LastName"].ToString();
                    }
                    else
                    {
                        cLicNo = r1["LastName"].ToString() + ", " + r1["FirstName"].ToString();
                    }
                    if (bDetails)
                    {
                        cAddress = r1["StrNum"].ToString() + " " + r1["FullStreet"].ToString() + (r1["Suite"].ToString().Equals("") ? "" : " #" + r1["Suite"].ToString());
                        cAddress = cAddress + "\r\n" + r1["City"].ToString() + ", " + r1["State"].ToString() + " " + r1["Zip"].ToString();
                        string pc = r1["PhoneCaptions"].ToString().Trim() ;
                        if (pc.Length <= 5) { pc += "Ph Ph Ph"; }
                        cPhones = pc.Substring(0, 3) + ": " + r1["Phone1"].ToString().Trim();
                        cPhones = cPhones + "\r\n" + pc.Substring(3, 3) + ": " + r1["Phone2"].ToString().Trim();
                    }
                }
                else
                {
                    cLicNo = "";
                }
                r1.Close();
                r1 = null;
                cLicNo = cLicNo.Trim();
                RenderText rtt1 = new RenderText(rdr["AlarmNo"].ToString());
                C1LinkTarget t1 = new C1LinkTargetUser();
                rtt1.Hyperlink = new C1Hyperlink(t1);
                rtt1.Hyperlink.UserData = "AR~" + rdr["AlarmNo"].ToString();
                rtBdy.Cells[roww, 0].RenderObject = rtt1;
                rtBdy.Cells[roww, 1].Text = cLicNo;
                rtBdy.Cells[roww, 2].Text = rdr["tCnt"].ToString();
                rtBdy.Cells[roww, 3].Text = conn.currency(rdr["tCharged"].ToString());
                rtBdy.Cells[roww, 4].Text = conn.currency(rdr["tOwed"].ToString());
                roww++;
                if (bDetails)
                {
                    rtBdy.Cells[roww, 1].Text = cAddress;
                    rtBdy.Cells[roww, 3].Text = cPhones;
                    rtBdy.Cells[roww, 3].SpanCols = 2;
                    rtBdy.Cells[roww, 3].Style.TextAlignHorz = AlignHorzEnum.Left ;
                    roww++;
                }
                if (bDetails)
                {
                    string cRPName = "";
                    string cRPPhones = "";
                    r1 = conn.myDataReader("SELECT LastName, FirstName, StrNum, FullStreet, Suite, City, State, Zip, PhoneCaptions, Phone1, Phone2 FROM ALARM_RELATED_NAMES WHERE PersonType = 'Responsible Party' AND LicType = 'AR' AND AlarmNo = '" + LABEL.Replace("'", "''") + "'");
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
                        string pc = r1["PhoneCaptions"].ToString() ;
                        if (pc.Length < 6) { pc += "Ph Ph Ph "; }
                        cRPPhones = pc.Substring(0, 3) + ": " + r1["Phone1"].ToString().Trim();
                        cRPPhones = cRPPhones + "\r\n" + pc.Substring(3, 3) + ": " + r1["Phone2"].ToString().Trim();
                    }
                    r1.Close();
                    rtBdy.Cells[roww, 0].Text = "    RP";
                    rtBdy.Cells[roww, 1].Text = cRPName;
                    rtBdy.Cells[roww, 3].Text = cRPPhones;
                    rtBdy.Cells[roww, 3].SpanCols = 2;
                    rtBdy.Cells[roww, 3].Style.TextAlignHorz = AlignHorzEnum.Left;
                    roww++;
                }
                if (bDetails)
                {
                    r1 = conn.myDataReader("SELECT CaseNo, IncidentDate, IgnoreAlarm, AlarmCount FROM ALARM_ACTIONS WHERE AlarmNo = '" + LABEL.Replace("'", "''") + "' AND incidentDate BETWEEN " + conn.searchDate(dtFrom) + " AND " + conn.searchDate(dtThru) + AGENCY2 + RESPONSIBLEPARTY + " ORDER by IncidentDate");
                    if (r1.HasRows)
                    {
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
                        int kk = 1;
                        while (r1.Read())
                        {
                            string caseNo = r1["CaseNo"].ToString();
                            string incidentDate = conn.shortDate(r1["IncidentDate"].ToString());
                            string CATEGORY = conn.getOneField("SELECT IncidentTime FROM ALARM_RESPONSES WHERE CaseNo = '" + caseNo.Replace("'", "''") + "'", false);
                            string CALLTYPE = conn.getOneField("SELECT IncidentType FROM ALARM_RESPONSES WHERE CaseNo = '" + caseNo.Replace("'", "''") + "'", false);
                            string isIgnored = r1["IgnoreAlarm"].ToString().Equals("0") ? "Counted" : "Ignored";
                            string alarmCount = r1["AlarmCount"].ToString();
                            rTable1.Cells[kk, 0].Text = caseNo;
                            rTable1.Cells[kk, 1].Text = incidentDate + (CATEGORY.Equals("") ? "" : "@" + CATEGORY);
                            rTable1.Cells[kk, 2].Text = (CALLTYPE.Length > 6) ? CALLTYPE.Substring(0, 6) : CALLTYPE;
                            rTable1.Cells[kk, 3].Text = isIgnored;
                            rTable1.Cells[kk, 4].Text = alarmCount;
                            rTable1.Cells[kk, 5].Text = kk.ToString();
                            kk++;
                        }
                        rtBdy.Cells[roww, 1].RenderObject = rTable1;
                        rtBdy.Cells[roww, 1].SpanCols = 4;
                        rtBdy.Cells[roww, 1].Style.TextAlignHorz = AlignHorzEnum.Left;
                        roww++;
                    }
                    r1.Close();
                }
                if (bDetails)
                {
                    rtBdy.Cells[roww, 0].Text = " ";
                    roww++;
                }
            }
            rdr.Close();
            rdr = null;
            rtBdy.Cells[roww, 0].Text = "Totals";
            rtBdy.Cells[roww, 1].Text = ii.ToString();
            rtBdy.Cells[roww, 2].Text = jj.ToString();
            rtBdy.Cells[roww, 3].Text = dTAmt.ToString("C");
            rtBdy.Cells[roww, 4].Text = dTOwed.ToString("C");
            rtBdy.Rows[roww].Style.Font = fontBodyBold;
            Report.Body.Children.Add(rtBdy);
            Report.EndDoc();
            Report.Generate();
            Report.Generate();
            Report.Export(mPDFFile);
            return mPDFFile;
        }
        catch (Exception)
        {
            throw;
        }
    }
}
