/*
 * Maps forum groups between platform Group objects and their serialized web-service forms. The
 * info overloads all funnel into the int-id version, which sets the Id and an absolute endpoint
 * URL. GetForumGroup passes a ForumGroupSerialized into that version and casts it back before
 * adding name and description. The read methods pass the current user's forum-administrator flag
 * to the platform lookups, while PopulateGroupFromForumGroup handles the reverse direction.
 */
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Forums;

namespace CommunityServer.WebServices.Services.Forums
{
    public class ForumGroups
    {
        private ForumGroups() {}

        /// <summary>
        /// Both object overloads reduce to the group id. For a Forum, that is the id of the forum's
        /// parent group.
        /// </summary>
        public static ForumGroupInfoSerialized GetForumGroupInfo(Group csGroup, ForumGroupInfoSerialized infoSerialized)
        {
            return GetForumGroupInfo(csGroup.GroupID, infoSerialized);
        }

        public static ForumGroupInfoSerialized GetForumGroupInfo(Forum csForum, ForumGroupInfoSerialized infoSerialized)
        {
            return GetForumGroupInfo(csForum.GroupID, infoSerialized);
        }

        public static ForumGroupInfoSerialized GetForumGroupInfo(int groupId, ForumGroupInfoSerialized infoSerialized)
        {
            ServiceUrls serviceUrls = new ServiceUrls(CSContext.Current.FullSiteUrl);
            infoSerialized.Id = groupId;
            infoSerialized.Endpoint = Globals.FullPath(serviceUrls.ForumGroupUrl(groupId));
            return infoSerialized;
        }

        public static ForumGroupInfoSerialized GetForumGroupInfo(Group csGroup)
        {
            ForumGroupInfoSerialized infoSerialized = GetForumGroupInfo(csGroup, new ForumGroupInfoSerialized());
            return infoSerialized;
        }

        public static ForumGroupSerialized GetForumGroup(Group csGroup)
        {
            // Works because GetForumGroupInfo returns the same object it was given.
            ForumGroupSerialized groupSerialized =
                (ForumGroupSerialized) GetForumGroupInfo(csGroup, new ForumGroupSerialized());
            groupSerialized.Name = csGroup.Name;
            groupSerialized.Description = csGroup.Description;
            return groupSerialized;
        }

        /// <summary>
        /// Builds a new Group from the serialized form, using PopulateGroupFromForumGroup.
        /// </summary>
        public Group GetGroup(ForumGroupSerialized groupSerialized)
        {
            Group csGroup = new Group();
            PopulateGroupFromForumGroup(csGroup, groupSerialized);
            return csGroup;
        }

        /// <summary>
        /// Any exception from the lookup or the serialization yields null, so a missing group and a
        /// failure look the same to callers.
        /// </summary>
        public static ForumGroupSerialized GetForumGroup(int id)
        {
            try
            {
                Group csGroup = CommunityServer.Discussions.Components.ForumGroups.GetForumGroup(id,
                                                                          true,
                                                                          CSContext.Current.User.IsForumAdministrator);
                return GetForumGroup(csGroup);
            }
            catch
            {
                return null;
            }
        }

        public static ForumGroupListSerialized GetForumGroups()
        {
            // The group list is fetched with the current user's forum-administrator flag, and each
            // group is serialized in full.
            List<Group> groups = CommunityServer.Discussions.Components.ForumGroups.GetForumGroups(true,
                                                                            CSContext.Current.User.IsForumAdministrator,
                                                                            false);

            ForumGroupListSerialized groupListSerialized = new ForumGroupListSerialized();

            foreach (Group group in groups)
            {
                groupListSerialized.Add(GetForumGroup(group));
            }

            return groupListSerialized;
        }

        /// <summary>
        /// Copies every field, including null values, and always sets ApplicationType to Forum.
        /// </summary>
        public static Group PopulateGroupFromForumGroup(Group csGroup, ForumGroupSerialized forumGroupSerialized)
        {
            csGroup.Name = forumGroupSerialized.Name;
            csGroup.GroupID = forumGroupSerialized.Id;
            csGroup.ApplicationType = ApplicationType.Forum;
            csGroup.Description = forumGroupSerialized.Description;
            return csGroup;
        }
    }
}
