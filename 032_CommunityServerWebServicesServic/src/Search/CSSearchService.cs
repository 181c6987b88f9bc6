/*
 * Exposes one REST search method, indexposts, on top of the API-key handling of CSRequestHandler.
 * A GET whose segments after indexposts, or whose query string, supply criteria is passed to
 * SearchFactory.GetIndexPosts, and the returned object is serialized as the XML body.
 */
using System;
using System.Web;
using System.Xml.Serialization;

using CommunityServer.WebServices.Serialization.Search;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Common.Rest;
using CommunityServer.WebServices.Services.Common;
using CommunityServer.WebServices.Services.Common.Rest;
using System.Net;

namespace CommunityServer.WebServices.Services.Search
{
    /// <summary>
    /// Top most element of the CommunityServer machine,
    /// Use for applicaiton to applicaiton searchs
    /// </summary>
    public class CSSearchService : CSRequestHandler
    {
        [RestMethod("indexposts", RequestType.Get)]
        public virtual ResourceResponse SearchGet(RequestInfo ri)
        {
            // With no segment after the method name and no query string, the request is refused
            // with 409 before any search runs.
            if (ri.QueryOptions.Count <= 0)
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "You must specify search criteria");

            ResourceResponse response = new ResourceResponse();
            response.Body = SearchFactory.GetIndexPosts(ri.QueryOptions);
            return response;
        }

        protected override string WriteHelp(HttpContext context)
        {
            return "<h1>Welcome to the Search Rest API</h1>";
        }
    }
}
