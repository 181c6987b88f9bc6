/*
 * Converts a System.Web.Mail message into a Components.Message and sends it inside a transaction
 * to the MSMQ outbound queue named by configuration. The queue is created as a transactional queue
 * if it does not exist. If building the message, opening the queue or sending it fails, the email
 * is handed to the base class's QueueEmail instead.
 */
using System;
using System.Web.Mail;
using System.Messaging;
using CommunityServer.Components;
using CommunityServer.Mail.Common.Components;
using CSConfiguration = CommunityServer.Mail.Common.Components.CSMConfiguration;


namespace CommunityServer.Mail.Common.Providers
{
    public class CSMEmailQueueProvider : SqlEmailQueueProvider
    {
        public CSMEmailQueueProvider(string databaseOwner, string connectionString)
            : base(databaseOwner, connectionString) { }

        /// <summary>
        /// Both catch blocks fall back to the base queueing path, so a failure never leaves the
        /// email queued in neither place.
        /// </summary>
        public override void QueueEmail(System.Web.Mail.MailMessage message)
        {
            try
            {
                Components.Message MSMQMessage = new Components.Message();
                int fromStartIndex = message.From.IndexOf("<");
                int fromLastIndex = message.From.LastIndexOf(">");
                // With no brackets, the whole string serves as both name and address.
                if (fromStartIndex == -1 && fromLastIndex == -1)
                {
                    MSMQMessage.FromName = message.From;
                    MSMQMessage.FromAddress = message.From;
                }
                else
                {
                    MSMQMessage.FromName = message.From.Substring(0, fromStartIndex).Trim();
                    MSMQMessage.FromAddress = message.From.Substring(fromStartIndex + 1, fromLastIndex - fromStartIndex - 1);
                }
                MSMQMessage.ToAddress = message.To;
                MSMQMessage.Subject = message.Subject;
                MSMQMessage.Body = message.Body;
                // Any format other than Html maps to Text.
                switch (message.BodyFormat)
                {
                    case System.Web.Mail.MailFormat.Html:
                        MSMQMessage.BodyFormat = Components.MailFormat.Html;
                        break;
                    case System.Web.Mail.MailFormat.Text:
                    default:
                        MSMQMessage.BodyFormat = Components.MailFormat.Text;
                        break;
                }

                // Any unlisted priority maps to Normal.
                switch (message.Priority)
                {
                    case System.Web.Mail.MailPriority.Low:
                        MSMQMessage.Priority = Components.MailPriority.Low;
                        break;
                    case System.Web.Mail.MailPriority.Normal:
                    default:
                        MSMQMessage.Priority = Components.MailPriority.Normal;
                        break;
                    case System.Web.Mail.MailPriority.High:
                        MSMQMessage.Priority = Components.MailPriority.High;
                        break;
                }

                MessageQueue msmqMessageQueue;
                if (!MessageQueue.Exists(CSConfiguration.Instance().OutboundQueue))
                {
                    // The second argument creates the queue as transactional, which the
                    // transactional Send below needs.
                    msmqMessageQueue = MessageQueue.Create(CSConfiguration.Instance().OutboundQueue, true);
                }
                else
                {
                    msmqMessageQueue = new System.Messaging.MessageQueue(CSConfiguration.Instance().OutboundQueue);
                }

                MessageQueueTransaction msmqTransaction = new MessageQueueTransaction();
                try
                {
                    msmqTransaction.Begin();
                    msmqMessageQueue.Send(MSMQMessage, "Outbound Mail to: " + MSMQMessage.ToAddress, msmqTransaction);
                    msmqTransaction.Commit();
                }
                catch
                {
                    // Aborting first discards the uncommitted send before the base fallback runs.
                    msmqTransaction.Abort();
                    base.QueueEmail(message);
                }
            }
            catch
            {
                base.QueueEmail(message);
            }
        }
    }
}
