using System;
using System.Web;
using CommunityServer;
using CommunityServer.Components;
using Group = CommunityServer.Components.Group;
using CommunityServer.Configuration;
using System.Text.RegularExpressions;

namespace CommunityServer.MediaGalleries.Components
{
    /// <summary>
    /// MediaGalleryCookie stores individualized per-user media gallery settings, such as the preferred view type, on the client.
    /// </summary>
    public class MediaGalleryCookie
    {
        protected HttpCookie _cookie;

        private HttpContext _context;
        private CSContext _csContext;

        /// <summary>
        /// Reuses the cookie the request sent, if any. Otherwise a new one is created and only sent
        /// to the client when a setting is written.
        /// </summary>
        public MediaGalleryCookie()
        {
            _csContext = CSContext.Current;
            _context = _csContext.Context;

            string cookieName = "CommunityServer-MediaGallery";
            if ((_context != null) && (_context.Request != null))
            {
                _cookie = _context.Request.Cookies[cookieName];
            }

            if (_cookie == null)
            {
                _cookie = new HttpCookie(cookieName);
            }
        }

        /// <summary>
        /// Sets the viewing option for the entire site
        /// </summary>
        /// <param name="viewType"></param>
        public void SetMediaGalleryViewType(string viewType)
        {
            _cookie["vt"] = viewType;
            WriteCookie();
        }

        /// <summary>
        /// Per-group settings use the key "vt-g" plus the group ID, for example "vt-g12" for group
        /// 12.
        /// </summary>
        public void SetMediaGalleryViewType(string viewType, Group group)
        {
            _cookie["vt-g" + group.GroupID.ToString()] = viewType;
            WriteCookie();
        }

        /// <summary>
        /// Per-gallery settings use the key "vt-m" plus the section ID, for example "vt-m7" for
        /// section 7.
        /// </summary>
        public void SetMediaGalleryViewType(string viewType, MediaGallery mediaGallery)
        {
            _cookie["vt-m" + mediaGallery.SectionID.ToString()] = viewType;
            WriteCookie();
        }

        /// <summary>
        /// Gets the viewing option for the entire site
        /// </summary>
        public string GetMediaGalleryViewType()
        {
            // A missing value or one the theme doesn't recognise gives an empty string, so callers
            // fall back to the default view.
            string viewType = _cookie["vt"];
            // check to see if it is something we recognize, if not, set it to default
            if (string.IsNullOrEmpty(viewType) || !MediaGalleryThemeConfiguration.Instance().IsValidMediaGalleryViewType(viewType))
            {
                return string.Empty;
            }
            return viewType;
        }

        public string GetMediaGalleryViewType(Group group)
        {
            string viewType = _cookie["vt-g" + group.GroupID.ToString()];
            // check to see if it is something we recognize, if not, set it to default
            if (string.IsNullOrEmpty(viewType) || !MediaGalleryThemeConfiguration.Instance().IsValidMediaGalleryViewType(viewType))
            {
                return string.Empty;
            }
            return viewType;
        }

        public string GetMediaGalleryViewType(MediaGallery mediaGallery)
        {
            string viewType = _cookie["vt-m" + mediaGallery.SectionID.ToString()];
            // check to see if it is something we recognize, if not, set it to default
            if (string.IsNullOrEmpty(viewType) || !MediaGalleryThemeConfiguration.Instance().IsValidMediaGalleryViewType(viewType))
            {
                return string.Empty;
            }
            return viewType;
        }

        /// <summary>
        /// The configured cookie domain and a root path are used only when the domain passes the
        /// not-TLD check and appears in the request URL. Otherwise the cookie's current path and
        /// domain are kept.
        /// </summary>
        protected void WriteCookie()
        {
            string domain = this._csContext.SiteSettings.CookieDomain.ToString();
            string absoluteUri = _context.Request.Url.AbsoluteUri;
            if (CSRegex.MatchNotTldRegex().IsMatch(domain) && absoluteUri.IndexOf(domain) > -1)
            {
                this._cookie.Path = "/";
                this._cookie.Domain = domain;
            }

            this._context.Response.Cookies.Add(this._cookie);
        }
    }
}
