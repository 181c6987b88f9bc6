using System;
using System.Text.RegularExpressions;

namespace CommunityServer.Urls
{
	/// <summary>
	/// Conatins definition of variable format for rewriting url.
	/// </summary>
	public class ReWrittenUrl
	{		
		private string _name;	
        private string _path;	
        private string _pattern;
        private Regex _regex;
		private IndexableOption _indexable;
		private string _applicationType;
        private string _defaultPage;
        private bool _isRedirect;

		public ReWrittenUrl(string name, string pattern, string path, string defaultPage, bool redirect, IndexableOption indexable, string appType)
		{			
			_name = name;			
			_path = path;                        
            // Anchored at the start only. Replace swaps just the matched part, so anything after
            // it is kept. For example, pattern "a/" on "a/x" with path "p" gives "px".
            _pattern = "^" + pattern;
            _defaultPage = defaultPage;
            _isRedirect = redirect;
			_indexable = indexable;
			_applicationType = appType;
            // Compiled once per definition. Matching ignores case.
            _regex = new Regex(_pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
		}

        /// <summary>
        /// Evaluate the url to ensure it matches
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public bool IsMatch(string url)
        {
            return _regex.IsMatch(url);
        }

        /// <summary>
        /// Get value of given name from the url
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string NamedValue(string url, string name)
        {
            // Returns "" when the url does not match or the group name does not exist. The regex
            // runs again on every call.
            return _regex.Match(url).Groups[name].Value;
        }

        public string Pattern
        {
            get { return _pattern; }
        }

		/// <summary>
		/// Name of this ReWrittenUrl (page)
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// The url to rewrite to (i.e. .aspx url)
		/// </summary>
        public string Path
        {
            get { return _path; }
        }

        /// <summary>
        /// Is this a redirect url (not yet used)
        /// </summary>
        public bool IsRedirect
        {
            get { return _isRedirect; }
        }

        /// <summary>
        /// Determines if searcheninge spiders can search this page for links
        /// </summary>
        public IndexableOption Indexable
        {
            get { return _indexable; }
        }

		/// <summary>
		/// Indicates if this rewrite definition belongs to all subapps, blogs, or what.  Possible values are "All", "Common", "Blogs", "Galleries", "Forums", etc.
		/// </summary>
		public string ApplicationType
		{
			get { return _applicationType; }
		}

		/// <summary>
		/// Validates the address for expansion, and rewrites it if it is a valid expansion address.
		/// </summary>
		/// <param name="url">URL to validate and rewrite.</param>
		/// <param name="qs">QueryString from URL</param>
        /// <param name="tp">ThemePage that might be associated w/ the url</param>
		/// <returns></returns>
        public virtual string GetReWrittenUrl(string url, string qs, ThemePage tp)
		{
            string page = _defaultPage;
            if (tp != null && !string.IsNullOrEmpty(tp.Page))
                page = tp.Page;

			// With a ThemePage, _path is a format string: {0} is the name, {1} the directory and
			// {2} the page. Literal braces must be doubled. Without a ThemePage, _path is used
			// unformatted.
			string path = tp == null 
                ? _path 
                : string.Format(_path, tp.Name, tp.Directory, page);

            // The path is a regex replacement, so $ group references in it are substituted.
            url = _regex.Replace(url, path);

            // Fix-up Querystring if necessary
            if (qs != null && qs.StartsWith("?") && url.Contains("?"))
                qs = qs.Replace("?", "&");

			// A null qs formats as nothing.
			return string.Format("{0}{1}", url, qs);
		}
	}
}
