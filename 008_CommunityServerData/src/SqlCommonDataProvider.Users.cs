/*
 * Maps user, section, group, membership, permission and e-mail subscription operations of a
 * partial SQL data provider onto stored procedures. Each method builds typed SqlParameters, and
 * nearly every call also passes the current site's settings parameter. Results come back in one of
 * two ways: through row-mapping delegates handed to the list and single-row helpers, or through
 * output parameters read once the call has finished. Some methods combine steps. User creation
 * goes to the membership store before the local procedure runs. Section loading reads two result
 * sets and joins permissions to sections by ID. The subscription updates check view permission in
 * code before telling the database which rows to keep or drop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web.Security;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Hubs.Components;
using Valbeto.Common;

namespace CommunityServer.Data
{
	/// <summary>
	/// Users, sections, groups, memberships, permissions and e-mail subscriptions.
	/// </summary>
	public partial class SqlCommonDataProvider : CommonDataProvider
	{
		#region Users

		/// <summary>
		/// The local user record by ID or name (null when there is none); isOnline records the
		/// user's last action as now.
		/// </summary>
		public override User GetUser(int userID, string username, bool isOnline, bool isEditable, string lastAction)
		{
			// Both the ID and the name go to the procedure, which picks the row.
			// cs_PopulateUserFromIDataReader maps that row into a User.
			return ExecuteSingle("cs_User_Get", cs_PopulateUserFromIDataReader,
				Param("@UserID", SqlDbType.Int, userID),
				Param("@UserName", SqlDbType.NVarChar, username),
				Param("@IsOnline", SqlDbType.Bit, isOnline),
				Param("@LastAction", SqlDbType.NVarChar, lastAction),
				SettingsIDParameter());
		}

		/// <summary>
		/// A local user for a member of the membership store that has no local record yet.
		/// </summary>
		public override User CreateLocalUser(MembershipUser membershipUser)
		{
			// Nothing is stored here. The returned User exists only in memory until it is passed
			// to a create call.
			User user = new User(membershipUser.UserName);
			user.RefreshMembershipUser(membershipUser);
			user.SettingsID = GetSettingsID();
			// Account status follows the store's approval flag. An approved member becomes
			// Approved, and an unapproved one becomes ApprovalPending.
			user.AccountStatus = membershipUser.IsApproved ? UserAccountStatus.Approved : UserAccountStatus.ApprovalPending;
			return user;
		}

		public override User CreateUpdateDeleteUser(User user, DataProviderAction action, out CreateUserStatus status)
		{
			// Passes false, so a Create through this overload also creates the member in the
			// membership store.
			return CreateUpdateDeleteUser(user, action, false, out status);
		}

		/// <summary>
		/// A new user is first created in the membership store (unless only the local record is
		/// wanted); the procedure then reports the status and the user's ID.
		/// </summary>
		public override User CreateUpdateDeleteUser(User user, DataProviderAction action, bool createLocalUserOnly, out CreateUserStatus status)
		{
			// Only a full create touches the membership store. Updates, deletes and local-only
			// creates go straight to the procedure.
			if (action == DataProviderAction.Create && !createLocalUserOnly)
			{
				IMembership members = MemberRoleProfileProvider.Instance().Members;
				try
				{
					// The local user is refreshed from the member the store returns, so the two
					// hold the same account data before the local row is written.
					user.RefreshMembershipUser(members.Create(user.Username, user.Password, user.Email, user.PasswordQuestion, user.PasswordAnswer));
				}
				catch (Exception ex)
				{
					// Any exception from the store becomes a CreateUserStatus, and the method
					// returns before the procedure runs. A failed member creation therefore writes
					// no local row.
					status = members.GetCreateUserStatus(ex);
					return null;
				}
			}

			// Extended properties travel as two NText strings, the serializer's Keys and Values,
			// which the procedure stores alongside the fixed columns.
			SerializerData data = user.GetSerializerData();
			SqlParameter userID = Param("@UserID", SqlDbType.Int, user.UserID);
			// The parameter is two-way. On update and delete it names the row, and on create the
			// procedure writes the new ID back into it.
			userID.Direction = ParameterDirection.InputOutput;
			SqlParameter statusParameter = Output("@Status", SqlDbType.Int);

			ExecuteNonQuery("cs_User_CreateUpdateDelete",
				Param("@Action", SqlDbType.Int, (int)action),
				userID,
				Param("@UserName", SqlDbType.NVarChar, user.Username),
				Param("@UserAccountStatus", SqlDbType.SmallInt, (int)user.AccountStatus),
				Param("@BannedUntil", SqlDbType.DateTime, user.BannedUntil == DateTime.MinValue ? (object)null : user.BannedUntil),
				Param("@BanReason", SqlDbType.Int, (int)user.BanReason),
				Param("@ForceLogin", SqlDbType.Bit, user.ForceLogin),
				Param("@ModerationLevel", SqlDbType.Int, (int)user.ModerationLevel),
				Param("@IsIgnored", SqlDbType.Bit, user.IsIgnored),
				Param("@AvatarUrl", SqlDbType.NVarChar, user.AvatarUrl),
				Param("@EnableAvatar", SqlDbType.Bit, user.EnableAvatar),
				Param("@IsAvatarApproved", SqlDbType.Bit, user.IsAvatarApproved),
				Param("@EnableEmail", SqlDbType.Bit, user.EnableEmail),
				Param("@EnableHtmlEmail", SqlDbType.Bit, user.EnableHtmlEmail),
				Param("@EnableThreadTracking", SqlDbType.Bit, user.EnableThreadTracking),
				Param("@EnableDisplayInMemberList", SqlDbType.Bit, user.EnableDisplayInMemberList),
				Param("@EnablePrivateMessages", SqlDbType.Bit, user.EnablePrivateMessages),
				Param("@EnableOnlineStatus", SqlDbType.Bit, user.EnableOnlineStatus),
				Param("@PostSortOrder", SqlDbType.Int, (int)user.PostSortOrder),
				Param("@AppUserToken", SqlDbType.NVarChar, user.AppUserToken),
				Param("@PropertyNames", SqlDbType.NText, data.Keys),
				Param("@PropertyValues", SqlDbType.NText, data.Values),
				statusParameter,
				SettingsIDParameter());

			// The status is read for every action, so a delete still reports the procedure's
			// verdict even though it returns null.
			status = (CreateUserStatus)Convert.ToInt32(statusParameter.Value);
			if (action == DataProviderAction.Delete)
				return null;
			// After a create this is the new ID. After an update it is the ID that was sent.
			user.UserID = (int)userID.Value;
			return user;
		}

		/// <summary>
		/// Deletes the user; their posts pass to reassignUserName (the anonymous user when empty).
		/// </summary>
		public override DeleteUserStatus DeleteUser(int userID, string reassignUserName)
		{
			SqlParameter status = Output("@Status", SqlDbType.Int);
			ExecuteNonQuery("cs_User_Delete",
				Param("@UserID", SqlDbType.Int, userID),
				Param("@ReassignUserName", SqlDbType.NVarChar, Globals.IsNullorEmpty(reassignUserName) ? User.AnonymousUsername : reassignUserName),
				status,
				SettingsIDParameter());
			return (DeleteUserStatus)Convert.ToInt32(status.Value);
		}

		public override RenameUserStatus RenameUser(int userID, string desiredUserName, bool ignoreDisallowedNames)
		{
			// The disallowed-name check runs in code before any database work, and passing
			// ignoreDisallowedNames as true skips it. Every other outcome comes from the
			// procedure's status code.
			if (!ignoreDisallowedNames && DisallowedNames.NameIsDisallowed(desiredUserName))
				return RenameUserStatus.DisallowedUserName;

			SqlParameter status = Output("@Status", SqlDbType.Int);
			ExecuteNonQuery("cs_User_Rename",
				Param("@UserID", SqlDbType.Int, userID),
				Param("@DesiredUserName", SqlDbType.NVarChar, desiredUserName),
				status,
				SettingsIDParameter());
			return (RenameUserStatus)Convert.ToInt32(status.Value);
		}

		public override List<User> GetUserList(UserQuery query, bool includeModerationCounts)
		{
			int totalUsers;
			// The total count is computed but dropped, so this overload returns only the page.
			return GetUserList(query, includeModerationCounts, out totalUsers);
		}

		/// <summary>
		/// One page of the users the query selects: SqlGenerator writes the select of their IDs
		/// (with @SearchText as a parameter), the procedure pages it and counts it.
		/// </summary>
		public override List<User> GetUserList(UserQuery query, bool includeModerationCounts, out int totalUsers)
		{
			SqlParameter total = Output("@TotalRecords", SqlDbType.Int);
			// The generated SQL is sent as text and run inside cs_Users_GetUserSet. Paging, page
			// size and the search text are separate parameters.
			string select = SqlGenerator.BuildMemberQuery(query, databaseOwner);
			List<User> users = ExecuteList("cs_Users_GetUserSet", cs_PopulateUserFromIDataReader,
				Param("@sqlPopulate", SqlDbType.NText, select),
				Param("@SearchText", SqlDbType.NVarChar, query.SearchText),
				Param("@PageIndex", SqlDbType.Int, query.PageIndex),
				Param("@PageSize", SqlDbType.Int, SQLHelper.GetSafeSqlInt(query.PageSize)),
				Param("@IncludeModerationCounts", SqlDbType.Bit, includeModerationCounts),
				total,
				SettingsIDParameter());
			// When the procedure leaves @TotalRecords null, the page's own row count stands in.
			// For example, 7 rows and no total give totalUsers 7, even if more pages exist.
			totalUsers = total.Value is int ? (int)total.Value : users.Count;
			return users;
		}

		/// <summary>
		/// Runs SqlGenerator's count query, which sets @recordCount.
		/// </summary>
		public override int UserCount(UserQuery query, int settingsID)
		{
			using (SqlConnection conn = GetSqlConnection())
			{
				// This is a text command rather than a procedure. Passing true to BuildMemberQuery
				// asks for the counting form of the member query.
				SqlCommand cmd = new SqlCommand(SqlGenerator.BuildMemberQuery(query, databaseOwner, true), conn);
				cmd.Parameters.Add(Param("@SearchText", SqlDbType.NVarChar, query.SearchText));
				SqlParameter count = Output("@recordCount", SqlDbType.Int);
				cmd.Parameters.Add(count);
				// The connection opens only once both parameters are attached. The using block
				// closes it even when ExecuteNonQuery throws.
				conn.Open();
				cmd.ExecuteNonQuery();
				// The output value is available only after execution. Convert.ToInt32 turns the
				// boxed int into the count.
				return Convert.ToInt32(count.Value);
			}
		}

		/// <summary>
		/// &lt;xml&gt;&lt;i&gt;value&lt;/i&gt;...&lt;/xml&gt;, the list form the procedures read with OPENXML.
		/// </summary>
		private static string ListToXml(string[] values)
		{
			// Each value is escaped with SecurityElement.Escape, so ampersands, angle brackets and
			// quotes inside a value cannot break the list. For example, "a&b" is written as
			// "a&amp;b". An empty array yields only the opening and closing xml element, and a
			// null array throws in the foreach.
			StringBuilder xml = new StringBuilder("<xml>");
			foreach (string value in values)
				xml.Append("<i>").Append(System.Security.SecurityElement.Escape(value)).Append("</i>");
			return xml.Append("</xml>").ToString();
		}

		public override void ToggleUserForceLogin(User user)
		{
			// Only the ID is sent and the procedure decides the new flag. The ForceLogin value on
			// the User object passed in is not changed here.
			ExecuteNonQuery("cs_User_ToggleForceLogin",
				Param("@UserID", SqlDbType.Int, user.UserID),
				SettingsIDParameter());
		}

		/// <summary>
		/// After a change of the user's roles: drops the user's thread and section subscriptions in
		/// sections the user may no longer view.
		/// </summary>
		public override void UpdateUserSubscriptions(User user)
		{
			// Collects every section the user may view, across all applications, so the procedure
			// knows which subscriptions to keep.
			List<Section> viewable = new List<Section>();
			foreach (CSApplicationData application in ApplicationSet.Applications)
			{
				// An application contributes IDs only when it implements ILegacyApplication and is
				// enabled. Sections of any other application are left out of the list.
				ILegacyApplication legacy = application as ILegacyApplication;
				if (legacy != null && application.Enabled)
				{
					foreach (Section section in legacy.Sections())
					{
						// The check reads the roles held by the User object passed in, so those
						// roles decide which sections count as viewable.
						if (Permissions.ValidatePermissions(section, Permission.View, user))
							viewable.Add(section);
					}
				}
			}

			ExecuteNonQuery("cs_User_UpdateSubscriptions",
				Param("@UserID", SqlDbType.Int, user.UserID),
				Param("@SectionIDs", SqlDbType.NText, ConvertSectionIDsToXML(viewable.ConvertAll(s => s.SectionID).ToArray())),
				SettingsIDParameter());
		}

		public override bool AddOpenId(OpenId openId)
		{
			// True when the procedure reports at least one affected row. A count of zero gives
			// false.
			return ExecuteNonQuery("cs_OpenID_Add",
				Param("@OpenID", SqlDbType.NVarChar, openId.Url),
				Param("@UserID", SqlDbType.Int, openId.User.UserID),
				SettingsIDParameter()) > 0;
		}

		public override bool DeleteOpenId(string openIdUrl, int userID)
		{
			// Same rule as AddOpenId: the result is true only when at least one row was affected.
			return ExecuteNonQuery("cs_OpenID_Delete",
				Param("@OpenID", SqlDbType.NVarChar, openIdUrl),
				Param("@UserID", SqlDbType.Int, userID),
				SettingsIDParameter()) > 0;
		}

		#endregion

		#region Sections and groups

		/// <summary>
		/// The page of sections the query selects: SectionQueryBuilder writes the selecting SQL, the
		/// procedure pages it and returns the sections, then their role permissions
		/// (SectionID with the permission columns).
		/// </summary>
		public override SectionSet GetSections(SectionQuery query)
		{
			// byID lets rows in the second result set find their section directly, while the
			// sections list keeps the page order the procedure returned.
			Dictionary<int, Section> byID = new Dictionary<int, Section>();
			List<Section> sections = new List<Section>();
			SqlParameter total = Output("@TotalRecords", SqlDbType.Int);

			using (SqlConnection conn = GetSqlConnection())
			{
				// Uses a hand-built command and reader instead of the list helper, because the
				// reader must move on to a second result set.
				SqlCommand cmd = CreateSprocCommand("cs_Sections_GetSectionSet", conn);
				cmd.Parameters.Add(Param("@sqlPopulate", SqlDbType.NText, new SectionQueryBuilder(query, databaseOwner).BuildQuery()));
				cmd.Parameters.Add(Param("@PageIndex", SqlDbType.Int, query.PageIndex));
				cmd.Parameters.Add(Param("@PageSize", SqlDbType.Int, SQLHelper.GetSafeSqlInt(query.PageSize)));
				cmd.Parameters.Add(total);
				cmd.Parameters.Add(SettingsIDParameter());
				conn.Open();
				// CommandBehavior.CloseConnection closes the connection when the reader is
				// disposed. The outer using then disposes a connection that is already closed.
				using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
				{
					while (reader.Read())
					{
						// The ApplicationType column picks the concrete section class. When the
						// column gives no value, the query's own application type is used instead.
						Section section = CreateSection((ApplicationType)DataRecordHelper.GetInt32(reader, "ApplicationType", (int)query.ApplicationType));
						PopulateSectionFromIDataRecord(reader, section);
						// The map uses indexer assignment, so a repeated SectionID overwrites the
						// earlier map entry while the list keeps both rows.
						byID[section.SectionID] = section;
						sections.Add(section);
					}

					// The permission result set is optional. Without it, the sections keep only
					// the permissions their constructors give them.
					if (reader.NextResult())
					{
						while (reader.Read())
						{
							Section section;
							// Permission rows whose SectionID is not on this page are skipped.
							if (byID.TryGetValue(DataRecordHelper.GetInt32(reader, "SectionID"), out section))
							{
								// The new permission has the same runtime type as the section's
								// default role permission, so each section kind gets its own
								// permission class. Activator.CreateInstance needs a public
								// parameterless constructor on that type and throws when there is
								// none.
								PermissionBase permission = (PermissionBase)Activator.CreateInstance(section.DefaultRolePermission.GetType());
								PopulatePermissionFromIDataReader(permission, reader);
								// Entries are keyed by permission Name, so a later row with the
								// same name replaces an earlier one.
								section.PermissionSet[permission.Name] = permission;
							}
						}
					}
				}
			}

			// The same fallback as in GetUserList: a null total becomes the number of sections
			// read.
			return new SectionSet(sections, total.Value is int ? (int)total.Value : sections.Count);
		}

		/// <summary>
		/// The section class of each application that keeps its sections in cs_Sections.
		/// </summary>
		protected virtual Section CreateSection(ApplicationType applicationType)
		{
			// Because the method is virtual, a subclass can add application types. Anything this
			// switch does not handle throws, so GetSections fails on a row whose application type
			// has no class here.
			switch (applicationType)
			{
				case ApplicationType.Forum:
					return new Forum();
				case ApplicationType.Weblog:
					return new Weblog();
				case ApplicationType.Hub:
					return new Hub();
				case ApplicationType.Gallery:
					return new CommunityServer.Galleries.Components.Gallery();
				case ApplicationType.FileGallery:
					return new CommunityServer.Files.Components.Folder();
				case ApplicationType.MediaGallery:
					return new CommunityServer.MediaGalleries.Components.MediaGallery();
				default:
					throw new CSException(CSExceptionType.SectionNotFound, "No section class for application " + applicationType);
			}
		}

		/// <summary>
		/// Returns the section's ID (the new one on create).
		/// </summary>
		public override int CreateUpdateDeleteSection(Section section, DataProviderAction action)
		{
			// Extended properties are serialized into two parallel strings. CreateUpdateDelete
			// takes the ID parameter's name and value together with the action, and yields the
			// section's ID.
			SerializerData data = section.GetSerializerData();
			return CreateUpdateDelete("cs_Section_CreateUpdateDelete", "@SectionID", section.SectionID, action,
				Param("@ParentID", SqlDbType.Int, section.ParentID),
				Param("@GroupID", SqlDbType.Int, section.GroupID),
				Param("@ApplicationType", SqlDbType.SmallInt, (int)section.ApplicationType),
				Param("@ApplicationKey", SqlDbType.NVarChar, section.ApplicationKey),
				Param("@Name", SqlDbType.NVarChar, section.Name),
				Param("@Description", SqlDbType.NVarChar, section.Description),
				Param("@NewsgroupName", SqlDbType.NVarChar, section.NewsgroupName),
				Param("@Url", SqlDbType.NVarChar, section.NavigateUrl),
				Param("@DefaultLanguage", SqlDbType.NVarChar, section.DefaultLanguage),
				Param("@SortOrder", SqlDbType.Int, section.SortOrder),
				Param("@DisplayMask", SqlDbType.Binary, section.DisplayMask),
				Param("@ForumType", SqlDbType.Int, (int)section.ForumType),
				Param("@HubSectionID", SqlDbType.Int, section.HubSectionID),
				Param("@IsActive", SqlDbType.Bit, section.IsActive),
				Param("@IsSearchable", SqlDbType.Bit, section.IsSearchable),
				Param("@IsModerated", SqlDbType.Bit, section.IsModerated),
				Param("@IsCommunityAggregated", SqlDbType.Bit, section.IsCommunityAggregated),
				Param("@EnableAnonymousPosting", SqlDbType.Bit, section.EnableAnonymousPosting),
				Param("@EnablePostStatistics", SqlDbType.Bit, section.EnablePostStatistics),
				Param("@DaysToView", SqlDbType.Int, (int)section.DefaultThreadDateFilter),
				Param("@Owners", SqlDbType.NVarChar, section.Owners),
				Param("@PropertyNames", SqlDbType.NText, data.Keys),
				Param("@PropertyValues", SqlDbType.NText, data.Values));
		}

		public override void SectionMoveOrReOrder(int groupID, int sectionID, int index)
		{
			ExecuteNonQuery("cs_Section_MoveOrReOrder",
				Param("@GroupID", SqlDbType.Int, groupID),
				Param("@SectionID", SqlDbType.Int, sectionID),
				Param("@Index", SqlDbType.Int, index),
				SettingsIDParameter());
		}

		/// <summary>
		/// The groups of the application by GroupID; with requireModeration only groups holding
		/// sections with posts to moderate.
		/// </summary>
		public override Dictionary<int, Group> GetGroups(ApplicationType applicationType, bool requireModeration)
		{
			Dictionary<int, Group> groups = new Dictionary<int, Group>();
			// Entries are keyed by GroupID, so if the procedure returned a GroupID twice, the
			// later row would win.
			foreach (Group group in ExecuteList("cs_Groups_Get", PopulateGroup,
				Param("@ApplicationType", SqlDbType.SmallInt, (int)applicationType),
				Param("@RequireModeration", SqlDbType.Bit, requireModeration),
				SettingsIDParameter()))
			{
				groups[group.GroupID] = group;
			}
			return groups;
		}

		private static Group PopulateGroup(IDataRecord dr)
		{
			// Every column except GroupID has a fallback. The fallbacks are an empty name or
			// description, zeros, ApplicationType.Unknown and false for HideSections.
			Group group = new Group(DataRecordHelper.GetString(dr, "Name", string.Empty));
			group.GroupID = DataRecordHelper.GetInt32(dr, "GroupID");
			group.ParentGroupID = DataRecordHelper.GetInt32(dr, "ParentGroupID", 0);
			group.SettingsID = DataRecordHelper.GetInt32(dr, "SettingsID", 0);
			group.Description = DataRecordHelper.GetString(dr, "Description", string.Empty);
			group.SortOrder = DataRecordHelper.GetInt32(dr, "SortOrder", 0);
			group.ApplicationType = (ApplicationType)DataRecordHelper.GetInt32(dr, "ApplicationType", (int)ApplicationType.Unknown);
			group.HideSections = DataRecordHelper.GetBoolean(dr, "HideSections", false);
			return group;
		}

		public override int CreateUpdateDeleteGroup(Group group, DataProviderAction action)
		{
			// Uses the same create, update or delete helper as sections, keyed by @GroupID.
			return CreateUpdateDelete("cs_Group_CreateUpdateDelete", "@GroupID", group.GroupID, action,
				Param("@ParentGroupID", SqlDbType.Int, group.ParentGroupID),
				Param("@Name", SqlDbType.NVarChar, group.Name),
				Param("@Description", SqlDbType.NVarChar, group.Description),
				Param("@SortOrder", SqlDbType.Int, group.SortOrder),
				Param("@ApplicationType", SqlDbType.SmallInt, (int)group.ApplicationType),
				Param("@HideSections", SqlDbType.Bit, group.HideSections));
		}

		/// <summary>
		/// SectionID to the date the user last read the section.
		/// </summary>
		public override HybridDictionary GetSectionsRead(int userID)
		{
			HybridDictionary read = new HybridDictionary();
			// Each row becomes a SectionID and LastActivity pair before being copied into the
			// dictionary.
			foreach (KeyValuePair<int, DateTime> entry in ExecuteList("cs_Sections_GetRead",
				dr => new KeyValuePair<int, DateTime>(DataRecordHelper.GetInt32(dr, "SectionID"), DataRecordHelper.GetDateTime(dr, "LastActivity")),
				Param("@UserID", SqlDbType.Int, userID),
				SettingsIDParameter()))
			{
				// Indexer assignment means a duplicate SectionID keeps its last date.
				read[entry.Key] = entry.Value;
			}
			return read;
		}

		public override void RemoveSectionTracking(int sectionID, int userID)
		{
			ExecuteNonQuery("cs_Section_RemoveTracking",
				Param("@SectionID", SqlDbType.Int, sectionID),
				Param("@UserID", SqlDbType.Int, userID),
				SettingsIDParameter());
		}

		/// <summary>
		/// After a change of the section's permissions: drops the subscriptions of users who may no
		/// longer view the section.
		/// </summary>
		public override void UpdateSectionSubscriptions(Section section)
		{
			// The subscriber IDs are fully loaded into a list before any removal call runs, so the
			// deletes never overlap an open reader.
			foreach (int userID in ExecuteList("cs_Section_GetSubscriberIDs", dr => DataRecordHelper.GetInt32(dr, "UserID"),
				Param("@SectionID", SqlDbType.Int, section.SectionID),
				SettingsIDParameter()))
			{
				// A user who cannot be loaded counts as unable to view, so that ID's subscriptions
				// to the section are removed as well.
				User user = Users.GetUser(userID, false);
				if (user == null || !Permissions.ValidatePermissions(section, Permission.View, user))
					RemoveSectionSubscriptions(section.SectionID, userID);
			}
		}

		private void RemoveSectionSubscriptions(int sectionID, int userID)
		{
			ExecuteNonQuery("cs_Section_RemoveSubscriptions",
				Param("@SectionID", SqlDbType.Int, sectionID),
				Param("@UserID", SqlDbType.Int, userID),
				SettingsIDParameter());
		}

		#endregion

		#region Section membership

		private static SectionMembership PopulateSectionMembership(IDataRecord dr)
		{
			// SectionID, UserID and MembershipType have no fallback. ApplicationType falls back to
			// Unknown and DateCreated falls back to DateTime.MinValue.
			SectionMembership membership = new SectionMembership(
				DataRecordHelper.GetInt32(dr, "SectionID"),
				DataRecordHelper.GetInt32(dr, "UserID"),
				(ApplicationType)DataRecordHelper.GetInt32(dr, "ApplicationType", (int)ApplicationType.Unknown),
				(SectionMembershipType)DataRecordHelper.GetInt32(dr, "MembershipType"));
			membership.DateAdded = DataRecordHelper.GetDateTime(dr, "DateCreated", DateTime.MinValue);
			return membership;
		}

		public override SectionMembership CreateSectionMembership(int sectionID, int userID, ApplicationType applicationType, SectionMembershipType membershipType)
		{
			// The procedure returns the created row, which is mapped the same way as in the
			// lookups.
			return ExecuteSingle("cs_SectionMembership_Create", PopulateSectionMembership,
				Param("@SectionID", SqlDbType.Int, sectionID),
				Param("@UserID", SqlDbType.Int, userID),
				Param("@ApplicationType", SqlDbType.SmallInt, (int)applicationType),
				Param("@MembershipType", SqlDbType.Int, (int)membershipType),
				SettingsIDParameter());
		}

		public override SectionMembership GetSectionMembership(int sectionID, int userID, SectionMembershipType membershipType)
		{
			return ExecuteSingle("cs_SectionMembership_Get", PopulateSectionMembership,
				Param("@SectionID", SqlDbType.Int, sectionID),
				Param("@UserID", SqlDbType.Int, userID),
				Param("@MembershipType", SqlDbType.Int, (int)membershipType),
				SettingsIDParameter());
		}

		public override List<SectionMembership> GetSectionMembership(int userID)
		{
			return ExecuteList("cs_SectionMembership_GetByUser", PopulateSectionMembership,
				Param("@UserID", SqlDbType.Int, userID),
				SettingsIDParameter());
		}

		public override List<SectionMembership> GetSectionMembers(int sectionID)
		{
			// SectionMembershipType.None asks for members of every type.
			return GetSectionMembers(sectionID, SectionMembershipType.None);
		}

		/// <summary>
		/// The members of the section; a type other than None keeps only members of that type.
		/// </summary>
		public override List<SectionMembership> GetSectionMembers(int sectionID, SectionMembershipType membershipType)
		{
			return ExecuteList("cs_SectionMembers_Get", PopulateSectionMembership,
				Param("@SectionID", SqlDbType.Int, sectionID),
				Param("@MembershipType", SqlDbType.Int, (int)membershipType),
				SettingsIDParameter());
		}

		public override void DeleteSectionMembership(int sectionID, int userID, SectionMembershipType membershipType)
		{
			ExecuteNonQuery("cs_SectionMembership_Delete",
				Param("@SectionID", SqlDbType.Int, sectionID),
				Param("@UserID", SqlDbType.Int, userID),
				Param("@MembershipType", SqlDbType.Int, (int)membershipType),
				SettingsIDParameter());
		}

		public override void DeleteSectionMembership(int userID)
		{
			ExecuteNonQuery("cs_SectionMembership_DeleteByUser", Param("@UserID", SqlDbType.Int, userID), SettingsIDParameter());
		}

		public override void DeleteSectionMembers(int sectionID)
		{
			ExecuteNonQuery("cs_SectionMembers_Delete", Param("@SectionID", SqlDbType.Int, sectionID), SettingsIDParameter());
		}

		#endregion

		#region Permissions

		public override void CreateUpdateDeletePermission(PermissionBase permission, DataProviderAction action)
		{
			// The allow and deny masks are sent as signed 64-bit BigInt values, and the action
			// picks create, update or delete in the procedure.
			ExecuteNonQuery("cs_Permission_CreateUpdateDelete",
				Param("@Action", SqlDbType.Int, (int)action),
				Param("@RoleID", SqlDbType.UniqueIdentifier, permission.RoleID),
				Param("@SectionID", SqlDbType.Int, permission.SectionID),
				Param("@GroupID", SqlDbType.Int, permission.GroupID),
				Param("@ApplicationType", SqlDbType.SmallInt, (int)permission.ApplicationType),
				Param("@AllowMask", SqlDbType.BigInt, (long)permission.AllowMask),
				Param("@DenyMask", SqlDbType.BigInt, (long)permission.DenyMask),
				SettingsIDParameter());
		}

		public override void DeletePermissionsByRole(Guid roleID)
		{
			ExecuteNonQuery("cs_Permissions_DeleteByRole", Param("@RoleID", SqlDbType.UniqueIdentifier, roleID), SettingsIDParameter());
		}

		public override void SetSectionIsPublic(int sectionID, bool isPublic)
		{
			ExecuteNonQuery("cs_Section_SetIsPublic",
				Param("@SectionID", SqlDbType.Int, sectionID),
				Param("@IsPublic", SqlDbType.Bit, isPublic),
				SettingsIDParameter());
		}

		public override void SetSectionIsPublic(int applicationType, Guid everyoneRoleID, bool isPublic)
		{
			// Passes -1 as the group, so the update covers the application's sections in every
			// group.
			SetSectionIsPublic(applicationType, -1, everyoneRoleID, isPublic);
		}

		/// <summary>
		/// Sets IsPublic of the application's sections (of one group; -1: all) from whether the
		/// everyone role may view them; isPublic is the value for sections without such a
		/// permission row.
		/// </summary>
		public override void SetSectionIsPublic(int applicationType, int groupID, Guid everyoneRoleID, bool isPublic)
		{
			ExecuteNonQuery("cs_Sections_SetIsPublic",
				Param("@ApplicationType", SqlDbType.SmallInt, applicationType),
				Param("@GroupID", SqlDbType.Int, groupID),
				Param("@EveryoneRoleID", SqlDbType.UniqueIdentifier, everyoneRoleID),
				Param("@ViewMask", SqlDbType.BigInt, (long)Permission.View),
				Param("@IsPublic", SqlDbType.Bit, isPublic),
				SettingsIDParameter());
		}

		#endregion

		#region Email tracking and subscriptions

		/// <summary>
		/// Users to notify, keyed by e-mail address.
		/// </summary>
		private Hashtable GetEmailUsers(string sprocName, int postID)
		{
			// The table is keyed by e-mail address. Two users who share an address collapse into
			// the later one, so each address appears once per call.
			Hashtable users = new Hashtable();
			foreach (User user in ExecuteList(sprocName, dr =>
				{
					User u = cs_PopulateUserFromIDataReader(dr);
					// The address is read from the Email column after the standard user mapping,
					// and it becomes the table key.
					u.Email = DataRecordHelper.GetString(dr, "Email", string.Empty);
					return u;
				}, Param("@PostID", SqlDbType.Int, postID), SettingsIDParameter()))
			{
				users[user.Email] = user;
			}
			return users;
		}

		public override Hashtable GetEmailsTrackingThread(int postID)
		{
			// This wrapper and the two that follow differ only in the procedure that selects the
			// recipients for the post.
			return GetEmailUsers("cs_Emails_TrackingThread", postID);
		}

		public override Hashtable GetEmailsTrackingSectionByPostID(int postID)
		{
			return GetEmailUsers("cs_Emails_TrackingSectionByPostID", postID);
		}

		public override Hashtable GetEmailsSectionSubscriptions(int postID)
		{
			return GetEmailUsers("cs_Emails_SectionSubscriptions", postID);
		}

		/// <summary>
		/// The address's subscription to the section: column name to value (empty when none).
		/// </summary>
		public override Hashtable GetSectionSubscription(string email, int sectionID)
		{
			Hashtable subscription = new Hashtable();
			// The delegate fills the outer table and its return value is ignored. Null columns are
			// stored as null rather than DBNull, and when there is no row the table stays empty.
			ExecuteSingle("cs_SectionSubscription_Get", dr =>
				{
					for (int i = 0; i < dr.FieldCount; i++)
						subscription[dr.GetName(i)] = dr.IsDBNull(i) ? null : dr.GetValue(i);
					return subscription;
				},
				Param("@Email", SqlDbType.NVarChar, email),
				Param("@SectionID", SqlDbType.Int, sectionID),
				SettingsIDParameter());
			return subscription;
		}

		/// <summary>
		/// Returns the new subscription's ID, which the confirmation mail carries.
		/// </summary>
		public override Guid SubscribeToSection(string email, int sectionID, EmailSubscriptionType subscriptionType, int userID)
		{
			// The procedure creates the ID and returns it through this output parameter.
			SqlParameter subscriptionID = Output("@SubscriptionID", SqlDbType.UniqueIdentifier);
			ExecuteNonQuery("cs_SectionSubscription_Create",
				Param("@Email", SqlDbType.NVarChar, email),
				Param("@SectionID", SqlDbType.Int, sectionID),
				Param("@SubscriptionType", SqlDbType.Int, (int)subscriptionType),
				Param("@UserID", SqlDbType.Int, userID),
				subscriptionID,
				SettingsIDParameter());
			return (Guid)subscriptionID.Value;
		}

		public override void ConfirmSectionSubscription(Guid subscriptionID, out int sectionID)
		{
			// Confirming and unsubscribing share one helper and differ only in the procedure name.
			sectionID = SectionSubscriptionAction("cs_SectionSubscription_Confirm", subscriptionID);
		}

		public override void UnsubscribeFromSection(Guid subscriptionID, out int sectionID)
		{
			sectionID = SectionSubscriptionAction("cs_SectionSubscription_Delete", subscriptionID);
		}

		/// <summary>
		/// The section of the subscription, or -1 when the ID is unknown.
		/// </summary>
		private int SectionSubscriptionAction(string sprocName, Guid subscriptionID)
		{
			SqlParameter sectionID = Output("@SectionID", SqlDbType.Int);
			ExecuteNonQuery(sprocName, Param("@SubscriptionID", SqlDbType.UniqueIdentifier, subscriptionID), sectionID, SettingsIDParameter());
			// A null output becomes -1. For example, an unknown subscription ID leaves @SectionID
			// null, so the caller gets -1.
			return sectionID.Value is int ? (int)sectionID.Value : -1;
		}

		public override void UnsubscribeFromThread(int userID, int postID)
		{
			ExecuteNonQuery("cs_Thread_Unsubscribe",
				Param("@UserID", SqlDbType.Int, userID),
				Param("@PostID", SqlDbType.Int, postID),
				SettingsIDParameter());
		}

		/// <summary>
		/// Tracks the post's thread for the user, or stops tracking it when it is tracked.
		/// </summary>
		public override void ReverseThreadTracking(int userID, int postID)
		{
			// One procedure flips the tracking state, so two calls in a row leave the thread as it
			// was.
			ExecuteNonQuery("cs_Thread_ReverseTracking",
				Param("@UserID", SqlDbType.Int, userID),
				Param("@PostID", SqlDbType.Int, postID),
				SettingsIDParameter());
		}

		public override EmailSubscriptionType GetSectionSubscriptionType(int sectionID, int userID)
		{
			SqlParameter type = Output("@SubscriptionType", SqlDbType.Int);
			ExecuteNonQuery("cs_Section_GetSubscriptionType",
				Param("@SectionID", SqlDbType.Int, sectionID),
				Param("@UserID", SqlDbType.Int, userID),
				type,
				SettingsIDParameter());
			// A null output means there is no subscription row, and it maps to
			// EmailSubscriptionType.None.
			return type.Value is int ? (EmailSubscriptionType)(int)type.Value : EmailSubscriptionType.None;
		}

		public override void SetSectionSubscriptionType(int sectionID, int userID, EmailSubscriptionType subscriptionType)
		{
			// The type is sent as its integer value, and the procedure stores it for the section
			// and user.
			ExecuteNonQuery("cs_Section_SetSubscriptionType",
				Param("@SectionID", SqlDbType.Int, sectionID),
				Param("@UserID", SqlDbType.Int, userID),
				Param("@SubscriptionType", SqlDbType.Int, (int)subscriptionType),
				SettingsIDParameter());
		}

		#endregion
	}
}
