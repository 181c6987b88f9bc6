/*
 * Holds one row of blog activity figures for a single post: its ids, subject, day and total view
 * counts, comment and trackback counts, and the date the figures cover. Each property is a plain
 * get/set over its field, with no checks.
 */
using System;

namespace CommunityServer.Reporting
{
	public class BlogActivityResult
	{
		#region Constructors
		public BlogActivityResult()
		{
		}
		#endregion
		
		#region private variables
		/// <summary>
		/// Every numeric field starts negative and the date starts at DateTime.MinValue, so a
		/// property that was never set can be told apart from a real zero count or date.
		/// </summary>
		private int postId = -11;
		private int dayViews = -1;
		private int threadId = -1;
		private int sectionId = -1;
		private int totalViews = -1;
		private int comments = -1;
		private int trackbacks = -1;
		private string postSubject = "";
		private DateTime coverageDate = DateTime.MinValue;
		#endregion
		
		#region Public Properties
		public int TotalViews
		{
			get{return totalViews;}
			set{totalViews=value;}
		}
		
		public string PostSubject
		{
			get{return postSubject;}
			set{postSubject=value;}
		}
		
		public int DayViews
		{
			get{return dayViews;}
			set{dayViews=value;}
		}
		
		public int Comments
		{
			get{return comments;}
			set{comments=value;}
		}
		
		public int Trackbacks
		{
			get{return trackbacks;}
			set{trackbacks=value;}
		}
		
		public DateTime CoverageDate
		{
			get{return coverageDate;}
			set{coverageDate=value;}
		}

		public int PostId
		{
			get{return postId;}
			set{postId=value;}
		}

		public int SectionId
		{
			get{return sectionId;}
			set{sectionId=value;}
		}
		
		public int ThreadId
		{
			get{return threadId;}
			set{threadId=value;}
		}
		#endregion
	}
}
