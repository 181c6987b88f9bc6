using System;
using CommunityServer.Common;
using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.Hubs.Components;
using Valbeto.Common;
using Valbeto.Common.Caching;
using Valbeto.Common.Components;

namespace CommunityServer.Messages
{
	public static class Messaging
	{
		static MessagesDataProvider _provider;
		static int _defaultPageIndex = 0;
		static int _defaultPageSize = 20;

		public static int DefaultPageIndex
		{
			get { return _defaultPageIndex; }
		}

		public static int DefaultPageSize
		{
			get { return _defaultPageSize; }
		}

		public static MessagesDataProvider Provider
		{
			get
			{
				if (_provider == null)
				{
					CSConfiguration config = CSConfiguration.GetConfig();
					CommunityServer.Provider p = config.Providers["MessagesDataProvider"] as CommunityServer.Provider;
					_provider = DataProviders.CreateInstance(p) as MessagesDataProvider;
				}

				return _provider;
			}
		}

		/// <summary>
		/// Retrieves all <see cref="ProfileMessage"/> objects for <paramref name="user"/>.
		/// </summary>
		/// <param name="user">The <see cref="User"/> from which we are to retrieve <see cref="ProfileMessage"/> objects.</param>
		/// <returns>A new <see cref="MessageCollection"/ instance.></returns>
		public static MessageCollection GetProfileMessagesFor(User user)
		{
			return GetProfileMessagesFor(user, _defaultPageIndex, _defaultPageSize);
		}

		/// <summary>
		/// Retrieves a subset of all <see cref="ProfileMessage"/> objects for <paramref name="user"/>.
		/// </summary>
		/// <param name="user">The <see cref="User"/> from which we are to retrieve <see cref="ProfileMessage"/> objects.</param>
		/// <param name="pageIndex">The page index.</param>
		/// <param name="pageSize">The page size.</param>
		/// <returns>A new <see cref="MessageCollection"/ instance.></returns>
		public static MessageCollection GetProfileMessagesFor(User user, int pageIndex, int pageSize)
		{
			ArgumentHelper.AssertNotNull(
				user, "user", ExceptionMessage.NullReferenceArgument);

			return GetProfileMessagesFor(user.UserID, pageIndex, pageSize);
		}

		/// <summary>
		/// Retrieves all <see cref="ProfileMessage"/> objects for the specified user.
		/// </summary>
		/// <param name="userId">The id of the user from which we are to retrieve <see cref="ProfileMessage"/> objects.</param>
		/// <returns>A new <see cref="MessageCollection"/ instance.></returns>
		public static MessageCollection GetProfileMessagesFor(int userId)
		{
			return GetProfileMessagesFor(userId, _defaultPageIndex, _defaultPageSize);
		}

		/// <summary>
		/// Retrieves a subset of all <see cref="ProfileMessage"/> objects for the specified user.
		/// </summary>
		/// <param name="userId">The id of the user from which we are to retrieve <see cref="ProfileMessage"/> objects.</param>
		/// <param name="pageIndex">The page index.</param>
		/// <param name="pageSize">The page size.</param>
		/// <returns>A new <see cref="MessageCollection"/ instance.></returns>
		public static MessageCollection GetProfileMessagesFor(int userId, int pageIndex, int pageSize)
		{
			CSContext context = CSContext.Current;
			if( !context.IsAuthenticated )
				return null;

			ArgumentHelper.AssertGreaterThanZero(
				userId, "userId", ExceptionMessage.PositiveNonZeroId );

			return Provider.GetProfileMessagesFor(userId, pageIndex, pageSize);
		}

		/// <summary>
		/// Retrieves the <see cref="ConversationCollection"/> for the specified <paramref name="user"/>.
		/// </summary>
		/// <param name="user">The user to retrieve <see cref="ConversationCollection"/> for.</param>
		/// <returns>A <see cref="ConversationCollection"/>.</returns>
		public static ConversationCollection GetConversationsFor(User user)
		{
			return GetConversationsFor(user, _defaultPageIndex, _defaultPageSize);
		}

		/// <summary>
		/// Retrieves a subset of the <see cref="ConversationCollection"/> for the specified <paramref name="user"/>.
		/// </summary>
		/// <param name="user">The user to retrieve <see cref="ConversationCollection"/> for.</param>
		/// <param name="pageIndex">The page index.</param>
		/// <param name="pageSize">The page size.</param>
		/// <returns>A <see cref="ConversationCollection"/>.</returns>
		public static ConversationCollection GetConversationsFor(User user, int pageIndex, int pageSize)
		{
			ArgumentHelper.AssertNotNull(
				user, "user", ExceptionMessage.NullReferenceArgument);

			return GetConversationsFor(user.UserID, pageIndex, pageSize);
		}

		/// <summary>
		/// Retrieves the <see cref="ConversationCollection"/> for the specified <paramref name="userId"/>.
		/// </summary>
		/// <param name="userId">The id of the user to retrieve <see cref="ConversationCollection"/> for.</param>
		/// <returns>A <see cref="ConversationCollection"/>.</returns>
		public static ConversationCollection GetConversationsFor(int userId)
		{
			return GetConversationsFor(userId, _defaultPageIndex, _defaultPageSize);
		}

		/// <summary>
		/// Retrieves a subset of the <see cref="ConversationCollection"/> for the specified <paramref name="userId"/>.
		/// </summary>
		/// <param name="userId">The id of the user to retrieve <see cref="ConversationCollection"/> for.</param>
		/// <param name="pageIndex">The page index.</param>
		/// <param name="pageSize">The page Size.</param>
		/// <returns>A <see cref="ConversationCollection"/>.</returns>
		public static ConversationCollection GetConversationsFor(int userId, int pageIndex, int pageSize)
		{
			return GetConversationsFor(new ConversationQuery(){ UserId = userId, PageIndex = pageIndex, PageSize = pageSize }, true);
		}

		public static ConversationCollection GetConversationsFor(ConversationQuery query)
		{
			return GetConversationsFor(query, true);
		}

		/// <summary>
		/// Retrieves a subset of the <see cref="ConversationCollection"/> for the specified <paramref name="userId"/>.
		/// </summary>
		/// <param name="query">The conversation query.</param>
		/// <param name="cacheable">if set to <c>true</c> results will be cached for future queries.</param>
		/// <returns>A <see cref="ConversationCollection"/>.</returns>
		public static ConversationCollection GetConversationsFor(ConversationQuery query, bool cacheable)
		{
			CSContext context = CSContext.Current;
			if( !context.IsAuthenticated )
				return null;

			ArgumentHelper.AssertGreaterThanZero(
				query.UserId, "userId", ExceptionMessage.PositiveNonZeroId );

			User user = context.User;
			if (user.UserID != query.UserId)
				throw new CSException(CSExceptionType.ConversationMessageForbidden);

			string cacheKey = string.Format("ConversationsFor:{0}:{1}:{2}:{3}", query.UserId, query.PageIndex, query.PageSize, query.ReadStatus);
			ConversationCollection rawResults = null;
			ConversationCollection results;

			if (!cacheable)
				CSCache.Remove(cacheKey);
			else
				rawResults = CSCache.Get(cacheKey) as ConversationCollection;

			// split out the caching semantics to add the distributed lock
			if (rawResults == null)
			{
				lock (CSCache.GetCacheEntryLock(cacheKey))
				{
					rawResults = context[cacheKey] as ConversationCollection;
					if (rawResults != null)
						return rawResults;

					// check to see if the item is now in the cache (a different thread was updating at the same time)
					if (cacheable)
					{
						rawResults = CSCache.Get(cacheKey) as ConversationCollection;
						if (rawResults != null)
							return rawResults;
					}

					rawResults = Provider.GetConversationsFor(query);

					if (cacheable)
						CSCache.Insert(cacheKey, rawResults, CSCache.MinuteFactor / 2);
					context[cacheKey] = rawResults;
				}
			}
			// filter as appropriate
			results = new ConversationCollection();
			if (rawResults != null)
			{
				results.TotalCount = rawResults.TotalCount;
				foreach (Conversation c in rawResults)
				{
					if (c.Participants.IsParticipant(user))
						results.Add(c);
				}
			}
			return results;
		}

		public static void MarkConversationRead(Guid conversationId, int userId)
		{
			ArgumentHelper.AssertGreaterThanZero(
				userId, "userId", ExceptionMessage.PositiveNonZeroId );

			Provider.MarkConversationRead(conversationId, userId);
			RemoveConversationsForFromCache(userId);
		}

		public static void RemoveConversationsForFromCache(int userId)
		{
			string key = string.Format("ConversationsFor:{0}:.*?", userId);
			CSCache.RemoveByPattern(key);
		}

		/// <summary>
		/// Retrieves all <see cref="ProfileMessage"/> announcements for <paramref name="user"/>.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <returns>A <see cref="MessageCollection"/>.</returns>
		public static MessageCollection GetProfileAnnouncementsFor(User user)
		{
			return GetProfileAnnouncementsFor(user, _defaultPageIndex, _defaultPageSize);
		}

		/// <summary>
		/// Retrieves a subset of all <see cref="ProfileMessage"/> announcements for <paramref name="user"/>.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="pageIndex">The page index.</param>
		/// <param name="pageSize">The page size.</param>
		/// <returns>A <see cref="MessageCollection"/>.</returns>
		public static MessageCollection GetProfileAnnouncementsFor(User user, int pageIndex, int pageSize)
		{
			ArgumentHelper.AssertNotNull(
				user, "user", ExceptionMessage.NullReferenceArgument);

			return GetProfileAnnouncementsFor(user.UserID, pageIndex, pageSize);
		}

		/// <summary>
		/// Retrieves all <see cref="ProfileMessage"/> announcements for the <paramref name="userId"/>.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns>A <see cref="MessageCollection"/>.</returns>
		public static MessageCollection GetProfileAnnouncementsFor(int userId)
		{
			return GetProfileAnnouncementsFor(userId, _defaultPageIndex, _defaultPageSize);
		}

		/// <summary>
		/// Retrieves a subset of all <see cref="ProfileMessage"/> announcements for the <paramref name="userId"/>.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="pageIndex">The page index.</param>
		/// <param name="pageSize">The page size.</param>
		/// <returns>A <see cref="MessageCollection"/>.</returns>
		public static MessageCollection GetProfileAnnouncementsFor(int userId, int pageIndex, int pageSize)
		{
			return GetProfileAnnouncementsFor(userId, pageIndex, pageSize, true);
		}

		/// <summary>
		/// Retrieves a subset of all <see cref="ProfileMessage"/> announcements for the <paramref name="userId"/>.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="pageIndex">The page index.</param>
		/// <param name="pageSize">The page size.</param>
		/// <param name="cacheable">if set to <c>true</c> results will be cached for future queries.</param>
		/// <returns>A <see cref="MessageCollection"/>.</returns>
		public static MessageCollection GetProfileAnnouncementsFor(int userId, int pageIndex, int pageSize, bool cacheable)
		{
			CSContext context = CSContext.Current;

			ArgumentHelper.AssertGreaterThanZero(
				userId, "userId", ExceptionMessage.PositiveNonZeroId );

			string cacheKey = string.Format("Announcements:{0}:{1}:{2}", userId, pageIndex, pageSize);
			MessageCollection results = null;
			if (!cacheable)
				CSCache.Remove(cacheKey);
			else
				results = CSCache.Get(cacheKey) as MessageCollection;

			// split out the caching semantics to add the distributed lock
			if (results == null)
			{
				lock (CSCache.GetCacheEntryLock(cacheKey))
				{
					results = context[cacheKey] as MessageCollection;
					if (results != null)
						return results;

					// check to see if the item is now in the cache (a different thread was updating at the same time)
					if (cacheable)
					{
						results = CSCache.Get(cacheKey) as MessageCollection;
						if (results != null)
							return results;
					}

					results = Provider.GetProfileAnnouncementsFor(userId, pageIndex, pageSize);
					if (cacheable)
						CSCache.Insert(cacheKey, results, CSCache.MinuteFactor / 2);

					context[cacheKey] = results;
				}
			}
			return results;
		}

		public static void RemoveAnnouncementsFromCache(int userId)
		{
			string key = string.Format("Announcements:{0}:.*?", userId);
			CSCache.RemoveByPattern(key);
		}

		/// <summary>
		/// Retrieves all comments posted to the profile of <paramref name="user"/>.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <returns>A <see cref="MessageCollection"/>.</returns>
		public static MessageCollection GetProfileCommentsFor(User user)
		{
			return GetProfileCommentsFor(user, _defaultPageIndex, _defaultPageSize);
		}

		/// <summary>
		/// Retrieves a subset of all comments posted to the profile of <paramref name="user"/>.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="pageIndex">The page index.</param>
		/// <param name="pageSize">The page size.</param>
		/// <returns>A <see cref="MessageCollection"/>.</returns>
		public static MessageCollection GetProfileCommentsFor(User user, int pageIndex, int pageSize)
		{
			ArgumentHelper.AssertNotNull(
				user, "user", ExceptionMessage.NullReferenceArgument);

			return GetProfileCommentsFor(user.UserID, pageIndex, pageSize);
		}

		/// <summary>
		/// Retrieves all comments posted to the profile of <paramref name="userId"/>.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns>A <see cref="MessageCollection"/>.</returns>
		public static MessageCollection GetProfileCommentsFor(int userId)
		{
			return GetProfileCommentsFor(userId, _defaultPageIndex, _defaultPageSize);
		}

		/// <summary>
		/// Retrieves a subset of all comments posted to the profile of <paramref name="userId"/>.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="pageIndex">The page index.</param>
		/// <param name="pageSize">The page size.</param>
		/// <returns>A <see cref="MessageCollection"/>.</returns>
		public static MessageCollection GetProfileCommentsFor(int userId, int pageIndex, int pageSize)
		{
			return GetProfileCommentsFor(userId, pageIndex, pageSize, true);
		}

		/// <summary>
		/// Retrieves a subset of all comments posted to the profile of <paramref name="userId"/>.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="pageIndex">The page index.</param>
		/// <param name="pageSize">The page size.</param>
		/// <param name="cacheable">if set to <c>true</c> results will be cached for future queries.</param>
		/// <returns>A <see cref="MessageCollection"/>.</returns>
		public static MessageCollection GetProfileCommentsFor(int userId, int pageIndex, int pageSize, bool cacheable)
		{
			CSContext context = CSContext.Current;

			ArgumentHelper.AssertGreaterThanZero(
				userId, "userId", ExceptionMessage.PositiveNonZeroId );

			string cacheKey = string.Format("CommentsFor:{0}:{1}:{2}", userId, pageIndex, pageSize);
			MessageCollection results = null;
			if (!cacheable)
				CSCache.Remove(cacheKey);
			else
				results = CSCache.Get(cacheKey) as MessageCollection;

			// split out the caching semantics to add the distributed lock
			if (results == null)
			{
				lock (CSCache.GetCacheEntryLock(cacheKey))
				{
					results = context[cacheKey] as MessageCollection;
					if (results != null)
						return results;

					// check to see if the item is now in the cache (a different thread was updating at the same time)
					if (cacheable)
					{
						results = CSCache.Get(cacheKey) as MessageCollection;
						if (results != null)
							return results;
					}

					results = Provider.GetProfileCommentsFor(userId, pageIndex, pageSize);
					if (cacheable)
						CSCache.Insert(cacheKey, results, CSCache.MinuteFactor / 2);

					context[cacheKey] = results;
				}
			}
			return results;
		}

		public static void RemoveCommentsForFromCache(int userId)
		{
			string key = string.Format("CommentsFor:{0}:.*?", userId);
			CSCache.RemoveByPattern(key);
		}

		/// <summary>
		/// Retrieves all comments posted by <paramref name="user"/>.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <returns>A <see cref="MessageCollection"/>.</returns>
		public static MessageCollection GetProfileCommentsBy(User user)
		{
			return GetProfileCommentsBy(user, _defaultPageIndex, _defaultPageSize);
		}

		/// <summary>
		/// Retrieves a subset of all comments posted by <paramref name="user"/>.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="pageIndex">The page index.</param>
		/// <param name="pageSize">The page size.</param>
		/// <returns>A <see cref="MessageCollection"/>.</returns>
		public static MessageCollection GetProfileCommentsBy(User user, int pageIndex, int pageSize)
		{
			ArgumentHelper.AssertNotNull(
				user, "user", ExceptionMessage.NullReferenceArgument);

			return GetProfileCommentsBy(user.UserID, pageIndex, pageSize);
		}

		/// <summary>
		/// Retrieves all comments posted by <paramref name="userId"/>.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns>A <see cref="MessageCollection"/>.</returns>
		public static MessageCollection GetProfileCommentsBy(int userId)
		{
			return GetProfileCommentsBy(userId, _defaultPageIndex, _defaultPageSize);
		}

		/// <summary>
		/// Retrieves a subset of all comments posted by <paramref name="userId"/>.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="pageIndex">The page index.</param>
		/// <param name="pageSize">The page size.</param>
		/// <returns>A <see cref="MessageCollection"/>.</returns>
		public static MessageCollection GetProfileCommentsBy(int userId, int pageIndex, int pageSize)
		{
			return GetProfileCommentsBy(userId, pageIndex, pageSize, true);
		}

		/// <summary>
		/// Retrieves a subset of all comments posted by <paramref name="userId"/>.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="pageIndex">The page index.</param>
		/// <param name="pageSize">The page size.</param>
		/// <param name="cacheable">if set to <c>true</c> results will be cached for future queries.</param>
		/// <returns>A <see cref="MessageCollection"/>.</returns>
		public static MessageCollection GetProfileCommentsBy(int userId, int pageIndex, int pageSize, bool cacheable)
		{
			CSContext context = CSContext.Current;

			ArgumentHelper.AssertGreaterThanZero(
				userId, "userId", ExceptionMessage.PositiveNonZeroId );

			string cacheKey = string.Format("CommentsBy:{0}:{1}:{2}", userId, pageIndex, pageSize);
			MessageCollection results = null;
			if (!cacheable)
				CSCache.Remove(cacheKey);
			else
				results = CSCache.Get(cacheKey) as MessageCollection;

			// split out the caching semantics to add the distributed lock
			if (results == null)
			{
				lock (CSCache.GetCacheEntryLock(cacheKey))
				{
					results = context[cacheKey] as MessageCollection;
					if (results != null)
						return results;

					// check to see if the item is now in the cache (a different thread was updating at the same time)
					if (cacheable)
					{
						results = CSCache.Get(cacheKey) as MessageCollection;
						if (results != null)
							return results;
					}

					results = Provider.GetProfileCommentsBy(userId, pageIndex, pageSize);
					if (cacheable)
						CSCache.Insert(cacheKey, results, CSCache.MinuteFactor / 2);

					context[cacheKey] = results;
				}
			}
			return results;
		}

		public static void RemoveCommentsByFromCache(int userId)
		{
			string key = string.Format("CommentsBy:{0}:.*?", userId);
			CSCache.RemoveByPattern(key);
		}

		/// <summary>
		/// Get a set of messages for the profile.
		/// </summary>
		/// <param name="query">The query.</param>
		/// <returns>A <see cref="MessageCollection"/>.</returns>
		public static MessageCollection GetProfileMessages(ProfileMessageQuery query)
		{
			if (query.UserId <= 0)
				return new MessageCollection();
			switch (query.QueryType)
			{
				case ProfileMessageQueryType.AnnouncementsByUser:
					return GetProfileAnnouncementsFor(query.UserId, query.PageIndex, query.PageSize);
				case ProfileMessageQueryType.CommentsByUser:
					return GetProfileCommentsBy(query.UserId, query.PageIndex, query.PageSize);
				default:
					return GetProfileCommentsFor(query.UserId, query.PageIndex, query.PageSize);
			}
			
		}

		/// <summary>
		/// Retrieves all activity messages.
		/// </summary>
		/// <returns><see cref="MessageCollection"/>A collection of activity messages.</returns>
		public static MessageCollection GetActivityMessages()
		{
			return GetActivityMessages(new ActivityMessageQuery() { QueryType = ActivityMessageQueryType.Default });
		}

		public static MessageCollection GetActivityMessages(ActivityMessageQuery query)
		{
			ArgumentHelper.AssertNotNull(
				query, "query", ExceptionMessage.NullReferenceArgument);

			MessageCollection results = new MessageCollection();
			CSContext context = CSContext.Current;

			if (query.PageSize < 1)
				query.PageSize = _defaultPageSize;

			if (query.PageIndex < 0)
				query.PageIndex = _defaultPageIndex;

			string cacheKey = query.GetCacheKey();
			if (!query.IsCacheable)
				CSCache.Remove(cacheKey);
			else
				results = CSCache.Get(cacheKey) as MessageCollection;

			// split out the caching semantics to add the distributed lock
			if (results == null)
			{
				lock (CSCache.GetCacheEntryLock(cacheKey))
				{
					results = context[cacheKey] as MessageCollection;
					if (results != null)
						return results;

					// check to see if the item is now in the cache (a different thread was updating at the same time)
					if (query.IsCacheable)
					{
						results = CSCache.Get(cacheKey) as MessageCollection;
						if (results != null)
							return results;
					}

					switch (query.QueryType)
					{
						case ActivityMessageQueryType.Default:
							results = Provider.GetActivityMessages(query.PageIndex, query.PageSize, query.IncludedActivityMessageTypes);
							break;
						case ActivityMessageQueryType.User:
							ArgumentHelper.AssertGreaterThanZero(
								query.UserId, "query.UserId", ExceptionMessage.PositiveNonZeroId );

							results = Provider.GetActivityMessagesFor(query.UserId, query.PageIndex, query.PageSize, query.IncludedActivityMessageTypes);
							break;
						case ActivityMessageQueryType.Hub:
							ArgumentHelper.AssertNotNull(
								query.Hub, "query.Hub", ExceptionMessage.NullReferenceArgument);

							results = Provider.GetActivityMessagesFor(query.Hub, query.PageIndex, query.PageSize, query.IncludedActivityMessageTypes);
							break;
						case ActivityMessageQueryType.UserHubs:
							ArgumentHelper.AssertGreaterThanZero(
								query.UserId, "query.UserId", ExceptionMessage.PositiveNonZeroId );

							results = Provider.GetActivityMessagesForUserHubs(query.UserId, query.PageIndex, query.PageSize, query.IncludedActivityMessageTypes);
							break;
						case ActivityMessageQueryType.Friends:
							results = Provider.GetFriendsActivityMessagesFor(query.UserId, query.PageIndex, query.PageSize, query.IncludedActivityMessageTypes);                            
							break;
						case ActivityMessageQueryType.UserSiteActivity:
							ArgumentHelper.AssertGreaterThanZero(
								query.UserId, "query.UserId", ExceptionMessage.PositiveNonZeroId );

							results = Provider.GetSiteActivityMessagesFor(query.UserId, query.PageIndex, query.PageSize, query.IncludedActivityMessageTypes);
							break;
					}

					if (query.IsCacheable)
						CSCache.Insert(cacheKey, results, CSCache.MinuteFactor / 2);

					context[cacheKey] = results;
				}
			}
			return results;
		}

		public static void RemoveActivityMessagesFromCache(int userId)
		{
			string key = new ActivityMessageQuery() { UserId = userId }.UserCacheKeyPattern;
			CSCache.RemoveByPattern(key);
		}

		public static void RemoveHubActivityMessagesFromCache(int hubId)
		{
			Hub hub = Hubs.Components.Hubs.GetHub(hubId, true, false, true);
			if (hub != null)
				RemoveActivityMessagesFromCache(hub);
		}

		public static void RemoveActivityMessagesFromCache(Hub hub)
		{
			string key = new ActivityMessageQuery(){ Hub = hub }.HubCacheKeyPattern;
			CSCache.RemoveByPattern(key);
		}

		/// <summary>
		/// Retrieves activity messages for the supplied <paramref name="user"/>.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <returns><see cref="MessageCollection"/>A collection of messages.</returns>
		public static MessageCollection GetActivityMessagesFor(User user)
		{
			ArgumentHelper.AssertNotNull(
				user, "user", ExceptionMessage.NullReferenceArgument);

			return GetActivityMessages(new ActivityMessageQuery() { QueryType = ActivityMessageQueryType.User, UserId = user.UserID});
		}

		public static MessageCollection GetActivityMessagesFor(int userId)
		{
			return GetActivityMessages(new ActivityMessageQuery() { QueryType = ActivityMessageQueryType.User, UserId = userId });
		}

		/// <summary>
		/// Retrieves activity messages for the supplied <paramref name="hub"/>.
		/// </summary>
		/// <param name="hub">The hub.</param>
		/// <returns><see cref="MessageCollection"/>A collection of messages.</returns>
		public static MessageCollection GetActivityMessagesFor(Hub hub)
		{
			ArgumentHelper.AssertNotNull(
				hub, "hub", ExceptionMessage.NullReferenceArgument);

			return GetActivityMessages(new ActivityMessageQuery() { QueryType = ActivityMessageQueryType.Hub, Hub = hub });
		}

		/// <summary>
		/// Retrieves activity messages for any hub that the supplied <paramref name="userId"/> is a part of.
		/// </summary>
		/// <param name="userId"></param>
		/// <returns><see cref="MessageCollection"/>A collection of messages.</returns>
		/// <remarks>Private hubs are excluded.</remarks>
		public static MessageCollection GetActivityMessagesForUserHubs(int userId)
		{
			return GetActivityMessages(new ActivityMessageQuery() { QueryType = ActivityMessageQueryType.UserHubs, UserId = userId });
		}

		/// <summary>
		/// Retrieves activity messages for the friends of the supplied <paramref name="user"/>.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <returns><see cref="MessageCollection"/>A collection of messages.</returns>
		public static MessageCollection GetFriendsActivityMessagesFor(User user)
		{
			ArgumentHelper.AssertNotNull(
				user, "user", ExceptionMessage.NullReferenceArgument);

			return GetFriendsActivityMessagesFor(user.UserID);
		}

		/// <summary>
		/// Retrieves activity messages for the friends of the supplied <paramref name="userId"/>.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns><see cref="MessageCollection"/>A collection of messages.</returns>
		public static MessageCollection GetFriendsActivityMessagesFor(int userId)
		{
			ArgumentHelper.AssertGreaterThanZero(
				userId, "userId", ExceptionMessage.PositiveNonZeroId );

			return GetActivityMessages(new ActivityMessageQuery() {QueryType = ActivityMessageQueryType.Friends, UserId = userId});
		}

		public static ProfileMessage GetProfileAnnouncement(Guid messageId)
		{
			if (!CSContext.Current.IsAuthenticated)
				return null;

			ArgumentHelper.AssertGuidNotEmpty(
				messageId, "messageId", ExceptionMessage.InvalidGuid );

			return Provider.GetProfileAnnouncement(messageId);
		}

		public static void UpdateProfileAnnouncement(ProfileMessage message)
		{
			ArgumentHelper.AssertNotNull(
				message, "message", ExceptionMessage.NullReferenceArgument);

			ArgumentHelper.AssertNotNull(
				message.Author, "message.Author", ExceptionMessage.NullReferenceArgument);


			CSEvents.BeforeMessage(message, ObjectState.Update);
			Provider.UpdateProfileAnnouncement(message);
			RemoveAnnouncementsFromCache(message.Author.UserID);
			CSEvents.AfterMessage(message, ObjectState.Update);
		}

		public static void DeleteProfileAnnouncement(Guid messageId)
		{
			ArgumentHelper.AssertGuidNotEmpty(
				messageId, "messageId", ExceptionMessage.InvalidGuid );

			ProfileMessage message = GetProfileAnnouncement(messageId);
			ArgumentHelper.AssertNotNull(
				message, "message", ExceptionMessage.NullReferenceArgument);

			CSEvents.BeforeMessage(message, ObjectState.Destroy);

			Provider.DeleteProfileAnnouncement(messageId);
			RemoveAnnouncementsFromCache(message.Author.UserID);

			CSEvents.AfterMessage(message, ObjectState.Destroy);
		}

		public static ProfileMessage GetProfileMessage(Guid messageId)
		{
			if (!CSContext.Current.IsAuthenticated)
				return null;

			ArgumentHelper.AssertGuidNotEmpty(
				messageId, "messageId", ExceptionMessage.InvalidGuid );

			return Provider.GetProfileMessage(messageId);
		}

		public static ActivityMessage GetActivityMessage(Guid messageId)
		{
			ArgumentHelper.AssertGuidNotEmpty(
				messageId, "messageId", ExceptionMessage.InvalidGuid );

			return Provider.GetActivityMessage(messageId);
		}

		public static ConversationMessage GetConversationMessage(Guid messageId)
		{
			if (!CSContext.Current.IsAuthenticated)
				return null;

			ArgumentHelper.AssertGuidNotEmpty(
				messageId, "messageId", ExceptionMessage.InvalidGuid );

			return Provider.GetConversationMessage(messageId);
		}

		public static Conversation GetConversation(Guid conversationId)
		{
			ArgumentHelper.AssertGuidNotEmpty(
				conversationId, "conversationId", ExceptionMessage.InvalidGuid );

			if (!CSContext.Current.IsAuthenticated)
				return null;

			Conversation c = Provider.GetConversation(conversationId);
			if (c != null && c.Participants.IsParticipant(CSContext.Current.User))
				return c;
			else if (c != null && !c.Participants.IsParticipant(CSContext.Current.User))
				throw new CSException(CSExceptionType.ConversationMessageForbidden);
			else
				return null;
		}

		public static Conversation GetConversation(ConversationMessage message)
		{
			ArgumentHelper.AssertNotNull(
				message, "message", ExceptionMessage.NullReferenceArgument);

			if (!CSContext.Current.IsAuthenticated)
				return null;

			Conversation c = Provider.GetConversation(message);
			if (c != null && c.Participants.IsParticipant(CSContext.Current.User))
				return c;
			else if (c != null && !c.Participants.IsParticipant(CSContext.Current.User))
				throw new CSException(CSExceptionType.ConversationMessageForbidden);
			else
				return null;
		}

		public static ActivityMessage LogActivityMessage(ActivityMessage message, int? hubId)
		{
			if (!CSContext.Current.SiteSettings.EnableActivityLogging)
				return null;

			ArgumentHelper.AssertNotNull(
				message, "message", ExceptionMessage.NullReferenceArgument);

			ActivityMessageType type = ActivityMessageType.ThirdPartyMessageType;
			try
			{
				type = (ActivityMessageType)Enum.Parse(typeof(ActivityMessageType), message.Type, true);
			}
			catch { }

			if (!CSContext.Current.SiteSettings.IsActivityMessageTypeEnabled((int)type))
				return null;

			if (!message.Author.IsActivityMessageTypeEnabled((int)type))
				return null;

			CSEvents.BeforeMessage(message, ObjectState.Create);
			message = Provider.LogActivityMessage(message, hubId);

			if (hubId != null)
			{
				Hub hub = new Hub();
				hub.SectionID = (int)hubId;
				RemoveActivityMessagesFromCache(hub);
			}

			RemoveActivityMessagesFromCache(message.Author.UserID);
			CSEvents.AfterMessage(message, ObjectState.Create);
			return message;
		}

		private static bool IsActivityMessageTypeEnabled(string settings, int index)
		{
			return settings.Substring(index, 1) == "1";
		}

		/// <summary>
		/// Deletes the activity message.
		/// </summary>
		/// <param name="messageId">The message id.</param>
		public static void DeleteActivityMessage(Guid messageId)
		{
			ArgumentHelper.AssertGuidNotEmpty(
				messageId, "messageId", ExceptionMessage.InvalidGuid );

			ActivityMessage a = GetActivityMessage(messageId);
			if (a == null)
				return;

			User user = CSContext.Current.User;
			if (!user.IsAdministrator && user.UserID != a.Author.UserID)
				return;

			CSEvents.BeforeMessage(a, ObjectState.Destroy);

			Provider.DeleteActivityMessage(messageId);
			RemoveActivityMessagesFromCache(a.Author.UserID);
			RemoveActivityMessagesFromCache(user.UserID);
			if (a.GroupId != null)
				RemoveHubActivityMessagesFromCache((int)a.GroupId);
				
			CSEvents.AfterMessage(a, ObjectState.Destroy);
		}

		/// <summary>
		/// Starts a conversation.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="participantIds">The participant the ids.</param>
		/// <returns></returns>
		public static Conversation StartConversation(ConversationMessage message, int[] participantIds)
		{
			ArgumentHelper.AssertNotNull(
				message, "message", ExceptionMessage.NullReferenceArgument);

			ArgumentHelper.AssertNotNull(
				participantIds, "participantIds", ExceptionMessage.NullReferenceArgument);

			foreach (int participantId in participantIds)
			{
				ArgumentHelper.AssertGreaterThanZero(
					participantId, "participantId", ExceptionMessage.PositiveNonZeroId );
			}

			CSEvents.BeforeMessage(message, ObjectState.Create);
			Conversation conversation = Provider.StartConversation(message, participantIds);

			foreach (int participantId in participantIds)
                            RemoveConversationsForFromCache(participantId);

			CSEvents.AfterMessage(message, ObjectState.Create);
			return conversation;
		}

		/// <summary>
		/// Replies to a conversation.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="conversation">The conversation.</param>
		/// <returns>The <see cref="Conversation"/>.</returns>
		public static Conversation ReplyToConversation(ConversationMessage message, Conversation conversation)
		{
			ArgumentHelper.AssertNotNull(
				message, "message", ExceptionMessage.NullReferenceArgument);
			ArgumentHelper.AssertNotNull(
				conversation, "conversation", ExceptionMessage.NullReferenceArgument);

			CSEvents.BeforeMessage(message, ObjectState.Create);
			conversation = Provider.ReplyToConversation(message, conversation);

			foreach (User user in conversation.Participants)
				RemoveConversationsForFromCache(user.UserID);

			CSEvents.AfterMessage(message, ObjectState.Create);
			return conversation;
		}

		/// <summary>
		/// Publishes the profile message.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="userId">The user id.</param>
		/// <returns>The message.</returns>
		public static ProfileMessage PublishProfileMessage(ProfileMessage message, int userId)
		{
			ArgumentHelper.AssertNotNull(
				message, "message", ExceptionMessage.NullReferenceArgument);

			ArgumentHelper.AssertGreaterThanZero(
				userId, "userId", ExceptionMessage.PositiveNonZeroId );

			CSEvents.BeforeMessage(message, ObjectState.Create);
			message = Provider.PublishProfileMessage(message, userId);
			if (userId == message.Author.UserID)
				RemoveAnnouncementsFromCache(userId);
			else
			{
				RemoveCommentsForFromCache(userId);
				RemoveCommentsByFromCache(message.Author.UserID);
			}
			CSEvents.AfterMessage(message, ObjectState.Create);
			return message;
		}

		/// <summary>
		/// Removes the participant from the conversation.
		/// </summary>
		/// <param name="conversation">The conversation.</param>
		/// <param name="participant">The participant.</param>
		public static void RemoveParticipantFromConversation(Conversation conversation, User participant)
		{
			ArgumentHelper.AssertNotNull(
				conversation, "conversation", ExceptionMessage.NullReferenceArgument);

			ArgumentHelper.AssertNotNull(
				participant, "participant", ExceptionMessage.NullReferenceArgument);

			Provider.RemoveParticipantFromConversation(conversation.Id, participant.UserID);
			RemoveConversationsForFromCache(participant.UserID);
			foreach (User user in conversation.Participants)
				RemoveConversationsForFromCache(user.UserID);
		}

		/// <summary>
		/// Destroys the profile message.
		/// </summary>
		/// <param name="messageId">The message id.</param>
		/// <param name="userId">The user id.</param>
		public static void DeleteProfileComment(Guid messageId, int userId)
		{
			ArgumentHelper.AssertGuidNotEmpty(
				messageId, "messageId", ExceptionMessage.InvalidGuid );

			ArgumentHelper.AssertGreaterThanZero(
				userId, "userId", ExceptionMessage.PositiveNonZeroId);

			ProfileMessage message = GetProfileMessage(messageId);
			ArgumentHelper.AssertNotNull(
				message, "message", ExceptionMessage.NullReferenceArgument);

			int profileUserId = message.Author.UserID;

			CSEvents.BeforeMessage(message, ObjectState.Destroy);

			Provider.DeleteProfileComment(messageId, userId);
			
			RemoveCommentsForFromCache(userId);
			RemoveCommentsByFromCache(profileUserId);

			CSEvents.AfterMessage(message, ObjectState.Destroy);
		}
	}
}
