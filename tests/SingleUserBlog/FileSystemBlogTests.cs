/*
 * Runs the file-based DataLayer through a temporary site: posts, comments, categories, archives,
 * sign-in and settings all end up in files under App_Data. Tests switch between owner and reader
 * with SignInAsOwner and SignOut. They check that only the owner may write or delete, and that
 * readers see only approved posts. Several assertions read the raw files to confirm what was
 * stored.
 */
using System;
using System.IO;
using TelleMex.SingleUserBlog.Common;
using TelleMex.SingleUserBlog.Services;
using Xunit;

namespace Tests.SingleUserBlog
{
    [Collection("SingleUserBlog")]
    public class FileSystemBlogTests
    {
        /// <summary>
        /// published becomes IsApproved, which decides whether readers see the post.
        /// </summary>
        private static Post NewPost(string title, string body, bool published)
        {
            Post post = new Post();
            post.DisplayName = title;
            post.Description = body;
            post.IsApproved = published;
            return post;
        }

        [Fact]
        public void OwnerWritesPostAndReaderReadsItBack()
        {
            using (BlogSite site = new BlogSite())
            {
                site.SignInAsOwner();
                // SavePost returns the stored post with its new Id, used to find the file and
                // reload it.
                Post saved = DataLayer.Instance.SavePost(NewPost("First", "<p>Hello</p>", true));

                // Each post gets its own folder holding post.txt.
                Assert.True(File.Exists(site.DataPath("Posts", saved.Id, "post.txt")));
                site.SignOut();
                Post read = DataLayer.Instance.LoadPost(saved.Id, true);
                Assert.Equal("First", read.DisplayName);
                Assert.Equal("<p>Hello</p>", read.Description);
                // Dates are stored in universal time and read back in the blog's zone.
                Assert.Equal(saved.DateCreated, read.DateCreated);
                // The published post is the only entry in the latest-posts list.
                Assert.Single(DataLayer.Instance.ListPostsByLatest(10));
            }
        }

        [Fact]
        public void OnlyTheOwnerSavesAndDeletesPosts()
        {
            using (BlogSite site = new BlogSite())
            {
                // With no one signed in, saving throws ApplicationException.
                Assert.Throws<ApplicationException>(() => DataLayer.Instance.SavePost(NewPost("x", "y", true)));

                site.SignInAsOwner();
                Post post = DataLayer.Instance.SavePost(NewPost("Doomed", "body", true));
                site.SignOut();
                // A reader may not delete either.
                Assert.Throws<ApplicationException>(() => DataLayer.Instance.DeletePost(post.Id));

                site.SignInAsOwner();
                DataLayer.Instance.DeletePost(post.Id);
                // After deletion the post cannot be loaded and its folder is gone.
                Assert.Null(DataLayer.Instance.LoadPost(post.Id, true));
                Assert.False(Directory.Exists(site.DataPath("Posts", post.Id)));
            }
        }

        [Fact]
        public void UnpublishedPostIsHiddenFromReaders()
        {
            using (BlogSite site = new BlogSite())
            {
                site.SignInAsOwner();
                Post draft = DataLayer.Instance.SavePost(NewPost("Draft", "not yet", false));
                DataLayer.Instance.SavePost(NewPost("Public", "out now", true));
                // The owner's list includes the draft.
                Assert.Equal(2, DataLayer.Instance.ListPostsByAll().Count);

                site.SignOut();
                // For a reader the draft loads as null and is left out of lists.
                Assert.Null(DataLayer.Instance.LoadPost(draft.Id));
                PostCollection visible = DataLayer.Instance.ListPostsByAll();
                Assert.Single(visible);
                Assert.Equal("Public", visible[0].DisplayName);
            }
        }

        [Fact]
        public void PostWithoutApprovalMarkIsPublishedWhenModerationIsOff()
        {
            using (BlogSite site = new BlogSite())
            {
                // An index entry as older data has it, with no isApproved attribute.
                File.WriteAllText(site.DataPath("Index.xml"),
                    "<Index><Post id=\"old1\" displayName=\"Old post\" dateCreated=\"2019-01-02T03:04:05\" dateModified=\"2019-01-02T03:04:05\" /></Index>");

                // The post is read from the index entry alone.
                Post post = DataLayer.Instance.LoadPost("old1");
                Assert.NotNull(post);
                // A missing approval attribute counts as approved.
                Assert.True(post.IsApproved);
            }
        }

        [Fact]
        public void LatestPostsComeNewestFirst()
        {
            using (BlogSite site = new BlogSite())
            {
                site.SignInAsOwner();
                DataLayer.Instance.SavePost(NewPost("One", "1", true));
                DataLayer.Instance.SavePost(NewPost("Two", "2", true));
                DataLayer.Instance.SavePost(NewPost("Three", "3", true));

                PostCollection latest = DataLayer.Instance.ListPostsByLatest(2);
                // Saved One, Two, Three; asking for two returns the last two saved, newest first.
                Assert.Equal(new[] { "Three", "Two" }, new[] { latest[0].DisplayName, latest[1].DisplayName });
            }
        }

        [Fact]
        public void ReaderCommentsAndOwnerDeletesComment()
        {
            using (BlogSite site = new BlogSite())
            {
                site.SignInAsOwner();
                Post post = DataLayer.Instance.SavePost(NewPost("Commented", "body", true));
                site.SignOut();

                FeedbackItem comment = new FeedbackItem();
                comment.PostId = post.Id;
                comment.DisplayName = "Nice";
                comment.Username = "Reader";
                comment.UserUrl = "http://example.org/";
                comment.Description = "Good post";
                // A signed-out reader may add a comment.
                DataLayer.Instance.SaveFeedback(comment);

                FeedbackItemCollection comments = DataLayer.Instance.ListFeedbackByPost(post.Id);
                Assert.Single(comments);
                Assert.Equal("Good post", comments[0].Description);
                Assert.Equal("Reader", DataLayer.Instance.LoadFeedback(comment.Id).Username);
                // Saving the comment raises the post's comment count.
                Assert.Equal(1, DataLayer.Instance.LoadPost(post.Id, true).CommentCount);

                // A reader may not delete a comment.
                Assert.Throws<ApplicationException>(() => DataLayer.Instance.DeleteFeedback(comment.Id));
                site.SignInAsOwner();
                DataLayer.Instance.DeleteFeedback(comment.Id);
                Assert.Empty(DataLayer.Instance.ListFeedbackByPost(post.Id));
                Assert.Null(DataLayer.Instance.LoadFeedback(comment.Id));
            }
        }

        [Fact]
        public void PostsAreFiledInCategories()
        {
            using (BlogSite site = new BlogSite())
            {
                site.SignInAsOwner();
                Category notes = new Category();
                notes.DisplayName = "Notes";
                notes = DataLayer.Instance.SaveCategory(notes);
                Post post = DataLayer.Instance.SavePost(NewPost("Filed", "body", true));
                // Links the post to the list of category ids.
                DataLayer.Instance.SavePostCategories(post.Id, new[] { notes.Id });

                Assert.Equal("Notes", DataLayer.Instance.ListCategoriesByPost(post.Id)[0].DisplayName);
                // The link is read from both sides: post to category, and category to post.
                Assert.Equal(post.Id, DataLayer.Instance.ListPostsByCategory(notes.Id)[0].Id);

                // Deleting the category also drops the post's link to it.
                DataLayer.Instance.DeleteCategory(notes.Id);
                Assert.Empty(DataLayer.Instance.ListCategories());
                // Checks the raw link file, so no leftover reference remains on disk.
                Assert.DoesNotContain(notes.Id, File.ReadAllText(site.DataPath("PostCategories.xml")));
            }
        }

        [Fact]
        public void ArchiveCountsAndListsPostsByMonth()
        {
            using (BlogSite site = new BlogSite())
            {
                site.SignInAsOwner();
                Post post = DataLayer.Instance.SavePost(NewPost("Now", "body", true));
                // Uses the post's own date, so the test does not depend on the calendar.
                int year = post.DateCreated.Year, month = post.DateCreated.Month;

                Assert.Equal(1, DataLayer.Instance.GetCountOfPostsByMonth(year, month));
                // Same month a year earlier holds nothing.
                Assert.Equal(0, DataLayer.Instance.GetCountOfPostsByMonth(year - 1, month));
                Assert.Equal(post.Id, DataLayer.Instance.ListPostsByMonth(year, month)[0].Id);
            }
        }

        [Fact]
        public void OnlyTheConfiguredOwnerSignsIn()
        {
            using (BlogSite site = new BlogSite())
            {
                // Only the configured login name and password pair succeeds.
                Assert.True(DataLayer.Instance.Authenticate(Globals.UserLoginName, Globals.UserPassword));
                Assert.False(DataLayer.Instance.Authenticate(Globals.UserLoginName, "wrong"));
                // The lower-case name "administrator" is rejected even with the right password.
                Assert.False(DataLayer.Instance.Authenticate("administrator", Globals.UserPassword));
            }
        }

        [Fact]
        public void SettingsAreSavedToTheConfigurationFile()
        {
            using (BlogSite site = new BlogSite())
            {
                // Each property set writes through to BlogConfiguration.xml at once.
                BlogConfigurationSettings.BlogTitle = "Renamed";
                BlogConfigurationSettings.PhotoLinkUrl = "http://example.org/photos";

                string file = File.ReadAllText(site.DataPath("BlogConfiguration.xml"));
                Assert.Contains("<BlogTitle>Renamed</BlogTitle>", file);
                Assert.Contains("<PhotoLinkUrl>http://example.org/photos</PhotoLinkUrl>", file);
                // Changing an existing setting marks the setup as done.
                Assert.True(BlogConfigurationSettings.RunOnce);
                // The new title is read back through the property.
                Assert.Equal("Renamed", BlogConfigurationSettings.BlogTitle);
            }
        }
    }
}
