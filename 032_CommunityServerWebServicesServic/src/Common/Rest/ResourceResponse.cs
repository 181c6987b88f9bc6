/*
 * Holds what a REST resource handler returns. It carries a body, a status code that starts as OK,
 * an optional new location, optional Last-Modified and ETag values with flags for whether each is
 * set, and extra headers.
 */
using System;
using System.Collections.Specialized;
using System.Net;

namespace CommunityServer.WebServices.Services.Common.Rest
{
    public class ResourceResponse
    {
        public object Body;
        private DateTime? _lastModifiedHeader;
        private string _etag;
        public string NewLocation;
        public HttpStatusCode StatusCode = HttpStatusCode.OK;
        /// <summary>
        /// The collection is created with the response and exposed only through a getter, so
        /// callers add headers to it rather than replace it.
        /// </summary>
        private NameValueCollection _headers = new NameValueCollection();


        public DateTime? LastModifed { get { return this._lastModifiedHeader; } set { this._lastModifiedHeader = value; } }
        public bool HasLastModifed { get { return this._lastModifiedHeader.HasValue; } }

        public string ETag { get { return this._etag; } set { this._etag = value; } }
        public bool HasETag { get { return (this.ETag != null); } }


        public NameValueCollection Headers { get { return this._headers; } }
    }
}
