/*
 * Lets an administrator choose which roles are stored in the site's CreateHubsRoles setting. On
 * the first request the check box list is filled with every role name, and each item's value is
 * the lowercased name. Items whose value matches a stored role are ticked. The save handler
 * collects the ticked values, writes them back to the site settings, saves them and shows a status
 * message.
 */
using System;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;
using System.Security.Cryptography;
using System.Web;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.Controls;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;

namespace CommunityServerWeb.ControlPanel.HubAdmin
{
	public class HubPermissions : BaseHubAdminPage
	{
		#region Protected
		protected CheckBoxList rolelist;
		protected LinkButton SaveButton;
		protected CommunityServer.ControlPanel.Controls.ConfigOKStatusMessage Status;

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		#endregion

		/// <summary>
		/// Handles the Load event of the Page control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// The list is built only on the first request so that the posted ticks survive for
			// SaveButton_Click, which runs after Load.
			if (!Page.IsPostBack)
			{
				string[] roles = Roles.GetRoleNames();
				foreach (string role in roles)
				{
				    ListItem item = new ListItem(role, role.ToLower());
					rolelist.Items.Add(item);
				}

				if(CurrentCSContext.SiteSettings.CreateHubsRoles != null)
				{
					foreach(string role in CurrentCSContext.SiteSettings.CreateHubsRoles)
					{
						// Stored roles are lowercased before the lookup, so a stored "Admins"
						// matches the item with value "admins". A stored role with no matching
						// item is skipped.
						ListItem item = rolelist.Items.FindByValue(role.ToLower());
						if(item != null)
							item.Selected = true;
					}
				}
			}
		}

		private void InitializeComponent()
		{
			SaveButton.Click += new System.EventHandler(SaveButton_Click);
			Load += new System.EventHandler(Page_Load);
		}

		private void SaveButton_Click(object sender, EventArgs e)
		{
			ArrayList roles = new ArrayList();
			foreach(ListItem li in rolelist.Items)
				if (li.Selected) roles.Add(li.Value);

			CurrentCSContext.SiteSettings.CreateHubsRoles = (string[])roles.ToArray(typeof(string));
			SiteSettingsManager.Save(CurrentCSContext.SiteSettings);

			Status.Visible = true;
		}
	}
}
