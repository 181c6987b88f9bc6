/*
 * Edits the default forum permissions per role through two repeaters bound to the same permission
 * list. On save, each repeater is limited to the names in _validPermissions or
 * _validAdminPermissions respectively. ArrayPermissions loads the entries for section -1 once per
 * request, fills in roles that lack an entry, strips extras and sorts them. Saving maps each role
 * to its entry and applies the ticked boxes from both repeaters. It then compares against a
 * freshly loaded list, updates only the entries that changed and reloads the page.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.ControlPanel.Components;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.Controls;

namespace CommunityServer.ControlPanel.Forums
{
    public class DefaultPermissionList : BaseForumPage
    {
        private ArrayList _arrayPermissions;
        /// <summary>
        /// These are the permission names read from the first repeater on save;
        /// _validAdminPermissions plays the same role for the second.
        /// </summary>
        private string[] _validPermissions = new[] { "View", "Read", "Post", "Reply", "Vote", "Video", "LocalAttachment", "RemoteAttachment" };
        private string[] _validAdminPermissions = new[] { "Edit", "Delete", "CreatePoll", "MarkAsAnswer", "Sticky", "Announcement", "EditOthers", "Moderate" };

        #region Protected
        protected CommunityServer.ControlPanel.Controls.ResourceLinkButton SaveButton;
        protected System.Web.UI.WebControls.Repeater PermissionList;
        protected System.Web.UI.WebControls.Repeater AdminPermissionList;

        protected override void OnInit(EventArgs e)
        {
            Load += new System.EventHandler(Page_Load);
            base.OnInit(e);

            SaveButton.Click += new EventHandler(SaveButton_Click);
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                PermissionList = (Repeater)CSControlUtility.Instance().FindControl(this, "PermissionList");
                AdminPermissionList = (Repeater)CSControlUtility.Instance().FindControl(this, "AdminPermissionList");

                if (PermissionList != null)
                {
                    PermissionList.DataSource = ArrayPermissions;
                    PermissionList.DataBind();
                }

                if (AdminPermissionList != null)
                {
                    AdminPermissionList.DataSource = ArrayPermissions;
                    AdminPermissionList.DataBind();
                }
            }
        }

        protected ArrayList ArrayPermissions
        {
            get
            {
                if (_arrayPermissions == null)
                {
                    _arrayPermissions = ForumPermissions.GetForumPermissions(-1);

                    // A count that differs from the number of roles is taken as a sign that some
                    // roles have no entry, so GetMissingPermissions supplies them.
                    if (_arrayPermissions.Count != Roles.GetRoleIDs().Length)
                        _arrayPermissions = PermissionsGridUtility.GetMissingPermissions(_arrayPermissions, ApplicationType.Forum);

                    _arrayPermissions = PermissionsGridUtility.StripExtraPermissions(_arrayPermissions);

                    _arrayPermissions.Sort(new PermissionsSorter());
                }

                return _arrayPermissions;
            }
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            //Build Hashtable of original Roles to Permissions
            Hashtable originalPermissions = new Hashtable();
            // Hashtable.Add throws if two entries share a RoleID, so the list must hold one entry
            // per role.
            foreach (PermissionBase permission in ArrayPermissions)
                originalPermissions.Add(permission.RoleID, permission);

            if (PermissionList != null)
                originalPermissions = PermissionsGridUtility.GetRepeaterPermissions(PermissionList.Items, _validPermissions, originalPermissions);

            if (AdminPermissionList != null)
                originalPermissions = PermissionsGridUtility.GetRepeaterPermissions(AdminPermissionList.Items, _validAdminPermissions, originalPermissions);

            // The table holds the same objects as the cached list. Clearing the cache makes the
            // next ArrayPermissions call reload the stored values for the comparison.
            _arrayPermissions = null;

            ArrayList saveList = PermissionsGridUtility.GetChangedPermissions(ArrayPermissions, originalPermissions);

            foreach (PermissionBase permission in saveList)
            {
                permission.ApplicationType = ApplicationType.Forum;
                Permissions.UpdatePermission(permission);
            }

            // Redirecting to the same URL reloads the page as a fresh request, so the repeaters
            // rebind from the saved data.
            Response.Redirect(Request.RawUrl);
        }
        #endregion
    }
}
