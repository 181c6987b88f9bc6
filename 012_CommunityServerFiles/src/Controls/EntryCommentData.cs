/*
 * Shows one property of a comment on an entry in a page's templates. The comment comes from
 * DataSource, which, when none was assigned, asks FileControlUtility for the current comment and
 * keeps it. GetPropertyValue renders a few properties itself and passes the rest to the base, and
 * GetHyperLink builds the link that LinkTo chooses.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Files.Components;

namespace CommunityServer.Files.Controls
{
	/// <summary>Shows a property of a comment on an entry, linked to its author or to the comment.</summary>
	public class EntryCommentData : ObjectDataBase
	{
		/// <summary>
		/// Set by assigning DataSource, or on a read of DataSource once FileControlUtility returns
		/// a comment.
		/// </summary>
		private EntryComment _comment;

		protected override object GetPropertyValue(string property)
		{
			EntryComment comment = DataSource as EntryComment;
			if (!string.IsNullOrEmpty(property) && comment != null)
			{
				// Property names match in any letter case; "body" and "formattedbody" both give
				// the body rendered for the web.
				switch (property.ToLower())
				{
					case "formattedbody":
					case "body":
						return comment.RenderedBody(PostTarget.Web);
					case "points":
						return Formatter.PostPoints(comment, false);
					case "userhostaddress":
						return Formatter.PostIPAddress(comment, false);
				}
			}
			return base.GetPropertyValue(property);
		}

		/// <summary>
		/// User: the website given with the comment, else the author's profile (none for an
		/// anonymous author). Comment: the entry's page, at the comment.
		/// </summary>
		protected override HyperLink GetHyperLink()
		{
			EntryComment comment = DataSource as EntryComment;
			// No comment or LinkTo Nothing means no link at all.
			if (comment == null || LinkTo == EntryCommentLinkTo.Nothing)
				return null;

			HyperLink link = null;
			switch (LinkTo)
			{
				case EntryCommentLinkTo.User:
					// With no website and a missing or anonymous user, link stays null, so no link
					// is shown.
					if (comment.HasTitleUrl)
						link = new HyperLink { NavigateUrl = comment.TitleUrl };
					else if (comment.User != null && !comment.User.IsAnonymous)
						link = new HyperLink { NavigateUrl = Globals.GetSiteUrls().UserProfile(comment.UserID) };
					break;
				case EntryCommentLinkTo.Comment:
					link = new HyperLink { NavigateUrl = FileControlUtility.Instance().ApplyUrlModification(comment.ViewPostURL, null, comment.PostID.ToString()) };
					break;
			}
			return link;
		}

		public override object DataSource
		{
			get
			{
				if (_comment == null)
					_comment = FileControlUtility.Instance().GetCurrentEntryComment(this);
				return _comment;
			}
			set
			{
				// Anything but an EntryComment, null included, throws.
				if (value is EntryComment)
					_comment = value as EntryComment;
				else
					throw new InvalidCastException("DataSource must be a valid EntryComment object");
			}
		}

		public EntryCommentLinkTo LinkTo
		{
			// Unset in view state reads as Nothing, so by default no link is made.
			get { return (EntryCommentLinkTo)(ViewState["LinkTo"] ?? EntryCommentLinkTo.Nothing); }
			set { ViewState["LinkTo"] = value; }
		}
	}
}
