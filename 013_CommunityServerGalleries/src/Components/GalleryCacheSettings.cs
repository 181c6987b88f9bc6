using System.IO;
using System.Xml.Serialization;
using CommunityServer.Configuration;
using CommunityServer.Components;
using System;
using Valbeto.Components;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Components
{
	/// <summary>
	/// Summary description for CacheSettings.
	/// </summary>
    [XmlRoot("CacheSettings")]
    public class GalleryCacheSettings : AttachmentSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GalleryCacheSettings"/> class.
        /// </summary>
        public GalleryCacheSettings()
        {
            // Cached images live only on the file system, under ~/photos/cache, for every
            // extension.
            EnableDataStoreStorage = false;
            EnableDirectLinks = false;
            EnableFileSystemStorage = true;
            Extensions = "all";
            FileSystemStorageLocation = "~/photos/cache";
        }       

        /// <summary>
        /// Deletes the attachment from the disk.
        /// </summary>
        /// <param name="postID">The post ID.</param>
        public override void DeleteAttachmentFromDisk(int postID)
        {
            //fetch the picture from the DB
            GalleryPost gp = GalleryPosts.GetPicture(postID);

            //now delete it
            DeleteAttachmentFromDisk(gp);
        }

        /// <summary>
        /// Deletes the section's cached resizes but keeps thumbnails, secondary thumbnails and the
        /// watermark.
        /// </summary>
        public void LegacyCleanStorage(int SectionID)
        {
            CSContext csContext = CSContext.Current;
            
            DirectoryInfo dir = new DirectoryInfo(CalculateFileSystemStorageLocation());
            // Matches names beginning "{site}.{section}.", which covers every cached file this
            // class names for that section.
            FileInfo[] filesToDelete = dir.GetFiles(string.Concat(csContext.SiteSettings.SettingsID, ".", SectionID, ".*"));
            string preceeding;

            foreach (FileInfo fi in filesToDelete)
            {
                //Split in the proper parts - Should be 5
                preceeding = fi.Name.Replace(string.Concat(csContext.SiteSettings.SettingsID, ".", SectionID, "."), "").Replace(fi.Extension, "");
            
                // Splitting on 'x' as well separates sizes such as "640x480", and also splits any
                // encoded name that contains an 'x'.
                string[] parts = preceeding.Split(new[] {'.', 'x'});
                string lastpart = string.Empty;

                //this whole variable is just so we're not indexing beyond the bounds of this array.
                if (parts.Length > 1)
                    lastpart = parts[parts.Length - 1];

                // A name that gives a single part has an empty last part, so that file is deleted.
                if (lastpart != "thumb" && lastpart != "secondarythumb" && lastpart != "watermark")
                    fi.Delete();
            }
        }

        /// <summary>
        /// Deletes every cached file for one post, thumbnails included.
        /// </summary>
        public void LegacyClearStorage(int SectionID, int PostID)
        {
            DirectoryInfo dir = new DirectoryInfo(CalculateFileSystemStorageLocation());
            FileInfo[] filesToDelete = dir.GetFiles(string.Concat(CSContext.Current.SettingsID, ".", SectionID, ".", PostID, ".*"));

            foreach (FileInfo fi in filesToDelete)
            {
                fi.Delete();
            }

        }

        /// <summary>
        /// Like LegacyCleanStorage but also deletes thumbnails; only the watermark survives.
        /// </summary>
        public void LegacyClearStorage(int SectionID)
        {
            CSContext csContext = CSContext.Current;
            
            DirectoryInfo dir = new DirectoryInfo(CalculateFileSystemStorageLocation());
            FileInfo[] filesToDelete = dir.GetFiles(string.Concat(csContext.SettingsID, ".", SectionID, ".*"));
            string preceeding;
            
            foreach (FileInfo fi in filesToDelete)
            {

                //Split in the proper parts - Should be 5
                preceeding = fi.Name.Replace(string.Concat(csContext.SettingsID, ".", SectionID, "."), "").Replace(fi.Extension, "");
            
                string[] parts = preceeding.Split(new[] {'.', 'x'});
                string lastpart = string.Empty;

                //this whole variable is just so we're not indexing beyond the bounds of this array.
                if (parts.Length > 1)
                    lastpart = parts[parts.Length - 1];

                //if it's a stupid watermark, we dont care.
                if (lastpart != "watermark")
                    fi.Delete();

            }
        }

        /// <summary>
        /// Gets the local watermark file name.
        /// </summary>
        /// <returns></returns>
        public string GetLocalWatermarkFileName(int sectionID)
        {
            return Path.Combine(CalculateFileSystemStorageLocation(), GetWatermarkFileName(sectionID));
        }

        /// <summary>
        /// Gets the name of the watermark file.
        /// </summary>
        /// <returns></returns>
        private string GetWatermarkFileName(int sectionID)
        {
            // Only one watermark is kept per site and section, e.g. "3.12.watermark.jpg" for site
            // 3 and section 12.
            return string.Concat(string.Format("{0}.{1}.watermark.jpg", CSContext.Current.SettingsID,
                sectionID));
        }

         /// <summary>
        /// Gets the local file name.
        /// </summary>
        /// <param name="post">The post.</param>
        /// <returns></returns>
        public string GetLocalSecondaryThumbnailFileName(GalleryPost post)
        {
            return Path.Combine(CalculateFileSystemStorageLocation(), GetSecondaryThumbnailFileName(post));
        }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <param name="post">The post.</param>
        /// <returns></returns>
        public string GetSecondaryThumbnailFileName(GalleryPost post)
        {
            // Uses the gallery's SectionID, while GetThumbnailFileName uses the post's SectionID.
            return string.Format("{0}.{1}.{2}.{3}.secondarythumb.jpg", post.Section.SettingsID, post.Gallery.SectionID,
                                post.PostID, MimeMap.Encode(post.Attachment.FileName));
        }

        /// <summary>
        /// Gets the local file name.
        /// </summary>
        /// <param name="post">The post.</param>
        /// <returns></returns>
        public string GetLocalThumbnailFileName(GalleryPost post)
        {
            return Path.Combine(CalculateFileSystemStorageLocation(), GetThumbnailFileName(post));
        }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <param name="post">The post.</param>
        /// <returns></returns>
        public string GetThumbnailFileName(GalleryPost post)
        {
            // The ".thumb." part of the name is what LegacyCleanStorage relies on to keep
            // thumbnails.
            return string.Format("{0}.{1}.{2}.{3}.thumb.jpg", post.Section.SettingsID, post.SectionID,
                                post.PostID, MimeMap.Encode(post.Attachment.FileName));
        }

        protected override string GetFileName(Post post)
        {
            // Originals use the hidden file name, not the resized-cache scheme below.
            return base.GetHiddenFileName(post.SectionID, post.PostID   );
        }

        /// <summary>
        /// Gets the local file name.
        /// </summary>
        /// <param name="post">The post.</param>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        public string GetLocalFileName(GalleryPost post, GalleryImageSettings settings)
        {

            // Thumbnail types get fixed names; every other type is named by the requested width
            // and height.
            switch(settings.GalleryImageType)
            {
                case GalleryImageType.Thumbnail:
                    return GetLocalThumbnailFileName(post);

                case GalleryImageType.SecondaryThumbnail:
                    return GetLocalSecondaryThumbnailFileName(post);

                default:
                    return GetLocalFileName(post, settings.Width, settings.Height);
            }
        }

        /// <summary>
        /// Gets the local file name.
        /// </summary>
        /// <param name="post">The post.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <returns></returns>
        public string GetLocalFileName(GalleryPost post, int width, int height)
        {
            return Path.Combine(CalculateFileSystemStorageLocation(), GetFileName(post, width, height));
        }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <param name="post">The post.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <returns></returns>
        public string GetFileName(GalleryPost post,int width, int height)
        {
            return string.Format("{0}.{1}.{2}.{3}x{4}.{5}.jpg", post.Section.SettingsID, post.SectionID, post.PostID, width, height, MimeMap.Encode(post.Attachment.FileName));
        }

        /// <summary>
        /// Gets the local file name.
        /// </summary>
        /// <param name="sectionID">The sectionID.</param>
        /// <param name="fileName">The file name.</param>
        /// <returns></returns>
        public string GetLocalFileName(int sectionID, string fileName)
        {
            return Path.Combine(CalculateFileSystemStorageLocation(), GetFileName(sectionID, fileName));
        }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <param name="sectionID">The sectionID.</param>
        /// <param name="fileName">The file name.</param>
        /// <returns></returns>
        public string GetFileName(int sectionID, string fileName)
        {
            // No site ID in this name, so the Legacy clean-up patterns, which start with the site
            // ID, do not match it.
            return string.Format("{0}.{1}", sectionID, MimeMap.Encode(fileName));
        }
    }
}
