/*
 * Supplies the forum tag cloud with its tag list and builds the link for each tag. DataSource
 * resolves the tags once per instance. It tries the current forum first, then a hub, then the
 * current group, and finally all forum tags. FilterTags narrows each of these lookups when it is
 * set. GetTagUrl combines any filter tags with the clicked tag. It routes the link to the matching
 * hub, forum, group or site-wide tag browser.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
	/// Displays a list of tags of a given type along with some visualization of the relative size/weight/popularity of each tag.
	/// </summary>
	public class TagCloud : CommunityServer.Controls.TagCloud
    {
		#region Properties
        /// <summary>
        /// Cache of the resolved tags. While it is null, the getter repeats the lookup; once
        /// filled, that result is reused.
        /// </summary>
        List<ITag> _tags;
        public override object DataSource
        {
            get
            {
                if (_tags == null)
                {
                    Forum forum = ForumControlUtility.Instance().GetCurrentForum(this);
                    if (forum != null)
                    {
                        if (FilterTags != null)
                        {
                            _tags = Globals.MakeList<ITag>(Tags.GetTagsBySection(forum.SectionID, FilterTags));
                        }
                        else
                        {
                            _tags = Globals.MakeList<ITag>(Tags.GetTagsBySection(forum.SectionID));
                        }
                    }
                    else if (ForumControlUtility.Instance().GetCurrentHub(this) != null)
                    {
                        // On a hub page without a forum, an empty list blocks the group and
                        // site-wide fallbacks below, so the cloud shows no tags.
                        _tags = new List<ITag>();
                    }

                    // Reached with null only when neither a forum nor a hub was found.
                    if (_tags == null)
                    {
                        CommunityServer.Components.Group group = ForumControlUtility.Instance().GetCurrentGroup(this);
                        if (group != null)
                        {
                            if (FilterTags != null)
                            {
                                _tags = Globals.MakeList<ITag>(Tags.GetTagsByGroup(group.GroupID, FilterTags));
                            }
                            else
                            {
                                _tags = Globals.MakeList<ITag>(Tags.GetTagsByGroup(group.GroupID));
                            }
                        }
                    }
					
					// Last fallback, used when there is no forum, hub or group: tags from all
					// forums.
					if( _tags == null )
					{
						if (FilterTags != null)
						{
							_tags = Globals.MakeList<ITag>(Tags.GetTags(ApplicationType.Forum, FilterTags));
						}
						else
						{
							_tags = Globals.MakeList<ITag>(Tags.GetTags(ApplicationType.Forum));
						}
					}
                }
                return _tags;
            }
            set
            {
                // Only a List<ITag> is accepted; any other value, null included, throws.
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
			// Any link mode other than Nothing uses the base class URL unchanged.
			if (LinkTagsTo != TagCloudLinkTo.Nothing)
			{
				return base.GetTagUrl(tagName);
			}

            // For example, FilterTags {"a","b"} with tagName "c" gives {"a","b","c"}; with no
            // filter it gives {"c"}.
            string[] tags = FilterTags == null ? new string[] { tagName } : new List<string>(FilterTags)
			{
				tagName
			}.ToArray();

		    Forum forum = ForumControlUtility.Instance().GetCurrentForum(this);
            if (forum != null)
            {
                // A forum that belongs to a hub links to the hub's tag browser, keyed by the hub's
                // application key.
                if (forum.Hub != null)
                {
                    return CommunityServer.Hubs.Components.HubUrls.Instance().TagsBrowser(forum.Hub.ApplicationKey, tags);
                }
                return ForumUrls.Instance().ForumTagsBrowser(forum.SectionID, tags);
            }
            else
            {
                CommunityServer.Components.Group group = ForumControlUtility.Instance().GetCurrentGroup(this);
                if (group != null)
                {
                    return ForumUrls.Instance().TagsBrowser(group.GroupID, tags);
                }

                // With no forum and no group, the link goes to the site-wide tags browser.
                return ForumUrls.Instance().TagsBrowser(tags);
            }
		}
		#endregion
	}
}
