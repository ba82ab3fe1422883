/*
 * Tests registration-form output: each test fills a form for permit AR1 or company AC1 into a temp
 * file and checks the label and value lines written there. The constructor seeds the rows, and
 * xUnit builds a new instance for each test, so every test gets its own database from
 * TestDb.Create. Form layouts come from the RegistrationForms.xml schema file. mMissing points
 * into a folder that is never created, so writing there must throw.
 */
using System;
using System.IO;
using Xunit;

public class RegFormTests
{
    private readonly myDataAccess data = TestDb.Create();
    private readonly string mFile = Path.Combine(Path.GetTempPath(), "form-" + Guid.NewGuid().ToString("N") + ".pdf");
    private readonly string mMissing = Path.Combine(Path.GetTempPath(), "no-folder-" + Guid.NewGuid().ToString("N"), "form.pdf");
    private static readonly string mForms = TestDb.SchemaFile("RegistrationForms.xml");

    public RegFormTests()
    {
        TestDb.AddCompany(data, "AC1", "Acme Alarms", "Active");
        // AR1 names AC1 as its monitoring company, and the form's monitored-by name and phone come
        // from that company.
        TestDb.AddPermit(data, "AR1", "Brown", "Cy", "Active", "Residential", "AC1");
        // Only the Responsible Party contact fills the lblRP labels. The key holder added next
        // appears under the numbered contact labels with suffix 1.
        TestDb.AddContact(data, "AR1", "Responsible Party", "Knight", "Carl", "(512) 555-0111");
        TestDb.AddContact(data, "AR1", "Key Holder", "Wright", "Eve", "(512) 555-0122");
    }

    [Fact]
    public void RegistrationFormShowsAccountResponsiblePartyContactAndMonitoringCompany()
    {
        string mPath = new myReports().RegistrationForm("AR1", "AR", mFile, data.connection, mForms, "DefaultARForm");
        Assert.Equal(mFile, mPath);
        string mText = File.ReadAllText(mPath);
        Assert.Contains("Title: Alarm Permit Registration\r\nlblAlarmNo: AR1\r\nlblLastName: Brown\r\nlblFirstName: Cy\r\nlblStrNum: 100\r\nlblFullStreet: N Main St", mText);
        Assert.Contains("lblAA_LocationType: Residential\r\nlblAL_DateExpires: 1/5/2027", mText);
        Assert.Contains("lblRPLastName: Knight\r\nlblRPFirstName: Carl", mText);
        Assert.Contains("lblRPPhone1: (512) 555-0111", mText);
        Assert.Contains("lblContactType1: Key Holder\r\nlblContactLastName1: Wright", mText);
        Assert.Contains("lblContactPhone11: (512) 555-0122", mText);
        Assert.Contains("lblMonitoredByName: Acme Alarms\r\nlblMonitoredByPhone1: (512) 555-0900\r\nlblSoldByName: \r\n", mText);
        Assert.ThrowsAny<Exception>(() => new myReports().RegistrationForm("AR1", "AR", mMissing, data.connection, mForms, "DefaultARForm"));
    }

    [Fact]
    public void CompanyFormIsFilledFromTheCompany()
    {
        myRegForm mForm = new myRegForm(data, mForms, "DefaultACForm");
        Assert.True(mForm.bIsReady);
        // generateForm returns the path it wrote. The company has no responsible-party contact, so
        // its lblRP fields print empty.
        Assert.Equal(mFile, mForm.generateForm("AC1", "AC", mFile));
        string mText = File.ReadAllText(mFile);
        Assert.Contains("lblCompanyName: Acme Alarms\r\nlblStrNum: 9\r\nlblFullStreet: Commerce Dr", mText);
        Assert.Contains("lblAC_CurrentStatus: Active", mText);
        Assert.Contains("lblRPLastName: \r\n", mText);
        Assert.ThrowsAny<Exception>(() => mForm.generateForm("AC1", "AC", mMissing));
    }

    [Fact]
    public void NextPageFallsBackToTheDefaultForms()
    {
        // With an empty form name the form is not ready, but getNextPage still answers from the
        // default form names. After the first AR page it gives DefaultARForm2, and after that page
        // nothing. AC or an unknown page name also gives an empty string.
        myRegForm mForm = new myRegForm(data, mForms, "");
        Assert.False(mForm.bIsReady);
        Assert.Equal("DefaultARForm2", mForm.getNextPage("AR", ""));
        Assert.Equal("", mForm.getNextPage("AR", "DefaultARForm2"));
        Assert.Equal("", mForm.getNextPage("AC", ""));
        Assert.Equal("", mForm.getNextPage("AR", "NoSuchForm"));
    }
}
