/*
 * Hosts the control panel page for switching between photo galleries. Its own work happens in
 * Authorize: it loads the galleries, keeps those the current user may access with
 * ModerateThread_Access and, when none remain, hides the switch control and shows a no-sections
 * message. Page_Load is empty, and the Load handler is wired in InitializeComponent before
 * base.OnInit.
 */
using System;
using CommunityServer.ControlPanel.UI;
using ComponentArt.Web.UI;
using CommunityServer.Galleries;
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;
using System.Data;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServer.ControlPanel.Photos
{
    public class GallerySwitchPage : CommunityServer.ControlPanel.UI.BaseGalleryPage
    {
        protected CommunityServer.ControlPanel.Controls.Content DescriptionRegion;
        protected CommunityServer.ControlPanel.Controls.Content TaskRegion;
        protected CommunityServer.ControlPanel.Controls.PanelTabControl PanelTabControl1;
        protected CommunityServer.ControlPanel.Controls.Container MPContainer;
        // Data Grid Controls
        protected System.Web.UI.WebControls.DropDownList PageSize;
        protected CommunityServer.ControlPanel.Controls.ResourceControl SectionDescription;
        protected CommunityServer.ControlPanel.Controls.ResourceControl Section_Sub_Description;
        protected CommunityServer.ControlPanel.Controls.ControlPanelSelectedNavigation SelectedNavigation1;
        protected CommunityServer.ControlPanel.Controls.Content PanelDescription;
        protected CommunityServer.ControlPanel.Controls.ResourceControl PanelDescriptionResource;
        protected CommunityServer.ControlPanel.Controls.ResourceControl Resourcecontrol1;
        protected CommunityServer.ControlPanel.Controls.Hyperlink HyperLink1;
        protected CommunityServer.ControlPanel.Controls.Content TopLeft;
        protected CommunityServer.ControlPanel.Controls.ControlPanelNavigationSidebar Controlpanelnavigationsidebar1;
        protected CommunityServer.ControlPanel.Controls.Content PanelNavigation;
        protected Grid Grid1;
        protected CommunityServer.ControlPanel.Controls.StatusMessage Status;
        protected SwitchControl SectionList1;

        void Page_Load(object sender, System.EventArgs e)
        {
        }

        // Authorization ---------------------------------------------------------------------------
        protected override void Authorize()
        {
            // The user is taken from the request's CSContext rather than from the page.
            CSContext context = CSContext.Current;

            // get the section(s) this user is allowed to access on the control panel
            List<Section> sections = CommunityServer.Galleries.Galleries.GetGalleries(true, false);
            // Access is checked against ModerateThread_Access, so a gallery the user cannot
            // moderate is dropped even if they can view it.
            sections = Sections.FilterByAccessControl(sections, Permission.ModerateThread_Access, context.User);

            // if there are no sections to show, display a "no sections exist" message
            if ((sections == null) || (sections.Count == 0))
            {
                // Success false shows the status as a failure. SectionList1 is hidden so that an
                // empty switch list is not rendered next to the message.
                Status.Success = false;
                Status.Text = ResourceManager.GetString("CP_Photos_NoSectionsExist");
                Status.Visible = true;
                SectionList1.Visible = false;
            }
        }

        #region OnInit
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
