/*
 * Groups summary records with blog-count totals. The totals are separate setters that nothing here
 * derives from the records, so a caller must keep them consistent.
 */
namespace CommunityServer.Components
{
	using System.Collections;

	/// <summary>
	/// Summary description for BlogActivitySummaryResultSet.
	/// </summary>
	public class BlogActivitySummaryResultSet
	{
		private ArrayList records = new ArrayList();
		private int totalRecords = 0;
		private int totalBlogs = 0;
		private int totalEnabledBlogs = 0;
		private int totalDisabledBlogs = 0;
		
		
		public int TotalRecords
		{
			get{return totalRecords;}
			set{totalRecords = value;}
		}

		public int TotalBlogs
		{
			get{return totalBlogs;}
			set{totalBlogs = value;}
		}

		public int TotalEnabledBlogs
		{
			get{return totalEnabledBlogs;}
			set{totalEnabledBlogs = value;}
		}


		public int TotalDisabledBlogs
		{
			get{return totalDisabledBlogs;}
			set{totalDisabledBlogs = value;}
		}

		/// <summary>
		/// No setter exists, so records are added through the returned list itself.
		/// </summary>
		public ArrayList Records
		{
			get{return records;}
		}

		public bool HasResults
		{
			get
			{
				// Depends only on the list's count, not on TotalRecords.
				if(records.Count>0)
					return true;
				return false;
			}
		}
	}
}
