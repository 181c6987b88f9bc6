/*
 * License key entry form whose subtitle comes from the messageId request parameter, or from a
 * default message when the parameter is empty. When the parameter contains a # after its first
 * character, the words after the first become URLs, and the first URL is attached to the subtitle.
 * A five-box LicenseTextBoxRow collects the key. GetFormProperties reads only rows of that type,
 * so GetData returns just the joined key under LicenseControl.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;
using System.Collections;


namespace Minonex.CP.ispadmin.appliance
{
	public class MasterLicenseForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
		    string errMsgId =System.Web.HttpContext.Current.Request["messageId"] ?? "";
		    char[] delimiters = new char[] {' '};
		    string[] messageArray = errMsgId.Split(delimiters);
		     string title = String.Empty;
		    
		    if (errMsgId == ""||errMsgId==null)
		    {
		       title = _("MSGID_A77E176"); 
		    }
		    else
		    {
		        // The whole parameter, including any URL words, is used as the title key.
		        title = errMsgId;
		    }
		    
		    
		    
		    // IndexOf greater than 0 means a # at position 0 takes the plain-subtitle path.
		    if (errMsgId.IndexOf("#")>0)
		    {
		     errMsgId=messageArray[0];
		     
		    // get and set URL params...
            string[] urlArray = new string[messageArray.Length -1];
            	
            	for (int itr=0; itr < messageArray.Length-1; itr++)
				{
					if (messageArray[itr+1].ToString().StartsWith("#"))
					{
					urlArray[itr]=messageArray[itr+1].ToString().Substring(1);
					urlArray[itr]="https://"+urlArray[itr];
					}
					else
					{
					urlArray[itr]="http://"+messageArray[itr+1];
					}
            	}
              // A # inside a single word leaves no URL words, so the subtitle is added without a
              // link.
              if (messageArray.Length >1)
              {
		    	Rows.Add(new SubtitleRow(_(title), urlArray[0]));
              }
              else
              {
              Rows.Add(new SubtitleRow(_(title)));
              }
        	}
        	else
        	{
        		Rows.Add(new SubtitleRow(_(title)));
        	}
		    LicenseTextBoxRow masterLicenseKeyTextBox =
		                        new LicenseTextBoxRow("LicenseControl", "LicenseKey", FormTableFlags.REQUIRED, 5);
		    AddButton("register", _("MSGID_187724F1"), false);
		    Rows.Add(masterLicenseKeyTextBox);
		}

		public void LoadData()
		{
			Hashtable hTable = new Hashtable();	
			// Resets the key field to empty.
			hTable.Add("LicenseControl","");		
			SetFormProperties(hTable);
		}
		
		public System.Collections.Hashtable GetData()
		{
			Hashtable newTable = new Hashtable();
			Hashtable fetchTable = (Hashtable)GetFormProperties();
			newTable["LicenseControl"] = fetchTable["LicenseControl"];
			return newTable;
		}

		public override System.Collections.IDictionary GetFormProperties()
		{
			Hashtable table = new Hashtable();
			GetFormProperties(table);
			return table;
		}

		public override void GetFormProperties(System.Collections.IDictionary properties)
		{
			EnsureChildControls();

			// Skips every row except the LicenseTextBoxRow. An exception while reading a row is
			// written to the console and the loop moves on.
			foreach(FormTableRow row in Rows)
			    {
					try
						{
							if(row is FormTableDataRow && row is LicenseTextBoxRow)
							{
								LicenseTextBoxRow myrow = (LicenseTextBoxRow)row;							
								// The key is the row ID, which GetData expects to be
								// LicenseControl.
								properties[((FormTableDataRow)row).ID] = myrow.DataItem;    
							}
						}
					catch(Exception e)
					{
							Console.WriteLine(e);
					}
				}
		}
	}
	
}
