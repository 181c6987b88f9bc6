using System;
using System.Web;

namespace CommunityServer.Components
{
	/// <summary>
	/// The rights of one role in one section (or group, or application) as two bit masks: bits set
	/// in AllowMask are granted, bits set in DenyMask are refused, and a bit set in neither is not
	/// granted. Applications derive their permission classes from this one.
	/// </summary>
	[Serializable]
	public abstract class PermissionBase
	{
		private int settingsID = -1;
		private int sectionID = -1;
		private int groupID = -1;
		private Guid roleID = Guid.Empty;
		private string name = string.Empty;
		private Permission allowMask = Permission.Undefined;
		private Permission denyMask = Permission.Undefined;
		private bool implied = false;
		private ApplicationType applicationType = ApplicationType.Unknown;

		protected PermissionBase()
		{
		}

		protected PermissionBase(int settingsID, Guid roleID, string name, Permission allow, Permission deny, bool impliedPermissions)
		{
			this.settingsID = settingsID;
			this.roleID = roleID;
			this.name = name;
			this.allowMask = allow;
			this.denyMask = deny;
			this.implied = impliedPermissions;
		}

		#region Bits

		/// <summary>
		/// True when the bit is allowed and not denied.
		/// </summary>
		public virtual bool GetBit(Permission permission)
		{
			return (allowMask & permission) == permission && (denyMask & permission) != permission;
		}

		/// <summary>
		/// Allowing a bit clears it from the deny mask, refusing it sets it there.
		/// </summary>
		public virtual void SetBit(Permission permission, bool allow)
		{
			if (allow)
			{
				allowMask |= permission;
				denyMask &= ~permission;
			}
			else
			{
				allowMask &= ~permission;
				denyMask |= permission;
			}
		}

		public virtual void SetBit(Permission permission, AccessControlEntry ace)
		{
			switch (ace)
			{
				case AccessControlEntry.Allow:
					SetBit(permission, true);
					break;
				case AccessControlEntry.Deny:
					SetBit(permission, false);
					break;
				default:
					allowMask &= ~permission;
					denyMask &= ~permission;
					break;
			}
		}

		/// <summary>
		/// Adds the rights of another permission of the same role: allowed bits are joined, and a
		/// bit either one denies stays denied.
		/// </summary>
		public virtual void Merge(PermissionBase permission)
		{
			allowMask |= permission.AllowMask;
			denyMask |= permission.DenyMask;
		}

		/// <summary>
		/// The same rights: same role, same allowed and denied bits (the control panel compares the
		/// stored permissions with the posted ones and with the defaults this way).
		/// </summary>
		public override bool Equals(object obj)
		{
			PermissionBase other = obj as PermissionBase;
			return other != null && other.RoleID == roleID && other.AllowMask == allowMask && other.DenyMask == denyMask;
		}

		public override int GetHashCode()
		{
			return roleID.GetHashCode();
		}

		#endregion

		#region Properties

		public int SettingsID
		{
			get { return settingsID; }
			set { settingsID = value; }
		}

		/// <summary>
		/// -1 when the permission is not for a single section.
		/// </summary>
		public int SectionID
		{
			get { return sectionID; }
			set { sectionID = value; }
		}

		/// <summary>
		/// -1 when the permission is not for a group.
		/// </summary>
		public int GroupID
		{
			get { return groupID; }
			set { groupID = value; }
		}

		public Guid RoleID
		{
			get { return roleID; }
			set { roleID = value; }
		}

		public string RoleIDString
		{
			get { return roleID.ToString(); }
		}

		/// <summary>
		/// The name of the role.
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public Permission AllowMask
		{
			get { return allowMask; }
			set { allowMask = value; }
		}

		public Permission DenyMask
		{
			get { return denyMask; }
			set { denyMask = value; }
		}

		/// <summary>
		/// True when the rights come from a default (application or group) entry rather than one
		/// set on the section itself.
		/// </summary>
		public bool Implied
		{
			get { return implied; }
			set { implied = value; }
		}

		public ApplicationType ApplicationType
		{
			get { return applicationType; }
			set { applicationType = value; }
		}

		#endregion

		#region Failed checks

		/// <summary>
		/// In a web request the user is sent to the message page for the exception type; elsewhere
		/// a CSException of that type is thrown.
		/// </summary>
		public static void RedirectOrException(CSExceptionType exceptionType)
		{
			HttpContext context = HttpContext.Current;
			if (context != null && CSContext.Current.IsWebRequest)
				context.Response.Redirect(Globals.GetSiteUrls().Message(exceptionType), true);
			else
				throw new CSException(exceptionType);
		}

		/// <summary>
		/// As above; outside a web request the exception names the application and the key of the
		/// item that was asked for.
		/// </summary>
		public static void RedirectOrException(CSExceptionType exceptionType, ApplicationType applicationType, string key)
		{
			HttpContext context = HttpContext.Current;
			if (context != null && CSContext.Current.IsWebRequest)
				context.Response.Redirect(Globals.GetSiteUrls().Message(exceptionType), true);
			else
				throw new CSException(exceptionType, applicationType, key);
		}

		/// <summary>As above; outside a web request the exception carries the message.</summary>
		public static void RedirectOrException(CSExceptionType exceptionType, string message)
		{
			HttpContext context = HttpContext.Current;
			if (context != null && CSContext.Current.IsWebRequest)
				context.Response.Redirect(Globals.GetSiteUrls().Message(exceptionType), true);
			else
				throw new CSException(exceptionType, message);
		}

		#endregion
	}
}
