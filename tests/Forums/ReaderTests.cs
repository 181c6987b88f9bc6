/*
 * Tests how a feed reader post is shown and which users the reader accepts. RenderedBody either
 * scrubs the raw Body or returns FormattedBody when one is set. ValidateUser refuses both an
 * anonymous user and null.
 */
using CommunityServer.Components;
using CommunityServer.Reader.Components;
using Tests.Core;
using Xunit;

namespace Tests.Forums
{
    [Collection("CoreInfrastructure")]
    public class ReaderTests
    {
        [Fact]
        public void FeedPostIsShownWithTheFeedsMarkupScrubbed()
        {
            // Scrubbing the raw body runs inside a CoreSite scope, while the already-formatted
            // case below runs without one.
            using (new CoreSite())
            {
                FeedPost post = new FeedPost();
                post.Body = "<p>News<script>alert(1)</script> <b>today</b></p>";
                // ViewPostDisplay shows a post through IContent.RenderedBody
                string shown = ((IContent)post).RenderedBody(PostTarget.Default);
                // No trace of the script element is left, while the bold tag survives.
                Assert.DoesNotContain("script", shown);
                Assert.Contains("<b>today</b>", shown);
            }
        }

        [Fact]
        public void FeedPostAlreadyFormattedIsShownAsFormatted()
        {
            FeedPost post = new FeedPost();
            post.Body = "<p>raw</p>";
            post.FormattedBody = "<p>formatted</p>";
            Assert.Equal("<p>formatted</p>", ((IContent)post).RenderedBody(PostTarget.Default));
        }

        [Fact]
        public void ReaderRefusesAnonymousAndMissingUsers()
        {
            User anonymous = new User();
            // IsAnonymous is set directly here instead of coming from the user name.
            anonymous.IsAnonymous = true;
            Assert.False(ReaderConfiguration.ValidateUser(anonymous));
            Assert.False(ReaderConfiguration.ValidateUser(null));
        }
    }
}
