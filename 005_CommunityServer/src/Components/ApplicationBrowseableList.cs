/*
 * Base for an application's browseable list. Subclasses supply the type, name, containers and node
 * lookup, and the static helpers check section visibility and build the keys used as container and
 * item IDs.
 */
using System.Collections.Specialized;
using System.Collections.Generic;

namespace CommunityServer.Components
{
	public abstract class ApplicationBrowseableList : IBrowseableList
	{
		protected abstract ApplicationType ApplicationType { get; }

		public abstract string Name { get; }
		public abstract List<IBrowseableListContainer> Containers { get; }

		public abstract object GetNode(string listKey);

		public abstract StringCollection GetPathToNode(string listKey);
		
		public virtual System.Web.UI.WebControls.HyperLink AddItemUrl
		{
			get { return null; }
		}

		public virtual bool Enabled
		{
			get { return ApplicationSet.Applications[ApplicationType].Enabled; }
		}

		/// <summary>
		/// Returns true only when the user holds View permission and the section is both active and
		/// not private.
		/// </summary>
		public static bool UserCanView(Section section, User user)
		{
			if (!Permissions.ValidatePermissions(section, Permission.View, user))
				return false;

			if (!section.IsActive)
				return false;

			if (section.IsPrivate)
				return false;

			return true;
		}

		/// <summary>
		/// The most specific positive ID wins, and values of zero or below count as absent. Post 42
		/// gives "P42_P" plus the parent ids, category 5 in section 2 gives "C5_S2_P" plus them,
		/// and all absent gives an empty string.
		/// </summary>
		public static string MakeID(int groupId, int sectionId, int categoryId, int postId, string parentCategoryIds)
		{
			if (postId > 0)
				return "P" + postId + "_P" + parentCategoryIds;

			if (categoryId > 0)
				return "C" + categoryId + "_S" + sectionId + "_P" + parentCategoryIds;

			if (sectionId > 0)
				return "S" + sectionId;

			if (groupId > 0)
				return "G" + groupId;

			return "";
		}
	}
}
