/*
 * Emails media gallery owners and subscribers about new entries and comments. The two notification
 * methods walk the section's owners, skip those without an address and the author, build a fresh
 * token list per owner and pass it to a private sender. MediaGalleryPostTracking builds one
 * comment token list and hands it, with CreateMediaGalleryCommentMessage as the per-recipient
 * delegate, to Emails.SectionTracking. Each private sender checks Emails.CanSend, fetches its
 * template, adds the recipient and appends post fields before queuing.
 */
using System;
using System.Collections.Generic;
using System.Web;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Components;
using Valbeto.MailGateway.Common.Components;

namespace CommunityServer.MailRoom.Components
{
	/// <summary>
	/// Provides an implementation of Valbeto.Evolution.MediaGalleries.Emails Provider
	/// </summary>
	public class MediaGalleryEmails : MediaGalleriesEmailsProvider
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MediaGalleryEmails"/> class.
		/// </summary>
		public MediaGalleryEmails()
		{
		}
		public override void MediaGalleryPostTracking(MediaGalleryPost comment, MediaGalleryPost parentPost)
		{
			// The token list is built once here for the whole tracking run; the parent's section
			// is cast directly to MediaGallery, so a section of another type throws
			// InvalidCastException.
			Emails.SectionTracking(comment, 
				new EnquePostEmails(this.CreateMediaGalleryCommentMessage), 
				this.CreateMediaGalleryCommentFormatList((MediaGallery)parentPost.Section, comment, parentPost));
		}
		public override void MediaGalleryCommentNotification(MediaGalleryPost comment, MediaGalleryPost parentPost)
		{
			// Runs only when the parent post enables comment notification and its section has
			// owners; the owner-versus-author check is an ordinal, case-sensitive string match.
			if (parentPost.EnableCommentNotification && !Globals.IsNullorEmpty(parentPost.Section.Owners))
			{
				foreach (string username in parentPost.Section.OwnerArray)
				{
					User owner = Users.FindUserByUsername(username);
					if (!Globals.IsNullorEmpty(owner.Email))
					{
						if (owner.Username != comment.Username)
						{
							// A new token list is built for each owner because the sender appends
							// post fields to it; sharing one list would repeat those tokens for
							// every later owner.
							this.CreateMediaGalleryCommentNotification(comment, owner, this.CreateMediaGalleryCommentFormatList((MediaGallery)parentPost.Section, comment, parentPost));
						}
					}
				}
			}
		}
		public override void MediaGalleryPostNotification(MediaGalleryPost post)
		{
			// Same owner walk as for comments, gated by the post's
			// EnableMediaGalleryPostNotification flag and skipping the post's own author.
			if (post.EnableMediaGalleryPostNotification && !Globals.IsNullorEmpty(post.Section.Owners))
			{
				foreach (string username in post.Section.OwnerArray)
				{
					User owner = Users.FindUserByUsername(username);
					if (!Globals.IsNullorEmpty(owner.Email))
					{
						if (owner.Username != post.Username)
						{
							this.CreateMediaGalleryPostNotification(post,owner,this.CreateMediaGalleryPostFormatList((MediaGallery)post.Section, post));
						}
					}
				}
			}
		}


		private List<EmailTextToken> CreateMediaGalleryCommentFormatList(MediaGallery mediaGallery, MediaGalleryPost comment, MediaGalleryPost parentPost)
		{
			List<EmailTextToken> tokens = new List<EmailTextToken>();
			tokens.AddRange(EmailTemplateProvider.GetCommonFields());
			tokens.Add(new EmailTextToken("MediaGalleryName", mediaGallery.Name));
			tokens.Add(new EmailTextToken("MediaGalleryLink", mediaGallery.Uri.ToString()));
			// PostedBy is left out for an empty display name, unlike the entry list, which adds it
			// unconditionally.
			if (!Globals.IsNullorEmpty(comment.DisplayName))
			{
				tokens.Add(new EmailTextToken("PostedBy", comment.DisplayName));
			}
			// The "f" format gives the current culture's long date with short time, taken from the
			// comment's UserTime.
			tokens.Add(new EmailTextToken("PostedDate", comment.UserTime.ToString("f")));
			tokens.Add(new EmailTextToken("Title", comment.Subject));
			if (parentPost != null)
			{
				tokens.Add(new EmailTextToken("ParentPostLink", parentPost.Uri.ToString()));
				tokens.Add(new EmailTextToken("ParentPostName", parentPost.Subject));
				// SubscriptionLink points at the parent post's own URI, the same value as
				// ParentPostLink.
				tokens.Add(new EmailTextToken("SubscriptionLink", parentPost.Uri.ToString()));
			}
			// PublishedStatus is a localized resource string chosen by the approval flag.
			if (comment.IsApproved)
			{
				tokens.Add(new EmailTextToken("PublishedStatus", CommunityServer.Components.ResourceManager.GetString("Post_IsApproved")));
			}
			else
			{
				tokens.Add(new EmailTextToken("PublishedStatus", CommunityServer.Components.ResourceManager.GetString("Post_NotApproved")));
			}
			return tokens;
		}
		private List<EmailTextToken> CreateMediaGalleryPostFormatList(MediaGallery mediaGallery, MediaGalleryPost post)
		{
			List<EmailTextToken> tokens = new List<EmailTextToken>();
			tokens.AddRange(EmailTemplateProvider.GetCommonFields());
			tokens.Add(new EmailTextToken("MediaGalleryName", mediaGallery.Name));
			tokens.Add(new EmailTextToken("MediaGalleryLink", mediaGallery.Uri.ToString()));
			tokens.Add(new EmailTextToken("PostedBy", post.DisplayName));
			tokens.Add(new EmailTextToken("PostedDate", post.UserTime.ToString("f")));
			// Entries use PostName and PostLink for the post itself, where comments use Title and
			// parent-post tokens.
			tokens.Add(new EmailTextToken("PostName", post.Subject));
			tokens.Add(new EmailTextToken("PostLink", post.Uri.ToString()));
			if (post.IsApproved)
			{
				tokens.Add(new EmailTextToken("PublishedStatus", CommunityServer.Components.ResourceManager.GetString("Post_IsApproved")));
			}
			else
			{
				tokens.Add(new EmailTextToken("PublishedStatus", CommunityServer.Components.ResourceManager.GetString("Post_NotApproved")));
			}
			return tokens;
		}
		/// <summary>
		/// Create Media Gallery Comment Message
		/// </summary>
		/// <param name="post"></param>
		/// <param name="user"></param>
		/// <param name="tokens"></param>
		private void CreateMediaGalleryCommentMessage(Post post, User user, List<EmailTextToken> tokens)
		{
			if (!Emails.CanSend(user))
				return;


			EmailTemplate m = Emails.GetTemplate("MediaGalleryCommentNotification", user);
			if (m == null)
			{
				return;
			}
			m.To.Add(user.Email);
			// The HTML choice for post fields comes from the recipient's EnableHtmlEmail setting.
			tokens.AddRange(EmailTemplateProvider.GetPostFields(post, user.EnableHtmlEmail));

			Emails.QueueMessage(m, tokens);
		}
		/// <summary>
		/// Create MediaGallery Comment Notification
		/// </summary>
		/// <param name="post"></param>
		/// <param name="user"></param>
		/// <param name="tokens"></param>
		private void CreateMediaGalleryCommentNotification(Post post, User user, List<EmailTextToken> tokens)
		{
			if (!Emails.CanSend(user))
				return;

			// Differs from the other two senders only in its template name.
			EmailTemplate m = Emails.GetTemplate("MediaGalleryNewComment", user);
			if (m == null)
			{
				return;
			}
			m.To.Add(user.Email);
			tokens.AddRange(EmailTemplateProvider.GetPostFields(post, user.EnableHtmlEmail));

			Emails.QueueMessage(m, tokens);
		}
		/// <summary>
		/// Create MediaGallery Post Notification
		/// </summary>
		/// <param name="post"></param>
		/// <param name="user"></param>
		/// <param name="tokens"></param>
		private void CreateMediaGalleryPostNotification(Post post, User user, List<EmailTextToken> tokens)
		{
			if (!Emails.CanSend(user))
				return;

			EmailTemplate m = Emails.GetTemplate("MediaGalleryNewEntry", user);
			if (m == null)
			{
				return;
			}
			m.To.Add(user.Email);
			tokens.AddRange(EmailTemplateProvider.GetPostFields(post, user.EnableHtmlEmail));

			Emails.QueueMessage(m, tokens);
		}

	}
}
