/*
 * Extends MailMessage so a message can be written to an XML string and rebuilt from it, with
 * attachment bytes replaced by MessageAttachmentHandle entries. The copy constructor takes over
 * addresses, text, encodings, priority, headers and the Attachment objects. It also keeps the
 * handles when the source is a MailMessageXml. ToXml writes root attributes, then one element per
 * address, header and handle, and finally the body. FromXml reads that layout back. Entries in
 * Attachments are not written, so only handles survive the round trip.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Xml;

namespace Valbeto.MailGateway.Common.Components
{
    /// <summary>
    /// A mail message that can be written to XML and read back (to be kept in a queue), with the
    /// handles of stored attachments that travel with it instead of their bytes.
    /// </summary>
    public class MailMessageXml : MailMessage
    {
        /// <summary>
        /// Filled by the copy constructor, by FromXml, or by callers through AttachmentHandles.
        /// ToXml writes each entry.
        /// </summary>
        private readonly List<MessageAttachmentHandle> attachmentHandles = new List<MessageAttachmentHandle>();

        public MailMessageXml() { }

        /// <summary>A copy of message: addresses, subject, body, encodings, priority, headers and attachments.</summary>
        public MailMessageXml(MailMessage message)
        {
            // From and Sender are copied only when set. Otherwise this message's own values stay.
            if (message.From != null)
                From = message.From;
            if (message.Sender != null)
                Sender = message.Sender;
            foreach (MailAddress a in message.To) To.Add(a);
            foreach (MailAddress a in message.CC) CC.Add(a);
            foreach (MailAddress a in message.Bcc) Bcc.Add(a);
            foreach (MailAddress a in message.ReplyToList) ReplyToList.Add(a);
            Subject = message.Subject;
            SubjectEncoding = message.SubjectEncoding;
            Body = message.Body;
            BodyEncoding = message.BodyEncoding;
            IsBodyHtml = message.IsBodyHtml;
            Priority = message.Priority;
            // Headers are copied by name. A name with several values is read as one comma-joined
            // string and stored that way.
            foreach (string name in message.Headers.AllKeys)
                Headers[name] = message.Headers[name];
            foreach (Attachment attachment in message.Attachments)
                Attachments.Add(attachment);
            MailMessageXml other = message as MailMessageXml;
            if (other != null)
                attachmentHandles.AddRange(other.AttachmentHandles);
        }

        public List<MessageAttachmentHandle> AttachmentHandles { get { return attachmentHandles; } }

        /// <summary>The message as XML (attachment bytes are not written, their handles are).</summary>
        public string ToXml()
        {
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (XmlTextWriter w = new XmlTextWriter(text))
            {
                w.WriteStartElement("mail");
                w.WriteAttributeString("subject", Subject ?? string.Empty);
                w.WriteAttributeString("isBodyHtml", IsBodyHtml ? "true" : "false");
                // Priority is written by its enum name, such as "High", which FromXml parses back
                // with Enum.Parse.
                w.WriteAttributeString("priority", Priority.ToString());
                if (BodyEncoding != null)
                    w.WriteAttributeString("bodyEncoding", BodyEncoding.WebName);
                if (SubjectEncoding != null)
                    w.WriteAttributeString("subjectEncoding", SubjectEncoding.WebName);
                WriteAddress(w, "from", From);
                WriteAddress(w, "sender", Sender);
                foreach (MailAddress a in To) WriteAddress(w, "to", a);
                foreach (MailAddress a in CC) WriteAddress(w, "cc", a);
                foreach (MailAddress a in Bcc) WriteAddress(w, "bcc", a);
                foreach (MailAddress a in ReplyToList) WriteAddress(w, "replyTo", a);
                foreach (string name in Headers.AllKeys)
                {
                    w.WriteStartElement("header");
                    w.WriteAttributeString("name", name);
                    w.WriteAttributeString("value", Headers[name]);
                    w.WriteEndElement();
                }
                foreach (MessageAttachmentHandle h in attachmentHandles)
                {
                    w.WriteStartElement("attachmentHandle");
                    w.WriteAttributeString("key", h.Key ?? string.Empty);
                    w.WriteAttributeString("name", h.Name ?? string.Empty);
                    // Length is written with the invariant culture, so FromXml's invariant
                    // long.Parse reads back the same digits.
                    w.WriteAttributeString("length", h.Length.ToString(CultureInfo.InvariantCulture));
                    if (h.ContentID != null) w.WriteAttributeString("contentId", h.ContentID);
                    if (h.ContentType != null) w.WriteAttributeString("contentType", h.ContentType);
                    w.WriteEndElement();
                }
                // The body is written as the last child and escaped by the writer, so markup in an
                // HTML body is kept as text.
                w.WriteElementString("body", Body ?? string.Empty);
                w.WriteEndElement();
            }
            return text.ToString();
        }

        private static void WriteAddress(XmlWriter w, string element, MailAddress address)
        {
            // A null From or Sender writes no element, and FromXml then leaves that property
            // unset.
            if (address == null)
                return;
            w.WriteStartElement(element);
            w.WriteAttributeString("address", address.Address);
            // An empty display name is left out, so the address is rebuilt with the one-argument
            // MailAddress constructor.
            if (!string.IsNullOrEmpty(address.DisplayName))
                w.WriteAttributeString("name", address.DisplayName);
            w.WriteEndElement();
        }

        /// <summary>Reads a message written by ToXml.</summary>
        public static MailMessageXml FromXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlElement root = doc.DocumentElement;
            MailMessageXml m = new MailMessageXml();
            // GetAttribute returns "" for a missing attribute, so a message without a subject
            // attribute gets an empty subject.
            m.Subject = root.GetAttribute("subject");
            // Only the exact text "true" turns on HTML. Anything else, including a missing
            // attribute, means plain text.
            m.IsBodyHtml = root.GetAttribute("isBodyHtml") == "true";
            if (root.HasAttribute("priority"))
                m.Priority = (MailPriority)Enum.Parse(typeof(MailPriority), root.GetAttribute("priority"));
            if (root.HasAttribute("bodyEncoding"))
                m.BodyEncoding = Encoding.GetEncoding(root.GetAttribute("bodyEncoding"));
            if (root.HasAttribute("subjectEncoding"))
                m.SubjectEncoding = Encoding.GetEncoding(root.GetAttribute("subjectEncoding"));
            // Children are matched by element name. Names the switch does not list are ignored.
            foreach (XmlElement e in root.ChildNodes)
            {
                switch (e.Name)
                {
                    case "from": m.From = Address(e); break;
                    case "sender": m.Sender = Address(e); break;
                    case "to": m.To.Add(Address(e)); break;
                    case "cc": m.CC.Add(Address(e)); break;
                    case "bcc": m.Bcc.Add(Address(e)); break;
                    case "replyTo": m.ReplyToList.Add(Address(e)); break;
                    // Assigning by name means a repeated header element replaces the earlier value
                    // instead of adding to it.
                    case "header": m.Headers[e.GetAttribute("name")] = e.GetAttribute("value"); break;
                    case "body": m.Body = e.InnerText; break;
                    case "attachmentHandle":
                        // Key and name come back as "" when ToXml wrote them from null. Length
                        // must parse as a long.
                        MessageAttachmentHandle h = new MessageAttachmentHandle(e.GetAttribute("key"), e.GetAttribute("name"), long.Parse(e.GetAttribute("length"), CultureInfo.InvariantCulture));
                        if (e.HasAttribute("contentId")) h.ContentID = e.GetAttribute("contentId");
                        if (e.HasAttribute("contentType")) h.ContentType = e.GetAttribute("contentType");
                        m.attachmentHandles.Add(h);
                        break;
                }
            }
            return m;
        }

        private static MailAddress Address(XmlElement e)
        {
            // Whether the name attribute exists decides which constructor is used. This matches
            // WriteAddress, which writes the name only when it is not empty.
            return e.HasAttribute("name") ? new MailAddress(e.GetAttribute("address"), e.GetAttribute("name")) : new MailAddress(e.GetAttribute("address"));
        }
    }
}
