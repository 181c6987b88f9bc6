using System;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// The mails of the blogs (new post/comment to subscribers, feedback to owners, waiting
	/// feedback, subscription confirmation); the configured provider "WeblogEmailsProvider"
	/// (017 WeblogEmails) writes them.
	/// </summary>
	public abstract class WeblogEmailsProvider
	{
		public static readonly string WeblogEmailsProviderName = "WeblogEmailsProvider";
		private static WeblogEmailsProvider _instance = null;
		private static readonly object instanceLock = new object();

		public static WeblogEmailsProvider Instance()
		{
			if (_instance == null)
			{
				lock (instanceLock)
				{
					if (_instance == null)
					{
						_instance = SingletonProviderHelper.LoadInstance(WeblogEmailsProviderName, null) as WeblogEmailsProvider;
						if (_instance == null)
							throw new CSException(CSExceptionType.NullProvider, "No " + WeblogEmailsProviderName + " is configured.");
					}
				}
			}
			return _instance;
		}

		public abstract void WeblogTracking(WeblogPost post, WeblogPost parent);

		public abstract void WeblogFeedbackNotification(WeblogPost post, WeblogPost parent);

		public abstract void WeblogFeedbackModerationThresholdNotification(Weblog blog);

		public abstract void WeblogSubscriptionConfirmation(User user, Weblog blog);
	}
}
