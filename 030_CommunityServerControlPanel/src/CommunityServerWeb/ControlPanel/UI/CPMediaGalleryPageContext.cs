/*
 * Page context for media gallery control panel pages, reporting MediaGallery as the application
 * type. GetCurrent first tries the gallery held by the current page when the requested type may be
 * a MediaGallery, and otherwise falls back to the base lookup scoped to MediaGallery.
 */
using System;
using System.Web.UI;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServerWeb.ControlPanel.UI
{
    public class CPMediaGalleryPageContext : CPPageContext
    {
        public CPMediaGalleryPageContext(Page page)
            : base(page)
        { }

        public override ApplicationType CurrentApplicationType
        {
            get { return ApplicationType.MediaGallery; }
        }

        public override T GetCurrent<T>()
        {
            Type type = typeof(T);

            if (Globals.MayBeType(typeof(MediaGallery), type))
            {
                BaseMediaGalleryPage page = CurrentPage as BaseMediaGalleryPage;
                if (page != null)
                {
                    // The as cast yields null when the page's gallery is not a T, so control falls
                    // through to the base lookup.
                    T t = page.CurrentMediaGallery as T;
                    if (t != null)
                        return t;
                }
            }
            return base.GetCurrent<T>(ApplicationType.MediaGallery);
        }
    }
}
