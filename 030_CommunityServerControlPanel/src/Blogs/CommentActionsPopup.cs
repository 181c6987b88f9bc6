/*
 * Builds the "Actions" popup menu for a single blog comment in the control panel, with View, Edit,
 * Publish, Unpublish and Delete entries. The hosting page fills the URL fields and PostID before
 * prerender. OnPreRender hands PostID to the client as the menu's only parameter, and
 * ClientMenuItemFormats turns the URLs into menu entries in that order.
 */
namespace CommunityServer.ControlPanel.Blogs
{
    using CommunityServer.ControlPanel.Components;
    using System;

    public class CommentActionsPopup : CommunityServer.ControlPanel.Controls.ClientPopulatedPopupMenu
    {
        /// <summary>
        /// Inserted as-is between single quotes in the Delete item's client script, and used only
        /// there.
        /// </summary>
        public string DeleteUrl;
        public string ApproveUrl;
        public string ViewUrl;
        public string ModerateUrl;
        public int PostID;

        protected override void OnInit(EventArgs e)
        {
            this.Text = "Actions";
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // PostID is sent as a one-element parameter array for the client-side display
            // functions and commands, so it must be set before prerender.
            this.Parameters = new string[] { this.PostID.ToString() };
            base.OnPreRender(e);
        }

        protected override System.Collections.ArrayList ClientMenuItemFormats
        {
            get
            {
                System.Collections.ArrayList list = new System.Collections.ArrayList();
                CommunityServer.Controls.ClientMenuItemFormat item = null;
                item = new CommunityServer.Controls.ClientMenuItemFormat();
                item.NavigateUrl = this.ViewUrl;
                item.Text = "View";
                // This display function ignores parms and returns true, so every item in the list
                // is always shown.
                item.ClientSideDisplayFunction = "new Function('parms', 'return true;')";
                list.Add(item);
                item = new CommunityServer.Controls.ClientMenuItemFormat();
                item.Text = "Edit";
                item.ClientSideDisplayFunction = "new Function('parms', 'return true;')";
                // Edit has no NavigateUrl; its click runs the handler string that ModalHelper
                // builds for commenteditor.aspx, naming refreshCallback as the callback.
                item.ClientSideCommand = CommunityServer.Controls.ModalHelper.BuildHandler(this.Page, "commenteditor.aspx?cid={0}", 0x271, 0x1db, "refreshCallback");
                list.Add(item);
                item = new CommunityServer.Controls.ClientMenuItemFormat();
                item.NavigateUrl = this.ApproveUrl;
                item.Text = "Publish";
                item.ClientSideDisplayFunction = "new Function('parms', 'return true;')";
                list.Add(item);
                item = new CommunityServer.Controls.ClientMenuItemFormat();
                item.NavigateUrl = this.ModerateUrl;
                item.Text = "Unpublish";
                item.ClientSideDisplayFunction = "new Function('parms', 'return true;')";
                list.Add(item);
                item = new CommunityServer.Controls.ClientMenuItemFormat();
                item.Text = "Delete";
                item.ClientSideDisplayFunction = "new Function('parms', 'return true;')";
                // Delete navigates to DeleteUrl only if the user accepts the confirm box showing
                // the localized warning.
                item.ClientSideCommand = "if(confirm('" + ResourceManager.GetString("CP_Blog_Comments_Delete_Warning") + "'  )){window.location = '" + this.DeleteUrl + "';}";
                list.Add(item);
                return list;
            }
        }
    }
}
