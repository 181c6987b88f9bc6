/*
 * Holds one forum post's id, subject and reply count, with the id and count starting at 0 and the
 * subject at null.
 */
namespace CommunityServer.Reporting
{
	public class ForumPostReplyResult
	{
		public ForumPostReplyResult()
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
