/*
 * Event data carrying a thread ID and a ThreadStatus; both can be given through the constructor or
 * set later through the read-write properties.
 */
using System;

using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// EventArgs used for when a thread is answerable.
	/// </summary>
	public class ThreadStatusEventArgs : EventArgs
	{
		private int threadID;
		private ThreadStatus status;
		
		/// <summary>
		/// Leaves ThreadID at 0 and Status at the enum's default value.
		/// </summary>
		public ThreadStatusEventArgs()
		{
		}

		public ThreadStatusEventArgs(int threadID, ThreadStatus status)
		{
			this.threadID = threadID;
			this.status = status;
		}

		public int ThreadID
		{
			get { return threadID; }
			set { threadID = value; }
		}

		public ThreadStatus Status
		{
			get { return status; }
			set { status = value; }
		}
	}
}
