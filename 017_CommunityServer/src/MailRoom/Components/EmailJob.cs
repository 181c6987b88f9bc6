/*
 * A scheduled task reads retry settings from its XML config node, then hands SendQueuedEmailJob to
 * SiteSettingsManager.IterateSiteSettings, which calls it with a settings id. For that site it
 * dequeues queued mail up to the site's throttle, adds post and stored-file attachments, sends
 * each message, and deletes the sent ones from the queue. Failed ids go back to the queue provider
 * with the retry interval and try limit. A summary event log entry is written when anything was
 * processed. The two fields are instance state set in Execute before the per-site calls read them.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Xml;
using Valbeto.Tasks;

using CommunityServer.Configuration;
using CommunityServer.Components;
using Valbeto.MailGateway.Common.MailRoom;
using Valbeto.MailGateway.Common.Queue;
using Valbeto.MailGateway.Common.Components;

namespace CommunityServer.MailRoom.Components
{
    public class EmailJob: ITask
	{
		/// <summary>
		/// Passed with failed message ids to QueueSendingFailure; stays 15 unless the node's
		/// failureInterval attribute parses as an integer.
		/// </summary>
		int _failureInterval = 15;
		int _numberOfTries = 10;

		public void Execute(XmlNode node)
		{
			XmlAttribute failureIntervalAttribute = node.Attributes["failureInterval"];
			XmlAttribute numberOfTriesAttribute = node.Attributes["numberOfTries"];

			// A missing attribute keeps the current value, while one that fails to parse resets to
			// the default, so "abc" gives 15.
			if (failureIntervalAttribute != null)
			{
				try
				{
                    _failureInterval = int.Parse(failureIntervalAttribute.Value);
				}
				catch { _failureInterval = 15; }
			}

			if (numberOfTriesAttribute != null)
			{
				try
				{
                    _numberOfTries = int.Parse(numberOfTriesAttribute.Value);
				}
				catch { _numberOfTries = 10; }
			}

            SiteSettingsManager.IterateSiteSettings(SendQueuedEmailJob);
		}

		public void SendQueuedEmailJob(int settingsID)
	    {
	        CSContext context = CSContext.Create(settingsID);
	        CSConfiguration config = CSConfiguration.GetConfig();
	        
			// Return if site settings is null or EnableEmail is false
			if (config.IsEmailDisabled || context.SiteSettings == null || !context.SiteSettings.EnableEmail)
				return;
	    
			// The throttle is passed to the provider here and also enforced by the loop's own
			// count below.
			Dictionary<Guid, MailMessage> emails = EmailQueueProvider.Instance().DequeueEmail(context.SiteSettings.EmailThrottle, context.SiteSettings.SettingsID);
			Dictionary<Guid, MailMessage>.KeyCollection keys = emails.Keys;

			List<Guid> emailsWithErrors = new List<Guid>();
			List<Guid> emailsSent = new List<Guid>();

			int numberOfEmails = 0;

			foreach (Guid emailId in keys)
			{
				MailMessage message = emails[emailId];
				// The loop relies on each dequeued message being a MailMessageXml, because its
				// headers and AttachmentHandles are read below.
				MailMessageXml mMessage = message as MailMessageXml;


				int postId;
				// When the post id header parses, that post's attachment is added; a lookup
				// failure is logged and the message is still sent without it.
				if (!string.IsNullOrEmpty(mMessage.Headers["X-CommunityServer-PostID"]) && Int32.TryParse(mMessage.Headers["X-CommunityServer-PostID"], out postId))
				{
                    try
                    {
                        PostAttachment attachment = PostAttachments.GetPostAttachtment(postId);
                        if (attachment != null)
                            mMessage.Attachments.Add(new Attachment(attachment.OpenReadStream(), attachment.FriendlyFileName, attachment.ContentType));
                    }
                    catch (Exception e)
                    {
                        new CSException(CSExceptionType.Unknown, "Error when retrieving attachment for post", e).Log(settingsID);
                    }
				}

				// Each handle's file is fetched from the storage provider chosen by handle.Key;
				// setting ContentId lets an HTML body refer to it inline through a cid reference.
				foreach (MessageAttachmentHandle handle in mMessage.AttachmentHandles)
				{
				    try
				    {
				        ICentralizedFile file = CentralizedFileStorageProvider.Instance(handle.Key).GetFile(handle.ContentID, handle.Name);
				        if (file != null)
				        {
				            Attachment a = new Attachment(file.OpenReadStream(), handle.Name);
				            a.ContentId = handle.ContentID;
				            mMessage.Attachments.Add(a);
				        }
				    }
				    catch(Exception e)
				    {
				        new CSException(CSExceptionType.Unknown, "Error when retrieving CFS attachment for post", e).Log(settingsID);
				    }
				}


				// Only successful sends are removed from the queue; failed ids stay queued and are
				// collected for the retry call below.
				if (SendEmails.SendMessage(mMessage))
				{
					EmailQueueProvider.Instance().DeleteQueuedEmail(emailId);
					emailsSent.Add(emailId);
				}
				else
				{
					emailsWithErrors.Add(emailId);
				}

				numberOfEmails++;
				// Disposing the message also disposes its attachments, releasing the read streams
				// opened above.
				message.Dispose();

                // A throttle of zero or less means no limit here; with a throttle of 50 the loop
                // stops after 50 messages, counting failures as well as sends.
                if (context.SiteSettings.EmailThrottle > 0 && numberOfEmails >= context.SiteSettings.EmailThrottle)
					break;
			}

			if (emailsWithErrors.Count > 0)
			{
				EmailQueueProvider.Instance().QueueSendingFailure(emailsWithErrors, _failureInterval, _numberOfTries);
			}

			if (numberOfEmails > 0 || emailsWithErrors.Count > 0)
			{
				// Event log lets someone know that the job has been completed
				EventLogEntry entry = new EventLogEntry();
				entry.Message = string.Format("Email Queue:\nMessages Sent: {0}\nMessages Failed: {1}", emailsSent.Count, emailsWithErrors.Count);
				entry.Category = "Job Status";
				entry.EventID = 601;
				entry.SettingsID = context.SiteSettings.SettingsID;
				EventLogs.Write(entry);
			}

			// Releases the context created for this settings id at the start of the method.
			CSContext.Unload();
	    }
	}



}
