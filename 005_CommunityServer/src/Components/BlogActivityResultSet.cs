/*
 * Keeps a list of records beside four blog totals. Callers set the totals by hand and they are
 * never computed from the list, so they can differ from Records.Count.
 */
namespace CommunityServer.Components
{
	using System.Collections;

	/// <summary>
	/// Summary description for BlogActivityResultSet.
	/// </summary>
	public class BlogActivityResultSet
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
		/// Read-only: callers add to this same ArrayList instance instead of replacing it.
		/// </summary>
		public ArrayList Records
		{
			get{return records;}
		}

		public bool HasResults
		{
			get
			{
				// True once the list holds at least one record, whatever the totals say.
				if(records.Count>0)
					return true;
				return false;
			}
		}
	}
}
