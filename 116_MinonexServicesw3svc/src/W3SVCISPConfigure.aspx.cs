using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex;
using Minonex.CoreLib;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.CP.Lib;
using Minonex.UI;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using admin;
namespace Minonex.Services.w3svc 
{
	public class W3SVCISPConfigure : W3SvcISPAdminPage
	{
		#region - Member Variables -
		private W3SvcISPConfigureForm mW3SvcConfig;
		#endregion

        public W3SVCISPConfigure ()
		{
			mW3SvcConfig = null;
		}

		#region - Listeners -
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!Page.IsPostBack)
			{
				// To make sure that the form is initialized properly, we ask the form to create its content
				// explicitly. Otherwise,
				// if you are using relative paths, then the form might not get loaded properly.
				EnsureChildControls();
				W3SvcSCIConfig config = SCIBackend.Config;
				config.ServerSamplingInterval = Convert.ToInt32(SCIBackend.Invoke("GetBWTimeInterval",null).ToString());
				try
				{
					mW3SvcConfig.LoadForm(config);
				}
				catch (Exception ex)
				{
					string msg = Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage (ex);
					mW3SvcConfig.SetErrorMessage (msg);
				}
			}
		}

		#endregion
			
		private void Form_Action_Handler (object sender, CommandEventArgs e)
		{
			switch (e.CommandName)
			{
				case "cancel":
					Response.Redirect ("../../svc-comp-inst/shortcuts.aspx");
					return;
				case "save":
					if (Page.IsValid)
					{
						try
						{
							int interval=0;
							EDictionary config = new EDictionary (mW3SvcConfig.GetFormProperties());
							Hashtable hTable = (Hashtable)config;
							interval = Convert.ToInt32(config["ServerSamplingInterval"]);
							if(interval>0)
							{
								SCIBackend.Config.ServerSamplingInterval=interval;
								SCIBackend.SaveConfigChanges();
								Response.Redirect("overviewW3SVC.aspx");
							}
							else
							{
								SetErrorMessage (_("MSGID_WVH_296B1B85"));
							}
						}
						catch (FormatException ex)
						{
							SetErrorMessage (_("MSGID_WVH_296B1B85"));
						}
						catch(SDPException ex)
						{
							SetErrorMessage (_("MSGID_WVH_1F55F26E"));
						}
						catch(Exception ex)
						{
							SetErrorMessage (_("MSGID_WVH_47CC951"));
						}	
						
					}
				break;
				default:
					break;
			}
		}
		
		public override void RenderForm()
		{	
			SetDiveInToolbar (new W3SvcISPSingularToolbar((string) Context.Session["SelectedSite"]));

			Html h = new Html ();
			mW3SvcConfig = new W3SvcISPConfigureForm ();
			mW3SvcConfig.Title = _("MSGID_WVH_10129548");
			HelpId = "wvh_changing_iis_bandwidth_sampling_interval_settings";
			mW3SvcConfig.Mode = FormTableMode.Edit;
			mW3SvcConfig.Command += new CommandEventHandler (this.Form_Action_Handler);
			h += mW3SvcConfig;
			SetHtml(h);
		}
		#region - Control Initializer -
		/// <summary>
		/// Overridden OnInit() method.
		/// </summary>
		/// <param name="e">A System.EventArgs that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP .NET Web Forms Code-Behind Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify the contents of this method with the 
		/// code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.ID = "W3SVCConfigure";
			this.Load += new System.EventHandler (this.Page_Load);
		}
		#endregion
	}
}
