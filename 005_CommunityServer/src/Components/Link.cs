using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// A link of a link category (a blog roll entry and the like).
	/// </summary>
	public class Link
	{
		public Link()
		{
			LinkID = -1;
			Title = string.Empty;
			Url = string.Empty;
			Description = string.Empty;
			Rel = string.Empty;
			IsEnabled = true;
			DateCreated = DateTime.Now;
		}

		public int LinkID { get; set; }

		public int LinkCategoryID { get; set; }

		public string Title { get; set; }

		public string Url { get; set; }

		public string Description { get; set; }

		/// <summary>
		/// The rel attribute of the rendered link (e.g. XFN values).
		/// </summary>
		public string Rel { get; set; }

		public bool IsEnabled { get; set; }

		public int SortOrder { get; set; }

		public DateTime DateCreated { get; set; }
	}
}
