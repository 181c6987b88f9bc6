/*
 * Blog search form whose data source is a `Weblog`, resolved lazily from the current page context
 * unless set explicitly. On submit it builds the query string through `SearchProvider` and
 * redirects to a site-wide, hub or per-blog search page, depending on the blog.
 */
using System;
using System.Web;
using CommunityServer.Blogs.Components;
using CommunityServer.Hubs.Components;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// Overrides the standard CSControls.SearchForm behavior
	/// using WeblogControlUtility.Instance().GetCurrentWeblog()
	/// as the datasource
	/// </summary>
	public class SearchForm : CommunityServer.Controls.SearchForm
	{
		public CommunityServer.Blogs.Components.Weblog _blog;

		public override object DataSource {
			get 
			{ 
				// The lookup runs on each read while the field is still null, so a failed lookup
				// is retried on the next read.
				if(_blog == null)
				{
					// default the dataSource field
					_blog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
				}

				return _blog; 
			}
            set
            {
                // Null also fails the `is` test, so assigning null throws rather than clearing the
                // blog.
                if (value is CommunityServer.Blogs.Components.Weblog)
                {
                    _blog = value as CommunityServer.Blogs.Components.Weblog;
                }
                else
                {
                    throw new System.InvalidCastException("DataSource must be a valid Weblog object");
                }
            }
		}

        protected override void RedirectToSearchResults(SearchQuery query)
        {
            Weblog blog = DataSource as Weblog;

            // No blog gives the site search; a blog inside a hub gives the hub search keyed by the
            // hub's application key; otherwise the blog's own search page is used.
            if (blog == null)
                HttpContext.Current.Response.Redirect(SiteUrls.Instance().SearchForText(SearchProvider.Instance().SearchQueryString(query)));
            else if (blog.Hub != null)
                HttpContext.Current.Response.Redirect(
                    HubUrls.Instance().Search(
                        blog.Hub.ApplicationKey,
                        SearchProvider.Instance().SearchQueryString(query)));
            else
                HttpContext.Current.Response.Redirect(BlogUrls.Instance().IndividualSearch((Weblog)DataSource, SearchProvider.Instance().SearchQueryString(query)));
        }
    }
}
