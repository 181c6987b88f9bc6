using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace CommunityServer.Components
{
	/// <summary>
	/// The platform's access to the LDAP directory package (assembly CommunityServer.Ldap, class
	/// CommunityServer.Ldap.LdapManager): user and group look-ups for the user pickers and the
	/// creation of local accounts for directory users. The package is found at run time; without
	/// it the calls fail with a CSException (the LDAP options only show when the "Ldap" package
	/// is configured).
	/// </summary>
	public static class Ldap
	{
		private const string ManagerTypeName = "CommunityServer.Ldap.LdapManager, CommunityServer.Ldap";

		/// <summary>
		/// A new manager of the LDAP package.
		/// </summary>
		public static object GetLdapManager()
		{
			Type type = Type.GetType(ManagerTypeName, false);
			if (type == null)
				throw new CSException(CSExceptionType.UnknownError, "The LDAP package (CommunityServer.Ldap) is not installed.");
			return Activator.CreateInstance(type);
		}

		private static IEnumerable Call(string method, string argument)
		{
			object manager = GetLdapManager();
			MethodInfo info = manager.GetType().GetMethod(method, new Type[] { typeof(string) });
			try
			{
				return info.Invoke(manager, new object[] { argument }) as IEnumerable;
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		private static string Property(object item, string name)
		{
			PropertyInfo info = item.GetType().GetProperty(name);
			return info == null ? null : info.GetValue(item, null) as string;
		}

		private static List<string> Names(IEnumerable items, string property)
		{
			List<string> names = new List<string>();
			if (items != null)
			{
				foreach (object item in items)
				{
					string name = Property(item, property);
					if (!string.IsNullOrEmpty(name) && !names.Contains(name))
						names.Add(name);
				}
			}
			return names;
		}

		/// <summary>
		/// The display names of the directory users matching the pattern (e.g. "jo*").
		/// </summary>
		public static List<string> GetFriendlyUserNames(string searchPattern)
		{
			return Names(Call("FindUsersByFriendlyName", searchPattern), "FriendlyName");
		}

		/// <summary>
		/// The account name of the directory user with that display name (the name itself when
		/// there is none).
		/// </summary>
		public static string GetUsernameFromFriendlyName(string friendlyName)
		{
			foreach (object user in Call("FindUsersByFriendlyName", friendlyName) ?? new object[0])
			{
				string name = Property(user, "Name");
				if (!string.IsNullOrEmpty(name))
					return name;
			}
			return friendlyName;
		}

		/// <summary>
		/// The names of the directory groups matching the pattern.
		/// </summary>
		public static List<string> FindGroupsByName(string searchPattern)
		{
			return Names(Call("FindGroupsByName", searchPattern), "Name");
		}

		/// <summary>
		/// The display names of the members of the directory group.
		/// </summary>
		public static List<string> GetUsersFromGroup(string groupName)
		{
			return Names(Call("GetUsersInGroup", groupName), "FriendlyName");
		}

		/// <summary>
		/// A local account for a directory user picked by name (user.Username), with the e-mail
		/// address the directory has; the existing account when there is one.
		/// </summary>
		public static User CreateCSUser(User user)
		{
			User existing = Users.GetUser(user.Username);
			if (existing != null && existing.UserID > 0 && !existing.IsAnonymous)
				return existing;

			foreach (object ldapUser in Call("FindUsersByDomainName", user.Username) ?? new object[0])
			{
				string email = Property(ldapUser, "Email");
				if (!string.IsNullOrEmpty(email))
				{
					user.Email = email;
					break;
				}
			}

			if (string.IsNullOrEmpty(user.Password))
				user.Password = Guid.NewGuid().ToString("N");

			CreateUserStatus status = Users.Create(user, false, true);
			if (status != CreateUserStatus.Created)
				throw new CSException(CSExceptionType.UnknownError, "The directory user " + user.Username + " could not be created: " + status);
			return Users.GetUser(user.Username);
		}
	}
}
