/*
 * Base controls that reach their hosting page through PanelPage, cast with as to the membership or
 * blog page type. On a host of another type the cast gives null, so CurrentWeblog and
 * BlogPostType, which read BlogPage directly, need a BaseBlogPage host.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.ControlPanel.UI
{
    public class BaseMembershipControl : BaseControl
    {
        public BaseMembershipControl() { }

        protected BaseMembershipPage MembershipPage
        {
            get { return this.PanelPage as BaseMembershipPage; }
        }
    }

    public class BaseBlogControl : BaseControl
    {
        public BaseBlogControl() { }

        protected BaseBlogPage BlogPage
        {
            get { return this.PanelPage as BaseBlogPage; }
        }

        protected CommunityServer.Blogs.Components.Weblog CurrentWeblog
        {
            get 
            {
                return BlogPage.CurrentWeblog;
            }            
        }

        public virtual CommunityServer.Blogs.Components.BlogPostType BlogPostType
        {
            get
            {
                return BlogPage.FetchBlogPostType;
            }
        }
    }
}
