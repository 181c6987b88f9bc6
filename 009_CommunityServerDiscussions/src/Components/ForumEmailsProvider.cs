using System.Collections;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// The e-mails the forums send (subscriptions, moderation notices, answers, private messages).
	/// The class configured as provider "ForumEmailsProvider" in communityserver.config sends them
	/// (017's CommunityServer.MailRoom.Components.ForumEmails).
	/// </summary>
	public abstract class ForumEmailsProvider
	{
		public static readonly string ForumEmailsProviderName = "ForumEmailsProvider";
		private static ForumEmailsProvider _instance = null;
		private static readonly object instanceLock = new object();

		public static ForumEmailsProvider Instance()
		{
			if (_instance == null)
			{
				lock (instanceLock)
				{
					if (_instance == null)
					{
						_instance = SingletonProviderHelper.LoadInstance(ForumEmailsProviderName, null) as ForumEmailsProvider;
						if (_instance == null)
							throw new CSException(CSExceptionType.NullProvider, "No " + ForumEmailsProviderName + " is configured.");
					}
				}
			}
			return _instance;
		}

		public abstract void ForumTracking(Post post);
		public abstract void NotifyModerators(Post post);
		public abstract void PostMovedAndApproved(Post post);
		public abstract void PostMoved(Post post);
		public abstract void ThreadJoined(Post parent, Post child);
		public abstract void PostRemoved(Post post, User moderatedBy, string reason);
		public abstract void PostApproved(Post post);
		public abstract void NotifyThreadStarterOfSuggestedAnswer(Post post, User threadStarter);
		public abstract void NotifyThreadStarterOfAnswer(Post post, User threadStarter);

		/// <summary>
		/// Tells each recipient of a private message (other than its author) about it, as a mail from
		/// the author carrying the message.
		/// </summary>
		public virtual void PrivateMessageNotifications(Post post, ArrayList recipients)
		{
			User author = post.User;
			foreach (User recipient in recipients)
			{
				if (recipient.UserID != post.UserID)
					CommonEmailsProvider.Instance().UserToUser(author, recipient, post);
			}
		}
	}
}
