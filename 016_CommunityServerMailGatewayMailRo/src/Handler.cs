/*
 * Decides whether an incoming email is posted to a mailing list and hands accepted mail to its
 * EmailHandler. ProcessMessage applies checks in order: matching list, enabled list, auto-reply
 * header, list header, repeated Message-ID, then poster and permissions. It records a
 * ProcessingStatus and returns at the first failure. FindReplyPostID locates the post a reply
 * belongs to.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using CommunityServer.Components;

using Valbeto.MailGateway.Common.Components;

#region newline


#endregion

namespace CommunityServer.MailGateway.MailRoom
{
	public class Handler
	{
		public static void ProcessMessage(System.Net.Mail.MailMessage message, ref ProcessingResult result)
		{
			try
			{
				EmailHandler handler = EmailHandler.Process(message);
				if (handler == null)
				{
					Logger.Write(-1, "Discarded mail from " + message.From.Address + " - did not match a recipient mailing list.");
					result.ProcessingStatus = ProcessingStatus.Filtered;
					return;
				}

				if (!handler.List.IsMailingList)
				{
					Logger.Write(-1, "Discarded mail from " + message.From.Address + " - did not match a recipient mailing list.");
					result.ProcessingStatus = ProcessingStatus.Filtered;
					return;
				}

				// Puts the section and application key on the current context's query string, so
				// code run later in this request sees this list's section.
				CSContext.Current.QueryString["s"] = handler.List.SectionID.ToString();
				CSContext.Current.QueryString["a"] = handler.List.ApplicationKey;

				if (!string.IsNullOrEmpty(message.Headers["X-AutoReply"]))
				{
					// 'yes' and 'on' let the message through; any other non-empty value marks it
					// AutoReply.
					switch (message.Headers["X-AutoReply"].ToLower())
					{
						case "yes":
						case "on":
							break;
						default:
							Logger.Write(-1, "Discarded mail from " + message.From.Address + " - sender or message explicitly asked for auto-reply replies.");
							result.ProcessingStatus = ProcessingStatus.AutoReply;
							return;
					}
				}

				// Any List-Unsubscribe header ends processing with status Duplicate.
				if (!string.IsNullOrEmpty(message.Headers["List-Unsubscribe"]))
				{
					Logger.Write(-1, "Discarded mail from " + message.From.Address + " - message identified as a mailing list message.");
					result.ProcessingStatus = ProcessingStatus.Duplicate;
					return;
				}

				// Message-IDs are checked against those already stored for this site's settings
				// ID.
				if (!string.IsNullOrEmpty(message.Headers["Message-ID"]) && SqlData.CheckMessageID(message.Headers["Message-ID"], CSContext.Current.SiteSettings.SettingsID))
				{
					Logger.Write(-1, "Discarded mail from " + message.From.Address + " - message with Message-ID header " + message.Headers["Message-ID"] + " appears to have been received already.");
					result.ProcessingStatus = ProcessingStatus.Duplicate;
					return;
				}

				#region CSUser
				// Check to see if "From" maps to a user.
				// If not, use anonymous.
				User poster = Users.FindUserByEmail(message.From.Address);

				// Senders with no matching account post as the anonymous user.
				if (poster == null)
					poster = Users.GetAnonymousUser();

				CSContext.Current.User = poster;

				// In passive mode the anonymous and permission checks are skipped.
				if (!handler.List.PassiveMode)
				{
					if (poster.IsAnonymous)
					{
						// Anonymous mail needs both the site setting and the list's own flag.
						if (!CSContext.Current.SiteSettings.EnableAnonymousUserPosting || !handler.List.EnableAnonymousPosting)
						{
							Logger.Write(-1, "Discarded mail from " + message.From.Address + " - Anonymous users are not allowed to post to this forum address or site.");
							result.ProcessingStatus = ProcessingStatus.PermissionsError;
							return;
						}
					}

					if (!Permissions.ValidatePermissions(handler.List, Permissions.CREATE_POSTS, poster))
					{
						// The sender is also told by email that permission was denied.
						EmailResponses.PermissionDenied(message.From.Address, handler.List);
						Logger.Write(-1, "Discarded mail from " + poster.Username + " - User does not have permissions to post to forum " + handler.List.SectionID + ".");
						result.ProcessingStatus = ProcessingStatus.PermissionsError;
						return;
					}
				} 
				#endregion
			
				handler.Process();
            }
            catch (Exception e)
			{
				// Any exception marks the result unprocessed with status Error and keeps the
				// exception for the caller.
				result.Processed = false;
				result.ProcessingStatus = ProcessingStatus.Error;
				result.Exception = e;

				Logger.WriteError("Error processing message.", e);
			}
		}

		public static int FindReplyPostID(System.Net.Mail.MailMessage message, MailingList list)
		{
			int replyID = -1;
			string subject = null;

			// Each lookup returns -1 when it finds nothing, so they are tried in order until one
			// succeeds.
			replyID = Threading.FindByReferenceHeader(message);
			if (replyID == -1)
			{
				replyID = Threading.FindByInReplyToHeader(message);
				if (replyID == -1)
				{
					replyID = Threading.FindByMessageBody(message);
					if (replyID == -1)
					{
						subject = Threading.FindBySubject(message, list);
					}
				}
			}

			if (replyID != -1)
				return replyID;

			// Reached only when all three lookups returned -1, so replyID here is always -1 and
			// the match rests on the subject from FindBySubject.
			return SqlData.FindPostParent(list.SectionID, replyID, subject, list.SettingsID);
		}
	}
}
