/*
 * Exposes one image gallery post to data-binding templates: it resolves the post lazily, answers
 * property lookups for body, points and host address, and builds a hyperlink whose target depends
 * on LinkTo. Both GetPropertyValue and GetHyperLink read DataSource. On its first read DataSource
 * caches the post in _galleryPost, taking either a random picture (when UseRandomPost is set) or
 * the post from the current control context. LinkTo, UseRandomPost and IncrementViewCount are kept
 * in ViewState. In several cases where a link is not allowed or not enabled, GetHyperLink returns
 * null and sets AutomatedVisible to false.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{
	public class GalleryPostData : ObjectDataBase
	{
		/// <summary>
		/// Cached bound post. Once it is non-null the DataSource getter stops looking it up, so in
		/// random mode one control instance keeps the same picture for all its property and link
		/// reads.
		/// </summary>
		GalleryPost _galleryPost = null;

		/// <summary>
		/// Gets the value of the specified data source member.
		/// </summary>
		protected override object GetPropertyValue(string property)
		{
			// An empty property name, or no resolvable post, falls through to the base lookup.
			// Reading DataSource here can trigger the lazy lookup.
			if (!(string.IsNullOrEmpty(property) || DataSource == null))
			{
				var galleryPost = (DataSource as GalleryPost);

				// Names match case-insensitively, so "Body" and "BODY" both reach the body case.
				// Names not listed here go to the base implementation.
				switch (property.ToLower())
				{
					case "formattedbody":
					case "body":
						{
							// Only full renders, where TruncateAt is below zero, count as a view,
							// so a truncated excerpt in a list leaves the count alone. Each body
							// or formattedbody read with these settings calls IncrementViewsCount
							// again.
							if (IncrementViewCount && TruncateAt < 0)
							{
								GalleryControlUtility.Instance().IncrementViewsCount(Page, galleryPost);
							}

							return galleryPost.RenderedBody(PostTarget.Gallery);
						}

					case "points":
						{
							return Formatter.PostPoints(galleryPost, false);
						}

					case "userhostaddress":
						{
							return Formatter.PostIPAddress(galleryPost, false);
						}

				}
			}

			return base.GetPropertyValue(property);
		}

	    public bool UseRandomPost
	    {
            // A missing ViewState entry reads as false.
            get { return (bool)(ViewState["UseRandomPost"] ?? false); }
            set { ViewState["UseRandomPost"] = value; }
	    }

		/// <summary>
		/// Generates the value for using data binding hyperlink context.
		/// </summary>
		protected override HyperLink GetHyperLink()
		{
			// Stays null when LinkTo is Nothing, when no post resolves, or when the selected case
			// declines to build a link.
			HyperLink hyperLink = null;

			if (LinkTo != GalleryPostLinkTo.Nothing)
			{
				var galleryPost = (DataSource as GalleryPost);
				if (galleryPost != null)
				{
					// Uses the gallery already attached to the post if there is one, otherwise
					// loads it by the post's SectionID.
					Gallery gallery = galleryPost.Gallery ?? Galleries.GetGallery(galleryPost.SectionID);
					var csContext = GalleryControlUtility.Instance().GetCurrentCSContext(Page);

				    switch (LinkTo)
					{
						case GalleryPostLinkTo.Edit:
							// Only users with Modify permission on the gallery get the edit link.
							// For everyone else the control is hidden.
							if (Permissions.ValidatePermissions((Section)gallery, Permission.Modify, csContext.User))
							{
								hyperLink = new HyperLink();
								hyperLink.NavigateUrl = GalleryUrls.Instance().ControlPanel_Photos_EditPost(galleryPost.PostID, string.Empty);
							}
							else
							{
								AutomatedVisible = false;
							}
					        break;

						case GalleryPostLinkTo.Image:
					        hyperLink = new HyperLink();
					        hyperLink.NavigateUrl = GalleryUrls.Instance().PictureUrl(galleryPost);
					        break;

                        case GalleryPostLinkTo.ImageThumbnail:
					        // Uses the gallery's thumbnail width and height in the picture URL.
					        var thumb = gallery.GetThumbnailSettings();
					        hyperLink = new HyperLink();
					        hyperLink.NavigateUrl = GalleryUrls.Instance().PictureUrl(
					            galleryPost,
					            GalleryImageType.Thumbnail,
					            thumb.Width,
					            thumb.Height);
					        break;

					    case GalleryPostLinkTo.ImageMicro:
					        // The Micro and Gallery cases reuse the thumbnail settings' width and
					        // height. The image type passed to PictureUrl is what selects the
					        // variant.
					        var thumbm = gallery.GetThumbnailSettings();
					        thumbm.GalleryImageType = GalleryImageType.Micro;
					        hyperLink = new HyperLink();
					        hyperLink.NavigateUrl = GalleryUrls.Instance().PictureUrl(
					            galleryPost,
					            GalleryImageType.Micro,
					            thumbm.Width,
					            thumbm.Height);
					        break;

					    case GalleryPostLinkTo.ImageGallery:
					        var thumbg = gallery.GetThumbnailSettings();
					        thumbg.GalleryImageType = GalleryImageType.Gallery;
					        hyperLink = new HyperLink();
					        hyperLink.NavigateUrl = GalleryUrls.Instance().PictureUrl(
					            galleryPost,
					            GalleryImageType.Gallery,
					            thumbg.Width,
					            thumbg.Height);
					        break;

					    case GalleryPostLinkTo.ImageSecondaryThumbnail:
					        var settings = gallery.GetSecondaryThumbnailSettings();
					        hyperLink = new HyperLink();
					        hyperLink.NavigateUrl = GalleryUrls.Instance().PictureUrl(
					            galleryPost,
					            GalleryImageType.SecondaryThumbnail,
					            settings.Width,
					            settings.Height);
					        break;

						case GalleryPostLinkTo.ImageDetails:
					        var detailsSettings = gallery.GetPictureDetailsSettings();
					        hyperLink = new HyperLink();
					        hyperLink.NavigateUrl = GalleryUrls.Instance().PictureUrl(
					            galleryPost,
					            GalleryImageType.Details,
					            detailsSettings.Width,
					            detailsSettings.Height);
					        break;

						case GalleryPostLinkTo.ImageSlideshow:
					        var slideshowSettings = gallery.GetSlideshowSettings();
					        hyperLink = new HyperLink();
					        hyperLink.NavigateUrl = GalleryUrls.Instance().PictureUrl(
					            galleryPost,
					            GalleryImageType.Slideshow,
					            slideshowSettings.Width,
					            slideshowSettings.Height);
					        break;

						case GalleryPostLinkTo.ImageOriginal:
					        // A new settings object flagged OriginalSize supplies the Width and
					        // Height for the original-image URL, in place of any gallery-level
					        // setting.
					        var originalFullSizedSettings = new GalleryImageSettings();
					        originalFullSizedSettings.OriginalSize = true;
					        hyperLink = new HyperLink();
					        hyperLink.NavigateUrl = GalleryUrls.Instance().PictureUrl(
					            galleryPost,
					            GalleryImageType.Original,
					            originalFullSizedSettings.Width,
					            originalFullSizedSettings.Height);
					        break;

						case GalleryPostLinkTo.RssComments:
							// The comment feed needs RSS enabled, comments enabled and an unlocked
							// post. If any of these fails, the link stays null but visibility is
							// not changed.
							if (gallery.EnableRss && gallery.EnableCommentsOverride && !galleryPost.IsLocked)
							{
								// If anonymous users can read the gallery, the plain feed URL is
								// used. Otherwise, when secure syndication is on, the URL carries
								// a token for the current user. Failing both, the control is
								// hidden.
								if (Permissions.ValidatePermissions((Section)gallery, Permission.Read, Users.GetAnonymousUser(true)))
								{
									hyperLink = new HyperLink();
									hyperLink.NavigateUrl = GalleryUrls.Instance().CommentRss(gallery.ApplicationKey, galleryPost.PostID);
								}
                                else if (csContext.SiteSettings.EnableSecureSyndication)
                                {
                                    hyperLink = new HyperLink { NavigateUrl = CommunityServer.Components.SiteUrls.FormatUrlWithUserNameToken(GalleryUrls.Instance().CommentRss(gallery.ApplicationKey, galleryPost.PostID), csContext.User) };
                                }
								else
								{
									AutomatedVisible = false;
								}
							}
							break;

						case GalleryPostLinkTo.ViewExif:
							// When the gallery has EXIF turned off, the EXIF link is hidden.
							if (gallery.EnableExif)
							{
								hyperLink = new HyperLink();
								hyperLink.NavigateUrl = GalleryUrls.Instance().ViewExif(gallery.ApplicationKey, galleryPost);
							}
							else
							{
								AutomatedVisible = false;
							}
							break;

						case GalleryPostLinkTo.ViewOrderPrints:
							// Both the gallery-level override and the post's own flag must allow
							// ordering. The URL then carries the original picture size plus the
							// thumbnail size.
							if (gallery.EnableOrderPrintsOverride && galleryPost.EnableOrderPrints)
							{
								var thumbnail = gallery.GetThumbnailSettings();

								hyperLink = new HyperLink();
								hyperLink.NavigateUrl = GalleryUrls.Instance().ViewOrderPrints(gallery.ApplicationKey, galleryPost.PostID, galleryPost.OriginalWidth, galleryPost.OriginalHeight, thumbnail.Width, thumbnail.Height);
							}
							else
							{
								AutomatedVisible = false;
							}
							break;

						// The picture view link is built with no permission or setting check.
						case GalleryPostLinkTo.ViewPicture:
                            hyperLink = new HyperLink();
                            hyperLink.NavigateUrl = GalleryUrls.Instance().ViewPicture(gallery.ApplicationKey, galleryPost);
							break;
					}
				}
			}

			return hyperLink;
		}

		/// <summary>
		/// Gets or sets the data source this data object is bound to.
		/// </summary>
		public override object DataSource
		{
			get
			{
				// The lookup runs only while nothing is cached, so a null result is retried on the
				// next read.
				if (_galleryPost == null)
				{
				    if (UseRandomPost)
				    {
				        // Random mode prefers the current gallery and falls back to a random one.
				        // The current category narrows the pick, and -1 is passed when there is no
				        // category.
				        Gallery gallery = GalleryControlUtility.Instance().GetCurrentGallery(this);
				        if (gallery == null)
				            gallery = Galleries.GetRandomGallery(true);

				        if (gallery != null)
				        {
				            PostCategory category = GalleryControlUtility.Instance().GetCurrentPostCategory(this);

                            _galleryPost = GalleryPosts.GetRandomPicture(gallery.SectionID, category == null ? -1 : category.CategoryID);
				        }
				    }
				    else
				        _galleryPost = GalleryControlUtility.Instance().GetCurrentGalleryPost(this);
				}

				return _galleryPost;
			}
			set
			{
				// Only image posts are accepted. Any other post type, a non-post object or null
				// throws InvalidCastException.
				if (value is GalleryPost)
				{
					var galleryPost = value as GalleryPost;
					if (galleryPost.GalleryPostType != GalleryPostType.Image)
						throw (new System.InvalidCastException("DataSource must be a valid GalleryPost of type Image"));

					_galleryPost = galleryPost;
				}
				else
					throw (new System.InvalidCastException("DataSource must be a valid GalleryPost object"));
			}
		}

		/// <summary>
		/// Sets how the post is to be linked.
		/// </summary>
		public GalleryPostLinkTo LinkTo
		{
			get
			{
				// Defaults to Nothing, so GetHyperLink makes no link until LinkTo is set.
				return (GalleryPostLinkTo)(ViewState["LinkTo"] ?? GalleryPostLinkTo.Nothing);
			}
			set
			{
				ViewState["LinkTo"] = value;
			}
		}

        /// <summary>
        ///	Set to true to increment the view count of the post when (and only when) TruncateAt 
        ///	is less than zero (i.e. for full post renders).
        /// </summary>
        public bool IncrementViewCount
        {
	        get
	        {
		        return (bool) (ViewState["IncrementViewCount"] ?? false);
	        }
	        set
	        {
                ViewState["IncrementViewCount"] = value;	
	        }
        }
	}
}
