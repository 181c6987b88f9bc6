/*
 * Routes permission checks to delegates carried by each Section, and writes permission records
 * through CommonDataProvider. Add, update and remove all call Validate first, then write the
 * record with the matching DataProviderAction. When the record targets one section, they then
 * refresh that section's subscriptions through its legacy application. UpdatePermission also
 * changes public flags when the role is Everyone. PermissionsSorter orders PermissionBase objects
 * by Name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommunityServer.Components;


namespace CommunityServer.Components
{
	public class Permissions
	{
		/// <summary>
		/// The private constructor stops instances from being made; every member is static.
		/// </summary>
		private Permissions() {}

		// the names the media galleries (018) give the permissions they check
		public const Permission RESPOND_TO_POSTS = Permission.Reply;
		public const Permission MANAGE_POSTS = Permission.Moderate;
		public const Permission AccessPermissionKey = Permission.View;
		public const Permission Read = Permission.Read;
		// the name the mail gateway (016) gives the permission it checks
		public const Permission CREATE_POSTS = Permission.Post;
		// the names the file gallery (012) gives the permissions it checks
		public const Permission FILE_GALLERY_DELETE = Permission.Delete;
		/// <summary>
		/// Same value as AccessPermissionKey, so a check under either name tests the same
		/// Permission.View flag.
		/// </summary>
		public const Permission FILE_GALLERY_READ = Permission.View;

		/// <summary>
		/// Stays null until HiddenRoles is first read.
		/// </summary>
		private static List<String> _hiddenRoles;
		/// <summary>
		/// Built on first read, then returned as the same List instance on every call, so a change
		/// one caller makes to it is seen by all later callers.
		/// </summary>
		public static List<String> HiddenRoles
		{
			get {
				if (_hiddenRoles == null)
				{
					_hiddenRoles = new List<string>();
					_hiddenRoles.Add("SystemAdministrator");                    
					_hiddenRoles.Add("ForumsAdministrator");
					_hiddenRoles.Add("MediaGalleryAdministrator");
					_hiddenRoles.Add("MembershipAdministrator");
					_hiddenRoles.Add("BlogAdministrator");
					_hiddenRoles.Add("Moderator");
					_hiddenRoles.Add("ReaderUser");
					_hiddenRoles.Add("Owners");
					_hiddenRoles.Add("GroupAdministrator");
					_hiddenRoles.Add("WikiAdministrator");
				}
				return _hiddenRoles;
			}
		}

		/// <summary>
		/// Passes a null post, so the section's delegate decides without a specific post.
		/// </summary>
		public static bool ValidatePermissions(Section section, Permission permission, User user)
		{
			return ValidatePermissions(section, permission, user, (Post)null);
		}

		public static bool ValidatePermissions(Section section, Permission permission, User user, Post p)
		{	
			// The section supplies its own check through its ValidatePermissions member; it is
			// cast to the delegate type and invoked with the section itself as the first argument,
			// so the result depends entirely on that section's implementation.
			return ((ValidatePermissionsDelegate)section.ValidatePermissions)(section, permission, user, p);
		}

		public static void AccessCheck(Section section, Permission permission, User user)
		{
			AccessCheck(section, permission, user, (Post)null);
		}

		public static void AccessCheck(Section section, Permission permission, User user, Post post)
		{
			// A null section becomes a SectionNotFound CSException here, before the section's
			// AccessCheck delegate is cast and invoked.
			if(section == null) throw new CSException(CSExceptionType.SectionNotFound);
			((AccessCheckDelegate)section.AccessCheck)(section, permission, user, post);
		}

		/// <summary>
		/// The scope is picked in order: a SectionID other than -1 wins, then a GroupID other than
		/// -1, then the whole application. For example, SectionID 5 with the Everyone role makes
		/// section 5 public exactly when the record's View flag is set. A group-level or
		/// application-wide Everyone record sets public to true whatever its flags.
		/// </summary>
		public static void UpdatePermission(PermissionBase p)
		{
			Validate(p);
			CommonDataProvider cpd = CommonDataProvider.Instance();
			cpd.CreateUpdateDeletePermission(p,DataProviderAction.Update);
			Guid everyone = Roles.GetRole(Roles.Everyone).RoleID;
			// The record is already saved by this point, so an application that is not an
			// ILegacyApplication only skips the subscription refresh and the public flag.
			if (p.SectionID != -1)
			{
				ILegacyApplication app = ApplicationSet.Applications[p.ApplicationType] as ILegacyApplication;
				if (app != null)
				{
					Section section = app.GetSection(p.SectionID);
					cpd.UpdateSectionSubscriptions(section);
					if(p.RoleID == everyone)
						cpd.SetSectionIsPublic(p.SectionID, p.GetBit(Permission.View));
				}
			}
			else if (p.GroupID != -1)
			{	
				if(p.RoleID == everyone)
					cpd.SetSectionIsPublic((int)p.ApplicationType, p.GroupID, everyone, true);
			}
			else if (p.RoleID == everyone)
			{
				cpd.SetSectionIsPublic((int)p.ApplicationType, everyone, true);
			}
		}

		/// <summary>
		/// Remove and existing Permission fro a given role in a given section
		/// </summary>
		/// <param name="p"></param>
		public static void RemovePermission(PermissionBase p)
		{
			// Removing a record never changes a section's public flag; only the subscriptions are
			// refreshed.
			Validate(p);
			CommonDataProvider cpd = CommonDataProvider.Instance();
			cpd.CreateUpdateDeletePermission(p,DataProviderAction.Delete);

			if (p.SectionID != -1)
			{		
				ILegacyApplication app = ApplicationSet.Applications[p.ApplicationType] as ILegacyApplication;
				if (app != null)
				{
					Section section = app.GetSection(p.SectionID);
					cpd.UpdateSectionSubscriptions(section);
				}
			}
		}

		public static void AddPermission(PermissionBase p)
		{
			Validate(p);
			CommonDataProvider cpd = CommonDataProvider.Instance();
			cpd.CreateUpdateDeletePermission(p,DataProviderAction.Create);

			if (p.SectionID != -1)
			{	
				ILegacyApplication app = ApplicationSet.Applications[p.ApplicationType] as ILegacyApplication;
				if (app != null)
				{
					Section section = app.GetSection(p.SectionID);
					cpd.UpdateSectionSubscriptions(section);
				}
			}

		}

		/// <summary>
		/// Only ApplicationType.Unknown is rejected; all other values pass.
		/// </summary>
		private static void Validate(PermissionBase p)
		{
			if (p.ApplicationType == ApplicationType.Unknown)
				throw new CSException(CSExceptionType.PermissionApplicationUnknown,"Permission has an Unknown ApplicationType");
		}

	}
	
	public class PermissionsSorter: IComparer 
	{
		#region IComparer Members

		public int Compare(object x, object y)
		{
			PermissionBase perm1 = x as PermissionBase;
			PermissionBase perm2 = y as PermissionBase;
			// Orders by Name using string.CompareTo, which is culture-sensitive.
			return perm1.Name.CompareTo(perm2.Name);
		}

		#endregion
	}


}
