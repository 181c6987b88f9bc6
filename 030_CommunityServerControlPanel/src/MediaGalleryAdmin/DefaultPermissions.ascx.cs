/*
 * Media gallery default-permission page. It loads the permissions for section -1, pads roles that
 * have none, strips extra entries, sorts them and binds them to a repeater. On save it merges the
 * posted repeater values into a table keyed by role, reloads the stored set, and writes only
 * changed entries back as MediaGallery permissions before redirecting to the same URL.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using CommunityServer.MediaGalleries.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using ResourceButton = CommunityServer.ControlPanel.Controls.ResourceButton;

namespace CommunityServer.ControlPanel.MediaGalleryAdmin
{
	public class DefaultPermissions : BaseMediaGalleryAdminPage
	{
		private ArrayList _arrayPermissions = null;
		/// <summary>
		/// Permission names read from each repeater row by GetRepeaterPermissions.
		/// </summary>
		private string[] _validPermissions = new string[] { "View", "Read", "Delete", "Edit", "Reply", "Post", "LocalAttachment", "RemoteAttachment" };

		// control declarations
		protected ResourceButton SaveButton;
		protected Repeater PermissionList;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if( !this.IsPostBack )
			{
				PermissionList = (Repeater) CSControlUtility.Instance().FindControl(this, "PermissionList");
				if (PermissionList != null)
				{
					PermissionList.DataSource = ArrayPermissions;
					PermissionList.DataBind();
				}
			}
		}

		// load and cache permissions
		protected ArrayList ArrayPermissions
		{
			get
			{
				// Built once per page instance; Save_Click clears it to force a reload.
				if (_arrayPermissions == null)
				{
					_arrayPermissions = MediaGalleryPermissions.GetMediaGalleryPermissions(-1);

					// pad out permissions with new roles, if any
					if (_arrayPermissions.Count != CommunityServer.Components.Roles.GetRoleIDs().Length)
						_arrayPermissions = PermissionsGridUtility.GetMissingPermissions(_arrayPermissions, ApplicationType.MediaGallery);

					_arrayPermissions = PermissionsGridUtility.StripExtraPermissions(_arrayPermissions);

					_arrayPermissions.Sort(new PermissionsSorter());
				}

				return _arrayPermissions;
			}
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();

			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
			SaveButton.Click += new EventHandler(Save_Click);
		}

		private void Save_Click(object sender, EventArgs e)
		{
			// build key/value list from grid
			Hashtable permissionTable = new Hashtable();

			foreach (PermissionBase perm in ArrayPermissions)
			{
				// Hashtable.Add throws if two entries share a RoleID.
				permissionTable.Add(perm.RoleID, perm);
			}

			if (PermissionList != null)
			{
				// After this merge the cache is cleared, so ArrayPermissions reloads the stored
				// permissions and GetChangedPermissions compares them with the posted table.
				permissionTable = PermissionsGridUtility.GetRepeaterPermissions(PermissionList.Items, _validPermissions, permissionTable);
			}

			// clear out cached permissions
			_arrayPermissions = null;

			// get permissions that have changed
			ArrayList arrChanged = PermissionsGridUtility.GetChangedPermissions(ArrayPermissions, permissionTable);

			// post changes to the database
			foreach (PermissionBase permissions in arrChanged)
			{
				// Each changed entry is tagged MediaGallery before it is saved.
				permissions.ApplicationType = ApplicationType.MediaGallery;
				Permissions.UpdatePermission(permissions);
			}

			// Redirecting to the same URL reloads the page with the saved values and drops the
			// postback.
			Response.Redirect(Request.RawUrl);
		}
	}
}
