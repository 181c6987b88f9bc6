/*
 * Gives platform code one static call per event. Each method forwards its arguments to one Execute
 * method of the CSApplication instance, which raises the event for the configured modules. Nothing
 * is stored here, because App fetches the instance anew on every call. The category, membership
 * and favorite wrappers set the ObjectState themselves, while the Before/After pairs take it from
 * the caller. The class does not enforce any order between the two members of a pair.
 */
using System.IO;

namespace CommunityServer.Components
{
	/// <summary>
	/// The points where platform code announces what it does; each call raises the matching event
	/// of CSApplication for the configured modules.
	/// </summary>
	public class CSEvents
	{
		/// <summary>
		/// The private constructor stops anyone creating an instance, so every member is used
		/// statically.
		/// </summary>
		private CSEvents()
		{
		}

		/// <summary>
		/// Calls CSApplication.Instance() on each access instead of keeping a reference, so every
		/// event goes to whatever instance Instance returns at that moment.
		/// </summary>
		private static CSApplication App
		{
			get { return CSApplication.Instance(); }
		}

		#region Users

		public static void UserKnown(User user)
		{
			App.ExecuteUserKnown(user);
		}

		public static void AuthorizePost(User user)
		{
			App.ExecuteAuthorizePost(user);
		}

		public static void UserValidated(User user)
		{
			App.ExecuteUserValidated(user);
		}

		public static void UserRemoved(User user)
		{
			App.ExecuteUserRemoved(user);
		}

		public static void BeforeUser(User user, ObjectState state)
		{
			// The Before call maps to the application's Pre…Update handler, and AfterUser maps to
			// Post…Update. The same naming holds for the other pairs.
			App.ExecutePreUserUpdate(user, state);
		}

		public static void AfterUser(User user, ObjectState state)
		{
			App.ExecutePostUserUpdate(user, state);
		}

		#endregion

		#region Posts

		/// <summary>
		/// Raised first, so modules can process the content (formatting, filtering) before the
		/// update handlers see it.
		/// </summary>
		public static void PrePost(IContent content, ObjectState state, ApplicationType appType)
		{
			App.ExecutePreProcessPost(content, state, appType);
		}

		public static void BeforePost(IContent content, ObjectState state, ApplicationType appType)
		{
			App.ExecutePrePostUpdate(content, state, appType);
		}

		public static void AfterPost(IContent content, ObjectState state, ApplicationType appType)
		{
			App.ExecutePostPostUpdate(content, state, appType);
		}

		public static void PreRenderPost(IContent content, ApplicationType appType, PostTarget target)
		{
			App.ExecutePreRenderPost(content, appType, target);
		}

		/// <summary>
		/// Raised before an attachment is stored; returns the content to store (null on delete),
		/// which the handlers may have replaced.
		/// </summary>
		public static Stream BeforePostAttachment(PostAttachment attachment, Stream contentStream, ObjectState state, ApplicationType appType)
		{
			// Callers must go on with the returned stream rather than the one they passed in,
			// because a handler may have replaced it.
			return App.ExecutePrePostAttachmentUpdate(attachment, contentStream, state, appType);
		}

		public static void AfterPostAttachment(PostAttachment attachment, ObjectState state, ApplicationType appType)
		{
			App.ExecutePostPostAttachmentUpdate(attachment, state, appType);
		}

		#endregion

		#region Sections, categories, memberships

		public static void BeforeSection(Section section, ObjectState state, ApplicationType appType)
		{
			App.ExecutePreSectionUpdate(section, state, appType);
		}

		public static void AfterSection(Section section, ObjectState state, ApplicationType appType)
		{
			App.ExecutePostSectionUpdate(section, state, appType);
		}

		public static void CategoryUpdated(PostCategory category)
		{
			// The state is always Update here, and CategoryRemoved always passes Delete, so
			// handlers tell the two apart only by ObjectState.
			App.ExecuteCategory(category, ObjectState.Update);
		}

		public static void CategoryRemoved(PostCategory category)
		{
			App.ExecuteCategory(category, ObjectState.Delete);
		}

		public static void SectionMembershipAdded(SectionMembership sectionMembership)
		{
			App.ExecuteSectionMembership(sectionMembership, ObjectState.Create);
		}

		public static void SectionMembershipUpdated(SectionMembership sectionMembership)
		{
			App.ExecuteSectionMembership(sectionMembership, ObjectState.Update);
		}

		public static void SectionMembershipRemoved(SectionMembership sectionMembership)
		{
			App.ExecuteSectionMembership(sectionMembership, ObjectState.Delete);
		}

		/// <summary>
		/// -1 for the section or the user means every membership of the other one was removed.
		/// </summary>
		public static void SectionMembershipRemoved(int sectionID, int userID, ApplicationType applicationType, SectionMembershipType membershipType)
		{
			// Wraps the ids in a SectionMembership and reuses the object overload, so handlers see
			// the same Delete state. For example, (-1, 7, …) reaches ExecuteSectionMembership as
			// one Delete event for user 7.
			SectionMembershipRemoved(new SectionMembership(sectionID, userID, applicationType, membershipType));
		}

		#endregion

		#region Messages, friendships, files, favorites

		public static void BeforeMessage(MessageBase message, ObjectState state)
		{
			App.ExecutePreMessageUpdate(message, state);
		}

		public static void AfterMessage(MessageBase message, ObjectState state)
		{
			App.ExecutePostMessageUpdate(message, state);
		}

		public static void PreRenderMessage(MessageBase message, PostTarget target)
		{
			App.ExecutePreMessageRender(message, target);
		}

		public static void BeforeFriendship(Friendship friendship, ObjectState state)
		{
			App.ExecutePreFriendshipUpdate(friendship, state);
		}

		public static void AfterFriendship(Friendship friendship, ObjectState state)
		{
			App.ExecutePostFriendshipUpdate(friendship, state);
		}

		public static void BeforeUserFile(UserFile file, ObjectState state)
		{
			App.ExecutePreUserFileUpdate(file, state);
		}

		public static void AfterUserFile(UserFile file, ObjectState state)
		{
			App.ExecutePostUserFileUpdate(file, state);
		}

		public static void BeforeUserFolder(UserFolder folder, ObjectState state)
		{
			App.ExecutePreUserFolderUpdate(folder, state);
		}

		public static void AfterUserFolder(UserFolder folder, ObjectState state)
		{
			App.ExecutePostUserFolderUpdate(folder, state);
		}

		public static void FavoriteAdded(Favorite favorite, ApplicationType appType)
		{
			// FavoriteAdded always passes Create and FavoriteRemoved always passes Delete, and
			// both forward the caller's application type.
			App.ExecuteFavorite(favorite, ObjectState.Create, appType);
		}

		public static void FavoriteRemoved(Favorite favorite, ApplicationType appType)
		{
			App.ExecuteFavorite(favorite, ObjectState.Delete, appType);
		}

		#endregion

		#region Other

		public static void CSException(CSException csEx)
		{
			// CSHttpModule raises this after it has tried to log an unhandled CSException.
			App.ExecuteCSException(csEx);
		}

		public static void PostConfigurationUpdate(ApplicationConfiguration config)
		{
			App.ExecutePostConfigurationUpdate(config);
		}

		#endregion
	}
}
