/*
 * Configurable content fragment that lists users: either those currently online, or the user query
 * chosen in its settings. AddContentControls builds the list control with a query, item template
 * and wrapper taken from the settings, reads its data at once and clears the container when
 * nothing comes back. GetPropertyGroups declares the settings these calls read, with defaults
 * equal to the fallbacks used in code. BindDefaultContent renders each user as a list item, or as
 * a floated avatar box when avatars are enabled.
 */
using CommunityServer.Components;
using System;
using System.Collections.Generic;
using System.Text;
using CommunityServer.Controls;
using System.Web.UI;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Controls
{
	public class UserListContentFragment : ConfigurableContentFragmentBase
	{
		public override void AddContentControls(Control control)
		{
            // Only the exact value "OnlineUsers" takes the online branch; any other setting is
            // parsed as a UserQueryType name.
            if (this.GetStringValue("userQuery", "ActiveUsers") == "OnlineUsers")
            {
                UserOnlineList alist = new UserOnlineList();
                UserOnlineQuery aquery = new UserOnlineQuery();
                aquery.PageSize = this.GetIntValue("pageSize", 10);
                aquery.PageIndex = 0;
                // Online users are queried with the forums query type and always start on the
                // first page, showing pageSize entries.
                aquery.QueryType = UsersOnlineQueryType.Forums;
                alist.QueryOverrides = aquery;
                alist.ItemTemplate = new ItemTemplate(BindDefaultContent, CreateDefaultContentControls);
                if (!this.GetBoolValue("includeAvatar", false))
                {
                    // Without avatars the list is wrapped in a ul with the configured CSS class,
                    // matching the li items from BindDefaultContent. With avatars neither is set.
                    alist.Tag = WrappedControlTag.Ul;
                    alist.CssClass = this.GetStringValue("cssClass","CommonSidebarList");
                }
                control.Controls.Add(alist);
                // Reading DataSource right after adding the list runs its query. A null or empty
                // result clears every child of the container, not just this list, and skips the
                // float-clearing div.
                List<CommunityServer.Components.UserOnline> adata = alist.DataSource as List<CommunityServer.Components.UserOnline>;
                if (adata == null || adata.Count == 0)
                {
                    control.Controls.Clear();
                    return;
                }
            }
            else
            {
                UserList list = new UserList();
                UserQuery query = new UserQuery();
                // Enum.Parse is case-sensitive and throws ArgumentException for a name that is not
                // a UserQueryType member, so the selectable values must match member names
                // exactly.
                query.QueryType = (UserQueryType)Enum.Parse(typeof(UserQueryType), this.GetStringValue("userQuery", "ActiveUsers"));
                // Users are ordered by date, newest first.
                query.SortBy = SortUsersBy.Date;
                query.SortOrder = SortOrder.Descending;
                query.PageSize = this.GetIntValue("pageSize", 10);
                query.PageIndex = 0;
                list.QueryOverrides = query;
                list.ItemTemplate = new ItemTemplate(BindDefaultContent, CreateDefaultContentControls);
                if (!this.GetBoolValue("includeAvatar", false))
                {
                    list.Tag = WrappedControlTag.Ul;
                    list.CssClass = this.GetStringValue("cssClass", "CommonSidebarList");
                }
                control.Controls.Add(list);
                List<CommunityServer.Components.User> data = list.DataSource as List<CommunityServer.Components.User>;
                if (data == null || data.Count == 0)
                {
                    control.Controls.Clear();
                    return;
                }
            }
            // Avatar boxes float left, so a clearing div follows the list to keep later content
            // below them.
            if (this.GetBoolValue("includeAvatar", false))
            {
                control.Controls.Add(new LiteralControl("<div style=\"clear:both;\"></div>"));
            }
		}


		public override string FragmentName 
		{
			get
			{
                // A configured title wins; otherwise the localized default name is used.
                return this.GetStringValue("fragmentTitle", ResourceManager.GetString("CF_UsersList"));
			}
		}

		public override string FragmentDescription
		{
			get
			{
				return ResourceManager.GetString("CF_UsersListDesc");
			}
		}

		public override PropertyGroup[] GetPropertyGroups()
		{
            // Defaults given here as strings, such as "10" and "false", equal the fallbacks passed
            // to GetIntValue and GetBoolValue in the rendering code, so an unset value renders the
            // same either way.
            PropertyGroup[] groups = new PropertyGroup[2];
            groups[0] = new PropertyGroup("queryType", ResourceManager.GetString("Options"), 1);
            groups[1] = new PropertyGroup("displayOptions", ResourceManager.GetString("Style"), 2);

			groups[0].Properties.Add(new Property("fragmentTitle", ResourceManager.GetString("CF_Title"), PropertyType.String, 1, ResourceManager.GetString("CF_UsersList")));
			groups[0].Properties.Add(new Property("pageSize", ResourceManager.GetString("CF_NumberToDisplay"), PropertyType.Int,2,"10"));
            groups[0].Properties.Add(new Property("displayPostCount", ResourceManager.GetString("CF_DisplayPostCount"), PropertyType.Bool,3,"true"));
            groups[0].Properties.Add(new Property("includeAvatar", ResourceManager.GetString("CF_IncludeAvatar"), PropertyType.Bool, 4, "false"));
            // The selectable values are the strings AddContentControls compares and parses, so
            // renaming one changes which branch or UserQueryType is used.
            Property p = new Property("userQuery", ResourceManager.GetString("CF_UserQueryType"), PropertyType.String, 5, "ActiveUsers");
            p.SelectableValues.Add(new PropertyValue("ActiveUsers", ResourceManager.GetString("CF_ActiveUsers"), 2));
            p.SelectableValues.Add(new PropertyValue("ActiveModerators", ResourceManager.GetString("CF_ActiveModerators"), 3));
            p.SelectableValues.Add(new PropertyValue("OnlineUsers", ResourceManager.GetString("CF_OnlineUsers"), 4));
            groups[0].Properties.Add(p);

            // cssClass applies only when avatars are off, and the avatar sizes only when they are
            // on.
            p = new Property("cssClass", ResourceManager.GetString("CF_ListCSS"), PropertyType.String, 1, "CommonSidebarList");
            p.DescriptionText = ResourceManager.GetString("CF_ListCss_Description_UserList");
            groups[1].Properties.Add(p);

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
            if (this.GetBoolValue("includeAvatar", false))
            {
                // Each avatar cell is avatarWidth wide and twice avatarHeight tall, so 60 and 60
                // give a 60 by 120 pixel box. The avatar takes the upper 60 pixels, and the name
                // and post count wrap in the space below.
                control.Controls.Add(new LiteralControl("<div style=\"margin:8px 8px 0 0;padding:0;width:"));
                control.Controls.Add(new LiteralControl(this.GetIntValue("avatarWidth",60).ToString()));
                control.Controls.Add(new LiteralControl("px;height:"));
                control.Controls.Add(new LiteralControl((this.GetIntValue("avatarHeight", 60)*2).ToString()));
                control.Controls.Add(new LiteralControl("px;text-align:center;overflow:hidden;float:left;font-size:80%;font-weight:bold;word-wrap:break-word;\">"));

                UserData userAvatarList = new UserData();
                userAvatarList.LinkTo = UserLinkTo.Profile;
                userAvatarList.Tag = WrappedControlTag.Div;
                // The inner div clips the avatar to exactly avatarWidth by avatarHeight pixels.
                userAvatarList.Attributes["style"] = string.Format("width:{0}px;height:{1}px;margin-bottom:4px;overflow:hidden;",this.GetIntValue("avatarWidth", 60).ToString(),this.GetIntValue("avatarHeight", 60).ToString());
                userAvatarList.ContentTemplate = new SingleBoundItemTemplate(BindAvatarContent, CreateAvatarContentControls);
                control.Controls.Add(userAvatarList);

                UserData displayNameData = new UserData();
                displayNameData.Property = "DisplayName";
                displayNameData.LinkTo = UserLinkTo.Profile;
                control.Controls.Add(displayNameData);
                // The post count shows by default, links to a posts search and appears in
                // parentheses after the name.
                if (this.GetBoolValue("displayPostCount", true))
                {
                    UserData postCount = new UserData();
                    postCount.Property = "RecentPosts";
                    postCount.LinkTo = UserLinkTo.PostsSearch;
                    control.Controls.Add(new LiteralControl(" ("));
                    control.Controls.Add(postCount);
                    control.Controls.Add(new LiteralControl(")"));
                }
                control.Controls.Add(new LiteralControl("</div>"));
            }
            else
            {
                control.Controls.Add(new LiteralControl("<li>"));

                UserData displayNameData = new UserData();
                displayNameData.Property = "DisplayName";
                displayNameData.LinkTo = UserLinkTo.Profile;
                control.Controls.Add(displayNameData);
                if (this.GetBoolValue("displayPostCount", true))
                {
                    UserData postCount = new UserData();
                    postCount.Property = "RecentPosts";
                    postCount.LinkTo = UserLinkTo.PostsSearch;
                    control.Controls.Add(new LiteralControl(" ("));
                    control.Controls.Add(postCount);
                    control.Controls.Add(new LiteralControl(")"));
                }

                control.Controls.Add(new LiteralControl("</li>"));
            }


		}

		/// <summary>
		/// All item output is produced by the bind callback, so creation adds nothing.
		/// </summary>
		protected void CreateDefaultContentControls(Control control)
		{

		}

        protected void BindAvatarContent(Control control, IDataItemContainer dataItemContainer)
        {
            UserAvatar avatar = new UserAvatar();
            // The avatar and the clipping box above it read the same two settings, so they share
            // dimensions.
            avatar.Width = this.GetIntValue("avatarWidth", 60);
            avatar.Height = this.GetIntValue("avatarHeight", 60);
            avatar.BorderWidth = 0;
            control.Controls.Add(avatar);
        }

        /// <summary>
        /// Nothing to create; the avatar is added when the item binds.
        /// </summary>
        protected void CreateAvatarContentControls(Control control)
        {
        }
    }
}
