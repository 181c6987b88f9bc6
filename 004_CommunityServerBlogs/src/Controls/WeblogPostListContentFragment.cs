/*
 * Provides a configurable content fragment that lists a weblog's recent posts. AddContentControls
 * adds a WeblogPostList whose query and CSS settings come from the fragment's stored values, and
 * GetPropertyGroups declares the same keys (pageSize, containerCss, containerId, listCss,
 * fragmentTitle) as editable properties, so each key and default must match between the two
 * methods.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Valbeto.DynamicConfiguration;
using Valbeto.DynamicConfiguration.Components;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer;

namespace CommunityServer.Blogs.Controls
{
    /// <summary>
    /// Represents a list of recent posts as a content fragment
    /// </summary>
    public class WeblogPostListContentFragment : ConfigurableContentFragmentBase
    {
        #region DynamicConfiguration Implementation


        /// <summary>
        /// The fragment is offered only for weblog applications.
        /// </summary>
        public override ApplicationType[] GetApplicationTypes()
        {
            return new ApplicationType[] { ApplicationType.Weblog };
        }

        public override void AddContentControls(Control control)
        {
            WeblogPostList postList = new WeblogPostList();

            WeblogPostQuery query = new WeblogPostQuery();
            // Only the first page is requested, so pageSize is the number of posts shown, 5 when
            // unset; categories are not loaded for the list.
            query.PageSize = this.GetIntValue("pageSize", 5);
            query.PageIndex = 0;
            query.IncludeCategories = false;

            postList.QueryOverrides = query;

            // Style defaults match the property defaults below: the recentposts container class,
            // the RecentPostsSideBar container ID and no list class.
            postList.CssClass = this.GetStringValue("containerCss", "recentposts");
            postList.ContainerId = this.GetStringValue("containerId", "RecentPostsSideBar");
            postList.ListCssClass = this.GetStringValue("listCss", "");


            control.Controls.Add(postList);
        }

        /// <summary>
        /// Gets the property groups used for user configuration.
        /// </summary>
        /// <returns>An array of <see cref="PropertyGroup"/>.</returns>
        public override PropertyGroup[] GetPropertyGroups()
        {
            // Two groups, Options and Style, labelled from resources.
            PropertyGroup[] groups = { 
                new PropertyGroup("group1", ResourceManager.GetString( "Options" ), 1  ),
                new PropertyGroup("group2", ResourceManager.GetString( "Style" ), 1  )
            };

            // Options
            groups[0].Properties.Add(
                new Property("fragmentTitle"
                    , ResourceManager.GetString("CF_Title"), PropertyType.String, 0, ResourceManager.GetString("CF_BlogPosts"))
                );

            // Declared as Integer with default text "5", matching the GetIntValue fallback used
            // when the list is built.
            groups[0].Properties.Add(
                new Property("pageSize"
                    , ResourceManager.GetString("CF_PageSize"), PropertyType.Integer, 2, "5")
                );

            // Style
            Property cssContainerProperty = new Property("containerCss"
                    , ResourceManager.GetString("CF_ContainerCss"), PropertyType.String, 3, "recentposts");
            // Each style property also gets a description text from resources.
            cssContainerProperty.DescriptionText = ResourceManager.GetString("CF_ContainerCss_Description");
            groups[1].Properties.Add(cssContainerProperty);

            Property idContainerProperty = new Property("containerId"
                    , ResourceManager.GetString("CF_ContainerId"), PropertyType.String, 4, "RecentPostsSideBar");
            idContainerProperty.DescriptionText = ResourceManager.GetString("CF_ContainerId_Description");
            groups[1].Properties.Add(idContainerProperty);

            Property cssListProperty = new Property("listCss"
                    , ResourceManager.GetString("CF_ListCSS"), PropertyType.String, 5, "");
            cssListProperty.DescriptionText = ResourceManager.GetString("CF_ListCSS_Description");
            groups[1].Properties.Add(cssListProperty);

            return groups;
        }


        /// <summary>
        /// Gets the user configurable name of the fragment.
        /// </summary>
        /// <value></value>
        public override string FragmentName
        {
            // The title falls back to the same CF_BlogPosts resource used as the fragmentTitle
            // default, so an unconfigured fragment and a new property show the same name.
            get { return this.GetStringValue("fragmentTitle", ResourceManager.GetString("CF_BlogPosts")); }
        }

        /// <summary>
        /// Gets the user configurable description of the fragment. If specified, this is displayed
        /// in the user interface in combination with <see cref="FragmentName"/>
        /// </summary>
        /// <value></value>
        public override string FragmentDescription
        {
            // The description comes from resources only and is not user configurable.
            get { return ResourceManager.GetString("CF_BlogPostsDesc"); }
        }

        #endregion
    }
}
