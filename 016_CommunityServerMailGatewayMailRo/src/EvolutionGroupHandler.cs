/*
 * Forum mail handler for lists tied to a hub: attachments of an incoming message become
 * media-gallery files or inline links before the post is created. Process runs the attachment
 * step, then the post, then logging. CheckAddress limits it to mailing lists that have a hub.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;

using Valbeto.MailGateway.Common.Components;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MailGateway.MailRoom
{
	public class EvolutionGroupHandler : ForumsHandler
	{
		public EvolutionGroupHandler(System.Net.Mail.MailMessage message)
			: base(message)
		{
		}

		public override void Process()
		{
			// Attachments run first, so the body's cid: references are rewritten and the
			// attachment attributes are set on post before CreatePost.
			CreateAttachments();

			CreatePost();

			LogResult();
		}

		protected override void CreateAttachments()
		{
			// The hub's media gallery receives every attachment that is not inline.
			MediaGallery gallery = list.Hub.GetSubApplicationContainer(ApplicationType.MediaGallery, false) as MediaGallery;
			List<string> postIds = new List<string>();
			List<string> postAttachment = new List<string>();
			MediaGalleryPost gallerypost;
			foreach (MessageAttachmentHandle handle in message.AttachmentHandles)
			{
                // Attachments named 'mypost.asp', in any case, are skipped.
                if (handle.Name.ToLower() != "mypost.asp")
                {
                    // An attachment with no ContentID, or whose cid: reference is absent from the
                    // body, becomes a gallery post; otherwise it is treated as inline.
                    if ((string.IsNullOrEmpty(handle.ContentID)) || !message.Body.Contains("cid:" + handle.ContentID))
                    {
                        gallerypost = new MediaGalleryPost();
                        gallerypost.UserID = CSContext.Current.User.UserID;
                        gallerypost.SectionID = gallery.SectionID;
                        gallerypost.PostDate = DateTime.Now;
                        gallerypost.IsApproved = true;
                        gallerypost.Subject = handle.Name + " - " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                        gallerypost.Body = string.Format(ResourceManager.GetString("ws_mailgateway_attachment_post_body"), handle.Name, DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString());
                        gallerypost.PostType = PostContentType.HTML;
                        gallerypost.ContentType = handle.ContentType;

                        gallerypost.SetExtendedAttribute("ws_mailgateway_attachment", bool.TrueString);
                        gallerypost.SetExtendedAttribute("MailGateway:Attachment:ContentID", handle.ContentID);

                        // handle.Key must be a Guid string, or new Guid throws.
                        gallerypost = MediaGalleryPosts.CreateFile(gallery.SectionID, gallerypost, new Guid(handle.Key));
                        postIds.Add(gallerypost.PostID.ToString());
                    }
                    else
                    {
                        Guid guid = new Guid(handle.Key);
                        ICentralizedFile file = SwitchCfsStore(guid);
                        postAttachment.Add(file.Path + "/" + file.FileName);

                        if (!string.IsNullOrEmpty(handle.ContentID))
                        {
                            // Points the body's cid: reference at the stored file's download URL.
                            message.Body = message.Body.Replace("cid:" + handle.ContentID, file.GetDownloadUrl());
                        }
                    }
                }
			}
			// Stored as comma-joined lists: gallery posts 12 and 15 give '12,15', and with none
			// the value is an empty string.
			post.SetExtendedAttribute("ws_mailgateway_hub_form_mediagallery_postids", string.Join(",", postIds.ToArray()));
			post.SetExtendedAttribute("ws_mailgateway_hub_form_mediagallery_postattachment", string.Join(",", postAttachment.ToArray()));
		}

		protected override MailingList CheckAddress(string address)
		{
			MailingList mailingList = base.CheckAddress(address);
			// A list without a hub counts as no match.
			if (mailingList != null && mailingList.Hub == null) return null;
			return mailingList;
		}
	}
}
