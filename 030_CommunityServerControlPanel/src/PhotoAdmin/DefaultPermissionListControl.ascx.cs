/*
 * Gallery grid for the default permissions, meaning rows stored under section -1. Deleting a row
 * or calling ResetPermissions does not remove anything. Each affected role's section -1 permission
 * is rewritten to a fixed allow/deny set chosen by role name and saved through the base class. A
 * reset covers every role and then rebuilds and rebinds the grid.
 */
namespace CommunityServer.ControlPanel.PhotoAdmin
{
	using System;
	using CommunityServer.ControlPanel.UI;
	using CommunityServer.Galleries.Components;
	using CommunityServer.Components;

	public class DefaultPermissionListControl : BaseGalleryPermissionsGridControl
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			// -1 is the same section ID that SetDefaultPermissions reads and writes, so the grid
			// shows exactly the rows that method maintains.
			this.SectionID = -1;
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);

			// Attached after base.OnInit, so Grid is used only once base initialization has run.
			this.Grid.DeleteCommand += new ComponentArt.Web.UI.Grid.GridItemEventHandler(this.Grid_DeleteCommand);
		}

		private void InitializeComponent()    
		{
			this.Load += new System.EventHandler(this.Page_Load);

		}

		/// <summary>
		/// Default rows are never derived from another default.
		/// </summary>
		protected override bool CreateFromDefault(PermissionBase permission)
		{
			return false;
		}

		/// <summary>
		/// A row counts as new only when no stored permission was found.
		/// </summary>
		protected override bool IsNew(PermissionBase permission)
		{
			return (permission == null);
			
		}

		/// <summary>
		/// A delete restores the role's defaults instead of removing its row. It reads the row's
		/// RoleIDString as a Guid, and new Guid throws FormatException if that text is not a valid
		/// GUID.
		/// </summary>
		private void Grid_DeleteCommand(object sender, ComponentArt.Web.UI.GridItemEventArgs e)
		{
			this.SetDefaultPermissions(Roles.GetRole(new Guid(e.Item["RoleIDString"].ToString())));
		}

		/// <summary>
		/// Rewrites the default permission of every role returned by Roles.GetRoles(). Anyone who
		/// is not an administrator gets an AccessDenied CSException before anything is saved.
		/// </summary>
		public void ResetPermissions()
		{
			//Only admins can access this function
			if (!CSContext.Current.User.IsAdministrator)
				throw new CSException(CSExceptionType.AccessDenied);

			foreach(Role role in Roles.GetRoles())
			{
				this.SetDefaultPermissions(role);
			}

			// The rebuild and DataBind come after all saves so the grid shows the new values.
			this.buildGrid();
			this.Grid.DataBind();
		}

		/// <summary>
		/// Loads or creates this role's section -1 gallery permission and replaces all ten
		/// permission bits with a preset picked by role name. It then saves the permission,
		/// inserting or updating according to whether a stored one existed.
		/// </summary>
		void SetDefaultPermissions(Role r)
		{
			GalleryPermission newPermission = null;
			bool isNewPermission = false;

			newPermission = GalleryPermissions.GetGalleryPermission(-1, r.RoleID);

			// No stored default exists, so a new record keyed by section -1 and this role is built
			// and later saved as new.
			if(newPermission == null) {
				isNewPermission = true;
				newPermission = new GalleryPermission();
				newPermission.SectionID = -1;
				newPermission.RoleID = r.RoleID;
			}

			newPermission.ApplicationType = ApplicationType.Gallery;
			// Both masks are cleared so no bit from the stored permission survives. Each branch
			// below then sets all ten permissions explicitly.
			newPermission.AllowMask = 0;
			newPermission.DenyMask = 0;

			// Only the first name that matches is used. Blog administrators get everything allowed
			// except SystemAdmin.
			if(r.Name == Roles.BlogAdministrator)
			{
				newPermission.SetBit(Permission.SystemAdmin,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Administer,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Moderate,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Vote,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Delete,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Edit,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Reply,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Post,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.View,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.RemoteAttachment,AccessControlEntry.Allow);
			}
			else if(r.Name == Roles.Editor)
			{
				// Editors may vote, delete, edit, reply, post, view and use remote attachments.
				// They are denied SystemAdmin, Administer and Moderate.
				newPermission.SetBit(Permission.SystemAdmin,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Administer,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Moderate,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Vote,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Delete,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Edit,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Reply,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Post,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.View,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.RemoteAttachment,AccessControlEntry.Allow);
			}
			else if(r.Name == Roles.Everyone)
			{
				// Everyone may only vote, reply and view; the other seven permissions are denied.
				newPermission.SetBit(Permission.SystemAdmin,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Administer,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Moderate,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Vote,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Delete,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Edit,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Reply,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Post,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.View,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.RemoteAttachment,AccessControlEntry.Deny);
			}
			else if(r.Name == Roles.ForumsAdministrator)
			{
				// Same set as blog administrators: all allowed except SystemAdmin.
				newPermission.SetBit(Permission.SystemAdmin,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Administer,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Moderate,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Vote,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Delete,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Edit,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Reply,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Post,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.View,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.RemoteAttachment,AccessControlEntry.Allow);
			}
			else if(r.Name == Roles.GalleryAdministrator)
			{
				// Same set as blog administrators: all allowed except SystemAdmin.
				newPermission.SetBit(Permission.SystemAdmin,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Administer,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Moderate,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Vote,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Delete,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Edit,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Reply,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Post,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.View,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.RemoteAttachment,AccessControlEntry.Allow);
			}
			else if(r.Name == Roles.Moderator)
			{
				// Moderators differ from full administrators only in being denied Administer as
				// well as SystemAdmin.
				newPermission.SetBit(Permission.SystemAdmin,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Administer,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Moderate,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Vote,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Delete,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Edit,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Reply,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Post,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.View,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.RemoteAttachment,AccessControlEntry.Allow);
			}
			else if(r.Name == Roles.RegisteredUsers)
			{
				// Registered users may vote, delete, edit, reply and view. They are denied Post,
				// RemoteAttachment and the three administrative bits.
				newPermission.SetBit(Permission.SystemAdmin,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Administer,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Moderate,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Vote,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Delete,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Edit,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Reply,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Post,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.View,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.RemoteAttachment,AccessControlEntry.Deny);
			}
			else if(r.Name == Roles.SystemAdministrator)
			{
				// System administrators get all ten permissions allowed.
				newPermission.SetBit(Permission.SystemAdmin,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Administer,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Moderate,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Vote,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Delete,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Edit,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Reply,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Post,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.View,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.RemoteAttachment,AccessControlEntry.Allow);
			}
			else if(r.Name == Roles.Owners)
			{
				// Owners get all ten permissions allowed, the same as system administrators.
				newPermission.SetBit(Permission.SystemAdmin,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Administer,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Moderate,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Vote,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Delete,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Edit,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Reply,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.Post,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.View,AccessControlEntry.Allow);
				newPermission.SetBit(Permission.RemoteAttachment,AccessControlEntry.Allow);
			}
			else 
			{
				// Any role name not matched above is denied all ten permissions. For example, a
				// custom role ends up unable even to view.
				newPermission.SetBit(Permission.SystemAdmin,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Administer,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Moderate,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Vote,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Delete,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Edit,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Reply,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.Post,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.View,AccessControlEntry.Deny);
				newPermission.SetBit(Permission.RemoteAttachment,AccessControlEntry.Deny);
			}

			// isNewPermission is true only when the lookup returned null, which tells
			// SavePermission whether to insert or update.
			SavePermission(newPermission, isNewPermission);
		}
	}
}
