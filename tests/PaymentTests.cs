/*
 * Runs the three card-gateway clients, myAuthorizeNet, myPointAndPay and myPayPoint, against a
 * local gateway process that one GatewayFixture starts for the whole class. Each test takes its
 * own client from the fixture, so no two tests read the same Error or TransactionCode. Approvals
 * return true with a numeric TransactionCode, and declines return false with the gateway's message
 * in Error. myPayPoint also uses the database, so the fixture adds two permits and the tests read
 * ALARM_ACTIONS.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using Xunit;

// Starts the payment-gateway stand-in on the port that the settings name, and stops it after the tests.
// It also makes every client before the first request: on Mono, once System.Web's HttpUtility has run in the
// test's AppDomain (myPointAndPay and myPayPoint call it), ConfigurationManager no longer reads the test's settings.
public sealed class GatewayFixture : IDisposable
{
    private readonly Process mGateway;
    public readonly myDataAccess Data = TestDb.Create();
    public readonly myAuthorizeNet AuthorizeNet1 = new myAuthorizeNet(), AuthorizeNet2 = new myAuthorizeNet();
    public readonly myPointAndPay PointAndPay1 = new myPointAndPay(), PointAndPay2 = new myPointAndPay();
    public readonly myPayPoint PayPoint1, PayPoint2;

    public GatewayFixture()
    {
        // A field initializer can't read the instance field Data, so these two clients are made in
        // the constructor.
        PayPoint1 = new myPayPoint(Data.connection);
        PayPoint2 = new myPayPoint(Data.connection);
        TestDb.AddPermit(Data, "AR1", "Brown", "Cy", "Active", "", "");
        TestDb.AddPermit(Data, "AR2", "Gray", "Di", "Active", "", "");
        string mExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PaymentGateway.exe");
        // The port is taken from the URL in the PayPointSite setting and passed to the gateway on
        // its command line.
        int iPort = new Uri(ConfigurationManager.AppSettings["PayPointSite"]).Port;
        // Runs the gateway under mono with its path quoted, and redirects its output so the
        // fixture can read it.
        ProcessStartInfo p = new ProcessStartInfo("mono", "\"" + mExe + "\" " + iPort);
        p.UseShellExecute = false;
        p.RedirectStandardOutput = true;
        mGateway = Process.Start(p);
        // Blocks until the gateway writes its first line of output, so no test starts before that.
        mGateway.StandardOutput.ReadLine();
    }

    public void Dispose()
    {
        if (!mGateway.HasExited) { mGateway.Kill(); }
        mGateway.WaitForExit();
    }
}

public class PaymentTests : IClassFixture<GatewayFixture>
{
    private readonly GatewayFixture f;

    public PaymentTests(GatewayFixture fixture)
    {
        f = fixture;
    }

    private const string GoodCard = "4111111111111111";
    private const string BadCard = "4111111111111112";
    /// <summary>
    /// Two-digit years on either side of the current one, used for expiry dates; a year ending in
    /// 30 gives 31 and 29.
    /// </summary>
    private static readonly string NextYear = (DateTime.Today.Year % 100 + 1).ToString("00");
    private static readonly string LastYear = (DateTime.Today.Year % 100 - 1).ToString("00");

    [Fact]
    public void AuthorizeNetApprovesAGoodCard()
    {
        myAuthorizeNet mGate = f.AuthorizeNet1;
        // The expiry is the month and the two-digit year run together, and Error is passed as the
        // failure message.
        Assert.True(mGate.SendRequest(GoodCard, "12" + NextYear, "75.00", "Brown", "Cy", "100 N Main St", "Austin", "TX", "78701", "12,13", "AR1", "123"), mGate.Error);
        Assert.Matches("^[0-9]+$", mGate.TransactionCode);
        Assert.Contains("ResponseCode = 1 TransactionCode = " + mGate.TransactionCode, mGate.toString);
    }

    [Fact]
    public void AuthorizeNetDeclinesABadNumberAndAnExpiredCard()
    {
        myAuthorizeNet mGate = f.AuthorizeNet2;
        Assert.False(mGate.SendRequest(BadCard, "12" + NextYear, "75.00", "Brown", "Cy", "", "", "", "", "12", "AR1", "123"));
        // Error holds the reason code followed by its text, toString adds the response code, and
        // the transaction code stays empty.
        Assert.Equal("6 The credit card number is invalid.", mGate.Error);
        Assert.Equal("ResponseCode = 3 ResponseReason = 6 - The credit card number is invalid.", mGate.toString);
        Assert.Equal("", mGate.TransactionCode);
        Assert.False(mGate.SendRequest(GoodCard, "01" + LastYear, "75.00", "Brown", "Cy", "", "", "", "", "12", "AR1", "123"));
        Assert.Equal("8 The credit card has expired.", mGate.Error);
    }

    [Fact]
    public void PointAndPayApprovesAGoodCard()
    {
        myPointAndPay mGate = f.PointAndPay1;
        Assert.True(mGate.SendRequest(GoodCard, "12" + NextYear, "50.00", "Brown", "Cy", "100 N Main St", "Austin", "TX", "78701", "123"), mGate.Error);
        Assert.Matches("^[0-9]+$", mGate.TransactionCode);
        Assert.Equal("", mGate.Error);
    }

    [Fact]
    public void PointAndPayDeclinesAnExpiredCardAndNoAmount()
    {
        myPointAndPay mGate = f.PointAndPay2;
        Assert.False(mGate.SendRequest(GoodCard, "01" + LastYear, "50.00", "Brown", "Cy", "", "", "", "", "123"));
        Assert.Equal("The credit card has expired.", mGate.Error);
        Assert.Equal("", mGate.TransactionCode);
        // An amount of 0 is rejected with its own message.
        Assert.False(mGate.SendRequest(GoodCard, "12" + NextYear, "0", "Brown", "Cy", "", "", "", "", "123"));
        Assert.Equal("A valid amount is required.", mGate.Error);
    }

    [Fact]
    public void PayPointApprovesAGoodCardThreeTimesInARow()
    {
        myPayPoint mGate = f.PayPoint1;
        for (int i = 0; i < 3; i++)
        {
            // PayPoint takes the expiry month and year as separate arguments, followed by the
            // account, the invoice list and the amount again.
            Assert.True(mGate.SendRequest(GoodCard, "12", NextYear, "25.00", "Brown", "Cy", "100 N Main St", "Austin", "TX", "78701", "123", "AR1", "12", "25.00"), mGate.Error);
            Assert.Matches("^[0-9]+$", mGate.TransactionCode);
        }
        // Approved payments leave no action rows on the account.
        Assert.Equal("0", f.Data.getOneField("SELECT COUNT(*) FROM ALARM_ACTIONS WHERE AlarmNo = 'AR1'", true));
    }

    [Fact]
    public void PayPointDeclineIsRecordedOnTheAccount()
    {
        myPayPoint mGate = f.PayPoint2;
        Assert.False(mGate.SendRequest(BadCard, "12", NextYear, "25.00", "Gray", "Di", "", "", "", "", "123", "AR2", "12,13", "25.00"));
        Assert.Equal("Error = the credit card number is invalid", mGate.Error);
        string[] aRow = f.Data.getXXFields("SELECT AlarmNo, LetterType, Charge, ItemizedStatement FROM ALARM_ACTIONS WHERE AlarmNo = 'AR2'", 4);
        // The decline is written as an Online Payment Error action with charge 0, and its
        // statement names the invoices and the error.
        Assert.Equal(new[] { "AR2", "Online Payment Error", "0" }, new[] { aRow[0], aRow[1], aRow[2] });
        Assert.StartsWith("Online payment error occurred attempting to pay invoice(s) 12,13\r\nError: the credit card number is invalid.", aRow[3]);
    }
}
