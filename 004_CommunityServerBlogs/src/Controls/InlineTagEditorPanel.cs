/*
 * Shows a blog post's tags through the blog's inline tag editor. The post is loaded by PostID or
 * found in the enclosing data, and SelectedTags are laid over its categories before the base class
 * reads it.
 */
using System;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// The tags of a blog post (PostID) with the blog's inline tag editor; SelectedTags are the
	/// tags shown (the post's categories when not set).
	/// </summary>
	public class InlineTagEditorPanel : PostTagEditableListBase
	{
		private WeblogPost _post;

		public int PostID
		{
			get { return (int)(ViewState["PostID"] ?? -1); }
			// Clearing the cached post makes the next DataSource read load the post for the new
			// id.
			set { ViewState["PostID"] = value; _post = null; }
		}

		public string[] SelectedTags
		{
			get { return ViewState["SelectedTags"] as string[]; }
			set { ViewState["SelectedTags"] = value; }
		}

		public override object DataSource
		{
			get
			{
				if (_post == null)
				{
					// Any id above zero loads that post; -1 (unset) or zero falls back to the
					// nearest entry in the enclosing containers or the page.
					_post = PostID > 0 ? WeblogPosts.GetPost(PostID, true, false, false) : WeblogControlUtility.Instance().GetCurrentWeblogPost(this);
					if (_post != null && SelectedTags != null)
						_post.Categories = SelectedTags;
				}
				return _post;
			}
			set
			{
				if (value is WeblogPost)
					_post = (WeblogPost)value;
				else
					throw new InvalidCastException("DataSource must be a valid WeblogPost object");
			}
		}

		protected override InlineTagEditorBase GetInlineTagEditor()
		{
			return new InlineTagEditor();
		}

		protected override void ConfigureInlineTagEditor(InlineTagEditorBase inlineTagEditor, int sectionID)
		{
			// Editors of other types are left without a blog.
			if (inlineTagEditor is InlineTagEditor)
				((InlineTagEditor)inlineTagEditor).DataSource = Weblogs.GetWeblog(sectionID);
		}
	}
}
