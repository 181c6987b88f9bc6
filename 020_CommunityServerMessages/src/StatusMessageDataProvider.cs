/*
 * Stores and reads a user's status as activity messages. Save logs a new Status-type activity
 * message stamped with the current time. CurrentStatus requests page 0 of size 1 of the user's
 * Status messages and wraps the first result as a StatusMessage tied to this provider.
 */
using System;
using System.Web;
using CommunityServer.Components;

namespace CommunityServer.Messages
{
    internal sealed class StatusMessageDataProvider : IMessageDataProvider
    {
        public IActivityMessage Save(User user, string message)
        {
            var msg = new ActivityMessage(ActivityMessageType.Status) { Author = user, DateCreated = DateTime.Now, Body = message, Subject = string.Empty };
            // The as cast yields null if the logged result is not an IActivityMessage.
            return msg.LogActivity() as IActivityMessage;
        }

        public IActivityMessage CurrentStatus(User user)
        {
            var query = new ActivityMessageQuery
                            {
                                PageIndex = 0,
                                PageSize = 1,
                                UserId = user.UserID,
                                IncludedActivityMessageTypes = new System.Collections.ObjectModel.Collection<string>(){"Status"},
                                QueryType = ActivityMessageQueryType.User,                 
                            };

            MessageCollection messages = Messaging.GetActivityMessages(query);
            // A user who has no Status messages gets null.
            if (messages.Count == 0)
                return null;

            MessageBase message = messages[0];
            
            // Only the author, id, creation date and body are carried over; the subject is not.
            return new StatusMessage(this) { Author = message.Author, Id = message.Id,  DateCreated = message.DateCreated, Body = message.Body};
        }
    }
}
