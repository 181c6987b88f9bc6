using System;
using System.Collections;
using System.Collections.Generic;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Components
{
	/// <summary>
	/// A container of posts of one application (forum, blog, media gallery, hub ...). Each
	/// application derives its own section and says how its permissions are checked.
	/// </summary>
	public abstract class Section : ExtendedAttributes, IRelatedDataContainer
	{
		private Hashtable permissionSet = new Hashtable(StringComparer.OrdinalIgnoreCase);
		private List<SectionMembership> sectionMembership;
		private bool hasMembershipChanges;
		private List<Section> sections = new List<Section>();
		private string owners = string.Empty;

		protected Section()
		{
			SectionID = -1;
			ParentID = 0;
			GroupID = -1;
			HubSectionID = -1;
			IsActive = true;
			IsSearchable = true;
			IsPublic = true;
			HasIsPublic = true;
			DateCreated = DateTime.Now;
			MostRecentPostDate = DateTime.MinValue;
			Name = string.Empty;
			Description = string.Empty;
			NewsgroupName = string.Empty;
			NavigateUrl = string.Empty;
			DefaultLanguage = string.Empty;
			ApplicationKey = string.Empty;
			MostRecentPostAuthor = string.Empty;
			MostRecentPostSubject = string.Empty;
			ApplicationType = ApplicationType.Unknown;
		}

		#region Permissions (each application says how)

		/// <summary>
		/// A new, empty permission of the application's kind.
		/// </summary>
		public abstract PermissionBase DefaultRolePermission { get; }

		public abstract AccessCheckDelegate AccessCheck { get; }

		public abstract ValidatePermissionsDelegate ValidatePermissions { get; }

		/// <summary>
		/// What the owners of the section may do besides their roles' permissions; none by default.
		/// </summary>
		public virtual PermissionBase OwnerPermission
		{
			get { return null; }
		}

		/// <summary>
		/// Role name to the permission the role has in this section.
		/// </summary>
		public Hashtable PermissionSet
		{
			get { return permissionSet; }
		}

		/// <summary>
		/// The permission of the user in this section: what any of his roles allows and none of
		/// them denies, plus the owner permission for owners.
		/// </summary>
		public virtual PermissionBase ResolvePermission(User user)
		{
			PermissionBase resolved = DefaultRolePermission;
			Permission allow = 0;
			Permission deny = 0;

			if (user != null)
			{
				foreach (string role in user.Roles)
				{
					PermissionBase p = permissionSet[role] as PermissionBase;
					if (p != null)
					{
						allow |= p.AllowMask;
						deny |= p.DenyMask;
					}
				}

				PermissionBase ownerPermission = OwnerPermission;
				if (ownerPermission != null && IsOwner(user.Username))
					allow |= ownerPermission.AllowMask;
			}

			resolved.AllowMask = allow & ~deny;
			resolved.DenyMask = deny;
			return resolved;
		}

		/// <summary>
		/// What the role may do in this section: its allowed bits less its denied ones; nothing
		/// for a role the section does not list.
		/// </summary>
		public Permission RolePermission(string role)
		{
			PermissionBase p = permissionSet[role] as PermissionBase;
			return p == null ? 0 : p.AllowMask & ~p.DenyMask;
		}

		/// <summary>
		/// The roles that may do any of the given things in this section.
		/// </summary>
		public string[] AllowedRoles(Permission permission)
		{
			ArrayList roles = new ArrayList();
			foreach (string role in permissionSet.Keys)
				if ((RolePermission(role) & permission) != 0)
					roles.Add(role);
			return (string[])roles.ToArray(typeof(string));
		}

		/// <summary>
		/// A section is private when the Everyone role may not view it.
		/// </summary>
		public virtual bool IsPrivate
		{
			get
			{
				PermissionBase everyone = permissionSet[Roles.Everyone] as PermissionBase;
				return everyone == null || !everyone.GetBit(Permission.View);
			}
		}

		public bool IsPublic { get; set; }

		/// <summary>
		/// False when the store holds no IsPublic value for the section.
		/// </summary>
		public bool HasIsPublic { get; set; }

		#endregion

		#region Identity and place

		public int SectionID { get; set; }

		public int SettingsID { get; set; }

		public int ParentID { get; set; }

		public int GroupID { get; set; }

		/// <summary>Name of the section's group among its application's groups (empty when none).</summary>
		public string GroupName
		{
			get
			{
				Group group;
				return CommonDataProvider.Instance().GetGroups(ApplicationType, false).TryGetValue(GroupID, out group) ? group.Name : string.Empty;
			}
		}

		public ApplicationType ApplicationType { get; set; }

		public string ApplicationKey { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public string NewsgroupName { get; set; }

		/// <summary>
		/// An outside address the section links to instead of its own pages.
		/// </summary>
		public string NavigateUrl { get; set; }

		/// <summary>
		/// The address of the section's page; each application builds its own.
		/// </summary>
		public virtual string Url
		{
			get { return NavigateUrl; }
		}

		public string DefaultLanguage { get; set; }

		public int SortOrder { get; set; }

		public DateTime DateCreated { get; set; }

		public byte[] DisplayMask { get; set; }

		public ForumType ForumType { get; set; }

		/// <summary>
		/// The child sections.
		/// </summary>
		public List<Section> Sections
		{
			get { return sections; }
			set { sections = value ?? new List<Section>(); }
		}

		public bool HasChildSections
		{
			get { return sections.Count > 0; }
		}

		/// <summary>
		/// The hub the section belongs to (-1: none).
		/// </summary>
		public int HubSectionID { get; set; }

		public Hub Hub
		{
			get { return HubSectionID > 0 ? Hubs.Components.Hubs.GetHub(HubSectionID, true, true, true) : null; }
		}

		#endregion

		#region Settings

		public bool IsActive { get; set; }

		public bool IsSearchable { get; set; }

		public bool IsModerated { get; set; }

		public bool IsCommunityAggregated { get; set; }

		public bool EnableAnonymousPosting { get; set; }

		public bool EnablePostStatistics { get; set; }

		public ThreadDateFilterMode DefaultThreadDateFilter { get; set; }

		// Settings kept in the extended attributes.

		public bool IsVisible
		{
			get { return GetBool("IsVisible", true); }
			set { SetExtendedAttribute("IsVisible", value.ToString()); }
		}

		public bool EnableThreadStatus
		{
			get { return GetBool("EnableThreadStatus", true); }
			set { SetExtendedAttribute("EnableThreadStatus", value.ToString()); }
		}

		/// <summary>
		/// Whether signed-in users may post without their name shown (besides EnableAnonymousPosting for guests).
		/// </summary>
		public bool EnableAnonymousPostingForUsers
		{
			get { return GetBool("EnableAnonymousPostingForUsers", false); }
			set { SetExtendedAttribute("EnableAnonymousPostingForUsers", value.ToString()); }
		}

		public bool EnablePostPoints
		{
			get { return GetBool("EnablePostPoints", true); }
			set { SetExtendedAttribute("EnablePostPoints", value.ToString()); }
		}

		public bool BlockSpamFeedbackNotifications
		{
			get { return GetBool("BlockSpamFeedbackNotifications", false); }
			set { SetExtendedAttribute("BlockSpamFeedbackNotifications", value.ToString()); }
		}

		public PostCategorySortBy CategorySortBy
		{
			get { return (PostCategorySortBy)GetInt("CategorySortBy", (int)PostCategorySortBy.Name); }
			set { SetExtendedAttribute("CategorySortBy", ((int)value).ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		}

		public SortOrder CategorySortOrder
		{
			get { return (SortOrder)GetInt("CategorySortOrder", (int)CommunityServer.Components.SortOrder.Ascending); }
			set { SetExtendedAttribute("CategorySortOrder", ((int)value).ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		}

		#endregion

		#region Statistics

		public int TotalPosts { get; set; }

		public int TotalThreads { get; set; }

		public int PostsToModerate { get; set; }

		public int MostRecentPostID { get; set; }

		public int MostRecentThreadID { get; set; }

		public int MostRecentThreadReplies { get; set; }

		public string MostRecentPostAuthor { get; set; }

		public int MostRecentPostAuthorID { get; set; }

		public string MostRecentPostSubject { get; set; }

		public DateTime MostRecentPostDate { get; set; }

		#endregion

		#region Owners and members

		/// <summary>
		/// The owners' usernames, separated by ';' or ','.
		/// </summary>
		public string Owners
		{
			get { return owners; }
			set { owners = value ?? string.Empty; }
		}

		public string[] OwnerArray
		{
			get { return owners.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries); }
		}

		public bool IsOwner(string username)
		{
			foreach (string owner in OwnerArray)
			{
				if (string.Compare(owner.Trim(), username, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}
			return false;
		}

		public void AddOwner(string username)
		{
			if (!string.IsNullOrEmpty(username) && !IsOwner(username))
				owners = owners.Length == 0 ? username : owners + ";" + username;
		}

		/// <summary>
		/// Makes the given users the owners (the Owners list and the owner memberships).
		/// </summary>
		public void SetOwners(string usernames)
		{
			List<User> users = new List<User>();
			foreach (string name in usernames.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				User user = Users.GetUser(0, name.Trim(), false, true);
				if (user != null)
					users.Add(user);
			}
			SetOwners(users);
		}

		public void SetOwners(List<User> users)
		{
			List<SectionMembership> memberships = new List<SectionMembership>();
			foreach (SectionMembership sm in SectionMembership)
			{
				if ((sm.MembershipType & SectionMembershipType.Owner) != SectionMembershipType.Owner)
					memberships.Add(sm);
			}

			List<string> names = new List<string>();
			if (users != null)
			{
				foreach (User user in users)
				{
					names.Add(user.Username);
					memberships.Add(new SectionMembership(SectionID, user.UserID, ApplicationType, SectionMembershipType.Owner));
				}
			}

			owners = string.Join(";", names.ToArray());
			SectionMembership = memberships;
		}

		/// <summary>
		/// The section's memberships, read from the store on first use. Setting them marks them to be
		/// saved with the section.
		/// </summary>
		public List<SectionMembership> SectionMembership
		{
			get
			{
				if (sectionMembership == null)
					sectionMembership = SectionID > 0 ? SectionMemberships.GetSectionMembership(SectionID) : new List<SectionMembership>();
				return sectionMembership;
			}
			set
			{
				sectionMembership = value;
				hasMembershipChanges = true;
			}
		}

		public bool HasMembershipChanges
		{
			get { return hasMembershipChanges; }
		}

		/// <summary>
		/// Forgets the memberships read so far, so the next read gets them from the store again.
		/// </summary>
		public virtual void FlushMembershipCaches()
		{
			if (!hasMembershipChanges)
				sectionMembership = null;
		}

		public bool IsMember(User user, SectionMembershipType membershipType)
		{
			if (user == null || user.IsAnonymous)
				return false;

			foreach (SectionMembership sm in SectionMembership)
			{
				if (sm.UserID == user.UserID && (sm.MembershipType & membershipType) == membershipType)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Whether the user has any membership (owner, manager or member) of the section.
		/// </summary>
		public bool IsMember(int userID)
		{
			foreach (SectionMembership sm in SectionMembership)
			{
				if (sm.UserID == userID && sm.MembershipType != SectionMembershipType.None && (sm.MembershipType & SectionMembershipType.PendingMember) != SectionMembershipType.PendingMember)
					return true;
			}
			return false;
		}

		public List<User> GetUsers(SectionMembershipType membershipType)
		{
			List<int> ids = new List<int>();
			foreach (SectionMembership sm in SectionMembership)
			{
				if ((sm.MembershipType & membershipType) == membershipType && !ids.Contains(sm.UserID))
					ids.Add(sm.UserID);
			}
			return new List<User>(Users.GetUsers(ids));
		}

		#endregion

		#region Viewable content (sections show as content and as containers)

		/// <summary>
		/// The first owner, or null for a section without owners.
		/// </summary>
		public User User
		{
			get
			{
				string[] ownerNames = OwnerArray;
				return ownerNames.Length == 0 ? null : Users.GetUser(ownerNames[0].Trim());
			}
		}

		public DateTime Date
		{
			get { return DateCreated; }
		}

		public Uri Uri
		{
			get { return new Uri(Globals.FullPath(Url)); }
		}

		public virtual string TitleHtml(PostTarget target)
		{
			return Name;
		}

		public virtual string ContentHtml(PostTarget target)
		{
			return Description;
		}

		public IContentContainer Container
		{
			get { return this as IContentContainer; }
		}

		#endregion

		/// <summary>
		/// The section answers for itself and for the hub it belongs to.
		/// </summary>
		public virtual bool GetCurrentRelated<T>(out T relatedObject) where T : class
		{
			relatedObject = this as T;
			if (relatedObject != null)
				return true;

			Hub hub = Hub;
			relatedObject = hub == null || hub == this ? null : hub as T;
			return relatedObject != null;
		}
	}
}
