/*
 * Serves as the media gallery landing page and adds no behaviour beyond BaseMediaGalleryPage; its
 * Load handler is hooked but empty.
 */
using System;
using CommunityServer.Components;
using CommunityServer.ControlPanel.UI;


namespace CommunityServer.ControlPanel.MediaGalleries
{
    public class _default : BaseMediaGalleryPage
    {
        private void Page_Load(object sender, EventArgs e)
        {
        }

        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            Load += new EventHandler(Page_Load);
        }
    }

}
