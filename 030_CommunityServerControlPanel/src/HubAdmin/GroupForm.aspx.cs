/*
 * Hosts the hub group editor inside a modal. The GroupID query value selects the group, and -1,
 * also the default when the value is missing, means a new group. The page title reflects whether
 * the group is new or being edited. Saving closes the modal only when validation passes and the
 * editor reports success.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;
using ResourceLinkButton = CommunityServer.ControlPanel.Controls.ResourceLinkButton;
using Modal = CommunityServer.ControlPanel.Controls.Modal;

namespace CommunityServer.ControlPanel.HubAdmin
{
    public class GroupForm : BaseHubAdminPage
    {
        protected ResourceLinkButton SaveButton;
        protected GroupEditControl GroupEditControl1;

        private bool IsNew
        {
            get { return GroupEditControl1.GroupID == -1; }
        }

        protected override void OnInit(EventArgs e)
        {
            this.Load += Page_Load;
            base.OnInit(e);
            SaveButton.Click += SaveButton_Click;
        }

        private void Page_Load(object sender, EventArgs e)
        {
            var context = CSContext.Current;

            // Set on every request, postbacks included, so the editor knows its group before the
            // save handler runs.
            this.GroupEditControl1.GroupID = context.GetIntFromQueryString("GroupID", -1);
            this.GroupEditControl1.ApplicationType = ApplicationType.Hub;

            if (this.IsNew)
                Head.AddTitle(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_GroupEditor_NewGroup"), Context);
            else
                Head.AddTitle(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_GroupEditor_EditGroup"), Context);
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            // If the save fails, the modal stays open.
            if (this.Page.IsValid && this.GroupEditControl1.Save())
                Modal.ClosePage(this.Page);
        }
    }
}
