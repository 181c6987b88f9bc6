/*
 * Represents a discussion forum section and keeps most of its settings as string extended
 * attributes, read and written through GetExtendedAttribute and SetExtendedAttribute. The allowed
 * thread types and the allowed embedding domains are parsed from those attributes on first use and
 * held in private fields. The AllowedThreadTypes setter and AddEmbeddingDomain set those fields to
 * null, so the next read parses the new value. Permission, favorites, tag and search behaviour is
 * handed to ForumPermission, Favorites, Tags and SearchProvider, keyed by SectionID. PrivateForum
 * is a subclass with section ID 0 that always reports itself private.
 */
using System;
using System.Collections.ObjectModel;

using CommunityServer.Components;
using System.Text;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// Summary description for Forum.
	/// </summary>
	public class Forum : Section, CommunityServer.Components.IFavorableContent, IViewableContent, ITagsContainer, IContentContainer
	{
		/// <summary>KB of the forum's attachments in the attachment storage folder ("{site}.{forum}.*").</summary>
		public long DiskUsage
		{
			get
			{
				// Attachments for all forums share one folder, and this forum's files are picked
				// by the "{SettingsID}.{SectionID}.*" name pattern; for settings 1 and section 7,
				// only files named "1.7.*" are summed.
				string location = ForumConfiguration.Instance().AttachmentSettings.CalculateFileSystemStorageLocation();
				long bytes = 0;
				// A missing folder yields 0 instead of an exception.
				if (System.IO.Directory.Exists(location))
					foreach (string file in System.IO.Directory.GetFiles(location, string.Format("{0}.{1}.*", SettingsID, SectionID)))
						bytes += new System.IO.FileInfo(file).Length;
				// Integer division truncates to whole kilobytes: 1536 bytes gives 1, and any total
				// under 1024 bytes gives 0.
				return bytes / 1024;
			}
		}

		private Collection<ThreadType> _allowedThreadTypes;
		private string[] _embeddingDomains;


		#region Constructors

		public Forum()
		{}

		/// <summary>
		/// Constructs a new forum for the specified sectionID
		/// </summary>
		public Forum(int forumID) : this()
		{
			this.SectionID = forumID;
		}

		#endregion

		public override string Url
		{
			get
			{
                // A forum attached to a hub gets the hub's URL, built from its ApplicationKey; any
                // other forum's URL is built from its SectionID.
                if (this.Hub == null)
                    return ForumUrls.Instance().Forum(this.SectionID);
                else
				    return ForumUrls.Instance().HubForum(this.Hub.ApplicationKey);
			}
		}

		/// <summary>
		/// True if the current User has read the stats
		/// </summary>
		public bool HasRead
		{
			get
			{
				return ForumFormatter.HasRead(this);
			}
		}

		public override PermissionBase DefaultRolePermission
		{
			get	{return new ForumPermission();}
		}

		public override AccessCheckDelegate AccessCheck
		{
			get { return new AccessCheckDelegate(ForumPermission.AccessCheck);}
		}

		public override ValidatePermissionsDelegate ValidatePermissions
		{
			get	{return new ValidatePermissionsDelegate(ForumPermission.Validate);}
		}


        public override bool IsPrivate
        {
            get
            {
                // A forum counts as private when the anonymous user cannot be obtained or lacks
                // Read permission on it. Visibility therefore follows the anonymous role's
                // permissions, not a stored flag.
                User anonymousUser = Users.GetAnonymousUser(true);
                return anonymousUser == null || !Permissions.ValidatePermissions(this, Permission.Read, anonymousUser);
            }
        }

        public Collection<ThreadType> AllowedThreadTypes
        {
            get
            {
                // The parsed list stays cached in the field until the setter clears it.
                if (_allowedThreadTypes == null)
                {
                    _allowedThreadTypes = new Collection<ThreadType>();

                    string value = GetExtendedAttribute("AllowedThreadTypes");

                    // With no stored value, the default is Question (only when EnableThreadStatus
                    // is on) followed by Regular, and this default is cached as well.
                    if (string.IsNullOrEmpty(value))
                    {
                        if (EnableThreadStatus)
                            _allowedThreadTypes.Add(ThreadType.Question);

                        _allowedThreadTypes.Add(ThreadType.Regular);

                        return _allowedThreadTypes;
                    }

                    // The value is stored as enum names joined by ':', so "Question:Regular" gives
                    // two entries. Empty segments are skipped, and a name that is not a ThreadType
                    // member makes Enum.Parse throw.
                    string[] types = value.Split(':');
                    Type enumType = typeof(ThreadType);

                    for (int i = 0; i < types.Length; i++)
                    {
                        if(!string.IsNullOrEmpty(types[i]))
                            _allowedThreadTypes.Add((ThreadType)Enum.Parse(enumType, types[i]));
                    }
                }
                return _allowedThreadTypes;
            }
            set
            {
                // A null or empty collection is ignored and the stored value stays unchanged, so
                // this setter cannot return the list to its default.
                if (value != null && value.Count > 0)
                {
                    // Clearing the cached list makes the getter parse the new attribute value on
                    // the next read.
                    _allowedThreadTypes = null;

                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < value.Count; i++)
                    {
                        sb.Append(value[i].ToString());

                        // The separator goes only between entries, so [Question, Regular] is
                        // stored as "Question:Regular".
                        if (i + 1 != value.Count)
                            sb.Append(':');
                    }
                    SetExtendedAttribute("AllowedThreadTypes", sb.ToString());
                }
            }
        }

		public ThreadStatus DefaultThreadStatusValue
		{
			get
			{
				// Any failure, including a missing attribute or non-numeric text, falls back to
				// ThreadStatus.None.
				try
				{
					return (ThreadStatus)int.Parse(GetExtendedAttribute("DefaultThreadStatusValue"));
				}
				catch
				{
					return ThreadStatus.None;
				}
			}
			set
			{
				SetExtendedAttribute("DefaultThreadStatusValue", ((int)value).ToString());
			}
		}

	    public bool EnableModerateNotifications
		{
			get
			{
				// Missing or unparsable text reads as false. The setter stores "True" or "False",
				// which bool.Parse accepts.
				try
				{
					return bool.Parse(GetExtendedAttribute("EnableModerateNotifications"));
				}
				catch
				{
					return false;
				}
			}
			set
			{
				SetExtendedAttribute("EnableModerateNotifications", value.ToString());
			}
		}

		public bool EnableEmbedding
		{
			get { return GetBool("EnableEmbedding", false); }
			set { SetExtendedAttribute("EnableEmbedding", value.ToString()); }
		}

		public string[] AllowedEmbeddingDomains
		{
			get
			{
				// The array is parsed on first read from the newline-separated EmbeddingDomains
				// attribute.
				if (_embeddingDomains == null)
					ParseEmbeddingDomains();
				return _embeddingDomains;
			}
		}

		public void AddEmbeddingDomain(string url)
		{
			url = url.ToLower();
			if (!url.StartsWith("http://") && !url.StartsWith("https://"))
				url = "http://" + url;
			
			Uri uri = new Uri(url, UriKind.RelativeOrAbsolute);
			string hostName = uri.Host;
			bool isMatch = false;

			// A host that is already listed is not added again.
			foreach (string domain in this.AllowedEmbeddingDomains)
			{
				if (domain == hostName)
				{
					isMatch = true;
					break;
				}
			}

			if (!isMatch)
			{
				string domainList = GetExtendedAttribute("EmbeddingDomains");
				// Hosts are joined with a newline, the separator that ParseEmbeddingDomains splits
				// on.
				if (string.IsNullOrEmpty(domainList))
					SetExtendedAttribute("EmbeddingDomains", hostName);
				else
					SetExtendedAttribute("EmbeddingDomains", domainList + "\n" + hostName);

				// Dropping the cached array makes AllowedEmbeddingDomains parse the updated list
				// on its next read.
				_embeddingDomains = null;
			}
		}

	    public bool IsAllowedThreadType(ThreadType threadType)
	    {
            bool isAllowed = false;
	        // The loop scans the whole list without stopping early and returns true when any entry
	        // equals the requested type.
	        foreach (ThreadType type in AllowedThreadTypes)
	        {
                if (type == threadType)
                    isAllowed = true;
	        }
	        return isAllowed;
	    }

		public void ClearEmbeddingDomains()
		{
			SetExtendedAttribute("EmbeddingDomains", string.Empty);
		}

		private void ParseEmbeddingDomains()
		{
			string allowedDomains = GetExtendedAttribute("EmbeddingDomains");
			// An empty attribute becomes an empty array, which IsAllowedEmbeddingUrl treats as no
			// restriction.
			if (string.IsNullOrEmpty(allowedDomains))
			{
				_embeddingDomains = new string[0];
				return;
			}
			_embeddingDomains = allowedDomains.Split('\n');

		}

		public bool IsAllowedEmbeddingUrl(string url)
		{
			// With no configured domains, every URL is allowed.
			if (AllowedEmbeddingDomains.Length == 0)
				return true;

			if (!url.StartsWith("http://") && !url.StartsWith("https://"))
				url = "http://" + url;
			Uri uri = new Uri(url, UriKind.RelativeOrAbsolute);

			string hostName = uri.Host.ToLower();

			// always allow links to domain
			Uri homeUri = new Uri(Globals.FullPath(SiteUrls.Instance().Home), UriKind.RelativeOrAbsolute);
			if (hostName == homeUri.Host.ToLower())
				return true;

			foreach (string domain in this.AllowedEmbeddingDomains)
			{
				if (domain == hostName)
					return true;
			}
			return false;
		}

		public int EmbeddedThreadUserID
		{
			get 
			{
				// Falls back to the anonymous user's ID when no user ID is stored.
				return this.GetInt("EmbeddedThreadUserID", Users.GetAnonymousUser().UserID);
			}
			set
			{
				SetExtendedAttribute("EmbeddedThreadUserID", value.ToString());
			}
		}

		#region IFavorableContent Members

		string IFavorableContent.FavoriteType
		{
			get {return "Forum";}
		}

		public bool IsFavorite(User user)
		{
			// The forum is a favorite when a Forum-type favorite exists for this SectionID and the
			// user's ID.
			return (Favorites.GetFavorite(FavoriteType.Forum, user.UserID, this.SectionID) != null);
		}

		void IFavorableContent.AddToFavorites(User user)
		{
			Favorites.AddFavorite(new Favorite() {ApplicationType = ApplicationType.Forum, FavoriteType = FavoriteType.Forum, ItemID = this.SectionID, SettingsID = user.SettingsID, UserID = user.UserID});
		}

		void IFavorableContent.RemoveFromFavorites(User user)
		{
			Favorites.DeleteFavorite(FavoriteType.Forum, user.UserID, this.SectionID);
		}

		#endregion

		#region ITagsContainer Members

		Collection<ITag> ITagsContainer.GetTags()
		{
			return Globals.MakeCollection<ITag>(Tags.GetTagsBySection(this.SectionID));
		}

		Collection<ITag> ITagsContainer.GetTags(string[] filterTags)
		{
			return Globals.MakeCollection<ITag>(Tags.GetTagsBySection(this.SectionID, filterTags));
		}

		PagedSet<ITaggableContent> ITagsContainer.GetTaggedContent(string[] filterTags, bool logicallyOrTags, int pageIndex, int pageSize)
		{
			// The search is limited to forum content in this section, plus the hub's section when
			// the forum belongs to a hub. The provider's total count and posts are then wrapped
			// into a page with the requested index and size.
			SearchQuery query = new SearchQuery();
			query.ApplicationTypes = new ApplicationType[] { ApplicationType.Forum };
			query.PageSize = pageSize;
			query.PageIndex = pageIndex;
			query.Tags = filterTags;
			query.LogicallyOrTags = logicallyOrTags;
			query.SectionsToSearch = new int[] { this.SectionID };
			if (this.Hub != null)
				query.HubSectionID = this.Hub.SectionID;
			SearchResultSet srs = SearchProvider.Instance().Search(query);
			return new CommunityServer.Components.PagedSet<ITaggableContent>(pageIndex, pageSize, srs.TotalRecords, srs.Posts);
		}

		#endregion
	}

	/// <summary>
	/// Summary description for PrivateForum.
	/// </summary>
	public class PrivateForum : Forum
	{
		/// <summary>
		/// Passes section ID 0 to the base constructor and sets the application type to forum.
		/// </summary>
		public PrivateForum() : base(0)
		{
			ApplicationType = ApplicationType.Forum;
		}

		/// <summary>
		/// Replaces the permission-based check, so this forum always reports itself private.
		/// </summary>
		public override bool IsPrivate
		{
			get {return true;}
		}
	}
}
