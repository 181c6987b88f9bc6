/*
 * Converts role permissions for blogs, forums and media galleries between the CommunityServer
 * domain objects and the serialized objects the web services send and receive. For output, the
 * per-section list methods load the stored permissions and add blank entries for roles that have
 * none. They then sort the list, drop hidden roles and serialize each entry with an endpoint URL,
 * turning every unset bit into a deny. For input, a serialized permission is matched to the stored
 * permission for its section and role name, falling back to section -1 and then to a blank object.
 * Its null bits are filled from that match, and a new domain object is built from the result. Bits
 * on the serialized side are tri-state, where null means not given, and both fill helpers change
 * the passed object in place.
 */
using System;
using System.Collections;
using CommunityServer.Components;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.Blogs.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.WebServices.Serialization.Blogs;
using CommunityServer.WebServices.Serialization.Forums;
using CommunityServer.WebServices.Serialization.MediaGalleries;

namespace CommunityServer.WebServices.Services.Common.Base
{
    /// <summary>
    /// Only static conversion helpers, so calls share no instance state; they read
    /// CSContext.Current and the permission and role stores.
    /// </summary>
    public class Permissions
    {
        /// <summary>
        /// Private so the class is never created; every member is used through the type.
        /// </summary>
        private Permissions()
        {
        }

        /// <summary>
        /// Fills a new blog-typed object through GetPermissions; the cast back holds because
        /// GetPermissions returns the same instance it was given.
        /// </summary>
        public static BlogPermissionSerialized GetBlogPermissions(PermissionBase permissionBase, string restUrl)
        {
            var permission = new BlogPermissionSerialized();
            permission = (BlogPermissionSerialized)GetPermissions(permissionBase, restUrl, permission);
            return (permission);
        }

        /// <summary>
        /// Forum counterpart of GetBlogPermissions above, with the same cast reasoning.
        /// </summary>
        public static ForumPermissionSerialized GetForumPermissions(PermissionBase permissionBase, string restUrl)
        {
            var permission = new ForumPermissionSerialized();
            permission = (ForumPermissionSerialized)GetPermissions(permissionBase, restUrl, permission);
            return (permission);
        }

        /// <summary>
        /// Media gallery counterpart of GetBlogPermissions above, with the same cast reasoning.
        /// </summary>
        public static MediaGalleryPermissionSerialized GetMediaGalleryPermissions(PermissionBase permissionBase, string restUrl)
        {
            var permission = new MediaGalleryPermissionSerialized();
            permission = (MediaGalleryPermissionSerialized)GetPermissions(permissionBase, restUrl, permission);
            return (permission);
        }

        /// <summary>
        /// Copies both masks, role name, role id and the Implied flag from the domain permission,
        /// records restUrl as the endpoint, and returns the passed object after filling it. A null
        /// permissionBase raises ArgumentException before anything is written.
        /// </summary>
        public static BasePermissionSerialized GetPermissions(PermissionBase permissionBase, string restUrl, BasePermissionSerialized permission)
        {
            if (permissionBase == null)
                throw new ArgumentException("permissionBase cannot be null", "permissionBase");

            permission.AllowMask = permissionBase.AllowMask;
            permission.DenyMask = permissionBase.DenyMask;
            permission.RoleName = permissionBase.Name;
            permission.RoleId = permissionBase.RoleID;
            permission.Implied = permissionBase.Implied;
            permission.Endpoint = restUrl;

            // Runs after the masks are copied, so it only touches bits that still read as null;
            // the outgoing object then has no unspecified bits.
            NullsToDeny(permission);

            return (permission);
        }

        /// <summary>
        /// Builds a weblog permission to save from a serialized one. It looks up the stored
        /// permission for the DTO's section and role name, so SectionId must be set. Bits the DTO
        /// leaves null are copied from that match, and then ids, name and masks go into a fresh
        /// object. For example, if the DTO leaves a bit null and the stored permission allows it,
        /// the result allows it. The caller's DTO is changed in place.
        /// </summary>
        public static WeblogPermission GetWeblogPermission(BasePermissionSerialized permission)
        {
            WeblogPermission oldPermission = GetWeblogPermission(permission.SectionId.Value, permission.RoleName);
            WeblogPermission permissionObject = new WeblogPermission();
            if (oldPermission != null)
                MergeNulls(permission, oldPermission);
            else
                NullsToDeny(permission);

            // SettingsID comes from the current request context and not from the DTO, so the saved
            // permission belongs to the site handling the call.
            permissionObject.SettingsID = CSContext.Current.SettingsID;
            permissionObject.ApplicationType = CommunityServer.Components.ApplicationType.Weblog;
            permissionObject.SectionID = permission.SectionId.Value;
            permissionObject.Name = permission.RoleName;
            permissionObject.RoleID = permission.RoleId;
            permissionObject.AllowMask = permission.AllowMask;
            permissionObject.DenyMask = permission.DenyMask;
            return (permissionObject);
        }

        /// <summary>
        /// Calls the single-argument overload first, which already fills the DTO's null bits in
        /// place and returns a built permission. That result then acts as the source for a second
        /// merge before the fields are copied again into a new object.
        /// </summary>
        public static WeblogPermission GetWeblogPermission(BasePermissionSerialized permission, string restUrl)
        {
            WeblogPermission oldPermission = GetWeblogPermission(permission);
            WeblogPermission permissionObject = new WeblogPermission();

            if (oldPermission != null)
                MergeNulls(permission, oldPermission);
            else
                NullsToDeny(permission);

            permissionObject.SettingsID = CSContext.Current.SettingsID;
            permissionObject.ApplicationType = CommunityServer.Components.ApplicationType.Weblog;
            permissionObject.SectionID = permission.SectionId.Value;
            permissionObject.Name = permission.RoleName;
            permissionObject.RoleID = permission.RoleId;
            permissionObject.AllowMask = permission.AllowMask;
            permissionObject.DenyMask = permission.DenyMask;

            return (permissionObject);
        }

        /// <summary>
        /// Forum version of the single-argument weblog conversion: same lookup, merge and field
        /// copy, with ApplicationType.Forum.
        /// </summary>
        public static ForumPermission GetForumPermission(BasePermissionSerialized permission)
        {
            ForumPermission oldPermission = GetForumPermission(permission.SectionId.Value, permission.RoleName);
            ForumPermission permissionObject = new ForumPermission();
            if (oldPermission != null)
                MergeNulls(permission, oldPermission);
            else
                NullsToDeny(permission);

            permissionObject.SettingsID = CSContext.Current.SettingsID;
            permissionObject.ApplicationType = CommunityServer.Components.ApplicationType.Forum;
            permissionObject.SectionID = permission.SectionId.Value;
            permissionObject.Name = permission.RoleName;
            permissionObject.RoleID = permission.RoleId;
            permissionObject.AllowMask = permission.AllowMask;
            permissionObject.DenyMask = permission.DenyMask;
            return (permissionObject);
        }

        /// <summary>
        /// Forum version of the weblog overload that takes restUrl, with the same two-stage merge.
        /// </summary>
        public static ForumPermission GetForumPermission(BasePermissionSerialized permission, string restUrl)
        {
            ForumPermission oldPermission = GetForumPermission(permission);
            ForumPermission permissionObject = new ForumPermission();

            if (oldPermission != null)
                MergeNulls(permission, oldPermission);
            else
                NullsToDeny(permission);

            permissionObject.SettingsID = CSContext.Current.SettingsID;
            permissionObject.ApplicationType = CommunityServer.Components.ApplicationType.Forum;
            permissionObject.SectionID = permission.SectionId.Value;
            permissionObject.Name = permission.RoleName;
            permissionObject.RoleID = permission.RoleId;
            permissionObject.AllowMask = permission.AllowMask;
            permissionObject.DenyMask = permission.DenyMask;

            return (permissionObject);
        }

        /// <summary>
        /// Media gallery version of the single-argument weblog conversion, using the gallery lookup
        /// for the stored match.
        /// </summary>
        public static MediaGalleryPermission GetMediaGalleryPermission(BasePermissionSerialized permission)
        {
            MediaGalleryPermission oldPermission = GetMediaGalleryPermission(permission.SectionId.Value, permission.RoleName);
            MediaGalleryPermission permissionObject = new MediaGalleryPermission();
            if (oldPermission != null)
                MergeNulls(permission, oldPermission);
            else
                NullsToDeny(permission);

            permissionObject.SettingsID = CSContext.Current.SettingsID;
            permissionObject.ApplicationType = CommunityServer.Components.ApplicationType.Weblog;
            permissionObject.SectionID = permission.SectionId.Value;
            permissionObject.Name = permission.RoleName;
            permissionObject.RoleID = permission.RoleId;
            permissionObject.AllowMask = permission.AllowMask;
            permissionObject.DenyMask = permission.DenyMask;
            return (permissionObject);
        }

        /// <summary>
        /// Media gallery version of the weblog overload that takes restUrl, with the same two-stage
        /// merge.
        /// </summary>
        public static MediaGalleryPermission GetMediaGalleryPermission(BasePermissionSerialized permission, string restUrl)
        {
            MediaGalleryPermission oldPermission = GetMediaGalleryPermission(permission);
            MediaGalleryPermission permissionObject = new MediaGalleryPermission();

            if (oldPermission != null)
                MergeNulls(permission, oldPermission);
            else
                NullsToDeny(permission);

            permissionObject.SettingsID = CSContext.Current.SettingsID;
            permissionObject.ApplicationType = CommunityServer.Components.ApplicationType.Weblog;
            permissionObject.SectionID = permission.SectionId.Value;
            permissionObject.Name = permission.RoleName;
            permissionObject.RoleID = permission.RoleId;
            permissionObject.AllowMask = permission.AllowMask;
            permissionObject.DenyMask = permission.DenyMask;

            return (permissionObject);
        }

        /// <summary>
        /// For each named Permission value except Undefined, a bit the DTO leaves null takes the
        /// value the existing permission gives for that bit, and bits the DTO already sets are
        /// kept. Example: the DTO sets A to true and leaves B null, while the existing permission
        /// has A false and B true; the DTO ends with A true and B true. existingPermission must not
        /// be null.
        /// </summary>
        private static void MergeNulls(BasePermissionSerialized permission, PermissionBase existingPermission)
        {
            // Every name of the core Permission enum is walked; aliases give the same bit again.
            string[] names = Enum.GetNames(typeof(CommunityServer.Components.Permission));
            for (int index = 0; index < names.Length; index++)
            {
                string name = names[index];

                // Parsing the name back gives the enum value to test; when an alias yields a bit
                // already visited, the null check below makes the second visit change nothing.
                CommunityServer.Components.Permission permissionBit = (CommunityServer.Components.Permission)Enum.Parse(typeof(CommunityServer.Components.Permission), name);

                // Undefined is skipped, so it is never read or written as a bit.
                if (permissionBit != CommunityServer.Components.Permission.Undefined)
                {
                    if (null == permission.GetBit(permissionBit))
                    {
                        permission.SetBit(permissionBit, existingPermission.GetBit(permissionBit));
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as MergeNulls but with no source: each bit left null becomes false and set
        /// bits are kept. Example: A true and B null become A true and B false.
        /// </summary>
        private static void NullsToDeny(BasePermissionSerialized permission)
        {
            foreach (string name in Enum.GetNames(typeof(CommunityServer.Components.Permission)))
            {
                CommunityServer.Components.Permission permissionBit = (CommunityServer.Components.Permission)Enum.Parse(typeof(CommunityServer.Components.Permission), name);

                if (permissionBit != CommunityServer.Components.Permission.Undefined)
                {
                    if (null == permission.GetBit(permissionBit))
                    {
                        permission.SetBit(permissionBit, false);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the stored weblog permission for a role name. It tries the given section first,
        /// then section -1, and if neither exists it creates a new object holding only the role id,
        /// the current SettingsID and the role name, so the result is never null. The role name
        /// must resolve through Roles.GetRole, because its RoleID is read straight away. Example:
        /// if section 12 has nothing for the role but -1 does, the -1 entry is returned.
        /// </summary>
        public static WeblogPermission GetWeblogPermission(int sectionID, string roleName)
        {
            Role role = Roles.GetRole(roleName);
            WeblogPermission permission = WeblogPermissions.GetBlogPermission(sectionID, role.RoleID);
            if (permission == null)
                permission = WeblogPermissions.GetBlogPermission(-1, role.RoleID);

            if (permission == null)
            {
                // SectionID and all bits are left at their defaults on this blank object.
                permission = new WeblogPermission();

                permission.RoleID = role.RoleID;
                permission.SettingsID = CSContext.Current.SettingsID;
                permission.Name = role.Name;
            }
            return permission;
        }

        /// <summary>
        /// Forum lookup with the same order: given section, section -1, then a blank
        /// ForumPermission.
        /// </summary>
        public static ForumPermission GetForumPermission(int sectionID, string roleName)
        {
            Role role = Roles.GetRole(roleName);
            ForumPermission permission = ForumPermissions.GetForumPermission(sectionID, role.RoleID);
            if (permission == null)
                permission = ForumPermissions.GetForumPermission(-1, role.RoleID);

            if (permission == null)
            {
                permission = new ForumPermission();

                permission.RoleID = role.RoleID;
                permission.SettingsID = CSContext.Current.SettingsID;
                permission.Name = role.Name;
            }
            return permission;
        }

        /// <summary>
        /// Media gallery lookup with the same order: given section, section -1, then a blank
        /// MediaGalleryPermission.
        /// </summary>
        public static MediaGalleryPermission GetMediaGalleryPermission(int sectionID, string roleName)
        {
            Role role = Roles.GetRole(roleName);
            MediaGalleryPermission permission = MediaGalleryPermissions.GetMediaGalleryPermission(sectionID, role.RoleID);
            if (permission == null)
                permission = MediaGalleryPermissions.GetMediaGalleryPermission(-1, role.RoleID);

            if (permission == null)
            {
                permission = new MediaGalleryPermission();

                permission.RoleID = role.RoleID;
                permission.SettingsID = CSContext.Current.SettingsID;
                permission.Name = role.Name;
            }
            return permission;
        }

        //Takes in a current ArrayList of Permissions and returns all the Missing ones (still an ArrayList of Permissions)
        public static ArrayList GetMissingPermissions(ArrayList currentPermissions, ApplicationType appType)
        {
            //We're going to use a HashTable but it's really more like an Array
            Hashtable Permissions = new Hashtable();
            // Entries are keyed by RoleIDString. Hashtable.Add throws on a duplicate key, so
            // currentPermissions may hold at most one entry per role.
            foreach (PermissionBase permission in currentPermissions)
            {
                Permissions.Add(permission.RoleIDString, permission);
            }

            Guid TempGuid = new Guid();
            //Now iterate over the roles to get the ones we don't have
            foreach (string RoleID in CommunityServer.Components.Roles.GetRoleIDs())
            {
                //We don't have one, time to make new ones
                if (Permissions[RoleID] == null)
                {
                    // The string id is parsed into TempGuid, and a result equal to Guid.Empty is
                    // skipped, so no entry is made for it.
                    CommunityServer.Components.Globals.TryParseGuid(RoleID, out TempGuid);
                    if (TempGuid != Guid.Empty)
                    {
                        int SettingsId = CSContext.Current.SettingsID;
                        // The blank entry takes its display name from the role looked up by Guid.
                        string Name = CommunityServer.Components.Roles.GetRole(TempGuid).Name;
                        // Only Weblog, Forum and Gallery create entries; for any other appType,
                        // missing roles stay missing.
                        switch (appType)
                        {

                            case CommunityServer.Components.ApplicationType.Weblog:
                                // New entries carry only role id, SettingsID and name, with no
                                // section id or bits set.
                                WeblogPermission webloggPermission = new WeblogPermission();
                                webloggPermission.RoleID = TempGuid;
                                webloggPermission.SettingsID = SettingsId;
                                webloggPermission.Name = Name;
                                Permissions.Add(RoleID, webloggPermission);

                                break;

                            case CommunityServer.Components.ApplicationType.Forum:
                                ForumPermission forumPermission = new ForumPermission();
                                forumPermission.SettingsID = SettingsId;
                                forumPermission.Name = Name;
                                forumPermission.RoleID = TempGuid;
                                Permissions.Add(RoleID, forumPermission);

                                break;

                            case CommunityServer.Components.ApplicationType.Gallery:
                                MediaGalleryPermission galleryPermission = new MediaGalleryPermission();
                                galleryPermission.SettingsID = SettingsId;
                                galleryPermission.Name = Name;
                                galleryPermission.RoleID = TempGuid;
                                Permissions.Add(RoleID, galleryPermission);

                                break;

                            default:
                                break;

                        }
                    }
                }
            }

            // Hashtable.Values has no defined order, so callers sort the result. Example: with 3
            // roles and 2 stored entries, 3 permissions come back.
            return new ArrayList(Permissions.Values);
        }

        /// <summary>
        /// Produces the blog permission list for one section: load, pad missing roles, sort, filter
        /// hidden roles, then serialize each entry with its endpoint.
        /// </summary>
        public static BlogPermissionListSerialized GetBlogPermissions(int sectionID)
        {

            ServiceUrls serviceUrls = new ServiceUrls(CSContext.Current.FullSiteUrl);

            ArrayList permissions = WeblogPermissions.GetBlogPermissions(sectionID);
            // Padding runs only when the stored count differs from the role count. For example, 4
            // roles with 3 stored entries gain a blank one for the missing role, while equal
            // counts skip padding.
            if (permissions.Count != CommunityServer.Components.Roles.GetRoleIDs().Length)
                permissions = GetMissingPermissions(permissions, ApplicationType.Weblog);

            // Sorting gives a fixed output order whether or not the list was rebuilt from the
            // unordered Hashtable.
            permissions.Sort(new PermissionsSorter());

            var permissionListSerialized = new BlogPermissionListSerialized();
            // Each element is cast to WeblogPermission; padding with ApplicationType.Weblog
            // creates that type.
            foreach (WeblogPermission weblogPermission in permissions)
            {
                // Roles whose name is in HiddenRoles are left out of the result.
                if (!CommunityServer.Components.Permissions.HiddenRoles.Contains(weblogPermission.Name))
                {
                    // Implied entries point at the role's default-permissions URL and others at
                    // the section-specific URL; the role name is lowercased in both.
                    if (weblogPermission.Implied)
                        permissionListSerialized.Add(GetBlogPermissions(weblogPermission, serviceUrls.BlogDefaultPermissionsUrl(weblogPermission.Name.ToLower())));
                    else
                        permissionListSerialized.Add(GetBlogPermissions(weblogPermission, serviceUrls.BlogPermissionsUrl(sectionID, weblogPermission.Name.ToLower())));
                }

            }

            return (permissionListSerialized);
        }

        /// <summary>
        /// Forum version of the section list: same padding, sort, hidden-role filter and URL
        /// choice, using the forum URLs.
        /// </summary>
        public static ForumPermissionListSerialized GetForumPermissions(int sectionID)
        {

            ServiceUrls serviceUrls = new ServiceUrls(CSContext.Current.FullSiteUrl);

            ArrayList permissions = CommunityServer.Discussions.Components.ForumPermissions.GetForumPermissions(sectionID);
            if (permissions.Count != CommunityServer.Components.Roles.GetRoleIDs().Length)
                permissions = GetMissingPermissions(permissions, ApplicationType.Forum);

            // Same sort as the blog list, for a fixed order of forum entries.
            permissions.Sort(new PermissionsSorter());

            var permissionListSerialized = new ForumPermissionListSerialized();
            foreach (ForumPermission forumPermission in permissions)
            {
                if (!CommunityServer.Components.Permissions.HiddenRoles.Contains(forumPermission.Name))
                {
                    // Implied forum entries get the default URL; the others get the URL for this
                    // section.
                    if (forumPermission.Implied)
                        permissionListSerialized.Add(GetForumPermissions(forumPermission, serviceUrls.ForumDefaultPermissionsUrl(forumPermission.Name.ToLower())));
                    else
                        permissionListSerialized.Add(GetForumPermissions(forumPermission, serviceUrls.ForumPermissionsUrl(sectionID, forumPermission.Name.ToLower())));
                }

            }

            return (permissionListSerialized);
        }

        /// <summary>
        /// Media gallery version of the section list, padding with ApplicationType.Gallery so each
        /// element is a MediaGalleryPermission.
        /// </summary>
        public static MediaGalleryPermissionListSerialized GetMediaGalleryPermissions(int sectionID)
        {

            ServiceUrls serviceUrls = new ServiceUrls(CSContext.Current.FullSiteUrl);

            ArrayList permissions = CommunityServer.MediaGalleries.Components.MediaGalleryPermissions.GetMediaGalleryPermissions(sectionID);
            if (permissions.Count != CommunityServer.Components.Roles.GetRoleIDs().Length)
                permissions = GetMissingPermissions(permissions, ApplicationType.Gallery);

            permissions.Sort(new PermissionsSorter());

            var permissionListSerialized = new MediaGalleryPermissionListSerialized();
            foreach (MediaGalleryPermission mediaGalleryPermission in permissions)
            {
                if (!CommunityServer.Components.Permissions.HiddenRoles.Contains(mediaGalleryPermission.Name))
                {
                    // Implied gallery entries get the default URL; the others get the URL for this
                    // section.
                    if (mediaGalleryPermission.Implied)
                        permissionListSerialized.Add(GetMediaGalleryPermissions(mediaGalleryPermission, serviceUrls.MediaGalleryDefaultPermissionsUrl(mediaGalleryPermission.Name.ToLower())));
                    else
                        permissionListSerialized.Add(GetMediaGalleryPermissions(mediaGalleryPermission, serviceUrls.MediaGalleryPermissionsUrl(sectionID, mediaGalleryPermission.Name.ToLower())));
                }

            }

            return (permissionListSerialized);
        }

    }
}
