/*
 * Creates or edits a media gallery group and, for an existing group, its permissions per role. The
 * group ID comes from the query string, and any value of zero or less means a new group.
 * Permissions are split into two lists. Unchanged roles match the defaults and sit in a drop-down.
 * Changed roles differ from the defaults and sit in an editable repeater. Role names that the user
 * promotes for editing are kept in ViewState under "SelectedPermissions". Each list is built
 * lazily and cached in a field until UpdateUnchangedPermissionsList clears it. Saving checks for
 * duplicate names, stores the group, writes back any permission rows that changed, then redirects.
 */
namespace CommunityServer.ControlPanel.MediaGalleryAdmin
{
	public class MediaGalleryGroupForm : CommunityServer.ControlPanel.UI.BaseMediaGalleryAdminPage
	{
		private int groupID;

		private bool IsEdit;

		protected CommunityServer.ControlPanel.Controls.ResourceButton Save;

		private System.Collections.ArrayList _groupPermissions;

		private System.Collections.ArrayList _defaultPermissions;

		private System.Collections.ArrayList _unchangedPermissions;

		private System.Collections.ArrayList _changedPermissions;

		/// <summary>
		/// These permission names are passed to GetRepeaterPermissions as the set of permission
		/// columns read from each repeater row.
		/// </summary>
		private string[] _validPermissions = new string[]
		{
			"View",
			"Read",
			"Delete",
			"Edit",
			"Reply",
			"Post",
			"LocalAttachment",
			"RemoteAttachment"
		};

		protected CommunityServer.Controls.Style ControlPanelStyle;

		protected CommunityServer.ControlPanel.Controls.FormLabel tt;

		protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel1;

		protected CommunityServer.ControlPanel.Controls.ResourceLabel Resourcelabel2;

		protected System.Web.UI.WebControls.RequiredFieldValidator ForumGroupNameValidator;

		protected System.Web.UI.WebControls.TextBox GroupName;

		protected System.Web.UI.WebControls.TextBox GroupDesc;

		protected System.Web.UI.WebControls.Repeater PermissionList;

		protected System.Web.UI.WebControls.DropDownList UnchangedPermissionsList;

		protected System.Web.UI.WebControls.Button AddUserPermissionButton;

		protected Valbeto.Glow.TabbedPane PermissionsTab;

		/// <summary>
		/// This is only applied to a group created in Save_Click. Existing groups keep their stored
		/// application type.
		/// </summary>
		private CommunityServer.Components.ApplicationType applicationType = CommunityServer.Components.ApplicationType.MediaGallery;

		private bool IsNew
		{
			get
			{
				// The query string default of -1 makes a missing GroupID count as new, as does an
				// explicit 0.
				return this.groupID <= 0;
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			this.GroupID = CommunityServer.Components.CSContext.Current.GetIntFromQueryString("GroupID", -1);
			if (this.IsNew)
			{
				CommunityServer.Controls.Head.AddTitle(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_MediaGalleryAdmin_MediaGalleryGroup_Title_New"), this.Context);
				// A new group has no stored ID to attach permissions to, so the permissions tab is
				// hidden. The null check covers pages where OnInit did not find the tab.
				if (this.PermissionsTab != null)
				{
					((System.Web.UI.Control)this.PermissionsTab).Visible = false;
				}
			}
			else
			{
				CommunityServer.Controls.Head.AddTitle(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_MediaGalleryAdmin_MediaGalleryGroup_Title_Existing"), this.Context);
			}
			if (!this.Page.IsPostBack)
			{
				this.BindData();
			}
		}

		protected System.Collections.ArrayList DefaultPermissions
		{
			get
			{
				if (this._defaultPermissions == null)
				{
					// The list is cached for the rest of the request. If its count differs from
					// the number of roles, it is replaced by the result of GetMissingPermissions.
					// It is then sorted with PermissionsSorter.
					this._defaultPermissions = CommunityServer.MediaGalleries.Components.MediaGalleryPermissions.GetMediaGalleryPermissions(-1);
					if (this._defaultPermissions.Count != CommunityServer.Components.Roles.GetRoleIDs().Length)
					{
						this._defaultPermissions = CommunityServer.ControlPanel.UI.PermissionsGridUtility.GetMissingPermissions(this._defaultPermissions, CommunityServer.Components.ApplicationType.MediaGallery);
					}
					this._defaultPermissions.Sort(new CommunityServer.Components.PermissionsSorter());
				}
				return this._defaultPermissions;
			}
		}

		protected System.Collections.ArrayList GroupPermissions
		{
			get
			{
				if (this._groupPermissions == null)
				{
					// This loads the same way as DefaultPermissions, but by group ID. SaveGroup
					// clears the cache field to force a fresh load.
					this._groupPermissions = CommunityServer.MediaGalleries.Components.MediaGalleryPermissions.GetGroupMediaGalleryPermissions(this.GroupID);
					if (this._groupPermissions.Count != CommunityServer.Components.Roles.GetRoleIDs().Length)
					{
						this._groupPermissions = CommunityServer.ControlPanel.UI.PermissionsGridUtility.GetMissingPermissions(this._groupPermissions, CommunityServer.Components.ApplicationType.MediaGallery);
					}
					this._groupPermissions.Sort(new CommunityServer.Components.PermissionsSorter());
				}
				return this._groupPermissions;
			}
		}

		protected System.Collections.ArrayList UnchangedPermissions
		{
			get
			{
				if (this._unchangedPermissions == null)
				{
					// For each default permission, the first group permission that Equals it is
					// taken, unless a permission with that name was already taken. The names list
					// stops one role from being added twice when several defaults are equal. The
					// result is the group's objects, not the defaults.
					this._unchangedPermissions = new System.Collections.ArrayList();
					System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
					System.Collections.IEnumerator enumerator = this.DefaultPermissions.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							CommunityServer.Components.PermissionBase permissionBase = (CommunityServer.Components.PermissionBase)enumerator.Current;
							System.Collections.IEnumerator enumerator2 = this.GroupPermissions.GetEnumerator();
							try
							{
								while (enumerator2.MoveNext())
								{
									CommunityServer.Components.PermissionBase permissionBase2 = (CommunityServer.Components.PermissionBase)enumerator2.Current;
									if (permissionBase.Equals(permissionBase2) && !list.Contains(permissionBase2.Name))
									{
										this._unchangedPermissions.Add(permissionBase2);
										list.Add(permissionBase2.Name);
										break;
									}
								}
							}
							finally
							{
								System.IDisposable disposable = enumerator2 as System.IDisposable;
								if (disposable != null)
								{
									disposable.Dispose();
								}
							}
						}
					}
					finally
					{
						System.IDisposable disposable2 = enumerator as System.IDisposable;
						if (disposable2 != null)
						{
							disposable2.Dispose();
						}
					}
					// The matched list is then passed through StripExtraPermissions before
					// caching.
					this._unchangedPermissions = CommunityServer.ControlPanel.UI.PermissionsGridUtility.StripExtraPermissions(this._unchangedPermissions);
				}
				return this._unchangedPermissions;
			}
		}

		protected System.Collections.ArrayList ChangedPermissions
		{
			get
			{
				if (this._changedPermissions == null)
				{
					// A group permission is collected only when it is not in UnchangedPermissions
					// and a default with the same name exists that does not Equal it. A group
					// permission with no same-named default lands in neither list.
					this._changedPermissions = new System.Collections.ArrayList();
					System.Collections.IEnumerator enumerator = this.GroupPermissions.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							CommunityServer.Components.PermissionBase permissionBase = (CommunityServer.Components.PermissionBase)enumerator.Current;
							// Both Contains calls compare with PermissionBase.Equals, because
							// ArrayList.Contains uses Equals.
							if (!this.UnchangedPermissions.Contains(permissionBase) && !this._changedPermissions.Contains(permissionBase))
							{
								System.Collections.IEnumerator enumerator2 = this.DefaultPermissions.GetEnumerator();
								try
								{
									while (enumerator2.MoveNext())
									{
										CommunityServer.Components.PermissionBase permissionBase2 = (CommunityServer.Components.PermissionBase)enumerator2.Current;
										if (permissionBase2.Name.Equals(permissionBase.Name) && !permissionBase2.Equals(permissionBase))
										{
											this._changedPermissions.Add(permissionBase);
										}
									}
								}
								finally
								{
									System.IDisposable disposable = enumerator2 as System.IDisposable;
									if (disposable != null)
									{
										disposable.Dispose();
									}
								}
							}
						}
					}
					finally
					{
						System.IDisposable disposable2 = enumerator as System.IDisposable;
						if (disposable2 != null)
						{
							disposable2.Dispose();
						}
					}
				}
				return this._changedPermissions;
			}
		}

		protected int GroupID
		{
			get
			{
				return this.groupID;
			}
			set
			{
				this.groupID = value;
			}
		}

		protected override void OnInit(System.EventArgs e)
		{
			this.InitializeComponent();
			base.OnInit(e);
			// These controls are looked up by ID through CSControlUtility and may be absent, so
			// each is null-checked before use. Save is used directly and must exist on the page.
			this.UnchangedPermissionsList = (System.Web.UI.WebControls.DropDownList)CommunityServer.Controls.CSControlUtility.Instance().FindControl(this, "UnchangedPermissionsList");
			this.AddUserPermissionButton = (CommunityServer.Controls.CSControlUtility.Instance().FindControl(this, "AddUserPermissionButton") as System.Web.UI.WebControls.Button);
			this.PermissionList = (System.Web.UI.WebControls.Repeater)CommunityServer.Controls.CSControlUtility.Instance().FindControl(this, "PermissionList");
			this.PermissionsTab = (Valbeto.Glow.TabbedPane)CommunityServer.Controls.CSControlUtility.Instance().FindControl(this, "PermissionsTab");
			if (this.AddUserPermissionButton != null)
			{
				this.AddUserPermissionButton.Click += new System.EventHandler(this.AddUserPermissionButton_Click);
			}
			if (this.PermissionList != null)
			{
				this.PermissionList.ItemCommand += new System.Web.UI.WebControls.RepeaterCommandEventHandler(this.PermissionList_ItemCommand);
			}
			this.Save.Click += new System.EventHandler(this.Save_Click);
		}

		private void InitializeComponent()
		{
			base.Load += new System.EventHandler(this.Page_Load);
		}

		private void PermissionList_ItemCommand(object source, System.Web.UI.WebControls.RepeaterCommandEventArgs e)
		{
			// The command argument is a role name. An unknown role ends the command with nothing
			// changed.
			if (e.CommandName.Equals("Revert"))
			{
				CommunityServer.Components.Role role = CommunityServer.Components.Roles.GetRole(e.CommandArgument.ToString());
				if (role == null)
				{
					return;
				}
				CommunityServer.MediaGalleries.Components.MediaGalleryPermission groupMediaGalleryPermission = CommunityServer.MediaGalleries.Components.MediaGalleryPermissions.GetGroupMediaGalleryPermission(this.GroupID, role.RoleID);
				if (this.ViewState["SelectedPermissions"] == null)
				{
					this.ViewState["SelectedPermissions"] = new System.Collections.Generic.List<string>();
				}
				((System.Collections.Generic.List<string>)this.ViewState["SelectedPermissions"]).Remove(role.Name);
				// If the group has a stored permission for the role, the same-named default entry
				// is written under this group. This resets the role to the default values. The
				// fields are set on the cached default object itself.
				if (groupMediaGalleryPermission != null)
				{
					System.Collections.IEnumerator enumerator = this.DefaultPermissions.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							CommunityServer.Components.PermissionBase permissionBase = (CommunityServer.Components.PermissionBase)enumerator.Current;
							if (permissionBase.Name.Equals(groupMediaGalleryPermission.Name))
							{
								permissionBase.SectionID = -1;
								permissionBase.GroupID = this.GroupID;
								permissionBase.ApplicationType = CommunityServer.Components.ApplicationType.MediaGallery;
								CommunityServer.Components.Permissions.UpdatePermission(permissionBase);
								break;
							}
						}
					}
					finally
					{
						System.IDisposable disposable = enumerator as System.IDisposable;
						if (disposable != null)
						{
							disposable.Dispose();
						}
					}
				}
				this.UpdateUnchangedPermissionsList();
			}
		}

		private void AddUserPermissionButton_Click(object sender, System.EventArgs e)
		{
			if (this.ViewState["SelectedPermissions"] == null)
			{
				this.ViewState["SelectedPermissions"] = new System.Collections.Generic.List<string>();
			}
			((System.Collections.Generic.List<string>)this.ViewState["SelectedPermissions"]).Add(this.UnchangedPermissionsList.SelectedValue);
			this.UpdateUnchangedPermissionsList();
		}

		private void UpdateUnchangedPermissionsList()
		{
			// Both caches are cleared so the lists are rebuilt from storage and the defaults
			// before the selections are applied. Both callers make sure the ViewState list exists
			// before this runs.
			this._unchangedPermissions = null;
			this._changedPermissions = null;
			System.Collections.Generic.List<string>.Enumerator enumerator = ((System.Collections.Generic.List<string>)this.ViewState["SelectedPermissions"]).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					string current = enumerator.Current;
					// Example: if the list holds "Everyone", the unchanged permission named
					// "everyone" (compared without case) moves to the changed list. It then shows
					// in the repeater for editing even though it matches the default.
					for (int i = 0; i < this.UnchangedPermissions.Count; i++)
					{
						CommunityServer.Components.PermissionBase permissionBase = this.UnchangedPermissions[i] as CommunityServer.Components.PermissionBase;
						if (permissionBase != null && permissionBase.Name.ToLower().Equals(current.ToLower()) && !this.ChangedPermissions.Contains(permissionBase))
						{
							this.UnchangedPermissions.RemoveAt(i);
							this.ChangedPermissions.Add(permissionBase);
							break;
						}
					}
				}
			}
			finally
			{
				enumerator.Dispose();
			}
			this.BindData();
		}

		private System.Collections.Hashtable GetPermissionsFromRepeaters()
		{
			System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
			// The hashtable is keyed by RoleID, and Hashtable.Add throws if two group permissions
			// share a RoleID. Values read from the repeater rows are then applied over these
			// entries.
			foreach (CommunityServer.Components.PermissionBase permissionBase in this.GroupPermissions)
			{
				hashtable.Add(permissionBase.RoleID, permissionBase);
			}
			if (this.PermissionList != null)
			{
				hashtable = CommunityServer.ControlPanel.UI.PermissionsGridUtility.GetRepeaterPermissions(this.PermissionList.Items, this._validPermissions, hashtable);
			}
			return hashtable;
		}

		protected void BindData()
		{
			// The name and description boxes are reloaded from the stored group on every call.
			// This includes the calls made after the Revert and add-permission actions.
			CommunityServer.Components.Group group = this.CurrentSectionGroup();
			if (group != null)
			{
				this.LoadGroup(group);
			}
			if (this.PermissionList != null)
			{
				this.PermissionList.DataSource = this.ChangedPermissions;
				this.PermissionList.DataBind();
			}
			if (this.UnchangedPermissionsList != null)
			{
				this.UnchangedPermissionsList.DataSource = this.UnchangedPermissions;
				this.UnchangedPermissionsList.DataBind();
				// When no unchanged roles remain, the drop-down and its add button are hidden.
				this.UnchangedPermissionsList.Visible = !(this.UnchangedPermissions.Count == 0);
				if (this.AddUserPermissionButton != null)
				{
					this.AddUserPermissionButton.Visible = !(this.UnchangedPermissions.Count == 0);
				}
			}
		}

		protected CommunityServer.Components.Group CurrentSectionGroup()
		{
			CommunityServer.Components.CSContext current = CommunityServer.Components.CSContext.Current;
			// Only media gallery administrators get past this point. Everyone else gets an
			// AccessDenied exception, which also guards Save_Click and BindData.
			if (!current.User.IsMediaGalleryAdministrator)
			{
				throw new CommunityServer.Components.CSException(CommunityServer.Components.CSExceptionType.AccessDenied);
			}
			return CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleryGroup(this.groupID, false, true);
		}

		protected virtual void LoadGroup(CommunityServer.Components.Group group)
		{
			this.GroupName.Text = group.Name;
			this.GroupDesc.Text = group.Description;
		}

		private void Save_Click(object sender, System.EventArgs e)
		{
			if (this.Page.IsValid)
			{
				CommunityServer.Components.CSContext current = CommunityServer.Components.CSContext.Current;
				CommunityServer.Components.Group group = this.CurrentSectionGroup();
				// No stored group is found for a new ID. A fresh group is created with the trimmed
				// name and this page's application type.
				if (group == null)
				{
					group = new CommunityServer.Components.Group(this.GroupName.Text.Trim());
					group.ApplicationType = this.applicationType;
				}
				if (this.SaveGroup(group))
				{
					// A non-empty ReturnUrl takes priority over the group admin home page.
					if (current.ReturnUrl != null && current.ReturnUrl.Length > 0)
					{
						current.Context.Response.Redirect(current.ReturnUrl);
						return;
					}
					current.Context.Response.Redirect(CommunityServer.MediaGalleries.Components.MediaGalleryUrls.Instance().Admin_GroupAdminHome);
				}
			}
		}

		protected virtual bool SaveGroup(CommunityServer.Components.Group group)
		{
			// The name and description are trimmed before the duplicate check. So "Photos " and
			// "photos" count as the same name as a stored group called "Photos".
			group.Name = this.GroupName.Text.Trim();
			group.Description = this.GroupDesc.Text.Trim();
			System.Collections.Generic.List<CommunityServer.Components.Group> groups = this.GetGroups();
			foreach (CommunityServer.Components.Group current in groups)
			{
				// A group may keep its own name, because the match is skipped when the group IDs
				// are equal.
				if (current.Name.ToLower() == group.Name.ToLower() && current.GroupID != group.GroupID)
				{
					// Marking the name validator invalid makes Page.IsValid false and shows its
					// message. The save stops here without touching storage.
					this.ForumGroupNameValidator.IsValid = false;
					return false;
				}
			}
			if (!this.Page.IsValid)
			{
				return false;
			}
			if (this.IsNew)
			{
				CommunityServer.Components.Groups.AddGroup(group);
				// The ID is copied from the group after AddGroup, so later code on this request
				// sees the group as existing.
				this.GroupID = group.GroupID;
			}
			else
			{
				CommunityServer.Components.Groups.UpdateGroup(group);
				// The repeater values are read while GroupPermissions still holds the current
				// cache. Clearing the cache afterwards makes the next GroupPermissions call reload
				// from storage. The comparison baseline is then a separate list, not the objects
				// just put in the hashtable.
				System.Collections.Hashtable repeaterPermissions = this.GetPermissionsFromRepeaters();
				this._groupPermissions = null;
				System.Collections.ArrayList changedPermissions = CommunityServer.ControlPanel.UI.PermissionsGridUtility.GetChangedPermissions(this.GroupPermissions, repeaterPermissions);
				System.Collections.IEnumerator enumerator2 = changedPermissions.GetEnumerator();
				try
				{
					while (enumerator2.MoveNext())
					{
						CommunityServer.Components.PermissionBase permissionBase = (CommunityServer.Components.PermissionBase)enumerator2.Current;
						// Each changed permission is tied to this group before it is written, with
						// its section set to -1.
						permissionBase.ApplicationType = CommunityServer.Components.ApplicationType.MediaGallery;
						permissionBase.SectionID = -1;
						permissionBase.GroupID = this.GroupID;
						CommunityServer.Components.Permissions.UpdatePermission(permissionBase);
					}
				}
				finally
				{
					System.IDisposable disposable = enumerator2 as System.IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			// From here on, GetGroups passes true as its third argument.
			this.IsEdit = true;
			this.GetGroups();
			return true;
		}

		protected System.Collections.Generic.List<CommunityServer.Components.Group> GetGroups()
		{
			return CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleryGroups(true, true, this.IsEdit);
		}
	}
}
