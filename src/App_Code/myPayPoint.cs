/*
 * Posts one card payment as a URL-encoded form to the address in the PayPointSite app setting,
 * then reads the reply as lines of key=value text. The constructor reads the site, account and
 * password settings and keeps the connection string. SendRequest builds and sends the body, then
 * uses getRow to find the c=, m= and o= lines. A failed payment is logged as an "Online Payment
 * Error" action record against the alarm number (on the exception path only when an alarm number
 * is given) and leaves its message in Error. A success leaves the o= value in TransactionCode.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net;
using System.IO;
using System.Text;
using System.Data.OleDb;

	public class myPayPoint
	{
		private myDataAccess data;
		public string Error
		{
			get {return _Error ;}
		}
		
		public string TransactionCode
		{
			get {return _TransactionCode ;}
		}
		
		public string toString
		{
			get {return _Results ;}
		}
		
		/// <summary>
		/// Each setting is read with ToString(), so a missing key throws NullReferenceException
		/// here, before any payment is attempted.
		/// </summary>
		public myPayPoint(string mConnection)
		{
			_Website = System.Configuration.ConfigurationManager.AppSettings["PayPointSite"].ToString();
			_Account = System.Configuration.ConfigurationManager.AppSettings["PayPointAccount"].ToString();
			_Password = System.Configuration.ConfigurationManager.AppSettings["PayPointPassword"].ToString();
			_Connection = mConnection;
			data = new myDataAccess(mConnection);
		}
		
		private string _Website = "";
		private string _Account = "";
		private string _Password = "";
		private string _Connection = "";
		
		
		private string _Results = "";
		private string _TransactionCode = "";
		private string _Error = "";
		private string _Fee = "0";
		private string _Total = "0";
		private string _Created = "";
		private string _Status = "";
		
		/// <summary>
		/// Returns true only when the reply has a c= line that equals "c=2" exactly. On false,
		/// Error holds the reason for the caller to show.
		/// </summary>
		public bool SendRequest(string mCC
			,string mExpireMM
			,string mExpireYY
			,string mAmount
			,string mLastName
			,string mFirstName
			,string mAddress
			,string mCity
			,string mState
			,string mZip
			,string mCVV
			,string mAlarmNo
			,string mInvoices
            ,string dAmount
			)
		{
			
			try
			{
				string mRequest;
			
				mRequest = "";
			
				// Pairs are joined with &. Caller values go through UrlEncode so an & or = inside
				// them cannot split a pair.
				mRequest += "a=" + _Account;
				mRequest += "&s=" + _Password;
				mRequest += "&o=" + System.Web.HttpUtility.UrlEncode(mAmount); 

				mRequest += "&pac=" + System.Web.HttpUtility.UrlEncode(mCC); 
				mRequest += "&pax=" + System.Web.HttpUtility.UrlEncode(mExpireMM);
				mRequest += "&pap=" + System.Web.HttpUtility.UrlEncode(mExpireYY);
				mRequest += "&pav=" + System.Web.HttpUtility.UrlEncode(mCVV);
				
				mRequest += "&paba=" + System.Web.HttpUtility.UrlEncode(mLastName);
				mRequest += "&pabn=" + System.Web.HttpUtility.UrlEncode(mFirstName);
				mRequest += "&pabs=" + System.Web.HttpUtility.UrlEncode(mAddress);
				mRequest += "&pabc=" + System.Web.HttpUtility.UrlEncode(mCity);
				mRequest += "&pabst=" + System.Web.HttpUtility.UrlEncode(mState);
				mRequest += "&pabz=" + System.Web.HttpUtility.UrlEncode(mZip);
				mRequest += "&pp=2";
				// The alarm number and the invoice list are joined with ~. For example, alarm 123
				// with invoices "45,46" gives 123~45,46 before encoding. The same text is sent as
				// both i and f.
				mRequest += "&i=" + System.Web.HttpUtility.UrlEncode(mAlarmNo + "~" + mInvoices);
				mRequest += "&m=r";
				mRequest += "&p=1";
			    mRequest += "&f=" + System.Web.HttpUtility.UrlEncode(mAlarmNo + "~" + mInvoices);
				
				
				// After UrlEncode the caller values are ASCII, and ContentLength is taken from
				// this byte array so it matches what is written. HttpWebRequest needs
				// ContentLength set before GetRequestStream is called.
				ASCIIEncoding encoding = new ASCIIEncoding();
				byte[] postBytes = encoding.GetBytes(mRequest);

				HttpWebRequest myRequest = (HttpWebRequest)WebRequest.Create(_Website);
				myRequest.Method = "POST";
				myRequest.ContentType = "application/x-www-form-urlencoded";
				myRequest.ContentLength = postBytes.Length;
				Stream newStream = myRequest.GetRequestStream();
				newStream.Write(postBytes, 0, postBytes.Length);
				newStream.Close();

				// GetResponse throws WebException on an error status, which ends in the catch
				// block below rather than in the empty-reply check.
				HttpWebResponse myResponse = (HttpWebResponse)myRequest.GetResponse();
				Stream responseStream = myResponse.GetResponseStream();
				StreamReader responseReader = new StreamReader(responseStream);
				string response = responseReader.ReadToEnd();
				responseReader.Close();

				if(response.Equals(""))
				{
					data.addActionRecord("<Default>",mAlarmNo,"AR","Online Payment Error","0","0","0","0",false,"","",0,0,0,"","",0,"","Online payment error occurred attempting to pay invoice(s) " + mInvoices + "\r\nError: No response from server."
						,"","",0,0,0);
					_Error = "No response from server. Unable to continue";
					return false;
				}
			
				// Lowercasing and turning <br> into newlines lets HTML-broken and plain-line
				// replies split the same way. The message and transaction code therefore come back
				// lowercased.
				string rfmt=response.ToLower().Replace("<br>","\n");
				string[] resp=rfmt.Split("\n".ToCharArray());
			
			
				int x;
				// getRow takes the first line that contains the text anywhere, not only at its
				// start.
				x=getRow(resp,"c=");
				if(x.Equals(-1))
				{
					data.addActionRecord("<Default>",mAlarmNo,"AR","Online Payment Error","0","0","0","0",false,"","",0,0,0,"","",0,"","Online payment error occurred attempting to pay invoice(s) " + mInvoices + "\r\nError: Invalid response from server.\r\nResponse: " + rfmt
						,"","",0,0,0);
					_Error = "Invalid response from server. Unable to continue at this time";
					return false;
				}
			
				// This is an exact compare, so a c= line with any other value or trailing
				// characters counts as a decline.
				if(!resp[x].Equals("c=2"))
				{
					string msg;
					
					msg = "";
					x=getRow(resp,"m=");
					if(x>-1)
					{
						msg = resp[x];
						// Replace removes every "m=" in the line, leaving the server's message
						// text.
						msg = msg.Replace("m=","");
						_Error = "Error = " + msg ;
					}
					else
					{
						_Error = "Error = Undefined error. Unable to continue" ;
						msg = "Undefined error returned from server";
					}
					
					
					
					data.addActionRecord("<Default>",mAlarmNo,"AR","Online Payment Error","0","0","0","0",false,"","",0,0,0,"","",0,"","Online payment error occurred attempting to pay invoice(s) " + mInvoices + "\r\nError: " + msg + ".\r\nResponse: " + rfmt
						,"","",0,0,0);
					return false;
				}
			
				
				// Placeholder kept when a successful reply has no o= line.
				_TransactionCode = "Unk TransID";
				x=getRow(resp,"o=");
				if(x>-1)
				{
					_TransactionCode = resp[x].Replace("o=","");
				
				}
            
			
				return true;
			

			}
			catch(Exception x)
			{
				// The inner try keeps a logging failure from hiding the original exception, whose
				// message becomes Error.
				try
				{
					if(!mAlarmNo.Equals(""))
					{
						myDataAccess oData;
						oData = new myDataAccess(_Connection);
						oData.addActionRecord("<Default>",mAlarmNo,"AR","Online Payment Error","0","0","0","0",false,"","",0,0,0,"","",0,"","Online payment error occurred attempting to pay through Link2Gov on invoice(s) " + mInvoices + "\r\nError: " + x.Message
							,"","",0,0,0);
					}
				}
				catch
				{
				}
				_Error = x.Message;
			}
			return false;
		}
		
		/// <summary>
		/// Linear scan returning the index of the first element containing mFind, or -1 when none
		/// does or the array is empty.
		/// </summary>
		protected int getRow(string[] r,string mFind)
		{
			for(int x=0;x<r.Length;x++)
			{
				if(r[x].IndexOf(mFind)>-1)
				{
					return x;
				}
			}
			return -1;
		}
	}
