/*
 * Renders a link to the site-wide RSS feed for the thread view the page is showing. The view mode
 * comes from DataSource, which, unless it was set, is derived from the rewritten URL name and kept
 * in view state. The link is left out when forum RSS is off, or when secure syndication hides
 * feeds from anonymous users. Signed-in users under secure syndication get a URL that carries
 * their name token.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	public class AggregateRss : PreTemplatedWrappedContentBase
	{
		protected override void BindDefaultContent(Control control,IDataItemContainer dataItemContainer)
		{
			control.Controls.Add(new LiteralControl(ResourceManager.GetString("Rss")));
		}

		protected override Control GetContentTemplateWrapper()
		{
			CSContext csContext = ForumControlUtility.Instance().GetCurrentCSContext(Page); 

			if (this.DataSource == null || !ForumConfiguration.Instance().EnableForumsRSS
				|| (csContext.SiteSettings.EnableSecureSyndication && csContext.User.IsAnonymous))
			{
				this.AutomatedVisible = false;
				return null;
			}

			ThreadViewMode mode = (ThreadViewMode)this.DataSource;

			HyperLink aggregateRssLink = new HyperLink();

			// Anonymous users only reach this point when secure syndication is off. They get the
			// plain URL, as does everyone while secure syndication is off.
			if (csContext.User.IsAnonymous || !csContext.SiteSettings.EnableSecureSyndication)
				aggregateRssLink.NavigateUrl = ForumUrls.Instance().RssAggregate(mode);
			else
				aggregateRssLink.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(ForumUrls.Instance().RssAggregate(mode), csContext.User);

			return aggregateRssLink;
		}

		public override object DataSource
		{
			get
			{
				// Storing the derived mode in view state keeps it across postbacks. For example,
				// forums.post_Videos maps to VideoThreads, and any page not listed maps to Posts.
				object result = ViewState["ThreadViewMode"];

				if (result == null)
				{
					switch (CSControlUtility.Instance().GetCurrentCSContext(Page).RewrittenUrlName)
					{
						case "forums.post_Unanswered":
							result = ViewState["ThreadViewMode"] = ThreadViewMode.UnansweredDiscussions;
							break;


						case "forums.post_Active":
							result = ViewState["ThreadViewMode"] = ThreadViewMode.ActiveDiscussions;
							break;

						case "forums.post_NotRead":
							result = ViewState["ThreadViewMode"] = ThreadViewMode.UnreadPosts;
							break;

						case "forums.post_Videos":
							result = ViewState["ThreadViewMode"] = ThreadViewMode.VideoThreads;
							break;

						case "forums.user_MyForums":
							result = ViewState["ThreadViewMode"] = ThreadViewMode.ForumsSubscribedTo;
							break;

						default:
							result = ViewState["ThreadViewMode"] = ThreadViewMode.Posts;
							break;
					}
				}

				return (ThreadViewMode)result ;
			}
			set
			{
				// Anything that isn't a ThreadViewMode is rejected, since the getter casts the
				// stored value without a check.
				if (value is ThreadViewMode)
					ViewState["ThreadViewMode"] = value ;
				else
					throw new System.InvalidCastException("DataSource must be a valid ThreadViewMode value");
			}
		}
	}
}
