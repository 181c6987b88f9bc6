using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// A page of sections in their order, also reachable by SectionID, with the count over all pages.
	/// </summary>
	public class SectionSet
	{
		private List<Section> sectionList = new List<Section>();
		private Dictionary<int, Section> sections = new Dictionary<int, Section>();

		public SectionSet()
		{
		}

		public SectionSet(List<Section> sections) : this(sections, sections == null ? 0 : sections.Count)
		{
		}

		public SectionSet(List<Section> sections, int totalRecords)
		{
			if (sections != null)
			{
				foreach (Section section in sections)
					Add(section);
			}
			TotalRecords = totalRecords;
		}

		/// <summary>
		/// Adds a section; one already in the set (same SectionID) is replaced in place.
		/// </summary>
		public void Add(Section section)
		{
			Section existing;
			if (sections.TryGetValue(section.SectionID, out existing))
				sectionList[sectionList.IndexOf(existing)] = section;
			else
				sectionList.Add(section);
			sections[section.SectionID] = section;
		}

		public List<Section> SectionList
		{
			get { return sectionList; }
		}

		public Dictionary<int, Section> Sections
		{
			get { return sections; }
		}

		public int TotalRecords { get; set; }

		public bool HasResults
		{
			get { return sectionList.Count > 0; }
		}
	}
}
