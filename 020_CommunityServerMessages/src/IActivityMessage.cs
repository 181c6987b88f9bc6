/*
 * Defines an activity message with id, body, author and time, and a provider that saves a user's
 * message or returns their current status.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Messages
{
	public interface IActivityMessage
	{
	    Guid Id { get; set; }
		string Body { get; set; }
		User Author { get; set; }
		DateTime DateCreated { get; set; }
	}

    public interface IMessageDataProvider
    {
        IActivityMessage Save(User user, string message);
        IActivityMessage CurrentStatus(User user);
    }
}
