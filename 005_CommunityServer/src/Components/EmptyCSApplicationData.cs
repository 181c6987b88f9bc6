using System;
using System.Collections.ObjectModel;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Components
{
    /// <summary>
    /// Used by applications that don't support the particular CSApplicationData Feature
    /// </summary>
    public abstract class EmptyCSApplicationData : CSApplicationData
    {
        #region CSApplicationData
        /// <summary>
        /// Always returns null
        /// </summary>
        public override Uri HomeUri
        {
            get { return null; }
        }

        /// <summary>
        /// Always returns false
        /// </summary>
        public override bool IsSearchable
        {
            get { return false; }
        }
        #endregion

        #region Tags
        /// <summary>
        /// Always returns false
        /// </summary>
        public override bool SupportsTags
        {
            get { return false; }
        }

        /// <summary>
        /// Always returns null
        /// </summary>
        public override Uri GetTagBrowserUri(bool useCurrentContext)
        {
            return null;
        }

        /// <summary>
        /// Always returns null
        /// </summary>
        public override Uri GetTagBrowserUri(string[] filterTags, bool useCurrentContext)
        {
            return null;
        }

        /// <summary>
        /// Always returns null
        /// </summary>
        public override Uri GetTagsRssUri(string[] filterTags, bool logicallyOrTags, bool useCurrentContext)
        {
            return null;
        }

        /// <summary>
        /// Always returns an empty set
        /// </summary>
        public override Collection<ITag> GetTags(bool useCurrentContext)
        {
            return new Collection<ITag>();
        }

        /// <summary>
        /// Always returns an empty set
        /// </summary>
        public override Collection<ITag> GetTags(string[] filterTags, bool useCurrentContext)
        {
            return new Collection<ITag>();
        }

        /// <summary>
        /// Always returns an empty set
        /// </summary>
        public override PagedSet<ITaggableContent> GetTaggedContent(string[] filterTags, bool logicallyOrTags, bool useCurrentContext, int pageIndex, int pageSize)
        {
            // A total count of zero with the caller's paging values gives a valid empty page
            // rather than null.
            return new PagedSet<ITaggableContent>(pageIndex, pageSize, 0, new Collection<ITaggableContent>());
        }
        #endregion

        #region Files, favorites, context
        /// <summary>
        /// Always returns false
        /// </summary>
        public override bool SupportsFileStorage
        {
            get { return false; }
        }

        /// <summary>
        /// Always returns false
        /// </summary>
        public override bool SupportsFavorites
        {
            get { return false; }
        }

        /// <summary>
        /// Always returns an empty set
        /// </summary>
        public override PagedSet<IFavorableContent> GetFavorites(User user, int pageIndex, int pageSize)
        {
            return new PagedSet<IFavorableContent>(pageIndex, pageSize, 0, new Collection<IFavorableContent>());
        }

        /// <summary>
        /// Always returns null (no application context)
        /// </summary>
        public override IApplicationContext GetApplicationContext(CSContext csContext)
        {
            return null;
        }
        #endregion

        #region Hubs
        /// <summary>
        /// Always returns false
        /// </summary>
        public override bool SupportsHubs
        {
            get { return false; }
        }

        /// <summary>
        /// Always returns null
        /// </summary>
        public override IContentContainer GetContainer(Hub hub, bool enabledOnly)
        {
            return null;
        }
        #endregion
    }
}
