/*
 * Exposes an IContentContainer to the inherited object-data control. The container is resolved
 * lazily, a few property names are answered here, and an optional link to the container is built.
 * GetPropertyValue and GetHyperLink both read DataSource, so assigning a container explicitly
 * replaces the lookup for both. Property names not handled here fall through to the base class.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class ContentContainerData : ObjectDataBase
    {
        private IContentContainer _container;

        /// <summary>
        /// Returns null when LinkTo is Nothing, when the source is not a container, or when the
        /// link mode has no case here. A container with no Uri sets AutomatedVisible to false and
        /// builds no link.
        /// </summary>
        protected override HyperLink GetHyperLink()
        {
            HyperLink link = null;

            if (LinkTo != ContentContainerLinkTo.Nothing)
            {
                IContentContainer container = DataSource as IContentContainer;
                if (container != null)
                {
                    switch (LinkTo)
                    {
                        case ContentContainerLinkTo.View:
                            Uri containerUri = container.Uri;
                            if (containerUri == null)
                                AutomatedVisible = false;
                            else
                            {
                                link = new HyperLink();
                                link.NavigateUrl = containerUri.ToString();
                            }
                            break;
                    }
                }
            }

            return link;
        }

        protected override object GetPropertyValue(string property)
        {
            if (!string.IsNullOrEmpty(property) && DataSource != null)
            {
                IContentContainer container = DataSource as IContentContainer;
                // Names are matched case-insensitively because the name is lowered first, so
                // "TitleHtml" and "titlehtml" both reach the first case. A null Uri gives an empty
                // string, not null.
                switch (property.ToLower()) 
                {
                    case "titlehtml":
                        return container.TitleHtml(PostTarget.Web);

                    case "uri":
                        Uri uri = container.Uri;
                        if (uri != null)
                            return uri.ToString();
                        else
                            return string.Empty;

                    case "applicationtype":
                        return container.ApplicationType;
                }
            }

            return base.GetPropertyValue(property);
        }

        public override object DataSource
        {
            get
            {
                // Resolved once per control instance from the surrounding context. A null result
                // is not cached, so each later read tries the lookup again.
                if (_container == null)
                    _container = CSControlUtility.Instance().GetCurrentContentContainer(this);

                return _container;
            }
            set
            {
                if (value is CommunityServer.Components.IContentContainer)
                    _container = value as IContentContainer;
                else
                    throw new InvalidCastException("DataSource must be a valid IContentContainer object");
            }
        }

        public ContentContainerLinkTo LinkTo
        {
            get 
            { 
                // With no view-state entry this reads as Nothing, and GetHyperLink then returns
                // null.
                return (ContentContainerLinkTo)(ViewState["LinkTo"] ?? ContentContainerLinkTo.Nothing); 
            }
            set 
            { 
                ViewState["LinkTo"] = value; 
            }
        }
    }
}
