/*
 * RSS handler for one user's messages that picks the feed from query-string flags read in the
 * constructor. BuildFeed checks Activities, then FriendsActivity, then Announcements, and falls
 * back to profile comments, writing the result with MessageRssWriter. CacheKey and CacheTime each
 * check the flags in their own order.
 */
using System;
using System.Xml.Xsl;
using System.IO;
using System.Web;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Messages
{
	/// <summary>
	/// Rss Handler for a user's messages
	/// Call this handler with one of the QueryString items "Announcements", "Comments",
	/// "Activities" or "FriendsActivity"; without any of them the profile comments are returned
	/// </summary>
	public class UserMessagesRssHandler : CommunityServer.Components.BaseUserSyndicationHandler
	{
		protected bool IsAnnouncements = false;
		protected bool IsComments = false;
		protected bool IsActivities = false;
		protected bool IsFriendsActivity = false;

		public UserMessagesRssHandler( ) : base()
		{
			// Only the presence of each key counts, not its value, so several flags can be true at
			// once.
			CSContext csContext = CSContext.Current;
			IsAnnouncements = csContext.QueryString["Announcements"] != null;
			IsComments = csContext.QueryString["Comments"] != null;
			IsActivities = csContext.QueryString["Activities"] != null;
			IsFriendsActivity = csContext.QueryString["FriendsActivity"] != null;
		}

		protected override string CacheKey
		{
			get
			{
				// Checks Announcements, then Comments, then FriendsActivity; any other case,
				// including no flag at all, uses the Activities key.
				if (IsAnnouncements)
					return string.Format("User:{0}:Announcements", CurrentUser.Username);

				if (IsComments)
					return string.Format("User:{0}:Comments", CurrentUser.Username);

				if(IsFriendsActivity)
					return string.Format("User:{0}:FriendsActivity", CurrentUser.Username);

				return string.Format("User:{0}:Activities", CurrentUser.Username);
			}
		}

		protected override int CacheTime
		{
			get
			{
				// Activities, friends activity and comments are cached for 5, announcements for
				// 10, and anything else uses the base value.
				if (IsActivities)
				    return 5;

			    if (IsFriendsActivity)
			        return 5;

			    if (IsComments)
					return 5;

				if (IsAnnouncements)
					return 10;

				return base.CacheTime;
			}
		}

		protected override string BaseUrl
		{
			get { return Globals.HostPath(Context.Request.Url); }
		}

		protected override CachedFeed BuildFeed()
		{
			MessageCollection activities = null;
		    if (IsActivities)
		        activities = Messaging.GetActivityMessagesFor(CurrentUser);
            else if (IsFriendsActivity)
                activities = Messaging.GetFriendsActivityMessagesFor(CurrentUser);
			else if (IsAnnouncements)
				activities = Messaging.GetProfileAnnouncementsFor(CurrentUser);
			else
				activities = Messaging.GetProfileCommentsFor(CurrentUser);

			MessageRssWriter rssWriter = new MessageRssWriter(
				activities,
				CurrentUser,
				BaseUrl,
				new StringWriter(),
				IsAnnouncements,
				IsComments,
				IsActivities,
                IsFriendsActivity
				);
			DateTime lastModified = DateTime.Now;
			// The first item's date is used as the last-modified time; a null or empty list uses
			// the current time.
			if (activities != null && activities.Count > 0)
				lastModified = activities[0].DateCreated;

			return new CachedFeed(lastModified, null, rssWriter.GetXml());
		}
	}
}
