/*
 * Passes role queries and changes straight through to the static Roles API, apart from reading
 * roles off a principal.
 */
using System.Security.Principal;
using CommunityServer.Components;
using CommunityServer.Configuration;
using Microsoft.ScalableHosting.Security;


namespace CommunityServer.MemberRole
{
	public class CSRoles : IRoles
	{
		public bool RoleExists(string roleName)
		{
			return Roles.RoleExists(roleName);
		}
		
		public void CreateRole(string roleName)
		{
			Roles.CreateRole(roleName);
		}

		public void AddUserToRole(string userName, string role)
		{
			Roles.AddUserToRole(userName, role);
		}
		
		public string[] GetRolesForUser(string userName)
		{
			return Roles.GetRolesForUser(userName);
		}
				
		public void RemoveUserFromRole(string userName, string role)
		{
			Roles.RemoveUserFromRole(userName, role);
		}

		/// <summary>
		/// Roles come from the principal only when it is a RolePrincipal; any other principal,
		/// including null, yields null rather than an empty array.
		/// </summary>
		public string[] GetRolesFromPrinciple(IPrincipal user)
		{
			if(user is RolePrincipal)
			{
				return ((RolePrincipal)user).GetRoles();
			}
			
			return null;
		}

		public string[] GetAllRoles()
		{
			return Roles.GetAllRoles();
		}		
	}
}
