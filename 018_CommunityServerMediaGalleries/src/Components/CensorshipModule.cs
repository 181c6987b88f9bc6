/*
 * Censors media gallery posts when site censorship is enabled: the body, the subject and, for
 * posts with a positive PostID, the edit notes go through the censor transform.
 */
using CommunityServer.Components;

namespace CommunityServer.MediaGalleries.Components
{
  public class CensorshipModule : BaseMediaGalleriesFormattedBodyModule
  {
    protected override void Format(MediaGalleryPost post, CommunityServer.Components.ObjectState state)
    {
      if (!CSContext.Current.SiteSettings.EnableCensorship)
        return;

      post.FormattedBody = Transforms.CensorPost(post.FormattedBody);
      post.SetSubjectRaw(Transforms.CensorPost(post.Subject));

      // Only posts whose PostID is above zero have their edit notes filtered.
      if (post.PostID > 0)
        post.EditNotes = Transforms.CensorPost(post.EditNotes);
    }
  }
}
