/*
 * When the site setting EnableCensorship is on, Format runs the post's formatted body, subject,
 * video duration and edit notes through Transforms.CensorPost and writes each result back onto the
 * post.
 */
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
    public class CensorshipModule : BaseForumFormattedBodyModule
    {

        public CensorshipModule()
        {

        }

        protected override void Format(ForumPost post)
        {
            if (CSContext.Current.SiteSettings.EnableCensorship)
            {
                post.FormattedBody = Transforms.CensorPost(post.FormattedBody);
                post.SetSubjectRaw(Transforms.CensorPost(post.Subject));

                post.VideoDuration = Transforms.CensorPost(post.VideoDuration);

                // Edit notes are censored only for posts whose PostID is above zero.
                if (post.PostID > 0)
                {
                    post.EditNotes = Transforms.CensorPost(post.EditNotes);
                }
            }
        }
    }
}
