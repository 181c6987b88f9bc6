using System;
using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// A group of sections of one application (e.g. a forum group); groups nest by ParentGroupID.
	/// </summary>
	public class Group : ICloneable
	{
		private List<Section> sections = new List<Section>();

		public Group()
		{
			GroupID = -1;
			ParentGroupID = 0;
			Name = string.Empty;
			Description = string.Empty;
			ApplicationType = ApplicationType.Unknown;
		}

		public Group(string name) : this()
		{
			Name = name;
		}

		public int GroupID { get; set; }

		public int ParentGroupID { get; set; }

		public int SettingsID { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public int SortOrder { get; set; }

		public ApplicationType ApplicationType { get; set; }

		/// <summary>
		/// The group's sections as read for the current request.
		/// </summary>
		public List<Section> Sections
		{
			get { return sections; }
			set { sections = value ?? new List<Section>(); }
		}

		/// <summary>
		/// Whether lists show the group without its sections.
		/// </summary>
		public bool HideSections { get; set; }

		/// <summary>The groups of the same application whose parent is this group.</summary>
		public List<Group> SubGroups
		{
			get
			{
				List<Group> subGroups = new List<Group>();
				foreach (Group group in CommonDataProvider.Instance().GetGroups(ApplicationType, false).Values)
					if (group.ParentGroupID == GroupID && group.GroupID != GroupID)
						subGroups.Add(group);
				return subGroups;
			}
		}

		public bool HasSections
		{
			get { return sections.Count > 0; }
		}

		/// <summary>
		/// A copy with its own section list, so a caller can filter the sections of a cached group.
		/// </summary>
		public virtual object Clone()
		{
			Group copy = (Group)MemberwiseClone();
			copy.sections = new List<Section>(sections);
			return copy;
		}
	}
}
