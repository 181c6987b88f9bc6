/*
 * Keeps a user's gallery sort choices in the user cookie, falling back to the current gallery's
 * own settings for thread sorting when no cookie value is stored; each setter writes the cookie at
 * once.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Galleries.Components
{
    [Obsolete("User based photo sorting has been dropped for CS 1.2")]
    public class GalleryUserCookie : UserCookie
    {
        /// <summary>
        /// Captured when the object is constructed, so fallbacks use the application key of the
        /// request that created it.
        /// </summary>
        private string appKey = CSContext.Current.ApplicationKey;

        public GalleryUserCookie(User user) : base( user ) { }

        public GalleryThreadSortBy ThreadSortBy
        {
            get
            {
                // The stored string is the enum name written by the setter; Enum.Parse throws if
                // it is not one.
                if (userCookie["GalleryThreadSortBy"] != null)
                    return (GalleryThreadSortBy)Enum.Parse(typeof(GalleryThreadSortBy), userCookie["GalleryThreadSortBy"]);
                else
                    return Galleries.GetGallery(appKey).ThreadSortBy;
            }
            set
            {
                userCookie["GalleryThreadSortBy"] = value.ToString();
                WriteCookie();
            }
        }
        public SortOrder ThreadSortOrder
        {
            get
            {
                if (userCookie["GalleryThreadSortOrder"] != null)
                    return (SortOrder)Enum.Parse(typeof(SortOrder), userCookie["GalleryThreadSortOrder"]);
                else
                    return Galleries.GetGallery(appKey).ThreadSortOrder;
            }
            set
            {
                userCookie["GalleryThreadSortOrder"] = value.ToString();
                WriteCookie();
            }
        }
        public PostCategorySortBy CategoriesSortBy
        {
            get
            {
                // No fallback here: the value must already be present in the cookie.
                return (PostCategorySortBy)Enum.Parse(typeof(PostCategorySortBy), userCookie["GalleryCategoriesSortBy"]);
            }
            set
            {
                userCookie["GalleryCategoriesSortBy"] = value.ToString();
                WriteCookie();
            }
        }
    }
}
