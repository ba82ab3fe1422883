using System;
using C1.C1Report;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class myReports
{
    string xxWorkloadSnapshot2(string dtFrom, string dtThru, string mAgency, myDataAccess data, string connectionString, string mPDFPath)
    {
        return "";
    }


    public string xxWorkloadSnapshot2Old(string dtFrom, string dtThru, string mAgency, myDataAccess data, string connectionString, string mPDFPath)
    {
        return "";
    }


    public string xxWorkloadSnapshotOld(string dtFrom, string dtThru, string mAgency, myDataAccess data, string connectionString, string mPDFPath)
    {
        return "";
    }


    private void ckLimitLocation_CheckedChanged(object sender, EventArgs e)
    {
    }


    private void cbAgency_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

}
