/*
 * Exposes one post category as bindable data and turns it into a hyperlink picked by LinkTo.
 * DataSource falls back to the category the utility reports as current for this control and caches
 * it. GetHyperLink reads that value, loads the gallery that owns the category's section, and
 * builds an RSS, gallery or hub tag-browser, or site tag-browser URL.
 */
using System;
using System.ComponentModel;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	public class PostCategoryData : ObjectDataBase
	{
		/// <summary>
		/// The post category to display on/link to
		/// </summary>
		private PostCategory _postCategory;

		/// <summary>
		/// Gets or sets the data source (PostCategory object).
		/// </summary>
		[DefaultValue(null)]
		public override Object DataSource
		{
			get
			{
				// The lookup runs only while the field is null, so a found or assigned value is
				// reused; a null result is looked up again on each read.
				if (_postCategory == null)
					_postCategory = MediaGalleryControlUtility.Instance().GetCurrentPostCategory(this);
				return _postCategory;
			}
			set
			{
				// Only PostCategory instances are accepted; null also fails the is check and
				// throws.
				if (value is PostCategory)
					_postCategory = value as PostCategory;
				else
					throw new InvalidCastException("DataSource must be a valid PostCategory object");
			}
		}


		/// <summary>
		/// Builds the hyperlink for the post category according to the LinkTo setting.
		/// </summary>
		protected override HyperLink GetHyperLink()
		{
			HyperLink hyperLink = null;
			// With Nothing, no lookup happens and null is returned.
			if (LinkTo != PostCategoryLinkTo.Nothing)
			{
				PostCategory postCategory = DataSource as PostCategory;
				if (postCategory != null)
				{
					var mediaGallery = MediaGalleries.Components.MediaGalleries.GetMediaGallery(postCategory.SectionID);
					var context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);

					// hrefs
					switch (LinkTo)
					{
						// Anonymous access picks a plain feed URL; otherwise the URL carries the
						// user's token if secure syndication is on, else AutomatedVisible goes
						// false and null is returned.
						case PostCategoryLinkTo.Rss:
							if (mediaGallery.Hub != null)
								throw new InvalidOperationException("The 'Rss' link is not valid for mediaGallerys within hubs");

							// public
							if (Permissions.ValidatePermissions(mediaGallery, Permissions.AccessPermissionKey, Users.GetAnonymousUser(true)))
								hyperLink = new HyperLink { NavigateUrl = MediaGalleryUrls.Instance().Rss(mediaGallery.ApplicationKey, postCategory.Name) };
							else
							{
								// private 
								if (context.SiteSettings.EnableSecureSyndication)
									hyperLink = new HyperLink { NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(MediaGalleryUrls.Instance().Rss(mediaGallery.ApplicationKey, postCategory.Name), context.User) };
								else
									AutomatedVisible = false;
							}

							break;

						case PostCategoryLinkTo.TagsBrowser:
							hyperLink = new HyperLink();
							// Standalone galleries use their own tag browser; galleries in a hub
							// use the hub's, keyed by the hub's application key.
							if (mediaGallery.Hub == null)
								hyperLink.NavigateUrl = MediaGalleryUrls.Instance().TagsBrowser(mediaGallery.ApplicationKey, postCategory.Name);
							else
								hyperLink.NavigateUrl = HubUrls.Instance().TagsBrowser(mediaGallery.Hub.ApplicationKey, postCategory.Name);
							
							break;

						case PostCategoryLinkTo.SiteTagsBrowser:
							// Needs only the category name, not the gallery.
							hyperLink = new HyperLink {NavigateUrl = SiteUrls.Instance().TagsBrowser(postCategory.Name)};

							break;
					}

				}
			}
			return hyperLink;
		}

		/// <summary>
		/// What the post category should be linked to.
		/// </summary>
		[DefaultValue(PostCategoryLinkTo.Nothing)]
		public PostCategoryLinkTo LinkTo
		{
			get
			{
				// An unset entry reads as Nothing, matching DefaultValue.
				return (PostCategoryLinkTo) (ViewState["LinkTo"] ?? PostCategoryLinkTo.Nothing);
			}

			set
			{
				ViewState["LinkTo"] = value;
			}
		}

	}


}
