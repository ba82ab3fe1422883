/*
 * Fills a C1WebReport report from the alarm tables and exports it as a PDF. The constructor loads
 * a named report from the XML file and sets bIsReady only if that load succeeds. getNextPage loads
 * another report into the same _wr object and returns its NextPageName field, so whatever was
 * loaded last is what generateForm fills. generateForm clears the lbl and xlbl fields. It then
 * fills fields from the license or company row, the responsible party, the other related names
 * and, for AR, four linked companies. Finally it renders and exports to the given path. Each field
 * write sits in its own try, so a report without that field just skips it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;


	public class myRegForm
	{
		/// <summary>
		/// Load errors are swallowed; callers must check bIsReady, which stays false when the
		/// report or its object could not be created.
		/// </summary>
		public myRegForm(myDataAccess d,string mXMLPath,string mFileName)
		{
            data = d;
            _xmlPath = mXMLPath;
			try
			{
                _wr = new C1.Web.C1WebReport.C1WebReport();
                _wr.Report.Load(mXMLPath, mFileName);
                bIsReady = true;
			}
			catch(Exception)
			{
			}
		}
			 
		public bool bIsReady;
		private myDataAccess data;
		private C1.Web.C1WebReport.C1WebReport _wr;
		private string _xmlPath;

		/// <summary>
		/// Doubles each single quote so the value fits inside a '...' SQL literal, for example
		/// O'Neil becomes O''Neil. Null is returned unchanged.
		/// </summary>
		private static string sqlText(string v)
		{
			return v == null ? v : v.Replace("'", "''");
		}

        /// <summary>
        /// An empty form name picks DefaultARForm for AR and DefaultACForm for any other type. Both
        /// arguments must be non-null because Equals is called on them.
        /// </summary>
        public string getNextPage(string mLicType, string mFormName)
        {
			if(mLicType.Equals("AR"))
			{
				if(mFormName.Equals(""))
				{
					mFormName = "DefaultARForm";
				}
			}
			else
			{
				if(mFormName.Equals(""))
				{
					mFormName = "DefaultACForm";
				}
			}
			
			string r = "";
			try
			{
				// This replaces the report held in _wr, so a later generateForm call renders this
				// form. A missing report or field makes the result "".
				_wr.Report.Load(_xmlPath, mFormName);
				r = _wr.Report.Fields["NextPageName"].Text;
            }
			catch
			{
					
			}
			
			if(r == null)
			{
				r = "";
			}
		
           return r;
        }
		
		public string generateForm(string mAlarmNo,string mLicType,string mPDFFile)
		{
            // Declared outside the try so the catch block can close whichever reader is open when
            // an error occurs.
            OleDbDataReader dr = null;
            try
            {
				string mMonitoredBy;
				string mSoldBy;
				string mInstalledBy;
				string mServicedBy;
				
                mMonitoredBy = "";
                mSoldBy = "";
                mInstalledBy = "";
                mServicedBy = "";

                // AR reads ALARM_LICENSES and every other type reads ALARM_COMPANIES. This row
                // feeds the lblAA fields and the fixed-name fields below.
                if (mLicType.Equals("AR"))
				{
					dr = data.myDataReader("SELECT * FROM ALARM_LICENSES WHERE AlarmNo = '" + sqlText(mAlarmNo) + "'");
				}
				else
				{
					dr = data.myDataReader("SELECT * FROM ALARM_COMPANIES WHERE AlarmNo = '" + sqlText(mAlarmNo) + "'");
				}
			
                // Blank out all labels
                for (int x=0;x<_wr.Report.Fields.Count;x++)
                {
                    string fName = _wr.Report.Fields[x].Name;
                    // Clearing first means a reused report carries no text from an earlier call.
                    // xlbl fields are only cleared here: no case or fixed name below starts with
                    // xlbl, so they stay blank.
                    if (fName.StartsWith("lbl") || fName.StartsWith("xlbl")) // note: need uses xlbl in case name of PDF field was changed.
                    {
						try
						{
                        	_wr.Report.Fields[x].Text = "";
						}
						catch
						{
						}
						
                    }
                }


                // With no matching row the whole fill block is skipped. The owner-company ids stay
                // "", and the later queries still run.
                if (dr.Read())
				{
					//alarm
					for(int x=0;x<_wr.Report.Fields.Count;x++)
					{
						bool bIsField;
						string myValue;
						string fName;
						string[] xLabel;
                        
						bIsField = false;
						myValue = "";
						fName = _wr.Report.Fields[x].Name.ToString();
						
						// The part before the first underscore picks the source and the second
						// part is the column name. For example, lblAL_Zip runs SELECT Zip FROM
						// ALARM_LICENSES for this alarm. A matching prefix with no underscore part
						// makes xLabel[1] throw, and generateForm rethrows.
						xLabel = fName.Split("_".ToCharArray()); 
									
						switch(xLabel[0].ToString())
						{
							case "lblAL":  // Alarm licensees
								myValue = data.getOneField("SELECT " + xLabel[1].ToString() + " FROM ALARM_LICENSES WHERE AlarmNo = '" + sqlText(mAlarmNo) + "'" ,false);
								bIsField = true;
								break;
							case "lblAC":  // Alarm Companies
								myValue = data.getOneField("SELECT " + xLabel[1].ToString() + " FROM ALARM_COMPANIES WHERE AlarmNo = '" + sqlText(mAlarmNo) + "'" ,false);
								bIsField = true;
								break;
							case "lblAA":  // Alarms
								// Reads from the row already open, which comes from ALARM_LICENSES
								// for AR and ALARM_COMPANIES otherwise. A column absent from that
								// row throws outside any inner try.
								myValue = dr[xLabel[1]].ToString();
								bIsField = true;
								break;
							case "lblAR":  // Alarm Responses
								// Looks up the response by the current row's CaseNo, so this
								// prefix needs that column in the main row.
								myValue = data.getOneField("SELECT " + xLabel[1].ToString() + " FROM ALARM_RESPONSES WHERE CaseNo = '" + sqlText(dr["CaseNo"].ToString()) + "'" ,false);
								bIsField = true;
								break;
						}
						
						if(bIsField)
						{
                            // A field whose name contains DATE in any letter case has its value
                            // passed through data.shortDate before display.
                            if (fName.ToUpper().IndexOf("DATE")>-1)
							{
								myValue = data.shortDate(myValue);
							}
							try
							{
						    	_wr.Report.Fields[x].Text = myValue;
							}
							catch
							{
							}
							
						}
					}
				  
					// Alarm License
					if(mLicType.Equals("AR"))
					{
						// The four company ids are kept now because dr is closed before the
						// company lookups at the end use them.
						mMonitoredBy = dr["MonitoredBy"].ToString();
						mSoldBy = dr["SoldBy"].ToString();
						mInstalledBy = dr["InstalledBy"].ToString();
						mServicedBy = dr["ServicedBy"].ToString();
					}
					try
					{
						// The fixed-name fields below are filled straight from the main row. AR
						// gets person names, AC gets the company name, and both get address and
						// phone fields.
						_wr.Report.Fields["lblAlarmNo"].Text  = mAlarmNo ;
					}
					catch
					{
					}
					if(mLicType.Equals("AR"))
					{
						try
						{
							_wr.Report.Fields["lblLastName"].Text  = dr["LastName"].ToString();
						}
						catch
						{
						}
						try
						{
							_wr.Report.Fields["lblFirstName"].Text  = dr["FirstName"].ToString();
						}
						catch
						{
						}
					}
					if(mLicType.Equals("AC"))
					{
						try
						{
							_wr.Report.Fields["lblCompanyName"].Text  = dr["CompanyName"].ToString();
						}
						catch
						{
						}
					}
					try
					{
						_wr.Report.Fields["lblStrNum"].Text  = dr["StrNum"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblFullStreet"].Text  = dr["FullStreet"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblSuite"].Text  = dr["Suite"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblCity"].Text  = dr["City"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblState"].Text  = dr["State"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblZip"].Text  = dr["Zip"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblPhone1"].Text  = dr["Phone1"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblPhone2"].Text  = dr["Phone2"].ToString();
					}
					catch
					{
					}
				
				}
				// Each reader is closed before the next myDataReader call, and nulling it keeps
				// the catch from closing it twice.
				dr.Close();
				dr = null;
			
				// Get Responsible Person
				if(mLicType.Equals("AR"))
				{
					// Only the first responsible-party row is read; any further ones are ignored.
					dr = data.myDataReader("SELECT * FROM ALARM_RELATED_NAMES WHERE PersonType = 'Responsible Party' AND LicType = 'AR' AND AlarmNo = '" + sqlText(mAlarmNo) + "'");
				}
				else
				{
					dr = data.myDataReader("SELECT * FROM ALARM_RELATED_NAMES WHERE PersonType = 'Responsible Party' AND LicType = 'AC' AND AlarmNo = '" + sqlText(mAlarmNo) + "'");
				}
				if(dr.Read())
				{
					try
					{
						_wr.Report.Fields["lblRPLastName"].Text  = dr["LastName"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblRPFirstName"].Text  = dr["FirstName"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblRPStrNum"].Text  = dr["StrNum"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblRPFullStreet"].Text  = dr["FullStreet"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblRPSuite"].Text  = dr["Suite"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblRPCity"].Text  = dr["City"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblRPState"].Text  = dr["State"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblRPZip"].Text  = dr["Zip"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblRPPhone1"].Text  = dr["Phone1"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblRPPhone2"].Text  = dr["Phone2"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblRPPhone3"].Text  = dr["Phone3"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblRPPhone4"].Text  = dr["Phone4"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblRPEMail"].Text  = dr["email"].ToString();
					}
					catch
					{
					}
				}
				dr.Close();
				dr = null;
                        
                        
				// Get Other related Parties		
				if(mLicType.Equals("AR"))
				{
					dr = data.myDataReader("SELECT * FROM ALARM_RELATED_NAMES WHERE PersonType <> 'Responsible Party' AND LicType = 'AR' AND AlarmNo = '" + sqlText(mAlarmNo) + "' ORDER By Person_ID");
				}
				else
				{
					dr = data.myDataReader("SELECT * FROM ALARM_RELATED_NAMES WHERE PersonType <> 'Responsible Party' AND LicType = 'AC' AND AlarmNo = '" + sqlText(mAlarmNo) + "' ORDER By Person_ID");
				}
				int c;
				// c numbers the other related people from 1 in Person_ID order to build field
				// names. The third person's second phone goes to lblContactPhone32. People beyond
				// the fields the report has are dropped by the catches.
				c = 1;
				while(dr.Read())
				{
					try
					{
						_wr.Report.Fields["lblContactType" + c.ToString()].Text  = dr["PersonType"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblContactLastName" + c.ToString()].Text  = dr["LastName"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblContactFirstName" + c.ToString()].Text  = dr["FirstName"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblContactStrNum" + c.ToString()].Text  = dr["StrNum"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblContactFullStreet" + c.ToString()].Text  = dr["FullStreet"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblContactSuite" + c.ToString()].Text  = dr["Suite"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblContactCity" + c.ToString()].Text  = dr["City"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblContactState" + c.ToString()].Text  = dr["State"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblContactZip" + c.ToString()].Text  = dr["Zip"].ToString();
					}
					catch
					{
					}

					try
					{
						_wr.Report.Fields["lblContactPhone" + c.ToString()  + "1"].Text  = dr["Phone1"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblContactPhone" + c.ToString()  + "2"].Text  = dr["Phone2"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblContactPhone" + c.ToString()  + "3"].Text  = dr["Phone3"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblContactPhone" + c.ToString()  + "4"].Text  = dr["Phone4"].ToString();
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblContactEMail" + c.ToString()].Text  = dr["email"].ToString();
					}
					catch
					{
					}
					c++;
				}
				dr.Close();
				dr = null;
			
                // Get Companies
				if(mLicType.Equals("AR"))
				{
					string[] mMonitoredByCo;
					string[] mSoldByCo;
					string[] mServicedByCo;
					string[] mInstalledByCo;
					// Element 0 is used as the company name and element 1 as the phone. The
					// indexing happens inside the try blocks, so a lookup that yields fewer
					// elements leaves those fields as cleared.
					mMonitoredByCo = data.getXXFields("SELECT CompanyName, Phone1 FROM ALARM_COMPANIES WHERE AlarmNo = '" + sqlText(mMonitoredBy) + "'",2);
					mSoldByCo = data.getXXFields("SELECT CompanyName, Phone1 FROM ALARM_COMPANIES WHERE AlarmNo = '" + sqlText(mSoldBy) + "'",2);
					mServicedByCo = data.getXXFields("SELECT CompanyName, Phone1 FROM ALARM_COMPANIES WHERE AlarmNo = '" + sqlText(mServicedBy) + "'",2);
					mInstalledByCo = data.getXXFields("SELECT CompanyName, Phone1 FROM ALARM_COMPANIES WHERE AlarmNo = '" + sqlText(mInstalledBy) + "'",2);

					try
					{
						_wr.Report.Fields["lblMonitoredByName"].Text  = mMonitoredByCo[0];
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblMonitoredByPhone1"].Text  = mMonitoredByCo[1];
					}
					catch
					{
					}
					
					try
					{
						_wr.Report.Fields["lblSoldByName"].Text  = mSoldByCo[0];
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblSoldByPhone1"].Text  = mSoldByCo[1];
					}
					catch
					{
					}
					
					try
					{
						_wr.Report.Fields["lblServicedByName"].Text  = mServicedByCo[0];
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblServicedByPhone1"].Text  = mServicedByCo[1];
					}
					catch
					{
					}
					
					try
					{
						_wr.Report.Fields["lblInstalledByName"].Text  = mInstalledByCo[0];
					}
					catch
					{
					}
					try
					{
						_wr.Report.Fields["lblInstalledByPhone1"].Text  = mInstalledByCo[1];
					}
					catch
					{
					}
					
					
				}


                // Render must run after every field is set and before Export writes the PDF. The
                // same path is returned to the caller.
                _wr.Report.Render();
                _wr.Report.C1Document.Export(mPDFFile);

			
			
				return mPDFFile;
            }
            catch(Exception)
            {
				// The open reader is closed and the original exception rethrown with its stack
				// intact.
				if (dr != null) { dr.Close(); }
				throw;
			}
		}
		
	}
