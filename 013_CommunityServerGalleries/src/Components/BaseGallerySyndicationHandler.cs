/*
 * Gives the shared syndication handler its gallery settings. The cache time comes from the gallery
 * configuration and the base URL is the request's host path. The content to syndicate is the
 * current gallery, loaded once from the context's application key with a view check.
 */
using CommunityServer.Galleries.Components;
using CommunityServer.Components;
using System.Web;

namespace CommunityServer.Galleries.Components
{
    public abstract class BaseGallerySyndicationHandler : BaseSyndicationHandler
    {
        private GalleryConfiguration _galleryConfig;
        private Gallery gallery;

        public BaseGallerySyndicationHandler() : base() { }

        protected GalleryConfiguration GalleryConfig {
            get
            {
                if (_galleryConfig == null) _galleryConfig = GalleryConfiguration.Instance();
                return _galleryConfig;
            }
        }

        protected override int CacheTime
        {
            get { return CSCache.SecondFactorCalculate(GalleryConfig.RssCacheWindowInSeconds); }
        }

        protected override string BaseUrl
        {
            get { return Globals.HostPath(this.Context.Request.Url); }
        }

        public override IViewableContent ContentForSyndication
        {
            get { return CurrentGallery; }
        }

        protected Section CurrentSection
        {
            get
            {
                CSContext context = CSContext.Current;
				// Loads and checks only on first access, and the result stays null when the
				// context has no application key. The shown application-key lookup asks for the
				// collection without permission filtering, so the AccessCheck here is the view
				// check for the feed.
				if (gallery == null && context.ApplicationKey != null)
				{
					gallery = Galleries.GetGallery(context.ApplicationKey);
					Permissions.AccessCheck(gallery, Permission.View, context.User);
				}
                return gallery;
            }
        }

        protected Gallery CurrentGallery
        {
            get { return CurrentSection as Gallery; }
        }

    }
}
