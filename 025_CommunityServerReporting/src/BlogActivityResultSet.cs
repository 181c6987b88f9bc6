/*
 * Collects blog activity rows in Records along with header totals for records and for enabled or
 * disabled blogs. The caller sets these totals, and they are not computed from the list.
 */
using System;
using System.Collections;

namespace CommunityServer.Reporting
{
	public class BlogActivityResultSet
	{
		public BlogActivityResultSet()
		{
		}
		
		#region BlogActivityResultSet Properties
		private int totalRecords = 0;
		public int TotalRecords
		{
			get{return totalRecords;}
			set{totalRecords=value;}
		}
		
		private int totalBlogs = 0;
		public int TotalBlogs
		{
			get{return totalBlogs;}
			set{totalBlogs=value;}
		}
		
		private int totalEnabledBlogs = 0;
		public int TotalEnabledBlogs
		{
			get{return totalEnabledBlogs;}
			set{totalEnabledBlogs=value;}
		}
		
		private int totalDisabledBlogs = 0;
		public int TotalDisabledBlogs
		{
			get{return totalDisabledBlogs;}
			set{totalDisabledBlogs=value;}
		}

		/// <summary>
		/// The list is created once and has no setter, so callers fill this same list in place.
		/// </summary>
		private ArrayList records = new ArrayList();
		public ArrayList Records
		{
			get{return records;}
		}
		
		public Boolean HasResults
		{
			get
			{
				if (records.Count > 0)
					return true;
				return false;
			}
		}
		#endregion
	}
}
