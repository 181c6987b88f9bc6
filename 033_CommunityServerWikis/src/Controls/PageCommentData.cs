/*
 * Exposes a wiki page comment to data-bound templates. Property lookups go through
 * GetPropertyValue and link building through GetHyperLink, and both read the comment from
 * DataSource. DataSource loads the current comment from the request context on first read and
 * caches it. LinkTo selects whether the link targets the comment list, an edit dialog or the
 * poster's profile.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Wikis.Controls
{
	public class PageCommentData : CommunityServer.Controls.ObjectDataBase
	{

        private PageComment _comment;

        /// <summary>
        /// Property names are compared in lower case, so "Body" and "formattedbody" both return the
        /// comment rendered for full HTML output; any other name falls through to the base lookup.
        /// </summary>
        protected override object GetPropertyValue(string property)
        {
            if (!string.IsNullOrEmpty(property) && DataSource != null)
            {
                PageComment comment = DataSource as PageComment;

                switch (property.ToLower())
                {
                    case "formattedbody":
                    case "body":
                        return comment.RenderedBody(PostTarget.AllHTML);
                }
            }

            return base.GetPropertyValue(property);
        }

        /// <summary>
        /// Returns null when LinkTo is Nothing, when no comment is available, when the poster is
        /// anonymous or missing, or when edit permission is lacking.
        /// </summary>
        protected override HyperLink GetHyperLink()
        {
            HyperLink hyperLink = null;

            // Ensure we have a post to link to
            if (LinkTo != PageCommentLinkTo.Nothing)
            {
                PageComment comment = DataSource as PageComment;

                if (comment != null)
                {
                    CSContext context = WikiControlUtility.Instance().GetCurrentCSContext(Page);

                    switch (LinkTo)
                    {
                        case PageCommentLinkTo.Comment:
                            CommunityServer.Wikis.Components.Page correspondingPage = comment.Page;
                            Wiki wiki = correspondingPage.Wiki;

                            hyperLink = new HyperLink();

                            // Wikis attached to a hub use the hub comments URL; all others use the
                            // plain comments page.
                            if (wiki.Hub == null)
                                hyperLink.NavigateUrl = WikiUrls.Instance().Comments(correspondingPage);
                            else
                                hyperLink.NavigateUrl = WikiUrls.Instance().HubComments(correspondingPage);

                            break;

                        case PageCommentLinkTo.Edit:
                            // Editing needs the Moderate permission on the comment's wiki unless
                            // IgnoreLinkPermissions is set. Without that permission the control
                            // also hides itself through AutomatedVisible.
                            if (IgnoreLinkPermissions || WikiPermissions.Validate(comment.Page.Wiki, Permission.Moderate, context.User))
                            {
                                hyperLink = new HyperLink();
                                // The click handler opens the edit form in a 500 by 400 modal, and
                                // the "#" href keeps the browser from navigating away.
                                hyperLink.Attributes["onclick"] = CommunityServer.Controls.ModalHelper.BuildHandler(Page, WikiUrls.Instance().Edit(comment), 500, 400, "null", true);
                                hyperLink.NavigateUrl = "#";
                            }
                            else
                            {
                                AutomatedVisible = false;
                            }
                            break;

                        case PageCommentLinkTo.User:
                            User poster = comment.User;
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
        /// Assigning anything other than a PageComment, including null, throws
        /// InvalidCastException. An empty cache is refilled from the current context on the next
        /// read.
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_comment == null)
                    _comment = WikiControlUtility.Instance().GetCurrentPageComment(this);

                return _comment;
            }
            set
            {
                if (value is PageComment)
                {
                    _comment = value as PageComment;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid PageComment object");
                }
            }
        }

        /// <summary>
        /// Determines which property the HyperLink will link to
        /// </summary>
        public PageCommentLinkTo LinkTo
        {
            // Defaults to Nothing, which produces no link.
            get { return (PageCommentLinkTo)(ViewState["LinkTo"] ?? PageCommentLinkTo.Nothing); }
            set { ViewState["LinkTo"] = value; }
        }
    }

}
