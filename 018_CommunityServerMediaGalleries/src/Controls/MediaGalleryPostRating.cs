/*
 * Star rating control for a gallery file post. The post comes from the page's current post unless
 * one was set. The details script and the details switch are kept in view state and passed to the
 * rating base through the two overrides.
 */
namespace CommunityServer.MediaGalleries.Controls
{
	using System;

	using System.Security;

	using CommunityServer.Controls;
	using CommunityServer.Components;
	using CommunityServer.MediaGalleries.Components;

	public class MediaGalleryPostRating : CommunityServer.Controls.RateableContentStarRatingBase
	{

		MediaGalleryPost _post = null;

		public override object DataSource
		{
			get
			{
				if ( _post == null )
				{
					_post  = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPost(this);
				}

				return _post;
			}
			set
			{
				if (value is MediaGalleryPost)
				{
					MediaGalleryPost post = value as MediaGalleryPost;
					// Only File posts are accepted; null and other values throw
					// InvalidCastException.
					if ( post.MediaGalleryPostType != MediaGalleryPostType.File )
					{
						throw new InvalidCastException("DataSource must be a valid MediaGalleryPost of type File");
					}

					_post = post;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid MediaGalleryPost object");
				}
			}
		}

		protected override string GetViewDetailsScript()
		{
			return ViewDetailsScript;
		}

		protected override bool GetEnableDetails()
		{
			return EnableDetails;
		}

		#region Public Properties

		public virtual string ViewDetailsScript
		{
			get
			{
				string _viewDetailsScript = (string)ViewState["ViewDetailsScript"];
				// Returns an empty string, never null, when no script was set.
				return (_viewDetailsScript != null) ? _viewDetailsScript : string.Empty;
			}
			set { ViewState["ViewDetailsScript"] = value; }
		}

		public virtual bool EnableDetails
		{
			// Unset view state reads as false.
			get { return (bool)(ViewState["EnableDetails"] ?? false); }
			set { ViewState["EnableDetails"] = value; }
		}

		#endregion
	}
}
