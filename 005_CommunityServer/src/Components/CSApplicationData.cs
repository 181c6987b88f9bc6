using System;
using System.Collections.ObjectModel;
using System.Web;
using System.Web.UI;
using System.Xml;

namespace CommunityServer.Components
{
	/// <summary>
	/// Various helping functions relating to CS Applications.  Rather than knowing hard-coded information in multiple places we aggregate everything here
	/// so both ApplicationType and the CSApplicationData OM handle the same thing.
	/// </summary>
    public abstract class CSApplicationData : IComparable
    {
		/// <summary>
		/// This this CS Application type
		/// </summary>
		public abstract ApplicationType ApplicationType
		{
			get;
		}

		/// <summary>
		///  Provides a common name for this CS Application.
		/// </summary>
		public abstract string Name
		{
			get;
		}

        /// <summary>
        /// A link to access the application home page
        /// </summary>
	    public abstract Uri HomeUri
	    {
	        get;
	    }

	    /// <summary>
		/// An app can be enabled or disabled.
		/// This is a change-able state and has an administrative override to globally kill off whole applications.
		/// </summary>
		public abstract bool Enabled
		{
			get;
		}

		public abstract void SetEnabledStatus(bool enabled);

		/// <summary>
		/// This allows administrators to globally enable or disable a CS Application
		/// </summary>
		/// <returns></returns>
		/// <summary>How many sections the application has on the site, whatever the user may see.</summary>
		public virtual int SectionCount
		{
			get
			{
				SectionQuery query = new SectionQuery();
				query.ApplicationType = ApplicationType;
				query.IgnorePermissions = true;
				query.PageSize = 1;
				return Sections.GetSections(query, CSContext.Current, true, false).TotalRecords;
			}
		}

		public virtual bool IsApplicationAdministrator()
		{
			// Needs CSContext.Current and its User; subclasses can override who counts as
			// administrator.
			return CSContext.Current.User.IsAdministrator;
		}

        /// <summary>
        /// Whether or not the application supports search
        /// </summary>
	    public abstract bool IsSearchable
	    {
	        get;
	    }

        /// <summary>
        /// Whether or not the application supports tags
        /// </summary>
        public abstract bool SupportsTags
        {
            get;
        }

        /// <summary>
        /// Whether or not the application supports centralized file storage
        /// </summary>
        public abstract bool SupportsFileStorage
        {
            get;
        }

	    /// <summary>
	    /// Gets the link to the tag browser of the application.
	    /// </summary>
	    public abstract System.Uri GetTagBrowserUri(bool useCurrentContext);

	    /// <summary>
	    /// Gets the link to the tag browser of the application with an additional filter to see what has been tagged with specific tags.
	    /// </summary>
        public abstract Uri GetTagBrowserUri(string[] filterTags, bool useCurrentContext);

        public abstract System.Uri GetTagsRssUri(string[] filterTags, bool logicallyOrTags, bool useCurrentContext);

        /// <summary>
	    /// Simple access method to get a list of all the tags in a particular content "pool"
	    /// </summary>
	    /// <returns>A set of tags</returns>
        public abstract Collection<ITag> GetTags(bool useCurrentContext);

        /// <summary>
        /// Simple access method to get a list of all the tags in a particular content "pool" with an additional filter to get the
        /// tags most related to the content filtered by the "filterTags" supplied
        /// </summary>
        /// <param name="filterTags">Optional array of filter tags</param>
        /// <param name="useCurrentContext">Whether or not to use the tags that are associated with the current context</param>
        /// <returns>A set of tags</returns>
        public abstract Collection<ITag> GetTags(string[] filterTags, bool useCurrentContext);

        /// <summary>
        /// Method to return content filtered by the tags supplied as an array of strings
        /// </summary>
        /// <param name="filterTags">The array of filtertags</param>
        /// <param name="logicallyOrTags">Whether or not the tagset is being treated as a preference for content (or: true % false) </param>
        /// <param name="pageIndex">zero based page index of the first page</param>
        /// <param name="pageSize">Page size</param>
        /// <returns>A PagedSet of tagged content</returns>
        public abstract PagedSet<ITaggableContent> GetTaggedContent(string[] filterTags, bool logicallyOrTags, bool useCurrentContext, int pageIndex, int pageSize);

        /// <summary>
        /// Whether or not the application supports favorites
        /// </summary>
        public abstract bool SupportsFavorites
        {
            get;
        }

        public abstract PagedSet<IFavorableContent> GetFavorites ( User user, int pageIndex, int pageSize );

        /// <summary>
        /// Gets the application context for this app
        /// </summary>
        /// <param name="csContext"></param>
        /// <returns></returns>
        public abstract IApplicationContext GetApplicationContext(CSContext csContext);

		#region IComparable Members

		/// <summary>
		/// Orders applications by Name with culture-sensitive string comparison. obj must be a
		/// CSApplicationData: another type throws InvalidCastException, and null throws
		/// NullReferenceException, as does a null Name.
		/// </summary>
		public int CompareTo(object obj)
		{
			return Name.CompareTo(((CSApplicationData) obj).Name);
		}

		#endregion

	    /// <summary>
	    ///  Whether this application supports Hubs or not
	    /// </summary>
	    public abstract bool SupportsHubs
	    {
	        get;
	    }

	    public abstract IContentContainer GetContainer(CommunityServer.Hubs.Components.Hub hub, bool enabledOnly);

	    /// <summary>
	    /// Gets the application context for this app by page. This allows you to pass the page a 
        /// context for use in the moderation process. 
	    /// </summary>
	    /// <param name="page">The current page</param>
	    /// <returns>An application context</returns>
	    public virtual IPageContext GetPageContext(Page page)
	    {
	        // Null means the application supplies no page context; callers must allow for it.
	        return null;
	    }

	    public virtual int GetMaximumMediaWidth()
	    {
	        // Width comes from the site theme's "maximumMediaWidth" value, or 550 when unset.
	        return CSContext.Current.SiteThemeData.GetIntValue("maximumMediaWidth", 550);
	    }
	    public virtual int GetMaximumMediaHeight()
	    {
            //Hack to allow for max height of 0 which forces the server to resize proportionally to the width
	        return CSContext.Current.SiteThemeData.GetIntValue("maximumMediaHeight", 0);
	    }

        #region Centralized File Storage

	    /// <summary>
	    /// Returns null unless overridden, so callers must treat null as no file stored.
	    /// </summary>
	    public virtual ICentralizedFile AddFile(string fileName, System.IO.Stream stream, int contentLength)
	    {
	        return null;
	    }

        #endregion

        #region Design Time Theme

        /// <summary>
        /// Null means the application has no theme configuration to parse.
        /// </summary>
        public virtual object ParseThemeConfiguration(XmlNode node)
        {
            return null;
        }

        #endregion

        #region Dynamic Applications

        /// <summary>
        /// Does nothing by default.
        /// </summary>
        public virtual void ClearCSModules ( )
        {
        }

        #endregion
    }
}
