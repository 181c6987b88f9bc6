using System.Collections;
using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// A user's private messages (the threads of the private forum, section 0).
	/// </summary>
	public class UserMessages
	{
		/// <summary>
		/// Drops the private message lists read earlier in this request (Threads.GetThreads keeps them
		/// in the request items; they are never in the shared cache), so a list shown after a change
		/// (e.g. deleting messages on a postback) is read afresh with its new count.
		/// </summary>
		public static void InvalidateMessageCount(int userID)
		{
			IDictionary items = CSContext.Current.Items;
			List<object> stale = new List<object>();
			foreach (object key in items.Keys)
			{
				string name = key as string;
				if (name != null && name.StartsWith("Forum-Threads::S:0-"))
					stale.Add(key);
			}
			foreach (object key in stale)
				items.Remove(key);
		}
	}
}
