/*
 * Supplies the yes/no rating control with a wiki page comment. One assigned through DataSource is
 * used; otherwise the current comment is taken from context on first read and cached. Any value
 * that is not a PageComment, null included, throws InvalidCastException.
 */
using System;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Wikis.Controls
{
	public class PageCommentRating : RateableContentYesNoRatingBase
	{
		private PageComment _pageComment;
		public override object DataSource
		{
			get
			{
				if (_pageComment == null)
				{
					_pageComment = WikiControlUtility.Instance().GetCurrentPageComment(this);
				}
				return _pageComment;
			}
			set
			{
				if (value is PageComment)
				{
					_pageComment = value as PageComment;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Wiki PageComment object");
				}
			}
		}
	}
}
