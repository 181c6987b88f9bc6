/*
 * Lists weblog groups in a repeater and enables each row's delete button only when that group has
 * no child sections. The list is bound once on the first load. When a row posts a "Delete"
 * command, the group is removed and the grid is rebuilt and rebound in the same request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;
using ResourceButton = CommunityServer.ControlPanel.Controls.ResourceButton;

namespace CommunityServer.ControlPanel.BlogAdmin
{
    public class GroupsPage : ControlPanel.UI.BaseBlogAdminPage
	{
        private const string EditGroupUrl = "GroupForm.aspx?GroupID={0}";

        protected Repeater theGroups;
		protected CheckBox chkConfirmInsert;
		protected CheckBox chkConfirmUpdate;
		protected CheckBox chkConfirmDelete;

		private bool IsEdit = true;

        private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				BuildGrid();
				theGroups.DataBind();
            }
        }

		private void BuildGrid()
		{
			// Only sets the data source, so every caller must call DataBind afterwards, as
			// Page_Load and the delete handler do.
			theGroups.DataSource = WeblogGroups.GetWeblogGroups(false,true,IsEdit);
		}
		#region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
		{
			theGroups.ItemDataBound += theGroups_ItemDataBound;
			theGroups.ItemCommand += theGroups_ItemCommand;
			this.Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
		}
		#endregion

		#region Handle Resource Focus
		private void theGroups_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			// Header, footer and separator items carry no Group, so only data rows are processed.
			if (e.Item.ItemType != ListItemType.Item
				&& e.Item.ItemType != ListItemType.AlternatingItem)
				return;
			ResourceButton DeleteButton = e.Item.FindControl("DeleteButton") as ResourceButton;
			Group g = e.Item.DataItem as Group;

			if (DeleteButton == null)
			{
				return;
			}
			// A missing data item also leaves the button disabled, so a group can be deleted only
			// when it has no child sections left.
			if (g != null && !WeblogGroups.HasChildSections(g.GroupID))
			{
				DeleteButton.Enabled = true;
			}
			else
			{
				DeleteButton.Enabled = false;
			}
		}

		#endregion

		private void theGroups_ItemCommand(object source, RepeaterCommandEventArgs e)
		{
			if (e.CommandName != "Delete")
				return;

			// A command argument that isn't a number becomes 0 through SafeInt. The lookup for
			// that ID then decides whether anything is deleted.
			Group g = WeblogGroups.GetWeblogGroup(Globals.SafeInt(e.CommandArgument.ToString(), 0), false, false);
			if (g != null)
			{
				Groups.DeleteGroup(g);
				WeblogGroups.GetWeblogGroups(true, true, true);
                BuildGrid();
				theGroups.DataBind();
			}

		}
	}
}
