/*
 * Lets the admin set how the site's FTP log rotates and how large it may grow. RenderForm reads
 * the current schedule and size from the backend for the site index and shows them in a
 * ManageLogForm. The save command checks the size before SetLogSchedule writes the chosen rotation
 * back. A toolbar links to the log viewer.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.ServiceComponentInstantiation.ServiceFrontend;
using Minonex.ServiceComponentInstantiation;
using Minonex.Lib.WVH;
using Minonex.Lib;
using Minonex.WVH.ServiceFrontendPlugin;
using FormTable=Minonex.Lib.UI.FormTable;

namespace Minonex.Services.msftpsvc
{
	public class msftp_managelogs: MsFtpsvcOrgAdminPage
	{
		ManageLogForm managelogform;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			//
			///intialize the controls
			//

			if (!Page.IsPostBack)
			{
				EnsureChildControls();
			}
		}
		
		/// <summary>
		/// Render form.
		/// </summary>
		public override void RenderForm()
		{
			// Set the dive in toolbar
			SetDiveInToolbar( new LogScheduleSingularToolbar());
			int logfileage=0;
			int logfilesize=0;
			// Both reads use the config Index as the site id, the same key that SetLogSchedule
			// writes to.
			logfileage=VSCBackend.GetLogSchedule(VSCBackend.Config.Index);
			logfilesize=VSCBackend.GetLogFileSize(VSCBackend.Config.Index);
			Html html = new Html();
			managelogform = new ManageLogForm(logfileage,logfilesize);
			managelogform.Title = _("MSGID_WVH_14D968E0");
			managelogform.HasButtons = true;
			managelogform.Mode = FormTable.FormTableMode.Edit;
			HelpId = "iis_ftp_view_service_logs";			
			managelogform.Command += new CommandEventHandler (Form_Action_Handler);
			html += managelogform;
			SetHtml(html);

		}
		//
		///Event handler for the various button clicks.
		//
		private void Form_Action_Handler (object sender, CommandEventArgs e)
		{   
			switch (e.CommandName)
			{
				case "cancel":				
					//
					///Canceled so return to services list
					//
					Response.Redirect("overview.aspx");
					break;
				case "save":
				try
				{
					if (Page.IsValid)
					{
						Hashtable ht = (Hashtable) managelogform.GetFormProperties();
						// A value that is not a number throws here and is reported through the
						// same catch.
						int logsize=Convert.ToInt32(ht["LogFile"].ToString());
						// Sizes from 0 to 4000 are accepted; any other value throws into the catch
						// below, which shows the error and keeps the form.
						if ((logsize>=0) && (logsize<=4000))
						{
						SetLogSchedule(ht);
						Response.Redirect("overview.aspx",false);
						}
						else
						{
							throw new Exception(_("MSGID_WVH_4C40851"));
						}
					}
				}
				catch(Exception ex)
				{
					SetErrorMessage( string.Format(_("MSGID_WVH_901F466"), Helper.GetLocalizedMessage(ex))  
									 + ex.Message );
				}
				break;
			}
			return;
		}
		private void SetLogSchedule(Hashtable ht)
		{
			int logsize;
			int logage;
			logsize=Convert.ToInt32(ht["LogFile"]);
			logage=Convert.ToInt32(ht["LogRotate"]);
			int siteid=VSCBackend.Config.Index;
			//siteid is the index for which we are setting the log schedule
			switch (logage.ToString())
			{
				case "0":
					VSCBackend.SetLogSchedule(siteid,4,logsize);
					break;
				case "1":
					VSCBackend.SetLogSchedule(siteid,1,logsize);
					break;
				case "2":
					VSCBackend.SetLogSchedule(siteid,2,logsize);
					break;
				case "3":
					VSCBackend.SetLogSchedule(siteid,3,logsize);
					break;
				case "4":
					VSCBackend.SetLogSchedule(siteid,0,-1);
					break;
				case "5":
					VSCBackend.SetLogSchedule(siteid,0,logsize);
					break;
			}

		
		}
		public class LogScheduleSingularToolbar : IEToolbar
		{
			protected override void OnInit (EventArgs e)
			{
				AddItem (_("MSGID_WVH_2628A479"), "viewlogs.aspx", "ViewLogs");
			}
		}
		//
		///OnInit handler.
		//
		
		override protected void OnInit (EventArgs e)
		{
			InitializeComponent ();
			base.OnInit (e);
			
			
		}
		

		private void InitializeComponent ()
		{           
			this.ID="msftp_managelogs";
			this.Load += new System.EventHandler (this.Page_Load);
		}
		
	}
}
