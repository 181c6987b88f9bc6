/*
 * Wraps one post as a browse item whose name is the post subject and whose ID is built from the
 * post; subclasses provide the rendered and preview HTML.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Components
{
	public abstract class ApplicationBrowseableListItem : IBrowseableListItem
	{
		Post _post;
		string _parentCategoryIds;

		public virtual Post Post
		{
			get { return _post; }
			set { _post = value; }
		}

		public ApplicationBrowseableListItem(Post post, string parentCategoryIds)
		{
			Post = post;
			_parentCategoryIds = parentCategoryIds;

		}

		public string ID
		{
            // For post 42 MakeID returns "P42_P" plus the parent ids; the section ID only counts
            // if PostID is zero or less.
            get { return ApplicationBrowseableList.MakeID(-1, Post.SectionID, -1, Post.PostID, _parentCategoryIds); }
		}

        public string Name
        {
            get { return Post.Subject; }
        }

		public abstract string RenderHTML { get; }

		public abstract string PreviewHTML { get;  }

		public virtual string RenderURL
		{
			get { return string.Empty; }
		}
	}
}
