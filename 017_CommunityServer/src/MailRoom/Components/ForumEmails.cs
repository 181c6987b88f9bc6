/*
 * Turns forum and private-message events into queued notification emails. ForumEmails sends new
 * posts either through the normal forum template or, when the section is a mailing list under the
 * mail gateway, through MailGatewayCreatePost. That method assembles a full mail message with list
 * headers, attachments, the quoted parent post and a footer, using the static helpers to format
 * the subject, collect attachments, choose the From address and render the parent. Moderation
 * events send one templated mail to the author or thread starter once Emails.CanSend allows it.
 * MessageEmails does the same for conversation messages and profile comments, gated by the
 * recipient's opt-in flags.
 */
namespace CommunityServer.MailRoom.Components {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Net.Mail;
	using System.Text;
	using System.Text.RegularExpressions;
	using CommunityServer.Components;
	using CommunityServer.Configuration;
	using CommunityServer.Discussions.Components;
	using CommunityServer.MailGateway.MailRoom;
	using CommunityServer.MediaGalleries.Components;
	using Valbeto.Common.Components;
	using Valbeto.Components;
	using Valbeto.MailGateway.Common;
	using Valbeto.MailGateway.Common.Components;	

	#region ForumEmailsProvider
	public class ForumEmails : CommunityServer.Discussions.Components.ForumEmailsProvider {
		
		public override void ForumTracking(Post post) {
			if(post == null)
				return;

			if (CSContext.Current.SiteSettings.EnableMailGateway) {
				// Only sections whose mailing list record is flagged IsMailingList take the
				// gateway path; every other section, and every section when the gateway is off,
				// falls back to ForumCreatePost.
				MailingList list = MailingLists.GetMailingList(post.SectionID);
				if (list != null && list.IsMailingList) {
					// Make sure that we don't send ourselves an email!
					if (list.PassiveMode == false) {
						// Non-passive lists pass MailGatewayCreatePost as the EnquePostEmails
						// callback, so subscribers get list-formatted mail instead of the forum
						// template.
						Emails.SectionTracking(post, new EnquePostEmails(MailGatewayCreatePost), null);
					}
					// Send an email if our source was a web post and passive mode is enabled
					else {
						// Passive mode sends a single copy to the list's passive address, and only
						// for posts not received by email, so mail that came in from the list is
						// not sent back to it.
						string source = post.GetExtendedAttribute("Source");

						if (source != "Email") {
							// This throwaway User only carries the passive address and an HTML
							// preference into MailGatewayCreatePost.
							User user = new User();
							user.Email = list.PassiveModeAddress;
							user.EnableHtmlEmail = true;

							ForumEmails.MailGatewayCreatePost(post, user, null);
						}

					}
				}
				else {
					Emails.SectionTracking(post, new EnquePostEmails(ForumCreatePost), null);
				}
			}
			else {
				Emails.SectionTracking(post, new EnquePostEmails(ForumCreatePost), null);
			}
		}

		public override void NotifyModerators(Post post) {
			CommunityServer.Discussions.Components.Forum f = post.Section as CommunityServer.Discussions.Components.Forum;

			// Sections that are not forums skip the EnableModerateNotifications check and always
			// notify.
			if (f != null && !f.EnableModerateNotifications)
				return;

			// Keyed by username so a moderator holding several moderator roles gets one mail
			// rather than one per role.
			Dictionary<string, User> uniqueUsers = new Dictionary<string, User>();
			// first get all moderator roles for the forum
			ArrayList roles = CommunityServer.Discussions.Components.ForumDataProvider.Instance().GetForumModeratorRoles(post.SectionID);
			// for each role, grab the list of users
			foreach (Role role in roles)
			{
				UserSet users = Roles.UsersInRole(0, Int32.MaxValue, SortUsersBy.JoinedDate, SortOrder.Ascending, role.RoleID);
				// for each user, send them an email if they are not in the unique list
				foreach (User user in users.Users)
				{
					if (!uniqueUsers.ContainsKey(user.Username))
						uniqueUsers.Add(user.Username, user);
				}
			}

			// now send all the unique users emails
			foreach (User user in uniqueUsers.Values)
			{
				// send the email
				Emails.CreatePost(post, EmailType.ModeratorEmailNotification, user);
			}

		}

		public override void PostMovedAndApproved(Post post) {
			if( post == null )
				return;

			// Moderation notices go to the post author only when CanSend allows it; the methods
			// below repeat this guard-then-CreatePost pattern.
			if( Emails.CanSend(post.User) == false )
				return;

			Emails.CreatePost(post, EmailType.MessageMovedAndApproved, post.User);
		}

		public override void NotifyThreadStarterOfSuggestedAnswer(Post post, User threadStarter) {
			if( post == null || threadStarter == null )
				return;

			if( Emails.CanSend(threadStarter) == false )
				return;

			Emails.CreatePost(post, EmailType.NotifyThreadStarterOfSuggestedAnswer, threadStarter);
		}

		public override void NotifyThreadStarterOfAnswer(Post post, User threadStarter) {
			if( post == null || threadStarter == null )
				return;

			if( Emails.CanSend(threadStarter) == false )
				return;

			Emails.CreatePost(post, EmailType.NotifyThreadStarterOfAnswer, threadStarter);
		}

		public override void PostMoved(Post post) {
			if( post == null )
				return;

			if( Emails.CanSend(post.User) == false )
				return;

			Emails.CreatePost(post, EmailType.MessageMoved, post.User);
		}

		public override void ThreadJoined(Post parent, Post child) {
		}

		public override void PostRemoved(Post post, User moderatedBy, string reason) {
			if( post == null )
				return;
			if( Emails.CanSend(post.User) == false )
				return;
			
			// Unlike the other moderation notices, this builds the message by hand so the deletion
			// reason, moderator ID and moderator name can be added as tokens on top of the common
			// and post fields.
			EmailTemplate template = Emails.GetTemplate(EmailType.MessageDeleted, post.User);
			if( template == null )
				return;

			template.To.Add(post.User.Email);

			List<EmailTextToken> tokens = new List<EmailTextToken>();
			tokens.AddRange(EmailTemplateProvider.GetCommonFields());
			tokens.AddRange(EmailTemplateProvider.GetPostFields(post, template.IsBodyHtml));
			tokens.Add(new EmailTextToken("deletereasons",	reason));
			tokens.Add(new EmailTextToken("deletedbyid",	moderatedBy.UserID.ToString()));
			tokens.Add(new EmailTextToken("moderator",		moderatedBy.Username));

			Emails.QueueMessage(template, tokens);

		}

		public override void PostApproved(Post post) {
			if( post == null )
				return;

			if( Emails.CanSend(post.User) == false )
				return;

			Emails.CreatePost(post, EmailType.MessageApproved, post.User);
		}

		private void ForumCreatePost(Post post, User subscriber, List<EmailTextToken> tokens) {
			// Posts with SectionID 0 are skipped; otherwise the template named by
			// NewMessagePostedToForum is used.
			if( post.SectionID == 0)
				return;

			Emails.CreatePost(post, NewMessagePostedToForum, subscriber);
		}

		/// <summary>
		/// Builds and queues one list-style mail for a single recipient, taking the list from the
		/// post's section.
		/// </summary>
		public static void MailGatewayCreatePost(Post post, User subscriber, List<EmailTextToken> tokens)
		{
			#region Validation
			if (post.SectionID == 0)
				return;
			#endregion

			MailMessageXml message = new MailMessageXml();
			MailingList list = MailingLists.GetMailingList(post.SectionID);

			#region From, Subject
			// From shows the post author through GetUserFromAddress, while Sender and Reply-To
			// point at the list so replies return to the gateway; in passive mode Reply-To is the
			// passive address instead.
			message.From = new MailAddress(GetUserFromAddress(post.User), post.User.DisplayName);
			message.To.Add(subscriber.Email);
			message.Subject = FormatSubject(post, list);
			message.Sender = new MailAddress(list.DetermineEmailAddress(), list.ListName);
			message.Headers.Add("Precedence", "bulk");
			if (list.PassiveMode) {
				message.ReplyTo = new MailAddress(list.PassiveModeAddress);
			} else {
				message.ReplyTo = new MailAddress(list.DetermineEmailAddress(), list.ListName);
			}

			#endregion

			List<MessageAttachmentHandle> attachmentHandles;
			Dictionary<string, string> urls, contentIds;
			// The handles are copied onto the message; urls maps link to title and contentIds maps
			// download URL to stored path, and both are used below to rewrite the body.
			GetEvolutionAttachments(post, out attachmentHandles, out urls, out contentIds);
			foreach (MessageAttachmentHandle handle in attachmentHandles)
				message.AttachmentHandles.Add(handle);

			#region Body, BodyEncoding, Priority

			string body;
			// Bodies that arrived by email are forwarded as stored; web posts are rendered for
			// email and have the parent post quoted after them.
			if (post.GetExtendedAttribute("Source") == "Email") {
				body = post.Body;
			}
			else {
				body = post.RenderedBody(PostTarget.Email);
				body += FormatPreviousPostsToThread(post, (subscriber.EnableHtmlEmail && post.PostType == PostContentType.HTML));
			}

			// Each inline file's download URL in the body becomes cid: plus its path, matching the
			// ContentID set on its handle, so the mail client shows the embedded part.
			foreach (string location in contentIds.Keys)
				body = body.Replace(location, "cid:" + contentIds[location]);

			// HTML mail is sent only when the subscriber wants HTML and the post is HTML;
			// otherwise web-post bodies are HTML-decoded and stripped to plain text.
			if (subscriber.EnableHtmlEmail == true && post.PostType == PostContentType.HTML) {
				// Add the rendered attachments onto the message
				// Add this to the normal message
				StringBuilder attachmentHtml = new StringBuilder();

				if (urls.Count > 0) {
					attachmentHtml.AppendLine("Attachments:<br/>");
					foreach (string location in urls.Keys)
						attachmentHtml.AppendFormat(@"&nbsp;&nbsp;<a href=""{0}"">{1}</a><br/>", location, urls[location]);
				}

				message.IsBodyHtml = true;
				// Placeholders fill out of index order: body, online link, then the attachment
				// list ({3}) ahead of the list footer ({2}).
				message.Body = string.Format("{0}<br><br>--<br>View this message online at <a href=\"{1}\">{1}</a> or reply to this message<br>{3}--<br>{2}",
					body,
					((IViewableContent)post).Uri,
					list.GetExtendedAttribute("FooterMessage"),
					attachmentHtml);
			}
			else {
				if (post.GetExtendedAttribute("Source") != "Email")
					body = Formatter.RemoveHtml(WebHelper.HtmlDecode(body));

				StringBuilder attachmentHtml = new StringBuilder();
				if (urls.Count > 0) {
					attachmentHtml.AppendLine("Attachments:");
					foreach (string location in urls.Keys)
						attachmentHtml.AppendFormat(" {1}: {0}\n", location, urls[location]);
				}

				message.IsBodyHtml = false;
				message.Body = string.Format("{0}\n\n--\nView this message online at {1} or reply to this message\n{3}--\n{2}",
					body,
					((IViewableContent)post).Uri,
					list.GetExtendedAttribute("FooterMessage"),
					attachmentHtml);
			}

			int characterSet;
			// Character sets stored on the post as code-page numbers override the encodings; a
			// missing or non-numeric value leaves them as they are.
			if (int.TryParse(post.GetExtendedAttribute("MailCharacterSet"), out characterSet))
				message.BodyEncoding = Encoding.GetEncoding(characterSet);
			if (int.TryParse(post.GetExtendedAttribute("MailHeaderCharacterSet"), out characterSet))
				message.SubjectEncoding = Encoding.GetEncoding(characterSet);

			message.Priority = MailPriority.Normal;

			#endregion

			CSContext context = CSContext.Current;
			// Message-ID has the form <PostID-UserID@host>, so post 42 by user 7 gives
			// <42-7@host>; it is added only when both IDs are non-negative.
			message.Headers.Add("X-CommunityServer-PostID", post.PostID.ToString());
			if (post.PostID > -1 && post.UserID > -1)
				message.Headers.Add("Message-ID", "<" + post.PostID + "-" + post.UserID + "@" + context.CurrentUri.Host + ">");

			// Replies, meaning posts whose parent is not the post itself, get References and
			// In-Reply-To headers in the same form, built from ParentID.
			if (post.ParentID > 0 && post.ParentID != post.PostID) {
				message.Headers.Add("References", "<" + post.ParentID + "-" + post.UserID + "@" + context.CurrentUri.Host + ">");
				message.Headers.Add("In-Reply-To", "<" + post.ParentID + "-" + post.UserID + "@" + context.CurrentUri.Host + ">");
			}
			Emails.QueueMessage(message);
		}
		#region Standard formatting routines

		public static string FormatSubject(Post post, MailingList list) {
			string subject = post.Subject;

			if( list.EnableListName && !string.IsNullOrEmpty(list.ListName) ) {
				// When list names are enabled, the name goes after a leading reply prefix: 'Re:
				// Hello' with list 'Dev' becomes 'Re: [Dev] Hello', keeping the original casing of
				// 'Re:'. Other subjects get '[Dev] ' in front, and the result is HTML-decoded.
				if( subject.ToLower().StartsWith("re: ") )
					subject = subject.Substring(0,3)+" ["+list.ListName+"] "+subject.Substring(4);
				else
					subject = "["+list.ListName+"] "+subject;
			}

			return WebHelper.HtmlDecode(subject);
		}

		/// <summary>
		/// Reads two comma-separated extended attributes: media IDs for regular attachments, and
		/// semicolon-joined file identifiers for inline ones.
		/// </summary>
		public static void GetEvolutionAttachments(Post post, out List<MessageAttachmentHandle> handles, out Dictionary<string,string> attachmentUrls, out Dictionary<string,string> contentDownloadIds) {
			handles				= new List<MessageAttachmentHandle>();
			attachmentUrls		= new Dictionary<string, string>();
			contentDownloadIds	= new Dictionary<string, string>();

			string attachmentIds = post.GetExtendedAttribute("Evolution-AttachmentIds");
			if( string.IsNullOrEmpty(attachmentIds) == false ) {
				foreach( string attachmentId in attachmentIds.Split(',') ) {
					int mediaId;
					// Entries that are not integers are skipped.
					if( int.TryParse(attachmentId, out mediaId) ) {
						MediaGalleryPost media			= MediaGalleryPosts.GetMediaGalleryPost(mediaId);
						string name						= media.Subject;

						// The attachment name drops everything from the last ' - ', so 'Report -
						// v2' becomes 'Report'; the link list still uses the full subject.
						if( name.LastIndexOf(" - ") != -1 )
							name						= name.Substring(0, name.LastIndexOf(" - "));

						attachmentUrls.Add(media.Uri.ToString(), media.Subject);

						var handle						= new MessageAttachmentHandle("CommunityServer.Components.PostAttachments", name, 0);
						handle.ContentID				= PostAttachments.MakePath(media.PostID);
						handle.ContentType				= media.ContentType;
						handles.Add(handle);
					}
				}
			}

			attachmentIds		= post.GetExtendedAttribute("Evolution-InlineAttachmentIds");
			if( string.IsNullOrEmpty(attachmentIds) == false ) {
				foreach( string inlineAttachment in attachmentIds.Split(',') ) {
					// Each inline entry is split on ';' and its first two parts are passed to
					// GetFile; files that are not found are skipped.
					string[] ids						= inlineAttachment.Split(';');
					CommunityServer.Components.ICentralizedFile file	= CommunityServer.Components.CentralizedFileStorageProvider.Instance("CommunityServer.MailGateway.MailRoom.ForumsHandler").GetFile(ids[0], ids[1]);
					if( file != null ) {
						contentDownloadIds.Add(file.GetDownloadUrl(), file.Path);

						var handle						= new MessageAttachmentHandle("CommunityServer.MailGateway.MailRoom.ForumsHandler", file.FileName, 0);
						handle.ContentID				= file.Path;
						handles.Add(handle);
					}
				}
			}
		}

		/// <summary>
		/// Chooses the From address by site setting: a bounce address, the public profile email, or
		/// the user's real email.
		/// </summary>
		public static string GetUserFromAddress(User user) {
			
			// get the post from address
			CommunityServer.Components.SiteSettings settings = CSContext.Current.SiteSettings;
			// if we don't have CS.Evolution or we are in old address mode return the legacy value
			if ((!PackagesConfiguration.IsPackageInstalled("Evolution")) || settings.FromAdressType == FromAddressType.Fake)
			{
				// Spaces become underscores and any character other than a letter, digit, '_' or
				// '-' is removed, so 'a b!' gives bounce-a_b@ followed by the gateway domain.
				string postUserName = user.Username.Replace(" ", "_");
				postUserName = Regex.Replace(postUserName, @"[^0-9a-zA-Z_-]", "");
				return "bounce-" + postUserName + "@" + settings.MailGatewayEmailDomain;
			}

			// if we are here, we have CS.E installed and we are in one of the new address types
			if (settings.FromAdressType == FromAddressType.PublicEmail)
			{
				// if they have a public email address, use that.
				if (!string.IsNullOrEmpty(user.Profile.PublicEmail))
					return user.Profile.PublicEmail;

				// otherwise, fall through to bounce@
				string postUserName = user.Username.Replace(" ", "_");
				postUserName = Regex.Replace(postUserName, @"[^0-9a-zA-Z_-]", "");
				return "bounce-" + postUserName + "@" + settings.MailGatewayEmailDomain;
			}

			// if we get here, we are displaying the actual emails
			return user.Email;
		}

		public static string FormatPreviousPostsToThread(Post post, bool isHtml) {
			// A post that is its own parent starts the thread and has nothing to quote; otherwise
			// only the direct parent is appended, either as an HTML block or as a plain 'Original
			// Message' section.
			if( post.ParentID == post.PostID )
				return "";

			// The parent is fetched on behalf of the current request's user.
			ForumPost parent = CommunityServer.Discussions.Components.Posts.GetPost(post.ParentID, CSContext.Current.User.UserID);
			StringBuilder body		= new StringBuilder();

			if( isHtml == true ) {

				body.Append("<div><div style='border:none;border-top:solid #B5C4DF 1.0pt;padding:3.0pt 0in 0in 0in'>");

				body.Append("<p class=MsoNormal><span style='font-size:10.0pt;font-family:\"Tahoma\",\"sans-serif\"'>");
				body.AppendFormat("<b>From:</b> {0} &lt;{1}&gt;<br>", parent.User.DisplayName, GetUserFromAddress(parent.User));
				body.AppendFormat("<b>Sent:</b> {0}<br>", parent.PostDate);
				body.Append("</span></p></div></div>");
				body.Append(parent.RenderedBody(PostTarget.Email));
			}
			else {
				body.Append("\n---------- Original Message ----------\n");
				body.AppendFormat("From: {0} <{1}>\n", parent.User.DisplayName, GetUserFromAddress(parent.User));
				body.AppendFormat("Sent: {0}\n", parent.PostDate);
				body.Append(parent.RenderedBody(PostTarget.Email));
			}

			return body.ToString();
		}
		private static readonly string NewMessagePostedToForum	= "NewMessagePostedToForum";
		#endregion
	}
	#endregion
	#region MessageEmailProvider

	public class MessageEmails : CommunityServer.Messages.MessageEmailsProvider {
		public override void ConversationMessageSent(CommunityServer.Messages.Conversation conversation, User recipient) {
			// Skipped unless the recipient exists and has both email and conversation
			// notifications enabled; the tokens cover the recipient, the conversation's last
			// message and a link to the conversation.
			if(recipient == null || !recipient.EnableEmail || !recipient.EnableConversationNotifications)
				return;

			EmailTemplate template = Emails.GetTemplate("NewConversationMessage", recipient);
			if( template == null )
				return;

			template.To.Add(recipient.Email);

			List<EmailTextToken> tokens = new List<EmailTextToken>();
			tokens.AddRange(EmailTemplateProvider.GetUserFields(recipient));
			tokens.AddRange(CreateCommonMessageTokens(conversation.LastMessage));
			tokens.AddRange(CreateConversationTokens(recipient.Username, conversation));

			Emails.QueueMessage(template, tokens);
		}

		public override void CommentMessageReceived(CommunityServer.Messages.ProfileMessage comment) {
			// Needs both author and recipient, and a recipient who accepts email and comment
			// notifications.
			if (comment == null || comment.Author == null || comment.Recipient == null)
				return;

			if(!comment.Recipient.EnableEmail)
				return;

			if( comment.Recipient.EnableCommentNotifications == false )
				return;

			EmailTemplate template = Emails.GetTemplate("NewProfileComment", comment.Recipient);
			if( template == null )
				return;

			template.To.Add(comment.Recipient.Email);

			List<EmailTextToken> tokens = new List<EmailTextToken>();
			tokens.AddRange(EmailTemplateProvider.GetUserFields(comment.Recipient));
			tokens.AddRange(CreateCommonMessageTokens(comment));

			Emails.QueueMessage(template, tokens);
		}

		/// <summary>
		/// Shared by both notifications: the common site fields plus subject, creation time, body,
		/// author name and the author's full profile URL.
		/// </summary>
		private List<EmailTextToken> CreateCommonMessageTokens(CommunityServer.Components.MessageBase message) {
			List<EmailTextToken> tokens = new List<EmailTextToken>();

			tokens.AddRange(EmailTemplateProvider.GetCommonFields());
			tokens.Add(new EmailTextToken("MessageSubject",		message.Subject));
			tokens.Add(new EmailTextToken("MessageCreated",		message.DateCreated.ToString()));
			tokens.Add(new EmailTextToken("MessageBody",		message.Body));
			tokens.Add(new EmailTextToken("MessageAuthorName",	message.Author.DisplayName));
			tokens.Add(new EmailTextToken("MessageAuthorProfile",Globals.FullPath(SiteUrls.Instance().UserProfile(message.Author.Username))));

			return tokens;
		}

		private List<EmailTextToken> CreateConversationTokens(string recipientUsername, CommunityServer.Messages.Conversation conversation) {
			List<EmailTextToken> tokens = new List<EmailTextToken>();

			tokens.Add(new EmailTextToken("ConversationUrl",	Globals.FullPath( SiteUrls.Instance().ViewConversation( conversation.Id ))));

			return tokens;
		}
	}

	#endregion
}
