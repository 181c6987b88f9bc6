/*
 * Represents a guestbook as a Section whose application type is GuestBook. Its owner permission
 * allows Post, Reply and View, and is built once per instance and then kept. Its access-check and
 * validation delegates point at GuestBookPermission's static AccessCheck and Validate methods, and
 * each delegate is also built on first read and then kept.
 */
using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.GuestBooks.Components 
{
	/// <summary>
	/// A guestbook
	/// </summary>
	public class Book : Section 
	{
		private AccessCheckDelegate acd = null;
		private ValidatePermissionsDelegate vpd = null;
		private GuestBookPermission op = null;

		public Book() 
		{
			this.ApplicationType = ApplicationType.GuestBook;
		}

		public override PermissionBase OwnerPermission 
		{
			get 
			{
				if (op == null) 
				{
					op = new GuestBookPermission();
					op.SetBit(Permission.Post, AccessControlEntry.Allow);
					op.SetBit(Permission.Reply, AccessControlEntry.Allow);
					op.SetBit(Permission.View, AccessControlEntry.Allow);
				}
				return op;
			}
		}

		public override PermissionBase DefaultRolePermission 
		{
			// Unlike the owner permission, this is not kept: each read returns a new instance, and
			// no bits are set on it here.
			get{return new GuestBookPermission();}
		}

		public override AccessCheckDelegate AccessCheck 
		{
			get 
			{
				if (acd == null) 
				{
					acd = new AccessCheckDelegate(GuestBooks.Components.GuestBookPermission.AccessCheck);
				}
				return acd;
			}
		}

		public override ValidatePermissionsDelegate ValidatePermissions 
		{
			get 
			{
				if (vpd == null) 
				{
					vpd = new ValidatePermissionsDelegate(GuestBooks.Components.GuestBookPermission.Validate);
				}
				return vpd;
			}
		}

	}
}
