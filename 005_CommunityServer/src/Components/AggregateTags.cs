using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using CommunityServer.Hubs.Components;

namespace CommunityServer.Components
{
    /// <summary>
    /// Encapsulates and server as a central point for being able to get aggregated tag content on a per-hub or per-CS-instance basis.
    /// </summary>
    public static class AggregateTags
    {
        /// <summary>
        /// Stands for a tag found in more than one source. Its name is the lowercased key and its
        /// count is the sum of the counts.
        /// </summary>
        private class AggregateTag : ITag
        {
            private string _name;
            private int _relatedContentCount;

            public AggregateTag(string name, int relatedContentCount)
            {
                _name = name;
                _relatedContentCount = relatedContentCount;
            }

            public int RelatedContentCount { get { return _relatedContentCount; } }
            public string Name { get { return _name; } }
        }

        /// <summary>
        /// Returns an aggregated list of tags for the current hub or CS context.
        /// </summary>
        /// <param name="useCurrentContext">Indicates whether or not the aggregation should be scoped to the current CS context only, or if the current hub should be taken into account.</param>
        /// <returns><see cref="ITag"/></returns>
        public static Collection<ITag> GetTags(bool useCurrentContext)
        {
            CSContext context = CSContext.Current;

            // Merges tags from every enabled, tag-supporting application unless the caller asks
            // for scoping and the context has a known application type.
            if (!useCurrentContext || context.ApplicationType == ApplicationType.Unknown)
            {
                Dictionary<string, ITag> aggregateTags = new Dictionary<string, ITag>();

                foreach (CSApplicationData ad in ApplicationSet.Applications)
                {
                    if (ad.Enabled && ad.SupportsTags)
                    {
                        // Each application is asked without current-context scoping, so the merged
                        // list spans all applications.
                        Collection<ITag> tags = ad.GetTags(false);

                        if (tags != null)
                        {
                            foreach (ITag tag in tags)
                            {
                                // Tags merge by lowercased name: "CSharp" with 3 items and
                                // "csharp" with 2 become one "csharp" with 5. A tag seen only once
                                // keeps its own object and casing.
                                string key = tag.Name.ToLower();
                                ITag existingTag;
                                if (aggregateTags.TryGetValue(key, out existingTag))
                                {
                                    existingTag = new AggregateTag(key, existingTag.RelatedContentCount + tag.RelatedContentCount);
                                }
                                else
                                {
                                    existingTag = tag;
                                }

                                // Uses the same lowercased key as above, so a merged tag replaces
                                // the earlier entry rather than adding one.
                                aggregateTags[tag.Name.ToLower()] = existingTag;
                            }
                        }
                    }
                }

                List<ITag> tagsCopy = new List<ITag>();
                foreach (ITag tag in aggregateTags.Values)
                    tagsCopy.Add(tag);
                // Sorted by Name with the culture-aware string comparison. Merged names are
                // lowercase, while single tags keep their original case.
                tagsCopy.Sort(delegate(ITag t1, ITag t2) { return t1.Name.CompareTo(t2.Name); });
                return Globals.MakeCollection(tagsCopy);
            }
            else
            {
                Collection<ITag> tags = null;

                // Only the application matching the context type is asked. The caller's scoping
                // flag is passed on.
                CSApplicationData ad = ApplicationSet.Applications[context.ApplicationType];
                if (ad != null && ad.Enabled && ad.SupportsTags)
                {
                    tags = ad.GetTags(useCurrentContext);
                }

                // A missing, disabled or tag-less application yields an empty collection, never
                // null.
                if (tags == null)
                    tags = new Collection<ITag>();

                return tags;
            }
        }

        /// <summary>
        /// Returns an aggregated list of tags for the current hub or CS context, that have been filtered by the given known tag name.
        /// </summary>
        /// <param name="filterTags">An array of tag names for which to return related tags.</param>
        /// <param name="useCurrentContext">Indicates whether or not the aggregation should be scoped to the current CS context only, or if the current hub should be taken into account.</param>
        /// <returns><see cref="ITag"/></returns>
        public static Collection<ITag> GetTags(string[] filterTags, bool useCurrentContext)
        {
            CSContext context = CSContext.Current;

            if (!useCurrentContext || context.ApplicationType == ApplicationType.Unknown)
            {
                Dictionary<string, ITag> aggregateTags = new Dictionary<string, ITag>();

                foreach (CSApplicationData ad in ApplicationSet.Applications)
                {
                    if (ad.Enabled && ad.SupportsTags)
                    {
                        // Same merge as the unfiltered overload. The filter is passed to each
                        // application unchanged.
                        Collection<ITag> tags = ad.GetTags(filterTags, false);

                        if (tags != null)
                        {
                            foreach (ITag tag in tags)
                            {
                                string key = tag.Name.ToLower();
                                ITag existingTag;
                                if (aggregateTags.TryGetValue(key, out existingTag))
                                {
                                    existingTag = new AggregateTag(key, existingTag.RelatedContentCount + tag.RelatedContentCount);
                                }
                                else
                                {
                                    existingTag = tag;
                                }

                                aggregateTags[tag.Name.ToLower()] = existingTag;
                            }
                        }
                    }
                }

                List<ITag> tagsCopy = new List<ITag>();
                foreach (ITag tag in aggregateTags.Values)
                    tagsCopy.Add(tag);
                tagsCopy.Sort(delegate(ITag t1, ITag t2) { return t1.Name.CompareTo(t2.Name); });
                return Globals.MakeCollection(tagsCopy);
            }
            else
            {
                Collection<ITag> tags = null;

                CSApplicationData ad = ApplicationSet.Applications[context.ApplicationType];
                if (ad != null && ad.Enabled && ad.SupportsTags)
                {
                    tags = ad.GetTags(filterTags, useCurrentContext);
                }

                // Empty rather than null when no application answers.
                if (tags == null)
                    tags = new Collection<ITag>();

                return tags;
            }
        }

        /// <summary>
        /// Returns paged, aggregated tagged content for the current hub or CS context.
        /// </summary>
        /// <param name="filterTags">An array of tag names for which to return related content.</param>
        /// <param name="useCurrentContext">Indicates whether or not the aggregation should be scoped to the current CS context only, or if the current hub should be taken into account.</param>
        /// <param name="pageIndex">Page index to obtain for the current result set based upon the page size.</param>
        /// <param name="pageSize">Number of taggable content objects to return in the result set.</param>
        /// <returns><see cref="PagedSet{T}"/> of <see cref="ITaggableContent"/> objects.</returns>
        public static PagedSet<ITaggableContent> GetTaggedContent(string[] filterTags, bool logicallyOrTags, bool useCurrentContext, int pageIndex, int pageSize)
        {
            CSContext context = CSContext.Current;

            if (!useCurrentContext || context.ApplicationType == ApplicationType.Unknown)
            {
                List<ITaggableContent> col = new List<ITaggableContent>();

                int itemsPerPageForTopLevelQuery = 0;

                int containersThatSupportTags = 0;

                foreach (CSApplicationData ad in ApplicationSet.Applications)
                {
                    if (ad.Enabled && ad.SupportsTags)
                    {
                        containersThatSupportTags++;
                    }
                }

                // No tag-supporting application gives an empty page, which also keeps the
                // divisions below from dividing by zero.
                if (containersThatSupportTags == 0)
                {
                    return new PagedSet<ITaggableContent>(pageIndex, pageSize);
                }

                // Rounds up, so the sources together return at least a full page: 25 over 3
                // applications asks each for 9, up to 27 items.
                int itemsPerPageToObtainFromEachSubContainer = pageSize / containersThatSupportTags + (pageSize % containersThatSupportTags > 0 ? 1 : 0);

                foreach (CSApplicationData ad in ApplicationSet.Applications)
                {
                    if (ad.Enabled && ad.SupportsTags)
                    {
                        // Every application gets the same pageIndex at the smaller page size, so
                        // merged page N holds page N of each source.
                        PagedSet<ITaggableContent> result = ad.GetTaggedContent(filterTags, logicallyOrTags, false, pageIndex, itemsPerPageToObtainFromEachSubContainer);

                        if (result != null)
                        {
                            foreach (ITaggableContent content in result.Items)
                            {
                                col.Add(content);
                            }

                            // Holds a page count, not an item count: a source with 40 items at 9
                            // per page has 5 pages.
                            int effectiveTotalItemCount = result.TotalItems / itemsPerPageToObtainFromEachSubContainer + (result.TotalItems % itemsPerPageToObtainFromEachSubContainer > 0 ? 1 : 0);

                            // The source with the most pages decides how many merged pages exist.
                            if (effectiveTotalItemCount > itemsPerPageForTopLevelQuery)
                            {
                                itemsPerPageForTopLevelQuery = effectiveTotalItemCount;
                            }
                        }
                    }
                }

                // Newest first. The list may hold more than pageSize items, up to the per-source
                // size times the number of sources.
                col.Sort(delegate(ITaggableContent c1, ITaggableContent c2) { return (-c1.Date.CompareTo(c2.Date)); });

                // The total is pages times pageSize, for example 5 × 25 = 125. Paging therefore
                // continues until the largest source runs out, not until the summed item count is
                // reached.
                return new PagedSet<ITaggableContent>(pageIndex, pageSize, itemsPerPageForTopLevelQuery * pageSize, col);
            }
            else
            {
                PagedSet<ITaggableContent> result = null;

                CSApplicationData ad = ApplicationSet.Applications[context.ApplicationType];
                if (ad != null && ad.Enabled && ad.SupportsTags)
                {
                    // Scoped to one application, the caller's page size and index pass through
                    // unchanged.
                    result = ad.GetTaggedContent(filterTags, logicallyOrTags, useCurrentContext, pageIndex, pageSize);
                }

                // Empty page rather than null when the application is missing, disabled or
                // tag-less.
                if (result == null)
                    result = new PagedSet<ITaggableContent>(pageIndex, pageSize);

                return result;
            }
        }


        /// <summary>
        /// Gets the tags that the given hub contains.
        /// </summary>
        public static Collection<ITag> GetTags(Hub hub)
        {
            // Containers that do not implement ITagsContainer are skipped.
            Collection<IContentContainer> containers = hub.GetAllSubApplicationContainers(true);

            Dictionary<string, ITag> aggregateTags = new Dictionary<string, ITag>();

            foreach (IContentContainer container in containers)
            {
                ITagsContainer tagsContainer = container as ITagsContainer;

                if (tagsContainer != null)
                {
                    Collection<ITag> tags = tagsContainer.GetTags();

                    if (tags != null)
                    {
                        foreach (ITag tag in tags)
                        {
                            // Same case-insensitive merge as the application-wide overloads:
                            // counts add up under the lowercased name.
                            string key = tag.Name.ToLower();
                            ITag existingTag;
                            if (aggregateTags.TryGetValue(key, out existingTag))
                            {
                                existingTag = new AggregateTag(key, existingTag.RelatedContentCount + tag.RelatedContentCount);
                            }
                            else
                            {
                                existingTag = tag;
                            }

                            aggregateTags[tag.Name.ToLower()] = existingTag;
                        }
                    }
                }
            }

            List<ITag> tagsCopy = new List<ITag>();
            foreach (ITag tag in aggregateTags.Values)
                tagsCopy.Add(tag);
            // Sorted by Name, as in the other overloads.
            tagsCopy.Sort(delegate(ITag t1, ITag t2) { return t1.Name.CompareTo(t2.Name); });
            return Globals.MakeCollection(tagsCopy);
        }

        /// <summary>
        /// Returns an aggregated list of tags for the current hub, that have been filtered by the given known tag name(s).
        /// </summary>
        /// <param name="hub">The current hub.</param>
        /// <param name="filterTags">An array of tag names for which to return related tags.</param>
        public static Collection<ITag> GetTags(Hub hub, string[] filterTags)
        {
            Collection<IContentContainer> containers = hub.GetAllSubApplicationContainers(true);

            Dictionary<string, ITag> aggregateTags = new Dictionary<string, ITag>();

            foreach (IContentContainer container in containers)
            {
                ITagsContainer tagsContainer = container as ITagsContainer;

                if (tagsContainer != null)
                {
                    // The filter goes to each container unchanged. Merging follows the same rules.
                    Collection<ITag> tags = tagsContainer.GetTags(filterTags);

                    if (tags != null)
                    {
                        foreach (ITag tag in tags)
                        {
                            string key = tag.Name.ToLower();
                            ITag existingTag;
                            if (aggregateTags.TryGetValue(key, out existingTag))
                            {
                                existingTag = new AggregateTag(key, existingTag.RelatedContentCount + tag.RelatedContentCount);
                            }
                            else
                            {
                                existingTag = tag;
                            }

                            aggregateTags[tag.Name.ToLower()] = existingTag;
                        }
                    }
                }
            }

            List<ITag> tagsCopy = new List<ITag>();
            foreach (ITag tag in aggregateTags.Values)
                tagsCopy.Add(tag);
            tagsCopy.Sort(delegate(ITag t1, ITag t2) { return t1.Name.CompareTo(t2.Name); });
            return Globals.MakeCollection(tagsCopy);
        }

        /// <summary>
        /// Returns paged, aggregated tagged content for the given hub.
        /// </summary>
        /// <param name="hub">The current hub.</param>
        /// <param name="filterTags">An array of tag names for which to return related content.</param>
        /// <param name="pageIndex">Page index to obtain for the given pageSize.</param>
        /// <param name="pageSize">Amount of results to due in a single query.</param>
        public static PagedSet<ITaggableContent> GetTaggedContent(Hub hub, string[] filterTags, bool logicallyOrTags, int pageIndex, int pageSize)
        {
            Collection<IContentContainer> containers = hub.GetAllSubApplicationContainers(true);

            List<ITaggableContent> col = new List<ITaggableContent>();

            List<ITagsContainer> containersThatSupportTags = new List<ITagsContainer>();

            int itemsPerPageForTopLevelQuery = 0;

            foreach (IContentContainer container in containers)
            {
                ITagsContainer tagsContainer = container as ITagsContainer;

                if (tagsContainer != null)
                {
                    containersThatSupportTags.Add(tagsContainer);
                }
            }

            // A hub without tag-supporting containers gives an empty page and avoids dividing by
            // zero below.
            if (containersThatSupportTags.Count == 0)
            {
                return new PagedSet<ITaggableContent>(pageIndex, pageSize);
            }

            // Rounds up as in the application-wide overload: pageSize 10 over 4 containers asks
            // each for 3.
            int itemsPerPageToObtainFromEachSubContainer = pageSize / containersThatSupportTags.Count + (pageSize % containersThatSupportTags.Count > 0 ? 1 : 0);

            foreach (ITagsContainer tagsContainer in containersThatSupportTags)
            {
                PagedSet<ITaggableContent> result = tagsContainer.GetTaggedContent(filterTags, logicallyOrTags, pageIndex, itemsPerPageToObtainFromEachSubContainer);

                if (result != null)
                {
                    foreach (ITaggableContent content in result.Items)
                    {
                       
col.Add(content);
                    }

                    // Page count of this container at the smaller size, rounded up: 7 items at 3
                    // per page gives 3 pages.
                    int effectiveTotalItemCount = result.TotalItems / itemsPerPageToObtainFromEachSubContainer + (result.TotalItems % itemsPerPageToObtainFromEachSubContainer > 0 ? 1 : 0);

                    if (effectiveTotalItemCount > itemsPerPageForTopLevelQuery)
                    {
                        itemsPerPageForTopLevelQuery = effectiveTotalItemCount;
                    }
                }
            }

            col.Sort(delegate(ITaggableContent c1, ITaggableContent c2) { return (-c1.Date.CompareTo(c2.Date)); });
            // Newest first, with the total set to the largest container's page count times
            // pageSize.
            return new PagedSet<ITaggableContent>(pageIndex, pageSize, itemsPerPageForTopLevelQuery * pageSize, col);
        }


        /// <summary>
        /// Returns paged, aggregated tagged content for a given tag query.
        /// </summary>
        /// <param name="query">The current tag query</param>
        public static PagedSet<ITaggableContent> GetTaggedContent(TaggableContentQuery query)
        {
            // Without a hub, the query is scoped to the current application when the context has a
            // known type.
            if (query.Hub == null)
                return GetTaggedContent(query.FilterTags, query.LogicallyOrTags, true, query.PageIndex, query.PageSize);
            return GetTaggedContent(query.Hub, query.FilterTags, query.LogicallyOrTags, query.PageIndex, query.PageSize);
        }

    }
}
