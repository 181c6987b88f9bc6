/*
 * Shows fields of one media gallery and can wrap them in a link chosen by LinkTo. The gallery
 * comes from DataSource, which loads either a random gallery or the current one on first read and
 * keeps it for the control's lifetime. GetPropertyValue handles the most recent post author so
 * that a current display name is preferred, and it leaves every other property to the base class.
 * GetHyperLink builds one URL per link target, using hub URLs when the gallery belongs to a hub.
 * It hides the control when the user lacks the needed right or there is nothing to link to.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	public class MediaGalleryData : ObjectDataBase
	{
		/// <summary>
		/// Cached gallery, which stays null until DataSource is first read or set.
		/// </summary>
		private MediaGallery _mediaGallery;

		protected override object GetPropertyValue(string property)
		{
			if(!string.IsNullOrEmpty(property)
				&& this.DataSource != null)
			{
				MediaGallery mg = this.DataSource as MediaGallery;

				switch (property.ToLower())
				{
					// Looks up the author by ID so that a changed display name shows. When the ID
					// is not positive or the user is not found, it falls back to the author name
					// stored on the gallery.
					case "mostrecentpostauthor":
						if (mg.MostRecentPostAuthorID > 0)
						{
							CommunityServer.Components.User user = Users.GetUser(mg.MostRecentPostAuthorID, false) as CommunityServer.Components.User;
							if (user != null)
							{
								return user.DisplayName;
							}
						}
						return mg.MostRecentPostAuthor;
						
				}
			}

			return base.GetPropertyValue(property);
		}

		protected override HyperLink GetHyperLink()
		{
			// The link stays null for Nothing, for unknown values and when a case cannot build a
			// URL, and a null return means no link is rendered.
			HyperLink link = null;

			switch (this.LinkTo)
			{
				case MediaGalleryLinkTo.Nothing:
					break;
				case MediaGalleryLinkTo.AddMediaGalleryPost:
					MediaGallery mgAddPost = this.DataSource as MediaGallery;
					CSContext contextAddPost = MediaGalleryControlUtility.Instance().GetCurrentCSContext(this.Page);
					if (mgAddPost != null)
					{
						// IgnoreLinkPermissions skips the Post check. Otherwise a user without
						// Post gets no link and the control is hidden.
						if (this.IgnoreLinkPermissions || Permissions.ValidatePermissions(mgAddPost, Permission.Post, contextAddPost.User))
						{
							link = new HyperLink();
							// Standalone galleries link to the upload page by the gallery's key,
							// and hub galleries link to the hub's create page by the hub's key.
							if(mgAddPost.Hub == null)
								link.NavigateUrl = MediaGalleryUrls.Instance().MediaGalleryPostUpload(mgAddPost.ApplicationKey);
							else
								link.NavigateUrl = MediaGalleryUrls.Instance().HubMediaGalleryPostCreate(mgAddPost.Hub.ApplicationKey);
						}
						else
						{
							// Hides the control so that a user who cannot post sees no upload
							// link.
							this.AutomatedVisible = false;
						}
					}
					break;
				case MediaGalleryLinkTo.MediaGalleryHome:
					MediaGallery mgHomeTo = this.DataSource as MediaGallery;
					if(mgHomeTo != null)
					{
						link = new HyperLink();
						if(mgHomeTo.Hub == null)
							link.NavigateUrl = MediaGalleryUrls.Instance().ViewMediaGallery(mgHomeTo.ApplicationKey);
						else
							link.NavigateUrl = MediaGalleryUrls.Instance().HubMediaGallery(mgHomeTo.Hub.ApplicationKey);
					}
					break;
				case MediaGalleryLinkTo.Slideshow:
					MediaGallery mgSSTo = this.DataSource as MediaGallery;
					if (mgSSTo != null)
					{
						link = new HyperLink();
						if(mgSSTo.Hub == null)
							link.NavigateUrl = MediaGalleryUrls.Instance().MediaGallerySlideshow(mgSSTo.ApplicationKey);
						else
							link.NavigateUrl = MediaGalleryUrls.Instance().HubMediaGallerySlideShow(mgSSTo.Hub.ApplicationKey);
					}
					break;
				case MediaGalleryLinkTo.Rss:
					MediaGallery mgRss = this.DataSource as MediaGallery;
					CSContext contextRss = MediaGalleryControlUtility.Instance().GetCurrentCSContext(this.Page);
					if(mgRss != null)
					{
						if(mgRss.EnableRssSyndication)
						{
							if(mgRss.Hub == null)
							{
								// The plain feed URL is offered only when an anonymous user could
								// view the gallery. Otherwise, a signed-in user gets a URL
								// carrying a user-name token if secure syndication is enabled. In
								// every other case the control is hidden.
								if (Permissions.ValidatePermissions(mgRss, Permission.View, Users.GetAnonymousUser(true)))
								{
									link = new HyperLink();
									link.NavigateUrl = MediaGalleryUrls.Instance().Rss(mgRss.ApplicationKey);
								}
								else if (!contextRss.User.IsAnonymous && contextRss.SiteSettings.EnableSecureSyndication)
								{
									link = new HyperLink();
									link.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(MediaGalleryUrls.Instance().Rss(mgRss.ApplicationKey), contextRss.User);
								}
								else
								{
									this.AutomatedVisible = false;
								}
							}
							else
							{
								if (Permissions.ValidatePermissions(mgRss, Permission.View, Users.GetAnonymousUser(true)))
								{
									link = new HyperLink();
									link.NavigateUrl = MediaGalleryUrls.Instance().HubMediaGalleryRss(mgRss.Hub.ApplicationKey);
									// Hub feeds are also registered for RSS auto-discovery in the
									// page head. The title is built from the hub name and the
									// "media" resource string, for example "Design - " followed by
									// that string.
									var autoDiscoveryTitle = string.Format("{0} - {1}", mgRss.Hub.Name, ResourceManager.GetString("media"));
									Head.AddRssAutoDiscovery(autoDiscoveryTitle, link.NavigateUrl, this.Context);
								}
								else if (!contextRss.User.IsAnonymous && contextRss.SiteSettings.EnableSecureSyndication)
								{
									link = new HyperLink();
									link.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(MediaGalleryUrls.Instance().HubMediaGalleryRss(mgRss.Hub.ApplicationKey), contextRss.User);
									var autoDiscoveryTitle = string.Format("{0} - {1}", mgRss.Hub.Name, ResourceManager.GetString("media"));
									Head.AddRssAutoDiscovery(autoDiscoveryTitle, link.NavigateUrl, this.Context);
								}
								else
								{
									this.AutomatedVisible = false;
								}
							}
						}
						else
						{
							// With RSS syndication turned off for the gallery, no feed link of
							// either kind is shown.
							this.AutomatedVisible = false;
						}
					}
					break;
				case MediaGalleryLinkTo.TagsHome:
					MediaGallery mgTagTo = this.DataSource as MediaGallery;
					if(mgTagTo != null)
					{
						link = new HyperLink();
						if (mgTagTo.Hub == null)
							link.NavigateUrl = MediaGalleryUrls.Instance().TagsHome(mgTagTo.ApplicationKey);
						else
							link.NavigateUrl = CommunityServer.Hubs.Components.HubUrls.Instance().TagsHome(mgTagTo.Hub.ApplicationKey);
					}
					break;
				case MediaGalleryLinkTo.MostRecentPost:
					MediaGallery mgRecent = this.DataSource as MediaGallery;
					if(mgRecent != null)
					{
						// A MostRecentPostID of zero or less means the gallery has no post yet, so
						// the control is hidden instead of linking to a missing post.
						if(mgRecent.MostRecentPostID > 0)
						{
							link = new HyperLink();
							if (mgRecent.Hub == null)
								link.NavigateUrl = MediaGalleryUrls.Instance().ViewMediaGalleryPost(mgRecent.ApplicationKey, mgRecent.MostRecentPostID);
							else
								link.NavigateUrl = MediaGalleryUrls.Instance().HubMediaGalleryPost(mgRecent.Hub.ApplicationKey, mgRecent.MostRecentPostID);
						}
						else
						{
							this.AutomatedVisible = false;
						}
					}
					break;
				case MediaGalleryLinkTo.MostRecentPostAuthor:
					MediaGallery mgRecentPostAuthor = this.DataSource as MediaGallery;
					if(mgRecentPostAuthor != null)
					{
						// The profile link depends only on a positive author ID and needs no
						// lookup of the user.
						if(mgRecentPostAuthor.MostRecentPostAuthorID > 0)
						{
							link = new HyperLink();
							link.NavigateUrl = SiteUrls.Instance().UserProfile(mgRecentPostAuthor.MostRecentPostAuthorID);
						}
						else
						{
							this.AutomatedVisible = false;
						}
					}
					break;
				case MediaGalleryLinkTo.Moderate:
					MediaGallery mgModerate = this.DataSource as MediaGallery;
					if (mgModerate != null)
					{
						// Standalone galleries link to moderation by SectionID, and hub galleries
						// link by the hub's application key.
						link = new HyperLink();
						if(mgModerate.Hub == null)
							link.NavigateUrl = MediaGalleryUrls.Instance().ModerateMediaGallery(mgModerate.SectionID);
						else
							link.NavigateUrl = MediaGalleryUrls.Instance().HubModerate(mgModerate.Hub.ApplicationKey);
					}
					break;
				default:
					break;
			}
			return link;

		}

		public bool UseRandomMediaGallery
		{
			get
			{
				// Treated as false until it is set in view state.
				return (bool)(ViewState["UseRandomMediaGallery"] ?? false);
			}
			set
			{
				ViewState["UseRandomMediaGallery"] = value;
			}
		}

		public override object DataSource
		{
			get
			{
				// The value is loaded once and cached. The random lookup is called with true. If
				// either lookup returns null, the next read tries again.
				if (_mediaGallery == null)
				{
					if (this.UseRandomMediaGallery)
						_mediaGallery = CommunityServer.MediaGalleries.Components.MediaGalleries.GetRandomMediaGallery(true);
					else
					{
						_mediaGallery = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);
					}
				}

				return _mediaGallery;
			}
			set
			{
				// Rejects anything that is not a MediaGallery, including null, with an
				// InvalidCastException.
				if (value is MediaGallery)
					_mediaGallery = value as MediaGallery;
				else
					throw new InvalidCastException("DataSource must be a valid MediaGallery object");
			}
		}

		public MediaGalleryLinkTo LinkTo
		{
			get
			{
				// Treated as Nothing when unset, which makes GetHyperLink return no link.
				return (MediaGalleryLinkTo)(ViewState["LinkTo"] == null ? MediaGalleryLinkTo.Nothing : ViewState["LinkTo"]);
			}
			set
			{
				ViewState["LinkTo"] = value;
			}
		}
	}
}
