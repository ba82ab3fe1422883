// STAND-IN for the card-payment gateways that the library's clients post to: Authorize.Net (myAuthorizeNet),
// Point and Pay (myPointAndPay) and PayPoint (myPayPoint). One small HTTP server on 127.0.0.1 only, its port
// from the command line (PaymentGateway.exe 18181), answering each protocol as the client classes read it:
//   POST /authorizenet   the x_ form fields       -> pipe-delimited fields: response code|subcode|reason code|reason text|auth code|AVS|transaction id
//   POST /pointandpay    instream=<root><data><struct>...  -> <root><data><struct> with errors, OrderNumber, created, fee, total, status
//   POST /paypoint       a, s, o, pac, pax, pap, pav ...   -> c=, m= and o= lines (c=2 approved)
// It decides from the request: a card number that passes the Luhn check, an expiry month not in the past and an
// amount above zero are approved with a new transaction number; anything else is declined with its reason.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;

public static class PaymentGateway
{
    private static int mLastTransaction = 100000 + (int)(DateTime.Now.Ticks % 100000) * 10;

    public static void Main(string[] args)
    {
        int iPort = args.Length > 0 ? Convert.ToInt32(args[0]) : 18181;
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + iPort + "/");
        listener.Start();
        Console.WriteLine("Payment gateway stand-in listening on http://127.0.0.1:" + iPort + "/");
        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            ThreadPool.QueueUserWorkItem(delegate { Answer(ctx); });
        }
    }

    private static void Answer(HttpListenerContext ctx)
    {
        string mBody;
        using (StreamReader sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
        {
            mBody = sr.ReadToEnd();
        }
        NameValueCollection form = HttpUtility.ParseQueryString(mBody);
        string mPath = ctx.Request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
        string mAnswer;
        if (mPath.Equals("authorizenet")) { mAnswer = AuthorizeNet(form); }
        else if (mPath.Equals("pointandpay")) { mAnswer = PointAndPay(form["instream"]); }
        else if (mPath.Equals("paypoint")) { mAnswer = PayPoint(form); }
        else { ctx.Response.StatusCode = 404; mAnswer = "unknown gateway"; }
        byte[] b = Encoding.UTF8.GetBytes(mAnswer);
        ctx.Response.ContentLength64 = b.Length;
        ctx.Response.OutputStream.Write(b, 0, b.Length);
        ctx.Response.Close();
    }

    // the reason a payment is declined, or "" when it is approved; mCode is Authorize.Net's reason code
    public static string Decline(string mCard, string mExpMonth, string mExpYear, string mAmount, out string mCode)
    {
        // Approval here rests only on the Luhn check, the expiry month and a positive amount; a
        // real gateway also asks the card's issuer, which can decline a card that passes all
        // three.
        mCode = "6";
        if (!Luhn(mCard)) { return "The credit card number is invalid."; }
        int iMonth, iYear;
        mCode = "7";
        if (!int.TryParse(mExpMonth, out iMonth) || !int.TryParse(mExpYear, out iYear) || iMonth < 1 || iMonth > 12)
        {
            return "The credit card expiration date is invalid.";
        }
        if (iYear < 100) { iYear += 2000; }
        mCode = "8";
        if (new DateTime(iYear, iMonth, 1).AddMonths(1) <= DateTime.Today) { return "The credit card has expired."; }
        double dAmount;
        mCode = "5";
        if (!double.TryParse(mAmount, NumberStyles.Float, CultureInfo.InvariantCulture, out dAmount) || dAmount <= 0)
        {
            return "A valid amount is required.";
        }
        mCode = "1";
        return "";
    }

    public static bool Luhn(string mCard)
    {
        string mDigits = (mCard ?? "").Replace(" ", "").Replace("-", "");
        if (mDigits.Length < 12 || mDigits.Length > 19) { return false; }
        int iSum = 0;
        for (int i = 0; i < mDigits.Length; i++)
        {
            char c = mDigits[mDigits.Length - 1 - i];
            if (c < '0' || c > '9') { return false; }
            int d = c - '0';
            if (i % 2 == 1) { d *= 2; if (d > 9) { d -= 9; } }
            iSum += d;
        }
        return iSum % 10 == 0;
    }

    private static string NextTransaction()
    {
        return Interlocked.Increment(ref mLastTransaction).ToString();
    }

    private static string Month(string mMMYY) { return (mMMYY ?? "").Length == 4 ? mMMYY.Substring(0, 2) : ""; }
    private static string Year(string mMMYY) { return (mMMYY ?? "").Length == 4 ? mMMYY.Substring(2, 2) : ""; }

    private static string AuthorizeNet(NameValueCollection f)
    {
        string d = f["x_delim_char"] ?? "|";
        // Any non-empty login and key are accepted here; Authorize.Net rejects a pair that does
        // not match a merchant account.
        if (string.IsNullOrEmpty(f["x_login"]) || string.IsNullOrEmpty(f["x_tran_key"]))
        {
            return string.Join(d, new[] { "3", "2", "13", "The merchant login ID or password is invalid or the account is inactive.", "", "P", "0" });
        }
        string mCode;
        string mReason = Decline(f["x_card_num"], Month(f["x_exp_date"]), Year(f["x_exp_date"]), f["x_amount"], out mCode);
        if (!mReason.Equals(""))
        {
            return string.Join(d, new[] { "3", "1", mCode, mReason, "", "P", "0", f["x_description"] ?? "", f["x_amount"] ?? "" });
        }
        string mTransaction = NextTransaction();
        // The AVS field is always Y and the reply ends after nine fields, whereas Authorize.Net
        // sets AVS from the address it checks and returns many more delimited fields.
        return string.Join(d, new[] { "1", "1", mCode, "This transaction has been approved.", "A" + mTransaction.Substring(mTransaction.Length - 5), "Y",
            mTransaction, f["x_description"] ?? "", f["x_amount"] ?? "" });
    }

    private static string PointAndPay(string mInstream)
    {
        XmlDocument req = new XmlDocument();
        req.LoadXml(mInstream ?? "<root/>");
        XmlNode s = req.SelectSingleNode("/root/data/struct");
        string mAmount = Field(s, "ChargeAmount");
        string mExp = Field(s, "ChargeExpirationMMYY");
        string mCode;
        string mReason = Decline(Field(s, "ChargeAccountNumber"), Month(mExp), Year(mExp), mAmount, out mCode);
        double dAmount;
        double.TryParse(mAmount, NumberStyles.Float, CultureInfo.InvariantCulture, out dAmount);
        bool bApproved = mReason.Equals("");

        XmlDocument doc = new XmlDocument();
        XmlElement root = doc.CreateElement("root");
        XmlElement data = doc.CreateElement("data");
        XmlElement st = doc.CreateElement("struct");
        doc.AppendChild(root);
        root.AppendChild(data);
        data.AppendChild(st);
        Add(doc, st, "errors", mReason);
        Add(doc, st, "OrderNumber", bApproved ? NextTransaction() : "");
        Add(doc, st, "created", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
        Add(doc, st, "fee", "0.00");
        Add(doc, st, "total", (bApproved ? dAmount : 0).ToString("0.00", CultureInfo.InvariantCulture));
        Add(doc, st, "status", bApproved ? "Approved" : "Declined");
        return doc.OuterXml;
    }

    private static string Field(XmlNode parent, string mName)
    {
        XmlNode n = parent == null ? null : parent.SelectSingleNode(mName);
        return n == null ? "" : n.InnerText;
    }

    private static void Add(XmlDocument doc, XmlElement parent, string mName, string mValue)
    {
        XmlElement e = doc.CreateElement(mName);
        e.InnerText = mValue;
        parent.AppendChild(e);
    }

    private static string PayPoint(NameValueCollection f)
    {
        if (string.IsNullOrEmpty(f["a"]) || string.IsNullOrEmpty(f["s"]))
        {
            return "c=3<br>m=Invalid account or password";
        }
        string mCode;
        string mReason = Decline(f["pac"], f["pax"], f["pap"], f["o"], out mCode);
        if (!mReason.Equals(""))
        {
            return "c=3<br>m=" + mReason.TrimEnd('.');
        }
        return "c=2<br>m=Approved<br>o=" + NextTransaction();
    }
}
