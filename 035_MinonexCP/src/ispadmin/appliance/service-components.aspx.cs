/*
 * Page listing the service component instances of the default server and letting the admin open,
 * suspend or resume one. RenderForm builds a ServiceInstanceFliplist only in ISP mode. The list
 * gets data for the server resource, or for the root resource when that server has a rootId, and
 * its commands are wired to ServiceComponentInstanceAction. The server is loaded lazily through
 * ResourceDetails and cached in _resource. A load failure stores a session error message and
 * redirects to the resources overview.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.ResourceManager;
using Minonex.WVH.FX;

namespace Minonex.CP.ispadmin.appliance
{
	public class service_components : ISPAdminPage
	{
		private Minonex.CP.ispadmin.rm.server.ServiceInstanceFliplist servicelist;
		private Minonex.ResourceManager.ResourceDetails _resource;

		public override void RenderForm()
		{
			Minonex.Lib.UI.Html body = new Html();
            HelpId = "viewing_components_of_services";
			if (Minonex.CP.Lib.Globals.IsISP)
			{
				servicelist = new Minonex.CP.ispadmin.rm.server.ServiceInstanceFliplist();

				// A server with a rootId is shown through its root resource, built here from just
				// that id.
				if (Resource.rootId == null)
					servicelist.DataSource = new Minonex.CP.ispadmin.rm.server.ServiceInstanceData(Resource);
				else
				{
					Minonex.ResourceManager.ResourceData resoureceData = new ResourceData();
					resoureceData.id = (int)Resource.rootId;
					servicelist.DataSource = new Minonex.CP.ispadmin.rm.server.ServiceInstanceData(resoureceData);
				}
				servicelist.Command += new CommandEventHandler(ServiceComponentInstanceAction);
				body += servicelist;
			}
			else
				body += new LiteralControl("This page will show services list");
			SetHtml(body);
		}

		protected void ServiceComponentInstanceAction(object sender, CommandEventArgs e) {
			// The fliplist's command argument is the instance id, and every action applies it to
			// DefaultServerID.
			int serviceComponentInstanceID = (int)e.CommandArgument;
			int serverID = Minonex.CP.Lib.WWPGlobals.DefaultServerID;
			ServiceComponentKey compKey = new ServiceComponentKey(serviceComponentInstanceID);

			switch (e.CommandName) {
				case "overview":
					// Stores the chosen server and component key in login-level data before
					// redirecting to the shortcuts page.
					Minonex.CP.Lib.Globals.LoginLevelData["SelectedResourceID"] = serverID;
					Minonex.CP.Lib.Globals.LoginLevelData["SelectedServiceComponentID"] = compKey;
					Response.Redirect(Minonex.CP.Lib.Globals.ISPAdminPath + "/svc-comp-inst/shortcuts.aspx");
					break;
				case "suspendresume?suspend":
					try {
						ProvEngine.StopServiceComponentInstance(new ResourceData(serverID), compKey);
						// Clears the list's cache so the changed state shows on the next render.
						// If the engine call throws, this line is skipped and the cache is left as
						// it was.
						servicelist.InvalidateCache();
					}
					catch (Exception exception) {
						SetErrorMessage(_("Operation not completed successfully."), exception);
					}
					break;
				case "suspendresume?resume":
					try {
						ProvEngine.StartServiceComponentInstance(new ResourceData(serverID), compKey);
						servicelist.InvalidateCache();
					}
					catch (Exception exception) {
						SetErrorMessage(_("Operation not completed successfully."), exception);
					}
					break;
			}
		}

		protected Minonex.ResourceManager.ResourceData Resource {
			get { return ResourceDetails.Resource; }
		}

		protected Minonex.ResourceManager.ResourceDetails ResourceDetails {
			get {
				if (_resource != null)
					return _resource;

				try {
					Minonex.ResourceManager.ResourceData resourceData = new Minonex.ResourceManager.ResourceData();
					resourceData.id = Minonex.CP.Lib.WWPGlobals.DefaultServerID;
					WVH.IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
					_resource = conn.GetResource(resourceData, true);
				}
				catch (Exception exception) {
					SetSessionErrorMessage(_("Unable to retrieve server."), exception);
					Response.Redirect(Minonex.CP.Lib.Globals.ISPAdminPath + "/appliance/resources/overview.aspx");
				}
				return _resource;
			}

			set { _resource = value; }
		}
	}
}
