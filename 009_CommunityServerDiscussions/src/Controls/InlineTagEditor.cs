/*
 * Inline tag editor for forum posts. The tags offered come from the categories of the forum in
 * DataSource. Saving replaces a post's categories only when the user may both modify that post and
 * create in the forum. DataSource falls back to the page's current forum, and the offered tag list
 * is built once per control instance.
 */
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	public class InlineTagEditor : InlineTagEditorBase
	{
		private string[] _availableTags;
		private Forum _forum;

		protected override void SaveTags(int postID, string[] tags)
		{
			var cscontext = ForumControlUtility.Instance().GetCurrentCSContext(Page);
			
			var post = Posts.GetPost(postID, cscontext.User.UserID, false, false, true);

			if (IsEditable(post))
			{
				post.Categories = tags;
				Posts.UpdatePost(post, cscontext.User.UserID);
				// Expires the section's cached categories, since the saved tags may add new ones.
				PostCategories.ExpireCategoryCache(post.SectionID);
			}
		}

		protected override string GetUrl(string tag)
		{
			return SiteUrls.Instance().TagsBrowser(new[] { tag });
		}

		public override bool IsEditable(Post post)
		{
			// Needs ModifyPosts on the post's section, loading the forum by SectionID when Section
			// is unset, and also Create on DataSource.
			return Permissions.ValidatePermissions(post.Section ?? Forums.GetForum(post.SectionID), Permission.ModifyPosts, ForumControlUtility.Instance().GetCurrentCSContext(Page).User, post) && IsEditable();
		}

		public override bool IsEditable()
		{
			if (DataSource == null)
				return false;
			return Permissions.ValidatePermissions(DataSource, Permission.Create, ForumControlUtility.Instance().GetCurrentCSContext(Page).User);
		}

		protected override string[] AvailableTags
		{
			get
			{
				// Built once and then cached; stays null while no forum can be found.
				if (_availableTags == null && DataSource != null)
				{
					var list = new List<string>();
					foreach (PostCategory cat in PostCategories.GetCategories(DataSource.SectionID))
						list.Add(cat.Name);
					_availableTags = list.ToArray();
				}
				return _availableTags;
			}
		}

		protected override string[] GetTags(Post post)
		{
			var forumPost = post as ForumPost;
			// Posts that are not forum posts have no tags here and get an empty array.
			if (forumPost == null)
				return new string[0];

			if (forumPost.Categories != null)
				return forumPost.Categories;

			// The call to GetPost doesn't give us any Extended Attributes or Tags
			// We need to force-reload them individually
			forumPost = Posts.GetPost(forumPost.PostID, ForumControlUtility.Instance().GetCurrentCSContext(Page).User.UserID, false, false, true);

			if (forumPost.Categories != null)
				return forumPost.Categories;
			return new string[0];
		}

		/// <summary>
		/// The Forum containing the post being tagged. 
		/// Set to the current Forum if not set by this property.
		/// </summary>
		public Forum DataSource
		{
			get
			{
				if (_forum == null)
					_forum = ForumControlUtility.Instance().GetCurrentForum(this);
				return _forum;
			}
			set
			{
				// A null forum is refused; leaving the property unset lets the getter fall back to
				// the current forum.
				if (value == null)
					throw new System.InvalidCastException("DataSource must be a valid Forum object");
				
				_forum = value;
			}
		}
	}
}
