/*
 * Control panel page for ad settings: whether ads are on, whether inline ad controls are allowed,
 * and a list of selected roles. When AdsConfiguration is file-only, the page shows a notice and
 * neither loads nor saves any values.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using CommunityServer.Components;
using CommunityServer.ControlPanel.UI;

namespace CommunityServer.ControlPanel.Tools
{
	public class ManageAds : BaseToolsPage
	{
		protected CheckBox enableAds;
		protected CheckBox enableInline;
		protected CheckBoxList rolelist;
		protected Controls.ResourceLinkButton SaveButton;
		protected Controls.ConfigOKStatusMessage Status;
		protected Controls.FileOnlyStatusMessage FOStatus;
		protected Controls.ControlPanelSelectedNavigation SelectedNavigation1;
		protected Controls.ResourceControl RegionTitle;
		protected Controls.ResourceControl Resourcecontrol1;
		protected Controls.HelpIcon Helpicon1;
		protected Controls.FormLabel Formlabel3;
		protected Controls.HelpIcon Helpicon3;
		protected Controls.FormLabel Formlabel2;
		protected Controls.HelpIcon Helpicon2;
		protected Controls.FormLabel Formlabel1;
		protected PlaceHolder OptionHolder;

		override protected void OnInit(EventArgs e)
		{
			this.Load += new System.EventHandler(this.Page_Load);
			InitializeComponent();
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				// Settings are read only on the first request; postbacks keep the checkbox states
				// the user posted.
				AdsConfiguration config = AdsConfiguration.Instance(false);
				if (config.FileOnly)
				{
					FOStatus.Visible = true;
					OptionHolder.Visible = false;
					return;
				}
				this.enableAds.Checked = config.Enabled;
				this.enableInline.Checked = config.AllowInlineControl;
				string[] roles = Roles.GetRoleNames();

				foreach (string role in roles)
				{
					// Role values are lowercased, so saved roles match regardless of case. For
					// example, a stored "Editors" selects the item for role Editors through its
					// value editors.
					ListItem li = new ListItem(role, role.ToLower());
					rolelist.Items.Add(li);
				}

				if (config.Roles != null)
				{
					foreach (string role in config.Roles)
					{
						ListItem li = rolelist.Items.FindByValue(role.ToLower());
						if (li != null)
							li.Selected = true;
					}
				}
			}
		}

		private void InitializeComponent()
		{
			SaveButton.Click += new EventHandler(this.SaveButton_Click);
		}

		private void SaveButton_Click(object sender, EventArgs e)
		{
			AdsConfiguration config = AdsConfiguration.Instance(false);
			// A file-only configuration is left untouched, so the button then does nothing.
			if (!config.FileOnly)
			{
				config.Enabled = this.enableAds.Checked;
				config.AllowInlineControl = this.enableInline.Checked;

				// Only checked items are kept, as their lowercased values, and they replace the
				// whole saved role list.
				ArrayList al = new ArrayList();
				foreach (ListItem item in rolelist.Items)
				{
					if (item.Selected)
						al.Add(item.Value);
				}

				config.Roles = (string[])al.ToArray(typeof(string));

				Status.Visible = true;
				config.Save();
			}
		}
	}
}
