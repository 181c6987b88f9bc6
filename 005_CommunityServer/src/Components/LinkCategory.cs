using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// A named list of links of a section.
	/// </summary>
	public class LinkCategory
	{
		public LinkCategory()
		{
			LinkCategoryID = -1;
			Name = string.Empty;
			Description = string.Empty;
			IsEnabled = true;
		}

		public int LinkCategoryID { get; set; }

		public int SectionID { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public bool IsEnabled { get; set; }

		public int SortOrder { get; set; }

		/// <summary>
		/// The category's links when the data provider read them with it; null otherwise (Links.GetLinks reads them).
		/// </summary>
		public List<Link> Links { get; set; }
	}
}
