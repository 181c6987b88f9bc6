/*
 * Supplies the forum entries for a site map index: it gives the base builder the candidate forums,
 * accepts only those that pass the checks in ShouldIndex, and turns each one into a SiteMapItem.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Components;
using System.Web;

namespace CommunityServer.Discussions.Components
{
	public class ForumSiteMapIndexBuilder : BaseSiteMapIndexBuilder<CommunityServer.Discussions.Components.Forum>
	{
		protected override IEnumerable<Forum> GetCandidatesForIndexing()
		{
			return Forums.GetForums(false, true, false, false).Items;
		}

		protected override bool ShouldIndex(Forum forum)
		{
			// check forum active, not private, searchable, not category or link, at least one post
			return forum.IsActive && !forum.IsPrivate && forum.IsSearchable 
				&& forum.ForumType != ForumType.Category && forum.ForumType != ForumType.Link && forum.TotalPosts > 0;
		}

		protected override SiteMapItem CreateSiteMapItem(Forum forum)
		{
			String forumUrl = base.UrlBuilder.FormatUrl("siteMap", "forum", "sectionid", forum.SectionID);
			// The entry's last-modified date is the forum's most recent post date, and its URL is
			// formatted from the "siteMap" and "forum" names with the forum's section ID.
			return new SiteMapItem(forumUrl, forum.MostRecentPostDate);
		}
	}
}
