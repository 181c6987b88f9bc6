/*
 * Wiki admin page for the default (-1) permissions of each role, shown as checkboxes in a
 * repeater. ProductPermissions loads the stored entries, adds empty entries for roles that have
 * none, drops hidden roles and sorts. Save_Click overlays the checkbox states on those entries,
 * reloads the list, and saves only the entries that differ, then redirects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;
using ResourceButton = CommunityServer.ControlPanel.Controls.ResourceButton;

namespace CommunityServer.ControlPanel.WikiAdmin
{
	public class DefaultPermissionList : BaseWikiAdminPage
    {
        /// <summary>
        /// Cache for ProductPermissions; Save_Click clears it to force a reload.
        /// </summary>
        private List<WikiPermission> _productPermissions;
        /// <summary>
        /// Each name must parse as a Permission value and match a checkbox ID prefix, e.g. "Reply"
        /// maps to "ReplyCheckbox".
        /// </summary>
        private readonly string[] _validPermissions = new string[] { "Reply", "Post", "Edit", "Delete", "Moderate", "Lock", "Move" };
        protected ResourceButton SaveButton;
		protected Repeater PermissionList;

		private void Page_Load(object sender, EventArgs e)
		{
			if( !Page.IsPostBack ) 
			{
				PermissionList = CSControlUtility.Instance().FindControl(this, "PermissionList") as Repeater;
				if(PermissionList != null) 
				{
					PermissionList.DataSource = ProductPermissions;
					PermissionList.DataBind();
				}
			}
		}

		protected List<WikiPermission> ProductPermissions
		{
			get
			{
				if(_productPermissions == null)
				{
					_productPermissions = new List<WikiPermission>(WikiPermissions.GetWikiPermissions(-1));
                    // A count that differs from the number of roles means some roles lack an
                    // entry, so GetMissingPermissions adds them.
                    if (_productPermissions.Count != Roles.GetRoleIDs().Length)
                    {
                        _productPermissions = GetMissingPermissions(_productPermissions);
                    }

                    _productPermissions = StripExtraPermissions(_productPermissions);
					// The Hashtable in GetMissingPermissions loses ordering, so sorting restores a
					// stable display order.
					_productPermissions.Sort(new WikiPermissionsSorter());
				}

				return _productPermissions;
			}
			
		}

        private static List<WikiPermission> StripExtraPermissions(List<WikiPermission> originalList)
        {
            List<WikiPermission> newPermissionList = new List<WikiPermission>();
            foreach (WikiPermission perm in originalList)
            {
                if (!Permissions.HiddenRoles.Contains(perm.RoleName))
                {
                    newPermissionList.Add(perm);
                }
            }
            return newPermissionList;
        }

        private List<WikiPermission> GetMissingPermissions(List<WikiPermission> currentPermissions)
        {
            Hashtable permList = new Hashtable();
            foreach (WikiPermission perm in currentPermissions)
            {
                // Keyed by the role ID as a string to match Roles.GetRoleIDs; for duplicate roles
                // the first entry wins.
                if (!permList.ContainsKey(perm.RoleId.ToString()))
                {
                    permList.Add(perm.RoleId.ToString(), perm);
                }
            }
            foreach (string roleId in Roles.GetRoleIDs())
            {
                if (permList[roleId] == null)
                {
                    Guid roleGuid = Guid.Empty;
                    Globals.TryParseGuid(roleId, out roleGuid);
                    // A role ID that does not parse stays Guid.Empty and is skipped; new entries
                    // carry only a name and an ID.
                    if (roleGuid != Guid.Empty)
                    {
                        WikiPermission perm = new WikiPermission();
                        perm.RoleName = CommunityServer.Components.Roles.GetRole(roleGuid).Name;
                        perm.RoleId = roleGuid;
                        permList.Add(roleId, perm);
                    }
                }
            }
            List<WikiPermission> returnPermissions = new List<WikiPermission>(permList.Count);
            foreach (WikiPermission perm in permList.Values)
            {
                returnPermissions.Add(perm);
            }
            return returnPermissions;

        }
		
		/// <summary>
		/// Converts a list of permissions indexed by roleid
		/// </summary>
		private static Hashtable GetRepeaterPermissions(RepeaterItemCollection items, string[] validPermissions, Hashtable permissions)
		{

			// Empty items return the input unchanged; a null table with items yields a new empty
			// table.
			if(items == null || items.Count < 1)
				return permissions;

			if(permissions == null)
				return new Hashtable();

			foreach(RepeaterItem newPermission in items)
			{
				// Looks up the entry by the Guid in the item's hidden RoleId field, so the table
				// must be keyed by Guid.
				WikiPermission globalWikiPermission = (WikiPermission)permissions[GetRoleId(newPermission)];
			
				foreach(string permissionName in validPermissions) 
				{
					SetPermissionBit(newPermission, permissionName, globalWikiPermission);
				}

				if(permissions[globalWikiPermission.RoleId] == null)
					permissions.Add(globalWikiPermission.RoleId, globalWikiPermission);
				else
					((WikiPermission)permissions[globalWikiPermission.RoleId]).Merge(globalWikiPermission);
			}

			return permissions;
		}

		private static void SetPermissionBit(RepeaterItem item, string name, WikiPermission permission)
		{
			Permission wikiPermission = (Permission)Enum.Parse(typeof(Permission),name,true);
			// A checked box gives Allow and an unchecked one gives Deny; a missing checkbox keeps
			// the current bit.
			AccessControlEntry newValue = GetRolePermission(item, name, permission.GetBit(wikiPermission))?AccessControlEntry.Allow:AccessControlEntry.Deny;
			permission.SetBit(wikiPermission, newValue);
		}

		private static bool GetRolePermission(RepeaterItem item, string permissionName, bool currentValue)
		{
			CheckBox cb = (CheckBox)item.FindControl(permissionName+"Checkbox");
			if(cb == null) 
				return currentValue;

			return cb.Checked;
		}

		private static Guid GetRoleId(RepeaterItem item)
		{
			Guid roleId = Guid.Empty;
			HiddenField id = (HiddenField)item.FindControl("RoleId");

			if(id == null || id.Value == null) 
			{
				return roleId;
			}
			Globals.TryParseGuid(id.Value, out roleId);

			return roleId;
		}
				

		private static List<WikiPermission> GetChangedPermissions( List<WikiPermission> originalList, Hashtable newList)
		{
			List<WikiPermission> changedList = new List<WikiPermission>();
			foreach(WikiPermission perm in originalList)
			{
				// Compares each reloaded entry with the same role's entry in the edited table and
				// keeps the edited version when they differ.
				if(!((WikiPermission)newList[perm.RoleId]).Equals(perm)) {
					changedList.Add( (WikiPermission)newList[perm.RoleId] );
				}
			}
			return changedList;
		}

		
		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{
			Load += new System.EventHandler(this.Page_Load);
			this.SaveButton.Click += new System.EventHandler(this.Save_Click);
		}

		private void Save_Click(object sender, System.EventArgs e)
		{
			Hashtable finalPermissions = new Hashtable();

			//Load Global Permissions first
			foreach(WikiPermission wpPerm in ProductPermissions)
			{
				// Keys are RoleId Guids, the key type GetRepeaterPermissions looks up by.
				if(!finalPermissions.ContainsKey(wpPerm.RoleId) )
					finalPermissions.Add(wpPerm.RoleId, wpPerm);
			}

			if( PermissionList != null )
				finalPermissions = GetRepeaterPermissions(PermissionList.Items, _validPermissions, finalPermissions);
			
			// Forces the getter to rebuild the list, so the comparison does not use the cached
			// entries that SetPermissionBit just changed.
			_productPermissions = null;			

			// Get changed permissions and save them

			List<WikiPermission> changedPermissions = GetChangedPermissions( ProductPermissions, finalPermissions);
			WikiPermissions.UpdatePermissions(changedPermissions, -1);

			// Reloads by GET so the repeater shows the saved state.
			Response.Redirect(Request.RawUrl);
		}
		#endregion


	}
}
