/*
 * Describes one request for activity messages (paging, query kind, user id, optional hub and
 * optional list of message type names) and turns it into a string cache key. GetCacheKey builds
 * the key once and stores it. The two pattern properties give regular-expression key prefixes for
 * finding cached entries of one user, or of one user and hub.
 */
using System;
using System.Collections.ObjectModel;
using CommunityServer.Hubs.Components;
using CommunityServer.Components;

namespace CommunityServer.Messages
{
	public class ActivityMessageQuery
	{
		#region Fields - Public

		public int PageIndex;
		public int PageSize = 10;
		public ActivityMessageQueryType QueryType = ActivityMessageQueryType.Default;
		public int UserId = -1;
		public Hub Hub;
		public bool IsCacheable = true;
		public Collection<string> IncludedActivityMessageTypes;

		#endregion Fields - Public

		#region Fields - Private

		private string _cacheKey;

		#endregion Fields - Private

		#region Properties - Private

		/// <summary>
		/// Returns the hub's SectionID, or -1 when Hub is null, so every key and hub pattern has a
		/// HubId part.
		/// </summary>
		private int HubId
		{
			get
			{
				if (Hub != null)
					return Hub.SectionID;

				return -1;
			}
		}

		#endregion Properties - Private

		#region Methods - Public

		public string GetCacheKey()
		{
			// The key is built on the first call and then reused, so fields changed after that
			// call do not alter it. Example: UserId 5, no Hub, PageSize 10, PageIndex 0, QueryType
			// User and no type list give ActivityMessages:UserId5:HubId-1:PS10:PI0:QTUser:AT0.
			if (_cacheKey == null)
			{
				CSContext csContext = CSContext.Current;

				// The AT part is the hash code of the type collection object, or 0 when it is
				// null.
				_cacheKey = String.Format("ActivityMessages:UserId{0}:HubId{1}:PS{2}:PI{3}:QT{4}:AT{5}",
										  UserId,
                                          HubId,
                                          PageSize,
										  PageIndex,
										  QueryType.ToString(),
										  (IncludedActivityMessageTypes == null) ? 0 : IncludedActivityMessageTypes.GetHashCode()
				);
			}

			return _cacheKey;
		}

		#endregion Methods - Public

		#region Properties - Public

		public string UserCacheKeyPattern
		{
			// Matches every key of this user whatever the hub; the colon after the id keeps
			// UserId5 from matching UserId55.
			get { return String.Format("ActivityMessages:UserId{0}:.*?", UserId); }
		}

        public string HubCacheKeyPattern
        {
            // Narrows the user pattern to one hub, using -1 when Hub is null.
            get { return String.Format("ActivityMessages:UserId{0}:HubId{1}.*?", UserId, HubId); }
        }

		#endregion Properties - Public
	}

	public enum ActivityMessageQueryType
	{
		/// <summary>
		/// Gets current user activity messages
		/// </summary>
		User = 0,
        /// <summary>
        /// Gets current hub activity messages
        /// </summary>
        Hub = 1,
        /// <summary>
		/// Gets an accessing users activity messages from the hub/forums/blogs/galleries/wikis that they are members of
		/// </summary>
		UserHubs = 2,
		/// <summary>
		/// Gets current users friends activity messages
		/// </summary>
		Friends = 3,
		/// <summary>
		/// Timeframe Activity
		/// </summary>
		Default = 4,
		UserSiteActivity = 5,
		// names the web services (032) use: same meanings as above; appended values are new
		All = Default,
		Group = Hub
	}

	/// <summary>
	/// Values start at 1, so a zero ActivityMessageType has no named member.
	/// </summary>
	public enum ActivityMessageType
	{
		NewProfileAnnouncement = 1,
		NewProfileComment = 2,
		NewUser = 3,
		NewBlog = 4,
		NewBlogPost = 5,
		NewBlogComment = 6,
		NewForum = 7,
		NewForumThread = 8,
		NewForumPost = 9,
		NewMediaGallery = 10,
		NewMediaGalleryPost = 11,
		NewMediaGalleryComment = 12,
		NewGroup = 13,
		NewGroupMember = 14,
		NewFriendship = 15,
        NewGroupPage = 16,
        NewUserFile = 17,
        NewUserFolder = 18,
        NewUserAvatar = 19,
        NewWikiPage = 20,
        UpdatedWikiPage = 21,
        NewWikiPageComment = 22,
		ThirdPartyMessageType = 23,
		Status = 24
	}
}

namespace CommunityServer.Messages.Controls
{
	/// <summary>
	/// Numbered apart from the enum of the same name in CommunityServer.Messages: 2 is
	/// CurrentHubActivity here but UserHubs there, so values cannot be converted between them by
	/// number.
	/// </summary>
	public enum ActivityMessageQueryType
	{
		CurrentUserActivity = 0,
		AccessingUserActivity = 1,
		CurrentHubActivity = 2,
		AccessingUsersHubsActivity = 3,
		CurrentUsersFriendsActivity = 4,
		AccessingUsersFriendsActivity = 5,
		SiteActivity = 6,
        SiteActivityForUser = 7
	}
}
