/*
 * Holds one set of summary activity counts, labelled with an application key, as plain properties
 * with no validation.
 */
namespace CommunityServer.Components
{
	public class BlogActivitySummaryResult
	{
		/// <summary>
		/// Each count stays -1 until its setter runs, which sets it apart from a stored count of
		/// zero.
		/// </summary>
		private int views = -1;
		private int comments = -1;
		private int trackbacks = -1;
		private int blogPosts = -1;
		private int articles = -1;
		
		/// <summary>
		/// Starts as an empty string, not null, so reading it before assignment returns "".
		/// </summary>
		private string applicationKey = "";
		
		public int Views
		{
			get
			{
				return views; 
			}
			set
			{
				views = value;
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
		
		public int BlogPosts
		{
			get
			{
				return blogPosts; 
			}
			set
			{
				blogPosts = value;
			}
		}

		public int Articles
		{
			get
			{
				return articles; 
			}
			set
			{
				articles = value;
			}
		}

		public string ApplicationKey
		{
			get
			{
				return applicationKey;
			}
			set
			{
				applicationKey = value;
			}
		}
	}
}
