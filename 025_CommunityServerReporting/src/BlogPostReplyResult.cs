/*
 * Holds one post's id, subject and reply count; the id and count start at 0 and the subject at
 * null until set.
 */
namespace CommunityServer.Reporting
{
	public class BlogPostReplyResult
	{
		public BlogPostReplyResult()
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
		
		private int replies = 0;
		public int PostReplies
		{
			get{return replies;}
			set{replies=value;}
		}
	}
}
