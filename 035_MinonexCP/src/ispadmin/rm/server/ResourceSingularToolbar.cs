/*
 * Toolbar for a single resource page that, for system users, offers editing, revoking a sale and
 * unregistering the server. OnInit decides which items appear from the resource's childId and the
 * login role. OnToolbarCommand carries out the revoke and unregister commands against the
 * provisioning engine. Failures become a warning or an error in the session, depending on whether
 * the engine reports that the resource needs cleanup, followed by a redirect.
 */
namespace Minonex.CP.ispadmin.rm.server
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Minonex;
	using Minonex.WVH;
	using Minonex.ResourceManager;
	using Minonex.Lib.UI;
	using Minonex.CP;
	using Minonex.CP.Lib;
	public class ResourceSingularToolbar : IEToolbar
	{
        /// <summary>
        /// The resource the toolbar acts on, supplied by the constructor and read both when
        /// building items and when handling commands.
        /// </summary>
        private ResourceData resource;

		public ResourceSingularToolbar(ResourceData res)
		{
            resource = res;
      
			ToolbarCommand += new CommandEventHandler(OnToolbarCommand);
			MenuPosition = Position.Left;
			NeedSeparator = true;
		}

		private void OnToolbarCommand(object sender, CommandEventArgs e)
		{
			switch (e.CommandName)
			{
				case "revoke_sale":
					try
					{
						ResourceData childResource = new ResourceData();
						// The cast is reached only when childId is set, which OnInit requires
						// before offering this command; the undelegate call targets the child id,
						// not this resource's id.
						childResource.id = (int)resource.childId;
						childResource.name = resource.name;
						CP.ConnectionManager.CurrentProvEngine().UndelegateResource(childResource);
						Context.Response.Redirect("resource_overview.aspx", false);
					}
					catch (Exception ex)
					{
						// A ResourceNeedsCleanupException reported by the engine is shown as a
						// warning instead of an error; either message reaches the next page
						// through the session's errorMessage entry.
						SDPException sdpException = ex as SDPException;
						if (sdpException != null && sdpException.ExcDetails.Type == "Minonex.WVH.ResourceNeedsCleanupException")
						{
							ErrorHandler handler = new ErrorHandler(Severity.Warning, _("MSGID_924"), ex);
							Context.Session["errorMessage"] = handler.getMessage();
							// This Redirect overload ends the response, which in ASP.NET throws
							// ThreadAbortException from here.
							Context.Response.Redirect("resource_overview.aspx");
						}
						else
						{
							ErrorHandler handler = new ErrorHandler(Severity.Error, _("MSGID_860"), ex);
							Context.Session["errorMessage"] = handler.getMessage();
							Context.Response.Redirect("resource_overview.aspx");
						}
					}
					break;
                case "unregister_server":
                    try
                    {
                        CP.ConnectionManager.CurrentProvEngine().UnregisterServer(resource);
                        // On success the user lands on the resource list rather than on the
                        // overview.
                        Context.Response.Redirect("resource_list.aspx", false);
                    }
                    catch (Exception ex)
                    {
                        SDPException sdpException = ex as SDPException;
                        if (sdpException != null && sdpException.ExcDetails.Type == "Minonex.WVH.ResourceNeedsCleanupException")
                        {
                            ErrorHandler handler = new ErrorHandler(Severity.Warning, _("MSGID_913"), ex);
                            Context.Session["errorMessage"] = handler.getMessage();
                            Context.Response.Redirect("resource_list.aspx");
                        }
                        else
                        {
                            ErrorHandler handler = new ErrorHandler(Severity.Error, _("MSGID_252"), ex);
                            Context.Session["errorMessage"] = handler.getMessage();
                            // Unlike the cleanup case, a plain error returns to the resource
                            // overview.
                            Context.Response.Redirect("resource_overview.aspx");
                        }
                    }
                    break;
			}
		}

		protected override void OnInit(EventArgs e)
		{
            if (CP.Lib.Globals.IsSystems)
            {
                // EDIT button for MODIFY resource settings
                AddItem(_("MSGID_31"), "resource_edit.aspx", "edit");

                // Revoke is offered only for resources that have a child id.
                if (resource.childId != null)
                    AddItem(_("MSGID_363"), "revoke_sale");

                // Unregistering also needs the ADMIN login role on the current engine connection.
                if (CP.ConnectionManager.CurrentProvEngine().Login.role == LoginRole.ADMIN)
                    AddItem(_("MSGID_497"), "unregister_server");

			}
		}
    }
}
