/*
 * Data-display control for a media gallery file post. DataSource resolves the post lazily: either
 * the current post, or, with UseRandomPost, a random post from the current or a randomly chosen
 * gallery, limited to the current category if there is one. GetPropertyValue renders a few
 * properties specially and may count a view. GetHyperLink builds delete, download, edit, view,
 * next or previous URLs, picking hub URLs when the gallery belongs to a hub.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;


namespace CommunityServer.MediaGalleries.Controls
{
	public class MediaGalleryPostData
		: ObjectDataBase
	{

		/// <summary>
		/// Holds the resolved or assigned post; lookups stop once it is non-null.
		/// </summary>
		private MediaGalleryPost _post = null;

		/// <summary>
		/// Gets or sets whether the post should be a random post from any media gallery the viewing user can access
		/// </summary>
		public bool UseRandomPost
		{
			get { return (bool)(this.ViewState["UseRandomPost"] ?? false); }
			set { this.ViewState["UseRandomPost"] = value; }
		}

		protected override object GetPropertyValue(string property)
		{
			if (!string.IsNullOrEmpty(property) && this.DataSource != null)
			{
				MediaGalleryPost post = this.DataSource as MediaGalleryPost;
				// Matching is case-insensitive because the name is lower-cased; unhandled names,
				// an empty name or no post fall through to the base implementation.
				switch (property.ToLower())
				{
					case "body":
					case "formattedbody":
						// A view is counted only when IncrementViewCount is set and TruncateAt is
						// negative; both body names return the web-rendered body.
						if (IncrementViewCount && TruncateAt < 0)
							MediaGalleryControlUtility.Instance().IncrementViewsCount(this.Page, post);
						return post.RenderedBody(PostTarget.Web);
					case "points":
						return Formatter.PostPoints(post, false);
                    case "userhostaddress":
                        return Formatter.PostIPAddress(post, false);
					case "filesize":
						return Formatter.FormatDataSize(post.FileSize);
				}
			}
			return base.GetPropertyValue(property);
		}

		public override object DataSource
		{
			get
			{
				// A null lookup result is not cached, so the lookup is repeated on each access.
				if (this._post == null)
				{
					if (UseRandomPost)
					{
						MediaGallery mediaGallery = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);
						// If no gallery is current, one is picked at random; if that also yields
						// none, the post stays null.
						if (mediaGallery == null)
							mediaGallery = Components.MediaGalleries.GetRandomMediaGallery(true);
						if (mediaGallery != null)
						{
							PostCategory postCategory = MediaGalleryControlUtility.Instance().GetCurrentPostCategory(this);
							// -1 is passed as the category ID when no category is current.
							this._post = MediaGalleryPosts.GetRandomMediaGalleryPost(mediaGallery.SectionID, postCategory == null ? -1 : postCategory.CategoryID);
						}
					}
					else
						this._post = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPost(this);
				}
				return this._post;
			}
			set
			{
				// The setter rejects null and non-File posts with InvalidCastException; the lazy
				// getter does no such type check.
				if (value is MediaGalleryPost)
				{
					MediaGalleryPost post = value as MediaGalleryPost;
					if (post.MediaGalleryPostType == MediaGalleryPostType.File)
						this._post = post;
					else
						throw new InvalidCastException("DataSource must be a valid MediaGalleryPost of type File");
				}
				else
					throw new InvalidCastException("DataSource must be a valid MediaGalleryPost object");
			}
		}

		public MediaGalleryPostLinkTo LinkTo
		{
			// Defaults to Nothing, for which GetHyperLink returns null.
			get { return (MediaGalleryPostLinkTo) (this.ViewState["LinkTo"] ?? MediaGalleryPostLinkTo.Nothing); }
			set { this.ViewState["LinkTo"] = value; }
		}

		public bool IncrementViewCount
		{
			get { return (bool)(this.ViewState["IncrementViewCount"] ?? false); }
			set { this.ViewState["IncrementViewCount"] = value; }
		}

		protected override HyperLink GetHyperLink()
		{
			HyperLink link = null;
			if (LinkTo != MediaGalleryPostLinkTo.Nothing)
			{
				MediaGalleryPost post = this.DataSource as MediaGalleryPost;
				if (post != null)
				{
					// Uses the post's loaded Section when present, otherwise loads the gallery by
					// the post's SectionID.
					MediaGallery gallery = ((post.Section == null) ? Components.MediaGalleries.GetMediaGallery(post.SectionID) : (MediaGallery)post.Section);
					CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(this.Page);
					switch (LinkTo)
					{
						case MediaGalleryPostLinkTo.Delete:
							// Delete, Download and Edit each need a permission unless
							// IgnoreLinkPermissions is set; on failure no link is built and
							// AutomatedVisible is cleared.
							if (IgnoreLinkPermissions || Permissions.ValidatePermissions(gallery, Permission.Manage_Delete, context.User, post))
							{
								link = new HyperLink();
								// Each case builds the hub URL, keyed by the hub's application
								// key, when the gallery has a hub, otherwise the standalone
								// gallery URL.
								if (gallery.Hub == null)
									link.NavigateUrl = MediaGalleryUrls.Instance().DeleteMediaGalleryPost(gallery.ApplicationKey, post.PostID);
								else
									link.NavigateUrl = MediaGalleryUrls.Instance().HubMediaGalleryPostDelete(gallery.Hub.ApplicationKey, post.PostID);
							}
							else
								this.AutomatedVisible = false;
							break;
						case MediaGalleryPostLinkTo.Download:
							// Download is gated by Permission.Group_Attach.
							if (IgnoreLinkPermissions || Permissions.ValidatePermissions(gallery, Permission.Group_Attach, context.User, post))
							{
								link = new HyperLink();
								if (gallery.Hub == null)
									link.NavigateUrl = MediaGalleryUrls.Instance().Download(post);
								else
									link.NavigateUrl = MediaGalleryUrls.Instance().HubMediaGalleryPostDownload(gallery.Hub.ApplicationKey, post.PostID);
							}
							else
								this.AutomatedVisible = false;
							break;
						case MediaGalleryPostLinkTo.Edit:
							if (IgnoreLinkPermissions || Permissions.ValidatePermissions(gallery, Permission.Manage_Edit, context.User, post))
							{
								link = new HyperLink();
								if (gallery.Hub == null)
									link.NavigateUrl = MediaGalleryUrls.Instance().MediaGalleryPostEdit(gallery.ApplicationKey, post.PostID);
								else
									link.NavigateUrl = MediaGalleryUrls.Instance().HubMediaGalleryPostEdit(gallery.Hub.ApplicationKey, post.PostID);
							}
							else
								this.AutomatedVisible = false;
							break;
						case MediaGalleryPostLinkTo.View:
							// View, ViewNext and ViewPrevious need no permission check.
							link = new HyperLink();
							if (gallery.Hub == null)
								link.NavigateUrl = MediaGalleryUrls.Instance().ViewMediaGalleryPost(gallery.ApplicationKey, post.PostID);
							else
								link.NavigateUrl = MediaGalleryUrls.Instance().HubMediaGalleryPost(gallery.Hub.ApplicationKey, post.PostID);
							break;
						case MediaGalleryPostLinkTo.ViewNext:
							link = new HyperLink();
							if (gallery.Hub == null)
								link.NavigateUrl = MediaGalleryUrls.Instance().NextMediaGalleryPost(post.PostID);
							else
								link.NavigateUrl = MediaGalleryUrls.Instance().HubNextMediaGalleryPost(gallery.Hub.ApplicationKey, post.PostID);
							break;
						case MediaGalleryPostLinkTo.ViewPrevious:
							link = new HyperLink();
							if (gallery.Hub == null)
								link.NavigateUrl = MediaGalleryUrls.Instance().PreviousMediaGalleryPost(post.PostID);
							else
								link.NavigateUrl = MediaGalleryUrls.Instance().HubPreviousMediaGalleryPost(gallery.Hub.ApplicationKey, post.PostID);
							break;
					}
				}
			}
	
			// Null when LinkTo is Nothing, the post is missing or a permission check failed.
			return link;
		}
	}
}
