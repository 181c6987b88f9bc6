/*
 * Carries the parsed parts of one REST request between the request parsing and the service
 * handlers: method, path parameters, query options, verb, response format, HTTP context and
 * caller.
 */
namespace CommunityServer.WebServices.Services.Common.Rest
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CommunityServer.WebServices.Serialization.Common;
    using System.Web;

    public class RequestInfo
    {
        public string Method;

        public List<string> PreConditions;

        public List<string> QueryOptions;

        public List<string> Parameters;

        public RequestType RequestType;

        public ResponseType ResponseType;

        public HttpContext Context;

        public IServiceUser User;

        public bool IsAuthenticated;

        public bool RequiresAuthentication;

        /// <summary>
        /// Matches by substring, so "sort" finds "sortby=date". QueryOptions must be non-null
        /// before this is called.
        /// </summary>
        public bool HasQueryOption(string contains)
        {
            foreach (string qo in QueryOptions)
            {
                if (qo.Contains(contains))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
