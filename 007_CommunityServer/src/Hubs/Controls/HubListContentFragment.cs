/*
 * Configurable content fragment that lists hubs (sections) in the group of the current hub or,
 * failing that, of the current group. AddContentControls builds a HubList whose section query is
 * driven by fragment settings such as page size and sort order. Each item is bound through
 * BindDefaultContent, which renders either an avatar box with the name or a plain list item.
 * GetPropertyGroups declares the settings, with their defaults, that the Get*Value calls read.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Hubs.Controls
{
    public class HubListContentFragment : ConfigurableContentFragmentBase
    {
        public override ApplicationType[] GetApplicationTypes()
        {
            return new ApplicationType[] { ApplicationType.Hub };
        }

        public override void AddContentControls(Control control)
        {
            // -1 stands for "no group" and stays so when neither a hub nor a group is found.
            int groupId = -1;

            Hub hub = HubControlUtility.Instance().GetCurrentHub(control);
            if (hub != null)
                groupId = hub.GroupID;
            else
            {
                // Consulted only when there is no current hub.
                Group group = HubControlUtility.Instance().GetCurrentGroup(control);

                if (group != null)
                    groupId = group.GroupID;
            }

            // With group filtering on but no group found, the fragment renders nothing rather than
            // listing every group.
            if (groupId <= 0 && GetBoolValue("filterByGroup", false))
                return;

            HubList groupList = new HubList();

            CommunityServer.Controls.SectionQuery sectionQuery = new CommunityServer.Controls.SectionQuery();
            sectionQuery.PageSize = GetIntValue("pageSize", 5);
            // The stored string must match a SectionSortBy member name; the selectable values
            // declared in GetPropertyGroups offer only such names.
            sectionQuery.SortBy = (SectionSortBy)Enum.Parse(typeof(SectionSortBy), GetStringValue("sortBy", "LastPost"));
            sectionQuery.SortOrder = (SortOrder)Enum.Parse(typeof(SortOrder), GetStringValue("sortOrder", "Ascending"));
            // When no group was found and filtering is off, -1 is passed on as the group ID.
            sectionQuery.GroupID = groupId;
            sectionQuery.IncludeSubGroupSections = true;
            // -1 means the query is not restricted to a single section.
            sectionQuery.SectionID = -1; 
            // Keeps the current hub out of its own group's list. For example, a hub with SectionID
            // 42 in group 7 lists group 7's sections except 42.
            if (hub != null && groupId > 0) //Don't want to list the current group if we dont havea group id, and this will force all groups to be listed
                sectionQuery.ExcludeSectionIDs = hub.SectionID.ToString();

            groupList.QueryOverrides = sectionQuery;

            // The create callback is empty, so all item content is built per data item in
            // BindDefaultContent.
            groupList.ItemTemplate = new ItemTemplate(BindDefaultContent, CreateDefaultContentControls);

            // Without avatars the list renders as a ul, and its items are the li-wrapped names
            // built in BindDefaultContent.
            if (!GetBoolValue("includeAvatar", true))
            {
                groupList.Tag = WrappedControlTag.Ul;
                groupList.CssClass = GetStringValue("listCssClass", "CommonSidebarList");
            }

            control.Controls.Add(groupList);

            // DataSource is read after the list joins the control tree and is treated as an
            // ICollection. Clearing removes every child of the container, not just the list, so an
            // empty result leaves no output.
            if (groupList.DataSource == null || ((System.Collections.ICollection)groupList.DataSource).Count == 0)
                control.Controls.Clear();
        }

        public override string FragmentName
        {
            // The configured title takes precedence over the localized group-list name.
            get { return GetStringValue("fragmentTitle", ResourceManager.GetString("CF_GroupList")); }
        }

        public override string FragmentDescription
        {
            get { return ResourceManager.GetString("CF_GroupListDesc"); }
        }

        public override PropertyGroup[] GetPropertyGroups()
        {
            PropertyGroup[] groups = new PropertyGroup[]{
				new PropertyGroup("displayOptions", ResourceManager.GetString("Options"), 1),
				new PropertyGroup("group2", ResourceManager.GetString("Style"), 2)
			};

            //General
            groups[0].Properties.Add(new Property("fragmentTitle", ResourceManager.GetString("CF_Title"), PropertyType.String, 0, ResourceManager.GetString("CF_GroupList")));

            // The string defaults declared here match the fallbacks used by the Get*Value calls,
            // for example "5" here and 5 in AddContentControls for pageSize.
            groups[0].Properties.Add(new Property("pageSize", ResourceManager.GetString("CF_PageSize"), PropertyType.Int, 1, "5"));

            groups[0].Properties.Add(new Property("includeAvatar", ResourceManager.GetString("CF_IncludeAvatar"), PropertyType.Bool, 2, "true"));

            // Off by default, so a page without a group still lists all groups.
            Property p = new Property("filterByGroup", ResourceManager.GetString("CF_FilterByCategory"), PropertyType.Bool, 3, "False");
            p.DescriptionText = ResourceManager.GetString("CF_FilterByCategory_Description");
            groups[0].Properties.Add(p);

            p = new Property("sortBy", ResourceManager.GetString("CF_SortBy"), PropertyType.String, 4, "LastPost");
            // Each key matches a SectionSortBy member name, so Enum.Parse in AddContentControls
            // can convert the stored value.
            p.SelectableValues.Add(new PropertyValue("LastPost", ResourceManager.GetString("CF_LastPost"),(int) SectionSortBy.LastPost));
            p.SelectableValues.Add(new PropertyValue("Name", ResourceManager.GetString("CF_Name"), (int)SectionSortBy.Name));                       
            p.SelectableValues.Add(new PropertyValue("DateCreated", ResourceManager.GetString("CF_DateCreated"), (int)SectionSortBy.DateCreated));
            p.SelectableValues.Add(new PropertyValue("TotalPosts", ResourceManager.GetString("CF_TotalPosts"), (int)SectionSortBy.TotalPosts));
            p.SelectableValues.Add(new PropertyValue("TotalMembers", ResourceManager.GetString("CF_TotalMembers"),(int)SectionSortBy.TotalMembers));
            groups[0].Properties.Add(p);

            p = new Property("sortOrder", ResourceManager.GetString("CF_SortOrder"), PropertyType.String, 5, "Descending");
            p.SelectableValues.Add(new PropertyValue("Descending", ResourceManager.GetString("SortOrderDropDownList_Desc"), (int)SortOrder.Descending));
            p.SelectableValues.Add(new PropertyValue("Ascending", ResourceManager.GetString("SortOrderDropDownList_Asc"), (int)SortOrder.Ascending));
            groups[0].Properties.Add(p);


            //Style
            p = new Property("listCssClass", ResourceManager.GetString("CF_ListCSS"), PropertyType.String, 1, "CommonSidebarList");
            p.DescriptionText = ResourceManager.GetString("CF_ListCss_Description_GroupList");
            groups[1].Properties.Add(p);

            // Width and height size both the avatar image and the box around it.
            p = new Property("avatarWidth", ResourceManager.GetString("CF_AvatarWidth"), PropertyType.Int, 2, "60");
            p.DescriptionText = ResourceManager.GetString("CF_AvatarWidth_Description");
            groups[1].Properties.Add(p);

            p = new Property("avatarHeight", ResourceManager.GetString("CF_AvatarHeight"), PropertyType.Int, 3, "60");
            p.DescriptionText = ResourceManager.GetString("CF_AvatarHeight_Description");
            groups[1].Properties.Add(p);

            return groups;
        }

        protected void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            if (GetBoolValue("includeAvatar", true))
            {
                // Builds an inline-styled floating box avatarWidth wide and twice avatarHeight
                // tall, which leaves room for the name under the avatar. With the defaults the box
                // is 60px by 120px.
                control.Controls.Add(new LiteralControl("<div style=\"margin:8px 8px 0 0;padding:0;width:")); 
                control.Controls.Add(new LiteralControl(GetIntValue("avatarWidth", 60).ToString()));
                control.Controls.Add(new LiteralControl("px;height:"));
                control.Controls.Add(new LiteralControl((GetIntValue("avatarHeight", 60) * 2).ToString()));
                control.Controls.Add(new LiteralControl("px;text-align:center;overflow:hidden;float:left;font-size:80%;font-weight:bold;word-wrap:break-word;\">"));

                HubData avatarContainer = new HubData();
                avatarContainer.LinkTo = HubLinkTo.HomePage;
                avatarContainer.Tag = WrappedControlTag.Div;
                avatarContainer.Attributes["style"] = string.Format("width:{0}px;height:{1}px;margin-bottom:4px;overflow:hidden;", GetIntValue("avatarWidth", 60).ToString(), GetIntValue("avatarHeight", 60).ToString());
                // The avatar is rendered through a nested template inside a HubData set to link to
                // the hub home page.
                avatarContainer.ContentTemplate = new SingleBoundItemTemplate(BindAvatarContent, CreateAvatarContentControls);
                control.Controls.Add(avatarContainer);

                HubData sectionName = new HubData();
                sectionName.Property = "Name";
                sectionName.LinkTo = HubLinkTo.HomePage;

                control.Controls.Add(sectionName);

                control.Controls.Add(new LiteralControl("</div>"));
            }
            else
            {
                // Plain mode adds one li per hub showing its linked name, matching the ul tag set
                // on the list.
                HubData hd = new HubData();	
                hd.Tag = WrappedControlTag.Li;
                hd.Property = "Name";
                hd.LinkTo = HubLinkTo.HomePage;
                control.Controls.Add(hd);
            }
        }

        protected void CreateDefaultContentControls(Control control)
        {
        }

        protected void BindAvatarContent(Control control, IDataItemContainer dataItemContainer)
        {
            HubAvatar avatar = new HubAvatar();
            avatar.Width = GetIntValue("avatarWidth",60);
            avatar.Height = GetIntValue("avatarHeight", 60);
            // No border is drawn, so the avatar keeps exactly the width and height set on its
            // container.
            avatar.BorderWidth = 0;
            control.Controls.Add(avatar);
        }

        protected void CreateAvatarContentControls(Control control)
        { 
        }
    }
}
