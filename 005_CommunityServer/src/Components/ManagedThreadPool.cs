using System.Threading;

namespace CommunityServer.Components
{
	/// <summary>
	/// Runs background work (pings, e-mail tracking, cross posting) off the request thread.
	/// </summary>
	public sealed class ManagedThreadPool
	{
		private ManagedThreadPool()
		{
		}

		public static void QueueUserWorkItem(WaitCallback callback)
		{
			QueueUserWorkItem(callback, null);
		}

		public static void QueueUserWorkItem(WaitCallback callback, object state)
		{
			ThreadPool.QueueUserWorkItem(callback, state);
		}
	}
}
