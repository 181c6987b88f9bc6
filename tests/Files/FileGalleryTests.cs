/*
 * Tests the file gallery's rules on a Folder or an Entry without a database. The areas covered are
 * file name checks, role rights for the guest, url formatting from the site's SiteUrls.config, the
 * tag RSS feed and the reading of the gallery's config section. Tests that need site state open a
 * CoreSite, copy SiteUrls.config into its root where needed, and set
 * CSContext.Current.SiteSettings by hand.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using CommunityServer.Components;
using CommunityServer.Files.Components;
using Tests.Core;
using Xunit;

namespace Tests.Files
{
    // File gallery (012): which file names a folder takes, who may do what in a folder, the urls of
    // the site's SiteUrls.config, a folder's tag feed, and the gallery's section of communityserver.config.
    [Collection("CoreInfrastructure")]
    public class FileGalleryTests
    {
        /// <summary>
        /// This is the web project's folder, three directories above the test's base directory. The
        /// tests that copy SiteUrls.config depend on it existing there.
        /// </summary>
        static readonly string Site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "web", "CommunityServer"));

        [Fact]
        public void FolderTakesAllowedAndRefusesRestrictedExtensions()
        {
            // no lists (unset attributes): any name; the restricted list wins over the allowed one
            Assert.True(new Folder().IsFilenameValid("setup.exe"));
            // Restricted entries are written with a dot and a space, allowed ones with neither.
            // Both lists are compared without regard to case, as SETUP.EXE and notes.PDF show.
            Folder folder = new Folder { RestrictedFileExtensions = ".exe, .bat", AllowedFileExtensions = "zip,exe,pdf" };
            // exe is on both lists and is refused.
            Assert.False(folder.IsFilenameValid("SETUP.EXE"));
            Assert.True(folder.IsFilenameValid("notes.PDF"));
            Assert.False(folder.IsFilenameValid("notes.txt"));
            // A name with no dot is refused, even though it equals an allowed extension.
            Assert.False(folder.IsFilenameValid("zip"));
        }

        [Fact]
        public void GuestGetsFolderRightsOfEveryoneButNeverOwnsAnEntry()
        {
            using (new CoreSite())
            {
                User guest = new User { Username = "Anonymous" };
                Folder folder = new Folder();
                folder.PermissionSet[Roles.Everyone] = new FileGalleryPermission { AllowMask = Permission.View | Permission.Read | Permission.Delete };
                Entry entry = new Entry { UserID = guest.UserID };

                // Entry_DownloadFile is not set in the mask but is granted from it. Moderate and
                // FileGallery_Delete are not granted.
                Assert.True(Permissions.ValidatePermissions(folder, Permission.View | Permission.Entry_DownloadFile, guest, entry));
                Assert.False(Permissions.ValidatePermissions(folder, Permission.Moderate, guest, entry));
                // Having Delete in the mask is not enough for FileGallery_Delete on this entry.
                Assert.False(Permissions.ValidatePermissions(folder, Permission.FileGallery_Delete, guest, entry));

                folder.PermissionSet[Roles.Everyone] = new FileGalleryPermission { AllowMask = Permission.View | Permission.Post | Permission.Delete | Permission.Administer };
                entry.Replies = 3;
                // With Post and Administer added, and the entry now showing 3 replies,
                // FileGallery_Delete is granted. FileGallery_Edit still is not.
                Assert.True(Permissions.ValidatePermissions(folder, Permission.FileGallery_Delete, guest, entry));
                Assert.False(Permissions.ValidatePermissions(folder, Permission.FileGallery_Edit, guest, entry));

                // a guest posts only where the site lets anonymous users post
                CSContext.Current.SiteSettings = new SiteSettings { EnableAnonymousUserPosting = false };
                // Post is in the Everyone mask, so only the site flag changes the result between
                // this check and the next.
                Assert.False(Permissions.ValidatePermissions(folder, Permission.Post, guest));
                CSContext.Current.SiteSettings.EnableAnonymousUserPosting = true;
                Assert.True(Permissions.ValidatePermissions(folder, Permission.Post, guest));

                // comments only on entries whose folder (or own setting) takes them
                folder.PermissionSet[Roles.Everyone] = new FileGalleryPermission { AllowMask = Permission.View | Permission.Reply };
                entry.Section = folder;
                // Create_Comments is granted from Reply once the entry's Section is set to the
                // folder. Turning off the folder's EnableComments then refuses it.
                Assert.True(Permissions.ValidatePermissions(folder, Permission.Create_Comments, guest, entry));
                folder.EnableComments = false;
                Assert.False(Permissions.ValidatePermissions(folder, Permission.Create_Comments, guest, entry));
            }
        }

        [Fact]
        public void EveryUrlTheGalleryFormatsIsInTheSiteUrls()
        {
            using (CoreSite site = new CoreSite())
            {
                File.Copy(Path.Combine(Site, "SiteUrls.config"), Path.Combine(site.Root, "SiteUrls.config"), true);
                FileGalleryUrls urls = FileGalleryUrls.Instance();

                // The App key and the PostID go into the query string of the pattern read from the
                // copied SiteUrls.config.
                Assert.Equal("/files/entry.aspx?App=docs&PostID=5", urls.ViewEntry("docs", 5));
                // Tags are url-encoded ("a b" becomes a%20b) and joined with a slash. The true
                // argument adds andTags=1.
                Assert.Equal("/files/rss.ashx?App=docs&Tags=a%20b/c&andTags=1", urls.Rss("docs", new[] { "a b", "c" }, true));
                // The other formatters are checked only for giving site-relative paths.
                foreach (string url in new[] { urls.Home, urls.ViewFolderGroup(1), urls.ViewFolder("docs"), urls.ViewCategory("docs", 2),
                    urls.DeleteEntry("docs", 5), urls.Download("docs", 5), urls.EntryAdmin("docs", 5), urls.AddEntry("docs"),
                    urls.UploadFile(3), urls.TagsHome("docs"), urls.TagsBrowser("docs", new[] { "x" }), urls.Rss("docs") })
                    Assert.StartsWith("/", url);
            }
        }

        [Fact]
        public void TagFeedLinksEachEntryToItsPageAndItsFile()
        {
            using (CoreSite site = new CoreSite())
            {
                File.Copy(Path.Combine(Site, "SiteUrls.config"), Path.Combine(site.Root, "SiteUrls.config"), true);
                CSContext.Current.SiteSettings = new SiteSettings();
                Folder folder = new Folder { Name = "Docs", ApplicationKey = "docs" };
                Entry entry = new Entry { PostID = 5, Subject = "Manual", PostDate = DateTime.Now, FormattedBody = "the manual" };
                entry.Attachment = new PostAttachment { FileName = "manual.pdf", PostID = 5, ContentType = "application/pdf" };

                // The base address is put in front of every link in the feed.
                string xml = new FileGalleryTagRssWriter(new System.Collections.Generic.List<Post> { entry }, folder, "http://127.0.0.1", new[] { "a", "b" }).GetXml();

                // The channel title joins the folder name and the tags, separated by commas and
                // spaces.
                Assert.Contains("<title>Docs : a, b</title>", xml);
                Assert.Contains("<link>http://127.0.0.1/files/entry.aspx?App=docs&amp;PostID=5</link>", xml);
                // The attachment is linked through the download page. The & in the link is escaped
                // as &amp; in the XML.
                Assert.Contains("url=\"http://127.0.0.1/files/download.aspx?App=docs&amp;PostID=5\"", xml);
            }
        }

        [Fact]
        public void GallerySectionGivesStorageAndLimits()
        {
            using (new CoreSite())
            {
                // the section as FileGalleryConfiguration reads it (the values a site saved come from the database)
                XmlDocument xml = new XmlDocument();
                // One FileGalleries element with an AttachmentSettings child, which is the layout
                // Initialize reads.
                xml.LoadXml("<FileGalleries aggregatePostCount=\"7\"><AttachmentSettings extensions=\"zip,pdf\" maxAttachmentSize=\"512\" " +
                    "enableFileSystemStorage=\"true\" enableDirectLinks=\"true\" fileSystemStorageLocation=\"~/files/store/\" /></FileGalleries>");
                // SettingsID 3 becomes the first part of the direct path checked below.
                CSContext.Current.SiteSettings = new SiteSettings { SettingsID = 3 };
                FileGalleryConfiguration config = new FileGalleryConfiguration();
                // Initialize is not public, so it is called by reflection with the section's root
                // element.
                typeof(FileGalleryConfiguration).GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(config, new object[] { xml.DocumentElement });
                FileGalleryAttachmentSettings settings = config.AttachmentSettings;

                Assert.Equal(7, config.AggregatePostCount);
                Assert.Equal(512, settings.MaxAttachmentSize);
                // Extension matching ignores case: report.PDF passes, and exe is refused because
                // only zip and pdf are listed.
                Assert.True(settings.ValidationRegex.IsMatch("report.PDF"));
                Assert.False(settings.ValidationRegex.IsMatch("report.exe"));
                PostAttachment file = new PostAttachment { FileName = "a b.zip", PostID = 9, SectionID = 4 };
                // The stored name begins with SettingsID, SectionID and PostID joined by dots
                // (3.4.9.) under the configured folder. The rest of the name is not checked.
                Assert.StartsWith("~/files/store/3.4.9.", settings.DirectPath(file));
            }
        }
    }
}
