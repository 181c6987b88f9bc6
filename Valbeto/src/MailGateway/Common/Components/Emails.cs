using System.Net.Mail;
using Valbeto.MailGateway.Common.Queue;

namespace Valbeto.MailGateway.Common.Components
{
    /// <summary>Hands messages to the site's outgoing mail queue.</summary>
    public static class Emails
    {
        /// <summary>Queues message for the site settingsID (after the enqueue handlers had their say).</summary>
        public static void QueueMessage(MailMessage message, int settingsID)
        {
            MailQueueEvents.ExecuteEnqueueMessage(ref message);
            EmailQueueProvider.Instance().QueueEmail(message, settingsID);
        }
    }
}
