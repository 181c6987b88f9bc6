/*
 * Hooks media gallery post formatting into the application's PrePostUpdate event. Init subscribes
 * the handler, and the handler passes Gallery creates and updates whose content is a
 * MediaGalleryPost to the subclass's Format, which rewrites that post object in place during the
 * event.
 */
using CommunityServer.Components;
using System.Xml;

namespace CommunityServer.MediaGalleries.Components
{
  public abstract class BaseMediaGalleriesFormattedBodyModule : ICSModule
  {
    #region ICSModule Members

    public void Init( CSApplication csa, XmlNode node )
    {
      csa.PrePostUpdate += new CSPostEventHandler(csa_BeforeProcessPost);
    }

    #endregion

    private void csa_BeforeProcessPost(IContent content, CSPostEventArgs e)
    {
      if(e.ApplicationType == ApplicationType.Gallery )
      {
        if(e.State == ObjectState.Create || e.State == ObjectState.Update)
        {
          MediaGalleryPost mediaGalleryPost = content as MediaGalleryPost;
          if(mediaGalleryPost != null)
            this.Format(mediaGalleryPost, e.State);
        }
      }
    }

    /// <summary>
    /// Called only with a state already filtered to Create or Update; implementations change the
    /// post they receive.
    /// </summary>
    protected abstract void Format(MediaGalleryPost post, CommunityServer.Components.ObjectState state);
  }
}
