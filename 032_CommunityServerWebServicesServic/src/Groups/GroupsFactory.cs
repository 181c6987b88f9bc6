/*
 * Maps group hubs to serialized groups and back, and turns group query options into a
 * SectionQuery. GetGroups parses the options and fetches matching hubs. It builds each group
 * through GetGroup, which pulls in info objects and endpoints for the group's category, forum,
 * blog, media gallery, members, pages and activity messages. PopulateHubFromGroup applies an
 * incoming group onto a hub. Membership type travels through GetGroupMembershipType on the way out
 * and through a radio button list handed to the hub utility on the way in.
 */
namespace CommunityServer.WebServices.Services.Groups {
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using CommunityServer;
using CommunityServer.WebServices;
using CommunityServer.WebServices.Serialization;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Groups;
using CommunityServer.Hubs;
using CommunityServer.Hubs.Controls;
using CommunityServer.Hubs.Components;
using CommunityServer.Components;



	public class GroupsFactory
	{
        public static GroupInfoSerialized GetGroupInfo(Hub csSection, GroupInfoSerialized info)
        {
            return GetGroupInfo(csSection.SectionID, info);
        }

        /// <summary>
        /// Id is always set, but the endpoint is only built for a positive hub ID, so a new group
        /// has none.
        /// </summary>
        public static GroupInfoSerialized GetGroupInfo(int hubId, GroupInfoSerialized info)
        {
            ServiceUrls serviceUrlBuilder = new ServiceUrls(CSContext.Current.FullSiteUrl);
            info.Id = hubId;
            if (hubId > 0)
            {
                info.Endpoint = Globals.FullPath(serviceUrlBuilder.GroupUrl(hubId));
            }
            return info;
        }



        public static GroupSerialized GetGroup(Hub hub)
        {
            ServiceUrls serviceUrlBuilder = new ServiceUrls(CSContext.Current.FullSiteUrl);

            // GetGroupInfo returns the same instance it receives, which makes the cast to
            // GroupSerialized valid.
            GroupSerialized groupSerialized = (GroupSerialized)GetGroupInfo(hub, new GroupSerialized());
            groupSerialized.Name = hub.Name;
            groupSerialized.Key = hub.ApplicationKey;

            groupSerialized.GroupCategoryInfo = GroupCategories.GetGroupCategoryInfo(hub.GroupID, new GroupCategoryInfoSerialized());
            groupSerialized.Url = Globals.FullPath(hub.Url);
            groupSerialized.DateCreated = hub.DateCreated;
            groupSerialized.Description = hub.Description;
            groupSerialized.GroupMembershipType = GetGroupMembershipType(hub);

            groupSerialized.ForumInfo = GroupForums.GetGroupForumInfo(hub);

            groupSerialized.BlogInfo = GroupBlogs.GetGroupBlogInfo(hub);

            groupSerialized.MediaGalleryInfo = GroupMediaGalleries.GetGroupMediaGalleryInfo( hub );

            groupSerialized.Theme = hub.Theme;

            groupSerialized.Members = new EndpointSerialized(serviceUrlBuilder.GroupMembershipUrl(hub.SectionID));

            groupSerialized.Pages = new EndpointSerialized(serviceUrlBuilder.GroupPagesUrl(hub.SectionID));

            groupSerialized.ActivityMessages = new EndpointSerialized(serviceUrlBuilder.GroupActivityMessagesUrl(hub.SectionID));

            return groupSerialized;

        }

		/// <summary>
		/// SectionID is always replaced by group.Id, even when it is zero; every other field is
		/// copied only when the group supplies it.
		/// </summary>
		public static Hub PopulateHubFromGroup(Hub hub, GroupSerialized group)
		{
			hub.ApplicationType = ApplicationType.Hub;
			hub.SectionID = group.Id;
			if (group.Name != null)
			{
				hub.Name = group.Name;
			}
			if (group.Key != null)
			{
				hub.ApplicationKey = group.Key;
			}
			if (group.DateCreated != null)
			{
				hub.DateCreated = group.DateCreated.Value;
			}			
			if (group.Description != null)
			{
				hub.Description = group.Description;
			}
			if (group.GroupCategoryInfo != null)
			{
				hub.GroupID = group.GroupCategoryInfo.Id;
			}
			// Unset leaves the hub's membership type unchanged; other values are set through a
			// radio button list because SetHubType reads its selection from a list control.
			if (group.GroupMembershipType != CommunityServer.WebServices.Groups.GroupMembershipType.Unset)
			{
				HubControlUtility.Instance().SetHubType(GetHubTypeRadioButtonList(group.GroupMembershipType), hub);
			}

			if (group.Theme != null)
			{
				hub.Theme = group.Theme;
			}
			
			return hub;
		}

        public static GroupListSerialized GetGroups(List<String> queryOptions)
        {
            GroupQuerySerialized query = new GroupQuerySerialized(queryOptions);
            SectionQuery csQuery = QueryToSectionQuery(query);

            var csSet = Hubs.GetHubs(csQuery, CSContext.Current, true, false);

            GroupListSerialized groups = new GroupListSerialized();

            foreach (Hub hub in csSet.Items)
            {
                GroupSerialized group = GetGroup(hub);
                // Members are loaded only on request, each with its own membership URL built from
                // section and user ID.
                if (query.IncludeMembers)
                {
                    group.MembersList = new CommunityServer.WebServices.Serialization.Membership.MembershipListSerialized();
                    foreach(SectionMembership member in hub.SectionMembership)
                    {
                        group.MembersList.Add(Common.SectionMembershipService.GetSectionMembership(member, new ServiceUrls(CSContext.Current.FullSiteUrl).GroupMembershipUrl(member.SectionID, member.UserID)));
                    }                
                }
                groups.Add(group);
            }
            return groups;
        }

		/// <summary>
		/// Index 0 stands for Open and 1 for Closed; any other type, such as Secret, leaves
		/// SelectedIndex at -1, so no item is selected.
		/// </summary>
		private static ListControl GetHubTypeRadioButtonList(CommunityServer.WebServices.Groups.GroupMembershipType membershipType)
		{
            RadioButtonList HubTypeRadioButtonList = new RadioButtonList();
            HubTypeRadioButtonList.Items.Add("OpenPublic");
            HubTypeRadioButtonList.Items.Add("ClosedPublic");


			switch (membershipType)
			{
					case CommunityServer.WebServices.Groups.GroupMembershipType.Open:
                    HubTypeRadioButtonList.SelectedIndex = 0;
						break;
					case CommunityServer.WebServices.Groups.GroupMembershipType.Closed:
                    HubTypeRadioButtonList.SelectedIndex = 1;
						break;

			}

			return HubTypeRadioButtonList;

		}

		/// <summary>
		/// Privacy wins over membership: a private hub with open membership is reported as Secret,
		/// and a non-private hub is Open or Closed.
		/// </summary>
		private static CommunityServer.WebServices.Groups.GroupMembershipType GetGroupMembershipType(Hub hub)
		{
			if (hub.IsPrivate)
			{
				return CommunityServer.WebServices.Groups.GroupMembershipType.Secret;
			}
			if (hub.MembershipIsOpen)
			{
				return CommunityServer.WebServices.Groups.GroupMembershipType.Open;
			}
			return CommunityServer.WebServices.Groups.GroupMembershipType.Closed;
		}


        /// <summary>
        /// Sorts descending unless the query says otherwise. Group category IDs, hub IDs and keys
        /// are each resolved against the full hub list into one list of hub section IDs, with no
        /// duplicates. For example, Ids [3, 7] plus a key that matches hub 3 gives [3, 7].
        /// </summary>
        public static SectionQuery QueryToSectionQuery(GroupQuerySerialized query)
        {
            SectionQuery csSectionQuery = new SectionQuery();
            csSectionQuery.ApplicationType = ApplicationType.Hub;
            csSectionQuery.SortOrder = SortOrder.Descending;
			List<int> ids = new List<int>();
			// A single group ID also sets GroupID directly, besides being expanded into its hubs
			// below.
			if (query.HasSingleGroupId())
			{
                csSectionQuery.GroupID = query.GroupIds[0];
			}
			if (query.HasGroupIds())
			{
				List<int> idList = new List<int>(query.GroupIds);
				foreach (Hub hub in Hubs.GetHubs(true, false, false).Items)
				{
					// GroupIds are matched against each hub's GroupID, its category, not its
					// section ID.
					if (idList.Contains(hub.GroupID) && !ids.Contains(hub.SectionID))
						ids.Add(hub.SectionID);
				}
			}
			if (query.HasIds())
			{
				List<int> idList = new List<int>(query.Ids);
				foreach (Section csSection in Hubs.GetHubs(true, false, false).Items)
				{
					if (idList.Contains(csSection.SectionID) && !ids.Contains(csSection.SectionID))
						ids.Add(csSection.SectionID);
				}
			}
			if (query.HasKeys())
			{
				List<string> keys = new List<string>(query.Keys);
				foreach (Section csSection in Hubs.GetHubs(true, false, false).Items)
				{
					if (keys.Contains(csSection.ApplicationKey) && !ids.Contains(csSection.SectionID))
						ids.Add(csSection.SectionID);
				}
			}

            // One resolved hub becomes a SectionID filter and several become a section list; if
            // nothing resolves, no section filter is added.
            if (ids.Count > 0)
            {
                if (ids.Count == 1)
                {
                    csSectionQuery.SectionID = ids[0];
                }
                else
                {
                    csSectionQuery.FilterBySectionList = ids;
                }
            }
			// Only IsActive true adds a filter; false behaves the same as leaving it out.
			if (query.IsActive != null)
			{
				if (query.IsActive.Value)
				{
					csSectionQuery.RequireSectionIsActive = true;
				}
			}
			if (query.GetSectionSortBy() != null)
			{
				csSectionQuery.SectionSortBy = query.GetSectionSortBy().Value;
			}
			if (query.SortOrder != null)
			{
				csSectionQuery.SortOrder = query.SortOrder.Value;
			}
			if (query.Name != null)
			{
				csSectionQuery.SectionNamePattern = query.Name;
			}
            if (query.GetPermissionFilter() != null)
            {
                csSectionQuery.Permission = (Permission) query.GetPermissionFilter().Value;
            }          
            if (!string.IsNullOrEmpty(query.SectionMemberUsername))
            {
                //Get the user object, we should not filter on authorized for member request should always pass this
                User memberAuthorized = Users.GetUser(0, query.SectionMemberUsername, false, true, false);
                // An unknown username is ignored, and a known one is applied only when it is the
                // current user or the caller is a group administrator; otherwise the filter is
                // dropped without error.
                if (memberAuthorized != null)
                {
                    //security check, can the user actually make this request?
                    if (memberAuthorized.UserID == CSContext.Current.User.UserID || CSContext.Current.User.IsGroupAdministrator)
                    {
                        csSectionQuery.SectionMemberID = memberAuthorized.UserID;
                    }
                }
            }
            // When both are given, a permitted SectionMemberId replaces the member set from the
            // username.
            if (query.SectionMemberId > 0)
            {
                if(query.SectionMemberId == CSContext.Current.User.UserID || CSContext.Current.User.IsGroupAdministrator)
                {
                    csSectionQuery.SectionMemberID = query.SectionMemberId;
                }
            }
   			return csSectionQuery;
        }



		/// <summary>
		/// Copies the hub's section settings one by one into a serialized object, storing
		/// CategorySortOrder as its integer value.
		/// </summary>
		private static SectionSettingsSerialized GetSectionSettings(Hub csSection)
		{
			SectionSettingsSerialized settings = new SectionSettingsSerialized();
			settings.DefaultThreadDateFilter = csSection.DefaultThreadDateFilter;
			settings.PostsToModerate = csSection.PostsToModerate;
			settings.EnablePostStatistics = csSection.EnablePostStatistics;
			settings.EnablePostPoints = csSection.EnablePostPoints;
			settings.EnableAnonymousPosting = csSection.EnableAnonymousPosting;
			settings.SortOrder = csSection.SortOrder;
			settings.IsActive = csSection.IsActive;
			settings.IsVisible = csSection.IsVisible;
			settings.IsCommunityAggregated = csSection.IsCommunityAggregated;
			settings.IsSearchable = csSection.IsSearchable;
			settings.IsModerated = csSection.IsModerated;
			settings.IsPublic = csSection.IsPublic;
			settings.HasIsPublic = csSection.HasIsPublic;
			settings.DefaultLanguage = csSection.DefaultLanguage;
			settings.EnableAnonymousPostingForUsers = csSection.EnableAnonymousPostingForUsers;
			settings.EnableThreadStatus = csSection.EnableThreadStatus;
			settings.CategorySortBy = csSection.CategorySortBy;
			settings.CategorySortOrder = (int) csSection.CategorySortOrder;
            settings.BlockSpamFeedbackNotifications = csSection.BlockSpamFeedbackNotifications;

			return settings;			
            
		}

		private static Hub PopulateSectionSectionSettings(Hub csSection, GroupSerialized baseSection)
		{

			return csSection;
		}

	}
}
