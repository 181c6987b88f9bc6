using System.Data;
using System.Collections.Generic;

namespace CommunityServer.Components
{
    /// <summary>
    /// These are the methods from IBaseApplication that have returns values that have been deprecated.
    /// After CS V4.1 is fully functional, the IBaseApplication can be recreated to include all the 
    /// methods that need to be in it.
    /// </summary>
    public interface ILegacyApplication
    {
        /// <summary>
        /// Holds the setting changed through SetAggPublicOnly.
        /// </summary>
        bool AggPublicOnly
        {
            get;
        }

        List<Group> Groups();

        List<Section> Sections();

        string GroupUrl(int groupID);

        /// <summary>
        /// Returns only the sections that match the given permission.
        /// </summary>
        List<Section> Sections(Permission permission);

        string Url(Post post);

        Section GetSection(int sectionID);

        /// <summary>
        /// The flag chooses whether a missing section throws or not.
        /// </summary>
        Section GetSection(int sectionID, bool throwExceptionIfNotFound);

        string AddFavoritePostText
        {
            get;
        }

        string RemoveFavoritePostText
        {
            get;
        }
        
        string AddFavoriteSectionText
        {
            get;
        }

        string RemoveFavoriteSectionText
        {
            get;
        }

        void SetAggPublicOnly(bool enabled);

        Post GetPost(int postID);

        /// <summary>
        /// Looks a post up by its name within one section.
        /// </summary>
        Post GetPost(string postName, int sectionID);

        Group GetGroup(int groupID);

        PermissionBase GetSectionPermissionFromIDataReader(IDataReader dr);

        Section GetSectionFromIDataReader(IDataReader dr);

        Post InstantiatePost(IDataReader dr);

        int SectionCount
        {
            get;
        }
    }
}
