/*
 * Holds per-role gallery limits: an image quota and a disk quota for the role with the given Guid,
 * and the role's name looked up when the object is built.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Galleries.Components
{
    public class GalleryRoleQuota
    {
        #region Constructors

        /// <summary>
        /// Copies the role's name only when Roles.GetRole finds it; otherwise Name stays null.
        /// RoleID is always set, and both quotas start at -1 until assigned.
        /// </summary>
        public GalleryRoleQuota(Guid id)
        {
            Role role = Roles.GetRole(id);
            if (role != null)
            {
                name = role.Name;
            }
            roleID = id;
            imageQuota = -1;
            diskQuota = -1;
        }

        #endregion

        #region Properties

        private Guid roleID;
        public Guid RoleID
        {
            get { return roleID; }
            set { roleID = value; }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private int imageQuota;
        public int ImageQuota
        {
            get { return imageQuota; }
            set { imageQuota = value; }
        }

        private int diskQuota;
        public int DiskQuota
        {
            get { return diskQuota; }
            set { diskQuota = value; }
        }
        
        #endregion
    }
}
