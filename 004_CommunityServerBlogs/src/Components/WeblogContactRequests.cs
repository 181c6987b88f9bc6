using System;
namespace CommunityServer.Blogs.Components
{
    /// <summary>
    /// Class WeblogContactRequests.
    /// </summary>
	public class WeblogContactRequests
	{
        /// <summary>
        /// Deletes the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="weblogId">The weblog id.</param>
		public static void Delete(int id, int weblogId)
		{
            CommunityServer.Blogs.Components.WeblogDataProvider.Instance().DeleteWeblogContactRequest(id, weblogId);
		}

        /// <summary>
        /// Adds the specified contact request.
        /// </summary>
        /// <param name="contactRequest">The contact request.</param>
        /// <returns>WeblogContactRequest.</returns>
        public static WeblogContactRequest Add(WeblogContactRequest contactRequest)
        {
            // Every visitor-supplied field is run through the HTML scrubber before it is stored.
            contactRequest.Body = CommunityServer.Components.HtmlScrubber.Clean(contactRequest.Body, false, true);
            contactRequest.Subject = CommunityServer.Components.HtmlScrubber.Clean(contactRequest.Subject, false, true);
            contactRequest.Name = CommunityServer.Components.HtmlScrubber.Clean(contactRequest.Name, false, true);
            contactRequest.EmailAddress = CommunityServer.Components.HtmlScrubber.Clean(contactRequest.EmailAddress, false, true);
            // The returned object is the same instance that was passed in, now carrying the new ID
            // and the cleaned field values.
            contactRequest.Id = CommunityServer.Blogs.Components.WeblogDataProvider.Instance().AddWeblogContactRequest(contactRequest);
			return contactRequest;
        }

        /// <summary>
        /// Approves the weblog contact request.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="weblogId">The weblog id.</param>
        public static void ApproveWeblogContactRequest(int id, int weblogId)
        {
            WeblogDataProvider.Instance().ApproveWeblogContactRequest(id, weblogId);
        }

        /// <summary>
        /// Gets the weblog contact request.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>WeblogContactRequest.</returns>
        public static WeblogContactRequest GetWeblogContactRequest(int id)
        {
            return WeblogDataProvider.Instance().GetWeblogContactRequest(id);
           
        }

        /// <summary>
        /// Gets the weblog contact requests.
        /// </summary>
        /// <param name="weblogId">The weblog id.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns>PagedSet&lt;WeblogContactRequest&gt;.</returns>
        public static CommunityServer.Components.PagedSet<WeblogContactRequest> GetWeblogContactRequests(int weblogId, int pageIndex, int pageSize)
        {
            return WeblogDataProvider.Instance().GetWeblogContactRequests(weblogId, pageIndex, pageSize);
        }

        /// <summary>
        /// Gets the weblog contact requests.
        /// </summary>
        /// <param name="weblogId">The weblog id.</param>
        /// <param name="isModerated">if set to <c>true</c> [is moderated].</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns>PagedSet&lt;WeblogContactRequest&gt;.</returns>
        public static CommunityServer.Components.PagedSet<WeblogContactRequest> GetWeblogContactRequests(int weblogId, bool isModerated, int pageIndex, int pageSize)
        {
            return WeblogDataProvider.Instance().GetWeblogContactRequests(weblogId, isModerated, pageIndex, pageSize);
        }
	}
}
