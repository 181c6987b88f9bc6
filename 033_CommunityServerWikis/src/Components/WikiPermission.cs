/*
 * Holds one role's wiki permissions as a pair of allow and deny bit masks over the Permission
 * enum. Each boolean property tests one flag through GetBit, SetBit moves flags between the masks,
 * and Merge folds another role's masks into this one. Equality compares the role name and the
 * effective value of every flag.
 */
using CommunityServer.Components;
using System;
using System.Data.SqlClient;

namespace CommunityServer.Wikis.Components
{
    /// <summary>
    /// Summary description for WikiPermission.
    /// </summary>
    public class WikiPermission
    {
        private Guid _roleId;
        private string _roleName;
        private int _wikiId;
        private Permission _allowMask;
        private Permission _denyMask;
        private bool _implied;

        /// <summary>
        /// A fresh instance allows nothing, denies every bit and is marked implied.
        /// </summary>
        public WikiPermission()
        {
            _allowMask = 0;
            _denyMask = unchecked((Permission)0xffffffffffffffff);
            _implied = true;
        }

        public WikiPermission(Guid roleId, string roleName, Permission allowMask, Permission denyMask, bool implied, int wikiId)
        {
            _roleId = roleId;
            _roleName = roleName;
            _allowMask = allowMask;
            _denyMask = denyMask;
            _implied = implied;
            _wikiId = wikiId;
        }

        public virtual bool View { get { return GetBit(Permission.View); } }
        public virtual bool Read { get { return GetBit(Permission.Read); } }

        public virtual bool Create { get { return GetBit(Permission.Create); } }
        public virtual bool Comment { get { return GetBit(Permission.Comment); } }
        public virtual bool Edit { get { return GetBit(Permission.Edit); } }
        public virtual bool Delete { get { return GetBit(Permission.Delete); } }
        public virtual bool Lock { get { return GetBit(Permission.Lock); } }
        public virtual bool Move { get { return GetBit(Permission.Move); } }
        public virtual bool Moderate { get { return GetBit(Permission.Moderate); } }

        public virtual bool Administer { get { return GetBit(Permission.Administer); } }

        public Guid RoleId { get { return _roleId; } set { _roleId = value; } }
        public string RoleName { get { return _roleName; } set { _roleName = value; } }
        public int WikiId { get { return _wikiId; } set { _wikiId = value; } }
        public bool Implied { get { return _implied; } set { _implied = value; } }

        public Permission AllowMask { get { return _allowMask; } set { _allowMask = value; } }
        public Permission DenyMask { get { return _denyMask; } set { _denyMask = value; } }

        /// <summary>
        /// Returns true only when every bit of mask is set in the allow mask, so a mask of several
        /// flags with only some of them allowed reads as false. The allow test runs last, so a bit
        /// present in both masks reads as granted.
        /// </summary>
        public bool GetBit(Permission mask)
        {
            bool result;

            result = false;

            if ((_denyMask & mask) == mask)
                result = false;

            if ((_allowMask & mask) == mask)
                result = true;

            return result;
        }

        /// <summary>
        /// Allow and Deny set the bits in one mask and clear them in the other, so afterwards each
        /// bit sits in at most one mask. Clear removes the bits from both masks. Any value other
        /// than the three named ones is handled as Deny.
        /// </summary>
        public void SetBit(Permission mask, AccessControlEntry accessControl)
        {
            switch (accessControl)
            {
                case AccessControlEntry.Allow:
                    _allowMask |= mask;
                    _denyMask &= ~mask;
                    break;

                case AccessControlEntry.Deny:
                default:
                    _denyMask |= mask;
                    _allowMask &= ~mask;
                    break;

                case AccessControlEntry.Clear:
                    _allowMask &= ~mask;
                    _denyMask &= ~mask;
                    break;
            }
        }

        /// <summary>
        /// Unions both masks, so a bit can end up in both of them; GetBit then reports it as
        /// allowed. For example, merging a role that allows Edit into a default instance, which
        /// denies everything, grants Edit.
        /// </summary>
        public void Merge(WikiPermission wikiPermission)
        {
            _allowMask |= wikiPermission.AllowMask;
            _denyMask |= wikiPermission.DenyMask;
        }

        /// <summary>
        /// Two permissions are equal when their role names match and GetBit agrees for every
        /// Permission value. Different raw masks with the same effective flags therefore compare
        /// equal. An argument that is not a WikiPermission gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool rtn = true;

            WikiPermission p = obj as WikiPermission;
            if (p == null && this != null)
                return false;

            if (!p.RoleName.Equals(RoleName))
                return false;

            foreach (Permission permission in Enum.GetValues(typeof(Permission)))
            {
                if (p.GetBit(permission) != GetBit(permission))
                {
                    rtn = false;
                    break;
                }
            }

            return rtn;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
