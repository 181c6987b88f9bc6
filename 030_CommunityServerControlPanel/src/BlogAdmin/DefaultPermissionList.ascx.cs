/*
 * Shows and saves the default blog permission grid, the rows stored under section ID -1 and not
 * under any single blog. Page_Load binds the repeater to ArrayPermissions on the first request
 * only. Save_Click reads the posted checkboxes into a table keyed by role ID, reloads the stored
 * list, and writes back only the entries that changed. It then redirects to the same URL so the
 * grid rebinds from saved data.
 */
using System;
using System.Collections;
using System.Web;
using CommunityServer.ControlPanel.UI;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.Controls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using ResourceButton = CommunityServer.ControlPanel.Controls.ResourceButton;

namespace CommunityServer.ControlPanel.BlogAdmin {

	public class DefaultPermissionList : BaseBlogAdminPage {
		ArrayList _arrayPermissions = null;

		protected ResourceButton SaveButton;
		protected System.Web.UI.WebControls.Repeater PermissionList;

		private void Page_Load(object sender, System.EventArgs e) {

			if (!IsPostBack) {

				PermissionList = (System.Web.UI.WebControls.Repeater)CSControlUtility.Instance().FindControl(this, "PermissionList");

				if (PermissionList != null)	{

					PermissionList.DataSource = ArrayPermissions;
					PermissionList.DataBind();

				}
			}
		}

		/// <summary>
		/// Built once and cached in _arrayPermissions. It loads the section -1 permissions and,
		/// when their count differs from the number of roles, adds the missing roles. It then
		/// strips extra entries and sorts the list.
		/// </summary>
		protected ArrayList ArrayPermissions {
			get {
				if (_arrayPermissions == null)
				{
					_arrayPermissions = WeblogPermissions.GetBlogPermissions(-1);

					if (_arrayPermissions.Count != Roles.GetRoleIDs().Length)
						_arrayPermissions = PermissionsGridUtility.GetMissingPermissions(_arrayPermissions, ApplicationType.Weblog);

					_arrayPermissions = PermissionsGridUtility.StripExtraPermissions(_arrayPermissions);

					_arrayPermissions.Sort(new PermissionsSorter());
				}
				return _arrayPermissions;
			}
		}


		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.Load += new EventHandler(this.Page_Load);
			this.SaveButton.Click += new EventHandler(this.Save_Click);
			
		}

		#endregion

		private string[] _validPermissions = { "View", "Post", "Reply", "Video", "LocalAttachment", "RemoteAttachment" };
		private void Save_Click(object sender, System.EventArgs e) {
			Hashtable permValuesHashTable = new Hashtable();
			foreach (PermissionBase entry in ArrayPermissions)
			{
				// Hashtable.Add throws on a duplicate key, so this needs each role ID to appear
				// only once in the list.
				permValuesHashTable.Add(entry.RoleID, entry);
			}

			if (PermissionList != null) {
				permValuesHashTable = PermissionsGridUtility.GetRepeaterPermissions(PermissionList.Items, _validPermissions, permValuesHashTable);
			}

			// Clearing the cache makes ArrayPermissions reload. The change check then compares the
			// posted values with a newly loaded list, not with the cached entries placed in the
			// hashtable.
			_arrayPermissions = null;
			ArrayList removedPermissions = PermissionsGridUtility.GetChangedPermissions(ArrayPermissions, permValuesHashTable);

			foreach (PermissionBase updatedPermission in removedPermissions)
			{
				// Each changed entry is stamped as a weblog permission for section -1 before
				// saving, so the update lands on the default row.
				updatedPermission.ApplicationType = ApplicationType.Weblog;
				updatedPermission.SectionID = -1;

				Permissions.UpdatePermission(updatedPermission);
			}

			Response.Redirect(Request.RawUrl);
		}
	}
}
