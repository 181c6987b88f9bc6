/*
 * Holds one forum post's id, subject and view count; the id and count default to 0 and the subject
 * to null.
 */
namespace CommunityServer.Reporting
{
	public class ForumPostViewResult
	{
		public ForumPostViewResult()
		{
		}
		
		private int postID = 0;
		public int PostID
		{
			get{return postID;}
			set{postID=value;}
		}

		private string postSubject;
		public string PostSubject
		{
			get{return postSubject;}
			set{postSubject=value;}
		}
		
		private int views = 0;
		public int PostViews
		{
			get{return views;}
			set{views=value;}
		}
	}
}
