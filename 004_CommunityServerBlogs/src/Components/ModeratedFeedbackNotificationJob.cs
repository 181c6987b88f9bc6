/*
 * Runs as a scheduled task that emails blog owners when moderation backlogs grow. Execute passes
 * SendModeratedFeedbackNotifications as the per-site callback to
 * SiteSettingsManager.IterateSiteSettings. For each blog returned by Weblogs.GetWeblogs, the
 * callback compares the posts awaiting moderation with the blog's threshold. It stores whether a
 * notice is outstanding, so one email is sent per crossing.
 */
using System.Security.Cryptography;

using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using Valbeto.Tasks;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// Task that notifies blog owners when the number of feedback items awaiting moderation exceeds the blog's threshold.
	/// </summary>
    public class ModeratedFeedbackNotificationJob : Valbeto.Tasks.ITask
	{
		public ModeratedFeedbackNotificationJob()
		{
		}

        public void Execute(System.Xml.XmlNode node)
		{
            SiteSettingsManager.IterateSiteSettings(new SiteSettingsListIterator(SendModeratedFeedbackNotifications));
		}

		public static void SendModeratedFeedbackNotifications(int settingsID)
		{
			PagedSet<Weblog> pageOfWeblogs = Weblogs.GetWeblogs(true, true, false);
			bool sendNotification;
			foreach (Weblog blog in pageOfWeblogs.Items)
			{
                sendNotification = false;
				// The test is strictly greater: with a threshold of 5, five pending posts send
				// nothing and six send a notice.
				if(blog.PostsToModerate > blog.ModeratedFeedbackNotificationThreshold)
				{
					sendNotification = true;
				}
				// Only a change of state is saved. When the backlog falls back, the flag is
				// cleared without an email, so the next crossing notifies again.
				if(blog.ModeratedFeedbackNotificationSent != sendNotification)
				{
					//status has changed, send a notification
					if(sendNotification == true)
					{
						WeblogEmailsProvider.Instance().WeblogFeedbackModerationThresholdNotification(blog);
					}
					blog.ModeratedFeedbackNotificationSent = sendNotification;
					Weblogs.Update(blog);
				}
			}
		}
	}
}
