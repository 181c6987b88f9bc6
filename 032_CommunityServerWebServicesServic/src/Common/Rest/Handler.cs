namespace CommunityServer.WebServices.Services.Common.Rest
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.Caching;
    using CommunityServer.WebServices.Serialization.Common;

    /// <summary>
    /// Rest handler for service calls
    /// </summary>
    public abstract class Handler : IHttpHandler
    {
        /// <summary>
        /// Dictionary of the resource objects
        /// </summary>
        protected static readonly Dictionary<string, Type> resources = new Dictionary<string, Type>();

        /// <summary>
        /// Registration hook for resources; currently adds nothing to the resource collection.
        /// </summary>
        /// <param name="key">resource key, ex. GetAllComments/24328/25345 (note PathInfo region)</param>
        /// <param name="t">type of resource to call when key/PathInfo is requested</param>
        protected static void AddResources(string key, Type t)
        {
        }

        /// <summary>
        /// Retreive a single resource for an rest call.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        protected static Resource GetResource(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key", "The resource key cannot be null");
            }

            if (resources.ContainsKey(key))
            {
                return Activator.CreateInstance(resources[key]) as Resource;
            }

            throw new ArgumentException("No resource exists for the selected key", key);
        }

        /// <summary>
        /// Returns the ASP.NET IHttpHandler instance that initializes, delegates, 
        /// and terminates manages the service call for the current HTTP request.
        /// </summary>
        /// <param name="context">The HttpContext object for the current Web request.</param>
        public void ProcessRequest(HttpContext context)
        {
        }

        /// <summary>
        /// Indicates whether the System.Web.IHttpHandler is reusable.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }
    }
}
