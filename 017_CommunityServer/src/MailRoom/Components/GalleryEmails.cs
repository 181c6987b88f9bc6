/*
 * Builds and queues gallery emails about picture posts and the feedback left on them. SendToFriend
 * mails an address supplied by the caller. GalleryTracking gives a token list and the
 * CreateGalleryPost callback to the inherited SectionTracking. GalleryFeedbackNotification either
 * mails every gallery owner or only the parent post's author. CreatePostTokens assembles the
 * gallery, post, link, category, approval and spam tokens used by the tracking and feedback paths.
 * Each private sender checks CanSend, picks a template, addresses it to the user's email, appends
 * the post's fields and queues it.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using CommunityServer.Components;
using static CommunityServer.MailRoom.Components.Emails;
using CommunityServer.Galleries.Components;
using Valbeto.MailGateway.Common.Components;

namespace CommunityServer.MailRoom.Components
{
    /// <summary>
    /// Sends email for the gallery
    /// </summary>
    public class GalleryEmails : GalleryEmailsProvider
    {

	
        /// <summary>
        /// sends an email to a friend
        /// </summary>
        public override void SendToFriend(string applicationKey, int categoryID, int pictureID, string to, string from, string subject, string body)
        {

            // The gallery is found by application key, while the picture is found by id alone.
            Gallery gallery = Galleries.Galleries.GetGallery(applicationKey);
            PostCategory category = null;
            GalleryPost picture = GalleryPosts.GetPicture(pictureID);
        
            if (categoryID != -1)
                category = PostCategories.GetCategory(categoryID , gallery.SectionID);			

            // The recipient is a raw address, so the template is fetched for a blank User and
            // CanSend is not consulted.
            EmailTemplate et = GetTemplate("GallerySendToFriend", new User());

            if (et == null)
                return;

            et.To.Add(to);

            // Common fields are copied into a new list before the mail-specific tokens are added.
            List<EmailTextToken> tokens = new List<EmailTextToken>();
            tokens.AddRange(EmailTemplateProvider.GetCommonFields());

            tokens.Add(new EmailTextToken("emailfrom", from));
            tokens.Add(new EmailTextToken("subject", subject));

            if (category != null)
                tokens.Add(new EmailTextToken("categoryname", category.Name));
            else
                tokens.Add(new EmailTextToken("categoryname", ResourceManager.GetString("Gallery_NoTitle")));

            tokens.Add(new EmailTextToken("picturename", picture.Subject));
            // The picture URL is built from the current URI's host plus ViewPicture. That call
            // receives categoryID as given, including -1 when there is no category.
            tokens.Add(new EmailTextToken("pictureaddress", Globals.HostPath(CSContext.Current.CurrentUri) + GalleryUrls.Instance().ViewPicture(applicationKey , categoryID , picture)));
            tokens.Add(new EmailTextToken("comments", body));

            QueueMessage(et, tokens);
        }

        public override void GalleryTracking(GalleryPost post, GalleryPost parent)
        {
            // Only a post that is neither a picture nor has a parent is skipped. A top-level
            // picture goes on with a null parent, and a reply goes on with its parent.
            if (!post.IsPicture && parent == null)
                return;

            SectionTracking(post, CreateGalleryPost, CreatePostTokens(post.Gallery, post, parent));

        }
	

        public override void GalleryFeedbackNotification(GalleryPost post, GalleryPost parent)
        {
            if (!post.IsPicture && parent == null)
                return;

            // Every owner is mailed only when the parent enables all-owner notification and the
            // gallery lists owners. Otherwise just the parent's author is mailed.
            if (parent.EnableAllOwnerNotification && !Globals.IsNullorEmpty((post.Gallery).Owners))
            {
                User user;
                //send the mail to the users in the list
                foreach(string username in (post.Gallery).OwnerArray)
                {
                    user = Users.FindUserByUsername(username);
                    // The feedback's own author is skipped. Tokens are rebuilt per recipient
                    // because the sender appends post fields to the list it is given.
                    if(!Globals.IsNullorEmpty(user.Email) && user.Username != post.User.Username)
                        CreateGalleryFeedbackNotification(post, user, CreatePostTokens(post.Gallery, post, parent));
                }
            }
            else
            {
                // The parent's author is mailed only when they have an email address and did not
                // write the feedback themselves.
                User user = Users.FindUserByUsername(parent.Username);
                if(!Globals.IsNullorEmpty(user.Email) && user.Username != post.User.Username)
                    CreateGalleryFeedbackNotification(post, user, CreatePostTokens(post.Gallery, post, parent));
            }
        }
	

        private List<EmailTextToken> CreatePostTokens(Gallery gallery, GalleryPost post, GalleryPost parent)
        {
            //create the tokens
            List<EmailTextToken> tokens = new List<EmailTextToken>();
            var urls = GalleryUrls.Instance();


            tokens.AddRange(EmailTemplateProvider.GetCommonFields());

            // Several values go in under two token names (sectionName/GalleryName,
            // postedBy/EmailName, Title/PictureName), so a template may use either name.
            tokens.Add(new EmailTextToken("sectionName", gallery.Name));
            tokens.Add(new EmailTextToken("GalleryName", gallery.Name));
            tokens.Add(new EmailTextToken("sectionUrl", Globals.FullPath(GalleryUrls.Instance().ViewGallery(gallery.ApplicationKey))));

            tokens.Add(new EmailTextToken("postedBy", post.DisplayName));
            tokens.Add(new EmailTextToken("EmailName" , post.DisplayName));
            tokens.Add(new EmailTextToken("postedDate", post.UserTime.ToString("f")));
            tokens.Add(new EmailTextToken("Title", post.Subject));
            tokens.Add(new EmailTextToken("PictureName", post.Subject));


            tokens.Add(new EmailTextToken("subscriptionLink", Globals.FullPath(GalleryUrls.Instance().EmailSubscriptions(gallery.ApplicationKey))));

            // With a parent, postLink and PictureAddress point to the parent picture, and the
            // parent's subject and the post's TitleUrl are added. Without a parent, both links
            // point to the post itself.
            if (parent != null)
            {
                tokens.Add(new EmailTextToken("postLink", Globals.FullPath(GalleryUrls.Instance().ViewPicture(gallery.ApplicationKey , parent))));
                tokens.Add(new EmailTextToken("PictureAddress", Globals.FullPath(GalleryUrls.Instance().ViewPicture(gallery.ApplicationKey , parent))));
                tokens.Add(new EmailTextToken("titleUrl", post.TitleUrl));
                tokens.Add(new EmailTextToken("originalPostName", parent.Subject));
            }
            else
            {
                tokens.Add(new EmailTextToken("postLink", Globals.FullPath(GalleryUrls.Instance().ViewPicture(gallery.ApplicationKey , post))));
                tokens.Add(new EmailTextToken("PictureAddress", Globals.FullPath(GalleryUrls.Instance().ViewPicture(gallery.ApplicationKey , post))));
            }

            // Categories are joined with a comma and space, so ["Birds", "Trees"] becomes "Birds,
            // Trees". A null or empty array gives the "None" resource string.
            if (post.Categories != null && post.Categories.Length > 0)
                tokens.Add(new EmailTextToken("categoryname", String.Join(", ", post.Categories)));
            else
                tokens.Add(new EmailTextToken("categoryname", ResourceManager.GetString("None")));

            tokens.Add(new EmailTextToken("feedbackType", post.GalleryPostTypeName));
		

            if (post.IsApproved)
                tokens.Add(new EmailTextToken("publishedStatus", ResourceManager.GetString("Post_IsApproved")));
            else
                tokens.Add(new EmailTextToken("publishedStatus", ResourceManager.GetString("Post_NotApproved")));

            // Spam is tested before LikelySpam, so a post flagged with both gets "[Spam] ". When
            // neither flag is set, spamStatus is an empty string, so the token always exists.
            if ((post.PostStatus & PostStatus.Spam) == PostStatus.Spam)
                tokens.Add(new EmailTextToken("spamStatus", "[Spam] "));
            else if ((post.PostStatus & PostStatus.LikelySpam) == PostStatus.LikelySpam)
                tokens.Add(new EmailTextToken("spamStatus", "[Possible Spam] "));
            else
                tokens.Add(new EmailTextToken("spamStatus", string.Empty));

            tokens.Add(new EmailTextToken("spamScore", post.SpamScore.ToString()));

            return tokens;
        }
	
	
        /// <summary>
        /// Used as the SectionTracking callback. A PostLevel other than 0 marks a reply and selects
        /// "GalleryComment"; level 0 selects "GalleryNewPost".
        /// </summary>
        private void CreateGalleryPost(Post post, User user, List<EmailTextToken> tokens)
        {
            if (!CanSend(user))
                return;

            string templateName;

            if (post.PostLevel != 0)
                templateName = "GalleryComment";
            else
                templateName = "GalleryNewPost";

            EmailTemplate et = GetTemplate(templateName, user);

            if (et == null)
                return;

            et.To.Add(user.Email);

            tokens.AddRange(EmailTemplateProvider.GetPostFields(post, user.EnableHtmlEmail));

            QueueMessage(et, tokens);
        }
	

        /// <summary>
        /// Sender for feedback notices, using the "GalleryFeedbackNotification" template. It
        /// returns without sending on a CanSend rejection or a missing template.
        /// </summary>
        private void CreateGalleryFeedbackNotification(Post post, User user, List<EmailTextToken> tokens)
        {
            if (!CanSend(user))
                return;

            EmailTemplate et = GetTemplate("GalleryFeedbackNotification", user);

            if (et == null)
                return;

            et.To.Add(user.Email);

            tokens.AddRange(EmailTemplateProvider.GetPostFields(post, user.EnableHtmlEmail));

            QueueMessage(et, tokens);
        }
	

    }
}
