namespace CommunityServer.ControlPanel.UI
{
	using ComponentArt.Web.UI;

	using CommunityServer.Components;
	using CommunityServer.ControlPanel.Components;
	using CommunityServer.Galleries;
	using CommunityServer.Galleries.Components;

	public class BaseGalleryControl : BaseControl
	{		
		/// <summary>
		/// Defaults to Image until a page or markup sets PostType.
		/// </summary>
		private GalleryPostType gpt = GalleryPostType.Image;
		protected BaseGalleryPage GalleryPage
		{
			get { return this.Page as BaseGalleryPage; }
		}

		/// <summary>
		/// Gets a value indicating the currently selected Gallery.  This is a special
		/// setting that applies to the page, not the gallery.
		/// </summary>
		/// <value>A <see cref="Gallery"/> object representing the currently selected gallery.</value>
		protected Gallery CurrentGallery
		{
			// Throws if the hosting page is not a BaseGalleryPage.
			get { return this.GalleryPage.CurrentGallery; }
		}
		
		public virtual GalleryPostType PostType
		{
			get { return this.gpt; }
			set { this.gpt = value; }
		}
	}
}
