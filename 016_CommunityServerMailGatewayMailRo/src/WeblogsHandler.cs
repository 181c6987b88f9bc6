/*
 * Turns an incoming mail message into a weblog post for the mailing list it was sent to.
 * CheckAddress resolves the recipient address to a list and a user. CreatePost fills a WeblogPost
 * from the message and the context user, adds it and keeps the result and new post ID.
 * CreateAttachments and LogResult read that result and post ID, so they depend on CreatePost
 * having run first. On success, LogResult also stores the message ID.
 */
using System;
using System.Net.Mail;

using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Configuration;

namespace CommunityServer.MailGateway.MailRoom
{
	public class WeblogsHandler : EmailHandler
	{
		/// <summary>
		/// Outcome of WeblogPosts.Add; it holds the enum default until CreatePost runs.
		/// </summary>
		protected BlogPostResults results;
		/// <summary>
		/// Set by CheckAddress; post creation and permission checks use the context user instead.
		/// </summary>
		protected User user;
		protected WeblogPost post = new WeblogPost();

		public WeblogsHandler(MailMessage message) : base(message)
		{
			post = new WeblogPost();
		}

		protected override MailingList CheckAddress(string address)
		{
			MailingList mailingList;
			User listUser;
			// Both the list and its user must be found; if either is missing, the address is
			// rejected with null.
			MailingLists.FindListUserEmailID(address, out mailingList, out listUser);
			if (mailingList != null && listUser != null)
			{
				user = listUser;
				return mailingList;
			}
			return null;
		}

		protected override void LogResult()
		{
			if (results == BlogPostResults.Success)
			{
				// The Message-ID header is stored only when present, tied to the new post ID and
				// the current site settings ID.
				if (!string.IsNullOrEmpty(message.Headers["Message-ID"]))
				{
					SqlData.AddMessageID(message.Headers["Message-ID"], post.PostID, CSContext.Current.SiteSettings.SettingsID);
				}

				// The log line is built from fixed text fragments with the context username, the
				// sender address and the list's application key.
				string[] successParts = new string[7];
				successParts[0] = global::ᐁ.n("ᒶᓎᓜᓜᓊᓐᓎᒉᓏᓛᓘᓖᒉ");
				successParts[1] = CSContext.Current.User.Username;
				successParts[2] = global::ᐁ.n("ᒉᒑ");
				successParts[3] = message.From.Address;
				successParts[4] = global::ᐁ.n("ᒒᒉᓙᓘᓜᓝᓎᓍᒉᓝᓘᒉᓋᓕᓘᓐᒉ");
				successParts[5] = list.ApplicationKey;
				successParts[6] = global::ᐁ.n("ᒗ");
				Logger.Write(-1, string.Concat(successParts));
				return;
			}

			string[] failureParts = new string[7];
			failureParts[0] = global::ᐁ.n("ᒶᓎᓜᓜᓊᓐᓎᒉᓏᓛᓘᓖᒉ");
			failureParts[1] = CSContext.Current.User.Username;
			failureParts[2] = global::ᐁ.n("ᒉᓏᓊᓒᓕᓎᓍᒉᓙᓘᓜᓝᓒᓗᓐᒉᓝᓘᒉᓋᓕᓘᓐᒉ");
			failureParts[3] = list.ApplicationKey;
			failureParts[4] = global::ᐁ.n("ᒗᒉᒉᒼᓝᓊᓝᓞᓜᒣᒉ");
			// The failure line includes the result value so the reason for the rejection is
			// logged.
			failureParts[5] = results.ToString();
			failureParts[6] = global::ᐁ.n("ᒗ");
			Logger.Write(-1, string.Concat(failureParts));
		}

		protected override void CreatePost()
		{
			post.SetExtendedAttribute(global::ᐁ.n("ᒼᓘᓞᓛᓌᓎ"), global::ᐁ.n("ᒮᓖᓊᓒᓕ"));
			post.SectionID = list.SectionID;
			post.ParentID = 0;
			post.Username = CSContext.Current.User.Username;
			post.Subject = message.Subject;
			// Both branches trim the body; only the content type differs.
			if (message.IsBodyHtml)
			{
				post.Body = message.Body.Trim();
				post.PostType = PostContentType.HTML;
			}
			else
			{
				post.Body = message.Body.Trim();
				post.PostType = PostContentType.Text;
			}
			post.FormattedBody = null;
			// The new post is flagged both as aggregated and as community aggregated.
			post.PostConfig = BlogPostConfig.IsAggregated | BlogPostConfig.IsCommunityAggregated;
			post.Username = CSContext.Current.User.Username;
			post.UserID = CSContext.Current.User.UserID;
			post.IsTracked = CSContext.Current.User.EnableThreadTracking;
			post.BlogPostType = BlogPostType.Post;
			post.PostDate = DateTime.Now;
			post.UserTime = CSContext.Current.User.GetTimezone(DateTime.Now);

			int postID = 0;
			// Add returns the outcome and writes the new ID through postID, which stays 0 unless
			// Add sets it.
			results = WeblogPosts.Add(post, CSContext.Current.User, ref postID);
			post.PostID = postID;
		}

		protected override void CreateAttachments()
		{
			// Without a successful post there is no post ID to attach to.
			if (results != BlogPostResults.Success)
				return;

			// Only the first attachment handle is considered. Its Key must parse as a Guid, or the
			// Guid constructor throws FormatException.
			if (message.AttachmentHandles.Count > 0 && ValidateAttachment(list, message.AttachmentHandles[0].Name))
			{
				PostAttachments.ToggleTemporary(new Guid(message.AttachmentHandles[0].Key), message.AttachmentHandles[0].Name, post.PostID, list.SectionID, CSContext.Current.User.UserID);
			}
		}

		protected bool ValidateAttachment(MailingList list, string name)
		{
			AttachmentSettings settings = WeblogConfiguration.Instance().AttachmentSettings;
			// The extension check passes when validation is off, when the name matches the regex,
			// or when the user is a blog administrator.
			if (!settings.ValidateExtensions || settings.ValidationRegex.IsMatch(name) || CSContext.Current.User.IsBlogAdministrator)
			{
				// "BlogPosts.SkinConfig" lowercases to the blocked name and is refused even for
				// administrators; any other name also needs LocalAttachment permission on the
				// list.
				if (name.ToLower() != "blogposts.skinconfig" && Permissions.ValidatePermissions(list, Permission.LocalAttachment, CSContext.Current.User))
				{
					return true;
				}
			}
			return false;
		}
	}
}
