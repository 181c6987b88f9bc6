/*
 * Supplies the tag RSS link for wiki pages. Inside a wiki it returns a hub tag feed URL carrying
 * the current user's name token, but only when the wiki belongs to a hub with tag RSS enabled and
 * the site enables secure syndication. In every other case inside a wiki it returns null. Outside
 * a wiki it defers to the base control.
 */
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Wikis.Controls
{
	public class TagRssLink : CommunityServer.Controls.TagRssLink
	{
		protected override string GetTagRssUrl(string[] tags)
		{
			Wiki wiki = WikiControlUtility.Instance().GetCurrentWiki(this);
			if (wiki != null)
			{
				CSContext context = WikiControlUtility.Instance().GetCurrentCSContext(Page);

				if (wiki.Hub == null)
					return null;
				else if (wiki.Hub != null && wiki.Hub.EnableTagsRss)
				{
					if (context.SiteSettings.EnableSecureSyndication)
						return SiteUrls.FormatUrlWithUserNameToken(HubUrls.Instance().Rss(wiki.Hub.ApplicationKey, tags, true), context.User);
					else
						return null;
				}
				else
					return null;
			}
			else
				return base.GetTagRssUrl(tags);
		}
	}
}
