/*
 * Chooses the tags for the gallery tag cloud and builds each tag's link. The tag list comes from
 * the current gallery, else the current group, else all photo gallery tags. It is narrowed by
 * FilterTags at each level when set, and kept after the first load. Inside a gallery, each tag's
 * link opens the tags browser with the clicked tag added to the filter.
 */
using System;
using System.Collections.Generic;
using System.Web;
using CommunityServer.Galleries.Components;
using CommunityServer.Components;

namespace CommunityServer.Galleries.Controls
{
    /// <summary>
    /// Summary description for TagCloud.
    /// </summary>
    public class TagCloud : CommunityServer.Controls.TagCloud
    {
        private List<Tag> _tags;
        public TagCloud()
        {
        }

        #region Properties
        public override object DataSource
        {
            get
            {
                if (_tags == null)
                {
                    Gallery g = GalleryControlUtility.Instance().GetCurrentGallery(this);
                    if (g != null)
                    {
                        if (FilterTags != null)
                            _tags = Tags.GetTagsBySection(g.SectionID, FilterTags);
                        else
                            _tags = Tags.GetTagsBySection(g.SectionID);
                    }
                    // This fallback also runs when the gallery lookup itself returned null, not
                    // only when there is no gallery.
                    if (_tags == null)
                    {
                        Group group = GalleryControlUtility.Instance().GetCurrentGroup(this);
                        if (group != null)
                        {
                            if (FilterTags != null)
                                _tags = Tags.GetTagsByGroup(group.GroupID, FilterTags);
                            else
                                _tags = Tags.GetTagsByGroup(group.GroupID);
                        }
                    }
                    if (_tags == null)
                    {
                        if (FilterTags != null)
                            _tags = Tags.GetTags(ApplicationType.PhotoGallery, FilterTags);
                        else
                            _tags = Tags.GetTags(ApplicationType.PhotoGallery);
                    }
                }
                return _tags;
            }
            set
            {
                // Null or any other type throws.
                if (value is List<Tag>)
                {
                    _tags = value as List<Tag>;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid List<Tag> object");
                }
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Example: with FilterTags holding sunset, clicking beach yields a browser URL for sunset
        /// and beach. The list is copied, so FilterTags itself is not changed. Outside a gallery
        /// the base URL is used.
        /// </summary>
        protected override string GetTagUrl(string tagName)
        {
            Gallery g = GalleryControlUtility.Instance().GetCurrentGallery(this);
            if (g != null)
            {
                if (FilterTags == null)
                    return GalleryUrls.Instance().TagsBrowser(g.ApplicationKey, new string[] { tagName });

                List<string> newTags = new List<string>(FilterTags);
                newTags.Add(tagName);
                return GalleryUrls.Instance().TagsBrowser(g.ApplicationKey, newTags.ToArray());
            }
            return base.GetTagUrl(tagName);
        }
        #endregion
    }
}
