/*
 * Reads, filters, sorts and pages the image metadata tags of a media gallery post.
 * GetMediaGalleryPostMetadata works only on attachments whose MIME type is JPEG. It loads stored
 * metadata through GetMetadata, which caches it per request in CSContext.Items. When nothing is
 * stored and the file is local, it parses the JPEG stream and saves the result through
 * UpdateMetadata. Tags from every directory become name/description pairs, sorted by name, counted
 * before paging and returned one page at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Runtime.Serialization.Formatters;
using System.Timers;
using CommunityServer;
using CommunityServer.Components;
using SortOrder = CommunityServer.Components.SortOrder;
using Valbeto.CommunityServer.MetadataExtractor;
using Tag = Valbeto.CommunityServer.MetadataExtractor.Tag;
using Valbeto.CommunityServer.MetadataExtractor.Imaging.Jpeg;

namespace CommunityServer.MediaGalleries.Components
{
    /// <summary>
    /// Name/value pair for one metadata tag of a post, set only through the constructor.
    /// </summary>
    public class MediaGalleryPostMetadata
    {
        private string _name;
        private string _value;
        private int _postID;

        public MediaGalleryPostMetadata(int postID, string name, string value)
        {
            _postID = postID;
            _name = name;
            _value = value;
        }

        public int PostID { get { return _postID; } }
        public string Value { get { return _value; } }
        public string Name { get { return _name; } }
    }

    public static class MediaGalleryPostMetadatas
    {
        /// <summary>
        /// MIME types for which metadata is read; only key presence is checked, against the
        /// lower-cased type.
        /// </summary>
        private static readonly Dictionary<string, bool> ContentTypesSupportingMetadata;
        static MediaGalleryPostMetadatas()
        {
            ContentTypesSupportingMetadata = new Dictionary<string, bool>();
            //support image only right now
            ContentTypesSupportingMetadata.Add("image/jpg", true);
            ContentTypesSupportingMetadata.Add("image/jpeg", true);
        }

        /// <summary>
        /// Returns all media gallery post metadata issues by the specified query.
        /// </summary>
        public static List<MediaGalleryPostMetadata> GetMediaGalleryPostMetadata(MediaGalleryPost post, MediaGalleryPostMetadataQuery query, ref int totalCount)
        {
            List<MediaGalleryPostMetadata> results = new List<MediaGalleryPostMetadata>();
            // This early return yields an empty list and leaves totalCount as the caller passed
            // it.
            if (post.Attachment == null || !ContentTypesSupportingMetadata.ContainsKey(CommunityServer.Configuration.MimeTypeConfiguration.GetMimeType(post.Attachment.FileName).ToLower()))
                return results;

            Metadata metadata = GetMetadata(post.PostID);

            // No directories means nothing was stored; remote attachments are never parsed, so
            // they get only what the store held.
            if (metadata.GetDirectoryCount() == 0 && !post.Attachment.IsRemote)
            {
                using (System.IO.Stream stream = post.Attachment.OpenReadStream())
                {
                    ImageInfo imageInfo = new ImageInfo(stream);
                    if (imageInfo.Check() && imageInfo.Format == ImageInfo.FORMAT_JPEG)
                    {
                        //retrieve metadata
                        stream.Position = 0;
                        // The stream was rewound because ImageInfo had already read from it; the
                        // parsed result is saved so later requests read it from the store.
                        metadata = JpegMetadataReader.ReadMetadata(stream);
                        //update in db
                        UpdateMetadata(post.PostID, metadata);
                    }
                }
            }

            if (query.PropertyNames == null || query.PropertyNames.Length == 0)
            {
                //return all properties
                foreach (Directory directory in metadata.DirectoryList)
                {
                    IEnumerator iterator = directory.GetTagIterator();
                    while (iterator.MoveNext())
                    {
                        Tag tag = (Tag)iterator.Current;
                        results.Add(new MediaGalleryPostMetadata(post.PostID, tag.GetTagName(), tag.GetDescription()));
                    }
                }
            }
            else
            {
                // A name repeated in PropertyNames makes Dictionary.Add throw ArgumentException.
                Dictionary<string, bool> propertyNames = new Dictionary<string, bool>();
                foreach (string propertyName in query.PropertyNames)
                    propertyNames.Add(propertyName, true);

                foreach (Directory directory in metadata.DirectoryList)
                {
                    IEnumerator iterator = directory.GetTagIterator();
                    while (iterator.MoveNext())
                    {
                        Tag tag = (Tag)iterator.Current;
                        // A tag matches by display name or by directory type full name plus ":"
                        // plus tag type, e.g. directory class Ns.Dir with tag type 5 gives
                        // "Ns.Dir:5".
                        if (propertyNames.ContainsKey(tag.GetTagName()) || propertyNames.ContainsKey(directory.GetType().FullName + ":" + tag.GetTagType()))
                            results.Add(new MediaGalleryPostMetadata(post.PostID, tag.GetTagName(), tag.GetDescription()));
                    }
                }
            }

            if (query.SortOrder == SortOrder.Descending)
                // If sorting descending, flip the comparison  
                results.Sort(delegate(MediaGalleryPostMetadata a, MediaGalleryPostMetadata b) { return b.Name.CompareTo(a.Name); });
            else
                // If sorting ascending, use natural comparison  
                results.Sort(delegate(MediaGalleryPostMetadata a, MediaGalleryPostMetadata b) { return a.Name.CompareTo(b.Name); });


            totalCount = results.Count;

            // Paging happens only when a page size is set and exceeded; otherwise the whole list
            // is returned whatever PageIndex says.
            if (query.PageSize > 0 && results.Count > query.PageSize)
            {
                int startIndex = query.PageSize * query.PageIndex;
                // With 25 results and PageSize 10, PageIndex 2 gives start 20, length 5; PageIndex
                // 5 gives start 50, which resets to 0 and returns items 0-9. A start exactly at
                // Count yields an empty page.
                if (startIndex > results.Count)
                    startIndex = 0;
                // Despite its name this is a length: the page size clipped to the items left.
                int endIndex = query.PageSize;
                if (startIndex + endIndex > results.Count)
                    endIndex = results.Count - startIndex;
                results = results.GetRange(startIndex, endIndex);
            }
            return results;
        }

        private static void UpdateMetadata(int postID, Metadata metadata)
        {
            MediaGalleryDataProvider.Instance().UpdateMetadata(postID, metadata);
        }

        /// <summary>
        /// The first call for a post in a request reads the provider and stores the result under a
        /// post-specific key; later calls in the same request reuse it.
        /// </summary>
        private static Metadata GetMetadata(int postID)
        {
            CSContext context = CSContext.Current;
            string key = "MediaGalleryPostMetadata-PostID:" + postID;
            Metadata metadata = context.Items[key] as Metadata;
            if (metadata == null)
            {
                metadata = MediaGalleryDataProvider.Instance().GetMetadata(postID);
                context.Items.Add(key, metadata);
            }
            return metadata;
        }
    }

}
