/*
 * Edits the REST settings: an on/off switch and the roles allowed. Page_Load fills the checkbox
 * list with every role name, using lowercase values, and ticks the roles already in the
 * configuration. SaveButton_Click saves the checked values back. File-only configuration hides the
 * options and skips saving.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CommunityServer.ControlPanel;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using CommunityServer.WebServices.Services.Common;

namespace CommunityServer.ControlPanel.Tools 
{
	public class ManageRest : BaseToolsPage 
	{
		protected YesNoRadioButtonList enableRest;
		protected CheckBoxList rolelist;
		protected ResourceLinkButton SaveButton;
		protected FileOnlyStatusMessage FOStatus;
		protected PlaceHolder OptionHolder;
		protected ConfigOKStatusMessage Status;

		protected override void OnInit(EventArgs e)
		{
			this.Load += new EventHandler(Page_Load);
			// Wires the Save click handler in OnInit, so it is attached before postback events are
			// raised.
			InitializeComponent();
			base.OnInit(e);
		}


		private void Page_Load(object sender, EventArgs e)
		{
			if (!Page.IsPostBack) 
			{
				//if they already have a file, don't allow to change...
				//they have to go delete the file first
				RestConfiguration config = RestConfiguration.Instance(false);
				if (config.FileOnly)	//Can't set values if there is already an External File
				{
					FOStatus.Visible = true;
					OptionHolder.Visible = false;
				}
				else
				{
					enableRest.SelectedValue = config.Enabled;
                    string[] roles = Roles.GetRoleNames();
                    foreach (string roleName in roles)
                    {
                        // Lowercase values make the matching below case-insensitive, so a stored
                        // "Administrators" ticks the "administrators" item.
                        ListItem item = new ListItem(roleName, roleName.ToLower());
                        rolelist.Items.Add(item);
                    }

                    if (config.Roles != null)
                    {
                        foreach (string selectedRole in config.Roles)
                        {
                            ListItem theRole = rolelist.Items.FindByValue(selectedRole.ToLower());
                            // A configured role that no longer exists finds no item and is
                            // skipped. Because saving writes only checked items, it is dropped on
                            // the next save.
                            if (theRole != null)
                            {
                                theRole.Selected = true;
                            }
                        }
                    }
				}
			}
		}

		private void InitializeComponent()
		{    
			this.SaveButton.Click += new EventHandler(this.SaveButton_Click);
		}

		private void SaveButton_Click(object sender, EventArgs e) 
		{
			RestConfiguration config = RestConfiguration.Instance(false);
			//don't even save if using external file!
			if (config.FileOnly == false) 
			{
				config.Enabled = enableRest.SelectedValue;

                ArrayList selectedRoles = new ArrayList();
                foreach (ListItem item in rolelist.Items)
                {
                    if (item.Selected)
                    {
                        // Stores the lowercase value, not the display text.
                        selectedRoles.Add(item.Value);
                    }
                }

                // With nothing checked, this saves an empty array, not null.
                config.Roles = (string[])selectedRoles.ToArray(typeof(string));
                
				Status.Visible = true;
				config.Save();
			}
		}
	}
}
