/*
 * Holds a conversation's participant users and tests membership by user ID, not by object
 * identity.
 */
using System;

using CommunityServer.Components;
using System.Collections.ObjectModel;

namespace CommunityServer.Messages
{
	[Serializable]
	public class ParticipantCollection : Collection<User>
	{
		public bool IsParticipant(User user)
		{
			// A null user is never a participant.
			if (this == null || user == null)
				return false;

			foreach (User member in this)
			{
				if (member.UserID == user.UserID)
					return true;
			}

			return false;
		}
	}
}
