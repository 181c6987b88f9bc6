/*
 * Sidebar content fragment for weblog applications that builds a list of group links: syndication,
 * OPML, bloggers and, optionally, a list of groups. Each link is toggled by a bool property
 * declared in GetPropertyGroups and read back by the same key in AddContentControls. When a
 * current group is found, GroupData controls render the links for it. Otherwise literal list items
 * use BlogUrls' group-wide URLs. Everything added is finally wrapped in one ul element.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using GroupQuery = CommunityServer.Controls.GroupQuery;
using Valbeto.DynamicConfiguration.Components;


namespace CommunityServer.Blogs.Controls
{
	public class GroupDataContentFragment : ConfigurableContentFragmentBase
	{
		#region IContentFragment Members
		public override ApplicationType[] GetApplicationTypes()
		{
			return new ApplicationType[] { ApplicationType.Weblog };
		}

		public override void AddContentControls(Control control)
		{

			// May be null; that decides, for each link below, between a GroupData control and a
			// literal list item.
			Group currentGroup = WeblogControlUtility.Instance().GetCurrentGroup(control);

			// Syndication Link
			if (GetBoolValue("blog_aggregate_Syndication_default", true))
			{
				if (currentGroup != null)
				{
					// GroupData with LinkTo GroupRss renders the feed link for the current group;
					// only the RSS link takes the rssCssClass setting.
					GroupData gd = new GroupData();
					gd.LinkTo = GroupLinkTo.GroupRss;
					gd.ResourceName = "Syndication";
					gd.CssClass = GetStringValue("rssCssClass", "CommonSidebarRssListItem");
					gd.Tag = WrappedControlTag.Span;
					control.Controls.Add(gd);
				}
				else
				{
					// Arguments fill {0} with the URL, {1} with the localized text and {2} with
					// the CSS class.
					string rssLink = string.Format("<li class={2}><a href={0}>{1}</a></li>",
					                               CommunityServer.Blogs.Components.BlogUrls.Instance().GroupRss(),
					                               ResourceManager.GetString("Syndication"),
					                               GetStringValue("rssCssClass", "CommonSidebarRssListItem"));
					control.Controls.Add(new LiteralControl(rssLink));
				}
			}


			// Opml Link
			if (GetBoolValue("blog_aggregate_Opml_default", true))
			{
				if (currentGroup != null)
				{
					GroupData gd = new GroupData();
					gd.LinkTo = GroupLinkTo.GroupOpml;
					gd.ResourceName = "Opml";
					gd.Tag = WrappedControlTag.Span;
					control.Controls.Add(gd);
				}
				else
				{
					string opmlLink = string.Format("<li><a href={0}>{1}</a></li>",
					                                CommunityServer.Blogs.Components.BlogUrls.Instance().GroupOpml(),
					                                ResourceManager.GetString("Opml"));
					control.Controls.Add(new LiteralControl(opmlLink));
				}
			}

			if (GetBoolValue("blog_aggregate_Bloggers_default", true))
			{
				if (currentGroup != null)
				{
					GroupData gd = new GroupData();
					gd.LinkTo = GroupLinkTo.GroupBloggers;
					gd.ResourceName = "Bloggers";
					gd.Tag = WrappedControlTag.Span;
					control.Controls.Add(gd);
				}
				else
				{
					string bloggersLink = string.Format("<li><a href={0}>{1}</a></li>",
					                                    CommunityServer.Blogs.Components.BlogUrls.Instance().
					                                    	GroupBloggers(),
					                                    ResourceManager.GetString("Bloggers"));
					control.Controls.Add(new LiteralControl(bloggersLink));
				}
			}




			// Groups Home Link
			if (GetBoolValue("groupHome", false))
			{
				// GroupQuery with GroupID -1 overrides the list's query. Each item is rendered
				// through BindDefaultContent, and the list is added only when its DataSource
				// yields a non-empty List<Group>.
				GroupList groupList = new GroupList();
				GroupQuery gq = new GroupQuery();
				gq.GroupID = -1;
				groupList.QueryOverrides = gq;
                groupList.ItemTemplate = new ItemTemplate(BindDefaultContent, CreateDefaultContentControls);

				List<Group> grpList = groupList.DataSource as List<Group>;

				if (grpList != null && grpList.Count > 0)
				{
					control.Controls.Add(groupList);
				}
			}

			// Count includes any controls the container already held. When nothing was added, no
			// empty list tags are written. AddAt(0) puts the opening tag before every earlier
			// control, so the closing tag added last encloses them all.
			if (control.Controls.Count > 0)
			{
				// Insert unsorted openning list tag, and final closing tag
				control.Controls.AddAt(0, new LiteralControl(string.Format("<ul class='{0}'>", GetStringValue("listCssClass", "CommonSidebarList"))));
				control.Controls.Add(new LiteralControl("</ul>"));
			}
		}

        /// <summary>
        /// An empty fragmentTitleLink, including the "Nothing" option's stored value, gives no
        /// title URL. Otherwise the stored key, such as "webloghome", is formatted as a site URL
        /// with -1 as its argument.
        /// </summary>
        public override string GetFragmentMoreUrl(Control control)
        {
            string fragmentTitleUrl = GetStringValue("fragmentTitleLink", "");

            if (String.IsNullOrEmpty(fragmentTitleUrl))
                return String.Empty;

            return SiteUrls.Instance().UrlData.FormatUrl(fragmentTitleUrl, new object[] { -1 });
        }

		/// <summary>
		/// Falls back to the localized default title when no fragmentTitle value is set.
		/// </summary>
		public override string FragmentName
		{
			get
			{
				return GetStringValue("fragmentTitle", ResourceManager.GetString("CF_BlogGroupData"));
			}
		}

		public override string FragmentDescription
		{
			get
			{
				return ResourceManager.GetString("CF_BlogGroupData_Description");
			}
		}

		/// <summary>
		/// Two groups, Options and Style, each with its own ordered properties. The bool defaults
		/// "true"/"true"/"true"/"false" match the fallbacks passed to GetBoolValue in
		/// AddContentControls.
		/// </summary>
		public override PropertyGroup[] GetPropertyGroups()
		{
			PropertyGroup[] groups = new PropertyGroup[2];

			groups[0] = new PropertyGroup("group1", ResourceManager.GetString("Options"), 1);
			groups[1] = new PropertyGroup("group2", ResourceManager.GetString("Style"), 2);

			Property property = new Property("fragmentTitle", ResourceManager.GetString("CF_Title"), PropertyType.String, 1, ResourceManager.GetString("CF_BlogGroupData"));
			groups[0].Properties.Add(property);

			property = new Property("fragmentTitleLink", ResourceManager.GetString("CF_LinkTitleTo"), PropertyType.String, 2,
                                    "");
			property.SelectableValues.Add(new PropertyValue("", ResourceManager.GetString("CF_Nothing"), (int)TitleLinkTo.Nothing));
            property.SelectableValues.Add(new PropertyValue("webloghome", ResourceManager.GetString("CF_Weblog_Home"), (int)TitleLinkTo.WeblogHome));
			groups[0].Properties.Add(property);

            // Subgroup holding the four link toggles so they show together under the Options
            // group.
            PropertySubGroup linkSubGroup = new PropertySubGroup("subgroup2", ResourceManager.GetString("CF_LinksToInclude"), 3);
            groups[0].PropertySubGroups.Add(linkSubGroup);

			property = new Property("blog_aggregate_Syndication_default", ResourceManager.GetString("Syndication"), PropertyType.Bool, 3,
			                        "true");
            linkSubGroup.Properties.Add(property);

			property = new Property("blog_aggregate_Opml_default", ResourceManager.GetString("Opml"), PropertyType.Bool, 4,
			                        "true");
            linkSubGroup.Properties.Add(property);

			property = new Property("blog_aggregate_Bloggers_default", ResourceManager.GetString("Bloggers"), PropertyType.Bool, 5,
			                        "true");
            linkSubGroup.Properties.Add(property);

			property = new Property("groupHome", ResourceManager.GetString("CF_BlogGroupsHome"), PropertyType.Bool, 6,
			                        "false");
            linkSubGroup.Properties.Add(property);

			property = new Property("listCssClass", ResourceManager.GetString("CF_ListCSS"), PropertyType.String, 1,
			                        "CommonSidebarList");
			property.DescriptionText = ResourceManager.GetString("CF_ListCSS_Description");
			groups[1].Properties.Add(property);

			property = new Property("rssCssClass", ResourceManager.GetString("CF_RssLinkCss"), PropertyType.String, 2,
			                        "CommonSidebarRssListItem");
			property.DescriptionText = ResourceManager.GetString("CF_RssLinkCss_Description");
			groups[1].Properties.Add(property);

			return groups;
		}

        /// <summary>
        /// For each group in the groups list, adds a GroupData that links to that group's home page
        /// and shows its Name.
        /// </summary>
        protected void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            GroupData gd = new GroupData();
            gd.LinkTo = GroupLinkTo.GroupHome;
            gd.Property = "Name";
            gd.Tag = WrappedControlTag.Span;
            control.Controls.Add(gd);
        }
        protected void CreateDefaultContentControls(Control control)
        {
        }

		#endregion
	}
}
