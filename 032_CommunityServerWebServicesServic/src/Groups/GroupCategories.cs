/*
 * Maps group categories, hub groups that can have parents and sub-groups, to and from web-service
 * serialized forms. The info overloads all reach the group-id version, which sets Id and an
 * endpoint on a caller-supplied object. GetGroupCategory adds name, description, a parent link and
 * info links for sub-groups. GetGroupCategories repeats that for each group HubGroups.GetHubGroups
 * returns. PopulateGroupFromGroupCategory and GetGroup copy a serialized category back onto a
 * Group.
 */
namespace CommunityServer.WebServices.Services.Groups
{
	using System.Collections.Generic;
	using System.Web;
	using System.Web.SessionState;
	using System.Xml.XPath;
	using CommunityServer.WebServices;
	using CommunityServer.Components;
	using CommunityServer.Hubs.Components;

	public class GroupCategories
	{
		#region Constructor

		private GroupCategories()
		{
		}

		#endregion

		public static CommunityServer.WebServices.Serialization.Groups.GroupCategoryInfoSerialized GetGroupCategoryInfo (Group csGroup, CommunityServer.WebServices.Serialization.Groups.GroupCategoryInfoSerialized infoSerialized)
		{
			return GetGroupCategoryInfo(csGroup.GroupID, infoSerialized);
		}

		public static CommunityServer.WebServices.Serialization.Groups.GroupCategoryInfoSerialized GetGroupCategoryInfo (Hub csHub, CommunityServer.WebServices.Serialization.Groups.GroupCategoryInfoSerialized infoSerialized)
		{
			return GetGroupCategoryInfo(csHub.GroupID, infoSerialized);
		}

		/// <summary>
		/// The object passed in is filled in place and returned, so subclasses such as
		/// GroupCategorySerialized come back as themselves with Id and an endpoint passed through
		/// Globals.FullPath.
		/// </summary>
		public static CommunityServer.WebServices.Serialization.Groups.GroupCategoryInfoSerialized GetGroupCategoryInfo (int groupId, CommunityServer.WebServices.Serialization.Groups.GroupCategoryInfoSerialized infoSerialized)
		{
			Serialization.Common.ServiceUrls urls = new CommunityServer.WebServices.Serialization.Common.ServiceUrls(CSContext.Current.FullSiteUrl);
			infoSerialized.Id = groupId;
			infoSerialized.Endpoint = Globals.FullPath(urls.GroupCategoryUrl(groupId));

			return infoSerialized;
		}

		public static CommunityServer.WebServices.Serialization.Groups.GroupCategoryInfoSerialized GetGroupCategoryInfo (Group csGroup)
		{
			CommunityServer.WebServices.Serialization.Groups.GroupCategoryInfoSerialized ret = GetGroupCategoryInfo(csGroup, new CommunityServer.WebServices.Serialization.Groups.GroupCategoryInfoSerialized());
			return ret;
		}

		public static CommunityServer.WebServices.Serialization.Groups.GroupCategorySerialized GetGroupCategory (Group csGroup)
		{
			// Passing a GroupCategorySerialized as the info object makes the outer cast succeed,
			// since the same instance is returned.
			CommunityServer.WebServices.Serialization.Groups.GroupCategorySerialized wsGroupCategory = (CommunityServer.WebServices.Serialization.Groups.GroupCategorySerialized)GetGroupCategoryInfo(csGroup, (CommunityServer.WebServices.Serialization.Groups.GroupCategorySerialized)new CommunityServer.WebServices.Serialization.Groups.GroupCategorySerialized());
			wsGroupCategory.Name = csGroup.Name;
			wsGroupCategory.Description = csGroup.Description;

			// A ParentGroupID of zero or less counts as no parent, leaving ParentGroupCategoryInfo
			// unassigned; the parent link carries only id and endpoint.
			if (csGroup.ParentGroupID > 0)
			{
				wsGroupCategory.ParentGroupCategoryInfo = GetGroupCategoryInfo(csGroup.ParentGroupID, new CommunityServer.WebServices.Serialization.Groups.GroupCategoryInfoSerialized());
			}

			// Sub-groups are listed only as info objects, so the output goes one level deep; with
			// no sub-groups, Categories is not assigned here.
			if (csGroup.SubGroups != null && csGroup.SubGroups.Count > 0)
			{
				wsGroupCategory.Categories = new List<CommunityServer.WebServices.Serialization.Groups.GroupCategoryInfoSerialized>();
				foreach(Group sub in csGroup.SubGroups)
				{
					wsGroupCategory.Categories.Add(GetGroupCategoryInfo(sub));
				}
			}

			return wsGroupCategory;
		}

		/// <summary>
		/// Instance method, unlike the rest of the class; it fills a fresh Group through
		/// PopulateGroupFromGroupCategory.
		/// </summary>
		public Group GetGroup (Serialization.Groups.GroupCategorySerialized groupSerialized)
		{
			Group group = new Group();
			PopulateGroupFromGroupCategory(group, groupSerialized);
			return group;
		}

		public static CommunityServer.WebServices.Serialization.Groups.GroupCategorySerialized GetGroupCategory (int id)
		{
			// Any exception, including the one raised by reading GroupID of a null group, is
			// swallowed and null returned.
			try
			{
				// The hub lookup receives the user's general administrator flag rather than the
				// blog-administrator flag used for blog groups.
				Group csGroup = HubGroups.GetHubGroup (id, true, CSContext.Current.User.IsAdministrator);
				return GetGroupCategory(csGroup);
			}
			catch
			{
			}
			return null;
		}

		public static CommunityServer.WebServices.Serialization.Groups.GroupCategoryListSerialized GetGroupCategories ()
		{
			List<Group> GroupCategories = HubGroups.GetHubGroups (true, CSContext.Current.User.IsAdministrator, false);
			CommunityServer.WebServices.Serialization.Groups.GroupCategoryListSerialized wsGroupCategories = new CommunityServer.WebServices.Serialization.Groups.GroupCategoryListSerialized();
			foreach(Group group in GroupCategories)
			{
				wsGroupCategories.Add(GetGroupCategory (group));
			}
			return wsGroupCategories;
		}


		/// <summary>
		/// The application type is forced to GroupCategory, and ParentGroupID changes only when
		/// parent info is present, otherwise keeping whatever csGroup already holds; Categories is
		/// not copied back.
		/// </summary>
		public static Group PopulateGroupFromGroupCategory (Group csGroup, Serialization.Groups.GroupCategorySerialized groupCategorySerialized)
		{
			csGroup.Name = groupCategorySerialized.Name;
			csGroup.GroupID = groupCategorySerialized.Id;
			csGroup.ApplicationType = ApplicationType.GroupCategory;
			csGroup.Description = groupCategorySerialized.Description;

			if (groupCategorySerialized.ParentGroupCategoryInfo != null)
			{
				csGroup.ParentGroupID = groupCategorySerialized.ParentGroupCategoryInfo.Id;
			}

			return csGroup;
		}
	}
}
