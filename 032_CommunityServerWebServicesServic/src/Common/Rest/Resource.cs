namespace CommunityServer.WebServices.Services.Common.Rest
{
    using System;

    /// <summary>
    /// Abstract class for a resource
    /// </summary>
    public abstract class Resource
    {
        /// <summary>
        /// returns the Object for request
        /// </summary>
        /// <param name="ri">in request</param>
        /// <returns>object</returns>
        public abstract object GetObject(RequestInfo ri);
    }
}
