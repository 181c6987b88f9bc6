/*
 * Builds the link that wraps a search result's displayed value. GetHyperLink reads the IndexPost
 * through DataSource and picks its url by LinkTo; it returns null, meaning no link, when there is
 * no post or no url. DataSource is looked up from the control's context on first read and kept in
 * a field. Its setter accepts only an IndexPost.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Shows an IndexPost (a search result) from the current data item, linked to the post, its
	/// application, its author or its section (LinkTo).
	/// </summary>
	public class IndexPostData : ObjectDataBase
	{
		/// <summary>
		/// Holds the post assigned or found on first read; null until then.
		/// </summary>
		private IndexPost _indexPost;

		protected override HyperLink GetHyperLink()
		{
			IndexPost post = DataSource as IndexPost;
			if (post == null)
				return null;

			string url = null;
			switch (LinkTo)
			{
				case IndexPostLinkTo.Post:
					url = post.Url;
					break;
				case IndexPostLinkTo.Application:
					url = post.ApplicationUrl;
					break;
				case IndexPostLinkTo.Author:
					// An author link needs a user name; without one, url stays null and no link is
					// made.
					if (!string.IsNullOrEmpty(post.UserName))
						url = SiteUrls.Instance().UserProfile(post.UserName);
					break;
				case IndexPostLinkTo.Section:
					// Only applications that implement ILegacyApplication can resolve a section,
					// and only for a positive SectionID; otherwise url stays null.
					CSApplicationData app = ApplicationSet.Applications[post.ApplicationType];
					ILegacyApplication legacyApp = app as ILegacyApplication;
					if (legacyApp != null && post.SectionID > 0)
					{
						Section section = legacyApp.GetSection(post.SectionID);
						if (section != null && section.Uri != null)
							url = section.Uri.ToString();
					}
					break;
			}

			// Covers LinkTo Nothing, which matches no case, and any case that found no url.
			if (string.IsNullOrEmpty(url))
				return null;

			HyperLink hyperLink = new HyperLink();
			hyperLink.NavigateUrl = url;
			return hyperLink;
		}

		public override object DataSource
		{
			get
			{
				// A null lookup result is not cached, so the lookup is tried again on the next
				// read.
				if (_indexPost == null)
					_indexPost = CSControlUtility.Instance().GetCurrentIndexPost(this);
				return _indexPost;
			}
			set
			{
				if (value is IndexPost)
					_indexPost = (IndexPost)value;
				else
					throw new InvalidCastException("DataSource must be a valid IndexPost object");
			}
		}

		public IndexPostLinkTo LinkTo
		{
			get { return (IndexPostLinkTo)(ViewState["LinkTo"] ?? IndexPostLinkTo.Nothing); }
			set { ViewState["LinkTo"] = value; }
		}
	}
}
