/*
 * Holds page view rows in Records and a caller-set TotalRecords; the list is created once and
 * filled in place, and HasResults is true only when it holds a row.
 */
using System;
using System.Collections;


namespace CommunityServer.Reporting
{
	public class PageViewResultSet
	{
		public PageViewResultSet()
		{
		}
		
		#region PageViewResultSet Properties
		private int totalRecords = 0;
		public int TotalRecords
		{
			get{return totalRecords;}
			set{totalRecords=value;}
		}
		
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
