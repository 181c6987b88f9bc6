/*
 * Sends hub membership and new-post emails by filling named templates with replacement tokens and
 * queuing them through Emails. Each membership method fetches a template for the recipient, adds
 * that recipient's address, gathers common, user and hub tokens, and queues the message; a null
 * template means nothing is queued. HubTracking instead picks a per-recipient delegate and a
 * subscriber source and hands them to Emails.SectionTracking.
 */
using System;
using System.Collections.Generic;
using CommunityServer;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Hubs.Components;
using Valbeto.MailGateway.Common.Components;

namespace CommunityServer.MailRoom.Components
{
	/// <summary>
	/// Provides an implementation of Valbeto.Evolution.Hubs.Emails Provider
	/// </summary>
	public class HubEmails : HubEmailsProvider
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HubEmails"/> class.
		/// </summary>
		public HubEmails()
		{
		}

		/// <summary>
		/// Sends one request email to each section owner with a non-empty address; the user fields
		/// describe the requesting member (sm.User), not the owner, and the message passed in
		/// becomes the HubAccessRequestMessage token.
		/// </summary>
		public override void RequestAccess(SectionMembership sm, string message)
		{
			if (!Globals.IsNullorEmpty(sm.Section.Owners))
			{
				foreach (string username in sm.Section.OwnerArray)
				{
					User owner = Users.FindUserByUsername(username);
					if (!Globals.IsNullorEmpty(owner.Email))
					{
						EmailTemplate m = Emails.GetTemplate("HubAccessRequest", owner);

						if (m == null)
						{
							// A missing template exits the loop, so no later owner is emailed
							// either.
							break;
						}

						m.To.Add(owner.Email);

						List<EmailTextToken> tokens = new List<EmailTextToken>();
						tokens.AddRange(EmailTemplateProvider.GetCommonFields());
						tokens.AddRange(EmailTemplateProvider.GetUserFields(sm.User));
						// The as cast yields null when the section is not a Hub, in which case
						// GetCommonHubFields adds no hub tokens.
						tokens.AddRange(GetCommonHubFields(sm.Section as Hub));
						tokens.Add(new EmailTextToken("HubAccessRequestMessage", message));

						Emails.QueueMessage(m, tokens);
					}
				}
			}
		}

		// sm must contain user
		public override void AccessRequestAccepted(SectionMembership sm)
		{
			// The accepted, rejected and added notices share this shape and differ only in
			// template name; each goes to the member, and a null sm.User sends nothing.
			if (sm.User != null)
			{
				EmailTemplate m = Emails.GetTemplate("HubAccessRequestAccepted", sm.User);

				if (m == null)
				{
					return;
				}

				m.To.Add(sm.User.Email);

				List<EmailTextToken> tokens = new List<EmailTextToken>();
				tokens.AddRange(EmailTemplateProvider.GetCommonFields());
				tokens.AddRange(EmailTemplateProvider.GetUserFields(sm.User));
				tokens.AddRange(GetCommonHubFields(sm.Section as Hub));

				Emails.QueueMessage(m, tokens);
			}
		}

		// sm must contain user
		public override void AccessRequestRejected(SectionMembership sm)
		{
			if (sm.User != null)
			{
				EmailTemplate m = Emails.GetTemplate("HubAccessRequestRejected", sm.User);

				if (m == null)
				{
					return;
				}

				m.To.Add(sm.User.Email);

				List<EmailTextToken> tokens = new List<EmailTextToken>();
				tokens.AddRange(EmailTemplateProvider.GetCommonFields());
				tokens.AddRange(EmailTemplateProvider.GetUserFields(sm.User));
				tokens.AddRange(GetCommonHubFields(sm.Section as Hub));

				Emails.QueueMessage(m, tokens);
			}
		}

		// sm must contain user
		public override void UserAdded(SectionMembership sm)
		{
			if (sm.User != null)
			{
				EmailTemplate m = Emails.GetTemplate("HubUserAdded", sm.User);

				if (m == null)
				{
					return;
				}

				m.To.Add(sm.User.Email);

				List<EmailTextToken> tokens = new List<EmailTextToken>();
				tokens.AddRange(EmailTemplateProvider.GetCommonFields());
				tokens.AddRange(EmailTemplateProvider.GetUserFields(sm.User));
				tokens.AddRange(GetCommonHubFields(sm.Section as Hub));

				Emails.QueueMessage(m, tokens);
			}
		}

		/// <summary>
		/// Gets the common Hub fields.
		/// </summary>
		/// <param name="hub">The hub.</param>
		/// <returns></returns>
		public static List<EmailTextToken> GetCommonHubFields(Hub hub)
		{
			// Returns an empty list for a null hub, never null, so callers can AddRange the
			// result; member and pending-member links are made absolute with Globals.FullPath from
			// the hub's ApplicationKey.
			List<EmailTextToken> tokens = new List<EmailTextToken>();
			if (hub != null)
			{
				tokens.Add(new EmailTextToken("HubName", hub.Name));
				tokens.Add(new EmailTextToken("HubLink", hub.Uri.ToString()));
				tokens.Add(new EmailTextToken("HubMembersLink", Globals.FullPath(HubUrls.Instance().MemberList(hub.ApplicationKey))));
				tokens.Add(new EmailTextToken("HubPendingMembersLink", Globals.FullPath(HubUrls.Instance().PendingMemberList(hub.ApplicationKey))));
			}
			return tokens;
		}

		public override void HubTracking(Post post)
		{
			// CreatePost is the default per-recipient builder; forum posts in a section configured
			// as a mailing list use ForumEmails.MailGatewayCreatePost instead.
			EnquePostEmails emails = new EnquePostEmails(CreatePost);
			if (post is ForumPost)
			{
				CommunityServer.MailGateway.MailRoom.MailingList mailingList = CommunityServer.MailGateway.MailRoom.MailingLists.GetMailingList(post.Section.SectionID);
				if (mailingList != null && mailingList.IsMailingList)
				{
					emails = new EnquePostEmails(ForumEmails.MailGatewayCreatePost);
				}
			}
			// With the Evolution package installed, subscribers come from
			// Emails.GetMembershipSubscriptions; otherwise the three-argument overload is used.
			if (CommunityServer.Configuration.PackagesConfiguration.IsPackageInstalled("Evolution"))
			{
				Emails.SectionTracking(post, emails, null, new GetSubscribers(Emails.GetMembershipSubscriptions));
			}
			else
			{
				Emails.SectionTracking(post, emails, null);
			}
		}

		private static void CreatePost(Post post, User user, List<EmailTextToken> tokens)
		{
			if (!Emails.CanSend(user))
				return;

			EmailTemplate m = Emails.GetTemplate("HubNewPost", user, user.EnableHtmlEmail);

			if (m == null)
			{
				return;
			}
			m.To.Add(user.Email);

			tokens.AddRange(EmailTemplateProvider.GetCommonFields());
			// Post fields follow the template's IsBodyHtml, so the body format matches the
			// template fetched above with the user's EnableHtmlEmail.
			tokens.AddRange(EmailTemplateProvider.GetPostFields(post, m.IsBodyHtml));
			// User fields describe the post's author, while the message goes to the recipient
			// user.
			tokens.AddRange(EmailTemplateProvider.GetUserFields(post.User));
			tokens.AddRange(GetCommonHubFields(post.Section.Hub));

			Emails.QueueMessage(m, tokens);
		}
	}
}
