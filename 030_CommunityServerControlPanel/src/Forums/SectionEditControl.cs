/*
 * Edits the forum object the host puts in Section. OnLoad fills the fields on the first request
 * only. OnPreRender passes SectionID to the permission list and shows the list only for a saved
 * forum. Save writes the fields back, then adds or updates the forum. SectionID lives in view
 * state and survives postbacks; Section, GroupID and ParentSectionID do not, and must be set on
 * each request.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Discussions.Components;

namespace CommunityServer.ControlPanel.Forums
{
	/// <summary>
	/// Edits a forum: name, description, group, active and moderated state, and (once it exists) the
	/// per-role permissions. SectionID -1 creates a forum under GroupID and ParentSectionID.
	/// </summary>
	public class SectionEditControl : BaseControl
	{
		protected TextBox SectionName;
		protected TextBox SectionDesc;
		protected YesNoRadioButtonList ynIsActive;
		protected YesNoRadioButtonList ynIsModerated;
		protected DropDownList AdminGroupList;
		protected SectionPermissionListAdminControl PermissionList;

		public Forum Section { get; set; }
		public int ParentSectionID { get; set; }
		public int GroupID { get; set; }

		public int SectionID
		{
			get
			{
				object o = ViewState["SectionID"];
				// When unset it is -1, which means a new forum.
				return o == null ? -1 : (int)o;
			}
			set { ViewState["SectionID"] = value; }
		}

		/// <summary>An existing forum that is none of the special forums the site keeps for itself.</summary>
		public bool AllowDelete
		{
			get
			{
				// Every condition must hold: the forum is saved and loaded, it is neither of the
				// two listed forum types, and the current user is a forum administrator.
				return SectionID > 0 && Section != null && Section.ForumType != ForumType.ForumSolution
					&& Section.ForumType != ForumType.AlbumFeedbackForum && CSContext.Current.User.IsForumAdministrator;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Without a Section no field is filled, even for a new forum.
			if (Page.IsPostBack || Section == null)
				return;

			// The preselected group is GroupID, not the forum's own GroupID.
			SectionForms.BindGroups(AdminGroupList, ForumGroups.GetForumGroups(true, true, false), GroupID);

			SectionName.Text = Globals.HtmlDecode(Section.Name);
			SectionDesc.Text = Section.Description;
			// A new forum is shown as active.
			ynIsActive.SelectedValue = SectionID <= 0 || Section.IsActive;
			ynIsModerated.SelectedValue = Section.IsModerated;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (PermissionList != null)
			{
				PermissionList.SectionID = SectionID;
				PermissionList.Visible = SectionID > 0;
			}
		}

		public bool Save()
		{
			// Page.IsValid needs validation to have run in this request.
			if (!Page.IsValid || Section == null)
				return false;

			Forum forum = Section;
			forum.Name = SectionName.Text.Trim();
			forum.Description = SectionDesc.Text.Trim();
			forum.IsActive = ynIsActive.SelectedValue;
			forum.IsModerated = ynIsModerated.SelectedValue;
			forum.GroupID = Globals.SafeInt(AdminGroupList.SelectedValue, GroupID);
			GroupID = forum.GroupID;

			if (SectionID <= 0)
			{
				// A ParentSectionID of 0 or below makes the forum top level (parent 0).
				forum.ParentID = ParentSectionID > 0 ? ParentSectionID : 0;
				forum.SettingsID = CSContext.Current.SiteSettings.SettingsID;
				// The new ID goes into view state, so a later Save on a postback updates this
				// forum instead of adding another.
				SectionID = CommunityServer.Discussions.Components.Forums.Add(forum);
			}
			else
				CommunityServer.Discussions.Components.Forums.Update(forum);
			return true;
		}
	}
}
