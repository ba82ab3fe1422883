/*
 * Posts a credit card charge to a payment gateway and exposes the outcome through read-only
 * properties. The constructor reads the gateway URL, login, key and transaction type from
 * AppSettings once. SendRequest builds the form fields, posts them, and splits the pipe-delimited
 * reply. A successful call sets TransactionCode and toString, while a declined or failed call sets
 * Error and returns false, so callers read those properties after each call.
 */
using Microsoft.VisualBasic;
using System;
using System.Configuration;
using System.Windows;
using System.Xml;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Collections;
using System.IO;
using System.Net;

public class myAuthorizeNet
{

	private string _Website = "";
	private string _API_LOGIN_ID = "";
	private string _TRANSACTION_KEY = "";
	private string _AUTH_CAPTURE="";

	private string _UserName = "";
	private string _Password = "";

	private string _Results="";
	private string _TransactionCode="";
	private string _Error = "";

	private string _Fee = "0";
	private string _Total = "0";
	private string _Created = "";
	private string _Status = "";

	public myAuthorizeNet()
	{
		// Each of these settings must exist, because ToString on a missing AppSettings key (null)
		// throws and the object cannot be built.
		_Website = System.Configuration.ConfigurationManager.AppSettings["AuthorizeNet_Site"].ToString();
		_API_LOGIN_ID = System.Configuration.ConfigurationManager.AppSettings["AuthorizeNet_API_LOGIN_ID"].ToString();
		_TRANSACTION_KEY = System.Configuration.ConfigurationManager.AppSettings["AuthorizeNet_TRANSACTION_KEY"].ToString();
		_AUTH_CAPTURE = System.Configuration.ConfigurationManager.AppSettings["AuthorizeNet_AUTH_CAPTURE"].ToString();
	}

	public bool SendRequest(
		string mCC,
		string mExpireMMYY,
		string mAmount,
		string mLastName,
		string mFirstName,
		string mAddress,
		string mCity,
		string mState,
		string mZip,
		string mInvoices,
		string mAlarmNo,
		string mCVV
		)
	{
		try
		{
			#region "Process AIM HTTP POST"
			string post_url = _Website;
			Hashtable param = new Hashtable();
			param.Add("x_login", _API_LOGIN_ID);
			param.Add("x_tran_key", _TRANSACTION_KEY);
			param.Add("x_delim_data", "TRUE");
			// The reply is split on this same character below, so the two must change together.
			param.Add("x_delim_char", '|');
			param.Add("x_relay_response", "FALSE");
			param.Add("x_type", _AUTH_CAPTURE);
			param.Add("x_method", "CC");
			param.Add("x_card_num", mCC);
			param.Add("x_exp_date", mExpireMMYY);
			// The CVV field is sent only when Use_CVV_Code equals TRUE, ignoring case; that
			// setting must exist, or the call ends in the catch block.
			if ( System.Configuration.ConfigurationManager.AppSettings["Use_CVV_Code"].ToString().ToUpper().Equals("TRUE") )
			{
				param.Add("x_card_code", mCVV);
			}
			param.Add("x_amount", mAmount);
			// Alarm numbers are capped at 20 characters, so a 25-character value sends only its
			// first 20.
			if ( mAlarmNo.Length > 20 )
			{
				mAlarmNo = mAlarmNo.Substring(0 , 20);
			}
			param.Add("x_cust_id", mAlarmNo);
			if ( mInvoices.Length > 255 )
			{
				mInvoices = mInvoices.Substring(0 , 254);
			}
			param.Add("x_description", mInvoices);
			param.Add("x_first_name", mFirstName);
			param.Add("x_last_name", mLastName);
			param.Add("x_address", mAddress);
			param.Add("x_city", mCity);
			param.Add("x_state", mState);
			param.Add("x_zip", mZip);
			string postbackString = "";
			// A Hashtable has no fixed enumeration order, which form encoding does not depend on;
			// each value is URL-escaped, and the trailing & is trimmed afterwards.
			foreach(DictionaryEntry item in param)
			{
				postbackString += item.Key + "=" + Uri.EscapeDataString(Convert.ToString(item.Value)) + "&";
			}
			postbackString = postbackString.TrimEnd('&');
			HttpWebRequest myHttpWebRequest = (HttpWebRequest)WebRequest.Create(post_url);
			myHttpWebRequest.Method = "POST";
			// Escaping keeps the body ASCII, so its character count equals the byte count the
			// request declares.
			myHttpWebRequest.ContentLength = postbackString.Length;
			myHttpWebRequest.ContentType = "application/x-www-form-urlencoded";
			StreamWriter stOut = null;
			stOut = new StreamWriter(myHttpWebRequest.GetRequestStream());
			stOut.Write(postbackString);
			stOut.Close();
			HttpWebResponse webResponse = (HttpWebResponse)myHttpWebRequest.GetResponse();
			StreamReader sr = new StreamReader(webResponse.GetResponseStream());
			string postResponse;
			using(sr)
			{
				postResponse = sr.ReadToEnd();
				sr.Close();
			}
			string[] results = postResponse.Split('|');

			// Only a first field of "1" counts as success. Zero-based positions 4 and 6 are read
			// as the authorization and transaction codes, so a shorter reply throws and is caught
			// below.
			if (results[0].ToString().Trim().Equals("1"))
			{
				_TransactionCode = results[6].ToString();
				_Results = "ResponseCode = " + results[0] + " TransactionCode = " + _TransactionCode + " AuthorizationCode = " + results[4];
				return true;
			}
			else
			{
				// Any other response code is reported from positions 2 and 3 as the reason.
				_TransactionCode = "";
				_Error = results[2].ToString() + " " + results[3].ToString();
				_Results = "ResponseCode = " + results[0] + " ResponseReason = " + results[2] + " - " + results[3];
				return false;
			}
			#endregion
		}
		catch ( Exception Err )
		{
			// Network, configuration and parsing failures all end here, and _Results keeps
			// whatever the previous call left.
			_TransactionCode = "";
			_Error = Err.Message.ToString();
			return false;
		}
	}

	private string CreateRequestXML(
		string mCC,
		string mExpireMMYY,
		string mAmount,
		string mLastName,
		string mFirstName,
		string mAddress,
		string mCity,
		string mState,
		string mZip
		)
	{
		return "";
	}

	private void InsertDataNode(XmlDocument doc, XmlElement parentElem,
								string nodeName, string nodeValue)
	{
	}

	private string PostData(string url, string postData)
	{
		return "";
	}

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

	public string toString
	{
		get
		{
			return _Results;
		}
	}
}
