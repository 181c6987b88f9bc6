namespace CommunityServer.WebServices.Services.Common.Rest
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using CommunityServer.WebServices.Serialization.Common;

    /// <summary>
    /// RequestHelpers parses the REST request Url and returns a RequestInfo 
    /// converted class encapsulating all the elements of the request.
    /// </summary>
    public static class RequestHelper
    {
        /// <summary>
        /// 'Routes' the Rest call to the correct resource based on the Rest Method and Request Type.
        /// </summary>
        /// <param name="context">The HttpContext object for the current Web request.</param>
        /// <returns>RequestInfo class.</returns>
        public static RequestInfo GetInfo(HttpContext context)
        {
            RequestInfo i = new RequestInfo();
            i.Context = context;

            string requestType = context.Request.RequestType;

            i.RequestType = (RequestType)Enum.Parse(typeof(RequestType), requestType, true);

            if (i.RequestType == RequestType.POST && context.Request.Headers["verb"] != null)
            {
                i.RequestType = (RequestType)Enum.Parse(typeof(RequestType), context.Request.Headers["verb"], true);
            }

            if (context.Request.Headers["verb"] != null && context.Request.Headers["verb"].ToLower() == "head")
            {
                i.RequestType = RequestType.HEAD;
            }

            requestType = context.Request.Headers["rest-requested-response"] ?? "Xml";
            i.ResponseType = (ResponseType)Enum.Parse(typeof(ResponseType), requestType, true);
            string url = context.Request.PathInfo;

            if (url.StartsWith("/"))
            {
                url = url.Substring(1);
            }

            if (url.EndsWith("/"))
            {
                url = url.Substring(0, url.Length-1);
            }

            if (String.IsNullOrEmpty(url)) 
            {
                url = "empty";
            }
            
            i.Parameters = new List<string>(url.ToLower().Split('/'));
            return i;
        }
    }
}
