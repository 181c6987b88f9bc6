/*
 * Tests PostSet.Organize, which splits a flat list of posts by PostLevel. The level-1 post becomes
 * ThreadStarter, and the deeper levels go to Replies in list order.
 */
using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using Xunit;

namespace Tests.Core
{
    public class ThreadPageTests
    {
        [Fact]
        public void OrganizeSplitsThreadStarterFromReplies()
        {
            PostSet set = new PostSet();
            set.Posts.Add(new HubPage { PostID = 1, PostLevel = 1 });
            set.Posts.Add(new HubPage { PostID = 2, PostLevel = 2 });
            set.Posts.Add(new HubPage { PostID = 3, PostLevel = 3 });

            set.Organize();

            Assert.Equal(1, set.ThreadStarter.PostID);
            Assert.Equal(new[] { 2, 3 }, set.Replies.ConvertAll(p => p.PostID).ToArray());
        }

        [Fact]
        public void PageOfRepliesHasNoThreadStarter()
        {
            PostSet set = new PostSet();
            set.Posts.Add(new HubPage { PostID = 8, PostLevel = 2 });

            set.Organize();

            // A page that holds only replies leaves ThreadStarter null, so code that reads it has
            // to allow for null.
            Assert.Null(set.ThreadStarter);
            Assert.Single(set.Replies);
        }
    }
}
