using System;

using Lucene.Net.Index;
using Lucene.Net.Search;

using CommunityServer.Blogs.Components;

using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.Discussions.Components;
using CommunityServer.EnterpriseSearch.Components;


namespace CommunityServer.Enterprise.Search
{
/// <summary>
	/// This is the only index method for the search assistance
	/// currently the indexServer will run index functions from within the process which 
	/// will create a bottelneck over querys.  This class is organized as such so that it 
	/// can be broken up to work as a remote server
	/// </summary>
	public class IndexServer : MarshalByRefObject
	{
		/// <summary>
		/// Every call makes a new IndexManager for the given site; this class keeps no state
		/// between calls.
		/// </summary>
		public ESSearchResultSet Search(ESearch es)
		{
			IndexManager mgr = new IndexManager(es.Query.SettingsID);
			return mgr.Seach(es); 
		}

		public ESSearchResultSet PostsLikeThis(ESearch es, int ESId)
		{
			IndexManager mgr = new IndexManager(es.Query.SettingsID);
			return mgr.PostLikeThis(ESId,es);
		}

		public int TotalDocuments(int settingsid)
		{
			IndexManager mgr = new IndexManager(settingsid);
			return mgr.TotalDocuments();
		}

		/// <summary>
		/// One-way calls give the caller no result and no exception when the server is remote.
		/// </summary>
		[System.Runtime.Remoting.Messaging.OneWay]	
		public void Insert(IndexTask task, bool optimize)
		{
			IndexManager mgr = new IndexManager(task.SettingsID);
			mgr.Insert(task,optimize);
		}

		[System.Runtime.Remoting.Messaging.OneWay]
		public void Optimize(int settingsid)
		{
			IndexManager mgr = new IndexManager(settingsid);
			mgr.Optimize();
		}

		[System.Runtime.Remoting.Messaging.OneWay]
		public void DeleteSection(int sectionid, int settingsid)
		{
			IndexManager mgr = new IndexManager(settingsid);
			mgr.DeleteSection(sectionid);
		}

		[System.Runtime.Remoting.Messaging.OneWay]
		public void DeleteRole(string role, int settingsid)
		{
			IndexManager mgr = new IndexManager(settingsid);
			mgr.DeleteRole(role);
		}

		[System.Runtime.Remoting.Messaging.OneWay]
		public void DeleteThread(int threadID,int settingsid)
		{
			// Thread and parent IDs of zero or less are ignored, so nothing is deleted for them.
			if (threadID > 0)
			{
				IndexManager mgr = new IndexManager(settingsid);
				mgr.DeleteThread(threadID);
			}
		}

		[System.Runtime.Remoting.Messaging.OneWay]
		public void DeleteChildPosts(int parentID, int settingsid)
		{
			if (parentID > 0)
			{
				IndexManager mgr = new IndexManager(settingsid);
				mgr.DeleteChildPosts(parentID);
			}
		}
	}
}
