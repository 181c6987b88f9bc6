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
		UserAdmin = Customer
	}

	/// <summary>
	/// What the engine's VerifyLogin hands back: the role of the login and the id of the
	/// organisation unit it belongs to.
	/// </summary>
	public class LoginInfo
	{
		public LoginRole role;
		public int OUID;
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
