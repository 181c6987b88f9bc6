/*
 * Gives the site's Role, User and Profile objects access to ASP.NET membership, role and profile
 * data. Most public methods first check whether the configured ASP.NET provider implements an
 * extended interface and hand the call to it. Otherwise they open a SqlConnection named by that
 * provider's connection string, call a stored procedure prefixed with databaseOwner, and map the
 * rows through private Populate helpers. Lists of user names reach the database packed into one
 * comma-separated or XML string. CSProfileBase wraps an ASP.NET ProfileBase behind IProfileBase,
 * and CSProfileProvider takes its connection string name and application name from site settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using Valbeto.Components;
using CommunityServer.Components;
namespace CommunityServer.ASPNet20MemberRole
{
	#region SqlData

	public class SqlData
	{
		/// <summary>
		/// Prefix for every stored procedure name built here. It is a public static field, so
		/// changing it redirects all later calls in the process.
		/// </summary>
		public static string databaseOwner = "dbo";

		#region Role Methods & Functions - CommunityServer.Components.Role

		public static void CreateRole(string roleName, string description)
		{
			// When the provider implements the extended interface, it does the whole job and no
			// SQL runs here. The same test opens every provider-aware method below.
			IExtendedRoleProvider provider = System.Web.Security.Roles.Provider as IExtendedRoleProvider;
			if( provider != null )
			{
				provider.CreateRole(roleName, description);
				return;
			}

			// The cast requires the role provider to implement IConnectionStringName; any other
			// provider fails here with InvalidCastException before a connection exists.
			using( SqlConnection conn = GetSqlConnection((IConnectionStringName)System.Web.Security.Roles.Provider) )
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Roles_CreateRole", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@ApplicationName", SqlDbType.NVarChar, 256).Value = System.Web.Security.Roles.ApplicationName;
				cmd.Parameters.Add("@RoleName", SqlDbType.NVarChar, 256).Value = roleName;
				cmd.Parameters.Add("@Description", SqlDbType.NVarChar, 256).Value = description;

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();
			}
		}

		public static void UpdateRole(Guid roleID, string roleName, string description)
		{
			IExtendedRoleProvider provider = System.Web.Security.Roles.Provider as IExtendedRoleProvider;
			if( provider != null )
			{
				provider.UpdateRole(roleID, roleName, description);
				return;
			}

			using( SqlConnection conn = GetSqlConnection((IConnectionStringName)System.Web.Security.Roles.Provider) )
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Roles_UpdateRole", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@ApplicationName", SqlDbType.NVarChar, 256).Value = System.Web.Security.Roles.ApplicationName;
				cmd.Parameters.Add("@RoleID", SqlDbType.UniqueIdentifier).Value = roleID;
				cmd.Parameters.Add("@RoleName", SqlDbType.NVarChar, 256).Value = roleName;
				cmd.Parameters.Add("@Description", SqlDbType.NVarChar, 256).Value = description;

				conn.Open();
				cmd.ExecuteNonQuery();
				conn.Close();
			}
		}

		public static Role GetRole(Guid roleID)
		{
			return GetRole(roleID, null);
		}

		public static Role GetRole(string roleName)
		{
			return GetRole(Guid.Empty, roleName);
		}

		public static Role GetRole(Guid roleID, string roleName)
		{
			IExtendedRoleProvider provider = System.Web.Security.Roles.Provider as IExtendedRoleProvider;
			if( provider != null )
			{
				return provider.GetRole(roleID, roleName);
			}

			using( SqlConnection conn = GetSqlConnection((IConnectionStringName)System.Web.Security.Roles.Provider) )
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Role_Get", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				// Guid.Empty means "look up by name", so the id goes to the procedure as SQL NULL
				// rather than as an all-zero Guid.
				if( roleID == Guid.Empty )
					cmd.Parameters.Add("@RoleID", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
				else
					cmd.Parameters.Add("@RoleID", SqlDbType.UniqueIdentifier).Value = roleID;
				cmd.Parameters.Add("@RoleName", SqlDbType.NVarChar).Value = roleName;
				cmd.Parameters.Add("@ApplicationName", SqlDbType.NVarChar, 256).Value = System.Web.Security.Roles.ApplicationName;

				conn.Open();
				Role role = null;
				// CloseConnection ties the connection to the reader, so closing the reader also
				// releases the connection.
				using( IDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection) )
				{
					if( reader.Read() )
						role = PopulateRoleFromIDataReader(reader);
					reader.Close();
				}
				conn.Close();
				// A missing role raises RoleNotFound rather than returning null, so callers of all
				// three GetRole overloads never see null from this path. The message carries the
				// id text even when the lookup was by name.
				if( role == null )
					throw new CSException ( CSExceptionType.RoleNotFound, roleID.ToString() );

				return role;
			}
		}

		/// <summary>
		/// Gets a dictionary containing the role ids for each specified user. 
		/// This facilitates fast lookups of roles for display or user editing. Having role IDs enables update operations 
		/// such as adding or removing a role from a user.
		/// </summary>
		/// <param name="userNames"></param>
		/// <returns></returns>
		public static IDictionary<string, Guid[]> GetRoles(IList<string> userNames)
		{
			IExtendedRoleProvider provider = System.Web.Security.Roles.Provider as IExtendedRoleProvider;
			if( provider != null )
			{
				return provider.GetRoles(userNames);
			}

			using( SqlConnection conn = GetSqlConnection((IConnectionStringName)System.Web.Security.Roles.Provider) )
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Roles_GetRoleIdsForUsers", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@ApplicationName", SqlDbType.NVarChar, 256).Value = System.Web.Security.Roles.ApplicationName;
				// Names are lowercased and HTML-encoded into one XML document, so the whole batch
				// is resolved in a single call.
				cmd.Parameters.Add("@UserNamesXml", SqlDbType.NText).Value = UserNamesXml(userNames);

				conn.Open();
                IDictionary<string, Guid[]> list = new Dictionary<string, Guid[]>();
				// Role ids pile up per user in growable lists while rows stream in, and become
				// fixed arrays only after the reader is done. A user that yields no rows gets no
				// key at all.
				IDictionary<string, ArrayList> roleLists = new Dictionary<string, ArrayList>();

				using( IDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection) )
				{
					while(reader.Read() )
					{
						// Keys use the name exactly as the database returns it. Unlike
						// GetMembershipData and GetProfileData, they are not lowercased.
						string userName = reader["UserName"].ToString();
						if( !roleLists.ContainsKey(userName) )
							roleLists.Add(userName, new ArrayList());
						// The id is read through its string form and parsed back, so the column
						// only needs to render as a valid Guid string.
						roleLists[userName].Add(new Guid(reader["RoleId"].ToString()));
					}
					reader.Close();
				}
				conn.Close();

				foreach(string name in roleLists.Keys)
					list.Add(name, (Guid[])roleLists[name].ToArray(typeof(Guid)));

				return list;
			}
		}

		/// <summary>
		/// Gets an array of the roles defined on the site.
		/// </summary>
		/// <returns></returns>
		public static Role[] GetRoles()
		{
			// Passes an empty user name, so the per-user overload and the same procedure serve the
			// site-wide list.
			return GetRoles(String.Empty);
		}

		/// <summary>
		/// Gets an array of roles for the specified user.
		/// </summary>
		/// <param name="userName"></param>
		/// <returns></returns>
		public static Role[] GetRoles(string userName)
		{
			IExtendedRoleProvider provider = System.Web.Security.Roles.Provider as IExtendedRoleProvider;
			if( provider != null )
			{
				return provider.GetRoles(userName);
			}

			ArrayList roles = new ArrayList();

			using( SqlConnection conn = GetSqlConnection((IConnectionStringName)System.Web.Security.Roles.Provider) )
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Roles_Get", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@UserName", SqlDbType.NVarChar, 256).Value = userName;
				cmd.Parameters.Add("@ApplicationName", SqlDbType.NVarChar, 256).Value = System.Web.Security.Roles.ApplicationName;

				conn.Open();
				using( SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection) )
				{
					while( dr.Read() )
					{
						Role mr = PopulateRoleFromIDataReader(dr);
						roles.Add(mr);
					}
					
					dr.Close();
				}
				conn.Close();

				return (Role[])roles.ToArray(typeof(Role));
			}
		}

		#endregion

		//
		// Members
		//
		#region Membership Methods & Functions - CommunityServer.Components.Member
		public static IDictionary<string, MembershipUser> GetMembershipData(IList<string> userNames)
		{
			IExtendedMembershipProvider provider = System.Web.Security.Membership.Provider as IExtendedMembershipProvider;
			if( provider != null)
			{
				return provider.GetMembershipData(userNames);
			}

			IDictionary<string, MembershipUser> users = new Dictionary<string, MembershipUser>();
			// An empty name list returns an empty dictionary without touching the database. The
			// provider branch above still receives it.
			if( userNames.Count < 1 )
				return users;

			using( SqlConnection conn = GetSqlConnection((IConnectionStringName)Membership.Provider) )
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Membership_GetUsersByName", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@ApplicationName", SqlDbType.NVarChar).Value = Membership.ApplicationName;
				// Sends one comma-separated, lowercased list; for example, ["Ann","Bob"] becomes
				// "ann,bob".
				cmd.Parameters.Add("@UserNames", SqlDbType.NText).Value = UserNames(userNames);

				conn.Open();

				using( IDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection) )
				{
					while( reader.Read() )
					{
						// Keys are lowercased so lookups ignore case. Two rows whose names differ
						// only by case would make Dictionary.Add throw ArgumentException.
						users.Add(reader["UserName"].ToString().ToLower(), PopulateMembershipUserFromIDataReader(reader, reader["UserName"].ToString()));
					}
					
					reader.Close();
				}
				conn.Close();

				return users;
			}
		}

		
		public static bool IsUserNameTaken(string userName)
		{
			IExtendedMembershipProvider provider = System.Web.Security.Membership.Provider as IExtendedMembershipProvider;
			if( provider != null)
			{
				return provider.IsUserNameTaken(userName);
			}

			using( SqlConnection conn = GetSqlConnection((IConnectionStringName)Membership.Provider) )
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Membership_IsUserNameTaken", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@ApplicationName", SqlDbType.NVarChar, 256).Value = System.Web.Security.Membership.ApplicationName;
				cmd.Parameters.Add("@UserName", SqlDbType.NVarChar, 256).Value = userName;

				conn.Open();
				// Convert.ToBoolean turns a null scalar, meaning no row, into false.
				bool b = Convert.ToBoolean(cmd.ExecuteScalar());
				conn.Close();
				return b;
			}
		}


		public static RenameUserStatus RenameUser(string oldUserName, string newUserName)
		{
			IExtendedMembershipProvider provider = System.Web.Security.Membership.Provider as IExtendedMembershipProvider;
			if( provider != null)
			{
				return provider.RenameUser(oldUserName, newUserName);
			}

			using( SqlConnection conn = GetSqlConnection((IConnectionStringName)Membership.Provider) )
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Membership_RenameUser", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@ApplicationName", SqlDbType.NVarChar, 256).Value = System.Web.Security.Membership.ApplicationName;
				cmd.Parameters.Add("@OldUserName", SqlDbType.NVarChar, 256).Value = oldUserName;
				cmd.Parameters.Add("@NewUserName", SqlDbType.NVarChar, 256).Value = newUserName;

				conn.Open();		
				// The procedure's integer result is cast straight to RenameUserStatus. A null
				// scalar converts to 0, and a number with no matching enum member still casts
				// without error.
				RenameUserStatus b = (RenameUserStatus)Convert.ToInt32(cmd.ExecuteScalar());
				conn.Close();
				return b;
			}
		}

		public static void ChangePasswordAnswer(string userName, string newQuestion, string newAnswer)
		{
			IExtendedMembershipProvider provider = System.Web.Security.Membership.Provider as IExtendedMembershipProvider;
			if( provider != null)
			{
				provider.ChangePasswordAnswer(userName, newQuestion, newAnswer);
				return;
			}

			using( SqlConnection conn = GetSqlConnection((IConnectionStringName)Membership.Provider) )
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Membership_ChangePasswordAnswer", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@ApplicationName", SqlDbType.NVarChar, 256).Value = System.Web.Security.Membership.ApplicationName;
				cmd.Parameters.Add("@UserName", SqlDbType.NVarChar, 256).Value = userName;
				cmd.Parameters.Add("@PasswordQuestion", SqlDbType.NVarChar, 256).Value = newQuestion;
				cmd.Parameters.Add("@PasswordAnswer", SqlDbType.NVarChar, 256).Value = newAnswer;

				conn.Open();		
				cmd.ExecuteNonQuery();
				conn.Close();
			}
		}

		public static bool ValidatePasswordAnswer(string userName, string answer)
		{
			IExtendedMembershipProvider provider = System.Web.Security.Membership.Provider as IExtendedMembershipProvider;
			if( provider != null)
			{
				return provider.ValidatePasswordAnswer(userName, answer);
			}

			using( SqlConnection conn = GetSqlConnection((IConnectionStringName)Membership.Provider) )
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Membership_ValidatePasswordAnswer", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@ApplicationName", SqlDbType.NVarChar, 256).Value = System.Web.Security.Membership.ApplicationName;
				cmd.Parameters.Add("@UserName", SqlDbType.NVarChar, 256).Value = userName;
				cmd.Parameters.Add("@PasswordAnswer", SqlDbType.NVarChar, 256).Value = answer;

				// The answer check comes back through this output bit rather than a result set, so
				// it can only be read after ExecuteNonQuery.
				SqlParameter isValid = new SqlParameter("@IsValid", SqlDbType.Bit, 1);
				isValid.Direction = ParameterDirection.Output;
				cmd.Parameters.Add(isValid);

				conn.Open();		
				cmd.ExecuteNonQuery();
				conn.Close();

				// The procedure must assign @IsValid; if it stays DBNull, the unboxing cast throws
				// InvalidCastException.
				return (bool)isValid.Value;
			}
		}

		#endregion

		//
		// Private methods
		//

		private static SqlConnection GetSqlConnection(IConnectionStringName csn)
		{
			// Only building the connection is wrapped: any failure resolving or parsing the
			// connection string becomes a CommunityServerSQLSettingsError, and the original
			// exception is dropped. Failures from Open happen later in the callers and are not
			// converted.
			try
			{
				return new SqlConnection(Valbeto.Components.DataProvider.GetConnectionString(csn.ConnectionStringName));
			}
			catch
			{
				throw new CSException( CSExceptionType.CommunityServerSQLSettingsError, "SQL Connection String is invalid.");
			}
		}

		private static string UserNames(IList<string> userNames)
		{
			StringBuilder list = new StringBuilder();
			foreach(string name in userNames)
				list.AppendFormat("{0},", name.ToLower());

			// Drops the trailing comma: "ann,bob," becomes "ann,bob". An empty list leaves the
			// empty string unchanged.
			if( list.Length > 1 )
				list.Remove(list.Length-1, 1);

			return list.ToString();
		}

		private static string UserNamesXml(IList<string> userNames)
		{
			StringBuilder xml = new StringBuilder("<UserNames>");
			foreach(string name in userNames)
			{
				xml.Append("<UserName>");
				// Encoding keeps characters such as < or & in a name from breaking the XML. For
				// example, ["Ann"] yields <UserNames><UserName>ann</UserName></UserNames>.
				xml.Append(Globals.HtmlEncode(name.ToLower()));
				xml.Append("</UserName>");
			}
			xml.Append("</UserNames>");
			return xml.ToString();
		}
		
		/// <summary>
		/// Builds the same XML shape for integer ids; integers need no encoding.
		/// </summary>
		private static string UserIdsXml(IList<int> userIDs)
		{
			StringBuilder xml = new StringBuilder("<UserIds>");
			foreach(int userId in userIDs)
			{
				xml.Append("<UserId>");
				xml.Append(userId.ToString());
				xml.Append("</UserId>");
			}
			xml.Append("</UserIds>");
			return xml.ToString();
		}

		private static Role PopulateRoleFromIDataReader(IDataReader reader)
		{
			Role r = new Role();
			// The direct casts require RoleId and Name to be non-null in every row, while the
			// as-cast maps a DBNull Description to null.
			r.RoleID = (Guid)reader["RoleId"];
			r.Name = (string)reader["Name"];
			r.Description = reader["Description"] as string;
			return r;
		}

		private static MembershipUser PopulateMembershipUserFromIDataReader(IDataReader dr, string userName)
		{
			// A caller-supplied name takes precedence over the UserName column; GetMembershipData
			// passes the column value itself.
			string uName = ((userName == null) ? dr["UserName"] as string : userName);
			string email = dr["Email"] as string;
			string pwdQuestion = dr["PasswordQuestion"] as string;
			string comment = dr["Comment"] as string;
			// Convert.ToBoolean and Convert.ToDateTime throw on DBNull, so these flag and date
			// columns must be non-null in every row.
			bool isApproved = Convert.ToBoolean(dr["IsApproved"]);
			bool isLockedOut = Convert.ToBoolean(dr["IsLockedOut"]);
			DateTime creationDate = Convert.ToDateTime(dr["CreateDate"]);
			DateTime lastLoginDate = Convert.ToDateTime(dr["LastLoginDate"]);
			DateTime lastActivityDate = Convert.ToDateTime(dr["LastActivityDate"]);
			DateTime lastPasswordChangedDate = Convert.ToDateTime(dr["LastPasswordChangedDate"]);
			DateTime lastLockedOutDate = Convert.ToDateTime(dr["LastLockoutDate"]);
			Guid userId = (Guid)dr["UserId"];

			// The user object is built by the singleton provider's Members component, not with new
			// MembershipUser, so its concrete type is decided there.
			return MemberRoleProfileProvider.Instance().Members.InstantiateUser(
				uName, userId, email, pwdQuestion, comment, isApproved, isLockedOut, creationDate, lastLoginDate, lastActivityDate, lastPasswordChangedDate, lastLockedOutDate);
		}
		#endregion

		#region Profile Methods & Functions - CommunityServer.Components.Profile

		/// <summary>
		/// Returns a list of all available properties and their values for the specified list of cached users. 
		/// </summary>
		/// <param name="userNames"></param>
		/// <returns></returns>
		public static IDictionary<string, ProfileData> GetProfileData(IList<string> userNames)
		{
			// This test has no braces; the delegation line alone is conditional.
			IExtendedProfileProvider provider = System.Web.Profile.ProfileManager.Provider as IExtendedProfileProvider;
			if( provider != null )
				return provider.GetProfileData(userNames);

			IDictionary<string, ProfileData> users = new Dictionary<string, ProfileData>();
			if( userNames.Count < 1 )
				return users;

			using( SqlConnection conn = GetSqlConnection((IConnectionStringName)ProfileManager.Provider) )
			{
				SqlCommand cmd = new SqlCommand(databaseOwner + ".cs_Profile_GetPropertiesForUsers", conn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@ApplicationName", SqlDbType.NVarChar).Value = ProfileManager.ApplicationName;
				cmd.Parameters.Add("@UserNames", SqlDbType.NText).Value = UserNames(userNames);

				conn.Open();

				using( IDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection) )
				{
					while( reader.Read() )
					{
						// One row per user is expected; a repeated lowercased name makes
						// Dictionary.Add throw.
						users.Add(reader["UserName"].ToString().ToLower(), PopulateProfileDataFromIReader(reader));
					}
					
					reader.Close();
				}
				conn.Close();
			}

			return users;
		}

		private static ProfileData PopulateProfileDataFromIReader(IDataReader reader)
		{
			ProfileData p = new ProfileData();
			// The as-casts map a DBNull in any of the three columns to null.
			p.PropertyNames = reader["PropertyNames"] as string;
			p.PropertyValues = reader["PropertyValuesString"] as string;
			p.PropertyValuesBinary = reader["PropertyValuesBinary"] as byte[];
			return p;
		}

		#endregion

		/// <summary>
		/// Builds a User entirely from an already loaded MembershipUser, with no database call in
		/// this method. The membership data is applied first, and a profile from the singleton's
		/// Profiles component is attached afterwards.
		/// </summary>
		public static User CreateLocalUser(System.Web.Security.MembershipUser member)
		{
			User user = new User();
			user.Email = member.Email;
			user.Username = member.UserName;
			user.IsAnonymous = false;

			user.RefreshMembershipUser(member);

			IProfileBase pbase = MemberRoleProfileProvider.Instance().Profiles.Create(member.UserName, true);
			
			user.RefreshUserProfile(new Profile(pbase));
			
			return user;
		}
	}

	/// <summary>
	/// Summary description for CSProfileBase.
	/// </summary>
	public class CSProfileBase : CommunityServer.Components.IProfileBase
	{
		/// <summary>
		/// Every IProfileBase member forwards straight to this ProfileBase. The constructor does
		/// not check it, so a null argument only fails on the first call.
		/// </summary>
		private System.Web.Profile.ProfileBase _pb;

		public CSProfileBase( System.Web.Profile.ProfileBase pb )
		{
			_pb = pb;
		}

		//
		// IProfileBase interface implementation
		//

		public object GetPropertyValue(string propertyKey)
		{
			return _pb.GetPropertyValue(propertyKey);
		}

		public void SetPropertyValue(string propertyKey, object obj)
		{
			_pb.SetPropertyValue(propertyKey, obj);
		}

		public void Save()
		{
			_pb.Save();
		}
	}

	#region ProfileProvider class
	// Overriding the profile provider in order to use cs settings
	public class CSProfileProvider : SqlProfileProvider, IConnectionStringName
	{
		/// <summary>
		/// Filled in Initialize and read by SqlData through IConnectionStringName to open its own
		/// connections.
		/// </summary>
		string connectionStringName;
		public string ConnectionStringName { get { return connectionStringName; } set { connectionStringName = value; } }

		/// <summary>
		/// The site's configured application name wins whenever it is non-null; only a null value
		/// falls back to the name set on the provider.
		/// </summary>
		public override string ApplicationName
		{
			get
			{
				// Let Context have the chance to resolve the application name
				string csAppName = CSContext.Current.SiteSettings.ApplicationName;
				return ((csAppName != null) ? csAppName : base.ApplicationName);
			}
			// The setter writes only the base value, so the getter can still return the site name
			// afterwards.
			set { base.ApplicationName = value; }
		}

		public override void Initialize(string name, NameValueCollection config)
		{
			Valbeto.Components.DataProvider.GetConnectionString(config);
			// Must be read before base.Initialize, because SqlProfileProvider removes
			// connectionStringName from config while initializing.
			this.connectionStringName = config["connectionStringName"];
			base.Initialize (name, config);
		}
	}
	#endregion
}
