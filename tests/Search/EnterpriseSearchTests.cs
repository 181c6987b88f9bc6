/*
 * Indexes forum posts into a per-test index folder and searches them through IndexServer. The
 * constructor adds a Search path and a "post" URL to the test site's config files before any
 * indexing is done. Each test hands posts to Insert through a PostsTask. Find then queries
 * settings 1000 as the given roles, "Everyone" by default. The tests cover word and tag logic,
 * reindexing, read permissions, date ranges and the licence check on the scheduled job.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Enterprise.Search;
using CommunityServer.EnterpriseSearch.Components;
using Tests.Core;
using Valbeto.Registration;
using Xunit;

namespace Tests.Search
{
    /// <summary>Forum posts indexed by 010's IndexServer in a test site's index folder and searched there.</summary>
    public class EnterpriseSearchTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own site folder, index
        /// and server.
        /// </summary>
        private readonly CoreSite site = new CoreSite();
        private readonly IndexServer server = new IndexServer();
        /// <summary>
        /// The time is 23:30, so the second post, one hour later, falls on the next calendar day.
        /// </summary>
        private static readonly DateTime day = new DateTime(2024, 5, 1, 23, 30, 0);

        public EnterpriseSearchTests()
        {
            // Inserts the Search element just before the closing root tag, pointing the index at a
            // folder inside the site.
            File.WriteAllText(Path.Combine(site.Root, "communityserver.config"), CoreSite.Config.Replace("</CommunityServer>",
                "<Search path=\"" + Path.Combine(site.Root, "index") + "\" /></CommunityServer>"));
            // Adds the "post" URL pattern ahead of the existing "home" entry.
            File.WriteAllText(Path.Combine(site.Root, "SiteUrls.config"), CoreSite.Urls.Replace("<url name=\"home\"",
                "<url name=\"post\" path=\"forums/p/{0}.aspx\" /><url name=\"home\""));
            CSContext.Current.User = new User();
        }

        public void Dispose() { site.Dispose(); }

        /// <summary>The posts of one forum; the marking of posts as indexed (SQL) is recorded instead.</summary>
        private class PostsTask : IndexTask
        {
            /// <summary>
            /// Holds every post id the base task passes to ResetPostIds, in order.
            /// </summary>
            public readonly List<int> Reset = new List<int>();
            private readonly Forum forum;
            private readonly string[] tags;
            private readonly ForumPost[] posts;

            /// <summary>
            /// The 1000 matches the SettingsID set on each forum and queried by Find.
            /// </summary>
            public PostsTask(Forum forum, string[] tags, params ForumPost[] posts) : base(1000, 10)
            {
                this.forum = forum; this.tags = tags; this.posts = posts;
            }

            public override DocumentCollection GetDocuments()
            {
                DocumentCollection docs = new DocumentCollection();
                foreach (ForumPost p in posts)
                {
                    docs.Add(new SearchableForumsDocument().CreateDocument(forum, p, tags));
                    // Queues the id; after Insert, IndexedPostsAreFoundByAWord expects { 1, 2 } in
                    // Reset.
                    AddPostIDToReset(p.PostID);
                }
                return docs;
            }

            protected override void ResetPostIds(int[] idList) { Reset.AddRange(idList); }
        }

        private static Forum NewForum(int id, string readerRole)
        {
            Forum f = new Forum();
            f.SectionID = id; f.SettingsID = 1000; f.HubSectionID = 0; f.ApplicationType = ApplicationType.Forum;
            f.Name = "General"; f.ApplicationKey = "general";
            ForumPermission read = new ForumPermission();
            read.AllowMask = Permission.Read;
            // Only the named role gets read permission on the forum, and searches by other roles
            // miss its posts.
            f.PermissionSet[readerRole] = read;
            return f;
        }

        private static ForumPost NewPost(int id, string body, DateTime date)
        {
            ForumPost p = new ForumPost();
            // The subject "Post {id}" becomes the Title checked in results.
            p.PostID = id; p.ThreadID = id; p.ParentID = id; p.Subject = "Post " + id; p.FormattedBody = body;
            p.Username = "joe"; p.UserID = 5; p.PostDate = date;
            return p;
        }

        private ESSearchResultSet Find(string text, Action<SearchQuery> set = null, params string[] roles)
        {
            ESearch es = new ESearch();
            es.Query = SearchQuery.FirstPageQuery(text);
            es.Query.SettingsID = 1000;
            // An empty roles array falls back to "Everyone".
            es.Roles = roles.Length > 0 ? roles : new string[] { "Everyone" };
            // Runs after the defaults are set, so a callback can override tags, dates or OR logic.
            if (set != null) set(es.Query);
            return server.Search(es);
        }

        private void IndexTwoPosts(string[] tags)
        {
            // Only this post gets tags; both posts are in forum 3, one hour apart.
            server.Insert(new PostsTask(NewForum(3, "Everyone"), tags, NewPost(1, "The <b>zeppelin</b> flew over the lake", day)), false);
            server.Insert(new PostsTask(NewForum(3, "Everyone"), null, NewPost(2, "A grand piano in the hall", day.AddHours(1))), false);
        }

        [Fact]
        public void IndexedPostsAreFoundByAWord()
        {
            PostsTask task = new PostsTask(NewForum(3, "Everyone"), null, NewPost(1, "The <b>zeppelin</b> flew over the lake", day), NewPost(2, "A grand piano", day));
            server.Insert(task, false);

            // The query's capital Z still finds the lower-case word.
            ESSearchResultSet found = Find("Zeppelin");
            Assert.Equal(1, found.TotalRecords);
            ESIndexPost post = (ESIndexPost)found.Posts[0];
            Assert.Equal(new object[] { 1, "Post 1", 3, ApplicationType.Forum }, new object[] { post.PostID, post.Title, post.SectionID, post.ApplicationType });
            // The <b> markup is stripped and the hit is wrapped in a yellow highlight span.
            Assert.Equal("The <span style=\"BACKGROUND-COLOR: Yellow\">zeppelin</span> flew over the lake", post.BestMatch);
            Assert.Equal(new int[] { 1, 2 }, task.Reset.ToArray());
        }

        [Fact]
        public void IndexingAPostAgainReplacesIt()
        {
            IndexTwoPosts(null);
            // Post 1 is indexed again under the same id with new text.
            server.Insert(new PostsTask(NewForum(3, "Everyone"), null, NewPost(1, "Now a balloon", day)), false);
            Assert.Equal(0, Find("zeppelin").TotalRecords);
            // An empty query returns every document: still 2, so the old post 1 was replaced, not
            // added.
            Assert.Equal(2, Find("").TotalRecords);
        }

        [Fact]
        public void WordsMustAllMatchUnlessJoinedByOr()
        {
            IndexTwoPosts(null);
            // Words separated by spaces must all occur in the same post.
            Assert.Equal(0, Find("zeppelin piano").TotalRecords);
            Assert.Equal(2, Find("zeppelin or piano").TotalRecords);
        }

        [Fact]
        public void OnlyRolesAllowedToReadFindAPost()
        {
            server.Insert(new PostsTask(NewForum(4, "Registered Users"), null, NewPost(5, "zeppelin plans", day)), false);
            // The default "Everyone" role cannot read forum 4.
            Assert.Equal(0, Find("zeppelin").TotalRecords);
            Assert.Equal(1, Find("zeppelin", null, "Everyone", "Registered Users").TotalRecords);
        }

        [Fact]
        public void TagsMustAllMatchUnlessOred()
        {
            IndexTwoPosts(new string[] { "Alpha", "beta" });
            server.Insert(new PostsTask(NewForum(3, "Everyone"), new string[] { "alpha" }, NewPost(3, "third", day)), false);
            // Tag matching ignores case: only post 1 carries both tags; post 3 has just "alpha".
            Assert.Equal(1, Find("", q => q.Tags = new string[] { "ALPHA", "Beta" }).TotalRecords);
            // With OR, posts 1 and 3 match; post 2 has no tags.
            Assert.Equal(2, Find("", q => { q.Tags = new string[] { "alpha", "beta" }; q.LogicallyOrTags = true; }).TotalRecords);
        }

        [Fact]
        public void ADayRangeHoldsThatDaysPostsOnly()
        {
            IndexTwoPosts(null);
            // Start and end are the same date, yet post 1 at 23:30 is included while post 2 at
            // 00:30 the next day is not.
            ESSearchResultSet found = Find("", q => { q.StartDate = day.Date; q.EndDate = day.Date; });
            Assert.Equal(1, found.TotalRecords);
            Assert.Equal(1, found.Posts[0].PostID);
        }

        [Fact]
        public void TheIndexJobNeedsALicence()
        {
            XmlDocument task = new XmlDocument();
            task.LoadXml("<task count=\"5\" />");
            // Execute throws LicenseException for this task element.
            Assert.Throws<LicenseException>(() => new SearchJob().Execute(task.DocumentElement));
        }
    }
}
