using System;
using System.Globalization;
using System.Web;

namespace CommunityServer.Components
{
	/// <summary>
	/// The per-user cookie ("CommunityServer-User-{UserID}") that keeps the user's last visit and
	/// most recent activity, plus the writing and removing of other cookies (such as the auth
	/// cookie) for the site's cookie domain.
	/// </summary>
	public class UserCookie
	{
		private const string lastVisitKey = "lv";
		private const string mostRecentActivityKey = "mra";

		protected HttpCookie userCookie;
		protected HttpContext context;
		protected User user;

		public UserCookie(User user)
		{
			this.user = user;
			context = HttpContext.Current;

			string name = "CommunityServer-User-" + user.UserID.ToString(CultureInfo.InvariantCulture);
			if (context != null && context.Request != null)
				userCookie = context.Request.Cookies[name];
			if (userCookie == null)
				userCookie = new HttpCookie(name);
		}

		private DateTime GetDate(string key, DateTime defaultValue)
		{
			long ticks;
			if (long.TryParse(userCookie[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
				return new DateTime(ticks);
			return defaultValue;
		}

		/// <summary>
		/// When the user's previous visit ended (his last activity before this visit); now for a first visit.
		/// </summary>
		public DateTime LastVisit
		{
			get { return GetDate(lastVisitKey, DateTime.Now); }
		}

		public DateTime MostRecentActivity
		{
			get { return GetDate(mostRecentActivityKey, DateTime.Now); }
		}

		/// <summary>
		/// Starts a new visit: the last activity of the previous one becomes the last visit.
		/// </summary>
		public void UpdateLastVisit()
		{
			userCookie[lastVisitKey] = GetDate(mostRecentActivityKey, DateTime.Now).Ticks.ToString(CultureInfo.InvariantCulture);
			WriteCookie();
		}

		public void UpdateMostRecentActivity()
		{
			userCookie[mostRecentActivityKey] = DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture);
			WriteCookie();
		}

		/// <summary>
		/// Sends the user cookie; it lasts a year.
		/// </summary>
		protected void WriteCookie()
		{
			userCookie.Expires = DateTime.Now.AddYears(1);
			WriteCookie(userCookie);
		}

		/// <summary>
		/// Sends a cookie for the given number of days; with autoLogin false (or no days) it ends with the browser session.
		/// </summary>
		public void WriteCookie(HttpCookie cookie, int days, bool autoLogin)
		{
			if (autoLogin && days > 0)
				cookie.Expires = DateTime.Now.AddDays(days);
			WriteCookie(cookie);
		}

		/// <summary>
		/// Removes a cookie from the browser by sending it expired.
		/// </summary>
		public void DeleteCookie(HttpCookie cookie)
		{
			cookie.Value = string.Empty;
			cookie.Expires = DateTime.Now.AddYears(-1);
			WriteCookie(cookie);
		}

		/// <summary>
		/// The site's cookie domain is used only when the request is for that domain.
		/// </summary>
		private void WriteCookie(HttpCookie cookie)
		{
			if (context == null)
				return;

			string domain = CSContext.Current.SiteSettings.CookieDomain;
			if (!string.IsNullOrEmpty(domain) && CSRegex.MatchNotTldRegex().IsMatch(domain) && context.Request.Url.Host.EndsWith(domain, StringComparison.OrdinalIgnoreCase))
			{
				cookie.Path = "/";
				cookie.Domain = domain;
			}
			context.Response.Cookies.Add(cookie);
		}
	}
}
