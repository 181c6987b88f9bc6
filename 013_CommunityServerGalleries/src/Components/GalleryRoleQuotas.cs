using System;
using System.Collections;
using System.Web;

using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Galleries.Components
{
    /// <summary>
    /// Create, update and delete Gallery Role Quota
    /// </summary>
    public class GalleryRoleQuotas
    {
        static string cacheKey = "Gallery-RoleQuotas";

        private GalleryRoleQuotas()
        {
        }

        /// <summary>
        /// Returns the role quotas from the database or lets the 
        /// cache supply them.
        /// </summary>
        public static ArrayList GetRoleQuotas()
        {
            // The quota list is cached for ten minutes; a null result from the provider is not
            // cached, so every call goes back to the database.
            ArrayList gqs = CSCache.Get(cacheKey) as ArrayList;

            if (gqs == null)
            {
                gqs = GalleryDataProvider.Instance().GetRoleQuotas();
                if (gqs != null)
                {
                    CSCache.Insert(cacheKey, gqs, 10 * CSCache.MinuteFactor);
                }
            }

            return gqs;
        }

        /// <summary>
        /// Returns the quota of a role from the database or lets the 
        /// cache supply it.
        /// </summary>
        public static GalleryRoleQuota GetRoleQuota(Guid roleID)
        {
            ArrayList gqs = GetRoleQuotas();
            return GetRoleQuota(roleID, gqs);
        }

        /// <summary>
        /// Gets the role quota.
        /// </summary>
        /// <param name="roleID">The role ID.</param>
        /// <param name="roleQuotas">The role quotas.</param>
        private static GalleryRoleQuota GetRoleQuota(Guid roleID, ArrayList roleQuotas)
        {
            // Returns the first matching quota, or null when the role has none.
            foreach (GalleryRoleQuota grq in roleQuotas)
            {
                if (grq.RoleID == roleID) return grq;
            }

            return null;
        }

        /// <summary>
        /// Updates the role quota.
        /// </summary>
        /// <param name="quota">The quota.</param>
        public static void UpdateRoleQuota(GalleryRoleQuota quota)
        {
            // Setting both quotas to -1 means no limit, so the row is deleted rather than stored.
            if (quota.ImageQuota == -1 && quota.DiskQuota == -1)
            {
                //delete
                CreateUpdateDeleteRoleQuota(quota, DataProviderAction.Delete);
            }
            else
            {
                CreateUpdateDeleteRoleQuota(quota, DataProviderAction.Update);
            }
        }

        /// <summary>
        /// Creates the update delete role quota.
        /// </summary>
        /// <param name="quota">The quota.</param>
        /// <param name="action">The action.</param>
        private static void CreateUpdateDeleteRoleQuota(GalleryRoleQuota quota, DataProviderAction action)
        {
            // The cache is cleared before the database write, so the next read reloads the changed
            // quotas.
            CSCache.Remove(cacheKey);
            GalleryDataProvider dp = GalleryDataProvider.Instance();
            dp.CreateUpdateDeleteGalleryRoleQuota(quota, action);
        }

        /// <summary>
        /// Exists
        /// </summary>
        public static bool Exists(Guid roleID)
        {
            ArrayList roleQuotas = GetRoleQuotas();
            foreach (GalleryRoleQuota grq in roleQuotas)
            {
                if (grq.RoleID == roleID) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a section's quota based on user's roles
        /// </summary>
        public static int GetMaxRoleQuota(Section section, GalleryQuotaType quotaType)
        {
            // -1 is returned when the section has no owners, no owner is found, or no owner role
            // has a positive quota.
            int result = -1;
            ArrayList roles = new ArrayList();
            ArrayList userRoles;
            ArrayList roleQuotas = GetRoleQuotas();
            // Roles of all owners are merged, so a gallery shared by several owners gets the most
            // generous quota among them.
            if (section.OwnerArray.Length > 0)
            {
                //build list of roles for ALL owners
                foreach (string owner in section.OwnerArray)
                {
                    User user = Users.FindUserByUsername(owner);
                    if (user != null)
                    {
                        userRoles = Roles.GetRoles(user.Username, true);
                        foreach (Role role in userRoles)
                        {
                            if (!roles.Contains(role)) roles.Add(role);
                        }
                    }
                }

                //find max
                GalleryRoleQuota grq;
                foreach (Role role in roles)
                {
                    if (Exists(role.RoleID))
                    {
                        grq = GetRoleQuota(role.RoleID, roleQuotas);
                        if (quotaType == GalleryQuotaType.DiskSpace)
                        {
                            // Only positive values count; for example, owner roles with disk
                            // quotas 0, 50 and 200 give 200.
                            if (grq.DiskQuota > result && grq.DiskQuota > 0) result = grq.DiskQuota;
                        }
                        else
                        {
                            if (grq.ImageQuota > result && grq.ImageQuota > 0) result = grq.ImageQuota;
                        }
                    }
                }
            }

            return result;
        }
    }
}
