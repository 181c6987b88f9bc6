/*
 * Turns a short base-36 token in the query string into a stored URL and answers with a 301
 * redirect to it, carrying over any extra query values. With no query string it sends the visitor
 * to the referrer, or ends the response when there is none.
 */
using System;
using System.Web;

namespace CommunityServer.Components.HttpHandler
{
	/// <summary>
	/// HTTP Handler for Content ID based URLs, i.e. http://TinyUrl.com/5bbyz
	/// </summary>
	public class TinyUrlHttpHandler : IHttpHandler
	{
		public void ProcessRequest(HttpContext context)
		{
			string qs = null;

			if(context.Request.QueryString.Count > 0) {
			
				// The first query value is taken as the token, whatever its key is.
				qs = context.Request.QueryString[0];

				String location = LookupUrl(qs);
			
				// 301 Redirect
				context.Response.StatusCode = 301;
				context.Response.Status = "301 Moved Permanently";

				// A token that does not decode to a positive number, or has no stored URL, gives
				// null, and the redirect then goes to the site root.
				if(location != null)
				{
					// support additional querystring values
					if( context.Request.QueryString.Count > 1 )
					{
                        foreach ( string key in context.Request.QueryString.Keys )
                        {
                            if ( !string.IsNullOrEmpty ( key ) && key != qs )
                            {
                                // Extra pairs are URL-encoded and joined with ? the first time and
                                // & afterwards, so a stored URL that already has a query string
                                // keeps it.
                                if ( !location.Contains ( "?" ) )
                                    location += "?";
                                else
                                    location += "&";

                                location += Globals.UrlEncode(key) + "=" + Globals.UrlEncode(context.Request.QueryString[key]);
                            }
                        }
					}

					context.Response.AddHeader("Location", location);
				}
				else
					context.Response.AddHeader("Location", "/");
			}  
			else if(context.Request.UrlReferrer != null)
			{
				context.Response.AddHeader("Location", context.Request.UrlReferrer.ToString());
			}
			else
				context.Response.End();
		
		}

		private string LookupUrl(string qs)
		{
			string url = null;
			long urlId = Base36.Base36ToNumber(qs);

			if(urlId > 0) {
				url = CommonDataProvider.Instance().LookupURL(urlId);
			}
			return url;
		}

		public bool IsReusable
		{
			get { return false; }
		}
	}
}
