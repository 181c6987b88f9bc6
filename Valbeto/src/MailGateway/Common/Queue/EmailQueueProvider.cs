using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Mail;

namespace Valbeto.MailGateway.Common.Queue
{
    /// <summary>
    /// The site's outgoing mail queue. The provider is the type named by the appSetting
    /// "Valbeto.MailGateway.EmailQueueProvider" (assembly-qualified, public parameterless
    /// constructor), else FileSystemEmailQueueProvider.
    /// </summary>
    public abstract class EmailQueueProvider
    {
        public const string ProviderAppSetting = "Valbeto.MailGateway.EmailQueueProvider";
        private static readonly object locker = new object();
        private static EmailQueueProvider instance;

        public static EmailQueueProvider Instance()
        {
            lock (locker)
            {
                if (instance == null)
                {
                    string typeName = ConfigurationManager.AppSettings[ProviderAppSetting];
                    instance = string.IsNullOrEmpty(typeName)
                        ? new FileSystemEmailQueueProvider()
                        : (EmailQueueProvider)Activator.CreateInstance(Type.GetType(typeName, true));
                }
                return instance;
            }
        }

        /// <summary>Adds message to the queue of the site settingsID.</summary>
        public abstract void QueueEmail(MailMessage message, int settingsID);

        /// <summary>
        /// Up to count (0 or less: all) queued messages of the site that are due, by queue id,
        /// oldest first. They stay queued until deleted or marked failed.
        /// </summary>
        public abstract Dictionary<Guid, MailMessage> DequeueEmail(int count, int settingsID);

        public abstract void DeleteQueuedEmail(Guid emailId);

        /// <summary>
        /// Marks messages whose sending failed: each is tried again failureInterval minutes later,
        /// and dropped once it has failed numberOfTries times.
        /// </summary>
        public abstract void QueueSendingFailure(List<Guid> emailIds, int failureInterval, int numberOfTries);
    }
}
