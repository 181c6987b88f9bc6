/*
 * Converts between the platform's message objects and the web-service serialized forms, in both
 * directions. The list readers parse the caller's query option strings into a page index and size,
 * fetch one page of messages from Messaging or from a Conversation, and wrap the page with its
 * paging values. Each item goes through a per-item converter that turns the author into user info
 * via UsersFactory. The Populate methods go the other way: they copy only the non-null fields of a
 * serialized message onto an existing platform message, so a partial object changes only the
 * fields it carries.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Messages;
using CommunityServer.Hubs.Components;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Groups;
using CommunityServer.WebServices.Serialization.Membership;
using CommunityServer.WebServices.Services.Membership;
using CommunityServer.WebServices.Services.Groups;

namespace CommunityServer.WebServices.Services.Common {

    public class MessagesFactory	{
		
	    /// <summary>
	    /// The private constructor means the type is used only through its static members.
	    /// </summary>
	    private MessagesFactory()
	    {
	    }

        //Get Messages

        public static ProfileAnnouncementListSerialized GetAnnouncements(User csUser, List<String> queryOptions)
		{
			// PagedQuerySerialized turns the raw option strings into PageIndex and PageSize, and
			// this same pair is used both for the fetch and for the values echoed back in the
			// result.
			PagedQuerySerialized pagedQuery = new PagedQuerySerialized(queryOptions);
			ProfileAnnouncementListSerialized return_announcementList = new ProfileAnnouncementListSerialized();
			
			MessageCollection csAnnouncements = Messaging.GetProfileAnnouncementsFor(csUser.UserID, pagedQuery.PageIndex, pagedQuery.PageSize);

			// TotalCount is read from the fetched collection, while PageIndex and PageSize repeat
			// the request, so a caller can tell from them whether more pages exist.
			return_announcementList.TotalCount = csAnnouncements.TotalCount;
			return_announcementList.PageIndex = pagedQuery.PageIndex;
			return_announcementList.PageSize = pagedQuery.PageSize;
			
			List<ProfileAnnouncementSerialized> list_announcements = new List<ProfileAnnouncementSerialized>();
			// Each message, whatever its MessageBase subtype, is mapped into a fresh
			// ProfileAnnouncementSerialized, and the order of the fetched collection is kept in
			// Items.
			foreach (MessageBase csMessage in csAnnouncements)
				list_announcements.Add(GetProfileAnnouncement(csMessage));
			return_announcementList.Items = list_announcements.ToArray();
			
			return return_announcementList;
		}

        /// <summary>
        /// Fetches the profile comments for the given user's UserID, using the same paging and
        /// mapping steps as GetAnnouncements.
        /// </summary>
        public static ProfileCommentListSerialized GetComments(User csUser, List<String> queryOptions)
		{
			PagedQuerySerialized pagedQuery = new PagedQuerySerialized(queryOptions);
			ProfileCommentListSerialized return_commentList = new ProfileCommentListSerialized();
			
			MessageCollection csComments = Messaging.GetProfileCommentsFor(csUser.UserID, pagedQuery.PageIndex, pagedQuery.PageSize);

			return_commentList.TotalCount = csComments.TotalCount;
			return_commentList.PageIndex = pagedQuery.PageIndex;
			return_commentList.PageSize = pagedQuery.PageSize;
			
			List<ProfileCommentSerialized> list_comments = new List<ProfileCommentSerialized>();
			foreach (MessageBase csMessage in csComments)
				list_comments.Add(GetProfileComment(csMessage));
			return_commentList.Items = list_comments.ToArray();
			
			return return_commentList;
		}

        /// <summary>
        /// Here the target comes from the query options themselves. Exactly one of UserId and
        /// AuthorId must be present: none, or both, throws ArgumentException before any fetch.
        /// UserId picks comments for that profile through GetProfileCommentsFor, and AuthorId picks
        /// comments by that user through GetProfileCommentsBy.
        /// </summary>
        public static ProfileCommentListSerialized GetComments(List<String> queryOptions)
        {
            ProfileCommentQuerySerialized pagedQuery = new ProfileCommentQuerySerialized(queryOptions);
            if (pagedQuery.UserId == null && pagedQuery.AuthorId == null)
                throw new ArgumentException("A ProfileCommentQuery must contain either a UserId or AuthorId");
            if(pagedQuery.UserId != null && pagedQuery.AuthorId != null)
                throw new ArgumentException("A ProfileCommentQuery cannot contain both a UserId and an AuthorId");
            ProfileCommentListSerialized return_commentList = new ProfileCommentListSerialized();

            // This empty collection is always replaced, because the checks above leave exactly one
            // of the two branches below to run.
            MessageCollection csComments = new MessageCollection();
            if (pagedQuery.UserId != null)
                csComments = Messaging.GetProfileCommentsFor((int)pagedQuery.UserId, pagedQuery.PageIndex, pagedQuery.PageSize);
            if (pagedQuery.AuthorId != null)
                csComments = Messaging.GetProfileCommentsBy((int)pagedQuery.AuthorId, pagedQuery.PageIndex, pagedQuery.PageSize);
            

            return_commentList.TotalCount = csComments.TotalCount;
            return_commentList.PageIndex = pagedQuery.PageIndex;
            return_commentList.PageSize = pagedQuery.PageSize;

            List<ProfileCommentSerialized> list_comments = new List<ProfileCommentSerialized>();
            foreach (MessageBase csMessage in csComments)
                list_comments.Add(GetProfileComment(csMessage));
            return_commentList.Items = list_comments.ToArray();

            return return_commentList;
        }

		/// <summary>
		/// Unlike the profile readers, the page is fetched through the conversation object, with a
		/// query built from its Id and the requested paging.
		/// </summary>
		public static ConversationMessageListSerialized GetConversationMessages(Conversation csConversation, List<String> queryOptions)
		{
			PagedQuerySerialized pagedQuery = new PagedQuerySerialized(queryOptions);
			ConversationMessageListSerialized return_messageList = new ConversationMessageListSerialized();

			ConversationMessageQuery query = new ConversationMessageQuery();
			query.ConversationId = csConversation.Id;
			query.PageIndex = pagedQuery.PageIndex;
			query.PageSize = pagedQuery.PageSize;
			// The returned collection supplies both TotalCount and the items mapped below.
			MessageCollection csMessages = csConversation.GetConversationMessages(query);

			return_messageList.TotalCount = csMessages.TotalCount;
			return_messageList.PageIndex = pagedQuery.PageIndex;
			return_messageList.PageSize = pagedQuery.PageSize;
			
			List<ConversationMessageSerialized> list_message = new List<ConversationMessageSerialized>();
			foreach (MessageBase csMessage in csMessages)
				list_message.Add(GetConversationMessage(csMessage));
			return_messageList.Items = list_message.ToArray();
			
			return return_messageList;
		}

		/// <summary>
		/// The one-argument overloads create a new serialized object, while the two-argument forms
		/// fill and return the instance they are given.
		/// </summary>
		public static ProfileCommentSerialized GetProfileComment(MessageBase csMessage)
		{
			return GetProfileComment(csMessage, new ProfileCommentSerialized());
		}
		
		public static ProfileCommentSerialized GetProfileComment(MessageBase csMessage, ProfileCommentSerialized message)
		{
			// The author becomes user info through UsersFactory rather than being copied as a full
			// User. The other four fields are copied as they are.
			message.Author		= UsersFactory.GetUserInfo(csMessage.Author);
			message.Body		= csMessage.Body;
			message.DateCreated = csMessage.DateCreated;
			message.Id			= csMessage.Id;
			message.Subject		= csMessage.Subject;
			return message;
		}

		public static ProfileAnnouncementSerialized GetProfileAnnouncement(MessageBase csMessage)
		{
			return GetProfileAnnouncement(csMessage, new ProfileAnnouncementSerialized());
		}
		
		public static ProfileAnnouncementSerialized GetProfileAnnouncement(MessageBase csMessage, ProfileAnnouncementSerialized message)
		{
			// Same field mapping as GetProfileComment, for announcements.
			message.Author		= UsersFactory.GetUserInfo(csMessage.Author);
			message.Body		= csMessage.Body;
			message.DateCreated = csMessage.DateCreated;
			message.Id			= csMessage.Id;
			message.Subject		= csMessage.Subject;
			return message;
		}

		public static ConversationMessageSerialized GetConversationMessage(MessageBase csMessage)
		{
			return GetConversationMessage(csMessage, new ConversationMessageSerialized());
		}
		
		public static ConversationMessageSerialized GetConversationMessage(MessageBase csMessage, ConversationMessageSerialized message)
		{
			// Same field mapping as the profile readers, for conversation messages.
			message.Author		= UsersFactory.GetUserInfo(csMessage.Author);
			message.Body		= csMessage.Body;
			message.DateCreated = csMessage.DateCreated;
			message.Id			= csMessage.Id;
			message.Subject		= csMessage.Subject;
			return message;
		}

        public static ActivityMessageSerialized GetActivityMessage(MessageBase csMessage)
        {
            return GetActivityMessage(csMessage, new ActivityMessageSerialized());
        }

        /// <summary>
        /// csMessage is cast to ActivityMessage, so passing any other MessageBase subtype throws
        /// InvalidCastException. Subject is not copied here, but Type is.
        /// </summary>
        public static ActivityMessageSerialized GetActivityMessage(MessageBase csMessage, ActivityMessageSerialized message)
        {
            message.Author = UsersFactory.GetUserInfo(csMessage.Author);
            message.Body = csMessage.Body;
            message.DateCreated = csMessage.DateCreated;
            message.Id = csMessage.Id;
            message.Type = ((ActivityMessage)csMessage).Type;
            // Group info is attached only when GroupId has a value greater than zero. A null, zero
            // or negative GroupId leaves GroupInfo as the caller supplied it.
            if (((ActivityMessage)csMessage).GroupId != null && ((ActivityMessage)csMessage).GroupId > 0)
                message.GroupInfo = GroupsFactory.GetGroupInfo((int)((ActivityMessage)csMessage).GroupId, new GroupInfoSerialized());

            return message;
        }

        /// <summary>
        /// Each field is copied only when it is non-null, so a serialized message holding only Body
        /// changes only Body. An empty string is not null, so an empty Body or Subject does
        /// overwrite.
        /// </summary>
        public static MessageBase PopulateMessageBasefromMessage(MessageBase csMessage, ConversationMessageSerialized message)
		{
			if(message.Author != null)
			{
                // The author is looked up by Id through Users.GetUser. If no user is found, the
                // message keeps its existing author rather than losing it.
                User au = Users.GetUser(message.Author.Id, false);
				if(au != null)
					csMessage.Author = au;
			}
			if(message.Body != null)
				csMessage.Body = message.Body;
			// DateCreated and Id are nullable on the serialized side and are cast only after the
			// null check, so missing values never overwrite the stored ones.
			if(message.DateCreated != null)
				csMessage.DateCreated = (DateTime)message.DateCreated;
			if(message.Id != null)
				csMessage.Id = (Guid)message.Id;
			if(message.Subject != null)
				csMessage.Subject = message.Subject;
			return csMessage;
		}

        /// <summary>
        /// Same partial copy as the conversation overload, for profile comments.
        /// </summary>
        public static MessageBase PopulateMessageBasefromMessage(MessageBase csMessage, ProfileCommentSerialized message)
		{
			if(message.Author != null)
			{
                User au = Users.GetUser(message.Author.Id, false);
				if(au != null)
					csMessage.Author = au;
			}
			if(message.Body != null)
				csMessage.Body = message.Body;
			if(message.DateCreated != null)
				csMessage.DateCreated = (DateTime)message.DateCreated;
			if(message.Id != null)
				csMessage.Id = (Guid)message.Id;
			if(message.Subject != null)
				csMessage.Subject = message.Subject;
			return csMessage;
		}

		/// <summary>
		/// Same partial copy as the conversation overload, for profile announcements.
		/// </summary>
		public static MessageBase PopulateMessageBasefromMessage(MessageBase csMessage, ProfileAnnouncementSerialized message)
		{
			if(message.Author != null)
			{
                User au = Users.GetUser(message.Author.Id, false);
				if(au != null)
					csMessage.Author = au;
			}
			if(message.Body != null)
				csMessage.Body = message.Body;
			if(message.DateCreated != null)
				csMessage.DateCreated = (DateTime)message.DateCreated;
			if(message.Id != null)
				csMessage.Id = (Guid)message.Id;
			if(message.Subject != null)
				csMessage.Subject = message.Subject;
			return csMessage;
		}

        /// <summary>
        /// Partial copy for activity messages. Subject is not handled, and group and Type follow
        /// their own rules below.
        /// </summary>
        public static ActivityMessage PopulateActivityMessagefromMessage(ActivityMessage csMessage, ActivityMessageSerialized message)
        {
            if (message.Author != null)
            {
                User au = Users.GetUser(message.Author.Id, false);
                if (au != null)
                    csMessage.Author = au;
            }
            if (message.Body != null)
                csMessage.Body = message.Body;
            if (message.DateCreated != null)
                csMessage.DateCreated = (DateTime)message.DateCreated;
            if (message.Id != null)
                csMessage.Id = (Guid)message.Id;

            if (message.GroupInfo != null)
            {
                // The serialized GroupInfo.Id is resolved to a Hub, and the stored GroupId becomes
                // that hub's SectionID. An unknown hub leaves GroupId unchanged.
                Hub group = CommunityServer.Hubs.Components.Hubs.GetHub(message.GroupInfo.Id);
                if (group != null)
                    csMessage.GroupId = group.SectionID;
            }

            // Type uses IsNullOrEmpty rather than a null check, so an empty Type keeps the stored
            // value, while an empty Body would overwrite it.
            if (!String.IsNullOrEmpty(message.Type))
                csMessage.Type = message.Type;

            return csMessage;
        }

        /// <summary>
        /// The four activity readers differ only in QueryType and scope. User and Friends set
        /// UserId, Group sets Hub, and All sets neither. Paging and mapping are the same in all
        /// four.
        /// </summary>
        public static ActivityMessageListSerialized GetActivityMessages(User csUser, List<String> queryOptions)
        {
            PagedQuerySerialized pagedQuery = new PagedQuerySerialized(queryOptions);
            ActivityMessageListSerialized return_messageList = new ActivityMessageListSerialized();

			ActivityMessageQuery query = new ActivityMessageQuery();
			query.PageIndex = pagedQuery.PageIndex;
			query.PageSize = pagedQuery.PageSize;
			query.QueryType = ActivityMessageQueryType.User;
            query.UserId = csUser.UserID;

            // Messaging.GetActivityMessages selects by QueryType, so QueryType and the matching
            // scope field must be set before this call.
            MessageCollection csMessages = Messaging.GetActivityMessages(query);

            return_messageList.TotalCount = csMessages.TotalCount;
            return_messageList.PageIndex = pagedQuery.PageIndex;
            return_messageList.PageSize = pagedQuery.PageSize;

            List<ActivityMessageSerialized> message_list = new List<ActivityMessageSerialized>();
            // Typing the loop variable as ActivityMessage casts each element, so any element of
            // another subtype throws InvalidCastException. Each element is mapped into a new
            // ActivityMessageSerialized.
            foreach (ActivityMessage message in csMessages)
                message_list.Add(GetActivityMessage(message, new ActivityMessageSerialized()));
            return_messageList.Items = message_list.ToArray();

            return return_messageList;
        }

		/// <summary>
		/// Same as the user reader but with QueryType Friends, still keyed by the given user's
		/// UserID.
		/// </summary>
		public static ActivityMessageListSerialized GetActivityMessagesForFriends(User csUser, List<String> queryOptions)
		{
			PagedQuerySerialized pagedQuery = new PagedQuerySerialized(queryOptions);
			ActivityMessageListSerialized return_messageList = new ActivityMessageListSerialized();

			ActivityMessageQuery query = new ActivityMessageQuery();
			query.PageIndex = pagedQuery.PageIndex;
			query.PageSize = pagedQuery.PageSize;
			query.QueryType = ActivityMessageQueryType.Friends;
            query.UserId = csUser.UserID;

            MessageCollection csMessages = Messaging.GetActivityMessages(query);

			return_messageList.TotalCount = csMessages.TotalCount;
			return_messageList.PageIndex = pagedQuery.PageIndex;
			return_messageList.PageSize = pagedQuery.PageSize;
			
			List<ActivityMessageSerialized> message_list = new List<ActivityMessageSerialized>();
			// The same per-element cast and mapping as the user reader applies to this friends
			// page.
			foreach (ActivityMessage message in csMessages)
				message_list.Add(GetActivityMessage(message, new ActivityMessageSerialized()));
			return_messageList.Items = message_list.ToArray();
			
			return return_messageList;
		}

        /// <summary>
        /// Scopes the activity query to a group by setting Hub instead of UserId.
        /// </summary>
        public static ActivityMessageListSerialized GetActivityMessages(Hub hub, List<String> queryOptions)
        {
            PagedQuerySerialized pagedQuery = new PagedQuerySerialized(queryOptions);
            ActivityMessageListSerialized return_messageList = new ActivityMessageListSerialized();

			ActivityMessageQuery query = new ActivityMessageQuery();
			query.PageIndex = pagedQuery.PageIndex;
			query.PageSize = pagedQuery.PageSize;
			query.QueryType = ActivityMessageQueryType.Group;
            query.Hub = hub;

            // With QueryType Group, the page is chosen by the Hub set above, and no UserId is
            // involved.
            MessageCollection csMessages = Messaging.GetActivityMessages(query);

            return_messageList.TotalCount = csMessages.TotalCount;
            return_messageList.PageIndex = pagedQuery.PageIndex;
            return_messageList.PageSize = pagedQuery.PageSize;

            List<ActivityMessageSerialized> message_list = new List<ActivityMessageSerialized>();
            foreach (ActivityMessage message in csMessages)
                message_list.Add(GetActivityMessage(message, new ActivityMessageSerialized()));
            return_messageList.Items = message_list.ToArray();

            return return_messageList;
        }

		/// <summary>
		/// Requests activity across all scopes, with only paging set on the query.
		/// </summary>
		public static ActivityMessageListSerialized GetActivityMessages(List<String> queryOptions)
        {
			PagedQuerySerialized pagedQuery = new PagedQuerySerialized(queryOptions);
			ActivityMessageListSerialized return_messageList = new ActivityMessageListSerialized();

			ActivityMessageQuery query = new ActivityMessageQuery();
			query.PageIndex = pagedQuery.PageIndex;
			query.PageSize = pagedQuery.PageSize;
			query.QueryType = ActivityMessageQueryType.All;

			MessageCollection csMessages = Messaging.GetActivityMessages(query);

			return_messageList.TotalCount = csMessages.TotalCount;
			return_messageList.PageIndex = pagedQuery.PageIndex;
			return_messageList.PageSize = pagedQuery.PageSize;

			List<ActivityMessageSerialized> message_list = new List<ActivityMessageSerialized>();
			// An empty page still returns a list object, with an empty Items array and the
			// TotalCount reported by the collection.
			foreach(ActivityMessage message in csMessages)
				message_list.Add(GetActivityMessage(message, new ActivityMessageSerialized()));
			return_messageList.Items = message_list.ToArray();

			return return_messageList;
		}
    }
}
