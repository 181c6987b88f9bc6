/*
 * Supplies the forum-specific pieces of an RSS feed: item links to the post page, attachment
 * enclosure URLs and author display names. It overrides hooks of BaseRssWriter and hands posts,
 * section and base URL to it unchanged.
 */
using System.Collections.Generic;
using CommunityServer.Discussions;
using CommunityServer.Components;
namespace CommunityServer.Discussions.Components
{
    /// <summary>
    /// Summary description for BaseForumsRssWriter.
    /// </summary>
    public abstract class BaseForumsRssWriter : BaseRssWriter
    {
        public BaseForumsRssWriter(List<Post> posts, Section s, string baseUrl)
            : base(posts, s, baseUrl)
        {
        }

        #region Build Functions

        protected override string BuildLink(Post p)
        {
            return Globals.GetSiteUrls().Post(p.PostID);
        }

        protected override string EnclosureUrl(PostAttachment pa)
        {
            // Remote attachments already carry a full address and are used as is; local ones go
            // through FormatUrl.
            if (pa.IsRemote)
                return pa.Url;
            else
                return FormatUrl(pa.Url);
        }
        #endregion
        protected override string GetUserName(Post p)
        {
            User u = p.User;
            // When the post has no User attached, look the author up by ID and name; if both fail,
            // the raw Username stored on the post is used.
            if(u == null)
                u = Users.GetUser(p.UserID, p.Username, false, true);
            if(u != null)
                return u.DisplayName;
            
            return p.Username;
        }
    }
}
