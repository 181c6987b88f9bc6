/*
 * Maps a request path to a rewritten URL. Paths matching the file expression given at construction
 * are left alone. For any other path, each location the set returns is asked in turn until one
 * gives a non-null URL. RewriteUrl then applies a chosen path and query string to the current
 * request.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;

namespace CommunityServer.Urls
{
	/// <summary>
	/// Summary description for UrlReWriteProvider.
	/// </summary>
	public class UrlReWriteProvider
	{
        private Regex _reWriteFilter;
        private LocationSet _locations;

        public UrlReWriteProvider( LocationSet locations, string fileExpression )
        {
            _locations = locations;
			// The filter is case-insensitive, so an expression such as \.aspx$ also matches .ASPX.
			_reWriteFilter = new Regex(fileExpression, RegexOptions.Compiled|RegexOptions.IgnoreCase);
        }

        public virtual string GetRewrittenUrl(HttpContext context)
        {
            string newUrl = null;
            string path = context.Request.Path;

            // A match excludes the path from rewriting, and the method returns null.
            if( !_reWriteFilter.IsMatch( path ) )
            {
                IList<Location> locations = _locations.FindLocationsByPath(path);

                // The first non-null result wins. If no location is found or none answers, null is
                // returned.
                foreach(Location location in locations)
                {
                    newUrl = location.GetReWrittenUrl( context, path, context.Request.Url.Query );
						
						
                    if(newUrl != null)
                        break;
                }

            }

            return newUrl;
        }

		/// <summary>
		/// Runs the same lookup without an HttpContext, taking the path and query string as
		/// arguments.
		/// </summary>
		public virtual string GetRewrittenUrl(string path, string queryString)
		{
			string newUrl = null;

			if( !_reWriteFilter.IsMatch( path ) )
			{
				IList<Location> locations = _locations.FindLocationsByPath(path);

				foreach(Location location in locations)
				{
					newUrl = location.GetReWrittenUrl( path, queryString );


					if(newUrl != null)
						break;
				}

			}

			return newUrl;
		}

        public virtual void RewriteUrl( HttpContext context, string path, string queryString )
        {
            // The null leaves path info empty, and true also sets the client file path to the new
            // path.
            context.RewritePath(path, null, queryString, true);
        }
	}
}
