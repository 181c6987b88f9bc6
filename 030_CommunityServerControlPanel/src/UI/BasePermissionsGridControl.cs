using System;
using System.Collections;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Galleries.Components;

namespace CommunityServer.ControlPanel.UI
{
	/// <summary>
	/// Grid of one permission row per role for a section (SectionID -1: the application's defaults).
	/// A role with nothing stored for the section shows the default permission when CreateFromDefault
	/// says so; SavePermission inserts or updates a role's row.
	/// </summary>
	public abstract class BasePermissionsGridControl : BaseGridControl
	{
		public int SectionID
		{
			get
			{
				object o = ViewState["SectionID"];
				return o == null ? -1 : (int)o;
			}
			set { ViewState["SectionID"] = value; }
		}

		protected abstract ApplicationType ApplicationType { get; }
		protected abstract Type PermissionType { get; }

		/// <summary>The role's stored permission on the section, or null.</summary>
		protected abstract PermissionBase GetPermission(int sectionID, Guid roleID);

		/// <summary>Whether a role's row comes from the default permission (nothing stored for the section).</summary>
		protected virtual bool CreateFromDefault(PermissionBase permission)
		{
			return permission == null;
		}

		/// <summary>Whether saving the row inserts it: it is not yet stored for this section.</summary>
		protected virtual bool IsNew(PermissionBase permission)
		{
			return permission == null || permission.SectionID != SectionID;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!Page.IsPostBack)
			{
				buildGrid();
				Grid.DataBind();
			}
		}

		protected override void buildGrid()
		{
			ArrayList rows = new ArrayList();
			foreach (Role role in Roles.GetRoles())
			{
				PermissionBase permission = GetPermission(SectionID, role.RoleID);
				if (CreateFromDefault(permission))
					permission = GetPermission(-1, role.RoleID);
				if (permission == null)
				{
					permission = (PermissionBase)Activator.CreateInstance(PermissionType);
					permission.RoleID = role.RoleID;
					permission.Name = role.Name;
				}
				rows.Add(permission);
			}
			rows.Sort(new PermissionsSorter());
			Grid.DataSource = CADataConverter.ToDataTable(rows, PermissionType);
			RecordCount = rows.Count;
			base.buildGrid();
		}

		protected void SavePermission(PermissionBase permission, bool isNew)
		{
			permission.ApplicationType = ApplicationType;
			permission.SectionID = SectionID;
			if (isNew)
				Permissions.AddPermission(permission);
			else
				Permissions.UpdatePermission(permission);
		}
	}

	public class BaseForumPermissionsGridControl : BasePermissionsGridControl
	{
		protected override ApplicationType ApplicationType { get { return ApplicationType.Forum; } }
		protected override Type PermissionType { get { return typeof(ForumPermission); } }

		protected override PermissionBase GetPermission(int sectionID, Guid roleID)
		{
			return ForumPermissions.GetForumPermission(sectionID, roleID);
		}
	}

	public class BaseGalleryPermissionsGridControl : BasePermissionsGridControl
	{
		protected override ApplicationType ApplicationType { get { return ApplicationType.Gallery; } }
		protected override Type PermissionType { get { return typeof(GalleryPermission); } }

		protected override PermissionBase GetPermission(int sectionID, Guid roleID)
		{
			return GalleryPermissions.GetGalleryPermission(sectionID, roleID);
		}
	}
}
