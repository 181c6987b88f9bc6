/*
 * Holds one wiki's identity, hub link and settings, and exposes it to the shared content framework
 * as secured, viewable, taggable content. The owning hub and the role permission table load lazily
 * on first read and are then cached in fields, so later reads reuse them. Permission checks go
 * through WikiPermissions. ResolvePermission instead merges the cached per-role entries for one
 * user's roles. Tag and page queries are delegated to the Wikis class, scoped to this wiki.
 */
using System;
using System.Collections.ObjectModel;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;


namespace CommunityServer.Wikis.Components
{
	[Serializable]
	public class Wiki : ISecuredContentContainer, IViewableContent, ITagsContainer, IContentContainer
	{
		#region Properties

		private int _id;

		/// <summary>
		/// The setter is internal, so only this assembly can re-point a wiki to another ID; the
		/// parameterless constructor leaves -1.
		/// </summary>
		public int ID
		{
			get { return _id; }
			internal set { this._id = value; }
		}

		private int _hubID;
		/// <summary>
		/// Read-only from outside; only the Hub setter changes it, setting it to the assigned hub's
		/// SectionID or to -1 when the hub is cleared.
		/// </summary>
		public int HubID
		{
			get { return _hubID; }
		}

		private string _name;
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		private string _description;
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		private string _applicationKey;
		public string ApplicationKey
		{
			get { return _applicationKey; }
			set { _applicationKey = value; }
		}

		private bool _isEnabled;
		public bool Enabled
		{
			get { return _isEnabled; }
			set { _isEnabled = value; }
		}

		private DateTime _lastModifiedUtcDate;
		public DateTime LastModifiedUtcDate
		{
			get { return _lastModifiedUtcDate; }
			set { _lastModifiedUtcDate = value; }
		}
		#endregion

		#region Constructors

		public Wiki(int id, int hubID, string name, string description, string applicationKey, bool isEnabled, DateTime lastModifiedUtcDate)
		{
			_id = id;
			_hubID = hubID;
			_name = name;
			_description = description;
			_applicationKey = applicationKey;
			_isEnabled = isEnabled;
			// The table starts empty, so the first PermissionSet read loads it from
			// WikiPermissions.
			_permissions = new System.Collections.Hashtable();
			_lastModifiedUtcDate = lastModifiedUtcDate;
		}

		/// <summary>
		/// Defaults for a new wiki: both IDs -1, empty strings and enabled; LastModifiedUtcDate
		/// stays at DateTime.MinValue.
		/// </summary>
		public Wiki()
		{
			_id = -1;
			_hubID = -1;
			_name = string.Empty;
			_description = string.Empty;
			_applicationKey = string.Empty;
			_isEnabled = true;
			_permissions = new System.Collections.Hashtable();
		}

		#endregion

		#region Complex Objects

		private Hubs.Components.Hub hub;

		public Hubs.Components.Hub Hub
		{
			get
			{
				// The lookup runs only when no hub is cached and HubID is positive, so a wiki with
				// HubID -1 or 0 returns null without a lookup.
				if (hub == null && HubID > 0)
					hub = Hubs.Components.Hubs.GetHub(HubID, true, true);
				return hub;
			}
			set
			{
				// A null value detaches the wiki by setting HubID to -1.
				if (value == null)
				{
					_hubID = -1;
				}
				else
				{
					// A hub with a negative SectionID is rejected before either field changes.
					if (value.SectionID < 0)
					{
						throw new System.InvalidOperationException("Hub must be set to a Hub with a valid ID.");
					}
					hub = value;
					_hubID = value.SectionID;
				}
			}
		}
		#endregion

		#region Permissions

		private System.Collections.Hashtable _permissions;
		public System.Collections.Hashtable PermissionSet
		{
			get
			{
				// An empty table counts as not loaded, so a wiki with no permission rows is
				// queried again on each read. Entries are keyed by role name; when several share a
				// role, only the first is kept.
				if (_permissions == null || _permissions.Count == 0)
				{
					_permissions = new System.Collections.Hashtable();
					Collection<WikiPermission> peercoll = WikiPermissions.GetWikiPermissions(ID);
					if (peercoll != null && peercoll.Count > 0)
					{
						foreach (WikiPermission p in peercoll)
						{
							if (!_permissions.ContainsKey(p.RoleName))
							{
								_permissions.Add(p.RoleName, p);
							}
						}
					}
				}
				return _permissions;
			}
			set
			{
				_permissions = value;
			}
		}
		/// <summary>
		/// Reading this can trigger the lazy load in PermissionSet.
		/// </summary>
		public bool HasPermissions
		{
			get { return (PermissionSet != null && PermissionSet.Count > 0); }
		}

		ApplicationType IViewableContent.ApplicationType
		{
			get { return ApplicationType.Wiki; }
		}

		User IViewableContent.User
		{
			get { return null; }
		}

		DateTime IViewableContent.Date
		{
			get { return DateTime.MinValue; }
		}

		Uri IViewableContent.Uri
		{
			// Expands the wiki's view path into an absolute URI with Globals.FullPath;
			// IContentContainer.Uri uses the same rule.
			get { return new Uri(Globals.FullPath(WikiUrls.Instance().View(this))); }
		}

		string IViewableContent.TitleHtml(PostTarget target)
		{
			return Name;
		}

		string IViewableContent.ContentHtml(PostTarget target)
		{
			return Description;
		}

		IContentContainer IViewableContent.Container
		{
			get { return this; }
		}

		bool ISecuredContentContainer.ValidatePermission(Permission permission, User user)
		{
			return WikiPermissions.Validate(this, permission, user);
		}

		/// <summary>
		/// The content argument is not used; the check is made against the whole wiki.
		/// </summary>
		bool ISecuredContentContainer.ValidatePermission(Permission permission, User user, IViewableContent content)
		{
			return WikiPermissions.Validate(this, permission, user);
		}

		/// <summary>
		/// Starts from an empty WikiPermission and merges in the PermissionSet entry for each of
		/// the user's role names; roles with no entry add nothing. For example, roles A and B with
		/// only A listed yield A's permission alone. user must not be null, since its Username is
		/// read.
		/// </summary>
		public WikiPermission ResolvePermission(User user)
		{
			WikiPermission mergedPermission = new WikiPermission();
			if (mergedPermission != null)
			{
				string[] roleList = CommunityServer.Components.Roles.GetUserRoleNames(user.Username);
				object objPermission;
				WikiPermission permission;
				foreach (string role in roleList)
				{
					objPermission = PermissionSet[role];
					if (objPermission != null)
					{
						permission = (objPermission as WikiPermission);
						if (permission != null)
						{
							mergedPermission.Merge(permission);
						}
					}
				}
			}
			return mergedPermission;
		}

		#endregion

		#region IContentContainer members

		ApplicationType IContentContainer.ApplicationType
		{
			get
			{
				return ApplicationType.Wiki;
			}
		}

		string IContentContainer.TitleHtml(PostTarget target)
		{
			if (target == PostTarget.Rss)
			{
				return Name;
			}
			return Name;
		}

		Uri IContentContainer.Uri
		{
			get { return new Uri(Globals.FullPath(WikiUrls.Instance().View(this))); }
		}

		Hubs.Components.Hub IContentContainer.Hub
		{
			get { return Hub; }
		}
		#endregion

		/// <summary>
		/// Tags come from Wikis.GetTags scoped to this wiki and are copied into a collection typed
		/// as ITag.
		/// </summary>
		System.Collections.ObjectModel.Collection<ITag> ITagsContainer.GetTags()
		{
			return Globals.MakeCollection<ITag>(Wikis.GetTags(this));
		}

		System.Collections.ObjectModel.Collection<ITag> ITagsContainer.GetTags(string[] filterTags)
		{
			return Globals.MakeCollection<ITag>(Wikis.GetTags(this, filterTags));
		}

		/// <summary>
		/// Fetches the wiki's tagged pages and rewraps them with the same page index, size and
		/// total, so callers receive them as ITaggableContent.
		/// </summary>
		PagedSet<ITaggableContent> ITagsContainer.GetTaggedContent(string[] filterTags, bool logicallyOrTags, int pageIndex, int pageSize)
		{
			PagedSet<Page> ps = Wikis.GetPages(this, filterTags, logicallyOrTags, pageIndex, pageSize);
			return new PagedSet<ITaggableContent>(pageIndex, pageSize, ps.TotalItems, ps.Items);
		}
	}
}
