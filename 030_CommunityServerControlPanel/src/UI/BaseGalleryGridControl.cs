/*
 * Base class for gallery grid controls: it exposes the hosting page as a BaseGalleryPage with its
 * current gallery, and a post type that defaults to Undefined.
 */
using System.Web.UI;

using CommunityServer.Galleries;
using CommunityServer.Galleries.Components;

namespace CommunityServer.ControlPanel.UI
{
  public class BaseGalleryGridControl : BaseGridControl
  {
    private GalleryPostType gpt = GalleryPostType.Undefined;
    public BaseGalleryGridControl() { }

    #region Event Handling
    protected BaseGalleryPage GalleryPage
    {
      get
      {
        // The as-cast yields null when the hosting page is not a BaseGalleryPage.
        return (PanelPage as BaseGalleryPage);
      }
    }

    protected Gallery CurrentGallery
    {
      get
      {
        // This dereferences GalleryPage, so the control must sit on a BaseGalleryPage.
        return GalleryPage.CurrentGallery;
      }
    }

    public virtual GalleryPostType PostType
    {
      get
      {
        return gpt;
      }
      set
      {
        gpt = value;
      }
    }
    #endregion
  }
}
