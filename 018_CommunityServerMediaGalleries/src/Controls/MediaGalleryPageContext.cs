using System.Text;
using System.Web;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using SearchForm = CommunityServer.Controls.SearchForm;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	/// <summary>
	/// A page context for MediaGalleries.
	/// </summary>
	public class MediaGalleryPageContext : CSPageContext
	{
		#region Constructors


		/// <summary>
		/// Initializes a new instance of the <see cref="MediaGalleryPageContext"/> class.
		/// </summary>
		/// <param name="page">The page.</param>
		public MediaGalleryPageContext(Page page)
			: base(page)
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Does lazy addition of search filters to the current list (ie: current media galleries, current groups)
		/// </summary>
		protected override void AddSearchFilters()
		{
			// Base filters are added first, then the gallery and group filters.
			base.AddSearchFilters();

			MediaGallery mediaGallery = GetCurrent<MediaGallery>();
			// The name is HTML-decoded before formatting into the filter label.
			if (mediaGallery != null)
				SearchForm.AddSectionToSearch(mediaGallery.SectionID, string.Format(ResourceManager.GetString("mediaGallery_searchfilter"), HttpUtility.HtmlDecode(mediaGallery.Name)), this.CurrentCSContext.Context);

			Group group = GetCurrent<Group>();
			// Groups of other applications add no filter.
			if (group != null && group.ApplicationType == MediaGalleries.Components.MediaGalleries.ApplicationType)
				SearchForm.AddGroupToSearch(group.GroupID, string.Format(ResourceManager.GetString("group_searchfilter"), HttpUtility.HtmlDecode(group.Name)), this.CurrentCSContext.Context);
		}

		/// <summary>
		/// Does lazy addition of headers (rss, tags) as required.
		/// </summary>
		protected override void AddHeaders()
		{
			MediaGallery mediaGallery = GetCurrent<MediaGallery>();
			MediaGalleryUrls urls = MediaGalleryUrls.Instance();

			// rss link +
			// MediaGallery-level RSS
			if (mediaGallery != null)
			{
				if (mediaGallery.EnableRssSyndication)
				{
					string name = mediaGallery.Name;
					string rssUrl;

					// Hub galleries get the application name appended and a hub-level feed URL.
					if (mediaGallery.Hub != null)
					{
						name += " - " + ApplicationSet.Applications[MediaGalleries.Components.MediaGalleries.ApplicationType].Name;
						rssUrl = Globals.FullPath(urls.HubMediaGalleryRss(mediaGallery.Hub.ApplicationKey));
					}
					else
						rssUrl = Globals.FullPath(urls.Rss(this.CurrentCSContext.QueryString["App"]));

					// The plain URL is advertised only for non-hub galleries readable by the
					// anonymous user; otherwise a user token is added, and only when secure
					// syndication is on, else no link is added.
					if (Permissions.ValidatePermissions(mediaGallery, Permissions.AccessPermissionKey, Users.GetAnonymousUser(true)) && mediaGallery.Hub == null)
						Head.AddRssAutoDiscovery(name, rssUrl, this.CurrentCSContext.Context);
					else
						if (this.CurrentCSContext.SiteSettings.EnableSecureSyndication)
							Head.AddRssAutoDiscovery(name, SiteUrls.FormatUrlWithUserNameToken(rssUrl, this.CurrentCSContext.User), this.CurrentCSContext.Context);
				}
			}
			else 
			{
				// application-level
				if (CurrentApplicationType == MediaGalleries.Components.MediaGalleries.ApplicationType)
				{
					string rssUrl = null;
					string name = string.Empty;

					Group group = GetCurrent<Group>();
					if (group != null)
					{
						// mediaGallery-level Group RSS
						rssUrl = urls.MediaGalleryGroupRss(group.GroupID);
						name = string.Format(ResourceManager.GetString("LatestPostsTo"), group.Name);
					}
					else
					{
						// mediaGallery-level (post search) RSS
						rssUrl = urls.MediaGalleryRss();
						name = ResourceManager.GetString("MediaGallery_LatestPostsRss");
					}

					// Anonymous users, or sites without secure syndication, get the plain URL made
					// absolute.
					if (!this.CurrentCSContext.User.IsAnonymous && this.CurrentCSContext.SiteSettings.EnableSecureSyndication)
					{
						// if a user can see a thread, they can see the rss url already
						// so, this url is provided only --for secure sites-- to make it clear these are secure links
						rssUrl = Globals.FullPath(SiteUrls.FormatUrlWithUserNameToken(rssUrl, this.CurrentCSContext.User));
					}
					else
						rssUrl = Globals.FullPath(rssUrl);

					// Both branches above assign a URL, so the link is added whenever this block
					// runs.
					if (rssUrl != null)
						Head.AddRssAutoDiscovery(name, rssUrl, this.CurrentCSContext.Context);
				}
			}

			// add meta keywords for the current post
			MediaGalleryPost post = GetCurrent<MediaGalleryPost>();
			if (post != null)
			{
				System.Collections.Generic.List<PostCategory> topics = MediaGalleryPosts.GetMediaGalleryPostCategories(post);

				if (topics != null && topics.Count > 0)
				{
					StringBuilder topicList = new StringBuilder();
					foreach (PostCategory topic in topics)
					{
						// Separator goes before every name but the first, giving "a, b, c".
						if (topicList.Length > 0)
							topicList.Append(", ");

						topicList.Append(topic.Name);
					}

					Head.AddMetaKeywords(topicList.ToString(), this.CurrentCSContext.Context);
				}
			}

			// Base headers are added after the gallery-specific ones.
			base.AddHeaders();
		}

		#endregion
	}
}
