/*
 * Page for creating or editing a forum, depending on the SectionID query value. OnInit reads the
 * ID early to set the matching navigation item. Page_Load runs on postbacks too; it checks that
 * the user is a forum administrator and hands a new or loaded forum to SectionEdit1. The save
 * handler saves through that control and then redirects.
 */
using System;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using System.Web.UI;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.Components;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServer.ControlPanel.Forums
{
	public class SectionEdit : BaseForumPage
	{
		#region Private
		
		CSContext context;
		int sectionID;

		private bool isNew 
		{ 
			get 
			{ 
				// Any ID of zero or below counts as new, including the -1 used when the query
				// string has no SectionID.
				return (sectionID <= 0); 
			} 
		}
		#endregion

		#region Protected

		protected SectionEditControl SectionEdit1;
		protected System.Web.UI.WebControls.Literal RegionTitle;
		protected System.Web.UI.WebControls.Literal RegionDescription;
		protected CommunityServer.ControlPanel.Controls.ResourceButton SaveButton;
		#endregion

		#region Event Handlers

		protected override void OnInit(EventArgs e)
		{
			this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);

			base.OnInit(e);

			context = CSContext.Current;
			sectionID = context.GetIntFromQueryString("SectionID", -1);  

			// Stores the navigation item name for this request: ForumCreate for a new forum,
			// ForumList otherwise.
			if (isNew)
				context.Context.Items["ControlPanelSelectedNavItem"] = "ForumCreate";
			else
				context.Context.Items["ControlPanelSelectedNavItem"] = "ForumList";
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			context = CSContext.Current;

			if (!context.User.IsForumAdministrator)
				throw new CSException(CSExceptionType.AccessDenied);

			sectionID = context.GetIntFromQueryString("SectionID", -1);  

			if (isNew)
			{
				SectionEdit1.Section = new Forum();

				RegionTitle.Text = ResourceManager.GetString("CP_Forums_SectionEdit_New");
				RegionDescription.Text = ResourceManager.GetString("CP_Forums_SectionEdit_New_SubTitle");
			}
			else
			{
				SectionEdit1.Section = CommunityServer.Discussions.Components.Forums.GetForum(sectionID, false, true);
				
				// The edit title resource is a format string that takes the forum name.
				RegionTitle.Text = string.Format(ResourceManager.GetString("CP_Forums_SectionEdit_Edit"), SectionEdit1.Section.Name);
				RegionDescription.Text = ResourceManager.GetString("CP_Forums_SectionEdit_Edit_SubTitle");
			}

			// Parent and group IDs come from the section just assigned, which is an empty Forum
			// for new sections.
			SectionEdit1.SectionID = sectionID;
			SectionEdit1.ParentSectionID = SectionEdit1.Section.ParentID;
			SectionEdit1.GroupID= SectionEdit1.Section.GroupID;
		}

		private void SaveButton_Click(object sender, EventArgs e)
		{
			if (!Page.IsValid)
			{
				return;
			}

			if (!SectionEdit1.Save())
			{
				return;
			}

			// A non-empty ReturnUrl takes precedence over both default redirects.
			if (CSContext.Current.ReturnUrl != null && context.ReturnUrl.Length > 0)
			{
				context.Context.Response.Redirect(context.ReturnUrl);
				return;
			}

			if(isNew)
				context.Context.Response.Redirect(Globals.GetSiteUrls().UrlData.FormatUrl("forums_ControlPanel_Created_ForumList", SectionEdit1.SectionID));
			else
				context.Context.Response.Redirect(ForumUrls.Instance().ControlPanel_ForumList);
		}
		#endregion
	}
}
