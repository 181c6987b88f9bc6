/*
 * Configurable hub sidebar fragment that lists section members. GetPropertyGroups declares the
 * settings an editor can change. AddContentControls reads the same keys back, with matching
 * fallbacks, to build a membership query and a list. Each member is rendered by BindDefaultContent
 * either as a floated avatar block with a name or as a plain list item, depending on
 * includeAvatar. When the query yields no members, the fragment renders nothing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Hubs.Controls
{
	public class SectionMembershipContentFragment : ConfigurableContentFragmentBase
	{
		/// <summary>
		/// Offered only for hub applications.
		/// </summary>
		public override ApplicationType[] GetApplicationTypes()
		{
			return new ApplicationType[] { ApplicationType.Hub };
		}

		public override void AddContentControls(Control control)
		{
			SectionMembershipList list = new SectionMembershipList();

			SectionMembershipQuery query = new SectionMembershipQuery();
			query.PageSize = this.GetIntValue("pageSize", 5);
			query.QueryType = SectionMembershipQueryType.SectionMembers;
			// Stored option strings are converted to enum values by name, and a value that names
			// no member makes Enum.Parse throw. A comma-separated value such as
			// "Manager,Member,Owner" is parsed by OR-ing the named values into a single enum
			// value.
			query.SortOrder = (SortOrder)Enum.Parse(typeof(SortOrder), this.GetStringValue("sortOrder", "Ascending"));
			query.SortBy = (SectionMembershipSortBy)Enum.Parse(typeof(SectionMembershipSortBy), this.GetStringValue("sortBy", "Username"));
			query.MembershipType = (SectionMembershipType)Enum.Parse(typeof(SectionMembershipType), this.GetStringValue("membershipType", "None"));
            list.QueryOverrides = query;

            // Each membership is built by BindDefaultContent. The child-control creator is empty,
            // so all markup comes from binding.
            list.ItemTemplate = new CommunityServer.Controls.ItemTemplate(new CommunityServer.Controls.ItemTemplate.DataBinder(BindDefaultContent), new CommunityServer.Controls.ItemTemplate.ChildControlCreator(CreateDefaultContentControls));
			
            // Without avatars, the list renders as a ul styled by cssClass, so the li items from
            // BindDefaultContent nest inside it. In avatar mode cssClass has no effect.
            if (!this.GetBoolValue("includeAvatar", true))
            {
                list.Tag = WrappedControlTag.Ul;
                list.CssClass = this.GetStringValue("cssClass", "CommonSidebarList");
            }

			control.Controls.Add(list);

			// The list is added before its DataSource is read. If that source is not a
			// List<SectionMembership> or is empty, every control in the container is cleared,
			// including any added before this call, so the fragment outputs nothing.
			if (list.DataSource as System.Collections.Generic.List<SectionMembership> == null
				|| (list.DataSource as System.Collections.Generic.List<SectionMembership>).Count == 0)
			{
				control.Controls.Clear();
				return;
			}

			// In avatar mode the items are floated divs; this clearing div ends the float so that
			// following content starts below them.
			if (this.GetBoolValue("includeAvatar", true))
				control.Controls.Add(new LiteralControl("<div style=\"clear:both;\"></div>"));
		}

		public override Valbeto.DynamicConfiguration.Components.PropertyGroup[] GetPropertyGroups()
		{
			PropertyGroup[] groups = new PropertyGroup[] {
				new PropertyGroup("displayOptions", ResourceManager.GetString("Options"), 1),
				new PropertyGroup("group2", ResourceManager.GetString("Style"), 2)
			};

			// These property ids are the keys that AddContentControls and the binding methods
			// read. Renaming one here means updating those reads too.
			groups[0].Properties.Add(new Property("fragmentTitle", ResourceManager.GetString("CF_Title"), PropertyType.String, 0, ResourceManager.GetString("CF_SectionMembership")));
			groups[0].Properties.Add(new Property("pageSize", ResourceManager.GetString("CF_PageSize"), PropertyType.Int, 1, "5"));
			groups[0].Properties.Add(new Property("includeAvatar", ResourceManager.GetString("CF_IncludeAvatar"), PropertyType.Bool, 2, "true"));

			Property p;
			// Each selectable id must match a SectionMembershipSortBy member name, because it is
			// parsed with Enum.Parse when the list is built.
			p = new Property("sortBy", ResourceManager.GetString("CF_SortBy"), PropertyType.String, 3, "Username");
			p.SelectableValues.Add(new PropertyValue("UserJoinedDate", ResourceManager.GetString("CF_UserJoinedDate"), 2));
			p.SelectableValues.Add(new PropertyValue("UserLastActiveDate", ResourceManager.GetString("CF_UserLastActiveDate"), 3));
			p.SelectableValues.Add(new PropertyValue("Username", ResourceManager.GetString("CF_Username"), 4));
			p.SelectableValues.Add(new PropertyValue("UserPosts", ResourceManager.GetString("CF_UserPosts"), 5));
			groups[0].Properties.Add(p);

			p = new Property("membershipType", ResourceManager.GetString("CF_MembershipType"), PropertyType.String, 4, "None");
			p.SelectableValues.Add(new PropertyValue("None", ResourceManager.GetString("CF_All"), 0));
			p.SelectableValues.Add(new PropertyValue("Owner", ResourceManager.GetString("CF_Owner"), 1));
			p.SelectableValues.Add(new PropertyValue("Manager", ResourceManager.GetString("CF_Manager"), 2));
			p.SelectableValues.Add(new PropertyValue("Member", ResourceManager.GetString("CF_Member"), 3));
			// Stores several member names in one value. Its label joins the localized owner,
			// manager and member names.
			p.SelectableValues.Add(new PropertyValue("Manager,Member,Owner", string.Format("{0}, {1}, and {2}", ResourceManager.GetString("CF_Owner"), ResourceManager.GetString("CF_Manager"), ResourceManager.GetString("CF_Member")), 4));
			groups[0].Properties.Add(p);

			p = new Property("sortOrder", ResourceManager.GetString("CF_SortOrder"), PropertyType.String, 5, "Descending");
			p.SelectableValues.Add(new PropertyValue("Descending", ResourceManager.GetString("SortOrderDropDownList_Desc"), 0));
			p.SelectableValues.Add(new PropertyValue("Ascending", ResourceManager.GetString("SortOrderDropDownList_Asc"), 1));
			groups[0].Properties.Add(p);

			// Applied only when includeAvatar is false.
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

        public override string FragmentName
        {
            // The configured title is used when one is stored; otherwise the localized default.
            get { return this.GetStringValue("fragmentTitle", ResourceManager.GetString("CF_SectionMembership")); }
        }

        public override string FragmentDescription
        {
            get { return ResourceManager.GetString("CF_SectionMembershipDesc"); }
        }

        protected void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
			if (this.GetBoolValue("includeAvatar", true))
			{
				control.Controls.Add(new LiteralControl("<div style=\"margin:8px 8px 0 0;padding:0;width:"));
				control.Controls.Add(new LiteralControl(this.GetIntValue("avatarWidth", 60).ToString()));
				control.Controls.Add(new LiteralControl("px;height:"));
				// The wrapper is twice the avatar height, leaving room under the avatar for the
				// name. With the default of 60, the wrapper is 60px wide and 120px tall, and
				// overflow:hidden clips longer names.
				control.Controls.Add(new LiteralControl((this.GetIntValue("avatarHeight", 60) * 2).ToString()));
				control.Controls.Add(new LiteralControl("px;text-align:center;overflow:hidden;float:left;font-size:80%;font-weight:bold;word-wrap:break-word;\">"));

				UserData user;
                user = new UserData();
                user.LinkTo = UserLinkTo.Profile;
				user.Tag = WrappedControlTag.Div;
				// The inner div matches the avatar size exactly and renders its content through
				// BindAvatarContent.
				user.Attributes["style"] = string.Format("width:{0}px;height:{1}px;margin-bottom:4px;overflow:hidden;", this.GetIntValue("avatarWidth", 60).ToString(), this.GetIntValue("avatarHeight", 60).ToString());
				user.ContentTemplate = new CommunityServer.Controls.SingleBoundItemTemplate(new CommunityServer.Controls.SingleBoundItemTemplate.DataBinder(BindAvatarContent), new CommunityServer.Controls.SingleBoundItemTemplate.ChildControlCreator(this.CreateAvatarContentControls));
				control.Controls.Add(user);
				
                user = new UserData();
                user.Property = "DisplayName";
                user.LinkTo = UserLinkTo.Profile;
                control.Controls.Add(user);

				control.Controls.Add(new LiteralControl("</div>"));
            }
			else
			{
                // Without avatars, each member is a single li, which matches the ul set on the
                // list.
                UserData user = new UserData();
				user.Tag = WrappedControlTag.Li;
				user.Property = "DisplayName";
				user.LinkTo = UserLinkTo.Profile;
				control.Controls.Add(user);
			}
        }

        protected void CreateDefaultContentControls(Control control)
        {
        }

		protected void BindAvatarContent(Control control, IDataItemContainer dataItemContainer)
		{
			// Sized from the same avatarWidth and avatarHeight settings as its containing div,
			// with no border.
			UserAvatar avatar = new UserAvatar();
			avatar.Width = this.GetIntValue("avatarWidth", 60);
			avatar.Height = this.GetIntValue("avatarHeight", 60);
			avatar.BorderWidth = 0;
			control.Controls.Add(avatar);
		}

        protected void CreateAvatarContentControls(Control control)
        {
        }
	}
}
