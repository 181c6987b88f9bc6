using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
    /// <summary>
    /// Scrubs the formatted body of forum posts.
    /// </summary>
    public class HtmlScrubbingModule : BaseForumFormattedBodyModule
    {
  
        public HtmlScrubbingModule()
        {

        }

        protected override void Format(ForumPost post)
        {
            // Overwrites the formatted body; the unscrubbed markup is not kept.
            post.FormattedBody = HtmlScrubber.Clean(post.FormattedBody, false, true);
        }
    }
}
