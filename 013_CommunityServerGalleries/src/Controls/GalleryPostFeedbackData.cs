/*
 * Exposes one comment or trackback on a gallery picture to data-binding templates. DataSource
 * lazily resolves the feedback post from the current control context and caches it.
 * GetPropertyValue answers body, points and host address, and GetHyperLink builds a link chosen by
 * LinkTo. The Feedback link points at the parent picture, while the User link points at the
 * author's own URL or profile page. LinkTo and LinkRel are kept in ViewState.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{
	public class GalleryPostFeedbackData : ObjectDataBase
	{
		GalleryPost _galleryPost = null;

		/// <summary>
		/// Gets the value of the specified data source member.
		/// </summary>
		protected override object GetPropertyValue(string property)
		{
			// An empty property name, or no resolvable feedback post, falls through to the base
			// lookup.
			if (!(string.IsNullOrEmpty(property) || DataSource == null))
			{
				var galleryPost = (DataSource as GalleryPost);

				// Names match case-insensitively. Unlike the image post control, reading the body
				// here never counts a view.
				switch (property.ToLower())
				{
					case "formattedbody":
					case "body":
						{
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

		/// <summary>
		/// Generates the value for using data binding hyperlink context.
		/// </summary>
		protected override HyperLink GetHyperLink()
		{
			HyperLink hyperLink = null;

			if (LinkTo != GalleryPostFeedbackLinkTo.Nothing)
			{
				var galleryPost = (DataSource as GalleryPost);
				if (galleryPost != null)
				{
					Gallery gallery = (galleryPost.Gallery ?? Galleries.GetGallery(galleryPost.SectionID));

					var csContext = GalleryControlUtility.Instance().GetCurrentCSContext(Page);
					var config = GalleryConfiguration.Instance();


					switch (LinkTo)
					{
						case GalleryPostFeedbackLinkTo.Feedback:
							// Finds the parent picture through ParentID. If that lookup returns
							// null, no link is made.
							GalleryPost photoPost = GalleryPosts.GetPicture(galleryPost.ParentID);
							if (photoPost != null)
							{
								hyperLink = new HyperLink();
								hyperLink.NavigateUrl = GalleryUrls.Instance().PictureUrl(photoPost);
							}
							break;

						case GalleryPostFeedbackLinkTo.User:
							// An author-supplied URL wins. For anonymous authors, rel is set to
							// nofollow when the configuration's NoFollow is on and no LinkRel was
							// set. ViewState is checked directly because the getter turns an unset
							// value into an empty string.
							if (galleryPost.HasTitleUrl)
							{
								hyperLink = new HyperLink();
								hyperLink.NavigateUrl = galleryPost.TitleUrl;

								if (galleryPost.AuthorID == Users.GetAnonymousUser().UserID && ViewState["LinkRel"] == null && config.NoFollow)
									LinkRel = "nofollow";
							}
							else if ((galleryPost.AuthorID != Users.GetAnonymousUser().UserID))
							{
								// With no title URL, registered authors link to their profile, and
								// anonymous authors get no link.
								hyperLink = new HyperLink();
								hyperLink.NavigateUrl = Globals.GetSiteUrls().UserProfile(galleryPost.AuthorID);
							}

							if (hyperLink != null)
							{
								// Comments get the author's display name as a tooltip, and
								// trackbacks get the fixed title "TrackBack".
								if (galleryPost.GalleryPostType == GalleryPostType.Comment)
								{
									hyperLink.ToolTip = galleryPost.DisplayName;
								}
								else if (galleryPost.GalleryPostType == GalleryPostType.Trackback)
								{
									hyperLink.Attributes.Add("title", "TrackBack");
								}
							}
							break;
					}
				}
			}

			return hyperLink;
		}

        public override string LinkRel
        {
            get
            {
                // An unset value reads as an empty string.
                return (ViewState["LinkRel"] as string) ?? string.Empty;
            }
            set
            {
                ViewState["LinkRel"] = value;
            }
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
					_galleryPost = GalleryControlUtility.Instance().GetCurrentGalleryPostFeedback(this);

				return _galleryPost;
			}
			set
			{
				if (value is GalleryPost)
				{
					var galleryPost = value as GalleryPost;
					// Only Comment or Trackback posts are accepted. Other types, a non-post object
					// or null throw InvalidCastException.
					if (galleryPost.GalleryPostType != GalleryPostType.Comment && galleryPost.GalleryPostType != GalleryPostType.Trackback)
						throw (new System.InvalidCastException("DataSource must be a valid GalleryPost of type Comment or Trackback"));

					_galleryPost = galleryPost;
				}
				else
					throw (new System.InvalidCastException("DataSource must be a valid GalleryPost object"));
			}
		}

		/// <summary>
		/// Sets how the post is to be linked.
		/// </summary>
		public GalleryPostFeedbackLinkTo LinkTo
		{
			get
			{
				return (GalleryPostFeedbackLinkTo)(ViewState["LinkTo"] ?? GalleryPostFeedbackLinkTo.Nothing);
			}
			set
			{
				ViewState["LinkTo"] = value;
			}
		}
	}
}
