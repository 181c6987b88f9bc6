/*
 * Control panel page hosting the blog post editor. Its Load handler marks the page as editing,
 * registers the three save and post buttons with CSConfirmationPage, and picks the title and
 * description resources. The choice depends on whether the post type is an article and whether the
 * query carries an existing PostID.
 */
using System;
using CommunityServer.Blogs.Components;
using CommunityServer.Blogs.Controls;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;
using ResourceControl = CommunityServer.ControlPanel.Controls.ResourceControl;
using ResourceLinkButton = CommunityServer.ControlPanel.Controls.ResourceLinkButton;

namespace CommunityServer.ControlPanel.Blogs
{
	public class PostEditorPage : BaseBlogPage
	{
		protected ControlPanelSelectedNavigation SelectedNavigation1;
		protected PanelTabControl PanelTabControl1;
		protected ResourceControl PageTitle;
		protected ResourceControl Description;
		protected ResourceLinkButton SaveEditButton;
        protected ResourceLinkButton SaveButton;
        protected ResourceLinkButton PostButton;

		protected override void OnInit(EventArgs e)
		{
			Load += new EventHandler(Page_Load);

			base.OnInit (e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			// Looked up again through WeblogControlUtility by ID, overwriting whatever these
			// fields held, before they are registered below.
			SaveEditButton = WeblogControlUtility.Instance().FindControl(this, "SaveEditButton") as ResourceLinkButton;
			SaveButton = WeblogControlUtility.Instance().FindControl(this, "SaveButton") as ResourceLinkButton;
			PostButton = WeblogControlUtility.Instance().FindControl(this, "PostButton") as ResourceLinkButton;

			IsInEdit = true;
			
			CSConfirmationPage.RegisterControlForByPass(SaveEditButton);
			CSConfirmationPage.RegisterControlForByPass(SaveButton);
			CSConfirmationPage.RegisterControlForByPass(PostButton);

			if (FetchBlogPostType == BlogPostType.Article)
			{
				// A missing PostID defaults to -1, so only a positive value selects the edit
				// title; e.g. "?PostID=42" edits, while no value or 0 means new.
				if (CSContext.Current.GetIntFromQueryString("PostID", -1) > 0)
				{
					PageTitle.ResourceName = "CP_Blogs_CreateEditBlogPost_Title_EditArticle";
				}
				else
				{
					PageTitle.ResourceName = "CP_Blogs_CreateEditBlogPost_Title_NewArticle";
				}
            
				// The description depends only on the article/post choice, not on whether the post
				// is new.
				Description.ResourceName = "CP_Blogs_CreateEditBlogPost_Title_EditArticleDesc";
			}
			else
			{
				if (CSContext.Current.GetIntFromQueryString("PostID", -1) > 0)
				{
					PageTitle.ResourceName = "CP_Blogs_CreateEditBlogPost_Title_EditPost";
				}
				else
				{
					PageTitle.ResourceName = "CP_Blogs_CreateEditBlogPost_Title_NewPost";
				}
            
				Description.ResourceName = "CP_Blogs_CreateEditBlogPost_Title_EditPostDesc";
			}
		}
	}
}
