/*
 * Creates or edits a file-gallery folder group in a modal form. The GroupID query value decides
 * the case: 0 or below means a new group, otherwise the group is loaded and its name and
 * description fill the boxes on first load. Saving re-reads the group and rejects a name that
 * matches another group's name, ignoring case. It then adds or updates the group and closes the
 * modal on success. Only file administrators may load a group; everyone else gets an exception.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Files.Components;
using Style=CommunityServer.Controls.Style;
using ResourceLinkButton = CommunityServer.ControlPanel.Controls.ResourceLinkButton;
using ResourceLabel = CommunityServer.ControlPanel.Controls.ResourceLabel;
using Content = CommunityServer.ControlPanel.Controls.Content;
using FormLabel = CommunityServer.ControlPanel.Controls.FormLabel;

namespace CommunityServer.ControlPanel.FileAdmin
{
	/// <summary>
	/// FileGallery group form
	/// </summary>
	public class FolderGroupForm : BaseFilesAdminPage
	{
		protected Style ControlPanelStyle;
		protected FormLabel tt;
        protected FormLabel Formlabel1;
        protected Content bcr;
		protected CommunityServer.ControlPanel.Controls.Container MPContainer;
		protected ResourceLabel Resourcelabel2;
		protected System.Web.UI.WebControls.RequiredFieldValidator ForumGroupNameValidator;

		protected System.Web.UI.WebControls.TextBox GroupName;
		protected System.Web.UI.WebControls.TextBox GroupDesc;

		int groupID;
		bool IsEdit;
		protected ResourceLinkButton Save;
		private ApplicationType applicationType = ApplicationType.FileGallery;

		private bool IsNew
		{
			get
			{
				// Example: with no GroupID in the query string, groupID is -1, so the form treats
				// the group as new.
				return (groupID <= 0);
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			CSContext csContext = CSContext.Current;

			// Read on every request, postbacks included, so Save_Click works on the same group as
			// the first load.
			groupID = csContext.GetIntFromQueryString("GroupID", -1);

			if (!Page.IsPostBack)
			{
				BindData();
			}

			if (IsNew)
				Head.AddTitle(Components.ResourceManager.GetString("CP_FilesAdmin_FolderGroup_Title_New"), Context);
			else
				Head.AddTitle(Components.ResourceManager.GetString("CP_FilesAdmin_FolderGroup_Title_Existing"), Context);
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
			Save.Click += new EventHandler(Save_Click);
		}

		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}

		protected void BindData()
		{
			Group group = CurrentSectionGroup();

			if (group != null)
				LoadGroup(group);
		}

		protected Group CurrentSectionGroup()
		{
			CSContext csContext = CSContext.Current;

			// Throws for anyone who is not a file administrator. Both BindData and Save_Click go
			// through this check.
			if (csContext.User.IsFileAdministrator)
				return Folders.GetFolderGroup(groupID,false,true);
			else
				throw new CSException(CSExceptionType.UnknownAuthLevel);
		}

		/// <summary>
		/// Loads the specified group.
		/// </summary>
		/// <param name="group">The section group.</param>
		protected virtual void LoadGroup(Group group)
		{
			GroupName.Text = group.Name;
			GroupDesc.Text = group.Description;
		}

		#region event Handlers

		void Save_Click(object sender, System.EventArgs e)
		{
			if ( Page.IsValid )
			{
				Group group = CurrentSectionGroup();

				if (group == null)
				{
					// When no existing group is found, a new one is built from the trimmed name
					// and tagged with the FileGallery application type.
					group = new Group(GroupName.Text.Trim());
					group.ApplicationType = applicationType;
				}

				if (SaveGroup(group))
				{
					CommunityServer.Controls.Modal.ClosePage(Page);
				}

			}
		}

		#endregion

		/// <summary>
		/// Saves the specified group.
		/// </summary>
		/// <param name="group">The group.</param>
		/// <returns></returns>
		protected virtual bool SaveGroup(Group group)
		{
			group.Name = GroupName.Text.Trim();
			group.Description = GroupDesc.Text.Trim();

			foreach (Group secGroup in GetGroups())
				if (secGroup.Name.ToLower() == group.Name.ToLower() && secGroup.GroupID != group.GroupID)
				{
					ForumGroupNameValidator.IsValid = false;
					return false;
				}

			// Page.IsValid also covers the page's other validators, such as the required group
			// name.
			if (Page.IsValid)
			{
				if (IsNew)
					Groups.AddGroup(group);
				else
					Groups.UpdateGroup(group);

				IsEdit = true;
				GetGroups();
				return true;
			}

			return false;
		}

		protected System.Collections.Generic.List<Group> GetGroups()
		{
			return Folders.GetFolderGroups(true, true, IsEdit);
		}

	}
}
