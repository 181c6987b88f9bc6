/*
 * Read-only counterpart of the configure form: it shows the sampling interval in hours from a
 * MsftpSvcSCIConfig and, like that form, can swap its rows for a status message.
 */
using System;
using System.Collections;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;

namespace Minonex.Services.msftpsvc
{
	public class MsftpSvcISPOverviewForm : FormTable
	{
		public MsftpSvcISPOverviewForm()
		{
		}

		protected override void OnInit(EventArgs e)	
		{
			Rows.Add(new SubtitleRow (_("MSGID_WVH_5EEFCB3")));
			NumericRow interval = new NumericRow("ServerSamplingInterval", _("MSGID_WVH_382C8D47"));
			interval.EditStyle = FormTableRowStyle.Read;
			interval.ExtraRightColumnText = " Hrs" ;
			interval.Required = true;
			Rows.Add(interval);
	
			//If Display then remove all buttons
			if ( Mode == FormTableMode.Display )
			{
				// Buttons are turned off only in Display mode; in other modes HasButtons keeps
				// whatever value it already had.
				HasButtons = false;
				return;
			}				
		}

		public void SetErrorMessage(string msg)
		{
			HasButtons = false;
			Rows = new FormTableRowCollection();
			TextBoxRow StatusBar = new TextBoxRow("StatusBar", _("MSGID_WVH_571B967"));
			StatusBar.EditStyle = FormTableRowStyle.Read;
			Rows.Add(StatusBar);
			SortedList tmpList  = new SortedList();

			tmpList.Add("StatusBar", msg);
			SetFormProperties(tmpList);
		}

		/// <summary>
		/// Unlike the configure form, a successful load leaves HasButtons unchanged; only a failure
		/// hides the buttons before rethrowing.
		/// </summary>
		public void LoadForm(MsftpSvcSCIConfig Data)
		{
			try
			{
				SortedList tmpList  = new SortedList();

				tmpList.Add("ServerSamplingInterval", Data.ServerSamplingInterval);	
				//Finally set all the Form elements
				SetFormProperties(tmpList);
			}
			catch(Exception e)
			{
				HasButtons=false;					
				throw e;
			}	
		}
	}
}
