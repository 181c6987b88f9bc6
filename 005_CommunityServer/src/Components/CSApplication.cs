/*
 * Keeps one process-wide instance that holds the configured modules and one event per kind of
 * platform change. Instance builds it on first use under a lock, loading the modules before the
 * instance is published, so every handler a module attaches in Init is in place before any caller
 * gets the object. Each internal Execute method raises its event only when a handler is attached.
 * The sender is the object concerned, and the arguments carry an ObjectState and, for some events,
 * the application type or render target. Handlers run synchronously, in the order they were added,
 * on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
	/// <summary>
	/// The platform's event hub. The modules listed in the CommunityServer/CSModules section of
	/// communityserver.config (&lt;add name="..." type="..." /&gt;) are created once and attach
	/// their handlers to these events in ICSModule.Init; CSEvents raises the events.
	/// </summary>
	public class CSApplication
	{
		/// <summary>
		/// Assigned only after LoadModules finishes, so no thread sees an instance with modules
		/// half loaded.
		/// </summary>
		private static CSApplication _instance = null;
		private static readonly object instanceLock = new object();

		/// <summary>
		/// Keyed by the element's name attribute: a later add with the same name replaces the
		/// entry, and a remove drops an earlier one.
		/// </summary>
		private readonly Dictionary<string, ICSModule> modules = new Dictionary<string, ICSModule>();

		#region Events

		public event CSExceptionHandler CSException;
		public event CSUserEventHandler UserKnown;
		public event CSUserEventHandler AuthorizePost;
		public event CSUserEventHandler UserValidated;
		public event CSUserEventHandler UserRemoved;
		public event CSUserEventHandler PreUserUpdate;
		public event CSUserEventHandler PostUserUpdate;
		public event CSPostEventHandler PreProcessPost;
		public event CSPostEventHandler PrePostUpdate;
		public event CSPostEventHandler PostPostUpdate;
		public event CSPostEventHandler PreRenderPost;
		public event CSPostAttachmentEventHandler PrePostAttachmentUpdate;
		public event CSPostAttachmentEventHandler PostPostAttachmentUpdate;
		public event CSSectionEventHandler PreSectionUpdate;
		public event CSSectionEventHandler PostSectionUpdate;
		public event CSMessageHandler PreMessageUpdate;
		public event CSMessageHandler PostMessageUpdate;
		public event CSMessageHandler PreMessageRender;
		public event CSFriendshipHandler PreFriendshipUpdate;
		public event CSFriendshipHandler PostFriendshipUpdate;
		public event CSUserFileHandler PreUserFileUpdate;
		public event CSUserFileHandler PostUserFileUpdate;
		public event CSUserFolderHandler PreUserFolderUpdate;
		public event CSUserFolderHandler PostUserFolderUpdate;
		public event CSCategoryEventHandler Category;
		public event CSFavoriteEventHandler Favorite;
		public event CSSectionMembershipEventHandler SectionMembership;
		public event CSRateEventHandler Rate;
		public event CSApplicationConfigurationHandler PostConfigurationUpdate;

		#endregion

		/// <summary>
		/// Private, so Instance is the only way to get an object.
		/// </summary>
		private CSApplication()
		{
		}

		/// <summary>
		/// The application with its modules loaded; built on first use.
		/// </summary>
		public static CSApplication Instance()
		{
			// The outer check skips the lock once the instance exists; the inner check stops two
			// threads that waited on the lock from both building one.
			if (_instance == null)
			{
				lock (instanceLock)
				{
					if (_instance == null)
					{
						CSApplication app = new CSApplication();
						// If loading throws, _instance stays null and the next call tries to load
						// again.
						app.LoadModules(CSConfiguration.GetConfig().GetConfigSection("CommunityServer/CSModules"));
						_instance = app;
					}
				}
			}
			return _instance;
		}

		/// <summary>
		/// Creates each configured module and lets it attach to the events. A type that cannot be
		/// loaded or is no ICSModule stops the start with a CSException naming it.
		/// </summary>
		private void LoadModules(XmlNode node)
		{
			// Without a section no module is loaded, and the events have no handlers.
			if (node == null)
				return;

			foreach (XmlNode moduleNode in node.ChildNodes)
			{
				// Skips comments and whitespace between the elements.
				if (moduleNode.NodeType != XmlNodeType.Element)
					continue;

				// Every element, add or remove, must carry a name attribute, since it is read
				// before the element name is checked; elements other than add and remove are
				// ignored.
				string name = moduleNode.Attributes["name"].Value;
				switch (moduleNode.Name)
				{
					case "add":
						string typeName = moduleNode.Attributes["type"].Value;
						// Type.GetType needs an assembly-qualified name unless the type is in this
						// assembly or mscorlib.
						Type type = Type.GetType(typeName);
						if (type == null)
							throw new CommunityServer.Components.CSException(CSExceptionType.UnknownError, "The CSModule type " + typeName + " could not be loaded.");
						// The module type needs a public parameterless constructor.
						ICSModule module = Activator.CreateInstance(type) as ICSModule;
						if (module == null)
							throw new CommunityServer.Components.CSException(CSExceptionType.UnknownError, "The type " + typeName + " is not an ICSModule.");
						// Init runs before the module is recorded, so a module whose Init throws
						// stops the start and is never listed.
						module.Init(this, moduleNode);
						modules[name] = module;
						break;
					case "remove":
						// This only drops the entry from Modules; handlers an earlier module
						// attached in its Init stay attached.
						modules.Remove(name);
						break;
				}
			}
		}

		/// <summary>
		/// The loaded modules by name.
		/// </summary>
		public Dictionary<string, ICSModule> Modules
		{
			// Returns the live dictionary, not a copy.
			get { return modules; }
		}

		#region Execute

		internal void ExecuteCSException(CommunityServer.Components.CSException csEx)
		{
			// An exception thrown by a handler propagates to the caller and skips the handlers
			// after it; this holds for every Execute method.
			if (CSException != null)
				CSException(csEx, new CSEventArgs());
		}

		internal void ExecuteUserKnown(User user)
		{
			if (UserKnown != null)
				UserKnown(user, new CSEventArgs());
		}

		internal void ExecuteAuthorizePost(User user)
		{
			if (AuthorizePost != null)
				AuthorizePost(user, new CSEventArgs());
		}

		internal void ExecuteUserValidated(User user)
		{
			if (UserValidated != null)
				UserValidated(user, new CSEventArgs());
		}

		internal void ExecuteUserRemoved(User user)
		{
			// Removal always passes ObjectState.Delete.
			if (UserRemoved != null)
				UserRemoved(user, new CSEventArgs(ObjectState.Delete));
		}

		internal void ExecutePreUserUpdate(User user, ObjectState state)
		{
			if (PreUserUpdate != null)
				PreUserUpdate(user, new CSEventArgs(state));
		}

		internal void ExecutePostUserUpdate(User user, ObjectState state)
		{
			if (PostUserUpdate != null)
				PostUserUpdate(user, new CSEventArgs(state));
		}

		internal void ExecutePreProcessPost(IContent content, ObjectState state, ApplicationType appType)
		{
			// The content goes both as sender and inside the arguments, together with the state
			// and application type.
			if (PreProcessPost != null)
				PreProcessPost(content, new CSPostEventArgs(content, state, appType));
		}

		internal void ExecutePrePostUpdate(IContent content, ObjectState state, ApplicationType appType)
		{
			if (PrePostUpdate != null)
				PrePostUpdate(content, new CSPostEventArgs(content, state, appType));
		}

		internal void ExecutePostPostUpdate(IContent content, ObjectState state, ApplicationType appType)
		{
			if (PostPostUpdate != null)
				PostPostUpdate(content, new CSPostEventArgs(content, state, appType));
		}

		internal void ExecutePreRenderPost(IContent content, ApplicationType appType, PostTarget target)
		{
			// Rendering is no change, so the state is None and the target says where the post is
			// rendered.
			if (PreRenderPost != null)
				PreRenderPost(content, new CSPostEventArgs(content, ObjectState.None, appType, target));
		}

		/// <summary>
		/// Handlers may replace e.ContentStream; the stream to store is returned.
		/// </summary>
		internal Stream ExecutePrePostAttachmentUpdate(PostAttachment attachment, Stream contentStream, ObjectState state, ApplicationType appType)
		{
			// The attachment is passed as sender, not in the arguments; handlers can swap
			// ContentStream, and the caller stores whatever stream comes back.
			CSPostAttachmentEventArgs e = new CSPostAttachmentEventArgs(null, contentStream, state, appType);
			if (PrePostAttachmentUpdate != null)
				PrePostAttachmentUpdate(attachment, e);
			return e.ContentStream;
		}

		internal void ExecutePostPostAttachmentUpdate(PostAttachment attachment, ObjectState state, ApplicationType appType)
		{
			if (PostPostAttachmentUpdate != null)
				PostPostAttachmentUpdate(attachment, new CSPostAttachmentEventArgs(null, state, appType));
		}

		internal void ExecutePreSectionUpdate(Section section, ObjectState state, ApplicationType appType)
		{
			if (PreSectionUpdate != null)
				PreSectionUpdate(section, new CSEventArgs(state, appType));
		}

		internal void ExecutePostSectionUpdate(Section section, ObjectState state, ApplicationType appType)
		{
			if (PostSectionUpdate != null)
				PostSectionUpdate(section, new CSEventArgs(state, appType));
		}

		internal void ExecutePreMessageUpdate(MessageBase message, ObjectState state)
		{
			if (PreMessageUpdate != null)
				PreMessageUpdate(message, new CSMessageEventArgs(message, state));
		}

		internal void ExecutePostMessageUpdate(MessageBase message, ObjectState state)
		{
			if (PostMessageUpdate != null)
				PostMessageUpdate(message, new CSMessageEventArgs(message, state));
		}

		internal void ExecutePreMessageRender(MessageBase message, PostTarget target)
		{
			if (PreMessageRender != null)
				PreMessageRender(message, new CSMessageEventArgs(message, ObjectState.None, target));
		}

		internal void ExecutePreFriendshipUpdate(Friendship friendship, ObjectState state)
		{
			if (PreFriendshipUpdate != null)
				PreFriendshipUpdate(friendship, new CSEventArgs(state));
		}

		internal void ExecutePostFriendshipUpdate(Friendship friendship, ObjectState state)
		{
			if (PostFriendshipUpdate != null)
				PostFriendshipUpdate(friendship, new CSEventArgs(state));
		}

		internal void ExecutePreUserFileUpdate(UserFile file, ObjectState state)
		{
			if (PreUserFileUpdate != null)
				PreUserFileUpdate(file, new CSEventArgs(state));
		}

		internal void ExecutePostUserFileUpdate(UserFile file, ObjectState state)
		{
			if (PostUserFileUpdate != null)
				PostUserFileUpdate(file, new CSEventArgs(state));
		}

		internal void ExecutePreUserFolderUpdate(UserFolder folder, ObjectState state)
		{
			if (PreUserFolderUpdate != null)
				PreUserFolderUpdate(folder, new CSEventArgs(state));
		}

		internal void ExecutePostUserFolderUpdate(UserFolder folder, ObjectState state)
		{
			if (PostUserFolderUpdate != null)
				PostUserFolderUpdate(folder, new CSEventArgs(state));
		}

		internal void ExecuteCategory(PostCategory category, ObjectState state)
		{
			if (Category != null)
				Category(category, new CSEventArgs(state));
		}

		internal void ExecuteFavorite(Favorite favorite, ObjectState state, ApplicationType appType)
		{
			if (Favorite != null)
				Favorite(favorite, new CSEventArgs(state, appType));
		}

		internal void ExecuteSectionMembership(SectionMembership sectionMembership, ObjectState state)
		{
			// The application type comes from the membership itself rather than from a parameter.
			if (SectionMembership != null)
				SectionMembership(sectionMembership, new CSEventArgs(state, sectionMembership.ApplicationType));
		}

		internal void ExecuteRate(Rating rating)
		{
			// A rating is always reported as Create.
			if (Rate != null)
				Rate(rating, new CSEventArgs(ObjectState.Create));
		}

		internal void ExecutePostConfigurationUpdate(ApplicationConfiguration config)
		{
			// Reported as Update with the configuration's own application type, after Save has
			// stored it.
			if (PostConfigurationUpdate != null)
				PostConfigurationUpdate(config, new CSEventArgs(ObjectState.Update, config.ApplicationType));
		}

		#endregion
	}
}
