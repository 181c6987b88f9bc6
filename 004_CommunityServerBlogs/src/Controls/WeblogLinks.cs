/*
 * Declares a themed weblog control that attaches no child controls and adds nothing to its skin.
 */
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using System.Web.UI.WebControls;

namespace CommunityServer.Blogs.Controls
{
    public class WeblogLinks :  WeblogThemedControl
    {
        public WeblogLinks()
        {
        }

        protected override void AttachChildControls()
        {
        }
    }
}
