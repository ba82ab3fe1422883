/*
 * Sends a credit card payment to a payment service whose address and credentials come from the
 * application settings, and reads back the result. The constructor loads the settings. SendRequest
 * builds an XML request through CreateRequestXML and InsertDataNode, posts it with PostData as one
 * URL-encoded form field, then parses the XML reply through a DataSet into fields. Error,
 * TransactionCode and toString expose the outcome of the most recent SendRequest call, so they
 * only hold meaningful values after that call has returned.
 */
using System;
using System.Net;
using System.Xml;
using System.Data;

    public class myPointAndPay
    {

        /// <summary>
        /// Empty before any request, and empty after a reply whose errors field was blank.
        /// </summary>
        public string Error
        {
            get
            {
                return _Error;
            }
        }
        public string TransactionCode
        {
            get
            {
                return _TransactionCode;
            }
        }
        /// <summary>
        /// Returns the raw reply body exactly as received, without parsing.
        /// </summary>
        public string toString
        {
            get
            {
                return _Results;
            }
        }


        private string _Website = "";
        private string _PartnerCode = "";
        private string _ProductCode = "";
        private string _OfficeCode = "";
        private string _UserName = "";
        private string _Password = "";
        private string _Results = "";

        private string _TransactionCode = "";
        private string _Error = "";
        /// <summary>
        /// Fee and Total start as "0" and are overwritten by every parsed reply.
        /// </summary>
        private string _Fee = "0";
        private string _Total = "0";
        private string _Created = "";
        private string _Status = "";

        /// <summary>
        /// Each of the six settings must exist, because calling ToString on a missing key's null
        /// value throws a NullReferenceException and the object is never constructed.
        /// </summary>
        public myPointAndPay()
        {
            _Website = System.Configuration.ConfigurationManager.AppSettings["PointAndPaySite"].ToString();
            _PartnerCode = System.Configuration.ConfigurationManager.AppSettings["PointAndPayPartnerCode"].ToString();
            _ProductCode = System.Configuration.ConfigurationManager.AppSettings["PointAndPayProductCode"].ToString();
            _OfficeCode = System.Configuration.ConfigurationManager.AppSettings["PointAndPayOfficeCode"].ToString();
            _UserName = System.Configuration.ConfigurationManager.AppSettings["PointAndPayUserName"].ToString();
            _Password = System.Configuration.ConfigurationManager.AppSettings["PointAndPayPassword"].ToString();

        }


        /// <summary>
        /// Returns true only when the reply's errors field is exactly empty. Exceptions from
        /// posting or parsing reach the caller. _Results, _Error and _TransactionCode are replaced
        /// only after PostData succeeds, so a failed post leaves the previous call's values in
        /// place.
        /// </summary>
        public bool SendRequest(string mCC, string mExpireMMYY, string mAmount, string mLastName, string mFirstName, string mAddress, string mCity, string mState, string mZip, string mCVV)
        {
            string _RequestXML = CreateRequestXML(mCC, mExpireMMYY, mAmount, mLastName, mFirstName, mAddress, mCity, mState, mZip, mCVV);
            _Results = PostData(_Website, _RequestXML);

            _Error = "";
            _TransactionCode = "";
            // The reply is turned into bytes so that XmlReader can read it from a stream. ASCII
            // maps any non-ASCII character to '?'.
            byte[] byteArray = System.Text.Encoding.ASCII.GetBytes(_Results); //Results is a field of the myPointAndPay object

            System.IO.MemoryStream strm = new System.IO.MemoryStream(byteArray);

            DataSet dataSet = new DataSet();
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // With DTDs prohibited and no resolver, a reply that contains a DOCTYPE makes ReadXml
            // throw instead of resolving entities.
            readerSettings.DtdProcessing = DtdProcessing.Prohibit;
            readerSettings.XmlResolver = null;
            dataSet.ReadXml(XmlReader.Create(strm, readerSettings));

            // ReadXml turns repeated elements into tables named after the element. The first
            // "struct" row holds the reply values. A reply with no struct element leaves this
            // table null and throws, and a missing column name throws ArgumentException.
            DataRow dRow = dataSet.Tables["struct"].Rows[0];
            string mErrors = dRow["errors"].ToString(); //Returns blank when no errors
            string mTransactionCode = dRow["OrderNumber"].ToString();

            //Additional information that might be useful for reporting
            this._Created = dRow["created"].ToString();
            this._Fee = dRow["fee"].ToString(); //Returns the Credit Card Processing fee
            this._Total = dRow["total"].ToString(); //Returns the Amount + Fee
            this._Status = dRow["status"].ToString();

            //Assign output values
            this._Error = mErrors;
            this._TransactionCode = mTransactionCode;

            //Clear references
            dataSet = null;
            
            // Whitespace-only error text is not equal to "", so it counts as a failure.
            if (this._Error.Equals(""))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds root, then data, then struct. Every field becomes a child element of struct, in
        /// the fixed order below. The string is returned without an XML declaration.
        /// </summary>
        private string CreateRequestXML(string mCC, string mExpireMMYY, string mAmount, string mLastName, string mFirstName, string mAddress, string mCity, string mState, string mZip, string mCVV)
        {
            // Create the top level elements
            XmlDocument doc = new XmlDocument();
            XmlElement rootElem = doc.CreateElement("root");
            XmlElement dataElem = doc.CreateElement("data");
            XmlElement structElem = doc.CreateElement("struct");

            // Create the appropriate structure objects for upload                
            doc.AppendChild(rootElem);
            rootElem.AppendChild(dataElem);
            dataElem.AppendChild(structElem);

            // These values come from the settings and fixed literals and do not depend on the
            // payment.
            InsertDataNode(doc, structElem, "PartnerCD", _PartnerCode);
            InsertDataNode(doc, structElem, "UserName", _UserName);
            InsertDataNode(doc, structElem, "Password", _Password);
            InsertDataNode(doc, structElem, "Action", "PaymentCC");
            InsertDataNode(doc, structElem, "ProductID", _ProductCode);
            InsertDataNode(doc, structElem, "OfficeCD", _OfficeCode);
            InsertDataNode(doc, structElem, "ChannelCD", "2");
            InsertDataNode(doc, structElem, "SVA", "abcd1234");

            //Mandatory
            InsertDataNode(doc, structElem, "ChargeAccountNumber", mCC);
            InsertDataNode(doc, structElem, "ChargeAmount", mAmount);
            InsertDataNode(doc, structElem, "ChargeExpirationMMYY", mExpireMMYY);
            InsertDataNode(doc, structElem, "ChargeCVN", mCVV);

            InsertDataNode(doc, structElem, "SignerFirstName", mFirstName);
            InsertDataNode(doc, structElem, "SignerMiddleName", "");
            InsertDataNode(doc, structElem, "SignerLastName", mLastName);
            InsertDataNode(doc, structElem, "SignerAddressLine1", mAddress);
            InsertDataNode(doc, structElem, "SignerAddressLine2", "");
            InsertDataNode(doc, structElem, "SignerAddressCity", mCity);
            InsertDataNode(doc, structElem, "SignerAddressRegionCode", mState);
            InsertDataNode(doc, structElem, "SignerAddressPostalCode", mZip);
            InsertDataNode(doc, structElem, "SignerAddressCountryCode", "US");
            InsertDataNode(doc, structElem, "SignerDateOfBirth", "");
            InsertDataNode(doc, structElem, "SignerPhoneNumber", "");

            InsertDataNode(doc, structElem, "Notes", "this is a test payment");


            return doc.OuterXml;
        }

        /// <summary>
        /// Setting InnerText escapes characters such as &amp; and &lt;, so a value like "A&amp;B"
        /// is stored as "A&amp;amp;B" and cannot alter the element structure.
        /// </summary>
        private void InsertDataNode(XmlDocument doc, XmlElement parentElem, string nodeName, string nodeValue)
        {

            XmlElement childElem = doc.CreateElement(nodeName);
            childElem.InnerText = nodeValue;
            parentElem.AppendChild(childElem);

        }

        /// <summary>
        /// Sends the XML as the form field "instream" and returns the body of the reply as a
        /// string.
        /// </summary>
        private string PostData(string url, string postData)
        {
            HttpWebRequest request = null;

            // create a request 
            Uri uri = new Uri(url);

            request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";


            // Sets the values for the request expected by point and pay 
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            // UrlEncode produces lowercase hex escapes, so "<root>" is sent as
            // "instream=%3croot%3e".
            byte[] bytes = encoding.GetBytes("instream=" + System.Web.HttpUtility.UrlEncode(postData));
            // ContentLength has to be set before GetRequestStream and has to equal the number of
            // bytes written.
            request.ContentLength = bytes.Length;


            System.IO.Stream stream = request.GetRequestStream();
            stream.Write(bytes, 0, bytes.Length);
            stream.Close();

            string result = string.Empty;


            // Receive the response 
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            // GetResponse already throws a WebException for 4xx and 5xx statuses. This check
            // rejects any other status that is not 200.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                response.Close();
                throw new Exception(String.Format("HTTP status code \"{0}\" returned from server", response.StatusCode));
            }
            // The reply is decoded as UTF-8 here, and SendRequest then re-encodes it as ASCII for
            // parsing.
            System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream(), encoding);
            try { result = reader.ReadToEnd(); }
            finally { reader.Close(); response.Close(); }

            // Return Server result 
            return result;
        }

    }
