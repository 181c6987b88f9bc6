/*
 * Exposes a wiki page revision to data-bound templates in the same way as the comment binding.
 * GetPropertyValue renders the revision body, GetHyperLink builds the link chosen by LinkTo, and
 * DataSource loads the current revision from the request context on first read and caches it.
 * Reading the body can also count a page view.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Wikis.Controls
{
	public class PageRevisionData : CommunityServer.Controls.ObjectDataBase
	{

        private PageRevision _revision;

        protected override object GetPropertyValue(string property)
        {
            if (!string.IsNullOrEmpty(property) && DataSource != null)
            {
                PageRevision revision = DataSource as PageRevision;
                
                switch (property.ToLower())
                {
                    case "formattedbody":
                    case "body":
                        // The view count of the revision's page is incremented only when
                        // IncrementViewCount is on and TruncateAt is negative. This happens on
                        // every read of body or formattedbody, so binding both in one template
                        // counts the view twice.
                        if (IncrementViewCount && TruncateAt < 0)
                            WikiControlUtility.Instance().IncrementViewsCount(Page, revision.Page);
                        return revision.RenderedBody(PostTarget.AllHTML);
                }
            }

            return base.GetPropertyValue(property);
        }

        protected override HyperLink GetHyperLink()
        {
            HyperLink hyperLink = null;

            // Ensure we have a post to link to
            if (LinkTo != PageRevisionLinkTo.Nothing)
            {
                PageRevision revision = DataSource as PageRevision;

                if (revision != null)
                {
                    // The wiki is looked up by the page's wiki ID to choose between hub and plain
                    // view URLs.
                    Wiki wiki = CommunityServer.Wikis.Components.Wikis.GetWiki(revision.Page.WikiID);
                    CSContext context = WikiControlUtility.Instance().GetCurrentCSContext(Page);

                    switch (LinkTo)
                    {
                        case PageRevisionLinkTo.Revision:
                            hyperLink = new HyperLink();
                            // Wikis hosted in a hub link to the hub view of the revision; all
                            // others link to the normal view.
                            if (wiki.Hub == null)
                                hyperLink.NavigateUrl = WikiUrls.Instance().View(revision);
                            else
                                hyperLink.NavigateUrl = WikiUrls.Instance().HubView(revision);
                            break;
                        case PageRevisionLinkTo.User:
                            User poster = revision.User;
                            // A missing or anonymous poster gets no link, so the method returns
                            // null.
                            if (poster != null && !poster.IsAnonymous)
                            {
                                hyperLink = new HyperLink();
                                hyperLink.NavigateUrl = Globals.GetSiteUrls().UserProfile(poster.Username);
                                hyperLink.ToolTip = poster.DisplayName;
                            }
                            break;
                    }
                }
            }

            return hyperLink;
        }

        /// <summary>
        /// Assigning anything other than a PageRevision, including null, throws
        /// InvalidCastException.
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_revision == null)
                    _revision = WikiControlUtility.Instance().GetCurrentPageRevision(this);

                return _revision;
            }
            set
            {
                if (value is PageRevision)
                {
                    _revision = value as PageRevision;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid PageRevision object");
                }
            }
        }

        /// <summary>
        /// Determines which property the HyperLink will link to
        /// </summary>
        public PageRevisionLinkTo LinkTo
        {
            get { return (PageRevisionLinkTo)(ViewState["LinkTo"] ?? PageRevisionLinkTo.Nothing); }
            set { ViewState["LinkTo"] = value; }
        }

        /// <summary>
        /// Gets or sets a value indicting whether to incremenet the view count
        /// </summary>
        public bool IncrementViewCount
        {
            // Off by default, so views are not counted unless the markup turns this on.
            get { return ((bool)(ViewState["IncrementViewCount"] ?? false)); }
            set { ViewState["IncrementViewCount"] = value; }
        }
    }

}
