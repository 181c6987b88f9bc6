using System.Web;
using System.Web.Security;

namespace CommunityServer.Components
{
	/// <summary>
	/// Whether the current sign-in is to be remembered (auto login): read from the request's
	/// forms authentication ticket ("remember me" makes it persistent).
	/// </summary>
	public class AutoLoginCookie
	{
		private readonly HttpContext _context;

		public AutoLoginCookie() : this(HttpContext.Current)
		{
		}

		public AutoLoginCookie(HttpContext context)
		{
			_context = context;
		}

		/// <summary>
		/// True when the request's sign-in ticket is persistent.
		/// </summary>
		public bool GetValue()
		{
			if (_context == null)
				return false;

			HttpCookie cookie = _context.Request.Cookies[FormsAuthentication.FormsCookieName];
			if (cookie == null || string.IsNullOrEmpty(cookie.Value))
				return false;

			try
			{
				FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(cookie.Value);
				return ticket != null && ticket.IsPersistent;
			}
			catch (HttpException)
			{
				return false;
			}
		}
	}
}
