/*
 * Admin page that lists resources in a fliplist and handles its row commands. "overview" and
 * "edit" store the chosen id in login-level data and redirect. "remove" unregisters or undelegates
 * the resource, depending on the login's role, and always returns to the resource list.
 */
using System;
using Minonex.ResourceManager;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.CP;
using Minonex.CP.Lib.Controls;
using Minonex.CP.Lib;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.rm.server
{
    [Minonex.CP.Lib.SecRoleAccess(SecondaryLoginRole.SystemsAdmin)]
	public class resourcelist_search : ISPAdminPage
	{
		private SearchResourceFliplist list;

		private void Page_Load(object sender, EventArgs e)
		{
		}
		public override void RenderForm()
		{
			Html html = new Html();
			list = new SearchResourceFliplist();

			HelpId = "server_resources_list";

			list.DataSource = new SearchResourceDataSource();

			list.Command += new System.Web.UI.WebControls.CommandEventHandler( ServerList_Action_Handler );

			// Check if the admin is an ISP system admin
			if ( Globals.IsSystems && Globals.IsISP)
			{
				// The register link appears only when the admin is both a systems admin and an ISP
				// admin.
				list.GlobalActions.Add(new ToolbarLink(_("MSGID_52"), "register.aspx"));
			}

			html += list;

			SetHtml(html);
		
		}
		protected void ServerList_Action_Handler( object sender , System.Web.UI.WebControls.CommandEventArgs e )
		{

			string resourceID = (string) e.CommandArgument;
			// Looked up for every command, but only "remove" uses it and checks it for null.
			ResourceData rd = ((SearchResourceDataSource)list.DataSource).GetResourceData( resourceID );

			switch(e.CommandName)
			{
				case "overview":
					Globals.LoginLevelData["selectedResourceID"] = resourceID;
					// Response.Redirect(string) ends the response by default, so the following
					// break is not reached.
					Response.Redirect("resource_overview.aspx");
					break;

				case "edit":
					Globals.LoginLevelData["selectedResourceID"] = resourceID;
					Response.Redirect("resource_edit.aspx");
					break;

				case "remove" :
					try
					{
						if( rd != null )
						{
							// A WV_Admin login unregisters the server itself. Any other role only
							// removes this resource's delegation.
							if( ((ILogin)ConnectionManager.CurrentProvEngine()).Login.role == LoginRole.WV_Admin )
							{
								((IProvEngine)ConnectionManager.CurrentProvEngine()).UnregisterServer( rd );
							}
							else
							{
								((IProvEngine)ConnectionManager.CurrentProvEngine()).UndelegateResource( rd );
							}
						}
					}
					catch( Exception ex )
					{
						// Kept in the session so the message survives the redirect that follows.
						SetSessionErrorMessage( _("MSGID_783"), ex );
					}
					Response.Redirect("resource_list.aspx");
					break;
			}
		}
	}
}
