/*
 * Base for blog admin controls; BlogAdminPage returns the hosting PanelPage cast with as, so it is
 * null on any other page type.
 */
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.UI
{
    public class BaseBlogAdminControl : BaseControl
    {
        public BaseBlogAdminControl()
        {
        }


        protected BaseBlogAdminPage BlogAdminPage
        {
            get
            {
                return this.PanelPage as BaseBlogAdminPage;
            }
        }

    }
}
