using System;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// One entry of a blog's archive: the month (or day) and how many posts the blog has in it
	/// (WeblogPosts.GetPostsByMonths / GetPostsByMonth).
	/// </summary>
	[Serializable]
	public class ArchiveDataItem
	{
		public ArchiveDataItem()
		{
		}

		public ArchiveDataItem(Weblog weblog)
		{
			Weblog = weblog;
		}

		public ArchiveDataItem(Weblog weblog, DateTime date, int count)
		{
			Weblog = weblog;
			Date = date;
			Count = count;
		}

		public Weblog Weblog { get; set; }
		public DateTime Date { get; set; }
		public int Count { get; set; }
	}
}
