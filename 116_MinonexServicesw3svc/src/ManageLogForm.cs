/*
 * An edit form for web log rotation, holding a six-choice rotation radio row and a file size text
 * box. The constructor turns the backend's period and size into the form's "LogRotate" choice and
 * "LogFile" value in ht. SetFormProperties always loads the rows from ht, whatever it is passed.
 */
using System;
using Minonex.Lib.UI.FormTable;

namespace Minonex.Services.w3svc
{
	public class ManageLogForm : Minonex.Lib.UI.FormTable.FormTable
	{
		private int intLogFilePeriod;
		private int intLogFileSize;
		private System.Collections.Hashtable ht	= new System.Collections.Hashtable();

		public ManageLogForm( int intLogPeriod, int intLogSize)
		{
			intLogFilePeriod = intLogPeriod;
			intLogFileSize	= intLogSize;
			// Period 0 with size -1 maps to choice 4 with size 0, and period 0 with any other size
			// maps to choice 5, keeping the size. Periods 1 to 3 map to the same choice number,
			// and any other period leaves "LogRotate" unset.
			if(intLogFilePeriod==0)
			{
				if(intLogFileSize == -1)
				{
					ht.Add("LogRotate",4);
					ht.Add("LogFile",0);
				}
				else
				{
					ht.Add("LogRotate",5);
					ht.Add("LogFile",intLogFileSize);
				}
			}
			else
			{
				ht.Add("LogFile",intLogFileSize);
				if(intLogFilePeriod == 1)
					ht.Add("LogRotate",1); //Log daily
				if(intLogFilePeriod == 2)
					ht.Add("LogRotate",2); // log weekly
				if(intLogFilePeriod == 3)
					ht.Add("LogRotate",3); //log monthly
			}
		}

		protected override void OnInit(EventArgs e)
		{
			Rows.Add(new SubtitleRow(_("MSGID_WVH_39C22492")));
			AutoRadioButtonsRow log_rotation = new AutoRadioButtonsRow( "LogRotate", _("MSGID_WVH_158E1614"));
			log_rotation.AddItem(_("MSGID_WVH_11483F75"));
			log_rotation.AddItem(_("MSGID_WVH_FA0F637"));
			log_rotation.AddItem(_("MSGID_WVH_14AB4F28"));
			log_rotation.AddItem(_("MSGID_WVH_2DE8D342"));
			log_rotation.AddItem(_("MSGID_WVH_3722A8C6"));
			log_rotation.AddItem(_("MSGID_WVH_12CD1337"));
			Rows.Add(log_rotation);

			TextBoxRow txtFileSize = new TextBoxRow( "LogFile", _("MSGID_WVH_290BA59E"));
			txtFileSize.EditStyle  = FormTableRowStyle.Trailing;
			Rows.Add(txtFileSize);

			// Passing null works because SetFormProperties replaces its argument with ht.
			SetFormProperties(null);
		}

		public override void SetFormProperties( System.Collections.IDictionary properties )
		{
			properties = (System.Collections.IDictionary) ht;
			EnsureChildControls();
			foreach( FormTableRow row in Rows )
			{
				// ignore subtitle, button, display[], input[]
				if( ! (row is FormTableDataRow) ) continue;
				// Only data rows whose ID is a key in ht get a value; every other row keeps what
				// it had.
				FormTableDataRow dataRow = (FormTableDataRow) row;
				// if this id exists in the properties, set it
				if( properties.Contains(dataRow.ID) )
					row.DataItem = properties[ dataRow.ID ];
			}
		}
	}
}
