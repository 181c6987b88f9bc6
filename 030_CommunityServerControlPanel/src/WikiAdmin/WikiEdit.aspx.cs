/*
 * Control panel page that creates or edits a wiki and its per-role permissions. A WikiID that is
 * missing or not positive means a new wiki, and the permissions tab is then hidden. Edit mode
 * compares product-level permissions (wiki ID -1) with this wiki's object-level ones: roles whose
 * two entries are equal are offered in a drop-down, and roles that differ are listed in a repeater
 * of checkboxes. Roles moved between the two lists are tracked in ViewState under
 * SelectedPermissions. On save, the checkbox values are written into the object permissions, those
 * that differ from the stored ones are saved, and the wiki is created or updated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;
using System.Collections.Generic;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;
using ResourceButton = CommunityServer.ControlPanel.Controls.ResourceButton;

namespace CommunityServer.ControlPanel.WikiAdmin
{
	public class WikiEdit : BaseWikiAdminPage
	{
		#region Fields

	    private List<WikiPermission> _productPermissions;
        private List<WikiPermission> _wikiPermissions;
		private List<WikiPermission> _unchangedPermissions;
		private List<WikiPermission> _changedPermissions;	    
		/// <summary>
		/// Each name must parse, case-insensitively, as a Permission value and matches a repeater
		/// checkbox with the ID name plus "Checkbox".
		/// </summary>
		private static readonly string[] _validPermissions = new[] { "Reply", "Post", "Edit", "Delete", "Moderate", "Lock", "Move" };

		protected Literal RegionTitle;
		protected Literal RegionDescription;
		protected ResourceButton SaveButton;
		protected TextBox AppKey;
		protected TextBox WikiName;
		protected TextBox Description;
		protected RequiredFieldValidator SectionNameValidator;
		protected Literal AppKeyUrlPrefix;
		protected Literal AppKeyUrlSuffix;
		protected CustomValidator AppKeyValidator;
		protected YesNoRadioButtonList Enabled;
		protected DropDownList UnchangedPermissionsList;
		protected Button AddUserPermissionButton;
		protected Repeater PermissionList;
		protected Valbeto.Glow.TabbedPane WikiPermissionsTab;
		
		private CSContext context;
	    private int wikiID;
		/// <summary>
		/// wikiID is -1 when the query string lacks WikiID, which makes the page a create page.
		/// </summary>
		private bool isNew
		{
			get { return wikiID <= 0; }
		}

		#endregion

		#region Properties

        /// <summary>
        /// Loaded once per request, then padded via GetMissingPermissions so every role has an
        /// entry and sorted. Padding is skipped when the count already equals the number of roles.
        /// </summary>
        protected List<WikiPermission> ProductPermissions
        {
            get
            {
                if (_productPermissions == null)
                {
                    //get product level permissions
                    _productPermissions = new List<WikiPermission>(WikiPermissions.GetWikiPermissions(-1));
                    if (_productPermissions.Count != Roles.GetRoleIDs().Length)
                        _productPermissions = GetMissingPermissions(_productPermissions);

                    _productPermissions.Sort(new WikiPermissionsSorter());
                }

                return _productPermissions;
            }
        }
        /// <summary>
        /// Same loading and padding as ProductPermissions, but for this wiki's ID; SaveButton_Click
        /// clears the cache to force a reload.
        /// </summary>
        protected List<WikiPermission> WikiObjectPermissions
        {
            get
            {
                if (_wikiPermissions == null)
                {
                    //get object level permissions
                    _wikiPermissions = new List<WikiPermission>(WikiPermissions.GetWikiPermissions(wikiID));
                    if (_wikiPermissions.Count != Roles.GetRoleIDs().Length)
                        _wikiPermissions = GetMissingPermissions(_wikiPermissions);

                    _wikiPermissions.Sort(new WikiPermissionsSorter());
                }

                return _wikiPermissions;
            }
        }
		/// <summary>
		/// For each product permission, takes the first object permission equal to it whose role is
		/// not yet listed, so each role appears at most once; hidden roles are then removed. For
		/// example, if a role's product and object entries match, that role is offered in the
		/// drop-down.
		/// </summary>
		protected List<WikiPermission> UnchangedPermissions
		{
			get
			{
				if (_unchangedPermissions == null)
				{
					_unchangedPermissions = new List<WikiPermission>();
					List<string> addedRoles = new List<string>();
					foreach (WikiPermission productPermission in ProductPermissions)
					{
					    foreach (WikiPermission objectPermission in WikiObjectPermissions)
					    {
					        if (productPermission.Equals(objectPermission) && !addedRoles.Contains(objectPermission.RoleName))
					        {
					            _unchangedPermissions.Add(objectPermission);
					            addedRoles.Add(objectPermission.RoleName);
					            break;
					        }
					    }
					}
					_unchangedPermissions = StripExtraPermissions(_unchangedPermissions);
				}

				return _unchangedPermissions;
			}
		}
		/// <summary>
		/// Collects object permissions that are not unchanged and whose role has a differing
		/// product permission, so object-only roles with no product entry are never shown.
		/// </summary>
		protected List<WikiPermission> ChangedPermissions
		{
			get
			{
				if (_changedPermissions == null)
				{
					_changedPermissions = new List<WikiPermission>();

					foreach (WikiPermission permission in WikiObjectPermissions)
					{
						if (!UnchangedPermissions.Contains(permission) && !_changedPermissions.Contains(permission))
						{
							// Only display changed permissions if there is another permission in the product permissions
							//    with the same role name (because we don't want to show the custom permissions from the 
							//    object level)
							foreach (WikiPermission productPermission in ProductPermissions)
							{
								if (productPermission.RoleName.Equals(permission.RoleName) && !productPermission.Equals(permission))
								{
									_changedPermissions.Add(permission);
								}
							}
						}
					}
				}

				return _changedPermissions;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Returns a new list without roles in Permissions.HiddenRoles; the input list is left as
		/// it was.
		/// </summary>
		private static List<WikiPermission> StripExtraPermissions(List<WikiPermission> originalList)
		{
			List<WikiPermission> list = new List<WikiPermission>();
			foreach (WikiPermission obj in originalList)
			{
				if (!Permissions.HiddenRoles.Contains(obj.RoleName))
				{
					list.Add(obj);
				}
			}
			return list;
		}

        /// <summary>
        /// Keys entries by the RoleId string, keeping the first permission per role, then adds an
        /// empty permission for each role ID that has none. IDs that do not parse to a non-empty
        /// Guid are skipped. The result follows Hashtable order, which is why callers sort
        /// afterwards.
        /// </summary>
        private List<WikiPermission> GetMissingPermissions(List<WikiPermission> currentPermissions)
        {
            Hashtable hashPermissions = new Hashtable();

            foreach (WikiPermission permission in currentPermissions)
            {
                if (!hashPermissions.ContainsKey(permission.RoleId.ToString()))
                {
                    hashPermissions.Add(permission.RoleId.ToString(), permission);
                }
            }

            foreach (string id in Roles.GetRoleIDs())
            {
                if (hashPermissions[id] == null)
                {
                    Guid RoleId = Guid.Empty;
                    Globals.TryParseGuid(id, out RoleId);
                    if (RoleId != Guid.Empty)
                    {
                        WikiPermission permission = new WikiPermission();
                        permission.RoleName = Roles.GetRole(RoleId).Name;
                        permission.RoleId = RoleId;
                        hashPermissions.Add(id, permission);
                    }
                }
            }

            List<WikiPermission> missingPermissions = new List<WikiPermission>(hashPermissions.Count);
            foreach (WikiPermission permission in hashPermissions.Values)
            {
                missingPermissions.Add(permission);
            }
            return missingPermissions;
        }

		#endregion

		#region Event Handling

		/// <summary>
		/// The three controls are looked up by ID through CSControlUtility and may be null, so
		/// handlers are wired only when they exist and later uses check for null.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			this.SaveButton.Click += new EventHandler(SaveButton_Click);
			this.Load += new EventHandler(Page_Load);

			UnchangedPermissionsList = CSControlUtility.Instance().FindControl(this, "UnchangedPermissionsList") as DropDownList;
			AddUserPermissionButton = CSControlUtility.Instance().FindControl(this, "AddUserPermissionButton") as Button;
			PermissionList = CSControlUtility.Instance().FindControl(this, "PermissionList") as Repeater;

	        if(AddUserPermissionButton != null)
	        {
				AddUserPermissionButton.Click += new EventHandler(AddUserPermissionButton_Click);
	        }
	        if(PermissionList != null)
	        {
		        PermissionList.ItemCommand += new RepeaterCommandEventHandler(PermissionList_ItemCommand);
	        }
			
			base.OnInit(e);
			context = CSContext.Current;
		}

		private void Page_Load(object sender, EventArgs e)
		{
			context = CSContext.Current;
			this.wikiID = context.GetIntFromQueryString("WikiID", -1);

			// Sets which control panel navigation item is highlighted: create for a new wiki, list
			// otherwise.
			if (isNew)
				context.Context.Items["ControlPanelSelectedNavItem"] = "WikiCreate";
			else
				context.Context.Items["ControlPanelSelectedNavItem"] = "WikiList";

			// Any user who is not a forum administrator gets an access-denied exception here,
			// after the navigation item is set.
			if (!context.User.IsForumAdministrator)
				throw new CSException(CSExceptionType.AccessDenied);
		  
			// Builds the wiki URL with ??? standing in for the application key. A URL ending in
			// ???/default.aspx loses those 13 characters, leaving an empty suffix around the
			// editable key.
			string url = Globals.GetSiteUrls().UrlData.FormatUrl("wiki_ViewWikiPages", "???");
			if (url.ToLower().EndsWith("/default.aspx"))
			{
				url = url.Substring(0, url.Length - 13);
			}

			int startOfToken = url.IndexOf("???");

			if (startOfToken > -1)
			{
				AppKeyUrlPrefix.Text = url.Substring(0, startOfToken);
				// The +3 skips the length of the ??? placeholder.
				AppKeyUrlSuffix.Text = url.Substring(startOfToken + 3);
			}

			// Fields are filled only on the first load, so values posted back by the user are not
			// overwritten.
			if (!Page.IsPostBack)
			{
				Bind();

				Wiki wiki;

				if (isNew)
				{
					wiki = new Wiki();
					RegionTitle.Text = ResourceManager.GetString("CP_Wiki_WikiEdit_New");
					RegionDescription.Text = ResourceManager.GetString("CP_Wiki_WikiEdit_New_Description");
					WikiPermissionsTab.Visible = false;
				}
				else
				{
					wiki = CommunityServer.Wikis.Components.Wikis.GetWikiIncludeDisabled(wikiID);
					RegionTitle.Text = String.Format(ResourceManager.GetString("CP_Wiki_WikiEdit_Edit"), wiki.Name);
					RegionDescription.Text = ResourceManager.GetString("CP_Wiki_WikiEdit_Edit_Description");
				}

				Enabled.SelectedValue = wiki.Enabled;
				AppKey.Text = wiki.ApplicationKey;
				WikiName.Text = Globals.HtmlDecode(wiki.Name);
				Description.Text = wiki.Description;
			}
			
		}

		/// <summary>
		/// Only edit mode binds the lists. The drop-down and its add button are hidden when no role
		/// is left unchanged.
		/// </summary>
		private void Bind()
		{			
			if (!isNew)
			{
				if (PermissionList != null)
				{
					PermissionList.DataSource = ChangedPermissions;
					PermissionList.DataBind();
				}
				if (UnchangedPermissionsList != null)
				{
					UnchangedPermissionsList.DataSource = UnchangedPermissions;
					UnchangedPermissionsList.DataBind();
					UnchangedPermissionsList.Visible = UnchangedPermissions.Count != 0;
					if (AddUserPermissionButton != null)
							AddUserPermissionButton.Visible = UnchangedPermissions.Count != 0;
				}
			}
		}

		private void SaveButton_Click(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			//collect permissions, place minimum into object level, delete duplicates from product level

			Hashtable permissionRepeaterHash = GetPermissionsFromRepeaters();

			// GetPermissionsFromRepeaters writes checkbox values into the cached object
			// permissions themselves, so the cache is cleared to reload the stored values;
			// otherwise every comparison below would find no change.
			_wikiPermissions = null;
			List<WikiPermission> changes = GetChangedPermissions(WikiObjectPermissions, permissionRepeaterHash);


			// Saving requires IsAdministrator, while loading the page required
			// IsForumAdministrator.
			if (!CSContext.Current.User.IsAdministrator)
				throw new CSException(CSExceptionType.AccessDenied);

			if (isNew)
			{
				Create();
			}
			else
			{
				// Only permissions that differ from the stored ones are passed to
				// UpdatePermissions.
				WikiPermissions.UpdatePermissions(changes, wikiID);
				Update();
			}

			// Goes back to the return URL when one is set and not empty, otherwise to the wiki
			// list.
			if ((CSContext.Current.ReturnUrl != null) && (context.ReturnUrl.Length > 0))
			{
				context.Context.Response.Redirect(context.ReturnUrl);
			}
			else
			{
				context.Context.Response.Redirect(WikiUrls.Instance().ControlPanel_WikiList);
			}			
		}

		#region Permission Setters/Getters

		/// <summary>
		/// A checked box gives Allow and an unchecked one Deny; if the checkbox is missing, the
		/// bit's current value is kept as Allow when true and Deny when false.
		/// </summary>
		private static void SetPermissionBit(RepeaterItem item, String name, WikiPermission permission)
		{
			Permission p = (Permission)Enum.Parse(typeof(Permission), name, true);
			AccessControlEntry newValue = GetRolePermission(item, name, permission.GetBit(p)) ? AccessControlEntry.Allow : AccessControlEntry.Deny;
			permission.SetBit(p, newValue);
		}

        /// <summary>
        /// Returns Guid.Empty when the hidden RoleId field is missing or its value does not parse.
        /// </summary>
        private static Guid GetRoleId(RepeaterItem item)
        {
            Guid RoleId = Guid.Empty;

            HiddenField roleIdField = item.FindControl("RoleId") as HiddenField;
            if (roleIdField == null || roleIdField.Value == null)
                return RoleId;

            Globals.TryParseGuid(roleIdField.Value, out RoleId);

            return RoleId;
        }

		private static bool GetRolePermission(RepeaterItem item, String permissionName, bool currentValue)
		{
			CheckBox chkPermission = item.FindControl(String.Format("{0}Checkbox", permissionName)) as CheckBox;

			if (chkPermission == null)
				return currentValue;

			return chkPermission.Checked;
		}

		/// <summary>
		/// Returns the new version of each permission whose stored version differs. newList must
		/// hold an entry for every RoleId in originalList.
		/// </summary>
		private static List<WikiPermission> GetChangedPermissions(List<WikiPermission> originalList, Hashtable newList)
		{
			List<WikiPermission> changes = new List<WikiPermission>();

		    foreach (WikiPermission originalPermission in originalList)
		    {
				if (!((WikiPermission)newList[originalPermission.RoleId]).Equals(originalPermission))
				{
					// Changes have occurred to this permission
					changes.Add((WikiPermission)newList[originalPermission.RoleId]);
				}
		    }

            return changes;
		}
		
		#endregion

		#region Repeater Event Handling

		/// <summary>
		/// Revert removes the role from SelectedPermissions and, if the wiki has its own entry for
		/// it, saves the role's product permission under this wiki's ID, so the object permission
		/// again matches the product level. The lists are then rebuilt.
		/// </summary>
		private void PermissionList_ItemCommand(object source, System.Web.UI.WebControls.RepeaterCommandEventArgs e)
		{
			if (e.CommandName.Equals("Revert"))
			{
				Role role = Roles.GetRole(e.CommandArgument.ToString());
				if (role == null)
				{
					return;
				}

				WikiPermission objPermission = WikiPermissions.GetWikiPermission(wikiID, role.RoleID);

				if (ViewState["SelectedPermissions"] == null)
					ViewState["SelectedPermissions"] = new List<string>();
				((List<string>)ViewState["SelectedPermissions"]).Remove(role.Name);

			    if (objPermission != null)
			    {
			        foreach (WikiPermission permissionToReuse in ProductPermissions)
			        {
			            if (permissionToReuse.RoleName.Equals(objPermission.RoleName))
			            {
							permissionToReuse.WikiId = wikiID;
							WikiPermissions.UpdatePermission(permissionToReuse);
			                break;
			            }
			        }
			    }

				UpdateUnchangedPermissionsList();
			}
		}
		/// <summary>
		/// Records the chosen role name so UpdateUnchangedPermissionsList moves it into the
		/// editable repeater.
		/// </summary>
		private void AddUserPermissionButton_Click(object sender, EventArgs e)
		{
			if (ViewState["SelectedPermissions"] == null)
				ViewState["SelectedPermissions"] = new List<string>();
			((List<string>)ViewState["SelectedPermissions"]).Add(UnchangedPermissionsList.SelectedValue);

			UpdateUnchangedPermissionsList();
		}
		#endregion

		/// <summary>
		/// Keys the object permissions by RoleId Guid, then overlays the checkbox values from the
		/// repeater rows.
		/// </summary>
		private Hashtable GetPermissionsFromRepeaters()
		{
            Hashtable permissions = new Hashtable();
            foreach (WikiPermission permission in WikiObjectPermissions)
			{
                permissions.Add(permission.RoleId, permission);				
			}

            if (PermissionList != null)
                permissions = GetRepeaterPermissions(PermissionList.Items, _validPermissions, permissions);

			return permissions;
		}

        /// <summary>
        /// Empty repeaters leave the table as it was. Each row's permission is found by its hidden
        /// RoleId, and every valid bit is set from the row's checkboxes.
        /// </summary>
        private static Hashtable GetRepeaterPermissions(RepeaterItemCollection items, string[] validPermissions, Hashtable permissions)
        {
            if (items == null || items.Count < 1)
                return permissions;

            if (permissions == null)
                return new Hashtable();

            foreach (RepeaterItem item in items)
            {
                WikiPermission permission = permissions[GetRoleId(item)] as WikiPermission;

                foreach (String permissionName in validPermissions)
                {
                    SetPermissionBit(item, permissionName, permission);
                }

				// Meaning this is a completely new role
                if (permissions[permission.RoleId] == null)
                {
                    permissions.Add(permission.RoleId, permission);
                }
				else
				{
					// Need to merge the new permission
					((WikiPermission)permissions[permission.RoleId]).Merge(permission);
				}
            }

            return permissions;
        }

		/// <summary>
		/// Both caches are cleared so the lists are recomputed. Then, for each selected role name
		/// (case-insensitive), the first matching unchanged permission moves to the changed list.
		/// For example, selecting Moderators moves that role from the drop-down into the repeater.
		/// The ViewState list must already exist; both callers create it.
		/// </summary>
		private void UpdateUnchangedPermissionsList()
		{
			_unchangedPermissions = null;
			_changedPermissions = null;
			foreach (string roleName in (List<string>)ViewState["SelectedPermissions"])
			{
				for (int i = 0; i < UnchangedPermissions.Count; i++)
				{
					WikiPermission permission = UnchangedPermissions[i];

					if (permission != null &&
						permission.RoleName.ToLower().Equals(roleName.ToLower()) &&
						!ChangedPermissions.Contains(permission))
					{
						UnchangedPermissions.RemoveAt(i);
						ChangedPermissions.Add(permission);
						break;
					}
				}
			}

			Bind();
		}

		private void Update()
		{
			Wiki wiki = CommunityServer.Wikis.Components.Wikis.GetWikiIncludeDisabled(wikiID);

			// The key is revalidated only when it differs from the lowercased input. An empty
			// validated key leaves the stored key as it was.
			if (wiki.ApplicationKey != AppKey.Text.ToLower())
			{
				string legalAppKey;
				Globals.ValidateApplicationKey(AppKey.Text, out legalAppKey);

				if (wiki.ApplicationKey != legalAppKey)
				{
					//If it is different, make sure the new one is not null or empty
					//  and make sure it doesn't exist
					if (!Globals.IsNullorEmpty(legalAppKey))
					{
						//sections cannot have duplicate app keys within the same app type
						if (CommunityServer.Wikis.Components.Wikis.Exists(legalAppKey, wikiID))
						{
							// A key already used by another wiki marks the validator invalid and
							// returns before any other field is saved.
							AppKeyValidator.IsValid = false;
							return;
						}
						wiki.ApplicationKey = legalAppKey;
					}
				}
			}

			wiki.Enabled = Enabled.SelectedValue;
			wiki.Name = WikiName.Text;
			wiki.Description = Description.Text;

			CommunityServer.Wikis.Components.Wikis.UpdateWiki(wiki);
		}

		/// <summary>
		/// An empty key falls back to the wiki name. If the validated key is empty or already
		/// exists, the validator is marked invalid and nothing is created.
		/// </summary>
		private void Create()
		{
			// If none entered, try to use the app name
			if (Globals.IsNullorEmpty(AppKey.Text))
				AppKey.Text = WikiName.Text;

			string legalAppKey;
			Globals.ValidateApplicationKey(AppKey.Text, out legalAppKey);

			// Make sure it is legal and doesn't exist
			if (Globals.IsNullorEmpty(legalAppKey) || CommunityServer.Wikis.Components.Wikis.Exists(legalAppKey))
			{
				AppKeyValidator.IsValid = false;
				return;
			}

			Wiki wiki = new Wiki();
			wiki.ApplicationKey = legalAppKey;
			wiki.Name = WikiName.Text;
			wiki.Description = Description.Text;
			wiki.Enabled = Enabled.SelectedValue;

			CommunityServer.Wikis.Components.Wikis.AddWiki(wiki);
		}

		#endregion
	}
}
