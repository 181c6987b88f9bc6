/*
 * Checks the file-system mail queue and the XML settings loader. Each queue test uses a new temp
 * folder, so no test sees another's messages. QueueEmail stores a message with a number, and
 * DequeueEmail returns the messages that are due, keyed by Guid. QueueSendingFailure either holds
 * a message back or drops it once its tries run out, and DeleteQueuedEmail removes one message.
 * The last test writes mail accounts into settings XML and reads them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Xml;
using Valbeto.MailGateway.Common.Components;
using Valbeto.MailGateway.Common.Configuration;
using Valbeto.MailGateway.Common.MailRoom;
using Valbeto.MailGateway.Common.Queue;
using Xunit;

namespace Tests.Valbeto
{
    public class MailGatewayTests
    {
        private static string NewQueueRoot()
        {
            // A new Guid in the folder name keeps each queue apart from other tests and from
            // earlier runs.
            return Path.Combine(Path.GetTempPath(), "valbeto-queue-" + Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void QueuedMailComesBackWithAddressesHeadersAndAttachmentHandles()
        {
            FileSystemEmailQueueProvider queue = new FileSystemEmailQueueProvider(NewQueueRoot());
            MailMessageXml mail = new MailMessageXml();
            mail.From = new MailAddress("site@example.org", "The Site");
            mail.To.Add("ann@example.org");
            mail.Subject = "Hello & welcome";
            mail.Body = "<p>Hi</p>";
            mail.IsBodyHtml = true;
            mail.Headers["X-CommunityServer-PostID"] = "42";
            // Attachment handles travel with the queued message; the test checks that ContentID
            // survives storage.
            mail.AttachmentHandles.Add(new MessageAttachmentHandle("cfs-key", "photo.jpg", 1234) { ContentID = "img1" });

            queue.QueueEmail(mail, 3);
            Dictionary<Guid, MailMessage> due = queue.DequeueEmail(10, 3);

            Assert.Single(due);
            // The queue hands back the subclass, so the cast works and the custom header and
            // handles are kept.
            MailMessageXml back = (MailMessageXml)new List<MailMessage>(due.Values)[0];
            Assert.Equal("The Site", back.From.DisplayName);
            Assert.Equal("ann@example.org", back.To[0].Address);
            Assert.Equal("Hello & welcome", back.Subject);
            Assert.True(back.IsBodyHtml);
            Assert.Equal("42", back.Headers["X-CommunityServer-PostID"]);
            Assert.Equal("img1", back.AttachmentHandles[0].ContentID);
            Assert.Empty(queue.DequeueEmail(10, 4));
        }

        [Fact]
        public void FailedMailWaitsAndIsDroppedAfterItsLastTry()
        {
            FileSystemEmailQueueProvider queue = new FileSystemEmailQueueProvider(NewQueueRoot());
            MailMessage mail = new MailMessage("site@example.org", "bob@example.org", "s", "b");
            queue.QueueEmail(mail, 1);
            Guid id = new List<Guid>(queue.DequeueEmail(0, 1).Keys)[0];

            // A failure with a delay of 15 hides the message from the next dequeue.
            queue.QueueSendingFailure(new List<Guid> { id }, 15, 3);
            Assert.Empty(queue.DequeueEmail(0, 1));

            // A second queue tests the try limit with no delay. After the first failure the
            // message is due again; after the second, with 2 tries allowed, it is gone.
            FileSystemEmailQueueProvider retry = new FileSystemEmailQueueProvider(NewQueueRoot());
            retry.QueueEmail(mail, 1);
            Guid retryId = new List<Guid>(retry.DequeueEmail(0, 1).Keys)[0];
            retry.QueueSendingFailure(new List<Guid> { retryId }, 0, 2);
            Assert.Single(retry.DequeueEmail(0, 1));
            retry.QueueSendingFailure(new List<Guid> { retryId }, 0, 2);
            Assert.Empty(retry.DequeueEmail(0, 1));
        }

        [Fact]
        public void DeletedMailLeavesTheQueue()
        {
            FileSystemEmailQueueProvider queue = new FileSystemEmailQueueProvider(NewQueueRoot());
            queue.QueueEmail(new MailMessage("a@example.org", "b@example.org", "one", "1"), 1);
            queue.QueueEmail(new MailMessage("a@example.org", "b@example.org", "two", "2"), 1);
            // A first argument of 1 takes only one of the two queued messages.
            Dictionary<Guid, MailMessage> due = queue.DequeueEmail(1, 1);
            Assert.Single(due);

            foreach (Guid id in due.Keys)
                queue.DeleteQueuedEmail(id);

            // After the taken message is deleted, only the other one remains.
            Dictionary<Guid, MailMessage> rest = queue.DequeueEmail(0, 1);
            Assert.Single(rest);
        }

        [Fact]
        public void MailAccountsRoundTripThroughSettingsXml()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Accounts></Accounts>");
            XmlNode node = doc.SelectSingleNode("/*");
            List<MailAccount> accounts = new List<MailAccount> { new MailAccount { Hostname = "pop.example.org", Username = "lists", Password = "pw", IsEnabled = false } };

            // The node is passed by ref, so the reread uses whatever node SetNode left in it.
            XmlLoader.SetNode<MailAccount>(ref node, "//Accounts", "MailAccount", accounts);
            XmlDocument read = new XmlDocument();
            read.LoadXml(node.OuterXml);
            IList<MailAccount> back;

            // IsEnabled is written as false, so a reader that fell back to true would fail here.
            Assert.True(XmlLoader.GetCollectionValue<MailAccount>(read, "//MailAccount", new MailAccount(), out back));
            Assert.Equal("pop.example.org", back[0].Hostname);
            Assert.Equal("lists", back[0].Username);
            Assert.False(back[0].IsEnabled);
            // With no element matching the XPath, the call returns false.
            Assert.False(XmlLoader.GetCollectionValue<MailAccount>(read, "//Other", new MailAccount(), out back));
        }
    }
}
