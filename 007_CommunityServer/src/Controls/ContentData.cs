/*
 * Exposes a content item to templated controls. It resolves the current Content when no source is
 * set, renders the item's body when "body" or "formattedbody" is requested, and, depending on
 * LinkTo, wraps the output in a link to view or edit the item.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using CommunityServer.Components;
using Content = CommunityServer.Components.Content;

namespace CommunityServer.Controls
{
    public class ContentData : ObjectDataBase
    {
        /// <summary>
        /// Cached Content. While the current content cannot be resolved it stays null, and it is
        /// looked up again on each DataSource read.
        /// </summary>
        Content _content;

        /// <summary>
        /// Returns null when LinkTo is Nothing or the source is not Content. An edit link is built
        /// only for administrators or when IgnoreLinkPermissions is set; otherwise the whole
        /// control is hidden through AutomatedVisible rather than rendered without a link.
        /// </summary>
        protected override HyperLink GetHyperLink()
        {
            HyperLink hyperLink = null;

            if (LinkTo != ContentLinkTo.Nothing)
            {
                Content content = DataSource as Content;
                if (content != null)
                {
                    switch (LinkTo)
                    {
                        case ContentLinkTo.EditContent:
                            if (IgnoreLinkPermissions || CSControlUtility.Instance().GetCurrentCSContext(Page).User.IsAdministrator)
                            {
                                hyperLink = new HyperLink();
                                hyperLink.NavigateUrl = Contents.EditArticleUrl(content.ID);
                            }
                            else
                                AutomatedVisible = false;
                            break;

                        case ContentLinkTo.Content:
                            hyperLink = new HyperLink();
                            // View links are addressed by the content's Name, while edit links use
                            // its ID.
                            hyperLink.NavigateUrl = Contents.ArticleUrl(content.Name);
                            break;
                    }
                }
            }

            return hyperLink;
        }

        protected override object GetPropertyValue(string property)
        {
            if (!string.IsNullOrEmpty(property) && DataSource != null)
            {
                Content content = DataSource as Content;
                // ToLower makes the match case-insensitive, so "Body" and "FORMATTEDBODY" both
                // return the body rendered for the web; any other name falls through to the base
                // lookup.
                switch (property.ToLower())
                {
                    case "formattedbody":
                    case "body":
                        return content.RenderedBody(PostTarget.Web);
                }
            }

            return base.GetPropertyValue(property);
        }

        /// <summary>
        /// Gets or sets the object that contains the data for this content
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_content == null)
                    _content = CSControlUtility.Instance().GetCurrentContent(this);

                return _content;
            }
            set
            {
                // Null fails the type test, so assigning null throws as well.
                if (value is Content)
                    _content = value as Content;
                else
                    throw new InvalidCastException("DataSource must be a valid Content object");
            }
        }

        /// <summary>
        /// Gets or sets the what this control should link to (Nothing, the Content to View, or EditContent)
        /// </summary>
        public ContentLinkTo LinkTo
        {
            // An unset value reads as Nothing, so no link is generated by default.
            get { return (ContentLinkTo)(ViewState["LinkTo"] ?? ContentLinkTo.Nothing); }
            set { ViewState["LinkTo"] = value; }
        }
    }
}
