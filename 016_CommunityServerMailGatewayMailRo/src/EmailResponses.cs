/*
 * Builds plain-text notification mails sent from the site's admin address and hands them to a mail
 * queue under the current site's settings id instead of sending them directly. One tells the
 * author a post is held for approval; the other tells a sender that a post to a mailing list was
 * refused.
 */
using System;
using System.Net.Mail;

using CommunityServer.Components;

namespace CommunityServer.MailGateway.MailRoom
{
    [Obsolete]
	public class EmailResponses
	{
		public static void PostWaitingApproval(string emailAddress, CommunityServer.Components.Post post)
		{
			MailMessage message = new MailMessage();
			message.From = new MailAddress(CSContext.Current.SiteSettings.AdminEmailAddress, "Forum Administrator");
			message.To.Add(emailAddress);
			message.Subject = "Your post is pending approval by the Forum Administrator";
			message.IsBodyHtml = false;

			// The body quotes the post subject and its date in the default ToString format.
			message.Body = "Your post: \"" + post.Subject + "\" " +
				"was posted at " + post.PostDate.ToString() + " " +
				"It will be held until the Forum Administrator approves it.";


            Valbeto.MailGateway.Common.Components.Emails.QueueMessage(message, CSContext.Current.SiteSettings.SettingsID);
		}


		public static void PermissionDenied(string emailAddress, MailingList list)
		{
			MailMessage message = new MailMessage();
			message.From = new MailAddress(CSContext.Current.SiteSettings.AdminEmailAddress, CSContext.Current.SiteSettings.SiteName + " Forum");
			message.To.Add(emailAddress);
			// The generic list wording is used when the list has no hub or the package is not
			// installed; otherwise the mail names the hub and gives its Uri so the sender can
			// join.
			if (list.Hub == null || !CommunityServer.Configuration.PackagesConfiguration.IsPackageInstalled("Obrevia.Evolution"))
			{
				message.Subject = "Access Denied to Mailing List";
				message.IsBodyHtml = false;
				message.Body = "Your request to post to the " + list.EmailAddress + " mailing list has been denied. "
				 + "This is either because you have not been granted access to this list or the list is configured for "
				 + "restricted membership";
			}
			else
			{
				message.Subject = "Access Denied to Hub Membership Forum";
				message.IsBodyHtml = false;
				message.Body = "Your request to post to the forum in the group " + list.Hub.Name + " has been denied. "
				 + "This is either because you have not been granted access to this forum or the forum is configured for "
				 + "restricted membership. Follow this link to join the forum and its associated group: " + list.Hub.Uri;

			}

            Valbeto.MailGateway.Common.Components.Emails.QueueMessage(message, CSContext.Current.SiteSettings.SettingsID);
		}
	}
}
