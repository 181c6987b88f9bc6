/*
 * Holds one post's activity figures as plain get/set properties that have no checks or logic, so
 * whatever a caller assigns is returned unchanged.
 */
namespace CommunityServer.Components
{
	using System;

	public class BlogActivityResult
	{
		/// <summary>
		/// PostID starts at -11, while the other IDs and counters start at -1, so every numeric
		/// field stays negative until its setter runs.
		/// </summary>
		private int postID = -11;
		private int dayViews = -1;
		private int threadID = -1;
		private int sectionID = -1;
		private int totalViews = -1;
		private int comments = -1;
		private int trackbacks = -1;
		private string postSubject = "";
		/// <summary>
		/// CoverageDate starts at DateTime.MinValue, and PostSubject starts as an empty string
		/// rather than null, until a value is assigned.
		/// </summary>
		private DateTime coverageDate = DateTime.MinValue;
		
		public int TotalViews
		{
			get
			{
				return totalViews;
			}
			set
			{
				totalViews = value;
			}
		}


		public string PostSubject
		{
			get
			{
				return postSubject;
			}
			set
			{
				postSubject = value;
			}
		}

	
		public int DayViews
		{
			get
			{
				return dayViews;
			}
			set
			{
				dayViews = value;
			}
		}

	
		public int Comments
		{
			get
			{
				return comments;
			}
			set
			{
				comments = value;
			}
		}


		public int Trackbacks
		{
			get
			{
				return trackbacks;
			}
			set
			{
				trackbacks = value;
			}
		}

		public DateTime CoverageDate
		{
			get{return coverageDate;}
			set{coverageDate = value;}
		}


		public int PostID
		{
			get{return postID;}
			set{postID = value;}
		}


		public int SectionID
		{
			get{return sectionID;}
			set{sectionID = value;}
		}

		public int ThreadID
		{
			get{return threadID;}
			set{threadID = value;}
		}

	}
}
