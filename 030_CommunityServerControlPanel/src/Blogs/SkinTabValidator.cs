/*
 * Menu-item check that shows its tab only when the blog configuration enables themes or theme
 * configuration.
 */
namespace CommunityServer.ControlPanel.Blogs
{
    using CommunityServer.Blogs.Components;
    using CommunityServer.ControlPanel.Controls;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class SkinTabValidator : IMenuItem
    {
        public bool IsValid(HttpContext context)
        {
            return (WeblogConfiguration.Instance().EnableThemes || WeblogConfiguration.Instance().EnableThemeConfiguration);
        }
    }
}
