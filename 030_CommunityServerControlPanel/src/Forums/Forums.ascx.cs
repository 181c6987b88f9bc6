/*
 * Control-panel page listing the forums the current user may administer, optionally narrowed to
 * the forum group in the GroupID query value. On first load it fills the group drop-down, selects
 * the requested group, builds the filtered, group-sorted list and binds it. A group change or Add
 * redirects with the selected GroupID, and Delete removes a forum and rebinds. Weblog and Media
 * forums cannot be deleted from here: their button is disabled at bind time and the delete command
 * checks the type again.
 */
using System;
using System.IO;
using System.Data;

using CommunityServer.Controls;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.Components;
using CommunityServer.ControlPanel.UI;
using System.Collections.Generic;
using CommunityServer.Discussions.Components;
using System.Collections.ObjectModel;
using ResourceLinkButton = CommunityServer.ControlPanel.Controls.ResourceLinkButton;
using ResourceButton = CommunityServer.ControlPanel.Controls.ResourceButton;

namespace CommunityServer.ControlPanel.Forums
{
	public class Forums : BaseForumPage
	{
		/// <summary>
		/// Read once per page instance; -1 means no group filter and matches the "-1" item added to
		/// AdminGroupList.
		/// </summary>
		private int groupId = CSContext.Current.GetIntFromQueryString("GroupID", -1);
		
		protected ResourceLinkButton AddButton;
		protected System.Web.UI.WebControls.Repeater ForumList;
		protected System.Web.UI.WebControls.DropDownList AdminGroupList;

		protected override void OnInit(EventArgs e)
		{			
			AddButton.Click += new EventHandler(AddButton_Click);
			ForumList.ItemCommand += new System.Web.UI.WebControls.RepeaterCommandEventHandler(ForumList_ItemCommand);
			ForumList.ItemDataBound += new System.Web.UI.WebControls.RepeaterItemEventHandler(ForumList_ItemDataBound);
			AdminGroupList.SelectedIndexChanged += new EventHandler(AdminGroupList_SelectedIndexChanged);
			Load += new EventHandler(Page_Load);
			
			base.OnInit(e);
		}
		
		void ForumList_ItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
		{
			// Header, footer and separator rows carry no forum, so only data rows are handled.
			if (e.Item.ItemType != System.Web.UI.WebControls.ListItemType.AlternatingItem && e.Item.ItemType != System.Web.UI.WebControls.ListItemType.Item)
				return;
			
			ResourceButton deleteButton = e.Item.FindControl("DeleteButton") as ResourceButton;
			Section forum = e.Item.DataItem as Section;
			
			if (deleteButton == null)
				return;
			
			if (forum != null && forum.ForumType != CommunityServer.Components.ForumType.Weblog && forum.ForumType != CommunityServer.Components.ForumType.Media)
				deleteButton.Enabled = true;
			else
				deleteButton.Enabled = false;			
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if( !Page.IsPostBack )
			{
				BindGroupList();
				ConfigurePage();
				BuildGrid();
				ForumList.DataBind();
			}
		}

		private void BindGroupList()
		{
			List<Group> groups = ForumGroups.GetForumGroups(true, true, false);
			
			foreach (Group group in groups)
			{
				AdminGroupList.Items.Add(new System.Web.UI.WebControls.ListItem(group.Name, group.GroupID.ToString()));
			}
			// Inserted after the groups so it lands at index 0, above them, as the unfiltered
			// choice.
			AdminGroupList.Items.Insert(0, new System.Web.UI.WebControls.ListItem(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Forums_Home_ForumGroup"), "-1"));
		}
		
		private void ConfigurePage()
		{
			// If the query's GroupID has no matching item, the list keeps its default selection,
			// the first item.
			System.Web.UI.WebControls.ListItem groupItem = AdminGroupList.Items.FindByValue(this.groupId.ToString());

			if(groupItem != null) 
				groupItem.Selected = true;
		}
		
		/// <summary>
		/// Only sets DataSource; callers must call DataBind afterwards.
		/// </summary>
		protected void BuildGrid()
		{
			List<Section> forums = GetForums();
			
			Collection<Forum> forumPermissionsChecker = new Collection<Forum>();
			foreach (Section forum in forums)
			{
				forumPermissionsChecker.Add(forum as Forum);
			}
			
			// Keeps only forums on which the current user holds Administer permission.
			forumPermissionsChecker = CommunityServer.Discussions.Components.Forums.FilterByAccessControl(forumPermissionsChecker, Permission.Administer, CSContext.Current.User);
			
			forums.Clear();
			
			foreach (Forum forum in forumPermissionsChecker)
			{
				forums.Add(forum);
			}
			
			// Orders rows by group name using string.Compare, which compares by the current
			// culture.
			forums.Sort((f1, f2) => string.Compare(f1.GroupName, f2.GroupName));
			ForumList.DataSource = forums;
		}
		
		protected List<Section> GetForums()
		{
			PagedSet<Forum> forums = CommunityServer.Discussions.Components.Forums.GetForums(true, false, false, false);
			
			List<Section> allForums = new List<Section>();
			foreach (Forum forum in forums.Items)
			{
				allForums.Add(forum);
			}
			
			List<Section> tempForums = new List<Section>();
			
			// With no group filter, every forum except the one with SectionID 0 is kept; otherwise
			// only forums whose GroupID equals groupId are kept.
			if (this.groupId == -1)
			{
				foreach (Forum forum in allForums)
				{
					if (forum.SectionID == 0)
						continue;
					
					tempForums.Add(forum);
				}
			}
			else
			{
				foreach (Forum forum in allForums)
				{
					if (forum.GroupID == this.groupId)
						tempForums.Add(forum);
				}
			}
	
			return tempForums;
		}

		private void AdminGroupList_SelectedIndexChanged(object sender, EventArgs e)
		{
			string newUrl = "{0}?GroupID={1}";
			// Reloading with GroupID in the query lets groupId pick up the new group on the next
			// request.
			newUrl = String.Format(newUrl, Request.Path, AdminGroupList.SelectedValue);
			
			Response.Redirect(newUrl);
		}
		
		private void AddButton_Click(object sender, EventArgs e)
		{
			string url = ForumUrls.Instance().ControlPanel_NewForum;
			url = String.Format("{0}?GroupID={1}", url, AdminGroupList.SelectedValue);
			CSContext.Current.Context.Response.Redirect(url);
		}

		private void ForumList_ItemCommand(object source, System.Web.UI.WebControls.RepeaterCommandEventArgs e)
		{
			if (e.CommandName != "Delete")
				return;
			
			CommunityServer.Discussions.Components.Forum forum = CommunityServer.Discussions.Components.Forums.GetForum(Globals.SafeInt(e.CommandArgument.ToString(), 0), false, true);
			
			// The type is checked again here, so Weblog and Media forums are skipped even if a
			// Delete command arrives for one.
			if (forum != null && forum.ForumType != CommunityServer.Components.ForumType.Weblog && forum.ForumType != CommunityServer.Components.ForumType.Media)
			{
				CommunityServer.Discussions.Components.Forums.Delete(forum);
				// Rebuilds and rebinds so the deleted forum disappears in this response.
				BuildGrid();
				ForumList.DataBind();
			}
		}
	}
}
