using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.ControlPanel.Controls
{
	/// <summary>
	/// Edits the name and description of a section group.
	/// </summary>
	public class GroupEditControl : System.Web.UI.UserControl
	{
		/// <summary>
		/// -1 marks a new group; any other value is treated as an existing group to edit.
		/// </summary>
		private int groupID = -1;
		private ApplicationType applicationType;
		
		public int GroupID
		{
			get{return groupID;}
			set{groupID=value;}
		}
		public ApplicationType ApplicationType
		{
			get{return applicationType;}
			set{applicationType=value;}
		}
		public string CurrentGroupName
		{
			get
			{
				return this.GroupName.Text;
			}

		}
		protected CommunityServer.Controls.ResourceLabel Resourcelabel2;
		protected System.Web.UI.WebControls.RequiredFieldValidator ForumGroupNameValidator;
		protected System.Web.UI.WebControls.TextBox GroupName;
		protected CommunityServer.Controls.FormLabel Formlabel1;
		protected System.Web.UI.WebControls.TextBox GroupDesc;
		protected CommunityServer.Controls.FormLabel tt;

		private bool IsNew
		{
			get
			{
				return this.GroupID == -1;
			}
		}

		private bool IsEdit;

		/// <summary>An existing group that holds no sections.</summary>
		public bool AllowDelete
		{
			get
			{
				Group g = IsNew ? null : CurrentSectionGroup();
				return g != null && !g.HasSections;
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{

			if (! Page.IsPostBack) {
				this.BindData();
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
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


		/// <summary>
		/// Looks up the Group implementation class based on the ApplicationType passed into this control
		/// </summary>
		protected Group CurrentSectionGroup()
		{
			CSContext ctx = CSContext.Current;
			switch (this.ApplicationType)
			{
				case ApplicationType.Weblog:
					// Each application type needs its own admin right before a group is loaded, so
					// both binding and saving throw AccessDenied for other users.
					if (!ctx.User.IsBlogAdministrator)
						throw new CSException(CSExceptionType.AccessDenied);

					return WeblogGroups.GetWeblogGroup(groupID, false, true, true);

				case ApplicationType.MediaGallery :
					if (!ctx.User.IsMediaGalleryAdministrator)
						throw new CSException(CSExceptionType.AccessDenied);

					return CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleryGroup(GroupID, false, true);
					
				case ApplicationType.Hub:
					if (!ctx.User.IsAdministrator)
						throw new CSException(CSExceptionType.AccessDenied);

					return HubGroups.GetHubGroup(groupID, false, true, true);
			}

			// An unlisted application type yields null, which makes Save create a new group.
			return null;
		}

		/// <summary>
		/// Run for the edit screen when it first loads, sees if it has a key to binde to or not
		/// </summary>
		protected void BindData()
		{
			
			Group g = CurrentSectionGroup();
			if (g != null)
			{
				LoadGroup(g);
			}

		}
/// <summary>
		/// Loads the UI for the group data passed into this control
		/// </summary>
		protected virtual void LoadGroup(Group group)
		{
			GroupName.Text = group.Name;
			GroupDesc.Text = group.Description;
		}

		/// <summary>
		/// Saves the UI back to the DB.  Returns whether it saved or not.
		/// </summary>
		public bool Save()
		{
			if(this.Page.IsValid)
			{
				Group g = CurrentSectionGroup();
				if(g == null)
				{
					g = new Group(this.GroupName.Text.Trim());
					g.ApplicationType = ApplicationType;
				}
				return SaveGroup(g);
			}
			return false;
		}

		/// <summary>
		/// This method actually saves the data back to the DB (based on whether it needs to insert or update the record).
		/// </summary>
		protected virtual bool SaveGroup(Group group)
		{

			group.Name = GroupName.Text.Trim();
			group.Description = GroupDesc.Text.Trim();

			foreach (Group currentGroup in this.GetGroups())
			{
				// Names match ignoring case; the GroupID check lets a group keep its own name when
				// edited.
				if (currentGroup.Name.ToLower() == group.Name.ToLower() && currentGroup.GroupID != group.GroupID)
				{
					// Marking the validator invalid shows the duplicate name error and makes the
					// later Page.IsValid check fail.
					ForumGroupNameValidator.IsValid = false;
					return false;
				}
			}
			if (Page.IsValid)
			{
				if (this.IsNew)
				{
					Groups.AddGroup(group);
				}
				else
				{
					Groups.UpdateGroup(group);
				}
				// After a save, IsEdit is passed to the group lookups so the reload below asks for
				// fresh values.
				IsEdit = true;
								
				GetGroups();// forcing it to reload with new values

				return true;
			}
			return false;
		}
		
		/// <summary>
		/// This method returns a list of Groups based on what implementation of Group this control is being used with.
		/// </summary>
		protected List<Group> GetGroups()
		{
			switch (this.ApplicationType)
			{
				case ApplicationType.Weblog:
					return WeblogGroups.GetWeblogGroups(false, true, IsEdit);
				case ApplicationType.MediaGallery :
					return CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleryGroups(false, true, IsEdit);
				case ApplicationType.Hub:
					return HubGroups.GetHubGroups(false, true, IsEdit);
				// GetGroups throws for unsupported types, so SaveGroup fails there even though
				// CurrentSectionGroup only returns null.
				default :
					throw new ArgumentOutOfRangeException(string.Format("The application type {0} is not supported!" , this.ApplicationType.ToString()));
			}
			
		}

	}
}
