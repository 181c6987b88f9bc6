namespace CommunityServer.Discussions.Controls
{
	using System;
	using System.Web.UI;
	using CommunityServer.Discussions.Components;
	using CommunityServer.Components;
	using CommunityServer.Controls;

	/// <summary>
	/// Renders the emoticon markup for a post, hiding itself when there is no post or no markup for
	/// its EmoticonID.
	/// </summary>
	public class ForumPostEmoticon : WrappedContentBase
	{
        #region Overrides
		private ForumPost _forumPost = null;

		/// <summary>
		/// DataSource only ever holds a ForumPost, so the Post cast fails only when no post can be
		/// resolved from the request.
		/// </summary>
		protected override void BindDefaultContent(System.Web.UI.Control control, IDataItemContainer dataItemContainer)
		{
			Post post = DataSource as Post;
			if (post == null)
			{
				AutomatedVisible = false;
				return;
			}

			string emoticonMarkup = CommunityServer.Components.Formatter.GetEmotionMarkup(post.EmoticonID);
			if (String.IsNullOrEmpty(emoticonMarkup))
			{
				AutomatedVisible = false;
				return;
			}

			control.Controls.Add(new LiteralControl(emoticonMarkup));
		}

		/// <summary>
		/// Gets or sets the ForumPost used to populate data fields. If this is not set, the ForumPost in the request
		/// URL will be used.
		/// </summary>
		public override object DataSource
		{
			// Lazily resolves the post from the current request on first read and caches it; if
			// resolution gives null, it is retried on the next read.
			get
			{
				if (_forumPost == null)
					_forumPost = ForumControlUtility.Instance().GetCurrentForumPost(this);

				return _forumPost;
			}
			set
			{
				// Null is not a ForumPost, so assigning null throws rather than resetting to the
				// request's post.
				if (value is ForumPost)
				{
					_forumPost = value as ForumPost;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid ForumPost object");
				}
			}
		}

        #endregion
	}
}
