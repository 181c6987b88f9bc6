using System;
using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// A page of search hits with the count over all pages and how long the search took (seconds).
	/// </summary>
	[Serializable]
	public class SearchResultSet
	{
		private List<IndexPost> posts = new List<IndexPost>();

		public List<IndexPost> Posts
		{
			get { return posts; }
			set { posts = value ?? new List<IndexPost>(); }
		}

		public int TotalRecords { get; set; }

		public double SearchDuration { get; set; }

		public bool HasResults
		{
			get { return posts.Count > 0; }
		}
	}
}
