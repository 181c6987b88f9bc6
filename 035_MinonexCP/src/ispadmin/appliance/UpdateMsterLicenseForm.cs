/*
 * Form for replacing the license key, with a fixed localized title, register and cancel buttons,
 * and the same five-box key row. LoadData clears the key. GetData returns only the joined key
 * under LicenseControl, because GetFormProperties reads LicenseTextBoxRow rows and ignores all
 * others.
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
	public class UpdateMsterLicenseForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
		    string title = _("MSGID_350B2617");


		    Rows.Add(new SubtitleRow(title));
		    LicenseTextBoxRow masterLicenseKeyTextBox =
		                        new LicenseTextBoxRow("LicenseControl", "LicenseKey", FormTableFlags.REQUIRED, 5);
		    AddButton("register", _("MSGID_1F9FFCB5"), false);
            AddButton("cancel", _("MSGID_21596F1D"), false);
		    Rows.Add(masterLicenseKeyTextBox);
		}

		public void LoadData()
		{
			Hashtable hTable = new Hashtable();	
			hTable.Add("LicenseControl","");		
			SetFormProperties(hTable);
		}
		
		public System.Collections.Hashtable GetData()
		{
			Hashtable newTable = new Hashtable();
			// The cast holds because the override below always builds a Hashtable.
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
			// Builds the child controls first so the text boxes exist before they are read.
			EnsureChildControls();

			foreach(FormTableRow row in Rows)
			    {
					try
						{
							if(row is FormTableDataRow && row is LicenseTextBoxRow)
							{
								LicenseTextBoxRow myrow = (LicenseTextBoxRow)row;							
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
