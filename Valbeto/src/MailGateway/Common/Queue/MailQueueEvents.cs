using System.Net.Mail;

namespace Valbeto.MailGateway.Common.Queue
{
    /// <summary>Lets a handler change or replace a message before it is queued.</summary>
    public delegate void EnqueueMessageEventHandler(ref MailMessage message);

    /// <summary>Events of the outgoing mail queue.</summary>
    public static class MailQueueEvents
    {
        public static event EnqueueMessageEventHandler EnqueueMessage;

        /// <summary>Runs the EnqueueMessage handlers in turn on message.</summary>
        public static void ExecuteEnqueueMessage(ref MailMessage message)
        {
            EnqueueMessageEventHandler handlers = EnqueueMessage;
            if (handlers == null)
                return;
            foreach (EnqueueMessageEventHandler handler in handlers.GetInvocationList())
                handler(ref message);
        }
    }
}
