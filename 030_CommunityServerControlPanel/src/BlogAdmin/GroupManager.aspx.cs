/*
 * Hosts a group tree on a blog admin page. During load it hands the tree the client IDs of the
 * add-group, add-section and delete links, and picks an iframe scrolling value from the requesting
 * browser's type. OnInit wires the Load handler through InitializeComponent before running the
 * base.
 */
using System;
using ComponentArt.Web.UI;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;
using ResourceControl = CommunityServer.ControlPanel.Controls.ResourceControl;

namespace CommunityServer.ControlPanel.BlogAdmin
{
    public class GroupManager : BaseBlogAdminPage
    {
        /// <summary>
        /// Set on every load to "auto" or "yes". It is public so it can be read when the page
        /// renders.
        /// </summary>
        public string IFrameScrolling;

        protected Content DescriptionRegion;
        protected Content TaskRegion;
        protected Container Mpcontainer1;
        protected ResourceControl SectionDescription;
        protected Style Style1, Style2, Style3;
        protected Script Script1, Script2;
        protected Head Head1;
        protected StatusMessage Status;
        protected System.Web.UI.WebControls.LinkButton Save;
        protected Content bcr;
        protected Splitter Splitter1;
        protected Hyperlink AddGroupButton;
        protected Hyperlink AddSectionButton;
        protected Hyperlink DeleteButton;
        protected ResourceControl Section_Sub_Description;

        protected GroupTreeViewControl GroupTree;

        private void Page_Load(object sender, EventArgs e)
        {
            // ClientID is the id attribute as rendered, which can differ from the server ID inside
            // naming containers, so the tree gets the rendered form.
            GroupTree.AddGroupButtonClientID = AddGroupButton.ClientID;
            GroupTree.AddSectionButtonClientID = AddSectionButton.ClientID;
            GroupTree.DeleteButtonClientID = DeleteButton.ClientID;
            System.Web.HttpBrowserCapabilities browserCapabilities = Request.Browser;
            // Only a browser type that starts with "IE" (index 0, e.g. "IE7") gets "auto". A type
            // with IE later in it, or not at all, gets "yes".
            IFrameScrolling = browserCapabilities.Type.IndexOf("IE") == 0 ? "auto" : "yes";
        }

        #region Web Form Designer generated code

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Load += new EventHandler(Page_Load);
        }

        #endregion
    }
}
