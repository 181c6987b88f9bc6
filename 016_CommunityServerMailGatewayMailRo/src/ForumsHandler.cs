/*
 * Turns a received e-mail into a forum thread or reply. EmailHandler.Process keeps this handler
 * when CheckAddress maps a To or CC address to a mailing list. Process then runs
 * CreateInlineAttachments, CreatePost, CreateAttachments and LogResult in that order. Inline
 * images referenced by cid: in the body move to this handler's file store and their links are
 * rewritten. Other attachments wait in externalAttachments until the saved post exists. The sender
 * is the current CSContext user throughout.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using Valbeto.MailGateway.Common.Configuration;
using Valbeto.MailGateway.Common.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.MailGateway.MailRoom
{
	public class ForumsHandler : EmailHandler
	{
        /// <summary>
        /// Key of the file store that receives inline images; SwitchCfsStore moves them here from
        /// the post attachments store.
        /// </summary>
        public const string CENTRALIZED_FILE_STORAGE_PROVIDER_KEY = "CommunityServer.MailGateway.MailRoom.ForumsHandler";
		#region Protected Properties

		protected ForumPost post;
		protected List<MessageAttachmentHandle> externalAttachments = new List<MessageAttachmentHandle>();

		#endregion

		#region Constructors

		public ForumsHandler(MailMessage message)
			: base(message)
		{
			// Starts as an unsaved Thread. CreatePost replaces it with the saved post from
			// Posts.AddPost, whose PostID later steps use.
			post = new Thread();
		}

		#endregion

		#region Public Properties


		public ForumPost Post
		{
			get { return this.post; }
		}

		
		#endregion

		#region Protected Methods

		protected override MailingList CheckAddress(string address)
		{
			if (address.IndexOf("+") != -1)
				address = address.Substring(0, address.IndexOf("+"));

			return MailingLists.GetMailingList(address);
		}

		protected override void LogResult()
		{
			// Unapproved posts are also reported to the sender through EmailResponses.
			if (post.IsApproved)
			{
				Logger.Write(-1, CSContext.Current.User.Username + " received from '" + message.From.Address + "' and posted to list "+list.SectionID+".");				
			}
            else
            {
                Logger.Write(-1, CSContext.Current.User.Username + " received from '" + message.From.Address + "' and posted to list " + list.SectionID + " and is Waiting Approval.");
                EmailResponses.PostWaitingApproval(message.From.Address,post);
            }
		}

		public override void Process()
		{
			// Inline attachments run first because they rewrite message.Body, which CreatePost
			// copies into the post, and they fill externalAttachments for CreateAttachments.
			CreateInlineAttachments();
			CreatePost();
			CreateAttachments();
			LogResult();
		}

		#region Protected Methods

		protected override void CreatePost()
		{
			post.SetExtendedAttribute("HandlerType", "Discussions");

			post.SectionID = list.SectionID;
			// The "[ListName]" tag is removed from the subject, and a subject left empty gets the
			// default resource string.
			post.Subject = message.Subject.Replace("[" + list.ListName + "]", "").Trim();

			if (post.Subject == "")
				post.Subject = ResourceManager.GetString("AllForums_DefaultPostSubject");

			if (message.SubjectEncoding != null)
				post.SetExtendedAttribute("SubjectEncoding", message.SubjectEncoding.CodePage.ToString());
			
			if (message.IsBodyHtml)
			{
				post.Body = message.Body.Trim();
                
				if (message.BodyEncoding != null)
					post.SetExtendedAttribute("BodyEncoding", message.BodyEncoding.CodePage.ToString());

				post.PostType = PostContentType.Html;
			}
			else
			{
				post.Body = message.Body.Trim();
				
				if (message.BodyEncoding != null)
					post.SetExtendedAttribute("BodyEncoding", message.BodyEncoding.CodePage.ToString());

				post.PostType = PostContentType.Text;
			}

			post.UserID = CSContext.Current.User.UserID;
			post.IsTracked = CSContext.Current.User.EnableThreadTracking;

			// Outside passive mode the post shows the sender's user name. In passive mode it is
			// auto-approved, and an anonymous sender is shown by the From display name.
			if (!list.PassiveMode)
			{
				post.Username = CSContext.Current.User.Username;
			}
			else
			{
				post.AutoApprove = true;

				if (CSContext.Current.User.IsAnonymous)
				{
					post.PostConfiguration = PostConfiguration.EmailPost;
					post.Username = message.From.DisplayName;
				}
			}

			// A value of -1 means no earlier post was found, so the mail starts a new thread.
			int replyPost = Handler.FindReplyPostID(message,list);			

            if (replyPost != -1)
            {
                //Check to make sure if the user sending the email has permissions to post to other authors posts.

                ForumPost rp = Posts.GetPost(replyPost, CSContext.Current.User.UserID, false, false);

                // Passive mode skips the reply permission check.
                if (Permissions.ValidatePermissions(list, Permission.PostReply, CSContext.Current.User, rp) || list.PassiveMode)
                {
                    post.ParentID = replyPost;

                    int indexFrom = post.Body.LastIndexOf("--");
                    if (indexFrom != -1)
                    {
                        int indexTo = post.Body.LastIndexOf("--", indexFrom);
                        if (indexTo != -1)
                            post.Body = post.Body.Substring(0, indexTo) + post.Body.Substring(indexFrom + 2);
                    }
                }
            }

			// The returned post replaces the unsaved one, so post.PostID is valid for the message
			// ID mapping and the attachments.
			post = (ForumPost)Posts.AddPost(post);

            // When the SMTP service header is present, its message ID is stored against the new
            // post.
            if (!string.IsNullOrEmpty(message.Headers[Valbeto.MailGateway.Common.Constants.SMTPServiceHeaderID]))
            {
                SqlData.AddMessageID(message.Headers[Valbeto.MailGateway.Common.Constants.SMTPServiceHeaderID], post.PostID, CSContext.Current.SiteSettings.SettingsID);
            }
		}

		protected virtual void CreateInlineAttachments()
		{
            List<string> linkedFiles = new List<string>();
			foreach (MessageAttachmentHandle handle in message.AttachmentHandles)
			{
                // An attachment counts as inline only if it has a Content-ID that the body
                // references as "cid:".
                if (!string.IsNullOrEmpty(handle.ContentID) && message.Body.Contains("cid:" + handle.ContentID))
                {
                    Guid attachmentId = new Guid(handle.Key);
                    ICentralizedFile cfsFile = SwitchCfsStore(attachmentId);
                    linkedFiles.Add(cfsFile.Path + "\\" + cfsFile.FileName);
                    // The cid: reference becomes the file's download URL, and its path is recorded
                    // for the association attribute.
                    message.Body = message.Body.Replace("cid:" + handle.ContentID, cfsFile.GetDownloadUrl());
                }
                else
                {
                    externalAttachments.Add(handle);
                }
			}
            // Paths are joined with '|'. With no inline files, the attribute is an empty string.
            post.SetExtendedAttribute("Valbeto.MailGateway.Association.Files", string.Join("|", linkedFiles.ToArray()));
		}

		protected override void CreateAttachments()
		{
			// A single external attachment is attached to the post itself.
			if (externalAttachments.Count == 1)
			{
				if (ValidateAttachment(externalAttachments[0].Name))
					PostAttachments.ToggleTemporary(new Guid(externalAttachments[0].Key), externalAttachments[0].Name, post.PostID, list.SectionID, CSContext.Current.User.UserID);
			}
			else if (message.AttachmentHandles.Count > 1)
			{
				// Otherwise each external attachment gets its own child reply under the post,
				// saved only if the attachment passes ValidateAttachment.
				foreach (MessageAttachmentHandle handle in externalAttachments )
				{
					Thread attachmentPost = new Thread();
					attachmentPost.SectionID = this.list.SectionID;
					attachmentPost.Subject = this.post.Subject;
					attachmentPost.PostType = PostContentType.Text;
					attachmentPost.Body = "Attachment: " + handle.Name;
					attachmentPost.Username = CSContext.Current.User.Username;
					attachmentPost.UserID = CSContext.Current.User.UserID;
					attachmentPost.IsTracked = CSContext.Current.User.EnableThreadTracking;
					attachmentPost.ParentID = post.PostID;
									
					if (ValidateAttachment(handle.Name))
					{ 
						ForumPost ptr = Posts.AddPost(attachmentPost);

                        PostAttachments.ToggleTemporary(new Guid(handle.Key), handle.Name, ptr.PostID, list.SectionID, CSContext.Current.User.UserID);
					}
				}
			}
		}

        protected ICentralizedFile SwitchCfsStore(Guid attachmentId)
        {
            // The temporary attachment is read as the anonymous user. Its file is passed through
            // BeforePostAttachment into the new store under a random dash-less GUID name, then
            // deleted from the old store. Returns null when no stored file exists.
            PostAttachment attachment = PostAttachments.GetTemporaryPostAttachment(attachmentId, 0, Users.GetAnonymousUser().UserID);
            ICentralizedFile existingFile = CentralizedFileStorageProvider.Instance("CommunityServer.Components.PostAttachments").GetFile(PostAttachments.MakePath(attachmentId), attachment.FileName);
            ICentralizedFile changedStoreSource = null;
            if (existingFile != null)
            {
                using (System.IO.Stream existingFileStream = existingFile.OpenReadStream())
                {
                    using (System.IO.Stream stream = CSEvents.BeforePostAttachment(attachment, existingFileStream, ObjectState.Create, ApplicationType.Forum))
                    {
                        string fileName = Guid.NewGuid().ToString().Replace("-", "");

                        changedStoreSource = CentralizedFileStorageProvider.Instance(CENTRALIZED_FILE_STORAGE_PROVIDER_KEY).AddUpdateFile(fileName, attachment.FileName, stream);

                        stream.Close();
                    }
                    existingFileStream.Close();
                }
                CentralizedFileStorageProvider.Instance("CommunityServer.Components.PostAttachments").Delete(existingFile.Path);
            }

            return changedStoreSource;
        }

		protected bool ValidateAttachment(string name)
		{
			AttachmentSettings settings = ForumConfiguration.Instance().AttachmentSettings;

			// A name passes when extension checks are off or the regex matches, and the name is
			// not mgemail.txt in any case. The user also needs attachment permission, and the list
			// must not be passive.
			if (!settings.ValidateExtensions || settings.ValidationRegex.IsMatch(name))
			{
				if (name.ToLower() != "mgemail.txt")
				{
					if (Permissions.ValidatePermissions(list, Permission.Attachment, CSContext.Current.User) && !list.PassiveMode)
						return true;
				}
			}

			return false;
		}

		#endregion

		#endregion

	}
}
