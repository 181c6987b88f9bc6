/*
 * Carries three site-wide counts, new users, new threads and new posts, each starting at 0 and set
 * directly by the caller with no checks.
 */
namespace CommunityServer.Reporting
{
	public class OverviewActivityResultSet
	{
		public OverviewActivityResultSet()
		{
		}
		
		#region OverviewActivityResultSet Properties
		private int newUsers = 0;
		public int NewUsers
		{
			get{return newUsers;}
			set{newUsers=value;}
		}
		
		private int newThreads = 0;
		public int NewThreads
		{
			get{return newThreads;}
			set{newThreads=value;}
		}
		
		private int newPosts = 0;
		public int NewPosts
		{
			get{return newPosts;}
			set{newPosts=value;}
		}
		#endregion
	}
}
