/*
 * A configurable content fragment that lists forum threads. AddContentControls builds a ThreadList
 * whose ThreadQuery is scoped to the current group and forum. The "query" setting picks
 * unanswered, participated-in, unread or active threads, and "pageSize" sets how many. The list is
 * wrapped in a ul and added only when it yields threads. GetPropertyGroups defines the settings
 * that GetStringValue and GetIntValue read back. GetFragmentMoreUrl turns the title-link setting
 * into a URL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;
using CommunityServer.Hubs.Components;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Discussions.Controls
{
    public class ThreadListContentFragment : ConfigurableContentFragmentBase
    {
        public override ApplicationType[] GetApplicationTypes()
        {
            // The fragment declares exactly one application type, Forum.
            ApplicationType[] applications =  new ApplicationType[1];
            applications[0] = ApplicationType.Forum;
            return applications;
        }

        /// <summary>
        /// Called to add the content controls for the content fragment. 
        /// You can add either controls returned from IFragmentContent.AddControls or can add arbitrary controls.
        /// </summary>
        /// <param name="control">The content fragment's parent container control.</param>
        public override void AddContentControls(Control control)
        {
            Forum currentForum = ForumControlUtility.Instance().GetCurrentForum(control);
            Group currentGroup = ForumControlUtility.Instance().GetCurrentGroup(control);
            Hub currentHub = ForumControlUtility.Instance().GetCurrentHub(control);

            // On a hub page with no current forum the fragment renders nothing.
            if (currentHub != null && currentForum == null)
            {
                return;
            }

            CSContext cntx = ForumControlUtility.Instance().GetCurrentCSContext(control.Page);
			ThreadList threadList = new ThreadList();
		    ThreadQuery threadQuery = new ThreadQuery();
			// When there is no current group or forum, -1 is used, the same ForumID value the
			// aggregate RSS handler passes for its all-forums query.
			threadQuery.GroupID = (currentGroup == null) ? -1 : currentGroup.GroupID;
			threadQuery.ForumID = (currentForum == null) ? -1 : currentForum.SectionID;

			if (currentForum != null)
			{
				threadQuery.ForumID = currentForum.SectionID;
			}

		    // Any value not matched below ends up in the default branch. That includes the
		    // property's own default "activeOnly", so out of the box the fragment lists active
		    // topics.
		    switch (GetStringValue("query", "active"))
			{
                case "unanswered":
                    threadQuery.UnAnsweredOnly = true;
                    break;
                case "mydiscussions":
                    // "mydiscussions" and "unread" depend on the signed-in user. For anonymous
                    // visitors the fragment adds no controls at all.
                    if (cntx.User.IsAnonymous)
				    {
                        return;
                    }
				    threadQuery.UserFilter = ThreadUsersFilter.HasParticipatedInThread;
                    break;
                case "unread":
				    if (cntx.User.IsAnonymous)
				    {
						return;
					}
					threadQuery.UnReadOnly = true;
					break;
                default:
                    threadQuery.ActiveTopics = true;
                    break;
			}
			// The number of items shown comes from the "pageSize" setting, which defaults to 10.
			threadQuery.PageSize = GetIntValue("pageSize", 10);

			threadList.QueryOverrides = threadQuery;

            // Each item is rendered by BindDefaultContent, and the child-creator delegate adds
            // nothing.
            threadList.ItemTemplate = new CommunityServer.Controls.ItemTemplate(
                new CommunityServer.Controls.ItemTemplate.DataBinder(BindDefaultContent),
                new CommunityServer.Controls.ItemTemplate.ChildControlCreator(CreateDefaultContentControls));

            // The list is added only when DataSource is a non-empty List<Thread>. Any other type,
            // or an empty list, leaves the fragment with no output, not even the ul tags.
            List<Thread> listOfThreads = threadList.DataSource as List<Thread>;

            if (listOfThreads != null && listOfThreads.Count > 0)
            {
                // An empty cssClass setting gives a plain ul with no class attribute.
                if (!string.IsNullOrEmpty(GetStringValue("cssClass", "CommonSidebarList")))
                {
                    control.Controls.Add(new LiteralControl(string.Format("<ul class=\"{0}\">", GetStringValue("cssClass", "CommonSidebarList"))));
                }
                else
                {
                    control.Controls.Add(new LiteralControl(string.Format("<ul>")));                    
                }

                control.Controls.Add(threadList);
                control.Controls.Add(new LiteralControl("</ul>"));
            }
        }


        /// <summary>
        /// Called to determine what the fragment's name should be. 
        /// This name is used throughout the UI such as the name of the content fragment when inserting a fragment.
        /// </summary>
        public override string FragmentName
        {
            // The configured title is used when set; otherwise the localized default name applies.
            get { return GetStringValue("fragmentTitle", ResourceManager.GetString("CF_ThreadList")); }
        }
        
        public override string FragmentDescription
        {
            get { return ResourceManager.GetString("CF_ThreadListDesc"); }
        }
        
        /// <summary>
        /// Returns the url the fragment's title links to, or an empty string when there is none.
        /// </summary>
        public override string GetFragmentMoreUrl( Control control )
        {
            Forum currentForum = ForumControlUtility.Instance().GetCurrentForum(control);
            Group currentGroup = ForumControlUtility.Instance().GetCurrentGroup(control);
            Hub currentHub = ForumControlUtility.Instance().GetCurrentHub(control);
            string linkTo = GetStringValue("fragmentTitleLink", "");

            // No title link is given when the setting is empty or "nothing", or on any hub page.
            if (string.IsNullOrEmpty(linkTo) || linkTo.Equals("nothing") || currentHub != null)
            {
                return string.Empty;
            }
            
            // linkTo is a URL name filled with -1 by default. A current forum replaces that with
            // its SectionID. With only a group, "GroupID=" plus the ID, for example "GroupID=7",
            // is added to the -1 URL.
            string url = SiteUrls.Instance().UrlData.FormatUrl(linkTo, new object[]{-1});

            if (currentForum != null)
            {
                url = SiteUrls.Instance().UrlData.FormatUrl(linkTo, new object[] {currentForum.SectionID});
            }
            else if (currentGroup != null)
            {
                url = ForumControlUtility.Instance().ApplyUrlModification(url, "GroupID=" + currentGroup.GroupID.ToString(CultureInfo.InvariantCulture), null);
            }

            return url;
        }

        public override PropertyGroup[] GetPropertyGroups()
        {
            // Options go in group 1 and style in group 2. The property names here are the keys
            // read back by GetStringValue and GetIntValue.
            PropertyGroup[] groups = new PropertyGroup[2];
            groups[0] = new PropertyGroup("queryType", ResourceManager.GetString("Options"), 1);
            groups[1] = new PropertyGroup("displayOptions", ResourceManager.GetString("Style"), 2);

            groups[0].Properties.Add(new Property("fragmentTitle", ResourceManager.GetString("CF_Title"), PropertyType.String, 1, ResourceManager.GetString("CF_ThreadList")));
            Property fragmentTitleLink = new Property("fragmentTitleLink", ResourceManager.GetString("CF_LinkTitleTo"), PropertyType.String, 2, "nothing");
            fragmentTitleLink.SelectableValues.Add(new PropertyValue("post_Active", ResourceManager.GetString("CF_ActivePosts"), 1));
            fragmentTitleLink.SelectableValues.Add(new PropertyValue("post_Unanswered", ResourceManager.GetString("CF_UnansweredPosts"), 2));
            fragmentTitleLink.SelectableValues.Add(new PropertyValue("user_MyForums", ResourceManager.GetString("CF_MyForums"), 3));
            fragmentTitleLink.SelectableValues.Add(new PropertyValue("post_NotRead", ResourceManager.GetString("CF_Unread"), 4));
            fragmentTitleLink.SelectableValues.Add(new PropertyValue("forumshome", ResourceManager.GetString("CF_ForumsHome"), 5));
            fragmentTitleLink.SelectableValues.Add(new PropertyValue("nothing", ResourceManager.GetString("CF_Nothing"), 6));
            groups[0].Properties.Add(fragmentTitleLink);

            // The default "activeOnly" is not among the selectable values. AddContentControls
            // handles it through its default branch, which gives active topics.
            Property query = new Property("query", ResourceManager.GetString("CF_QueryType"), PropertyType.String, 3, "activeOnly");
            query.SelectableValues.Add(new PropertyValue("active", ResourceManager.GetString("CF_ActiveTopics"), 1));
            query.SelectableValues.Add(new PropertyValue("unanswered", ResourceManager.GetString("CF_UnansweredPosts"), 1));
            query.SelectableValues.Add(new PropertyValue("mydiscussions", ResourceManager.GetString("CF_MyForums"), 1));
            query.SelectableValues.Add(new PropertyValue("unread", ResourceManager.GetString("CF_Unread"), 1));
            groups[0].Properties.Add(query);
            groups[0].Properties.Add(new Property("pageSize", ResourceManager.GetString("CF_NumberToDisplay"), PropertyType.Integer, 4, "10"));
    		
            Property cssClass = new Property("cssClass", ResourceManager.GetString("CF_ListCSS"), PropertyType.String, 1, "CommonSidebarList");
            cssClass.DescriptionText = ResourceManager.GetString("CF_ListCSS_Description");
            groups[1].Properties.Add(cssClass);

            return groups;
        }

        /// <summary>
        /// Called when no item template is defined for the thread list
        /// </summary>
        protected void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            // Each item is the thread subject cut to 35 characters, wrapped in a div and linked to
            // the thread.
            ThreadData data = new ThreadData();
            data.Property = "Subject";
            data.TruncateAt = 35;
            data.Tag = WrappedControlTag.Div;
            data.LinkTo = ThreadLinkTo.Thread;
            control.Controls.Add(data);
        }

        protected void CreateDefaultContentControls(Control control)
        {
            
        }
    }
}
