/*
 * Holds search hits as IndexPost objects in an ArrayList that only code in the same assembly can
 * fill, and enumerates them in the order they were added.
 */
using System;
using System.Collections.Generic;
namespace CommunityServer.Components
{
	/// <summary>
	/// Collection of search results.
	/// </summary>
    [Serializable]
	public class ResultsCollection : System.Collections.IEnumerable
	{
		private long duration;
		private int totalresults;
		System.Collections.ArrayList posts = new System.Collections.ArrayList();

		public ResultsCollection()
		{

		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return posts.GetEnumerator();
		}

		public int Count 
		{
			get
			{
				return posts.Count;
			}
		}

		internal void Add(IndexPost post)
		{
			posts.Add(post);
		}

		public long Duration
		{
			set
			{
				duration = value;
			}
			get
			{
				return duration;
			}
		}

		/// <summary>
		/// Set separately by the caller, whereas Count reports only the items added.
		/// </summary>
		public int TotalResults
		{
			set
			{
				totalresults = value;
			}
			get
			{
				return totalresults;
			}
		}
	}
}
