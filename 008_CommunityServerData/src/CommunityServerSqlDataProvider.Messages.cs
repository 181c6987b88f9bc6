/*
 * Stores and loads profile messages, activity messages and private conversations in SQL Server by
 * calling stored procedures prefixed with the configured database owner. Each write opens its own
 * connection and local transaction, runs one or more private insert or update helpers that share
 * that connection and transaction, and commits. Publish, log and reply then read the saved record
 * back on a fresh connection. Reads run one procedure without a transaction and map each row
 * through a Build...FromDataReader helper; paged reads take the total from an output parameter
 * after the reader closes. Authors and participants are resolved per row through Users.GetUser.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using CommunityServer.Messages;

namespace CommunityServer.Data
{
	/// <summary>
	/// The sql data provider for the message type.
	/// </summary>
	public class MessagesSqlDataProvider : MessagesDataProvider
	{
		/// <summary>
		/// Read by GetSqlConnection every time a method needs a connection; set by the constructor
		/// or the ConnectionString property.
		/// </summary>
		private string _connectionString;
	    public override string ConnectionString
		{
			get { return _connectionString; }
			set { _connectionString = value; }
		}

		/// <summary>
		/// Schema prefix that CreateSprocCommand puts before every procedure name; the constructor
		/// replaces this default with its argument.
		/// </summary>
		private string _databaseOwner = "dbo";
		public override string DatabaseOwner
		{
			get { return _databaseOwner; }
			set { _databaseOwner = value; }
		}

		/// <summary>
		/// Both values take effect on the next call, because each method opens a new connection and
		/// builds its command names only at call time.
		/// </summary>
		public  MessagesSqlDataProvider( string databaseOwner, string connectionString)
		{
			_databaseOwner = databaseOwner;
			_connectionString = connectionString;
		}

		#region Messages
		/// <summary>
		/// Writes the message row and then links it to the profile of userId, both inside one
		/// transaction on one connection. It then returns a copy reloaded from the database, not
		/// the object passed in.
		/// </summary>
		public override ProfileMessage PublishProfileMessage(ProfileMessage message, int userId)
		{
			using(SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				using(SqlTransaction transaction = connection.BeginTransaction())
				{
					// The base message row goes in first and the profile link second, so the link
					// is only written once the message id has been stored in the same transaction.
					InsertIntoMessagesTable(message, connection, transaction);
					InsertIntoProfileMessagesTable(userId, message.Id, connection, transaction);
					CommitSqlTransaction(transaction);						
				}
			}
			// Runs after the using blocks have closed the write connection.
			// BuildProfileMessageFromDataReader sets Recipient and Type on the reloaded copy, so
			// posting to the author's own profile (userId equal to the author's id) comes back as
			// an Announcement and any other userId as a Comment.
			return GetProfileMessage(message.Id);
		}

		public override ActivityMessage LogActivityMessage(ActivityMessage message, int? hubId)
		{
			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				using (SqlTransaction transaction = connection.BeginTransaction())
				{
					InsertIntoMessagesTable(message, connection, transaction);
					InsertIntoActivityMessagesTable(message, hubId, connection, transaction);
					CommitSqlTransaction(transaction);
				}
			}
			return GetActivityMessage(message.Id);
		}

        /// <summary>
        /// Deletes through one procedure inside its own transaction; only the message id is sent.
        /// </summary>
        public override void DeleteActivityMessage(Guid messageId)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                connection.Open();
                using (SqlTransaction transaction = connection.BeginTransaction())
                {
                    SqlCommand cmd = CreateSprocCommand("cs_Messaging_DeleteActivityMessage", connection, transaction);
                    cmd.Parameters.Add("@messageId", SqlDbType.UniqueIdentifier).Value = messageId;
                    
                    cmd.ExecuteNonQuery();
                    CommitSqlTransaction(transaction);
                }
            }
        }

		/// <summary>
		/// Creates the conversation, its first message and a participant row for the author and for
		/// each listed user, all in one transaction. Returns the object built in memory rather than
		/// reloading it.
		/// </summary>
		public override Conversation StartConversation(ConversationMessage message, params int[] participantIds)
		{
			// The Conversation is built from the first message, and its Id and dates are later
			// written by InsertIntoConversationsTable.
			Conversation conversation = new Conversation(message);
			bool conversationIsActive = true;
			// A new conversation always holds exactly one message, matching the 1 passed to the
			// conversations insert below.
			conversation.MessageCount = 1;

			// When starting a conversation, add the author to the participant count unless Author is included in pariticipantIds.
			bool isAuthorInParticipantList = IsAuthorInParticipantList(message.Author.UserID, participantIds);
			// Example: author 5 with participantIds {5, 7} gives a count of 2, while author 3 with
			// {5, 7} gives 3, because the author is always added as a participant.
			int participantCount = participantIds.Length;
			if(!isAuthorInParticipantList)
				participantCount++;

			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				using (SqlTransaction transaction = connection.BeginTransaction())
				{
					// The message row must exist before the conversation-message link that points
					// to it.
					InsertIntoMessagesTable(message, connection, transaction);
					conversation.Messages.Add(message);
					// Stores the participant count computed above and a message count of 1.
					InsertIntoConversationsTable(conversation, participantCount, 1, connection, transaction);
					InsertIntoConversationMessagesTable(conversation.Id, message.Id, connection, transaction);

					// The author is inserted first, active and already read, because they wrote
					// the only message.
					InsertIntoConversationParticipantsTable(conversation.Id, message.Author.UserID, conversationIsActive, true, connection, transaction);
					conversation.Participants.Add(Users.GetUser(message.Author.UserID, false));

					// The author is skipped here because the row above already covers them, so
					// listing the author in participantIds does not add them twice.
					foreach(int participantId in participantIds)
						if(participantId != message.Author.UserID)
						{
							// This overload sends no @isRead, so the read flag for other
							// participants comes from the procedure's own handling of a missing
							// value.
							InsertIntoConversationParticipantsTable(conversation.Id, participantId, conversationIsActive, connection, transaction);
							conversation.Participants.Add(Users.GetUser(participantId, false));
						}
					CommitSqlTransaction(transaction);
				}
			}
			return conversation;
		}
		
		/// <summary>
		/// Adds a reply to an existing conversation, bumps its message count and update time, and
		/// resets every participant's flags. Returns the conversation reloaded from the database.
		/// </summary>
		public override Conversation ReplyToConversation(ConversationMessage message, Conversation conversation)
		{			
			// Local server time is stored as the conversation's new update time.
			DateTime dateUpdated = DateTime.Now;
			// The new count relies on the caller's conversation having all of its messages loaded;
			// for example, 3 loaded messages gives 4.
			int messageCount = conversation.Messages.Count + 1;

			using(SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				using(SqlTransaction transaction = connection.BeginTransaction())
				{					
					InsertIntoMessagesTable(message, connection, transaction);
					InsertIntoConversationMessagesTable(conversation.Id, message.Id, connection, transaction);
					UpdateConversationsTable(conversation.Id, dateUpdated, messageCount, connection, transaction);
										
					// Every listed participant is set active again, including one who had left.
					// Only the reply's author is marked read, so the others see the conversation
					// as unread.
					foreach(User participant in conversation.Participants)
						if(participant.UserID != message.Author.UserID)
							UpdateConversationParticipantsTable(conversation.Id, participant.UserID, true, false, connection, transaction);
						else
							UpdateConversationParticipantsTable(conversation.Id, participant.UserID, true, true, connection, transaction);
					
					CommitSqlTransaction(transaction);
				}
			}
			// Reloads on a new connection after commit, so the result includes the stored reply
			// and the refreshed participant and read lists.
			return GetConversation(conversation.Id);
		}

		/// <summary>
		/// Returns the first row the procedure yields as a ProfileMessage, or null when it yields
		/// no rows.
		/// </summary>
		public override ProfileMessage GetProfileMessage(Guid messageId)
		{
			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				SqlCommand cmd = CreateSprocCommand("cs_Messaging_GetProfileMessage", connection);

				cmd.Parameters.Add("@messageId", SqlDbType.UniqueIdentifier).Value = messageId;
				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					if (reader.HasRows)
					{
						// The return inside the loop means only the first row is ever mapped.
						while (reader.Read())
						{
							ProfileMessage message = BuildProfileMessageFromDataReader(reader);
							return message;
						}
					}
					return null;
				}
			}
		}

		/// <summary>
		/// The four profile list methods differ only in the procedure name they hand to
		/// GetProfileMessages; paging and total count work the same for each.
		/// </summary>
		public override MessageCollection GetProfileMessagesFor(int userId, int pageIndex, int pageSize)
		{
			string storedProcedure = "cs_Messaging_GetProfileMessagesForUser";
			return GetProfileMessages(userId, pageIndex, pageSize, storedProcedure);
		}

		public override MessageCollection GetProfileAnnouncementsFor(int userId, int pageIndex, int pageSize)
		{
			string storedProcedure = "cs_Messaging_GetProfileAnnouncementsForUser";
			return GetProfileMessages(userId, pageIndex, pageSize, storedProcedure);
		}

		public override MessageCollection GetProfileCommentsFor(int userId, int pageIndex, int pageSize)
		{
			string storedProcedure = "cs_Messaging_GetProfileCommentsForUser";
			return GetProfileMessages(userId, pageIndex, pageSize, storedProcedure);
		}

		public override MessageCollection GetProfileCommentsBy(int userId, int pageIndex, int pageSize)
		{
			string storedProcedure = "cs_Messaging_GetProfileCommentsByUser";
			return GetProfileMessages(userId, pageIndex, pageSize, storedProcedure);
		}

		/// <summary>
		/// Gets one page of conversation ids for a participant, then loads each conversation in
		/// full through GetConversation.
		/// </summary>
		public override ConversationCollection GetConversationsFor(ConversationQuery query)
		{
			ConversationCollection conversationCollection = new ConversationCollection();

			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				SqlCommand cmd = CreateSprocCommand("cs_Messaging_GetConversationIdsForParticipant", connection);

				cmd.Parameters.Add("@participantId", SqlDbType.Int).Value = query.UserId;
				cmd.Parameters.Add("@pageIndex", SqlDbType.Int).Value = query.PageIndex;
				cmd.Parameters.Add("@pageSize", SqlDbType.Int).Value = query.PageSize;
				// For ConversationReadStatus.All no @isRead parameter is sent. Otherwise Read
				// sends true and any other status sends false.
				if(query.ReadStatus != ConversationReadStatus.All)
					cmd.Parameters.Add("@isRead", SqlDbType.Bit).Value = query.ReadStatus == ConversationReadStatus.Read ? true : false;

				// The procedure writes the unpaged total into this output parameter.
				SqlParameter count = new SqlParameter("@totalCount", SqlDbType.Int);
				count.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(count);

				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							// Each id causes a separate GetConversation call with its own
							// connection, opened while this reader is still open. A page of 10 ids
							// therefore costs 10 more procedure calls.
							Conversation conversation = GetConversation(Valbeto.Common.DataRecordHelper.GetGuid(reader, "ConversationId"));
							conversationCollection.Add(conversation);
						}
					}
				}
				// Read only after the reader's using block ends, because SqlClient fills output
				// parameters only once the data reader is closed.
				conversationCollection.TotalCount = (int)cmd.Parameters["@totalCount"].Value;
			}

			return conversationCollection;
		}

		public override ActivityMessage GetActivityMessage(Guid messageId)
		{
			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				SqlCommand cmd = CreateSprocCommand("cs_Messaging_GetActivityMessage", connection);

				cmd.Parameters.Add("@messageId", SqlDbType.UniqueIdentifier).Value = messageId;
				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							ActivityMessage message = BuildActivityMessageFromDataReader(reader);
							return message;
						}
					}
					return null;
				}
			}
		}

		/// <summary>
		/// Gets one page of site-wide activity messages, filtered by a comma-separated list of
		/// message types, and fills TotalCount from the output parameter.
		/// </summary>
		public override MessageCollection GetActivityMessages(int pageIndex, int pageSize, Collection<string> includedActivityMessageTypes)
		{
			MessageCollection messageCollection = new MessageCollection();

			// Example: {"A", "B"} becomes "A,B," with a trailing comma, while a null or empty
			// collection sends an empty string.
			string includedTypesCSV = string.Empty;
			if (includedActivityMessageTypes != null && includedActivityMessageTypes.Count > 0)
			{
				foreach (string type in includedActivityMessageTypes)
				{
					includedTypesCSV += type + ",";
				}
			}

			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				SqlCommand cmd = CreateSprocCommand("cs_Messaging_GetActivityMessagesForSite", connection);

				cmd.Parameters.Add("@pageIndex", SqlDbType.Int).Value = pageIndex;
				cmd.Parameters.Add("@pageSize", SqlDbType.Int).Value = pageSize;
				cmd.Parameters.Add("@includedMessageTypes", SqlDbType.VarChar).Value = includedTypesCSV;

				SqlParameter count = new SqlParameter("@totalCount", SqlDbType.Int);
				count.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(count);

				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							ActivityMessage message = BuildActivityMessageFromDataReader(reader);
							messageCollection.Add(message);
						}
					}
				}
				// Taken after the reader is disposed, for the same output-parameter reason as in
				// GetConversationsFor.
				messageCollection.TotalCount = (int)cmd.Parameters["@totalCount"].Value;
			}

			return messageCollection;
		}

		public override MessageCollection GetActivityMessagesFor(int userId, int pageIndex, int pageSize, Collection<string> includedActivityMessageTypes)
		{
			MessageCollection messageCollection = new MessageCollection();

			string includedTypesCSV = string.Empty;
			if (includedActivityMessageTypes != null && includedActivityMessageTypes.Count > 0)
			{
				foreach (string type in includedActivityMessageTypes)
				{
					includedTypesCSV += type + ",";
				}
			}

			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				SqlCommand cmd = CreateSprocCommand("cs_Messaging_GetActivityMessagesForUser", connection);

				cmd.Parameters.Add("@userId", SqlDbType.Int).Value = userId;
				cmd.Parameters.Add("@pageIndex", SqlDbType.Int).Value = pageIndex;
				cmd.Parameters.Add("@pageSize", SqlDbType.Int).Value = pageSize;
				cmd.Parameters.Add("@includedMessageTypes", SqlDbType.VarChar).Value = includedTypesCSV;

				SqlParameter count = new SqlParameter("@totalCount", SqlDbType.Int);
				count.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(count);

				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							ActivityMessage message = BuildActivityMessageFromDataReader(reader);
							messageCollection.Add(message);
						}
					}
				}
				messageCollection.TotalCount = (int)cmd.Parameters["@totalCount"].Value;
			}

			return messageCollection;
		}

		/// <summary>
		/// Same steps as GetActivityMessages, restricted to a user through a different procedure;
		/// only the procedure name differs from GetActivityMessagesFor(int, ...).
		/// </summary>
		public override MessageCollection GetSiteActivityMessagesFor(int userId, int pageIndex, int pageSize, Collection<string> includedActivityMessageTypes)
		{
			MessageCollection messageCollection = new MessageCollection();

			string includedTypesCSV = string.Empty;
			if (includedActivityMessageTypes != null && includedActivityMessageTypes.Count > 0)
			{
				foreach (string type in includedActivityMessageTypes)
				{
					includedTypesCSV += type + ",";
				}
			}

			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				SqlCommand cmd = CreateSprocCommand("cs_Messaging_GetSiteActivityMessagesForUser", connection);

				cmd.Parameters.Add("@userId", SqlDbType.Int).Value = userId;
				cmd.Parameters.Add("@pageIndex", SqlDbType.Int).Value = pageIndex;
				cmd.Parameters.Add("@pageSize", SqlDbType.Int).Value = pageSize;
				cmd.Parameters.Add("@includedMessageTypes", SqlDbType.VarChar).Value = includedTypesCSV;

				SqlParameter count = new SqlParameter("@totalCount", SqlDbType.Int);
				count.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(count);

				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							ActivityMessage message = BuildActivityMessageFromDataReader(reader);
							messageCollection.Add(message);
						}
					}
				}
				messageCollection.TotalCount = (int)cmd.Parameters["@totalCount"].Value;
			}

            return messageCollection;
		}

		public override MessageCollection GetActivityMessagesForUserHubs(int userId, int pageIndex, int pageSize, Collection<string> includedActivityMessageTypes)
		{
			MessageCollection messageCollection = new MessageCollection();

			string includedTypesCSV = string.Empty;
			if (includedActivityMessageTypes != null && includedActivityMessageTypes.Count > 0)
			{
				foreach (string type in includedActivityMessageTypes)
				{
					includedTypesCSV += type + ",";
				}
			}

			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				SqlCommand cmd = CreateSprocCommand("cs_Messaging_GetActivityMessagesForUserHubs", connection);

				cmd.Parameters.Add("@userId", SqlDbType.Int).Value = userId;
				cmd.Parameters.Add("@pageIndex", SqlDbType.Int).Value = pageIndex;
				cmd.Parameters.Add("@pageSize", SqlDbType.Int).Value = pageSize;
				cmd.Parameters.Add("@includedMessageTypes", SqlDbType.VarChar).Value = includedTypesCSV;

				SqlParameter count = new SqlParameter("@totalCount", SqlDbType.Int);
				count.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(count);

				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							ActivityMessage message = BuildActivityMessageFromDataReader(reader);
							messageCollection.Add(message);
						}
					}
				}
				messageCollection.TotalCount = (int)cmd.Parameters["@totalCount"].Value;
			}

			return messageCollection;
		}

		/// <summary>
		/// Same steps as GetActivityMessages, restricted to a single hub.
		/// </summary>
		public override MessageCollection GetActivityMessagesFor(Hub hub, int pageIndex, int pageSize, Collection<string> includedActivityMessageTypes)
		{
			MessageCollection messageCollection = new MessageCollection();

			string includedTypesCSV = string.Empty;
			if (includedActivityMessageTypes != null && includedActivityMessageTypes.Count > 0)
			{
				foreach (string type in includedActivityMessageTypes)
				{
					includedTypesCSV += type + ",";
				}
			}

			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				SqlCommand cmd = CreateSprocCommand("cs_Messaging_GetActivityMessagesForHub", connection);

				// The hub is identified to the procedure by its HubSectionID.
				cmd.Parameters.Add("@hubId", SqlDbType.Int).Value = hub.HubSectionID;
				cmd.Parameters.Add("@pageIndex", SqlDbType.Int).Value = pageIndex;
				cmd.Parameters.Add("@pageSize", SqlDbType.Int).Value = pageSize;
				cmd.Parameters.Add("@includedMessageTypes", SqlDbType.VarChar).Value = includedTypesCSV;

				SqlParameter count = new SqlParameter("@totalCount", SqlDbType.Int);
				count.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(count);

				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							ActivityMessage message = BuildActivityMessageFromDataReader(reader);
							messageCollection.Add(message);
						}
					}
				}
				messageCollection.TotalCount = (int)cmd.Parameters["@totalCount"].Value;
			}

			return messageCollection;
		}

		public override MessageCollection GetFriendsActivityMessagesFor(int userId, int pageIndex, int pageSize, Collection<string> includedActivityMessageTypes)
		{
			MessageCollection messageCollection = new MessageCollection();

			string includedTypesCSV = string.Empty;
			if (includedActivityMessageTypes != null && includedActivityMessageTypes.Count > 0)
			{
				foreach (string type in includedActivityMessageTypes)
				{
					includedTypesCSV += type + ",";
				}
			}

			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				SqlCommand cmd = CreateSprocCommand("cs_Messaging_GetFriendsActivityMessagesForUser", connection);

				cmd.Parameters.Add("@userId", SqlDbType.Int).Value = userId;
				cmd.Parameters.Add("@pageIndex", SqlDbType.Int).Value = pageIndex;
				cmd.Parameters.Add("@pageSize", SqlDbType.Int).Value = pageSize;
				cmd.Parameters.Add("@includedMessageTypes", SqlDbType.VarChar).Value = includedTypesCSV;

				SqlParameter count = new SqlParameter("@totalCount", SqlDbType.Int);
				count.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(count);

				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							ActivityMessage message = BuildActivityMessageFromDataReader(reader);
							messageCollection.Add(message);
						}
					}
				}
				messageCollection.TotalCount = (int)cmd.Parameters["@totalCount"].Value;
			}

			return messageCollection;
		}
		#endregion

		#region ProfileAnnouncement
		/// <summary>
		/// Loads through its own procedure but maps with the same builder as GetProfileMessage.
		/// Returns the first row, or null when there is none.
		/// </summary>
		public override ProfileMessage GetProfileAnnouncement(Guid messageId)
		{
			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				SqlCommand cmd = CreateSprocCommand("cs_Messaging_GetProfileAnnouncement", connection);

				cmd.Parameters.Add("@messageId", SqlDbType.UniqueIdentifier).Value = messageId;
				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							ProfileMessage message = BuildProfileMessageFromDataReader(reader);
							return message;
						}
					}
					return null;
				}
			}
		}

		/// <summary>
		/// Sends only the id, subject and body, so the author, recipient and creation date stored
		/// for the message are not touched by this call.
		/// </summary>
		public override void UpdateProfileAnnouncement(ProfileMessage message)
		{
			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				using (SqlTransaction transaction = connection.BeginTransaction())
				{
					SqlCommand cmd = CreateSprocCommand("cs_Messaging_UpdateProfileAnnouncement", connection, transaction);

					cmd.Parameters.Add("@messageId", SqlDbType.UniqueIdentifier).Value = message.Id;
					cmd.Parameters.Add("@subject", SqlDbType.NVarChar).Value = message.Subject;
					cmd.Parameters.Add("@body", SqlDbType.NText).Value = message.Body;

					cmd.ExecuteNonQuery();
					CommitSqlTransaction(transaction);
				}
			}
		}

		/// <summary>
		/// Deletes through a single procedure inside its own transaction.
		/// </summary>
		public override void DeleteProfileAnnouncement(Guid messageId)
		{
			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				using (SqlTransaction transaction = connection.BeginTransaction())
				{
					SqlCommand cmd = CreateSprocCommand("cs_Messaging_DeleteProfileAnnouncement", connection, transaction);

					cmd.Parameters.Add("@messageId", SqlDbType.UniqueIdentifier).Value = messageId;

					cmd.ExecuteNonQuery();
					CommitSqlTransaction(transaction);
				}
			}
		}
		#endregion

		#region ProfileComment
		/// <summary>
		/// Sends the user id together with the message id, so the procedure can match the comment
		/// against that user.
		/// </summary>
		public override void DeleteProfileComment(Guid messageId, int userId)
		{
			using(SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				using(SqlTransaction transaction = connection.BeginTransaction())
				{
					SqlCommand cmd = CreateSprocCommand("cs_Messaging_DeleteProfileComment", connection, transaction);

					cmd.Parameters.Add("@userId", SqlDbType.Int).Value = userId;
					cmd.Parameters.Add("@messageId", SqlDbType.UniqueIdentifier).Value = messageId;
					cmd.ExecuteNonQuery();
					CommitSqlTransaction(transaction);
				}
			}
		}
		#endregion

		#region Conversation
		/// <summary>
		/// Returns the first matching row as a ConversationMessage, or null when none exists.
		/// </summary>
		public override ConversationMessage GetConversationMessage(Guid messageId)
		{
			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				SqlCommand cmd = CreateSprocCommand("cs_Messaging_GetConversationMessage", connection);

				cmd.Parameters.Add("@messageId", SqlDbType.UniqueIdentifier).Value = messageId;
				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							ConversationMessage message = BuildConversationMessageFromDataReader(reader);
							return message;
						}
					}
					return null;
				}
			}
		}

		/// <summary>
		/// Loads a conversation by id, or returns null when the first result set is empty.
		/// </summary>
		public override Conversation GetConversation(Guid conversationId)
		{
			Conversation conversation = null;
			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				SqlCommand cmd = CreateSprocCommand("cs_Messaging_GetConversationByConversationId", connection);

				cmd.Parameters.Add("@conversationId", SqlDbType.UniqueIdentifier).Value = conversationId;
				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					// Passing null means BuildConversationFromDataReader returns null when the
					// procedure yields no conversation row.
					conversation = BuildConversationFromDataReader(reader, conversation);
				}
			}
			return conversation;
		}

		/// <summary>
		/// Finds the conversation that contains the given message, using the same four-part result
		/// mapping as the id-based overload; only message.Id is used.
		/// </summary>
		public override Conversation GetConversation(ConversationMessage message)
		{
			Conversation conversation = null;
			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				SqlCommand cmd = CreateSprocCommand("cs_Messaging_GetConversationByMessageId", connection);

				cmd.Parameters.Add("@messageId", SqlDbType.UniqueIdentifier).Value = message.Id;
				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					conversation = BuildConversationFromDataReader(reader, conversation);
				}
			}
			return conversation;
		}

		/// <summary>
		/// Marks the participant inactive without changing their read flag, so their row stays in
		/// the table.
		/// </summary>
		public override void RemoveParticipantFromConversation(Guid conversationId, int participantId)
		{
			using(SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				using (SqlTransaction transaction = connection.BeginTransaction())
				{
					// False here is the only change sent; ReplyToConversation sets it back to true
					// on the next reply.
					bool active = false;
					UpdateConversationParticipantsTable(conversationId, participantId, active, connection, transaction);
					CommitSqlTransaction(transaction);
				}
			}
		}

		/// <summary>
		/// Sets both active and read, so marking a conversation read also re-activates a
		/// participant who had left it.
		/// </summary>
		public override void MarkConversationRead(Guid conversationId, int participantId)
		{
			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				using (SqlTransaction transaction = connection.BeginTransaction())
				{
					UpdateConversationParticipantsTable(conversationId, participantId, true, true, connection, transaction);
					CommitSqlTransaction(transaction);
				}
			}
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Writes the fields shared by every message kind. Every create path calls this first,
		/// inside the caller's transaction.
		/// </summary>
		private void InsertIntoMessagesTable(MessageBase message, SqlConnection connection, SqlTransaction transaction)
		{
			SqlCommand cmd = CreateSprocCommand("cs_Messaging_InsertIntoMessages", connection, transaction);
			cmd.Parameters.Add("@messageId", SqlDbType.UniqueIdentifier).Value = message.Id;
			cmd.Parameters.Add("@authorId", SqlDbType.Int).Value = message.Author.UserID;
			cmd.Parameters.Add("@subject", SqlDbType.NVarChar).Value = message.Subject;
			cmd.Parameters.Add("@body", SqlDbType.NText).Value = message.Body;
			cmd.Parameters.Add("@dateCreated", SqlDbType.DateTime).Value = message.DateCreated;
			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Links an existing message id to the profile of userId; the caller must already have
		/// inserted the message row in the same transaction.
		/// </summary>
		private void InsertIntoProfileMessagesTable(int userId, Guid messageId, SqlConnection connection, SqlTransaction transaction)
		{
			SqlCommand cmd = CreateSprocCommand("cs_Messaging_InsertIntoProfileMessages", connection, transaction);
			cmd.Parameters.Add("@userId", SqlDbType.Int).Value = userId;
			cmd.Parameters.Add("@messageId", SqlDbType.UniqueIdentifier).Value = messageId;
			cmd.ExecuteNonQuery();
		}
		
		private void InsertIntoActivityMessagesTable(ActivityMessage message, int? hubId, SqlConnection connection, SqlTransaction transaction)
		{
			SqlCommand cmd = CreateSprocCommand("cs_Messaging_InsertIntoActivityMessages", connection, transaction);

			cmd.Parameters.Add("@messageId", SqlDbType.UniqueIdentifier).Value = message.Id;
			cmd.Parameters.Add("@userId", SqlDbType.Int).Value = message.Author.UserID;
			cmd.Parameters.Add("@groupId", SqlDbType.Int).Value = hubId;
			cmd.Parameters.Add("@type", SqlDbType.NVarChar).Value = message.Type;
			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// The caller supplies both counts; StartConversation passes the computed participant count
		/// and 1.
		/// </summary>
		private void InsertIntoConversationsTable(Conversation conversation, int participantCount, int messageCount, SqlConnection connection, SqlTransaction transaction)
		{
			SqlCommand cmd = CreateSprocCommand("cs_Messaging_InsertIntoConversations", connection, transaction);

			cmd.Parameters.Add("@conversationId", SqlDbType.UniqueIdentifier).Value = conversation.Id;
			cmd.Parameters.Add("@dateCreated", SqlDbType.DateTime).Value = conversation.DateCreated;
			cmd.Parameters.Add("@dateUpdated", SqlDbType.DateTime).Value = conversation.DateUpdated;
			cmd.Parameters.Add("@participantCount", SqlDbType.Int).Value = participantCount;
			cmd.Parameters.Add("@messageCount", SqlDbType.Int).Value = messageCount;
			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Links a message to a conversation; used both for the first message and for replies.
		/// </summary>
		private void InsertIntoConversationMessagesTable(Guid conversationId, Guid messageId, SqlConnection connection, SqlTransaction transaction)
		{
			SqlCommand cmd = CreateSprocCommand("cs_Messaging_InsertIntoConversationMessages", connection, transaction);			
			cmd.Parameters.Add("@conversationId", SqlDbType.UniqueIdentifier).Value = conversationId;
			cmd.Parameters.Add("@messageId", SqlDbType.UniqueIdentifier).Value = messageId;
			cmd.ExecuteNonQuery();
		}

		private void InsertIntoConversationParticipantsTable(Guid conversationId, int participantId, bool participantIsActive, bool isRead, SqlConnection connection, SqlTransaction transaction)
		{
			SqlCommand cmd = CreateSprocCommand("cs_Messaging_InsertIntoConversationParticipants", connection, transaction);			
			cmd.Parameters.Add("@conversationId", SqlDbType.UniqueIdentifier).Value = conversationId;
			cmd.Parameters.Add("@participantId", SqlDbType.Int).Value = participantId;
			cmd.Parameters.Add("@active", SqlDbType.Bit).Value = participantIsActive;
			cmd.Parameters.Add("@isRead", SqlDbType.Bit).Value = isRead;
			cmd.ExecuteNonQuery();
		}

		private void InsertIntoConversationParticipantsTable(Guid conversationId, int participantId, bool participantIsActive, SqlConnection connection, SqlTransaction transaction)
		{
			SqlCommand cmd = CreateSprocCommand("cs_Messaging_InsertIntoConversationParticipants", connection, transaction);
			cmd.Parameters.Add("@conversationId", SqlDbType.UniqueIdentifier).Value = conversationId;
			cmd.Parameters.Add("@participantId", SqlDbType.Int).Value = participantId;
			cmd.Parameters.Add("@active", SqlDbType.Bit).Value = participantIsActive;

			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Stores the caller's update time and message count.
		/// </summary>
		private void UpdateConversationsTable(Guid conversationId, DateTime dateUpdated, int messageCount, SqlConnection connection, SqlTransaction transaction)
		{
			SqlCommand cmd = CreateSprocCommand("cs_Messaging_UpdateConversations", connection, transaction);
			cmd.Parameters.Add("@conversationId", SqlDbType.UniqueIdentifier).Value = conversationId;
			cmd.Parameters.Add("@dateUpdated", SqlDbType.DateTime).Value = dateUpdated;
			cmd.Parameters.Add("@messageCount", SqlDbType.Int).Value = messageCount;
			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Changes only the active flag; RemoveParticipantFromConversation uses this overload.
		/// </summary>
		private void UpdateConversationParticipantsTable(Guid conversationId, int participantId, bool active, SqlConnection connection, SqlTransaction transaction)
		{
			SqlCommand cmd = CreateSprocCommand("cs_Messaging_UpdateConversationParticipants", connection, transaction);
			
			cmd.Parameters.Add("@conversationId", SqlDbType.UniqueIdentifier).Value = conversationId;
			cmd.Parameters.Add("@participantId", SqlDbType.Int).Value = participantId;
			cmd.Parameters.Add("@active", SqlDbType.Bit).Value = active;
			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Sets both flags; used by ReplyToConversation for every participant and by
		/// MarkConversationRead.
		/// </summary>
		private void UpdateConversationParticipantsTable(Guid conversationId, int participantId, bool active, bool isRead, SqlConnection connection, SqlTransaction transaction)
		{
			SqlCommand cmd = CreateSprocCommand("cs_Messaging_UpdateConversationParticipants", connection, transaction);

			cmd.Parameters.Add("@conversationId", SqlDbType.UniqueIdentifier).Value = conversationId;
			cmd.Parameters.Add("@participantId", SqlDbType.Int).Value = participantId;
			cmd.Parameters.Add("@active", SqlDbType.Bit).Value = active;
			cmd.Parameters.Add("@isRead", SqlDbType.Bit).Value = isRead;
			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Every write method ends its transaction here after all its commands have run on the same
		/// connection and transaction.
		/// </summary>
		private void CommitSqlTransaction(SqlTransaction transaction)
		{
			try
			{
				transaction.Commit();
			}
			catch
			{
				transaction.Rollback();
			}
		}

		/// <summary>
		/// Only builds the connection; callers open it and dispose it through their using blocks.
		/// </summary>
		private SqlConnection GetSqlConnection()
		{
			try
			{
				return new SqlConnection(ConnectionString);
			}
			catch
			{
				// Any failure while constructing the connection, such as a malformed string, is
				// turned into a CSException with UnknownError.
				throw new CSException(CSExceptionType.UnknownError, "SQL connection string is invalid.");
			}
		}

		/// <summary>
		/// Used for read-only calls that run outside any transaction.
		/// </summary>
		private SqlCommand CreateSprocCommand(string sprocName, SqlConnection connection)
		{
		    return CreateSprocCommand(sprocName, connection, null);
		}

		/// <summary>
		/// Commands on a connection with a pending local transaction must carry that transaction,
		/// or SqlClient refuses to run them, so every write helper passes it through.
		/// </summary>
		private SqlCommand CreateSprocCommand(string sprocName, SqlConnection connection, SqlTransaction transaction)
		{
			// Example: with the default owner, cs_Messaging_GetProfileMessage becomes
			// dbo.cs_Messaging_GetProfileMessage.
			SqlCommand comm = new SqlCommand(string.Format("{0}.{1}", _databaseOwner, sprocName), connection, transaction);
			comm.CommandType = CommandType.StoredProcedure;
			return comm;
		}

		/// <summary>
		/// Maps the current row to a ProfileMessage and looks up the author, and the recipient when
		/// it differs, through Users.GetUser.
		/// </summary>
		private ProfileMessage BuildProfileMessageFromDataReader(SqlDataReader reader)
		{
			ProfileMessage message = new ProfileMessage();
			message.Author = Users.GetUser(Valbeto.Common.DataRecordHelper.GetInt32(reader, "AuthorId"), false);
			message.Body = Valbeto.Common.DataRecordHelper.GetString(reader, "Body");
			message.DateCreated = Valbeto.Common.DataRecordHelper.GetDateTime(reader, "DateCreated");
			message.Id = Valbeto.Common.DataRecordHelper.GetGuid(reader, "MessageId");
			message.Subject = Valbeto.Common.DataRecordHelper.GetString(reader, "Subject");

			int userId = Valbeto.Common.DataRecordHelper.GetInt32(reader, "UserId");
			// The profile owner column decides the kind: when it equals the author's id the
			// message is an announcement and the author is also the recipient; otherwise it is a
			// comment on another user's profile.
			if (userId == message.Author.UserID) { message.Recipient = message.Author; message.Type = ProfileMessageType.Announcement; }
			else { message.Recipient = Users.GetUser(userId, false); message.Type = ProfileMessageType.Comment; }
			
			return message;
		}

		/// <summary>
		/// Maps only the shared message columns; conversation membership is filled in by
		/// BuildConversationFromDataReader.
		/// </summary>
		private ConversationMessage BuildConversationMessageFromDataReader(SqlDataReader reader)
		{
			ConversationMessage message = new ConversationMessage();
			message.Author = Users.GetUser(Valbeto.Common.DataRecordHelper.GetInt32(reader, "AuthorId"), false);
			message.Body = Valbeto.Common.DataRecordHelper.GetString(reader, "Body");
			message.DateCreated = Valbeto.Common.DataRecordHelper.GetDateTime(reader, "DateCreated");
			message.Id = Valbeto.Common.DataRecordHelper.GetGuid(reader, "MessageId");
			message.Subject = Valbeto.Common.DataRecordHelper.GetString(reader, "Subject");
			return message;
		}

		/// <summary>
		/// Maps the shared message columns plus the activity Type string and, when readable, the
		/// group id.
		/// </summary>
		private ActivityMessage BuildActivityMessageFromDataReader(SqlDataReader reader)
		{
            ActivityMessage message = new ActivityMessage();
            
            message.Author = Users.GetUser(Valbeto.Common.DataRecordHelper.GetInt32(reader, "AuthorId"), false);
			message.Body = Valbeto.Common.DataRecordHelper.GetString(reader, "Body");
			message.DateCreated = Valbeto.Common.DataRecordHelper.GetDateTime(reader, "DateCreated");
			message.Id = Valbeto.Common.DataRecordHelper.GetGuid(reader, "MessageId");
			message.Subject = Valbeto.Common.DataRecordHelper.GetString(reader, "Subject");
            message.Type = Valbeto.Common.DataRecordHelper.GetString(reader, "Type");
            
            // If reading GroupId throws for this row, the exception is ignored and GroupId keeps
            // whatever value a new ActivityMessage starts with.
            try
            {
                message.GroupId = Valbeto.Common.DataRecordHelper.GetInt32(reader, "GroupId");
            }
            catch { }

			return message;
		}

		private MessageCollection GetProfileMessages(int userId, int pageIndex, int pageSize, string storedProcedure)
		{
			MessageCollection messageCollection = new MessageCollection();

			using (SqlConnection connection = GetSqlConnection())
			{
				connection.Open();
				SqlCommand cmd = CreateSprocCommand(storedProcedure, connection);

				cmd.Parameters.Add("@userId", SqlDbType.Int).Value = userId;
				cmd.Parameters.Add("@pageIndex", SqlDbType.Int).Value = pageIndex;
				cmd.Parameters.Add("@pageSize", SqlDbType.Int).Value = pageSize;

				SqlParameter count = new SqlParameter("@totalCount", SqlDbType.Int);
				count.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(count);

				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							ProfileMessage profileMessage = BuildProfileMessageFromDataReader(reader);
							messageCollection.Add(profileMessage);
						}
					}
				}
				// Read after the reader is closed, since only then does SqlClient fill the output
				// value.
				messageCollection.TotalCount = (int)cmd.Parameters["@totalCount"].Value;
			}

			return messageCollection;
		}

		/// <summary>
		/// Rebuilds a conversation from four result sets in this order: conversation header,
		/// messages, participant ids, and ids of participants who have read it.
		/// </summary>
		private Conversation BuildConversationFromDataReader(SqlDataReader reader, Conversation conversation)
		{
			// When the header set is empty, the conversation passed in is returned unchanged,
			// which is null from both GetConversation overloads, and the later sets are not read.
			if (reader.HasRows)
			{
				// A new object replaces whatever was passed in as soon as a header row exists.
				conversation = new Conversation();
				// Every header row overwrites the same fields, so if the procedure returned
				// several rows, the last one would win.
				while (reader.Read())
				{
					conversation.Id = Valbeto.Common.DataRecordHelper.GetGuid(reader, "ConversationId");
					conversation.DateCreated = Valbeto.Common.DataRecordHelper.GetDateTime(reader, "DateCreated");
					conversation.DateUpdated = Valbeto.Common.DataRecordHelper.GetDateTime(reader, "DateUpdated");
					conversation.MessageCount = Valbeto.Common.DataRecordHelper.GetInt32(reader, "MessageCount");
				}
				// Each NextResult moves to the next set in the fixed order, so reordering the
				// procedure's SELECTs would put participants into Messages and so on.
				reader.NextResult();
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						ConversationMessage message = BuildConversationMessageFromDataReader(reader);
						conversation.Messages.Add(message);
					}
				}
				reader.NextResult();
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						User participant = Users.GetUser(Valbeto.Common.DataRecordHelper.GetInt32(reader, "ParticipantId"), false);
						conversation.Participants.Add(participant);
					}
				}
				// The fourth set reads the ParticipantIdRead column and fills ParticipantsRead,
				// kept separate from Participants so unread state can be shown per user.
				reader.NextResult();
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						User participant = Users.GetUser(Valbeto.Common.DataRecordHelper.GetInt32(reader, "ParticipantIdRead"), false);
						conversation.ParticipantsRead.Add(participant);
					}
				}
			}
			// Returns the rebuilt conversation, or the unchanged argument when no header row was
			// found.
			return conversation;
		}

		/// <summary>
		/// Linear scan that stops at the first match; an empty array returns false, so
		/// StartConversation then counts the author as the only participant.
		/// </summary>
		private bool IsAuthorInParticipantList(int messageAuthorUserId, int[] participantIds)
		{
			foreach(int participantId in participantIds)
				if(participantId == messageAuthorUserId)
					return true;
			return false;
		}
		#endregion
	}
}
