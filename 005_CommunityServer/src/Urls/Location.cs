/*
 * A rewrite location is a path prefix matched without regard to case, plus an ordered list of
 * rewrite rules. GetReWrittenUrl walks the rules in the order they were added and uses the first
 * that matches, with ThemePage supplying theme details for the rewritten path. The HttpContext
 * overload also records the application type and match details in the request items, or issues a
 * permanent redirect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Text.RegularExpressions;

namespace CommunityServer.Urls
{
	public class Location : IEnumerable
	{
		private static readonly string matchKey = "ReWritteUrlMatchKey";
		private static readonly string indexableKey = "ReWritteUrlIndexableKey";

		private Regex _regex;
		private string _path;
		private string _physicalPath;
		private List<ReWrittenUrl> _urls = new List<ReWrittenUrl>();

		private string _themeDir;
		private bool _exclude;
		private string _applicationType;

		public List<ReWrittenUrl> Urls
		{
			get { return _urls; }
		}

		public void Add(ReWrittenUrl url)
		{
			_urls.Add(url);
		}

		public int Count
		{
			get { return _urls.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return _urls.GetEnumerator();
		}

		public Location(string path, string physicalPath, string themeDir, bool exclude, string applicationType)
		{
			_path = path;

			// A null physical path falls back to the virtual path.
			if (physicalPath == null)
				_physicalPath = path;
			else
				_physicalPath = physicalPath;

			_exclude = exclude;
			_themeDir = themeDir;
			_applicationType = applicationType;

            // exclude blank regex, don't want to match everything.
            if (!string.IsNullOrEmpty(path))
                _regex = new Regex("^" + path, RegexOptions.Compiled | RegexOptions.IgnoreCase);
		}

		public virtual string ThemeDirectory
		{
			get { return _themeDir; }
		}

		public bool Exclude
		{
			get { return _exclude; }
		}

		public string ApplicationType
		{
			get { return _applicationType; }
		}

		public bool IsMatch(string url)
		{
			// A location built with an empty path has no regex and never matches. Otherwise the
			// path is used as a regex anchored at the start, so any special characters in it act
			// as pattern syntax.
			if (_regex == null)
				return false;

			return _regex.IsMatch(url);
		}

		public string PhysicalPath
		{
			get { return _physicalPath; }
		}

		public string Path
		{
			get { return _path; }
		}

		public virtual ThemePage ThemePage(ReWrittenUrl url)
		{
			return null;
		}

		public virtual string GetReWrittenUrl(ReWrittenUrl url, string path, string queryString)
		{
			return url.GetReWrittenUrl(path, queryString, ThemePage(url));
		}

		protected virtual void OnMatch(HttpContext context, ReWrittenUrl url, string newPath)
		{
			if (url.IsRedirect)
			{
				// The new path is resolved against the request URL, so a relative result becomes
				// absolute before it is sent as the 301 location.
				Uri uri = new Uri(context.Request.Url, newPath);
				context.Response.RedirectLocation = uri.ToString();
				context.Response.StatusCode = 301;
				// In classic ASP.NET, Response.End ends the request by aborting the thread, so the
				// item writes below normally run only for matches that are not redirects.
				context.Response.End();
			}

			context.Items[matchKey] = url.Name;
			context.Items[indexableKey] = url.Indexable;
		}

		/// <summary>
		/// Looks for the first match in the collection of Url objects
		/// using a url. 
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public virtual string GetReWrittenUrl(HttpContext context, string path, string queryString)
		{
			// This is set before the loop so the location's own type stands when no rule matches
			// or the matching rule has none.
			context.Items["ReWritteUrlApplicationType"] = ApplicationType;

			string newPath = null;
			if (Count > 0)
			{
				foreach (ReWrittenUrl url in this)
				{
					if (url.IsMatch(path))
					{
						if (url.ApplicationType != null)
							context.Items["ReWritteUrlApplicationType"] = url.ApplicationType;

						newPath = this.GetReWrittenUrl(url, path, queryString);

						this.OnMatch(context, url, newPath);

						break;
					}
				}
			}

			// Null means no rule matched.
			return newPath;
		}

		/// <summary>
		/// Looks for the first match in the collection of Url objects
		/// using a url. 
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public virtual string GetReWrittenUrl(string path, string queryString)
		{
			string newPath = null;
			if (Count > 0)
			{
				foreach (ReWrittenUrl url in this)
				{
					if (url.IsMatch(path))
					{
						newPath = this.GetReWrittenUrl(url, path, queryString);
						break;
					}
				}
			}

			return newPath;
		}
	}
}
