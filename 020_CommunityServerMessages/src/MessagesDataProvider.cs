using System;
using System.Collections.ObjectModel;

namespace CommunityServer.Messages
{
	/// <summary>
	/// Storage contract behind messaging. It covers profile messages and announcements, activity
	/// messages and private conversations. Every profile and activity lookup returns one page of a
	/// MessageCollection, chosen by pageIndex and pageSize.
	/// </summary>
	public abstract class MessagesDataProvider
	{
		/// <summary>
		/// Connection settings for the concrete store. They are settable so a provider instance can
		/// be configured after it is created.
		/// </summary>
		public abstract string ConnectionString { get; set; }
		public abstract string DatabaseOwner { get; set; }

		public abstract ProfileMessage PublishProfileMessage(ProfileMessage message, int userId);

		public abstract ProfileMessage GetProfileMessage(Guid messageId);
		public abstract ProfileMessage GetProfileAnnouncement(Guid messageId);

		public abstract MessageCollection GetProfileMessagesFor(int userId, int pageIndex, int pageSize);
		public abstract MessageCollection GetProfileAnnouncementsFor(int userId, int pageIndex, int pageSize);
		public abstract MessageCollection GetProfileCommentsFor(int userId, int pageIndex, int pageSize);
		public abstract MessageCollection GetProfileCommentsBy(int userId, int pageIndex, int pageSize);

		public abstract void UpdateProfileAnnouncement(ProfileMessage message);
		public abstract void DeleteProfileAnnouncement(Guid messageId);			
		public abstract void DeleteProfileComment(Guid messageId, int userId);
		

		/// <summary>
		/// hubId is null when the activity belongs to no hub. ActivityMessage.LogActivity reaches
		/// this through Messaging with either null or a hub id above zero, and returns whatever
		/// comes back here.
		/// </summary>
		public abstract ActivityMessage LogActivityMessage(ActivityMessage message, int? hubId);
		public abstract void DeleteActivityMessage(Guid messageId);
		public abstract ActivityMessage GetActivityMessage(Guid messageId);
		/// <summary>
		/// includedActivityMessageTypes holds Type values of the [Namespace].[Service].[Action]
		/// form that ActivityMessage.Type uses, naming which activities to include.
		/// </summary>
		public abstract MessageCollection GetActivityMessages(int pageIndex, int pageSize, Collection<string> includedActivityMessageTypes);
		public abstract MessageCollection GetActivityMessagesFor(int userId, int pageIndex, int pageSize, Collection<string> includedActivityMessageTypes);
		public abstract MessageCollection GetSiteActivityMessagesFor(int userId, int pageIndex, int pageSize, Collection<string> includedActivityMessageTypes);
		public abstract MessageCollection GetActivityMessagesForUserHubs(int userId, int pageIndex, int pageSize, Collection<string> includedActivityMessageTypes);
		/// <summary>
		/// Hub-based overload. It shares its name with the user-id overload above, so callers
		/// passing an int bind to the user variant.
		/// </summary>
		public abstract MessageCollection GetActivityMessagesFor(Hubs.Components.Hub hub, int pageIndex, int pageSize, Collection<string> includedActivityMessageTypes);
		public abstract MessageCollection GetFriendsActivityMessagesFor(int userId, int pageIndex, int pageSize, Collection<string> includedActivityMessageTypes);


		/// <summary>
		/// Creates a new <see cref="Conversation"/>. 
		/// </summary>
		/// <param name="message"> First <see cref="ConversationMessage"/> of a <see cref="Conversation"/>.</param>
		public abstract Conversation StartConversation(ConversationMessage message, params int[] participantIds);

		/// <summary>
		/// Create a reply to an existing <see cref="Conversation"/>.
		/// </summary>
		/// <param name="message"><see cref="ConversationMessage"/> in reply to a <see cref="Conversation"/>.</param>
		/// <param name="conversation"><see cref="Conversation"/> which is being replied to.</param>
		/// <returns>Updated <see cref="Conversation"/>.</returns>
		public abstract Conversation ReplyToConversation(ConversationMessage message, Conversation conversation);

		/// <summary>
		/// Retrieve a <see cref="Conversation"/> with all its detail.
		/// </summary>
		/// <returns>Complete <see cref="Conversation"/> without messages</returns>
		public abstract Conversation GetConversation(Guid conversationId);

		/// <summary>
		/// Retrieve the first parent <see cref="Conversation"/> from a <see cref="ConversationMessage"/>
		/// </summary>
		public abstract Conversation GetConversation(ConversationMessage message);

		/// <summary>
		/// Retrieve a <see cref="Conversation"/> based on the criteria defined in a <see cref="ConversationQuery"/>.
		/// </summary>
		/// <param name="query">Search criteria.</param>
		/// <returns>Collection of <see cref="Conversation"/> together with paging data.</returns>
		public abstract ConversationCollection GetConversationsFor(ConversationQuery query);

		/// <summary>
		/// Retrieves a single <see cref="ConversationMessage" /> from the database.
		/// </summary>
		/// <param name="messageId">The unique <see cref="ConversationMessage" /> identifier.</param>
		public abstract ConversationMessage GetConversationMessage(Guid messageId);

		/// <summary>
		/// Remove a participant from a <see cref="Conversation"/>.
		/// </summary>
		/// <param name="conversationId">Unique identifier for a <see cref="Conversation"/>.</param>
		/// <param name="participantId">Unique identifier for a participant.</param>
		public abstract void RemoveParticipantFromConversation(Guid conversationId, int participantId);

		/// <summary>
		/// Marks Conversation read/Unread
		/// </summary>
		/// <param name="conversationId">conversationId</param>
		/// <param name="participantId">participantId</param>
		public abstract void MarkConversationRead(Guid conversationId, int participantId);
		
	}
}
