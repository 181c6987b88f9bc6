/*
 * Registers messaging as an application type while opting out of search, file storage, tags,
 * favorites and hubs. It always reports itself enabled and uses the site's home address as its
 * home URI. Tag and favorite queries return empty collections, or empty paged sets that carry the
 * requested page index and page size. Tag URI and hub container lookups return null. Application
 * context requests get a new MessagingContext wrapping the given CSContext.
 */
using System;
using System.Collections.ObjectModel;

using CommunityServer.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Messages
{
    public class MessagingApplication : CSApplicationData
    {
        public override ApplicationType ApplicationType
        {
            get { return ApplicationType.Messaging; }
        }

        public override string Name
        {
            get { return "Messaging"; }
        }

        public override Uri HomeUri
        {
            // Builds a new absolute Uri from Globals.FullPath of the site home URL on every read.
            get { return new Uri(Globals.FullPath(SiteUrls.Instance().Home)); }
        }

        public override bool Enabled
        {
            get { return true; }
        }

        /// <summary>
        /// Ignores the requested value; Enabled stays true regardless.
        /// </summary>
        public override void SetEnabledStatus(bool enabled)
        {
        }

        public override bool IsSearchable
        {
            get { return false; }
        }

        public override bool SupportsFileStorage
        {
            get { return false; }
        }

        public override bool SupportsTags
        {
            get { return false; }
        }

        public override Uri GetTagBrowserUri(bool useCurrentContext)
        {
            return null;
        }

        public override Uri GetTagBrowserUri(string[] filterTags, bool useCurrentContext)
        {
            return null;
        }

        public override Uri GetTagsRssUri(string[] filterTags, bool logicallyOrTags, bool useCurrentContext)
        {
            return null;
        }

        public override Collection<ITag> GetTags(bool useCurrentContext)
        {
            return new Collection<ITag>();
        }

        public override Collection<ITag> GetTags(string[] filterTags, bool useCurrentContext)
        {
            return new Collection<ITag>();
        }

        public override PagedSet<ITaggableContent> GetTaggedContent(string[] filterTags, bool logicallyOrTags, bool useCurrentContext, int pageIndex, int pageSize)
        {
            // Echoes the caller's page index and page size in an otherwise empty set.
            return new PagedSet<ITaggableContent>(pageIndex, pageSize);
        }

        public override IApplicationContext GetApplicationContext(CSContext csContext)
        {
            // Each call wraps the given CSContext in a new MessagingContext.
            return new MessagingContext(csContext);
        }

        public override bool SupportsFavorites
        {
            get { return false; }
        }

        public override PagedSet<IFavorableContent> GetFavorites(User user, int pageIndex, int pageSize)
        {
            return new PagedSet<IFavorableContent>(pageIndex, pageSize);
        }

        public override bool SupportsHubs
        {
            get { return false; }
        }

        public override IContentContainer GetContainer(Hub hub, bool enabledOnly)
        {
            return null;
        }
    }
}
