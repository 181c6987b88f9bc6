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
	public class W3SVCAppPoolsConfigure : W3SvcISPAdminPage
	{
		#region - Member Variables -
		private W3SvcAppPoolsConfigureForm mW3SvcConfig;
		#endregion

		public W3SVCAppPoolsConfigure ()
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
			}
		}

		#endregion
			
		private void Form_Action_Handler (object sender, CommandEventArgs e)
		{
			switch (e.CommandName)
			{
				case "cancel":
					Response.Redirect ("listAppPools.aspx");
					return;
				case "save":
					if (Page.IsValid)
					{
						try
						{
							EDictionary config = new EDictionary (mW3SvcConfig.GetFormProperties());
							Hashtable hTable = (Hashtable)config;
							
							string poolName = hTable["AppPoolId"].ToString();
							
							hTable.Remove("AppPoolId");
							
							bool showMessage = false;
							try
							{
								if(Convert.ToInt32(hTable["MaxProcesses"].ToString())<1 || Convert.ToInt32(hTable["MaxProcesses"])>4000000)
								{
									SetErrorMessage("Maximum number of worker processes should be between 1 and 4000000");
									showMessage=true;
								}
							}
							catch(Exception exc)
							{
								SetErrorMessage("Maximum number of worker processes should be between 1 and 4000000");
								showMessage=true;
							}
							if(showMessage==false)
							{

							SCIBackend.SetApplicationPoolProperties(poolName,hTable);
								Response.Redirect ("listAppPools.aspx");
							}

						}
						catch (Exception ex)
						{
							SetErrorMessage (_("MSGID_WVH_2BB5D73A"));
							// One of the fields is not formatted properly
						}	
					}
				break;
				default:
					break;
			}
		}
		
		public override void RenderForm()
		{
			Html h = new Html ();
			string poolName = Request.QueryString["poolName"];			
			EDictionary ed = SCIBackend.GetApplicationPoolProperties(poolName);
			Hashtable hTable = (Hashtable) ed;
			mW3SvcConfig = new W3SvcAppPoolsConfigureForm (poolName,hTable);
			mW3SvcConfig.Title = _("MSGID_WVH_183239F8");
			Minonex.CP.Lib.Globals.PageNameValue=_("MSGID_WVH_183239F8");			
			HelpId = "wvh_edit_application_pools";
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
			this.ID = "W3SVCAppPoolsConfigure";
			this.Load += new System.EventHandler (this.Page_Load);
		}
		#endregion
	}
}
