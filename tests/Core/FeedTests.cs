/*
 * Checks how CachedFeed decides that a client's copy is current from an ETag or a date, and what
 * ETag it takes when none is given.
 */
using System;
using CommunityServer.Components;
using Xunit;

namespace Tests.Core
{
    // A cached syndication feed answers conditional GETs (304) by ETag or by date.
    public class FeedTests
    {
        [Fact]
        public void ClientWithCurrentCopyGetsNotModified()
        {
            DateTime built = new DateTime(2024, 3, 1, 10, 0, 0, 500, DateTimeKind.Utc);
            CachedFeed feed = new CachedFeed(built, "\"v7\"", "<rss/>");

            Assert.True(feed.IsCacheOK("\"v7\"", null));
            Assert.False(feed.IsCacheOK("\"v6\"", null));
            // The date header has whole-second precision, so the extra 500 ms in the build time is
            // ignored: the same second counts as current, and one second earlier does not.
            Assert.True(feed.IsCacheOK(null, "Fri, 01 Mar 2024 10:00:00 GMT"));
            Assert.False(feed.IsCacheOK(null, "Fri, 01 Mar 2024 09:59:59 GMT"));
            // With neither an ETag nor a date the copy never counts as current.
            Assert.False(feed.IsCacheOK(null, null));
        }

        [Fact]
        public void FeedWithoutEtagGetsOneFromItsDate()
        {
            CachedFeed feed = new CachedFeed(new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc), null, "<rss/>");
            // A null ETag is replaced by a generated non-empty one, which the feed then accepts.
            Assert.False(string.IsNullOrEmpty(feed.Etag));
            Assert.True(feed.IsCacheOK(feed.Etag, null));
        }
    }
}
