/*
 * Static helpers send two gallery-style mails about file entries. SendToFriend mails an address
 * supplied by the caller, and NewComment mails the entry's author. Both look up the folder by
 * application key and the entry by the folder's section id plus the picture id. They then fill a
 * token list and queue a named template. Entry links are built from the current request's host
 * plus the relative entry URL, so both methods read CSContext.Current.Context.Request and need a
 * live request.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using CommunityServer.Components;
using CommunityServer.Files.Components;
using Valbeto.MailGateway.Common.Components;

namespace CommunityServer.MailRoom.Components
{
    public class FileGalleryEmails : Emails
    {

        public static void SendToFriend(string applicationKey, int categoryID, int pictureID, string to, string from, string subject, string body)
        {
            Folder folder = Folders.GetFolder(applicationKey);
            PostCategory category = null;
            Entry picture = Entries.GetEntry(folder.SectionID, pictureID);

            // A categoryID of -1 means no category. Otherwise the category is looked up within the
            // folder's section.
            if (categoryID != -1)
                category = PostCategories.GetCategory(categoryID , folder.SectionID);			

            // The recipient is a raw address, not an account, so the template is fetched for a
            // blank User and no CanSend check is made.
            EmailTemplate et = GetTemplate("GallerySendToFriend", new User());

            if (et == null)
                return;

            et.To.Add(to);
	
            // Tokens are appended directly to the list returned by GetCommonFields.
            List<EmailTextToken> tokens = EmailTemplateProvider.GetCommonFields();

            tokens.Add(new EmailTextToken("emailfrom", from));
            tokens.Add(new EmailTextToken("subject", subject));

            // Without a category, the "NoTitle" resource string stands in for the category name.
            if (category != null)
                tokens.Add(new EmailTextToken("categoryname", category.Name));
            else
                tokens.Add(new EmailTextToken("categoryname", FileGalleryResourceManager.GetString("NoTitle")));
	

            tokens.Add(new EmailTextToken("picturename", picture.Subject));
            // HostPath of the request URL supplies scheme and host, and ViewEntry supplies the
            // relative path to the entry.
            tokens.Add(new EmailTextToken("pictureaddress", Globals.HostPath(CSContext.Current.Context.Request.Url) + FileGalleryUrls.Instance().ViewEntry(applicationKey, pictureID)));
            tokens.Add(new EmailTextToken("comments", body));

            QueueMessage(et, tokens);

        }

        public static void NewComment(string applicationKey, int categoryID, int pictureID, Post comment)
        {
            Folder folder = Folders.GetFolder(applicationKey);
            Entry picture = Entries.GetEntry(folder.SectionID, pictureID);

            // The recipient is the entry's author, found by AuthorID. Nothing is sent when CanSend
            // rejects that user or the "GalleryNewComment" template is missing.
            User postUser = Users.GetUser(picture.AuthorID, false);

            if (!CanSend(postUser))
                return;

            EmailTemplate et = GetTemplate("GalleryNewComment", postUser);

            if (et == null)
                return;

            et.To.Add(postUser.Email);
	
            // This list starts empty, so common fields are not included in this mail.
            List<EmailTextToken> tokens = new List<EmailTextToken>();

            tokens.Add(new EmailTextToken("galleryname", folder.Name));

            // A categoryID of -1 gives the "None" resource string; any other id is resolved within
            // the folder's section.
            if (categoryID != -1)
            {
                PostCategory category = PostCategories.GetCategory(categoryID, folder.SectionID);					
                tokens.Add(new EmailTextToken("categoryname", category.Name));
            }
            else
                tokens.Add(new EmailTextToken("categoryname", FileGalleryResourceManager.GetString("None")));
	

            // An entry with an empty subject is named with the "NoTitle" resource string.
            if (picture.Subject != String.Empty)
                tokens.Add(new EmailTextToken("picturename", picture.Subject));
            else
                tokens.Add(new EmailTextToken("picturename", FileGalleryResourceManager.GetString("NoTitle")));

            // Anonymous commenters have no account display name, so their Name and Email extended
            // attributes are shown in the form "Name (Email)".
            if (!comment.User.IsAnonymous)
                tokens.Add(new EmailTextToken("emailname", comment.User.DisplayName));
            else
                tokens.Add(new EmailTextToken("emailname", String.Format("{0} ({1})", comment.GetExtendedAttribute("Name"), comment.GetExtendedAttribute("Email"))));
	
            tokens.Add(new EmailTextToken("pictureaddress", Globals.HostPath(CSContext.Current.Context.Request.Url) + FileGalleryUrls.Instance().ViewEntry(applicationKey, pictureID)));
            tokens.Add(new EmailTextToken("comment", comment.Body));

            QueueMessage(et, tokens);

        }

    }
}
