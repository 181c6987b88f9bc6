using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// A category (tag) of the posts of a section; categories nest by ParentID and Path.
	/// </summary>
	public class PostCategory : IComparable
	{
		private Section section;

		/// <summary>
		/// The order List.Sort puts categories in: by name, or with the most threads or the newest
		/// post first.
		/// </summary>
		public static PostCategorySortBy SortBy = PostCategorySortBy.Name;

		public int CompareTo(object obj)
		{
			PostCategory other = obj as PostCategory;
			if (other == null)
				return 1;
			switch (SortBy)
			{
				case PostCategorySortBy.TotalThreads:
					return other.TotalThreads.CompareTo(TotalThreads);
				case PostCategorySortBy.MostRecentPostDate:
					return other.MostRecentPostDate.CompareTo(MostRecentPostDate);
				default:
					return string.Compare(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
			}
		}

		public PostCategory()
		{
			CategoryID = -1;
			ParentID = 0;
			FeaturedPostID = -1;
			Name = string.Empty;
			Description = string.Empty;
			Path = string.Empty;
			IsEnabled = true;
			DateCreated = DateTime.Now;
			MostRecentPostDate = DateTime.MinValue;
			MostRecentSubPostDate = DateTime.MinValue;
			ApplicationType = ApplicationType.Unknown;
		}

		public int CategoryID { get; set; }

		public int SectionID { get; set; }

		public int ParentID { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		/// <summary>
		/// The IDs of the category's ancestors and itself, as the data provider stores them.
		/// </summary>
		public string Path { get; set; }

		public bool IsEnabled { get; set; }

		public DateTime DateCreated { get; set; }

		public int FeaturedPostID { get; set; }

		public int TotalThreads { get; set; }

		public int TotalSubThreads { get; set; }

		public DateTime MostRecentPostDate { get; set; }

		public DateTime MostRecentSubPostDate { get; set; }

		public ApplicationType ApplicationType { get; set; }

		/// <summary>
		/// The section of the category, read on first use.
		/// </summary>
		public Section Section
		{
			get
			{
				if (section == null && SectionID > 0)
					section = Sections.GetSection(SectionID, ApplicationType);
				return section;
			}
			set
			{
				section = value;
				if (value != null)
				{
					SectionID = value.SectionID;
					ApplicationType = value.ApplicationType;
				}
			}
		}
	}
}
