/*
 * Serves the gallery slideshow feed. It reads optional CategoryID, Width and Height query values
 * into fields, marks the HTTP response as not cacheable or storable by clients, and then hands off
 * to the base handler. Through the CacheKey and BuildFeed overrides, the base handler builds the
 * XML with GallerySlideshowWriter. Because the key combines section, category and both sizes, each
 * variant of the feed gets its own cache entry.
 */
using System;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Components.Syndication; 
using CommunityServer.Configuration;
using CommunityServer.Galleries;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Components
{
	public class GallerySlideshowHandler : BaseGallerySyndicationHandler
	{
        /// <summary>
        /// A value of -1 means no category was requested, and CacheKey then leaves the category
        /// segment out.
        /// </summary>
        protected int CategoryID = -1;

        private int mainImageWidth = -1;
        private int mainImageHeight = -1;

		public GallerySlideshowHandler()
		{
		}

        public int MainImageWidth
        {
            get { return mainImageWidth; }
            set { mainImageWidth = value; }
        }

        public int MainImageHeight
        {
            get { return mainImageHeight; }
            set { mainImageHeight = value; }
        }

		protected override string CacheKey
		{
			get
			{
				// Example: section 5, no category, width 400 and height 300 give
				// "Gallery:5:Type:SlideShowPro:W:400:H300". The height segment has no colon after
				// H, and a null section gives an empty ID, as in "Gallery::Type:...".
				if (this.CurrentSection == null)
					return string.Format("Gallery:{0}:Type:{1}:W:{2}:H{3}", "", "SlideShowPro", this.MainImageWidth, this.MainImageHeight);
                
				if (this.CategoryID == -1)
					return string.Format("Gallery:{0}:Type:{1}:W:{2}:H{3}", this.CurrentSection.SectionID, "SlideShowPro", this.MainImageWidth, this.MainImageHeight);

				return string.Format("Gallery:{0}:Category:{1}:Type:{2}:W:{3}:H{4}", this.CurrentSection.SectionID, this.CategoryID, "SlideShowPro", this.MainImageWidth, this.MainImageHeight);
			}
		}

		protected override void ProcessFeed()
		{
			// These values must be read before base.ProcessFeed runs, because CacheKey and
			// BuildFeed read the fields; -1 is passed to Globals.SafeInt as the fallback.
			if (this.Context.Request.QueryString["CategoryID"] != null)
				this.CategoryID = Globals.SafeInt(this.Context.Request.QueryString["CategoryID"], -1);

            if (this.Context.Request.QueryString["Width"] != null)
                this.MainImageWidth = Globals.SafeInt(this.Context.Request.QueryString["Width"], -1);

            if (this.Context.Request.QueryString["Height"] != null)
                this.MainImageHeight = Globals.SafeInt(this.Context.Request.QueryString["Height"], -1);

		    HttpContext context = CSContext.Current.Context;

		    if (context != null)
		    {
                // Together these headers stop browsers and intermediaries from keeping or reusing
                // the response, so every request reaches the handler again.
                context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
                context.Response.Cache.SetLastModified(System.DateTime.Now);
                context.Response.Cache.SetAllowResponseInBrowserHistory(false);
                context.Response.Cache.SetValidUntilExpires(false);
                context.Response.Cache.SetNoStore();
            }

			base.ProcessFeed();
		}

		protected override CachedFeed BuildFeed()
		{
			BaseSyndicationWriter feedWriter = null;

			// One timestamp is used for both the date and its string form in the CachedFeed, so
			// the two always agree.
			DateTime updated = DateTime.Now;

			feedWriter = new GallerySlideshowWriter(this.CurrentGallery, this.BaseUrl, this.CategoryID, this.MainImageWidth, this.MainImageHeight);
			return new CachedFeed(updated, updated.ToString(), feedWriter.GetXml());
		}
	}
}
