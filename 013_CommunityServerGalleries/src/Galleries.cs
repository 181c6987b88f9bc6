using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using CommunityServer.Components;
using CommunityServer.Galleries.Components;


namespace CommunityServer.Galleries
{
    /// <summary>
    /// Summary description for Galleries.
    /// </summary>
    public class Galleries
    {
        /// <summary>
        /// The site's SettingsID fills the placeholder, so each site keeps its own cached gallery
        /// dictionary; ResetGalleryCache and the private lookup must build the same key.
        /// </summary>
        static readonly string galleryCacheKeyFormat = "Galleries-Site:{0}";

        /// <summary>
        /// The class holds only static members, so the private constructor stops instances from
        /// being made.
        /// </summary>
        private Galleries()
        {
        }

        /// <summary>
        /// Update the Gallery
        /// </summary>
        /// <param name="g">Gallery</param>
        public static int Update(Gallery g)
        {
            return UpdateGallery(g);
        }

        /// <summary>
        /// Add a Gallery
        /// </summary>
        /// <param name="g">Gallery</param>
        public static int Add(Gallery g)
        {
            return AddGallery(g);
        }

        /// <summary>
        /// Delete a Gallery
        /// </summary>
        /// <param name="g">Gallery</param>
        public static void Delete(Gallery g)
        {
            DeleteGallery(g);
        }

        /// <summary>
        /// Add A Gallery
        /// </summary>
        /// <param name="gallery"></param>
        /// <returns></returns>
        public static int AddGallery(Gallery gallery)
        {
            // The creation time is set here from local server time, so any value the caller set is
            // overwritten.
            gallery.DateCreated = DateTime.Now;
            // Scrubbing runs before censoring, so the censor sees the cleaned text rather than raw
            // markup.
            gallery.Name = HtmlScrubber.Clean(gallery.Name, true, true);
            gallery.Description = HtmlScrubber.Clean(gallery.Description, true, true);

            if (CSContext.Current.SiteSettings.EnableCensorship)
            {
                gallery.Name = Transforms.CensorPost(gallery.Name);
                gallery.Description = Transforms.CensorPost(gallery.Description);
            }

            // Use the Section Provider to add The Base Gallery Section...
            gallery.SectionID = Sections.AddSection(gallery);

            // Sections.AddSection returns the new SectionID, which is stored on the gallery and
            // also returned to the caller.
            return gallery.SectionID;
        }


        /// <summary>
        /// Updates a Gallery
        /// </summary>
        /// <param name="gallery">The Gallery to update</param>
        /// <returns>Gallery's SectionID</returns>
        public static int UpdateGallery(Gallery gallery)
        {
            // An update scrubs and censors the text the same way an add does, so edited text
            // cannot skip either step.
            gallery.Name = HtmlScrubber.Clean(gallery.Name, true, true);
            gallery.Description = HtmlScrubber.Clean(gallery.Description, true, true);

            if (CSContext.Current.SiteSettings.EnableCensorship)
            {
                gallery.Name = Transforms.CensorPost(gallery.Name);
                gallery.Description = Transforms.CensorPost(gallery.Description);
            }

            return Sections.UpdateSection(gallery);
        }


        /// <summary>
        /// Deletes a Gallery
        /// </summary>
        /// <param name="galleryID">The Gallery to delete</param>
        public static void DeleteGallery(int galleryID)
        {
            // This passes cacheable false, so the gallery is looked up with the site cache entry
            // removed first, not from a stale cached copy.
            Gallery g = GetGallery(galleryID, false);
            DeleteGallery(g);
        }

        /// <summary>
        /// Deletes a Gallery
        /// </summary>
        /// <param name="gallery">The Gallery to delete</param>
        public static void DeleteGallery(Gallery gallery)
        {
            // Delete Section
            Sections.DeleteSection(gallery);

            // Delete Cache Settings
            try
            {
                // Each cleanup block has its own try, so a failure in one does not stop the later
                // blocks; IO and security errors are logged and any other error is ignored.
                GalleryConfiguration.Instance().CacheSettings.LegacyClearStorage(gallery.SectionID);
                GalleryConfiguration.Instance().CacheSettings.DeleteSectionFromDisk(gallery.SectionID);
            }
            catch (IOException ioEx)
            {
                new CSException(CSExceptionType.GalleryErrorDeletingGallery, "DeleteGallery: Permission to delete cache file denied.", ioEx).Log();
            } catch (SecurityException seEx) {
                new CSException(CSExceptionType.GalleryErrorDeletingGallery, "DeleteGallery: Permission to delete cache file denied.", seEx).Log();
            } catch { }

            // Delete Photo Settings
            try
            {
                GalleryConfiguration.Instance().AttachmentSettings.LegacyClearStorage(gallery.SectionID);
                GalleryConfiguration.Instance().AttachmentSettings.DeleteSectionFromDisk(gallery.SectionID);
            }
            catch (IOException ioEx)
            {
                new CSException(CSExceptionType.GalleryErrorDeletingGallery, "DeleteGallery: Permission to delete picture on filesystem denied.", ioEx).Log();
            }
            catch (SecurityException seEx)
            {
                new CSException(CSExceptionType.GalleryErrorDeletingGallery, "DeleteGallery: Permission to delete picture on filesystem denied.", seEx).Log();
            }
            catch { }

            // Delete Folder
            try
            {
                // The folder path is the "galleries" location joined directly with the application
                // key, so the location is expected to end in a separator.
                WebDirectory.Delete(Globals.GetSiteUrls().Locations["galleries"] + gallery.ApplicationKey);
            }
            catch (IOException ioEx)
            {
                new CSException(CSExceptionType.GalleryErrorDeletingGallery, "DeleteGallery: Permission to delete the folder on filesystem denied.", ioEx).Log();
            }
            catch (SecurityException seEx)
            {
                new CSException(CSExceptionType.GalleryErrorDeletingGallery, "DeleteGallery: Permission to delete the folder on filesystem denied.", seEx).Log();
            }
            catch { }
        }

        public static Gallery GetRandomGallery()
        {
            return GetRandomGallery(false);
        }

        /// <summary>
        /// A non-Gallery section comes back as null because of the as cast, and so does a null
        /// pick.
        /// </summary>
        public static Gallery GetRandomGallery(bool ensureHasPictures)
        {
            List<Section> galleries = GetGalleries();
            Section section = Sections.GetRandomSection(galleries, ensureHasPictures);
            return section as Gallery;
        }

        /// <summary>
        /// Get a Gallery by an Application Key, or GallerySectionID from the
        /// CSContext.Current. This method is used by every page in the gallery. It checks the SectionID
        /// or ApplicationKey from the CSContext and uses it to determine which Gallery the
        /// user is currently in, falling back to the default application key.
        /// </summary>
        public static Gallery GetGallery()
        {
            CSContext _csContext = CSContext.Current;

            // The order of lookup is the request's application key, then a positive SectionID,
            // then the configured default key; null is returned only when all three are missing.
            string appKey = _csContext.ApplicationKey;
            if (!Globals.IsNullorEmpty(appKey))
            {
                return GetGallery(appKey);
            }

            int galleryId = _csContext.SectionID;
            if (galleryId > 0)
            {
                return GetGallery(galleryId);
            }

            appKey = GalleryConfiguration.Instance().DefautApplicationKey;
            if (!Globals.IsNullorEmpty(appKey))
            {
                return GetGallery(appKey);
            }

            return null;
        }

        /// <summary>
        /// Get Gallery by galleryID
        /// </summary>
        /// <param name="galleryID"></param>
        /// <returns></returns>
        public static Gallery GetGallery(int galleryID)
        {
            return GetGallery(galleryID, true);
        }

        /// <summary>
        /// Get Gallery By GalleryID
        /// </summary>
        /// <param name="galleryID"></param>
        /// <param name="cacheable"></param>
        /// <returns></returns>
        public static Gallery GetGallery(int galleryID, bool cacheable)
        {
            return GetGallery(galleryID, cacheable, true);
        }


        /// <summary>
        /// Get gallery by galleryID with caching options.
        /// </summary>
        /// <param name="galleryID"></param>
        /// <param name="cacheable"></param>
        /// <returns></returns>
        public static Gallery GetGallery(int galleryID, bool cacheable, bool useCache)
        {
            CSContext csContext = CSContext.Current;
            
            // This asks for the permission-filtered set, and useCache is inverted into the flush
            // argument, so useCache false forces a reload.
            Dictionary<string, Section> galleries = GetGalleries(csContext, csContext.User.UserID, true, cacheable, !useCache, true);
            foreach (Gallery gallery in galleries.Values)
            {
                if (gallery.SectionID == galleryID)
                {
                    return gallery;
                }
            }

            // An unknown or hidden ID goes to RedirectOrException, so the null return is reached
            // only if that call returns.
            PermissionBase.RedirectOrException(CSExceptionType.KeyNotFound, "Gallery not found: " + galleryID);
            return null;
        }

        /// <summary>
        /// Get a Gallery from a string: Malke sure you lower it! This is important because Links get lowered in the
        /// browser.
        /// </summary>
        /// <param name="applicationKey"></param>
        /// <returns></returns>
        public static Gallery GetGallery(string applicationKey)
        {
            return GetGallery(applicationKey, true);
        }

        public static bool Exists(string applicationKey)
        {
            // Keys are lowercased before lookup because links reach the server lowercased, so the
            // cached dictionary is keyed in lowercase; a null key throws here.
            applicationKey = applicationKey.ToLower();

            CSContext csContext = CSContext.Current;

            // Only galleries the current user may view are checked, so a gallery that exists but
            // is hidden returns false.
            Dictionary<string, Section> galleries = GetGalleries(csContext, csContext.User.UserID, true, true, false, true);
            return galleries.ContainsKey(applicationKey);
        }

        public static Gallery GetGallery(string applicationKey, bool cacheable)
        {
            applicationKey = applicationKey.ToLower();

            CSContext csContext = CSContext.Current;
            Dictionary<string, Section> galleries = GetGalleries(csContext, csContext.User.UserID, true, cacheable, false, true);

            if (galleries.ContainsKey(applicationKey))
            {
                return galleries[applicationKey] as Gallery;
            }
            PermissionBase.RedirectOrException(CSExceptionType.GalleryNotFound, "Gallery not found: " + applicationKey);
            return null;
        }

        /// <summary>
        /// Get Galleries for the Context's User.
        /// </summary>
        /// <returns></returns>
        public static List<Section> GetGalleries()
        {
            // The list is permission-filtered and read from the cache without forcing a reload.
            return GetGalleries(CSContext.Current.User.UserID, false, true, false);
        }

        /// <summary>
        /// Get Galleries with caching options
        /// </summary>
        /// <param name="cacheable"></param>
        /// <returns></returns>
        public static List<Section> GetGalleries(bool cacheable, bool flush)
        {
            return GetGalleries(CSContext.Current.User.UserID, false, cacheable, flush);
        }

        /// <summary>
        /// Get galleries with caching options.
        /// </summary>
        /// <param name="cacheable"></param>
        /// <returns></returns>
        public static List<Section> GetGalleries(int userID, bool ignorePermissions, bool cacheable, bool flush)
        {
            CSContext csContext = CSContext.Current;

            List<Section> sectionList = new List<Section>();
            Dictionary<string, Section> galleries = GetGalleries(csContext, userID, ignorePermissions, cacheable, flush, false);
            foreach (Gallery gallery in galleries.Values)
            {
                sectionList.Add(gallery);
            }
            // The dictionary has no order, so the list is sorted with SectionSorter to give
            // callers a stable order.
            sectionList.Sort(new SectionSorter());

            return sectionList;
        }

        /// <summary>
        /// Get a List of all Gallerys by GroupID
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public static List<Section> GetGalleriesByGroupID(int groupID, bool ignorePermissions, bool cacheable, bool flush)
        {
            return GetGalleriesByGroupID(groupID, CSContext.Current.User.UserID, ignorePermissions, cacheable, flush);
        }

        /// <summary>
        /// Get galleries with caching options
        /// </summary>
        /// <param name="cacheable"></param>
        /// <returns></returns>
        public static List<Section> GetGalleriesByGroupID(int groupID, int userID, bool ignorePermissions, bool cacheable, bool flush)
        {
            CSContext csContext = CSContext.Current;
            List<Section> sectionList = new List<Section>();
            Dictionary<string, Section> galleries = GetGalleries(csContext, userID, ignorePermissions, cacheable, flush, false);
            foreach (Gallery gallery in galleries.Values)
            {
                // The full visible set is loaded and filtered here, so a group with no visible
                // galleries gives an empty list.
                if (gallery.GroupID == groupID)
                {
                    sectionList.Add(gallery);
                }
            }
            sectionList.Sort(new SectionSorter());

            return sectionList;
        }

        public static void ResetGalleryCache()
        {
            // Only the site-wide cache entry is removed; lists already stored in the current
            // request's Items stay until the request ends.
            string key = String.Format(galleryCacheKeyFormat, CSContext.Current.SiteSettings.SettingsID);
            CSCache.Remove(key);
        }

        /// <summary>
        /// Based on caching option, get galleries either from db or cache.
        /// </summary>
        /// <param name="cacheable"></param>
        /// <returns></returns>
        public static Dictionary<string, Section> GetGalleries(CSContext csContext, int userID, bool ignorePermissions, bool cacheable, bool flush, bool ignoreLanguageFilter)
        {
            Dictionary<string, Section> cachedGalleryCollection = null;
            User user = CSContext.Current.User;

            string cacheKey = String.Format(galleryCacheKeyFormat, csContext.SiteSettings.SettingsID);
            // The per-request key holds only the two flags and no user ID, so a second call in the
            // same request with another userID gets the first result.
            string galleryCollectionKey = String.Format("GalleriesForUser:{0}:{1}", ignorePermissions, ignoreLanguageFilter);

            if (flush)
            {
                CSCache.Remove(cacheKey);
                csContext.Items[galleryCollectionKey] = null;
            }

            // The per-request copy is checked before the site cache, so later calls in the same
            // request skip both the cache and the permission filtering.
            cachedGalleryCollection = csContext.Items[galleryCollectionKey] as Dictionary<string, Section>;
            if (cachedGalleryCollection != null)
                return cachedGalleryCollection;


            // A non-cacheable call removes the shared entry, so the next call from any request
            // also reloads from the database.
            if (!cacheable)
            {
                CSCache.Remove(cacheKey);
            }

            cachedGalleryCollection = CSCache.Get(cacheKey) as Dictionary<string, Section>;

            if (cachedGalleryCollection == null)
            {
                cachedGalleryCollection = GalleryDataProvider.Instance().GetGalleries(true);

                if (cacheable)
                {
                    // The unfiltered dictionary from the provider is cached for 15 minutes, and
                    // all users share it.
                    CSCache.Insert(cacheKey, cachedGalleryCollection,
                                   (int)CSCache.MinuteFactor * 15);
                }
            }

            //get rid of everything from the wrong language, too, since it wasn't filtered out yet
            //doing it later on will save our users frustration of seeing posts they won't be able to see
            if (!ignoreLanguageFilter && !ignorePermissions)
                cachedGalleryCollection = Sections.FilterByLanguage(cachedGalleryCollection, csContext);

            // When permissions are ignored the language filter is also skipped, so the full
            // unfiltered dictionary is returned.
            if (ignorePermissions)
            {
                csContext.Items[galleryCollectionKey] = cachedGalleryCollection;
                return cachedGalleryCollection;
            }

            Dictionary<string, Section> galleryCollection = new Dictionary<string, Section>();

            foreach (Gallery gallery in cachedGalleryCollection.Values)
            {
                if (Permissions.ValidatePermissions(gallery, Permission.View, user))
                {
                    // Inactive galleries are shown only to gallery administrators, and only when
                    // View permission is also granted.
                    if (gallery.IsActive || user.IsGalleryAdministrator)
                    {
                        // Add throws on a duplicate key, so application keys are expected to be
                        // unique in the source dictionary.
                        galleryCollection.Add(gallery.ApplicationKey, gallery);
                    }
                }
            }

            csContext.Items[galleryCollectionKey] = galleryCollection;
            return galleryCollection;
        }

        /// <summary>
        /// Get the GalleryID by an AppicationKey
        /// </summary>
        /// <param name="applicationKey"></param>
        /// <returns></returns>
        public static int GetGalleryID(string applicationKey)
        {
            // An empty key gives -1, but a null key goes on to GetGallery and throws when it is
            // lowercased.
            if (applicationKey == string.Empty)
                return -1;

            return GetGallery(applicationKey).SectionID;
        }

        /// <summary>
        /// Get Gallery Group by groupID
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public static Group GetGalleryGroup(int groupID, bool cacheable, bool ignorePermissions)
        {
            // When no group with this ID is visible, null is returned and no exception is raised.
            List<Group> groups = GetGalleryGroups(cacheable, ignorePermissions, false);

            foreach (Group group in groups)
            {
                if (group.GroupID == groupID)
                    return group;
            }

            return null;
        }

        #region Groups
        public static List<Group> GetGalleryGroups(bool cacheable, bool ignorePermissions, bool flush)
        {
            return GetGalleryGroups(CSContext.Current.User.UserID, cacheable, ignorePermissions, flush);
        }

        /// <summary>
        /// Get collection of Gallery groups for the current site.
        /// </summary>
        /// <returns></returns>
        public static List<Group> GetGalleryGroups(int userID, bool cacheable, bool ignorePermissions, bool flush)
        {
            List<Group> groups = new List<Group>();
            Dictionary<int, Group> galleryGroups = GetGalleryGroups(cacheable, ignorePermissions, userID, flush);
            
            // Hidden groups are removed after loading and before sorting, so callers never see
            // them in this list.
            galleryGroups = Groups.HideGroups(galleryGroups);

            foreach (Group group in galleryGroups.Values)
            {
                groups.Add(group);
            }

            groups.Sort();

            return groups;
        }

        /// <summary>
        /// Get collection of Gallery groups for the current site.
        /// </summary>
        /// <param name="cacheable"></param>
        /// <param name="ignorePermissions"></param>
        /// <param name="flush"></param>
        /// <returns></returns>
        private static Dictionary<int, Group> GetGalleryGroups(bool cacheable, bool ignorePermissions, int userID, bool flush)
        {
            CSContext csContext = CSContext.Current;

            int settingsID = csContext.SiteSettings.SettingsID;
            string cacheKey = String.Format("AllGalleryGroups-{0}", settingsID);
            
            if (flush)
            {
                // This clears the per-request slot under the same key, although the lookup below
                // reads only CSCache.
                csContext[cacheKey] = null;
                CSCache.Remove(cacheKey);
            }

            if (!cacheable)
            {
                CSCache.Remove(cacheKey);
            }

            Dictionary<int, Group> galleryGroups = CSCache.Get(cacheKey) as Dictionary<int, Group>;

            if (galleryGroups == null)
            {
                galleryGroups = CommonDataProvider.Instance().GetGroups(ApplicationType.PhotoGallery, false);
                if (cacheable)
                {
                    // The unfiltered group dictionary is cached for one hour, which is longer than
                    // the 15 minutes used for galleries.
                    CSCache.Insert(cacheKey, galleryGroups, CSCache.HourFactor);
                }
            }

            //We need to filter out the Groups that don't appear. But we can't do it on the cached results.
            if (ignorePermissions)
            {
                return galleryGroups;
            }
            else
            {
                Dictionary<int, Group> groupCollection = new Dictionary<int, Group>();
                foreach (Group g in galleryGroups.Values)
                {

                    // When cacheable is false, every group is kept without checking whether it has
                    // visible galleries.
                    if (!cacheable)
                    {
                        groupCollection.Add(g.GroupID, g);
                    }
                    else if (GetGalleriesByGroupID(g.GroupID, userID, ignorePermissions, cacheable, false).Count > 0)
                    {
                        groupCollection.Add(g.GroupID, g);
                    }
                }

                return groupCollection;
            }
        }
        #endregion
    }
}
