using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using Xunit;

namespace Tests.Forums
{
    // A thread list's query overrides (the ThreadQuery control of a page) change only what the
    // page set. (Forum post bodies need the site settings, i.e. the database: not testable here.)
    public class DiscussionTests
    {
        [Fact]
        public void ThreadListOverridesChangeOnlyWhatWasSet()
        {
            ForumThreadQuery query = new ForumThreadQuery();
            query.ForumID = 7;
            query.PageSize = 25;
            query.SortBy = SortThreadsBy.LastPost;

            CommunityServer.Discussions.Controls.ThreadQuery overrides = new CommunityServer.Discussions.Controls.ThreadQuery();
            overrides.UnAnsweredOnly = true;
            overrides.SortBy = SortThreadsBy.TotalViews;
            overrides.ApplyQueryOverrides(query);

            Assert.True(query.UnAnsweredOnly);
            Assert.Equal(SortThreadsBy.TotalViews, query.SortBy);
            Assert.Equal(7, query.ForumID);
            Assert.Equal(25, query.PageSize);
            Assert.False(query.ActiveTopics);
        }
    }
}
