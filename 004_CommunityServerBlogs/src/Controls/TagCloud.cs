/*
 * Supplies the blog tag cloud with tags from the narrowest scope available and builds each tag's
 * link. DataSource resolves once per instance, from the current weblog's tags, or an empty list
 * when only a hub is current, or the current group's tags, or all weblog tags. Each of these
 * lookups uses its filtered overload when FilterTags is set. GetTagUrl either builds a contextual
 * browse link that adds the clicked tag to the filter or defers to the base control.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Blogs.Controls
{
    public class TagCloud : CommunityServer.Controls.TagCloud
    {
        /// <summary>
        /// Holds the cached result; once set, even to an empty list, DataSource returns it without
        /// querying again.
        /// </summary>
        private List<ITag> _tags = null;

        public override object DataSource
        {
            get
            {
                if (_tags == null)
                {
                    Weblog currentWeblog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
                    if (currentWeblog != null)
                    {
                        // A non-null FilterTags selects the filtered overload at every level of
                        // the lookup.
                        if (FilterTags != null)
                        {
                            _tags = Globals.MakeList<ITag>(Tags.GetTagsBySection(currentWeblog.SectionID, FilterTags));
                        }
                        else
                        {
                            _tags = Globals.MakeList<ITag>(Tags.GetTagsBySection(currentWeblog.SectionID));
                        }
                    }
                    else if (WeblogControlUtility.Instance().GetCurrentHub(this) != null)
                    {
                        // Show an empty tag cloud, otherwise this will do a wide-ranging tag search
                        _tags = new List<ITag>();
                    }

                    // Reached when no weblog and no hub are current.
                    if (_tags == null)
                    {
                        Group currentGroup = WeblogControlUtility.Instance().GetCurrentGroup(this);
                        if (currentGroup != null)
                        {
                            if(FilterTags != null)
                            {
                                _tags = Globals.MakeList<ITag>(Tags.GetTagsByGroup(currentGroup.GroupID, FilterTags));
                            }
                            else
                            {
                                _tags = Globals.MakeList<ITag>(Tags.GetTagsByGroup(currentGroup.GroupID));    
                            }                          
                        }
                    }

                    // Site-wide weblog tags are the last fallback when no weblog, hub or group
                    // applies.
                    if (_tags == null)
                    {
                        if (FilterTags != null)
                        {
                            _tags = Globals.MakeList<ITag>(Tags.GetTags(ApplicationType.Weblog, FilterTags));
                        }
                        else
                        {
                            _tags = Globals.MakeList<ITag>(Tags.GetTags(ApplicationType.Weblog));
                        }

                    }
                }

                return _tags;
            }
            set
            {
                // Only a List<ITag> is accepted; null also fails the type test and throws, so the
                // cache cannot be reset through this setter.
                if (value is List<ITag>)
                {
                    _tags = value as List<ITag>;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid List<ITag> object");
                }
            }
        }

        protected override string GetTagUrl(string tagName)
        {
            if (LinkTagsTo == CommunityServer.Controls.TagCloudLinkTo.ContextualTagBrowser)
            {
                string[] tagsPath;
                // Example: FilterTags {"net", "web"} and a click on "css" give the path {"net",
                // "web", "css"}; FilterTags itself is copied into a new list, not changed.
                if(FilterTags == null)
                {
                    tagsPath = new string[] { tagName };
                }
                else
                {
                    List<string> newFilter = new List<string>(FilterTags);
                    newFilter.Add(tagName);
                    tagsPath = newFilter.ToArray();
                }

                // The URL follows the same precedence as DataSource, and a hub-owned weblog links
                // to the hub's tag browser.
                Weblog weblog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
                if (weblog != null)
                {
                    if (weblog.Hub != null)
                    {
                        return HubUrls.Instance().TagsBrowser(weblog.Hub.ApplicationKey, tagsPath);
                    }
                    return BlogUrls.Instance().TagsBrowser(weblog.ApplicationKey, tagsPath);
                }

                Group group = WeblogControlUtility.Instance().GetCurrentGroup(this);
                if (group != null)
                {
                    return BlogUrls.Instance().TagsBrowser(group.GroupID, tagsPath);
                }

                return BlogUrls.Instance().TagsBrowser(tagsPath);
            }
            // Any other LinkTagsTo setting uses the base control's link.
            return base.GetTagUrl(tagName);
        }
    }
}
