/*
 * Streams a stored ink item as a GIF image, looked up by the "inkid" query value.
 */
using System.Web;
using System.Web.Caching;
using System.Text;
using System.Web.Security;
using CommunityServer.Components;

namespace CommunityServer.Components.HttpHandler
{
    /// <summary>
    /// Handler responsible for crap ink stuff
    /// </summary>
    public class InkHandler : IHttpHandler
    {

        #region IHttpHandler Members

        public void ProcessRequest(HttpContext context)
        {
            CSContext csContext = CSContext.Current;
            int inkID = csContext.GetIntFromQueryString("inkid", -1);
            // A missing or non-positive id, or an id with no stored ink, leaves the response
            // untouched.
            if (inkID > 0)
            {
                InkData ink = CommunityServer.Components.Ink.Get(inkID);
                if (ink != null)
                {
                    context.Response.ClearContent();
                    context.Response.ContentType = "image/gif";
                    // The Last-Modified header is taken from the ink's update time.
                    context.Response.Cache.SetLastModified(ink.DateUpdated);
                    context.Response.BinaryWrite(ink.GetBytes());
                }
            }
        }

        public bool IsReusable
        {
            // No per-request state is kept in fields, so one instance can serve many requests.
            get { return true; }
        }

        #endregion
    }
}
