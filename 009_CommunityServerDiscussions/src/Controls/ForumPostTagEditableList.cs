/*
 * Editable tag list bound to one forum post, taken from DataSource or, when none was assigned, the
 * current post found by ForumControlUtility.
 */
using System;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	public class ForumPostTagEditableList : TaggableContentTagEditableList
	{
		private ForumPost _post;

		#region WrappedContent pattern

		public override object DataSource
		{
			get
			{
				if (_post == null)
					_post = ForumControlUtility.Instance().GetCurrentForumPost(this);

				return _post;
			}
			set
			{
				// Null or non-ForumPost values throw.
				if (value is ForumPost)
					_post = value as ForumPost;
				else
					throw new InvalidCastException("DataSource must be a valid ForumPost object");
			}
		}

		#endregion
	}
}
