using System;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Components
{
	/// <summary>
	/// The e-mails of hub (group) membership. The class configured as provider
	/// "HubEmailsProvider" in communityserver.config does the sending.
	/// </summary>
	public abstract class HubEmailsProvider
	{
		public static readonly string HubEmailsProviderName = "HubEmailsProvider";
		private static HubEmailsProvider _instance = null;
		private static readonly object instanceLock = new object();

		public static HubEmailsProvider Instance()
		{
			if (_instance == null)
			{
				lock (instanceLock)
				{
					if (_instance == null)
					{
						_instance = SingletonProviderHelper.LoadInstance(HubEmailsProviderName, null) as HubEmailsProvider;
						if (_instance == null)
							throw new CSException(CSExceptionType.NullProvider, "No " + HubEmailsProviderName + " is configured.");
					}
				}
			}
			return _instance;
		}

		/// <summary>A user asks to join the hub (to its owners).</summary>
		public abstract void RequestAccess(SectionMembership sm, string message);

		public abstract void AccessRequestAccepted(SectionMembership sm);

		public abstract void AccessRequestRejected(SectionMembership sm);

		/// <summary>A manager added the user to the hub.</summary>
		public abstract void UserAdded(SectionMembership sm);

		/// <summary>A post was made in a hub: to the members tracking it.</summary>
		public abstract void HubTracking(Post post);
	}
}
