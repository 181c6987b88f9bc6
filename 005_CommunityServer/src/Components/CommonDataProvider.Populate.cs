/*
 * Builds platform objects from the rows returned by stored procedures, working from either an
 * IDataRecord of a reader or a DataRow of a filled table. The record versions read every column
 * through DataRecordHelper, plus a few required columns read directly through GetOrdinal. The
 * DataRow versions use RowString and RowInt, which turn a missing column or DBNull into null or 0.
 * Objects that carry extended attributes receive them last, through SetSerializerData, from the
 * PropertyNames/PropertyValues pair. Every method here works only on its arguments and keeps no
 * state.
 */
using System;
using System.Data;
using Valbeto.Common;

namespace CommunityServer.Components
{
	/// <summary>
	/// Builds the platform objects from data rows. Column names are the names of the values
	/// (as the stored procedures take them as parameters); the extended attributes of an object
	/// come in the columns PropertyNames and PropertyValues.
	/// </summary>
	public abstract partial class CommonDataProvider
	{
		#region Extended attributes

		public static SerializerData PopulateSerializerDataIDataRecord(IDataRecord dr)
		{
			SerializerData data = new SerializerData();
			// Keys and Values are carried over as stored strings. They are not split here, so each
			// keeps the other's order as written.
			data.Keys = DataRecordHelper.GetString(dr, "PropertyNames", null);
			data.Values = DataRecordHelper.GetString(dr, "PropertyValues", null);
			return data;
		}

		/// <summary>
		/// The type says which object the attributes belong to; all of them use the same columns.
		/// </summary>
		public static SerializerData PopulateSerializerDataIDataRecord(IDataRecord dr, SerializationType type)
		{
			// The type argument is not used, so every object type gets the same two columns
			// through the untyped overload.
			return PopulateSerializerDataIDataRecord(dr);
		}

		public static SerializerData PopulateSerializerDataFromDataRow(DataRow dr, SerializationType type)
		{
			SerializerData data = new SerializerData();
			// When the table has no PropertyNames or PropertyValues column, Keys and Values become
			// null instead of throwing. The type argument is unused here as well.
			data.Keys = RowString(dr, "PropertyNames");
			data.Values = RowString(dr, "PropertyValues");
			return data;
		}

		private static string RowString(DataRow dr, string column)
		{
			// The column check must come first, because DataRow.IsNull with an unknown column name
			// throws an ArgumentException. The later cast to string also needs a string-typed
			// column.
			if (!dr.Table.Columns.Contains(column) || dr.IsNull(column))
				return null;
			return (string)dr[column];
		}

		#endregion

		#region Sections, permissions, users

		public static void PopulateSectionFromIDataRecord(IDataRecord dr, Section section)
		{
			section.SectionID = DataRecordHelper.GetInt32(dr, "SectionID");
			section.SettingsID = DataRecordHelper.GetInt32(dr, "SettingsID", 0);
			section.ParentID = DataRecordHelper.GetInt32(dr, "ParentID", 0);
			section.GroupID = DataRecordHelper.GetInt32(dr, "GroupID", 0);
			// Casting to an enum does not validate the number, so an unknown ApplicationType value
			// gives an enum value that has no name.
			section.ApplicationType = (ApplicationType)DataRecordHelper.GetInt32(dr, "ApplicationType", (int)ApplicationType.Unknown);
			section.ApplicationKey = DataRecordHelper.GetString(dr, "ApplicationKey", null);
			section.Name = DataRecordHelper.GetString(dr, "Name", string.Empty);
			section.Description = DataRecordHelper.GetString(dr, "Description", string.Empty);
			section.NewsgroupName = DataRecordHelper.GetString(dr, "NewsgroupName", null);
			// The column is called Url but fills NavigateUrl.
			section.NavigateUrl = DataRecordHelper.GetString(dr, "Url", null);
			section.DefaultLanguage = DataRecordHelper.GetString(dr, "DefaultLanguage", null);
			section.SortOrder = DataRecordHelper.GetInt32(dr, "SortOrder", 0);
			section.DateCreated = DataRecordHelper.GetDateTime(dr, "DateCreated", DateTime.MinValue);
			section.DisplayMask = DataRecordHelper.GetByteArray(dr, "DisplayMask", null);
			section.ForumType = (ForumType)DataRecordHelper.GetInt32(dr, "ForumType", 0);
			// -1 is passed here, whereas the other id columns of the section pass 0.
			section.HubSectionID = DataRecordHelper.GetInt32(dr, "HubSectionID", -1);
			section.IsActive = DataRecordHelper.GetBoolean(dr, "IsActive", true);
			section.IsSearchable = DataRecordHelper.GetBoolean(dr, "IsSearchable", true);
			section.IsModerated = DataRecordHelper.GetBoolean(dr, "IsModerated", false);
			section.IsCommunityAggregated = DataRecordHelper.GetBoolean(dr, "IsCommunityAggregated", true);
			section.EnableAnonymousPosting = DataRecordHelper.GetBoolean(dr, "EnableAnonymousPosting", false);
			section.EnablePostStatistics = DataRecordHelper.GetBoolean(dr, "EnablePostStatistics", true);
			// The DaysToView column feeds DefaultThreadDateFilter as a ThreadDateFilterMode value.
			section.DefaultThreadDateFilter = (ThreadDateFilterMode)DataRecordHelper.GetInt32(dr, "DaysToView", (int)ThreadDateFilterMode.All);
			section.TotalPosts = DataRecordHelper.GetInt32(dr, "TotalPosts", 0);
			section.TotalThreads = DataRecordHelper.GetInt32(dr, "TotalThreads", 0);
			section.PostsToModerate = DataRecordHelper.GetInt32(dr, "PostsToModerate", 0);
			section.MostRecentPostID = DataRecordHelper.GetInt32(dr, "MostRecentPostID", 0);
			section.MostRecentThreadID = DataRecordHelper.GetInt32(dr, "MostRecentThreadID", 0);
			section.MostRecentThreadReplies = DataRecordHelper.GetInt32(dr, "MostRecentThreadReplies", 0);
			section.MostRecentPostAuthor = DataRecordHelper.GetString(dr, "MostRecentPostAuthor", null);
			section.MostRecentPostAuthorID = DataRecordHelper.GetInt32(dr, "MostRecentPostAuthorID", 0);
			section.MostRecentPostSubject = DataRecordHelper.GetString(dr, "MostRecentPostSubject", null);
			section.MostRecentPostDate = DataRecordHelper.GetDateTime(dr, "MostRecentPostDate", DateTime.MinValue);
			section.Owners = DataRecordHelper.GetString(dr, "Owners", string.Empty);
			// Attributes are applied after all plain fields are set. The Section type passed along
			// is ignored by the overload.
			section.SetSerializerData(PopulateSerializerDataIDataRecord(dr, SerializationType.Section));
		}

		public static void PopulatePermissionFromIDataReader(PermissionBase permission, IDataRecord dr)
		{
			// GetOrdinal throws when the column is missing, so RoleID, AllowMask and DenyMask are
			// required columns. None of the three goes through DataRecordHelper.
			permission.RoleID = dr.GetGuid(dr.GetOrdinal("RoleID"));
			permission.Name = DataRecordHelper.GetString(dr, "Name", string.Empty);
			permission.SettingsID = DataRecordHelper.GetInt32(dr, "SettingsID", -1);
			permission.SectionID = DataRecordHelper.GetInt32(dr, "SectionID", -1);
			permission.GroupID = DataRecordHelper.GetInt32(dr, "GroupID", -1);
			permission.ApplicationType = (ApplicationType)DataRecordHelper.GetInt32(dr, "ApplicationType", (int)ApplicationType.Unknown);
			// The two masks are read as 64-bit integers and kept side by side, one as the allowed
			// permission bits and one as the denied bits. The reader has to deliver a 64-bit value
			// for each.
			permission.AllowMask = (Permission)dr.GetInt64(dr.GetOrdinal("AllowMask"));
			permission.DenyMask = (Permission)dr.GetInt64(dr.GetOrdinal("DenyMask"));
			permission.Implied = DataRecordHelper.GetBoolean(dr, "Implied", false);
		}

		/// <summary>
		/// The local user record; membership values (e-mail, dates) come from the membership
		/// store later (User.RefreshMembershipUser).
		/// </summary>
		public static User cs_PopulateUserFromIDataReader(IDataRecord dr)
		{
			User user = new User();
			user.UserID = DataRecordHelper.GetInt32(dr, "UserID");
			user.SettingsID = DataRecordHelper.GetInt32(dr, "SettingsID", 0);
			// Reads the column spelled UserName into Username.
			user.Username = DataRecordHelper.GetString(dr, "UserName", null);
			user.LastActivity = DataRecordHelper.GetDateTime(dr, "LastActivity", DateTime.MinValue);
			user.LastAction = DataRecordHelper.GetString(dr, "LastAction", string.Empty);
			// The UserAccountStatus column fills AccountStatus, and passes Approved as the enum's
			// second value.
			user.AccountStatus = (UserAccountStatus)DataRecordHelper.GetInt32(dr, "UserAccountStatus", (int)UserAccountStatus.Approved);
			user.BannedUntil = DataRecordHelper.GetDateTime(dr, "BannedUntil", DateTime.MinValue);
			user.BanReason = (UserBanReason)DataRecordHelper.GetInt32(dr, "BanReason", 0);
			user.ForceLogin = DataRecordHelper.GetBoolean(dr, "ForceLogin", false);
			user.ModerationLevel = (ModerationLevel)DataRecordHelper.GetInt32(dr, "ModerationLevel", 0);
			user.IsIgnored = DataRecordHelper.GetBoolean(dr, "IsIgnored", false);
			user.AvatarUrl = DataRecordHelper.GetString(dr, "AvatarUrl", null);
			user.EnableAvatar = DataRecordHelper.GetBoolean(dr, "EnableAvatar", false);
			user.IsAvatarApproved = DataRecordHelper.GetBoolean(dr, "IsAvatarApproved", false);
			user.EnableEmail = DataRecordHelper.GetBoolean(dr, "EnableEmail", true);
			user.EnableHtmlEmail = DataRecordHelper.GetBoolean(dr, "EnableHtmlEmail", true);
			user.EnableThreadTracking = DataRecordHelper.GetBoolean(dr, "EnableThreadTracking", false);
			user.EnableDisplayInMemberList = DataRecordHelper.GetBoolean(dr, "EnableDisplayInMemberList", true);
			user.EnablePrivateMessages = DataRecordHelper.GetBoolean(dr, "EnablePrivateMessages", true);
			user.EnableOnlineStatus = DataRecordHelper.GetBoolean(dr, "EnableOnlineStatus", true);
			user.PostSortOrder = (SortOrder)DataRecordHelper.GetInt32(dr, "PostSortOrder", 0);
			user.TotalPosts = DataRecordHelper.GetInt32(dr, "TotalPosts", 0);
			user.Points = DataRecordHelper.GetInt32(dr, "Points", 0);
			user.PostRank = DataRecordHelper.GetByteArray(dr, "PostRank", null);
			user.PublicToken = DataRecordHelper.GetGuid(dr, "PublicToken", Guid.Empty);
			user.AppUserToken = DataRecordHelper.GetString(dr, "AppUserToken", null);
			// Attaches the user's extended attributes from the same PropertyNames/PropertyValues
			// columns that every other type uses.
			user.SetSerializerData(PopulateSerializerDataIDataRecord(dr, SerializationType.User));
			return user;
		}

		#endregion

		#region Attachments

		public static PostAttachment PopulatePostAttachmentFromIDataRecord(IDataRecord dr)
		{
			PostAttachment attachment = new PostAttachment();
			attachment.PostID = DataRecordHelper.GetInt32(dr, "PostID", 0);
			attachment.SectionID = DataRecordHelper.GetInt32(dr, "SectionID", 0);
			attachment.UserID = DataRecordHelper.GetInt32(dr, "UserID", 0);
			attachment.FileName = DataRecordHelper.GetString(dr, "FileName", null);
			attachment.FriendlyFileName = DataRecordHelper.GetString(dr, "FriendlyFileName", null);
			attachment.ContentType = DataRecordHelper.GetString(dr, "ContentType", string.Empty);
			// The ContentSize column gives Length, and further down Created gives DateCreated.
			attachment.Length = DataRecordHelper.GetInt32(dr, "ContentSize", 0);
			attachment.IsRemote = DataRecordHelper.GetBoolean(dr, "IsRemote", false);
			attachment.DateCreated = DataRecordHelper.GetDateTime(dr, "Created", DateTime.MinValue);
			attachment.Height = DataRecordHelper.GetInt32(dr, "Height", 0);
			attachment.Width = DataRecordHelper.GetInt32(dr, "Width", 0);
			return attachment;
		}

		/// <summary>
		/// A row without an attachment (no FileName) gives null.
		/// </summary>
		public static PostAttachment PopulatePostAttachmentFromIDataRow(DataRow dr)
		{
			// FileName is checked before any object is built, so a row that carries no attachment
			// costs nothing and returns null.
			string fileName = RowString(dr, "FileName");
			if (fileName == null)
				return null;

			PostAttachment attachment = new PostAttachment();
			attachment.PostID = RowInt(dr, "PostID");
			attachment.SectionID = RowInt(dr, "SectionID");
			attachment.UserID = RowInt(dr, "UserID");
			attachment.FileName = fileName;
			attachment.FriendlyFileName = RowString(dr, "FriendlyFileName");
			attachment.ContentType = RowString(dr, "ContentType") ?? string.Empty;
			attachment.Length = RowInt(dr, "ContentSize");
			// A missing or null IsRemote column counts as false. When present, the column must
			// hold a boolean, because of the cast.
			attachment.IsRemote = dr.Table.Columns.Contains("IsRemote") && !dr.IsNull("IsRemote") && (bool)dr["IsRemote"];
			attachment.Height = RowInt(dr, "Height");
			attachment.Width = RowInt(dr, "Width");
			// When Created is absent or null, DateCreated keeps whatever value PostAttachment
			// gives it on construction.
			if (dr.Table.Columns.Contains("Created") && !dr.IsNull("Created"))
				attachment.DateCreated = (DateTime)dr["Created"];
			return attachment;
		}

		private static int RowInt(DataRow dr, string column)
		{
			if (!dr.Table.Columns.Contains(column) || dr.IsNull(column))
				return 0;
			// Convert.ToInt32 accepts other numeric column types, unlike a cast. For example, a
			// bigint 5 gives 5, but 3000000000 throws an OverflowException.
			return Convert.ToInt32(dr[column]);
		}

		#endregion

		#region Other objects

		public static Rating PopulateRatingFromIDataReader(IDataRecord dr)
		{
			Rating rating = new Rating();
			rating.RatingType = (RatingType)DataRecordHelper.GetInt32(dr, "RatingType");
			rating.ItemID = DataRecordHelper.GetInt32(dr, "ItemID");
			rating.UserID = DataRecordHelper.GetInt32(dr, "UserID");
			// The column named Rating fills the Value property.
			rating.Value = DataRecordHelper.GetInt32(dr, "Rating");
			rating.DateCreated = DataRecordHelper.GetDateTime(dr, "DateCreated", DateTime.MinValue);
			return rating;
		}

		public static Favorite PopulateFavoriteFromIDataReader(IDataRecord dr)
		{
			// Arguments are passed by position to the Favorite constructor: id, site, user, item,
			// favorite type, then application type.
			return new Favorite(
				DataRecordHelper.GetInt32(dr, "FavoriteID"),
				DataRecordHelper.GetInt32(dr, "SettingsID", 0),
				DataRecordHelper.GetInt32(dr, "UserID"),
				DataRecordHelper.GetInt32(dr, "ItemID"),
				(FavoriteType)DataRecordHelper.GetInt32(dr, "FavoriteType"),
				(ApplicationType)DataRecordHelper.GetInt32(dr, "ApplicationType", (int)ApplicationType.Unknown));
		}

		public static EventLogEntry PopulateEventLogEntryFromIDataReader(IDataRecord dr)
		{
			EventLogEntry entry = new EventLogEntry();
			entry.EntryID = DataRecordHelper.GetInt32(dr, "EntryID");
			entry.EventID = DataRecordHelper.GetInt32(dr, "EventID", 0);
			entry.EventType = (EventType)DataRecordHelper.GetInt32(dr, "EventType", 0);
			entry.SettingsID = DataRecordHelper.GetInt32(dr, "SettingsID", 0);
			entry.Message = DataRecordHelper.GetString(dr, "Message", string.Empty);
			entry.Category = DataRecordHelper.GetString(dr, "Category", string.Empty);
			entry.MachineName = DataRecordHelper.GetString(dr, "MachineName", string.Empty);
			entry.EventDate = DataRecordHelper.GetDateTime(dr, "EventDate", DateTime.MinValue);
			return entry;
		}

		/// <summary>
		/// One row of the exception log, as a CSException of the logged category and message.
		/// </summary>
		public static CSException PopulateForumExceptionFromIDataReader(IDataRecord dr)
		{
			// Using the public constructor runs Init, so the request fields of the rebuilt
			// exception come from the request that reads the log rather than the one that logged
			// it. An empty ExceptionMessage makes Message return the type's name.
			return new CSException(
				(CSExceptionType)DataRecordHelper.GetInt32(dr, "Category", (int)CSExceptionType.UnknownError),
				DataRecordHelper.GetString(dr, "ExceptionMessage", string.Empty));
		}

		/// <summary>
		/// This is an instance method, unlike the others here, so callers need a provider instance.
		/// The ID column fills FriendshipID.
		/// </summary>
		public Friendship PopulateFriendshipFromIDataReader(IDataRecord dr)
		{
			Friendship friendship = new Friendship();
			friendship.FriendshipID = DataRecordHelper.GetInt32(dr, "ID");
			friendship.RequestorID = DataRecordHelper.GetInt32(dr, "RequestorUserID");
			friendship.RequesteeID = DataRecordHelper.GetInt32(dr, "RequesteeUserID");
			friendship.RequestMessage = DataRecordHelper.GetString(dr, "Message", string.Empty);
			friendship.FriendshipState = (FriendshipState)DataRecordHelper.GetInt32(dr, "FriendshipState", 0);
			friendship.CreatedDate = DataRecordHelper.GetDateTime(dr, "CreatedDate", DateTime.MinValue);
			friendship.LastModifiedDate = DataRecordHelper.GetDateTime(dr, "LastModifiedDate", DateTime.MinValue);
			return friendship;
		}

		public static Link PopulateLinkFromIDataReader(IDataRecord dr)
		{
			Link link = new Link();
			link.LinkID = DataRecordHelper.GetInt32(dr, "LinkID");
			link.LinkCategoryID = DataRecordHelper.GetInt32(dr, "LinkCategoryID");
			link.Title = DataRecordHelper.GetString(dr, "Title", string.Empty);
			link.Url = DataRecordHelper.GetString(dr, "Url", string.Empty);
			link.Description = DataRecordHelper.GetString(dr, "Description", string.Empty);
			link.Rel = DataRecordHelper.GetString(dr, "Rel", string.Empty);
			link.IsEnabled = DataRecordHelper.GetBoolean(dr, "IsEnabled", true);
			link.SortOrder = DataRecordHelper.GetInt32(dr, "SortOrder", 0);
			link.DateCreated = DataRecordHelper.GetDateTime(dr, "DateCreated", DateTime.MinValue);
			return link;
		}

		public static Tag PopulateTagFromIDataReader(IDataRecord dr)
		{
			// Name is read without the fallback argument that TotalCount gets.
			return new Tag(DataRecordHelper.GetString(dr, "Name"), DataRecordHelper.GetInt32(dr, "TotalCount", 0));
		}

		public static UserInvitation PopulateUserInvitationFromIReader(IDataRecord dr)
		{
			UserInvitation invitation = new UserInvitation();
			// InvitationKey is read directly through GetGuid, so the column has to exist.
			invitation.InvitationKey = dr.GetGuid(dr.GetOrdinal("InvitationKey"));
			invitation.UserID = DataRecordHelper.GetInt32(dr, "UserID");
			invitation.Email = DataRecordHelper.GetString(dr, "Email", string.Empty);
			invitation.DateInvited = DataRecordHelper.GetDateTime(dr, "DateInvited", DateTime.MinValue);
			// SerializationType.Other is passed only for form's sake, because the overload ignores
			// it.
			invitation.SetSerializerData(PopulateSerializerDataIDataRecord(dr, SerializationType.Other));
			return invitation;
		}

		#endregion
	}
}
