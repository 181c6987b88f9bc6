using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	/// <summary>
	/// Singleton helper that resolves media gallery data for a control, searching enclosing data
	/// containers before the page context.
	/// </summary>
	public class MediaGalleryControlUtility : CSControlUtility
	{
		private static MediaGalleryControlUtility _mediaGalleryControlUtility;

		/// <summary>
		/// Static initializer
		/// </summary>
		static MediaGalleryControlUtility()
		{
			_mediaGalleryControlUtility = new MediaGalleryControlUtility();
		}

		/// <summary>
		/// Protected so callers go through Instance(), while subclasses can still derive from it.
		/// </summary>
		protected MediaGalleryControlUtility()
		{
		}

		/// <summary>
		/// Gets the instance of this utility singleton
		/// </summary>
		/// <value>The instance.</value>
		public static MediaGalleryControlUtility Instance()
		{
			return _mediaGalleryControlUtility;
		}

		/// <summary>
		/// Gets the current media gallery post metadata.
		/// </summary>
		/// <param name="currentControl">The current control.</param>
		public virtual MediaGalleryPostMetadata GetCurrentMediaGalleryPostMetadata(Control currentControl)
		{
			return GetCurrent<MediaGalleryPostMetadata>(currentControl);
		}

		/// <summary>
		/// Gets the current media gallery post.
		/// </summary>
		/// <param name="currentControl">The current control.</param>
		public virtual MediaGalleryPost GetCurrentMediaGalleryPost(Control currentControl)
		{
			DataContainer container;
			MediaGalleryPost post;

			// the container hierarchy should be checked first (closer to the current control) -- it's available through our panels
			// the globally used item retains other barriers -- restricted to only 'post' data,
			// the item stored in the context may be something unrelated (ie: a profile page, a content mediaGallery)
			for (container = GetParentDataContainer(currentControl); container != null; container = GetParentDataContainer(container.Control))
			{
				// A container holding a non-file post is skipped, not returned, so the search
				// keeps climbing to outer containers.
				if (container.Get<MediaGalleryPost>() != null)
				{
					post = container.Get<MediaGalleryPost>();
					if (post.MediaGalleryPostType == MediaGalleryPostType.File)
						return post;
				}
			}

			// The page context is consulted only after every enclosing container failed to yield a
			// file post.
			post = GetPageContext(currentControl.Page).GetCurrent<MediaGalleryPost>();
			if (post != null && post.MediaGalleryPostType == MediaGalleryPostType.File)
				return post;

			// Null when neither the containers nor the page context hold a post of type File.
			return null;
		}

		/// <summary>
		/// Gets the current media gallery post feedback.
		/// </summary>
		/// <param name="currentControl">The current control.</param>
		public virtual MediaGalleryPost GetCurrentMediaGalleryPostFeedback(Control currentControl)
		{
			MediaGalleryPost post;

			DataContainer container;
			for (container = GetParentDataContainer(currentControl); container != null; container = GetParentDataContainer(container.Control))
			{
				if (container.Get<MediaGalleryPost>() != null)
				{
					post = container.Get<MediaGalleryPost>();
					// Only posts of type Comment count here; a file post in a closer container is
					// passed over.
					if (post.MediaGalleryPostType == MediaGalleryPostType.Comment)
						return post;
				}
			}

			post = GetPageContext(currentControl.Page).GetCurrent<MediaGalleryPost>();
			if (post != null && post.MediaGalleryPostType == MediaGalleryPostType.Comment)
				return post;

			return null;
		}

		/// <summary>
		/// Gets the current media gallery.
		/// </summary>
		/// <param name="currentControl">The current control.</param>
		public virtual MediaGallery GetCurrentMediaGallery(Control currentControl)
		{
			return GetCurrent<MediaGallery>(currentControl);
		}

		/// <summary>
		/// Gets the current group.
		/// </summary>
		/// <param name="currentControl">The current control.</param>
		public override Group GetCurrentGroup(Control currentControl)
		{
			DataContainer container;
			Group group;

			// the container hierarchy should be checked first (closer to the current control) -- it's available through our panels
			// the globally used item retains other barriers -- restricted to media gallery groups, the item stored in the context may be something unrelated (ie: a profile page, a content mediaGallery)
			for (container = GetParentDataContainer(currentControl); container != null; container = GetParentDataContainer(container.Control))
			{
				if (container.Get<Group>() != null)
				{
					group = container.Get<Group>();
					// Groups from other applications are ignored so an outer media gallery group
					// can still be found.
					if (group.ApplicationType == MediaGalleries.Components.MediaGalleries.ApplicationType)
						return group;
				}
			}

			// check the commonly use item
			group = GetPageContext(currentControl.Page).GetCurrent<Group>();
			if (group != null)
			{
				// disallow other applications in this case
				if (group.ApplicationType == MediaGalleries.Components.MediaGalleries.ApplicationType)
					return group;
			}

			// Null if no media gallery group is found, even when the page context holds a group of
			// another application.
			return null;
		}
	}
}
