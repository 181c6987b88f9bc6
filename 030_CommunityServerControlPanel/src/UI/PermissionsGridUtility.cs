/*
 * Helpers for permission grid pages where each repeater row holds one role's permissions. A row
 * carries a hidden "RoleId" field plus one "<PermissionName>Checkbox" per permission.
 * GetRepeaterPermissions reads the rows back into a role-keyed table of permission objects. Other
 * helpers drop roles in the hidden list, keep only entries that differ from the originals, and add
 * default permission objects for roles that have none for a gallery, blog or forum.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.UI
{
	/// <summary>
	/// Utility Class to help with managing permissions on gallery, category and albums form pages.
	/// </summary>
	public class PermissionsGridUtility
	{
		/// <summary>
		/// Gets the permission collection for a given repeaterItemCollection
		/// </summary>
		public static Hashtable GetRepeaterPermissions(RepeaterItemCollection items, string[] validPermissions, Hashtable permissions)
		{
			// With no rows, the table passed in is returned as it is, even if it is null. With
			// rows but a null table, a new empty table is returned and no row is read.
			if (items == null || items.Count < 1)
			{
				return permissions;
			}

			if (permissions == null)
			{
				return new Hashtable();
			}

			foreach (RepeaterItem item in items)
			{
				// The table is keyed by role Guid. A row with no readable RoleId looks up
				// Guid.Empty.
				PermissionBase role = (PermissionBase)permissions[GetRoleId(item)];

				// A permission whose checkbox is missing from the row keeps its current bit.
				foreach (string permissionName in validPermissions )
				{
					SetPermissionBit(item, permissionName, role);
				}


				// A role not yet in the table is added; an existing entry gets the row's values
				// merged into it.
				if (permissions[role.RoleID] == null)
				{
					permissions.Add(role.RoleID , role);
				}
				else
				{
					((PermissionBase)permissions[role.RoleID]).Merge(role);
				}

			}

			return permissions;
		}


		/// <summary>
		/// Set a permission bit from the value held in a RepeaterItem
		/// </summary>
		public static void SetPermissionBit(RepeaterItem item, string name, PermissionBase permission)
		{
			// The name is matched to the Permission enum ignoring case, so "view" and "View" give
			// the same member. A name that matches nothing makes Enum.Parse throw.
			Permission permissionId = (Permission)Enum.Parse(typeof(Permission), name, true);
			AccessControlEntry value = GetRolePermission(item,name, permission.GetBit(permissionId)) ? AccessControlEntry.Allow : AccessControlEntry.Deny;

			permission.SetBit(permissionId, value);
		}

		/// <summary>
		/// Extract a RoleId from a PermissionsGridItem
		/// </summary>
		public static Guid GetRoleId(RepeaterItem item)
		{
			// Guid.Empty is returned when the row has no "RoleId" hidden field or its value does
			// not parse.
			Guid roleId = Guid.Empty;

			HiddenField admin = (HiddenField)item.FindControl("RoleId");

			if (admin == null || admin.Value == null)
			{
				return roleId;
			}

			Globals.TryParseGuid(admin.Value, out roleId);

			return roleId;
		}

		/// <summary>
		/// Extract a RolePermissionValue from a PermissionsGridItem
		/// </summary>
		public static bool GetRolePermission(RepeaterItem item, string permissionName, bool currentValue)
		{
			// For permission "View" the row is searched for a control with id "ViewCheckbox".
			CheckBox check = (CheckBox)item.FindControl(string.Format("{0}Checkbox", permissionName));

			if (check == null)
			{
				return currentValue;
			}

			return check.Checked;
		}

		public static ArrayList StripExtraPermissions(ArrayList originalList)
		{
			ArrayList filteredList = new ArrayList();

			// Roles are filtered by name against Permissions.HiddenRoles, and the input order is
			// kept.
			foreach (PermissionBase role in originalList)
			{
				if (!Permissions.HiddenRoles.Contains(role.Name))
				{
					filteredList.Add(role);
				}
			}

			return filteredList;
		}

		/// <summary>
		/// Remove unchanged permissions
		/// </summary>
		public static ArrayList GetChangedPermissions(ArrayList originalList, Hashtable newList)
		{
			ArrayList changedPermissions = new ArrayList();

			// newList is keyed by RoleID and must hold an entry for every role in originalList.
			// The entry returned is the new object, not the original one.
			foreach (PermissionBase role in originalList)
			{
				/* Remove unchanged permissions */
				if (!((PermissionBase)newList[role.RoleID]).Equals(role))
				{
					changedPermissions.Add(newList[role.RoleID]);
				}
			}

			return changedPermissions;
		}

	    public static ArrayList GetMissingPermissions(
	        ArrayList currentPermissions,
	        ApplicationType appType)
	    {
	        // Keyed by the role id string, so it can be matched directly against the strings from
	        // Roles.GetRoleIDs.
	        var permList = new Hashtable();

	        // fill with the permissions that the object has now.
	        foreach (PermissionBase p in currentPermissions)
	        {
                permList.Add(p.RoleIDString, p);
	        }

	        // loop through all the roles, if we don't have a permission for that object and role, add one. default role creates.
	        foreach (string roleId in Roles.GetRoleIDs())
	        {
	            if (permList[roleId] == null)
	            {
	                var id = Guid.Empty;
                    Globals.TryParseGuid(roleId, out id);

                    // Role ids that do not parse to a Guid are skipped.
                    if (id == Guid.Empty)
                        continue;

	                var settingsId = CSContext.Current.SettingsID;
	                var roleName = Roles.GetRole(id).Name;
	                // Only Gallery, Blog and Forum create a default entry; any other application
	                // type adds nothing for the missing role.
	                switch (appType)
	                {
	                    case ApplicationType.Gallery:
							CommunityServer.MediaGalleries.Components.MediaGalleryPermission mgPerm = new CommunityServer.MediaGalleries.Components.MediaGalleryPermission();
							mgPerm.RoleID = id;
							mgPerm.SettingsID = settingsId;
							mgPerm.Name = roleName;
							permList.Add(roleId, mgPerm);
	                        break;
	                    case ApplicationType.Blog:
	                        CommunityServer.Blogs.Components.WeblogPermission wPerm = new CommunityServer.Blogs.Components.WeblogPermission();
	                        wPerm.RoleID = id;
	                        wPerm.SettingsID = settingsId;
	                        wPerm.Name = roleName;
	                        permList.Add(roleId, wPerm);
	                        break;
	                    case ApplicationType.Forum:
	                        CommunityServer.Discussions.Components.ForumPermission fPerm = new CommunityServer.Discussions.Components.ForumPermission();
	                        fPerm.RoleID = id;
	                        fPerm.SettingsID = settingsId;
	                        fPerm.Name = roleName;
	                        permList.Add(roleId, fPerm);
	                        break;
	                }
	                
	            }
	        }

			// Existing and new entries come back together in hash table order, not in role order.
			return new ArrayList(permList.Values);
		}
	}
}
