using System.Collections.Generic;
using System.Web;

using CommunityServer.WebServices.Serialization;
using CommunityServer.WebServices.Serialization.MediaGalleries;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;


namespace CommunityServer.WebServices.Services.MediaGalleries
{
    /// <summary>
    /// Helps transform Community Server MediaGalleryGroups to MediaGalleryGroups
    /// </summary>
    public class MediaGalleryGroups
    {
        /// <summary>
        /// Static helpers only; this constructor stops instances from being created.
        /// </summary>
        private MediaGalleryGroups() { }

        /// <summary>
        /// Returns a MediaGalleryInfoGroup serialized object for parent class
        /// </summary>
        public static MediaGalleryGroupInfoSerialized GetMediaGalleryGroupInfo(Group csGroup)
        {
            // The info overloads all reduce to the group id plus an endpoint URL built from the
            // site's full URL.
            MediaGalleryGroupInfoSerialized info = GetMediaGalleryGroupInfo(csGroup, new MediaGalleryGroupInfoSerialized());
            return info;

        }

        /// <summary>
        /// Returns a MediaGalleryInfoGroup serialized object for parent class of the specified media gallery
        /// </summary>
        public static MediaGalleryGroupInfoSerialized GetMediaGalleryGroupInfo(MediaGallery mediaGallery)
        {
            MediaGalleryGroupInfoSerialized info = GetMediaGalleryGroupInfo(mediaGallery, new MediaGalleryGroupInfoSerialized());
            return info;
        }

        /// <summary>
        /// Returns the MediaGalleryGroupInfo for the group based on the mediaGallery
        /// </summary>
        /// <param name="mediaGallery"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public static MediaGalleryGroupInfoSerialized GetMediaGalleryGroupInfo(MediaGallery mediaGallery, MediaGalleryGroupInfoSerialized info)
        {
            return GetMediaGalleryGroupInfo(mediaGallery.GroupID, info);
        }

        /// <summary>
        /// Returns a MediaGalleryInfoGroup serialized object for parent class
        /// </summary>
        public static MediaGalleryGroupInfoSerialized GetMediaGalleryGroupInfo(Group csGroup, MediaGalleryGroupInfoSerialized info)
        {
            return GetMediaGalleryGroupInfo(csGroup.GroupID, info);
        }

        /// <summary>
        /// Returns the MediaGalleryGroupInfo for the specified group
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public static MediaGalleryGroupInfoSerialized GetMediaGalleryGroupInfo(int groupId, MediaGalleryGroupInfoSerialized info)
        {
            ServiceUrls serviceUrls = new ServiceUrls(CSContext.Current.FullSiteUrl);
            info.Id = groupId;
            info.Endpoint = Globals.FullPath(serviceUrls.MediaGalleryGroupUrl(groupId));
            return info;
        }

        /// <summary>
        /// Returns a MediaGalleryGroup serialized object for a Community Server group
        /// </summary>
        public static MediaGalleryGroupSerialized GetMediaGalleryGroup(Group csGroup)
        {
            // This cast works only because a MediaGalleryGroupSerialized was passed in as info,
            // and the same object is returned.
            MediaGalleryGroupSerialized group = (MediaGalleryGroupSerialized)GetMediaGalleryGroupInfo(csGroup, new MediaGalleryGroupSerialized());
            group.Description = csGroup.Description;
            group.Name = csGroup.Name;
            return group;
        }

        /// <summary>
        /// Returns a MediaGalleryGroup serialized object for a Community Server group
        /// </summary>
        public static MediaGalleryGroupSerialized GetMediaGalleryGroup(int id)
        {
            try
            {
                // Media gallery administrators are passed the flag that the lookup uses for
                // access. Any failure, including a missing group, returns null rather than
                // throwing.
                Group csGroup = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleryGroup(id, true, CSContext.Current.User.IsMediaGalleryAdministrator);
                return GetMediaGalleryGroup(csGroup);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a list of all MediaGalleryGroupSerialized objects
        /// </summary>
        public static MediaGalleryGroupListSerialized GetMediaGalleryGroups()
        {
            // Uses the same administrator flag as the single-group lookup.
            List<Group> csGroups = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleryGroups(true, CSContext.Current.User.IsMediaGalleryAdministrator, false);
            MediaGalleryGroupListSerialized groupList = new MediaGalleryGroupListSerialized();
            foreach (Group csGroup in csGroups)
            {
                groupList.Add(GetMediaGalleryGroup(csGroup));
            }
            return groupList;
        }

        /// <summary>
        ///  Copies the values of the serialized group onto the group
        /// </summary>
        public static Group PopulateGroupFromMediaGalleryGroupSerialized(Group csGroup, MediaGalleryGroupSerialized mediaGalleryGroup)
        {
            csGroup.Name = mediaGalleryGroup.Name;
            // Copies the serialized Id onto the group, replacing the group's existing GroupID. The
            // application type is always set to MediaGallery.
            csGroup.GroupID = mediaGalleryGroup.Id;
            csGroup.ApplicationType = ApplicationType.MediaGallery;
            csGroup.Description = mediaGalleryGroup.Description;
            return csGroup;
        }

    }
}
