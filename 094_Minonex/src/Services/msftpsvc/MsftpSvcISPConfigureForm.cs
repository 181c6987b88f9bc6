/*
 * A FormTable for one setting, the sampling interval in hours, shown with buttons; it can be
 * loaded from a MsftpSvcSCIConfig or replaced by a read-only status message.
 */
using System;
using System.Collections;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;

namespace Minonex.Services.msftpsvc
{
	public class MsftpSvcISPConfigureForm : FormTable
	{
	
		public MsftpSvcISPConfigureForm()
		{
		}

		protected override void OnInit(EventArgs e)
		{
			Rows.Add(new SubtitleRow (_("MSGID_WVH_5EEFCB3")));
			NumericRow interval = new NumericRow("ServerSamplingInterval", _("MSGID_WVH_382C8D47"));
			interval.ExtraRightColumnText = " Hrs" ;
			interval.Required = true;
			Rows.Add(interval);
			HasButtons = true;

		}

		public void SetErrorMessage(string msg)
		{
			HasButtons = false;
			// Replacing Rows drops the interval row so only the status text remains.
			Rows = new FormTableRowCollection();
			TextBoxRow StatusBar = new TextBoxRow("StatusBar", _("MSGID_WVH_571B967"));
			StatusBar.EditStyle = FormTableRowStyle.Read;
			Rows.Add(StatusBar);
			SortedList tmpList  = new SortedList();

			tmpList.Add("StatusBar", msg);
			SetFormProperties(tmpList);
		}

		public void LoadForm(MsftpSvcSCIConfig Data)
		{
			try
			{
				SortedList tmpList  = new SortedList();
	
				tmpList.Add("ServerSamplingInterval", Data.ServerSamplingInterval);	
				//Finally set all the Form elements
				HasButtons=true;
				SetFormProperties(tmpList);
			}
			catch(Exception e)
			{
				// Buttons are hidden before the exception is passed on to the caller.
				HasButtons=false;					
				throw e;
			}	
		}	
	}	
}
