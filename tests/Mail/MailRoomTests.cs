/*
 * Runs the mail gateway's Collect against a local POP3 peer and records what the mail room hands
 * to its events. A static constructor loads the room's two modules once into the shared
 * MailRoomApplication singleton. Each test instance then sets the site settings, with the gateway
 * enabled, a security code and one account pointing at its own Pop3Peer, and subscribes three
 * handlers. It also queues two raw mails. Collect is called only after the settings and handlers
 * are in place, and Dispose undoes the subscriptions because the room outlives every test
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Text;
using System.Xml;
using CommunityServer.Components;
using Tests.Core;
using Valbeto.MailGateway;
using Valbeto.MailGateway.Common.Components;
using Valbeto.MailGateway.Common.MailRoom;
using Xunit;

namespace Tests.Mail
{
    // The mail gateway (stubs/MailGateway) collecting a site's mailbox from a POP3 peer into the site's mail room,
    // with the mail room's own token and configuration modules (016) as web/CommunityServer registers them. The
    // list addresses, attachment store and posting need the site's database: test handlers take their place.
    [Collection("CoreInfrastructure")]
    public class MailRoomTests : IDisposable
    {
        /// <summary>
        /// Static, so every test instance shares one room; handlers added in the constructor must
        /// be removed in Dispose, or later runs would also call the handlers of earlier instances
        /// and fill their lists.
        /// </summary>
        private static readonly MailRoomApplication room = MailRoomApplication.Instance();
        private readonly CoreSite site = new CoreSite();
        /// <summary>
        /// The credentials must match the account added in the constructor; otherwise the peer
        /// answers PASS with -ERR and no message can be read.
        /// </summary>
        private readonly Pop3Peer box = new Pop3Peer("lists", "secret");
        /// <summary>
        /// Filled by Post with each message the room passes to ProcessMessageEvent; the first test
        /// expects exactly one.
        /// </summary>
        private readonly List<MailMessage> posted = new List<MailMessage>();
        private readonly List<MessageAttachment> stored = new List<MessageAttachment>();

        /// <summary>
        /// Runs once, before the first instance, so the modules are loaded into the singleton a
        /// single time for the whole class.
        /// </summary>
        static MailRoomTests()
        {
            XmlDocument config = new XmlDocument();
            config.LoadXml("<modules>" +
                "<add type=\"CommunityServer.MailGateway.MailRoom.Components.SecurityTokenValidate, CommunityServer.MailGateway.MailRoom\" />" +
                "<add type=\"CommunityServer.MailGateway.MailRoom.Components.ConfigurationRequest, CommunityServer.MailGateway.MailRoom\" /></modules>");
            room.LoadModules(config.DocumentElement);
        }

        public MailRoomTests()
        {
            SiteSettings settings = new SiteSettings();
            settings.SiteUrl = "http://127.0.0.1/";
            settings.EnableMailGateway = true;
            settings.MailGatewaySecurityCode = "s3cret";
            // Port comes from this instance's peer, which listens on a system-assigned port, so
            // the gateway connects to the mailbox this test filled.
            settings.Accounts.Add(new MailAccount { Hostname = "127.0.0.1", Port = box.Port, Username = "lists", Password = "secret" });
            CSContext.Current.SiteSettings = settings;
            room.HandleAddressListEvent += Addresses;
            room.HandleAttachmentEvent += Store;
            room.ProcessMessageEvent += Post;
            // First mail goes to the list address and carries a text part whose second line starts
            // with a dot, which the peer dot-stuffs on RETR. It also has an In-Reply-To header and
            // a base64 attachment named notes.txt.
            box.Messages.Add("From: Ann <ann@example.org>\r\nTo: dev@lists.example.org\r\nSubject: [dev] Build\r\n" +
                "In-Reply-To: <CSForumsPostID42@example.org>\r\nMIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"b\"\r\n\r\n" +
                "--b\r\nContent-Type: text/plain\r\n\r\nIt builds.\r\n.dotted line\r\n--b\r\nContent-Type: text/plain; name=\"notes.txt\"\r\n" +
                "Content-Disposition: attachment; filename=\"notes.txt\"\r\nContent-Transfer-Encoding: base64\r\n\r\n" +
                Convert.ToBase64String(Encoding.ASCII.GetBytes("hello file")) + "\r\n--b--\r\n");
            // Second mail goes to an address that Addresses never returns; the first test still
            // expects it gone from the box but not posted.
            box.Messages.Add("From: bob@example.org\r\nTo: nobody@lists.example.org\r\nSubject: spam\r\n\r\nbuy\r\n");
        }

        /// <summary>
        /// Adds the single list address; only mail addressed to it is expected to reach Post.
        /// </summary>
        private void Addresses(ref MailAddressCollection addresses, ref ProcessingResult result, MGEventArgs e)
        {
            addresses.Add("dev@lists.example.org");
        }

        /// <summary>
        /// Records the decoded attachment and returns a handle with a fresh GUID id, the file name
        /// and the content length; the test reads the handle's Name back from the posted message.
        /// </summary>
        private void Store(ref MessageAttachment attachment, ref MessageAttachmentHandle handle, MGEventArgs e)
        {
            stored.Add(attachment);
            handle = new MessageAttachmentHandle(Guid.NewGuid().ToString(), attachment.FileName, attachment.FileContents.Length);
        }

        private void Post(ref MailMessage message, ref ProcessingResult result, MGEventArgs e)
        {
            posted.Add(message);
        }

        [Fact]
        public void MailForAListIsHandedToTheMailRoomAndLeavesTheMailbox()
        {
            // The token equals MailGatewaySecurityCode set in the constructor, so the security
            // module lets the collection through.
            ProcessingResult result = new MailGatewayService().Collect(room, new SecurityToken("s3cret"));

            Assert.True(result.Processed);
            MailMessageXml mail = Assert.IsType<MailMessageXml>(Assert.Single(posted));
            Assert.Equal("ann@example.org", mail.From.Address);
            Assert.Equal("[dev] Build", mail.Subject);
            // Trim and dropping CR remove line-ending differences; the dot-stuffed line must come
            // back with a single leading dot.
            Assert.Equal("It builds.\n.dotted line", mail.Body.Trim().Replace("\r", ""));
            Assert.Equal("<CSForumsPostID42@example.org>", mail.Headers["In-Reply-To"]);
            Assert.Equal("notes.txt", Assert.Single(mail.AttachmentHandles).Name);
            Assert.Equal("hello file", Encoding.ASCII.GetString(Assert.Single(stored).FileContents));
            // Both mails, including the one that was not posted, were deleted and removed when the
            // session ended with QUIT.
            Assert.Empty(box.Messages);
        }

        [Fact]
        public void AGatewayWithAWrongCodeCollectsNothing()
        {
            // The token differs from the configured code: nothing is processed or posted, and both
            // mails stay in the peer's list.
            ProcessingResult result = new MailGatewayService().Collect(room, new SecurityToken("guess"));

            Assert.False(result.Processed);
            Assert.Empty(posted);
            Assert.Equal(2, box.Messages.Count);
        }

        /// <summary>
        /// Unsubscribes from the shared room, stops the peer's listener and disposes the site.
        /// </summary>
        public void Dispose()
        {
            room.HandleAddressListEvent -= Addresses;
            room.HandleAttachmentEvent -= Store;
            room.ProcessMessageEvent -= Post;
            box.Dispose();
            site.Dispose();
        }
    }
}
