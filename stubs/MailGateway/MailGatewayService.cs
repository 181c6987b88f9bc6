// Stands in for the mail gateway service (outside the site, not in the sources): it presents its security token
// to a site's mail room, asks for the site's configuration and accepted addresses, then collects each mail account
// by POP3 and hands every mail, with its attachments, to the mail room. A mail leaves the mailbox unless the mail
// room answers Error (then it is tried again next time).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using MailKit.Net.Pop3;
using MailKit.Security;
using MimeKit;
using Valbeto.MailGateway.Common.Components;
using Valbeto.MailGateway.Common.Configuration;
using Valbeto.MailGateway.Common.MailRoom;

namespace Valbeto.MailGateway
{
    public class MailGatewayService
    {
        public ProcessingResult Collect(MailRoomApplication room, SecurityToken token)
        {
            ProcessingResult result = room.ValidateSecurityToken(token);
            if (!result.Processed)
                return result;

            SiteConfiguration config = room.GetSiteConfiguration(ref result);
            List<string> accepted = new List<string>();
            foreach (MailAddress address in room.GetAddressList(ref result))
                accepted.Add(address.Address.ToLowerInvariant());

            foreach (MailAccount account in config.Accounts)
            {
                if (!account.IsEnabled)
                    continue;
                using (Pop3Client client = new Pop3Client())
                {
                    client.Connect(account.Hostname, account.Port, account.Port == 995 ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTlsWhenAvailable);
                    client.Authenticate(account.Username, account.Password);
                    for (int i = 0; i < client.Count; i++)
                    {
                        MimeMessage mime = client.GetMessage(i);
                        MailMessageXml mail = ToMailMessage(mime);
                        ProcessingResult answer = IsAccepted(mail, accepted) ? Hand(room, mail, mime, config) : new ProcessingResult { ProcessingStatus = ProcessingStatus.Filtered };
                        if (answer.ProcessingStatus != ProcessingStatus.Error)
                            client.DeleteMessage(i);
                    }
                    client.Disconnect(true);
                }
            }
            return result;
        }

        private static bool IsAccepted(MailMessage mail, List<string> accepted)
        {
            foreach (MailAddress address in mail.To)
                if (accepted.Contains(address.Address.ToLowerInvariant()))
                    return true;
            foreach (MailAddress address in mail.CC)
                if (accepted.Contains(address.Address.ToLowerInvariant()))
                    return true;
            return false;
        }

        private static ProcessingResult Hand(MailRoomApplication room, MailMessageXml mail, MimeMessage mime, SiteConfiguration config)
        {
            foreach (MimeEntity entity in mime.BodyParts)
            {
                MimePart part = entity as MimePart;
                if (part == null || (!part.IsAttachment && part.ContentId == null) || mail.AttachmentHandles.Count >= config.MaxAttachmentsPerMessage)
                    continue;
                MemoryStream content = new MemoryStream();
                part.Content.DecodeTo(content);
                if (content.Length > config.MaxAttachmentBytes)
                    continue;
                MessageAttachment attachment = new MessageAttachment(part.FileName, part.ContentType.MimeType, content.ToArray());
                attachment.ContentID = part.ContentId;
                MessageAttachmentHandle handle = room.HandleAttachment(attachment);
                if (handle != null)
                    mail.AttachmentHandles.Add(handle);
            }
            return room.ProcessMessage(mail);
        }

        /// <summary>The mail as the mail room takes it: addresses, subject, the HTML body (else the text), headers.</summary>
        public static MailMessageXml ToMailMessage(MimeMessage mime)
        {
            MailMessageXml mail = new MailMessageXml();
            foreach (MailboxAddress from in mime.From.Mailboxes)
            {
                mail.From = new MailAddress(from.Address, from.Name);
                break;
            }
            foreach (MailboxAddress to in mime.To.Mailboxes)
                mail.To.Add(new MailAddress(to.Address, to.Name));
            foreach (MailboxAddress cc in mime.Cc.Mailboxes)
                mail.CC.Add(new MailAddress(cc.Address, cc.Name));
            mail.Subject = mime.Subject ?? string.Empty;
            mail.IsBodyHtml = mime.HtmlBody != null;
            mail.Body = mime.HtmlBody ?? mime.TextBody ?? string.Empty;
            foreach (Header header in mime.Headers)
            {
                switch (header.Id)
                {
                    case HeaderId.From: case HeaderId.To: case HeaderId.Cc: case HeaderId.Bcc: case HeaderId.Subject:
                    case HeaderId.ContentType: case HeaderId.ContentTransferEncoding: case HeaderId.MimeVersion:
                        break;
                    default:
                        mail.Headers[header.Field] = header.Value.Trim();
                        break;
                }
            }
            return mail;
        }
    }
}
