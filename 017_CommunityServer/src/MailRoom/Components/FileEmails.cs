/*
 * Builds and queues notification emails about file gallery entries and their comments.
 * EntryTracking gives a comment's token list and the CreateEntryCommentMessage callback to the
 * inherited SectionTracking. FolderCommentNotification and FolderEntryNotification instead walk
 * the section's owner list themselves, skipping owners with no email and the post's own author.
 * Token lists come from CreateEntryCommentFormatList or CreateEntryFormatList. Each private sender
 * then checks CanSend, loads its named template for the user, addresses it to the user's email,
 * appends the post's fields in HTML or text form per the user's preference, and queues it.
 */
using System.Collections.Generic;
using System.Net.Mail;
using CommunityServer.Components;
using static CommunityServer.MailRoom.Components.Emails;
using CommunityServer.Files.Components;
using Valbeto.MailGateway.Common.Components;

namespace CommunityServer.MailRoom.Components
{
    public class FileEmails : FilesEmailsProvider
    {
        public FileEmails()
        {
        }

        /// <summary>
        /// The section is cast to Folder, so an entry whose section is some other type makes the
        /// cast throw InvalidCastException before any mail is built.
        /// </summary>
        public override void EntryTracking(EntryComment post, Entry entry)
        {
            //create the tokens
            SectionTracking(post, CreateEntryCommentMessage, CreateEntryCommentFormatList((Folder)entry.Section, post, entry));
        }

        public override void FolderCommentNotification(EntryComment post, Entry entry)
        {
            // Owners is tested before OwnerArray is read, so nothing is sent when the entry has
            // comment notification off or the section lists no owners.
            if(entry.EnableCommentNotification && !Globals.IsNullorEmpty((entry.Section).Owners))
            {
                User user;
                //send the mail to the users in the list
                foreach(string username in (entry.Section).OwnerArray)
                {
                    user = Users.FindUserByUsername(username);
                    // The commenter is excluded by username, so an owner commenting on their own
                    // entry gets no mail. A fresh token list is built for each recipient because
                    // the sender appends post fields to the list it receives; one shared list
                    // would pile up those fields across recipients.
                    if(!Globals.IsNullorEmpty(user.Email) && user.Username != post.Username)
                        CreateFolderCommentNotification(post, user, CreateEntryCommentFormatList((Folder)entry.Section, post, entry));
                }
            }
        }

        public override void FolderEntryNotification(Entry entry)
        {
            // Same gate as comment notification, but keyed on the entry's EnableEntryNotification
            // flag.
            if(entry.EnableEntryNotification && !Globals.IsNullorEmpty((entry.Section).Owners))
            {
                User user;
                //send the mail to the users in the list
                foreach(string username in (entry.Section).OwnerArray)
                {
                    user = Users.FindUserByUsername(username);
                    // Excludes the owner who created the entry; the token list is rebuilt per
                    // recipient for the same reason as in FolderCommentNotification.
                    if(!Globals.IsNullorEmpty(user.Email) && user.Username != entry.Username)
                        CreateFolderEntryNotification(entry, user, CreateEntryFormatList((Folder)entry.Section, entry));
                }
            }
        }

        /// <summary>
        /// Used as the SectionTracking callback. It returns without sending when CanSend rejects
        /// the user or no "FileGalleryCommentNotification" template is found for them.
        /// </summary>
        private void CreateEntryCommentMessage(Post post, User user, List<EmailTextToken> tokens)
        {
            if (!CanSend(user))
                return;

            EmailTemplate et = GetTemplate("FileGalleryCommentNotification", user);

            if (et == null)
                return;

            et.To.Add(user.Email);

            tokens.AddRange(EmailTemplateProvider.GetPostFields(post, user.EnableHtmlEmail));

            QueueMessage(et, tokens);
        }


        /// <summary>
        /// Per-owner sender for new comments. It follows the same checks as
        /// CreateEntryCommentMessage but uses the "FileGalleryNewComment" template.
        /// </summary>
        private void CreateFolderCommentNotification(Post post, User user, List<EmailTextToken> tokens)
        {
            if (!CanSend(user))
                return;

            EmailTemplate et = GetTemplate("FileGalleryNewComment", user);

            if (et == null)
                return;

            et.To.Add(user.Email);

            tokens.AddRange(EmailTemplateProvider.GetPostFields(post, user.EnableHtmlEmail));

            QueueMessage(et, tokens);
        }


        /// <summary>
        /// Per-owner sender for new entries, using the "FileGalleryNewEntry" template.
        /// </summary>
        private void CreateFolderEntryNotification(Post post, User user, List<EmailTextToken> tokens)
        {
            if (!CanSend(user))
                return;

            EmailTemplate et = GetTemplate("FileGalleryNewEntry", user);

            if (et == null)
                return;

            et.To.Add(user.Email);

            tokens.AddRange(EmailTemplateProvider.GetPostFields(post, user.EnableHtmlEmail));

            QueueMessage(et, tokens);
        }


        /// <summary>
        /// Common fields go in first, then folder, author, date, title and status tokens.
        /// Post-specific fields are added later by the sender.
        /// </summary>
        private List<EmailTextToken> CreateEntryCommentFormatList(Folder folder, EntryComment post, Entry parent)
        {
            List<EmailTextToken> tokens = new List<EmailTextToken>();

            tokens.AddRange(EmailTemplateProvider.GetCommonFields());

            tokens.Add(new EmailTextToken("FolderName", folder.Name));
            tokens.Add(new EmailTextToken("FolderLink", Globals.FullPath(FileGalleryUrls.Instance().ViewFolder(folder.ApplicationKey))));

            // PostedBy is left out when the commenter has no display name, so a template using it
            // gets no value from this list.
            if (!Globals.IsNullorEmpty(post.DisplayName))
                tokens.Add(new EmailTextToken("PostedBy", post.DisplayName));

            // The "f" format gives the full long date with a short time in the current culture.
            tokens.Add(new EmailTextToken("PostedDate", post.UserTime.ToString("f")));
            tokens.Add(new EmailTextToken("Title", post.Subject));


            // Entry tokens are added only when a parent entry is passed. SubscriptionLink carries
            // the same entry view URL as EntryLink.
            if (parent != null)
            {
                tokens.Add(new EmailTextToken("EntryLink", Globals.FullPath(FileGalleryUrls.Instance().ViewEntry(folder.ApplicationKey, parent.PostID))));
                tokens.Add(new EmailTextToken("EntryName", parent.Subject));
                tokens.Add(new EmailTextToken("SubscriptionLink", Globals.FullPath(FileGalleryUrls.Instance().ViewEntry(folder.ApplicationKey, parent.PostID))));
            }


            // PublishedStatus is a localized resource string chosen by the comment's approval
            // flag.
            if (post.IsApproved)
            {
                tokens.Add(new EmailTextToken("PublishedStatus", ResourceManager.GetString("Post_IsApproved")));

            }
            else
            {
                tokens.Add(new EmailTextToken("PublishedStatus", ResourceManager.GetString("Post_NotApproved")));
            }

            return tokens;
        }

        /// <summary>
        /// Unlike the comment list, PostedBy is always added here, even when the display name is
        /// empty.
        /// </summary>
        private List<EmailTextToken> CreateEntryFormatList(Folder folder, Entry entry)
        {
            List<EmailTextToken> tokens = new List<EmailTextToken>();

            tokens.AddRange(EmailTemplateProvider.GetCommonFields());

            tokens.Add(new EmailTextToken("FolderName", folder.Name));
            tokens.Add(new EmailTextToken("FolderLink", Globals.FullPath(FileGalleryUrls.Instance().ViewFolder(folder.ApplicationKey))));

            tokens.Add(new EmailTextToken("PostedBy", entry.DisplayName));
            tokens.Add(new EmailTextToken("PostedDate", entry.UserTime.ToString("f")));

            tokens.Add(new EmailTextToken("EntryName", entry.Subject));
            tokens.Add(new EmailTextToken("EntryLink", Globals.FullPath(FileGalleryUrls.Instance().ViewEntry(folder.ApplicationKey, entry.PostID))));

            if (entry.IsApproved)
                tokens.Add(new EmailTextToken("PublishedStatus", ResourceManager.GetString("Post_IsApproved")));
            else
                tokens.Add(new EmailTextToken("PublishedStatus", ResourceManager.GetString("Post_NotApproved")));

            return tokens;
        }

    }
}
