/*
 * Adds a sidebar list of a hub's recent activity messages to a page as a configurable content
 * fragment. AddContentControls finds the current hub, queries its activity messages with a
 * configured page size, and adds an ActivityMessageList only when messages come back. Each list
 * item is built by an item template: CreateDefaultContentControls adds nothing, and
 * BindDefaultContent adds an ActivityMessageData that renders the message body. GetPropertyGroups
 * declares the settings "fragmentTitle", "pageSize" and "listCssClass", which AddContentControls
 * and FragmentName read back by the same keys.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Text;
using Valbeto.DynamicConfiguration.Components;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;
using CommunityServer.Messages;

namespace CommunityServer.Hubs.Controls
{
    public class HubActivityContentFragment : ConfigurableContentFragmentBase
    {
        /// <summary>
        /// Offers the fragment only to hub applications.
        /// </summary>
        public override ApplicationType[] GetApplicationTypes()
        {
            return new ApplicationType[] { ApplicationType.Hub };
        }

        public override void AddContentControls(System.Web.UI.Control control)
        {
            // Without a hub there is nothing to query, so the fragment adds no controls at all.
            Hub currentHub = HubControlUtility.Instance().GetCurrentHub(control);
            if (currentHub == null)
                return;

            ActivityMessageQuery hubActivityQuery = new ActivityMessageQuery();
            hubActivityQuery.Hub = currentHub;
            hubActivityQuery.QueryType = ActivityMessageQueryType.Hub;
            // Reads the "pageSize" setting declared in GetPropertyGroups, using 5 when none is
            // stored, which matches that property's "5" default.
            hubActivityQuery.PageSize = GetIntValue("pageSize", 5);

            MessageCollection activityMessages = Messaging.GetActivityMessages(hubActivityQuery);
            // A null or empty result adds no list, so a hub with no activity renders nothing
            // rather than an empty list.
            if (activityMessages == null || activityMessages.Count == 0)
                return;

            CommunityServer.Messages.Controls.ActivityMessageList activityList = new CommunityServer.Messages.Controls.ActivityMessageList();
            activityList.DataSource = activityMessages;
            // The template pairs a data binder with a child control creator; all per-item output
            // here comes from the binder.
            activityList.ItemTemplate = new CommunityServer.Controls.ItemTemplate(
                    new CommunityServer.Controls.ItemTemplate.DataBinder(BindDefaultContent),
                    new CommunityServer.Controls.ItemTemplate.ChildControlCreator(CreateDefaultContentControls)
                );
            activityList.Tag = WrappedControlTag.ActivityList;
            // The key and default match the "listCssClass" property in the Style group.
            activityList.CssClass = this.GetStringValue("listCssClass", "CommonSidebarList");

            control.Controls.Add(activityList);
        }

        public override PropertyGroup[] GetPropertyGroups()
        {
            PropertyGroup[] groups = new PropertyGroup[]
            {
                new PropertyGroup("displayOptions", ResourceManager.GetString("Options"), 1),
                new PropertyGroup("group2", ResourceManager.GetString("Style"), 2)
            };

            // These keys must match the ones read by GetStringValue and GetIntValue in this class,
            // or saved settings will not be found.
            groups[0].Properties.Add(new Property("fragmentTitle", ResourceManager.GetString("CF_Title"), PropertyType.String, 0, ResourceManager.GetString("CF_GroupActivityList")));
            groups[0].Properties.Add(new Property("pageSize", ResourceManager.GetString("CF_PageSize"), PropertyType.Int, 1, "5"));

            Property cssClass = new Property("listCssClass", ResourceManager.GetString("CF_ListCSS"), PropertyType.String, 1, "CommonSidebarList");
            cssClass.DescriptionText = ResourceManager.GetString("CF_ListCss_Description_GroupList");
            groups[1].Properties.Add(cssClass);

            return groups;
        }

        public override string FragmentName
        {
            // Falls back to the localized "CF_GroupActivityList" text, the same default that the
            // "fragmentTitle" property gets.
            get { return this.GetStringValue("fragmentTitle", ResourceManager.GetString("CF_GroupActivityList")); }
        }

        public override string FragmentDescription
        {
            get { return ResourceManager.GetString("CF_HubActivityListDesc"); }
        }

        protected void CreateDefaultContentControls(System.Web.UI.Control control)
        {
            //nop: no controls besides body
        }

        protected void BindDefaultContent(System.Web.UI.Control control, IDataItemContainer dataItemContainer)
        {
            CommunityServer.Messages.Controls.ActivityMessageData bodyContent = new CommunityServer.Messages.Controls.ActivityMessageData();
            bodyContent.Tag = WrappedControlTag.ActivityBodyContent;
            // No DataSource is assigned, so ActivityMessageData resolves its message lazily
            // through MessagingControlUtility; "Body" selects the rendered-body case in its
            // GetPropertyValue.
            bodyContent.Property = "Body";

            control.Controls.Add(bodyContent);
        }

    }
}
