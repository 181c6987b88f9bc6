/*
 * A page for editing log rotation for the configured site. On the first request OnLoad reads the
 * schedule period and file size from the backend and keeps them as strings in view state.
 * RenderForm converts them back to ints for ManageLogForm. Save checks the size, maps the chosen
 * radio button back to a backend period through SetLogSchedule and returns to
 * config_overview.aspx, as cancel does.
 */
using System;
using System.Web.UI.WebControls;
using System.Collections;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;

namespace Minonex.Services.w3svc
{
	public class w3svc_managelogs : W3svcOrgAdminPage
	{
		//Form header - top part
		private ManageLogForm	managelogform;
		protected string LogFilePeriod
		{
			// View state carries the first-load values across postbacks, so the backend is read
			// only when the page is first requested.
			get { return ViewState["LogFilePeriod"] as string; }
			set { ViewState["LogFilePeriod"] = value; }
		}
		protected string FileSize
		{
			get { return ViewState["FileSize"] as string; }
			set { ViewState["FileSize"] = value; }
		}
		
		protected override void OnLoad(EventArgs e)
		{
			 base.OnLoad(e);
			if(!IsPostBack)
			{
				LogFilePeriod =VSCBackend.GetLogSchedule(VSCBackend.Config.Index).ToString();
				FileSize = VSCBackend.GetLogFileSize(VSCBackend.Config.Index).ToString();
			}
		}

		public override void RenderForm()
		{
			this.SetDiveInToolbar(new LogScheduleSingularToolbar());
			Html html = new Html();

			// An unset value would be null here, which Convert.ToInt32 turns into 0.
			managelogform = new ManageLogForm(Convert.ToInt32(LogFilePeriod),Convert.ToInt32(FileSize));
			managelogform.Title = _("MSGID_WVH_14D968E0");
			managelogform.HasButtons = true;
			managelogform.Mode = FormTableMode.Edit;
			this.HelpId = "wvh_managing_web_log_rotation";
			managelogform.Command += new CommandEventHandler(this.Form_Action_Handler);			

			html += managelogform;
			SetHtml(html);
		}

		#region Event Handlers
		/// <summary>
		/// Handle cancel and add button events.
		/// </summary>
		private void Form_Action_Handler(object sender, CommandEventArgs e)
		{
			Hashtable uihash;
			int maxsize;

			switch (e.CommandName)
			{
				case "cancel":
					Response.Redirect("config_overview.aspx");
					break;

				case "save":
					try 
					{
						if (this.Page.IsValid) 
						{
							uihash = (Hashtable) managelogform.GetFormProperties();
							maxsize = Convert.ToInt32(uihash["LogFile"].ToString());
							// Sizes from 0 to 4000 inclusive are accepted; any other size raises
							// an exception with a fixed message, which the catch below reports.
							if (maxsize >= 0 && maxsize <= 4000) 
							{
								SetLogSchedule(uihash);					
								Response.Redirect("config_overview.aspx",false);
							} 
							else 
							{
								throw new Exception(_("MSGID_WVH_4C40851"));
							}
						}
					} 
					catch( Exception ee ) 
					{
						// Conversion errors, such as a non-numeric size, also land here. The
						// message combines the helper's text with the raw exception text.
						this.SetErrorMessage(string.Format(_("MSGID_WVH_901F466"), Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage( ee )) + ee.Message);
					}
					break;
			}
		}
		#endregion Event Handlers
		
		private void SetLogSchedule(Hashtable ht)
		{
			int logFileSize = Convert.ToInt32(ht["LogFile"]);
			int intLogFilePeriod = Convert.ToInt32(ht["LogRotate"]);
			int intIndex = VSCBackend.Config.Index;

			// Reverses ManageLogForm's mapping: choices 1 to 3 send the same period, and choice 0
			// sends period 4. Choice 4 sends period 0 with size -1, choice 5 sends period 0 with
			// the entered size, and any other value sends nothing.
			switch(intLogFilePeriod.ToString())
			{
				case "0":
					VSCBackend.SetLogSchedule(intIndex,4,logFileSize);
					break;
				case "1":
					VSCBackend.SetLogSchedule(intIndex,1,logFileSize);
					break;
				case "2":
					VSCBackend.SetLogSchedule(intIndex,2,logFileSize);
					break;
				case "3":
					VSCBackend.SetLogSchedule(intIndex,3,logFileSize);
					break;
				case "4":
					VSCBackend.SetLogSchedule(intIndex,0,-1);
					break;
				case "5":
					VSCBackend.SetLogSchedule(intIndex,0,logFileSize);
					break;
			}//end of switch
		}// end of function SetLogSchedules

		#region Toolbars
		/// <summary>
		/// A toolbar holding a single link to viewlogs.aspx.
		/// </summary>
		internal class LogScheduleSingularToolbar : IEToolbar 
		{
			protected override void OnInit(EventArgs e) 
			{
				this.AddItem(_("MSGID_WVH_2628A479"), "viewlogs.aspx", "ViewLogs");
			}
		}
		#endregion
	}
}
