/*
 * Holds the group, section and category a browse node stands for, takes its name from the most
 * specific one set, and builds its ID through ApplicationBrowseableList.MakeID. Subclasses
 * override the items, child containers and configuration hooks, which are null or empty here.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Components
{
	public abstract class ApplicationBrowseableListContainer : IBrowseableListContainer
	{
		Group _group;
		Section _section;
		PostCategory _category;
		string _parentCategoryIds;

		public ApplicationBrowseableListContainer(Group group, Section section, PostCategory category, string parentCategoryIds)
		{
			_group = group;
			_section = section;
			_category = category;
			_parentCategoryIds = parentCategoryIds;
        }

        /// <summary>
        /// A node with no section always refuses; otherwise the section's Post permission decides.
        /// </summary>
        public virtual bool UserCanPost(User user)
        {
            if (_section == null)
                return false;

            return Permissions.ValidatePermissions(_section, Permission.Post, user);
        }

		public virtual string ID
		{
            // Missing parts are passed as -1 so MakeID skips them. For category 5 in section 2 the
            // ID is "C5_S2_P" followed by the parent category ids, and a section alone gives "S2".
            get { return ApplicationBrowseableList.MakeID(_group != null ? _group.GroupID : -1, _section != null ? _section.SectionID : -1, _category != null ? _category.CategoryID : -1, -1, _parentCategoryIds); }
		}

		public virtual List<IBrowseableListItem> Items
		{
			get { return null; }
		}

		public virtual string Name
		{
			get
			{
				if (_category != null)
					return _category.Name;

				if (_section != null)
					return _section.Name;

				if (_group != null)
					return _group.Name;

				return "";
			}
		}

		public virtual List<IBrowseableListContainer> Containers
		{
			get { return null; }
		}

		public virtual void CreateConfigurationControls(Control control, IBrowseableListItemSelector selector)
		{}

		public virtual void DataBindConfigurationControls()
		{}
	}
}
