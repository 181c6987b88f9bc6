using System;
using System.Web.Services.Protocols;

namespace Minonex.WVH
{
	/// <summary>
	/// The role the provisioning engine gives a login. There are three levels: the service
	/// provider (Administrator), the reseller and the site (customer) administrator. The other
	/// names the tools and web services use (AD/RD/CD, SPRole/RSRole/SARole, Admin/Reseller/Site,
	/// Super, ServerAdmin/SiteAdmin/UserAdmin) stand for the same three levels, so a check for
	/// any of them matches the role the engine returns.
	/// </summary>
	public enum LoginRole
	{
		Administrator = 1,
		RSRole = 2,
		Customer = 3,
		/// <summary>A site's user (the panel's useradmin level).</summary>
		EndUser = 4,

		AD = Administrator,
		SPRole = Administrator,
		Admin = Administrator,
		RD = RSRole,
		CD = Customer,
		SARole = Customer,
		Super = Administrator,
		ServerAdmin = Administrator,
		Reseller = RSRole,
		SiteAdmin = RSRole,
		Site = Customer,
		UserAdmin = Customer,
		// The control panel's names: ispadmin, reseller, organization (site administrator), user.
		ispadmin = Administrator,
		ADMIN = Administrator,
		WV_Admin = Administrator,
		reseller = RSRole,
		organization = Customer,
		siteAdmin = Customer,
		user = EndUser
	}

	/// <summary>
	/// The rights of one of the service provider's administrator accounts (an ISP-level login):
	/// full administration, or a share of it (operations, systems, reseller administration, data
	/// entry). A full administrator holds every right. The panel's pages name the rights under
	/// several names; names on one line stand for the same right.
	/// </summary>
	[Flags]
	public enum SecondaryLoginRole
	{
		None = 0,
		Operations = 1,
		Operator = Operations,
		DataEntry = 2,
		Systems = 4,
		SystemsAdmin = Systems,
		ResellerAdmin = 8,
		RESELLER_ADMIN = ResellerAdmin, Reseller = ResellerAdmin, Manager = ResellerAdmin,
		ManageResellers = ResellerAdmin, POWERED_RESELLER = ResellerAdmin,
		Admin = Operations | DataEntry | Systems | ResellerAdmin,
		ADMIN = Admin, ISPADMIN = Admin, ISPAdmin = Admin, ispAdministrators = Admin, Full = Admin,
		CLASSID = Admin, POWERED_SUBSCRIBER = Admin
	}

	/// <summary>
	/// What the engine's VerifyLogin hands back: the role of the login and the id of the
	/// organisation unit it belongs to.
	/// </summary>
	public class LoginInfo
	{
		public LoginRole role;
		public int OUID;
		/// <summary>The login's user name.</summary>
		public string user;
		/// <summary>The rights of a service provider's administrator account (none for other logins).</summary>
		public SecondaryLoginRole SecondaryRoles;

		/// <summary>
		/// The login holds one of the rights: a service provider's administrator by its account's
		/// rights; the other logins are not limited by these rights (their level limits them).
		/// </summary>
		public bool HasRole(SecondaryLoginRole roles)
		{
			if (role != LoginRole.Administrator)
				return true;
			return (SecondaryRoles & roles) != 0;
		}

		/// <summary>A provider's administrator limited to reseller administration.</summary>
		public bool IsResAdmin
		{
			get { return role == LoginRole.Administrator && SecondaryRoles != SecondaryLoginRole.Admin && (SecondaryRoles & SecondaryLoginRole.ResellerAdmin) != 0; }
		}

		/// <summary>A provider's administrator limited to operations.</summary>
		public bool IsOperations
		{
			get { return role == LoginRole.Administrator && SecondaryRoles != SecondaryLoginRole.Admin && (SecondaryRoles & SecondaryLoginRole.Operations) != 0; }
		}

		/// <summary>A provider's administrator limited to the systems (servers).</summary>
		public bool IsSystems
		{
			get { return role == LoginRole.Administrator && SecondaryRoles != SecondaryLoginRole.Admin && (SecondaryRoles & SecondaryLoginRole.Systems) != 0; }
		}
	}

	/// <summary>
	/// The SOAP header that carries the credentials with every request to the engine's web
	/// service; childName names a child organisation unit to act as (empty for the login's own).
	/// </summary>
	public class AuthInfoHeader : SoapHeader
	{
		public string username;
		public string password;
		public string childName;
	}
}
