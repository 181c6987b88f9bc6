/*
 * Renders the site-admin home page by walking the command bars of the organization control panel
 * and appending each as a CommandControlPanel. The per-service shortcut panels from
 * PrepareServices go just before the bar whose ID is "reports", followed by any ISP-customized
 * HTML. PrepareServices builds one ControlPanel per service of the working site. Each panel has a
 * row of service-level shortcut icons and one row per component, and every link carries the
 * relevant keys in its query string.
 */
namespace Minonex.CP.siteadmin
{
	using System;
	using System.Web;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.Controls;

	using Minonex.CP.Lib;
	using Minonex.WVH;
	using ServiceFrontendPlugin = Minonex.WVH.ServiceFrontendPlugin;
	using Minonex.CP.Lib.Commands;

	/// <summary>
	/// The Home page
	/// </summary>

	public class HomePage : SiteAdminPage
	{

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Everything is collected into one Html and handed to SetHtml once at the end.
		/// </summary>
		public override void RenderForm()
		{
			Html h = new Html();
			CommandBar commandBar = CommandGlobals.OrgAdminControlPanel;
			foreach (CommandBar cb in commandBar.CommandBars)
			{
				// Service panels appear only if a bar with ID "reports" exists; with no such bar,
				// none are rendered.
				if (cb.ID == "reports")
				{
					h += PrepareServices();
				}					
				h += new CommandControlPanel(cb);            
			}            

			// A null result means no customization, so nothing is appended; otherwise the string
			// is added after a line break as a literal control.
			String ispString=BrandingHelper.GetISPCustomizedHtml("siteadmin");
			if (ispString!=null)
			{
                h += new System.Web.UI.LiteralControl("<br>" + ispString);
			}
            
			SetHtml(h);

		}

		private Html PrepareServices()
		{
			Html result = new Html();
			SiteInfo siteInfo = Globals.WorkingSiteInfo();
			// Used for any shortcut link whose Image is null or empty.
			string LD_DEFAULT_ICON = Minonex.CP.Lib.Globals.IconPath + "Service-default.gif";

			foreach (VirtualServiceInfo vsInfo in siteInfo.Services)
			{
                // A service with no components is skipped entirely, even if the service itself
                // offers shortcut links.
                if (vsInfo.VirtualServiceComponents.Length == 0)
                    continue;

				bool serviceOn = vsInfo.VirtualService.CurrentStatus;
				string serviceTitle = _(vsInfo.VirtualService.ServiceDisplayName);
				// On an appliance every panel gets the same fixed heading instead of the service's
				// display name.
				if (Globals._IsAppliance()) {
					serviceTitle = _("MSGID_23"); // heading for shortcut links
				}
				Minonex.Lib.UI.ControlPanel controlPanel = new Minonex.Lib.UI.ControlPanel();
				if (serviceOn)
				{
					controlPanel.Title = serviceTitle;
				}
				else
				{
					// A stopped service keeps its title, wrapped in a localized template that
					// takes it as the argument.
					controlPanel.Title = string.Format(_("MSGID_260CB3EB"), serviceTitle);
				}

				// Stays true unless at least one icon is added; a panel without icons is dropped.
				bool lbl_Empty = true;
				// This next step is an expensive step because it creates a 
				// reference to an object that probably will never get used.
				ServiceComponentID serviceCmpntID = new ServiceComponentID(vsInfo.VirtualService.ServiceName, vsInfo.VirtualService.ServiceVersion);
									
				ServiceFrontendPlugin.IVirtualService virtualSrvcNG = Minonex.CP.services.ServiceManager.GetVirtualService(vsInfo);
				if (virtualSrvcNG != null)
				{
					ServiceFrontendPlugin.ShortcutLink[] links = virtualSrvcNG.ShortcutURLs;

					if (links != null && links.Length > 0)
					{
						ServiceKey serviceKey = vsInfo.ServiceID;
						VirtualServiceKey vsKey = vsInfo.VirtualService.VirtualServiceID;

						ControlPanelRow row = controlPanel.AddItemRow();
						row.Enabled = serviceOn;

						foreach (ServiceFrontendPlugin.ShortcutLink link in links)
						{
							Uri uri = new Uri(this.Request.Url, link.Url);
							// The request URL is used only to test whether the link already has a
							// query. For example, "edit.aspx" becomes "edit.aspx?sid=5&vsid=9",
							// while "edit.aspx?x=1" becomes "edit.aspx?x=1&sid=5&vsid=9".
							string argString = uri.Query == "" ? "?" : "&";
							
							// The link's own Url is kept, so a relative link stays relative.
							string url = string.Format("{0}{1}sid={2}&vsid={3}", link.Url, argString, serviceKey.ID, vsKey.ID);
							
							ControlPanelIcon icon = new ControlPanelIcon();
							icon.Text = link.Text;
							icon.NavigationUrl = url;
							if (link.Image != null && link.Image != string.Empty)
							{
                                icon.Image = link.Image;
							}
							else
							{
								icon.Image = LD_DEFAULT_ICON;
							}
							icon.Enabled = serviceOn;
							icon.Target = link.Target;
							row.AddItem(icon);
							lbl_Empty = false;
						}
					}
				}

				foreach (VirtualServiceComponentData vscInfo in vsInfo.VirtualServiceComponents)
				{
					ServiceComponentID serviceCID = new ServiceComponentID(vscInfo.Name, vscInfo.Version);
					
					ServiceFrontendPlugin.IVirtualServiceComponent virtualScNG = Minonex.CP.services.ServiceManager.GetVirtualServiceComponent(vscInfo);
					if (virtualScNG != null)
					{
						// A component counts as on only when both its own status and its service's
						// status are on.
						bool component1On = (virtualScNG.VirtualServiceComponentData.CurrentStatus ? serviceOn : false);
						ServiceFrontendPlugin.ShortcutLink[] links = virtualScNG.ShortcutURLs;

						// An empty array still adds a titled row, but it leaves lbl_Empty
						// unchanged, so that row alone does not keep the panel.
						if (links != null)
						{
							ServiceKey serviceKey = vscInfo.ServiceID;
							VirtualServiceKey vsKey = vscInfo.VirtualServiceID;
							ServiceComponentKey serviceCKey = vscInfo.ServiceComponentID;
							VirtualServiceComponentKey vsCKey = vscInfo.VirtualServiceComponentID;

							ControlPanelRow row = controlPanel.AddItemRow();

							if (component1On)
							{
								row.Title = _(vscInfo.DisplayName);
							}
							else
							{
								row.Title = string.Format(_("MSGID_260CB3EB"), _(vscInfo.DisplayName));
							}
							row.Enabled = component1On;

							foreach (ServiceFrontendPlugin.ShortcutLink link in links)
							{
								Uri uri = new Uri(this.Request.Url, link.Url);
								string argString = uri.Query == "" ? "?" : "&";
							
								// Component links carry both component keys as well as the service
								// keys.
								string url = string.Format("{0}{1}scid={2}&vscid={3}&sid={4}&vsid={5}",
									link.Url, argString, serviceCKey.ID, vsCKey.ID, serviceKey.ID, vsKey.ID);

								ControlPanelIcon icon = new ControlPanelIcon();
								icon.Text = link.Text;
								icon.NavigationUrl = url;
								if (link.Image != null && link.Image != string.Empty)
								{
                                    icon.Image = link.Image;
								}
								else
								{
									icon.Image = LD_DEFAULT_ICON;
								}
								icon.Enabled = component1On;
								icon.Target = link.Target;
                                row.AddItem(icon);								
								lbl_Empty = false;
							}
						}
					}
				}

				if (!lbl_Empty)
				{
					result += controlPanel;
					// Each kept panel is followed by a vertical spacer.
					result += new SpacerVertical();
				}
			}

			return result;
		}

		#region Web Form Designer generated code

		/// <summary>
		/// Raise the Init event
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			// The Load handler is attached before the base Init runs, so Page_Load is wired for
			// this request.
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
