/*
 * Static entry points for guestbook posts. AddPost encodes the subject, scrubs the body, censors
 * both when enabled and builds the formatted body before the default data provider stores the
 * post. Delete and list calls go straight to the provider.
 */
using CommunityServer.Components;

namespace CommunityServer.GuestBooks.Components 
{
	/// <summary>
	/// Adding, deleting and listing guestbook posts
	/// </summary>
	public class GBPosts 
	{
		private GBPosts() {}

		public static int AddPost(GBPost post, User user) 
		{
			post.Subject = Globals.HtmlEncode(post.Subject);
			post.Body = HtmlScrubber.Clean(post.Body, true, true);

			if (CSContext.Current.SiteSettings.EnableCensorship) 
			{
				post.Body = Transforms.CensorPost(post.Body);
				post.Subject = Transforms.CensorPost(post.Subject);
			}

			// The formatted body is built after scrubbing and censoring, so the stored HTML
			// reflects both steps.
			post.FormattedBody = Transforms.FormatPostText(post.Body, PostContentType.HTML);

			GuestBookDataProvider dp = GuestBookDataProvider.Instance();
			return dp.AddPost(post, user);
		}

		public static void DeletePost(int SectionID, int PostID) 
		{
			GuestBookDataProvider dp = GuestBookDataProvider.Instance();
			dp.DeletePost(SectionID, PostID);
		}

		public static PostSet GetPosts(int SectionID, int PageIndex, int PageSize, bool sortByNewest) 
		{
			GuestBookDataProvider dp = GuestBookDataProvider.Instance();
			return dp.GetPosts(SectionID, PageIndex, PageSize, sortByNewest);
		}
	}
}
