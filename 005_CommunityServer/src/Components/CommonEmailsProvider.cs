/*
 * Declares the outgoing-mail contract, one abstract method per kind of notice, and a lazily
 * created process-wide instance reached through Instance(). The instance is loaded by
 * SingletonProviderHelper under the name in CommonEmailsProviderName.
 */
using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// The e-mails the platform sends to its users. The class configured as provider
	/// "CommonEmailsProvider" in communityserver.config does the sending.
	/// </summary>
	public abstract class CommonEmailsProvider
	{
		public static readonly string CommonEmailsProviderName = "CommonEmailsProvider";
		private static CommonEmailsProvider _instance = null;
		private static readonly object instanceLock = new object();

		public static CommonEmailsProvider Instance()
		{
			if (_instance == null)
			{
				// The lock with the repeated null check lets only one thread load the provider
				// when several make the first call at once.
				lock (instanceLock)
				{
					if (_instance == null)
					{
						// The as cast makes a loaded object of another type count as missing, just
						// like no object at all.
						_instance = SingletonProviderHelper.LoadInstance(CommonEmailsProviderName, null) as CommonEmailsProvider;
						// Throwing leaves the field null, so every later call tries to load the
						// provider again.
						if (_instance == null)
							throw new CSException(CSExceptionType.NullProvider, "No " + CommonEmailsProviderName + " is configured.");
					}
				}
			}
			return _instance;
		}

		public abstract void UserAccountPending(User user);
		public abstract void UserCreate(User user, string password);
		public abstract void UserCreateGeneratedPassword(User user, string password);
		public abstract void UserPasswordForgotten(User user, string password);
		public abstract void UserPasswordChanged(User user, string password);
		public abstract void UserPasswordForgottenUID(User user);
		public abstract void UserInvitation(UserInvitation invite);
		public abstract void QueueContactRequest(string to, string from, string subject, string body, string appName, string link, string submittedName);
		public abstract void FriendshipRequested(Friendship friendship);
		public abstract void FriendshipApproved(Friendship friendship);
		public abstract void UserToUser(User fromUser, User toUser, Post post);
		public abstract void UsersInRole(Guid roleID, Post post);
		public abstract void UserAccountApproved(User user);
		public abstract void UserAccountRejected(User user, User moderatedBy);
	}
}
