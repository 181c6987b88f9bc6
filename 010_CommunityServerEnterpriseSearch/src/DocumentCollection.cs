/*
 * Keeps Lucene documents in an untyped list in the order they were added, so callers can add,
 * count, clear and enumerate them.
 */
using System;
using System.Collections;
using Lucene.Net.Documents;

namespace CommunityServer.Enterprise.Search
{
	/// <summary>
	/// Summary description for DocumentCollection.
	/// </summary>
	[Serializable]
	public class DocumentCollection : IEnumerable
	{
		private ArrayList list = new ArrayList();
		
		public void Clear()
		{
			list.Clear();
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		/// <summary>
		/// Duplicates and null are stored as given, without checks.
		/// </summary>
		public void Add(Document doc)
		{
			list.Add(doc);
		}
		public int Count{get{ return list.Count;}}
	}
}
