/*
 * Implements CommunityServer's IRoles over the ASP.NET Roles API and the SqlData helpers. Most
 * operations share one pattern: a SqlException is wrapped in a CSException, logged, raised through
 * CSEvents, and then rethrown unchanged. The five Role lookups at the end call SqlData directly
 * without that handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using CommunityServer.Components;
using System.Web.Security;
using Roles = System.Web.Security.Roles;
using System.Security.Principal;
using System.Security.Permissions;


namespace CommunityServer.ASPNet20MemberRole {
	public class CSRoles : IRoles
	{
		#region IRoles Members

		public bool RoleExists(string roleName)
		{
			bool b;
			try 
			{
				b = Roles.RoleExists(roleName);
			}
			catch (SqlException e)
			{
				// The message text is the same whatever caused the SqlException; the wrapped inner
				// exception carries the details.
				CSException cse = new CSException(CSExceptionType.UnknownError, "SQL Connection String is invalid." ,e);
				cse.Log();
				CSEvents.CSException(cse);
				// A bare throw keeps the original stack trace, so callers still receive the
				// SqlException after it has been logged.
				throw;										
			}
			return b;
		}


		public void CreateRole(string roleName, string description)
		{
			try 
			{
				CommunityServer.ASPNet20MemberRole.SqlData.CreateRole(roleName, description);
			}
			catch (SqlException e)
			{
				CSException cse = new CSException(CSExceptionType.UnknownError, "SQL Connection String is invalid." ,e);
				cse.Log();
				CSEvents.CSException(cse);
				throw;										
			}
		}


		public void UpdateRole(Guid roleID, string roleName, string description)
		{
			try 
			{
				CommunityServer.ASPNet20MemberRole.SqlData.UpdateRole(roleID, roleName, description);			
			}
			catch (SqlException e)
			{
				CSException cse = new CSException(CSExceptionType.UnknownError, "SQL Connection String is invalid." ,e);
				cse.Log();
				CSEvents.CSException(cse);
				throw;										
			}
		}


		public void DeleteRole(string roleName)
		{
			try 
			{
				// The role is looked up before deletion because its RoleID is needed afterwards to
				// remove the permissions tied to it.
				Role role = GetRole(roleName);
				Roles.DeleteRole(roleName);

				// Permissions are removed only after Roles.DeleteRole returns; a SqlException from
				// the delete skips this step.
				CommonDataProvider.Instance().DeletePermissionsByRole(role.RoleID);

			}
			catch (SqlException e)
			{
				CSException cse = new CSException(CSExceptionType.UnknownError, "SQL Connection String is invalid." ,e);
				cse.Log();
				CSEvents.CSException(cse);
				throw;										
			}
		}


		public void AddUserToRole(string userName, string role)
		{
			try 
			{
				// Checking membership first skips duplicate adds, so calling this for a user
				// already in the role does nothing.
				if (!Roles.IsUserInRole(userName, role))
					Roles.AddUserToRole(userName, role);
			}
			catch (SqlException e)
			{
				CSException cse = new CSException(CSExceptionType.UnknownError, "SQL Connection String is invalid." ,e);
				cse.Log();
				CSEvents.CSException(cse);
				throw;										
			}
		}


		public string[] GetRolesForUser(string userName)
		{
			string[] roles;
			try 
			{
				roles = Roles.GetRolesForUser(userName);			
			}
			catch (SqlException e)
			{
				CSException cse = new CSException(CSExceptionType.UnknownError, "SQL Connection String is invalid." ,e);
				cse.Log();
				CSEvents.CSException(cse);
				throw;										
			}
			return roles;
		}


		public void RemoveUserFromRole(string userName, string role)
		{			
			try 
			{
				Roles.RemoveUserFromRole(userName, role);			
			}
			catch (SqlException e)
			{
				CSException cse = new CSException(CSExceptionType.UnknownError, "SQL Connection String is invalid." ,e);
				cse.Log();
				CSEvents.CSException(cse);
				throw;										
			}
		}


		public string[] GetRolesFromPrinciple(IPrincipal user)
		{
			RolePrincipal roleUser;
			try 
			{
				// Roles are read only from a RolePrincipal; any other principal, or null, yields
				// null rather than an empty array.
				roleUser = user as RolePrincipal;
				if (roleUser != null)
					return roleUser.GetRoles();
				return null;
			}
			catch (SqlException e)
			{
				CSException cse = new CSException(CSExceptionType.UnknownError, "SQL Connection String is invalid." ,e);
				cse.Log();
				CSEvents.CSException(cse);
				throw;										
			}
		}


		public string[] GetAllRoles()
		{
			try
			{
				string[] roles = Roles.GetAllRoles();
				return roles;
			}
			catch (SqlException e)
			{
				CSException cse = new CSException(CSExceptionType.UnknownError, "SQL Connection String is invalid.", e);
				cse.Log();
				CSEvents.CSException(cse);
				throw;
			
			}		
		}


		public Role[] GetRoles()
		{
			return SqlData.GetRoles();
		}

		public Role[] GetRoles(string userName)
		{
			return SqlData.GetRoles(userName);
		}


		public Role GetRole(Guid roleID)
		{
			return SqlData.GetRole(roleID);
		}

		public Role GetRole(string roleName)
		{
			return SqlData.GetRole(roleName);
		}

		/// <summary>
		/// A batch lookup that maps each user name to an array of Guids, as returned by SqlData.
		/// </summary>
		public IDictionary<string, Guid[]> GetRoles(IList<string> userNames)
		{
		    return CommunityServer.ASPNet20MemberRole.SqlData.GetRoles(userNames);
		}

		#endregion
	}
}
