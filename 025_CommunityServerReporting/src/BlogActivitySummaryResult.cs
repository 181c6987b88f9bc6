/*
 * Holds summary counts of views, comments, trackbacks, blog posts and articles for one application
 * key, as plain get/set properties.
 */
namespace CommunityServer.Reporting
{
	public class BlogActivitySummaryResult
	{
		#region Constructors
		public BlogActivitySummaryResult()
		{
		}
		#endregion
		
		#region private variables
		/// <summary>
		/// Counts start at -1 and the key at an empty string, so an unset value differs from a real
		/// zero.
		/// </summary>
		private int views = -1;
		private int comments = -1;
		private int trackbacks = -1;
		private int blogPosts = -1;
		private int articles = -1;
		private string applicationKey = "";
		#endregion
		
		#region Public Properties
		public int Views
		{
			get{return views;}
			set{views=value;}
		}
		
		public int Trackbacks
		{
			get{return trackbacks;}
			set{trackbacks=value;}
		}
		
		public int Comments
		{
			get{return comments;}
			set{comments=value;}
		}
		
		public int BlogPosts
		{
			get{return blogPosts;}
			set{blogPosts=value;}
		}
		
		public int Articles
		{
			get{return articles;}
			set{articles=value;}
		}

		public string ApplicationKey
		{
			get{return applicationKey;}
			set{applicationKey=value;}
		}
		#endregion
	}
}
