/*
 * Edits a file-gallery folder: its details, its options and its per-role permissions. Page_Load
 * passes SectionID to the detail and option child controls and, on first load, binds the
 * permission repeater to ArrayPermissions. Save first checks page validity, then merges the
 * repeater edits into the stored permissions. It then saves details and options, refreshes the
 * folder list, and writes only the permissions that changed, using the folder's final SectionID.
 */
using System;
using System.Collections;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Files.Components;

namespace CommunityServer.ControlPanel.FileAdmin
{
    public class FolderEditControl : BaseFilesAdminControl
    {
        protected FolderEditControlDetails SectionDetails1;
        protected FolderOptionsControl FolderOptions1;
        protected Repeater PermissionList;

        /// <summary>
        /// Stays -1 unless the host sets it. After Save it holds the id that comes back from the
        /// options control.
        /// </summary>
        public int SectionID = -1;

        private ArrayList _arrayPermissions;

        CSContext context;

        private void Page_Load(object sender, EventArgs e)
        {
            context = CSContext.Current;
            // Both child controls get the same id so that detail and option edits target one
            // folder.
            FolderOptions1.SectionID = SectionDetails1.SectionID = SectionID;

            if (!IsPostBack)
            {
                // The field is replaced by a lookup by ID. If no match is found it becomes null,
                // the permissions are not bound, and Save skips the repeater merge.
                PermissionList = (Repeater)CSControlUtility.Instance().FindControl(this, "PermissionList");

                if (PermissionList != null)
                {
                    PermissionList.DataSource = ArrayPermissions;
                    PermissionList.DataBind();
                }
            }
        }


        protected ArrayList ArrayPermissions
        {
            get
            {
                // Loaded at most once until the cache is cleared, and kept in _arrayPermissions.
                // Save clears it to force a reload.
                if (_arrayPermissions == null)
                {
                    _arrayPermissions = FileGalleryPermissions.GetFolderPermissions(SectionID);

                    // When the number of entries differs from the number of roles, the list is
                    // passed through GetMissingPermissions for the FileGallery application.
                    if (_arrayPermissions.Count != Roles.GetRoleIDs().Length)
                        _arrayPermissions = PermissionsGridUtility.GetMissingPermissions(_arrayPermissions, ApplicationType.FileGallery);

                    _arrayPermissions.Sort(new PermissionsSorter());
                }

                return _arrayPermissions;
            }
        }

        /// <summary>
        /// Initializes the events.
        /// </summary>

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
            this.Load += new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// The permission names read from each repeater row when the edits are merged.
        /// </summary>
        string[] _validPermissions = new string[] { 
			"View", 
			"Read", 
			"Delete", 
			"Edit", 
			"Reply",
			"Post",
			"LocalAttachment",
			"RemoteAttachment" };

        public Folder Save()
        {
            if (!Page.IsValid)
                return null;


            Hashtable repeaterPermissions = new Hashtable();

            // Keyed by RoleID. Hashtable.Add throws if two entries share a role id.
            foreach (PermissionBase ppb in ArrayPermissions)
                repeaterPermissions.Add(ppb.RoleID, ppb);

            // Now we'd like to update the hashtable
            // with anything they HAVE set.
            if (PermissionList != null)
                repeaterPermissions =
                    PermissionsGridUtility.GetRepeaterPermissions(PermissionList.Items, _validPermissions, repeaterPermissions);

            // Clearing the cache makes the next ArrayPermissions read load again from the store.
            // The changes are then compared against that fresh list.
            _arrayPermissions = null;

            // did their permissions change?
            ArrayList arrayChangedPermissions = PermissionsGridUtility.GetChangedPermissions(ArrayPermissions, repeaterPermissions);

            Folder folder = SectionDetails1.Save();

            // Details are saved first so their SectionID reaches the options control. The id the
            // options return then becomes SectionID for the permission loop.
            FolderOptions1.SectionID = SectionDetails1.SectionID;
            FolderOptions1.Save();
            SectionID = FolderOptions1.SectionID;

            Folders.GetFolders(true,true);

            foreach (PermissionBase pb in arrayChangedPermissions)
            {
                // Each changed permission is stamped with the FileGallery type and the final
                // folder id before it is updated.
                pb.ApplicationType = ApplicationType.FileGallery;
                pb.SectionID = SectionID;
                Permissions.UpdatePermission(pb);
            }

            return folder;
        }
    }

}
