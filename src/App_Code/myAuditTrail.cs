/*
 * Compares a saved snapshot of old row values with the rows a reader returns now, column by
 * column, and records any differences as one audit entry through the shared data-access object.
 * Old rows are matched to new rows by position. RTF content is reduced to plain text before
 * comparing, and date-like columns are reformatted as short dates only in the logged text.
 */
using Microsoft.VisualBasic;
using System;
using System.Linq;
using System.Windows;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Text;
using System.Data.OleDb;

public class myAuditTrail
{

	object[] oOld;
	System.Data.OleDb.OleDbDataReader drNew;
	myDataAccess data;

	public myAuditTrail( myDataAccess d )
	{
		data = d;
	}

	public bool compareData( int iInvoiceNo, string Agency, string AlarmNo, string LicType, string mType, string Signon, object [] oOld1, System.Data.OleDb.OleDbDataReader dNew)
	{
		bool bRet = true;
		System.Windows.Forms.RichTextBox objRTB = new System.Windows.Forms.RichTextBox();
		try
		{
			oOld = oOld1;
			drNew = dNew;
			object [] Old;
			StringBuilder Log = new StringBuilder("");
			int i=0;
			while (drNew.Read())
			{
				// The i-th reader row is compared with the i-th element of oOld1, so both must
				// list their rows in the same order; a null element makes every old value compare
				// as empty.
				Old = (object [])oOld[i];
				i++;
				for (int j = 0; j < drNew.FieldCount; j++)
				{
					string OldRow = Old == null || Old[j] == null ? "" : Old[j].ToString();
					string NewRow = drNew[j].ToString();
					// RTF values are compared by their plain text, so edits that only change
					// formatting add no log line.
					if (OldRow.StartsWith("{\\rtf"))
					{
						objRTB.Rtf = OldRow;
						OldRow = objRTB.Text;
					}
					if (NewRow.StartsWith("{\\rtf"))
					{
						objRTB.Rtf = NewRow;
						NewRow = objRTB.Text;
					}
					if (OldRow != NewRow)
					{
						string colName = drNew.GetName(j).ToString().ToLower();
						// Dates are shortened only after the inequality test, so the format
						// changes the logged text but not which columns are reported.
						if ( colName == "created" || colName == "updated" || colName.IndexOf("date") > -1)
						{
							OldRow = data.shortDate(OldRow);
							NewRow = data.shortDate(NewRow);
						}
						Log.Append(drNew.GetName(j).ToString() + ": " + OldRow + " -> " + NewRow + "\r\n");
					}
				}
			}
			drNew.Close();
			string sLog = Log.ToString();
			// When nothing differs, no record is written and the method still returns true.
			if ( ! sLog.Equals(string.Empty) )
			{
				bRet = data.addTrailAuditRecord(iInvoiceNo, Agency, AlarmNo, LicType, mType, Signon, sLog);
			}
		}
		catch
		{
			bRet = false;
		}
		finally
		{
			if (drNew != null) { drNew.Close(); }
			objRTB.Dispose();
		}
		return bRet;
	}
}
