/*
 * Registers attachment handlers on a MailRoomApplication, either the one passed in or its shared
 * Instance(). For each incoming MessageAttachment, ExtractAttachments saves the contents as a
 * temporary PostAttachment under a new GUID. It then replaces the caller's handle, through the ref
 * parameter, with one that carries that GUID as text, so later steps can find the stored file.
 */
using CommunityServer.Components;
using Valbeto.Common.Components;
using Valbeto.MailGateway.Common.Components;
using Valbeto.MailGateway.Common.MailRoom;
using System;
using System.IO;
using System.Xml;

namespace CommunityServer.MailGateway.MailRoom.Components.Modules
{
	public class HandleMessageAttachment : IMailRoomModule
	{

		public void Init(MailRoomApplication mra, XmlNode node)
		{
      mra.HandleAttachmentEvent += new AttachmentEventHandler(ExtractAttachments);
      mra.HandleRemoveAttachmentEvent += new AttachmentHandleEventHandler(RemoveStuff);
		}

		public void Init()
		{
			MailRoomApplication.Instance().HandleAttachmentEvent += new AttachmentEventHandler(ExtractAttachments);
			MailRoomApplication.Instance().HandleRemoveAttachmentEvent += new AttachmentHandleEventHandler(RemoveStuff);
		}

		internal void ExtractAttachments(ref MessageAttachment attachment, ref MessageAttachmentHandle handle, MGEventArgs e)
		{
			// An unnamed plain-text part gets the file name message.txt; other unnamed parts keep
			// a null name.
			if(attachment.FileName == null && attachment.ContentType == "text/plain")
				attachment.FileName = "message.txt";

			// store it temporarily
			PostAttachment postAtt = new PostAttachment(
                attachment.FileName,
                attachment.ContentType,
                attachment.FileContents.Length);

      postAtt.SectionID = 0;
      postAtt.DateCreated = DateTime.Now;
      postAtt.IsRemote = false;

			Guid g = Guid.NewGuid();
			// The handle built below carries this GUID as text, which links it to the stored copy.
			PostAttachments.AddTemporary(g, postAtt, new MemoryStream(attachment.FileContents));

			// create an internal representation
			handle = new MessageAttachmentHandle(g.ToString(), postAtt.FileName, postAtt.Length);
      handle.ContentID = attachment.ContentID;
      handle.ContentType = attachment.ContentType;
		}

		internal void RemoveStuff(MessageAttachmentHandle handle, ref ProcessingResult result, MGEventArgs e)
		{
		}

	}
}
