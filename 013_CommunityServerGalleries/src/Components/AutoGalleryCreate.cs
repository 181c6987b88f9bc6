/*
 * When the application saves a newly created user and the gallery configuration turns on automatic
 * creation, a gallery named after that user is made for them. Init subscribes the handler. The
 * handler gets an application key from the username and stops if the key is empty or already used.
 * It picks a group and stops if none exists. It then adds the gallery, fills the user's empty web
 * gallery field, and may create the gallery's folder, logging IO and security failures.
 */
using System;
using System.Xml;
using CommunityServer.Components;

namespace CommunityServer.Galleries.Components
{
    /// <summary>
    /// AutoGalleryCreate
    /// </summary>
    public class AutoGalleryCreate : ICSModule
    {
        /// <summary>
        /// Init
        /// </summary>
        public void Init(CSApplication csa, XmlNode node)
        {
            // After this subscription, every later user save runs csa_PostUserUpdate, so Init must
            // run before users are created for galleries to appear.
            csa.PostUserUpdate += new CSUserEventHandler(csa_PostUserUpdate);

        }
        /// <summary>
        /// csa_PostUserUpdate
        /// </summary>
        private void csa_PostUserUpdate(User user, CSEventArgs e)
        {
            // Only newly created users qualify, so edits to existing users never create a gallery.
            if (user != null && e.State == ObjectState.Create)
            {
                GalleryConfiguration config = GalleryConfiguration.Instance();
                if (config.AutoCreateGallery)
                {
                    string applicationKey = null;
                    CSContext csContext = CSContext.Current;

                    // Only the key written to the out parameter is used afterwards.
                    Globals.ValidateApplicationKey(user.Username, out applicationKey);

                    // An empty key, or one an existing gallery already holds, ends the handler, so
                    // no user gets a second gallery under the same key.
                    if (Globals.IsNullorEmpty(applicationKey) || Galleries.Exists(applicationKey))
                        return;

                    Gallery gallery = new Gallery();
                    gallery.ApplicationKey = applicationKey;

                    int groupID = config.DefaultGroupID;
                    // A default group ID of zero or below counts as unset, and the first group
                    // from GetGroups is taken instead; for example, a default of 0 with groups 7
                    // and 9 gives 7.
                    if (groupID <= 0)
                    {
                        System.Collections.Generic.List<Group> groups = GalleryGroups.GetGroups(true, false, false);
                        if (groups.Count > 0) groupID = groups[0].GroupID;
                    }

                    // With no usable default and no groups at all, the user gets no gallery.
                    if (groupID <= 0)
                        return;

                    gallery.GroupID = groupID;
                    gallery.Name = user.Username;
                    gallery.IsActive = true;
                    gallery.SettingsID = csContext.SiteSettings.SettingsID;
                    gallery.ApplicationType = ApplicationType.Gallery;
                    gallery.DateCreated = DateTime.Now;
                    gallery.Owners = user.Username;
                    gallery.IsSearchable = true;
                    gallery.EnableRss = true;

                    // The section ID returned by AddGallery is stored on the object before its Url
                    // is read below.
                    gallery.SectionID = Galleries.AddGallery(gallery);

                    // Only an empty web gallery value is filled, so a value the user already has
                    // is kept.
                    if (Globals.IsNullorEmpty(user.Profile.WebGallery))
                        user.Profile.WebGallery = Globals.FullPath(gallery.Url);

                    try
                    {
                        // Folder creation is optional, and a failure here does not remove the
                        // gallery already added.
                        if (GalleryConfiguration.Instance().CreateGalleryDirectories)
                        {
                            WebDirectory.Create(Globals.GetSiteUrls().Locations["galleries"] + gallery.ApplicationKey);
                        }
                    }
                    catch (System.IO.IOException iex)
                    {
                        new CSException(CSExceptionType.FileUploadUnknownError, "CreateGallery: Permission to add the folder on filesystem denied.", iex).Log();
                    }
                    catch (System.Security.SecurityException sex)
                    {
                        new CSException(CSExceptionType.FileUploadUnknownError, "CreateGallery: Permission to add the folder on filesystem denied.", sex).Log();
                    }
                    catch { }

                    Galleries.GetGalleries(csContext.User.UserID, true, true, true);
                }
            }

        }

    }
}
