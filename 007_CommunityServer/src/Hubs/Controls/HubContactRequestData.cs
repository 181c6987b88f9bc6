/*
 * Exposes a hub contact request to templated controls. It can wrap the output in a link that
 * either opens the request in a modal window or starts an email to the requester. The request
 * comes from the current page context unless it is set explicitly. Whether a link appears depends
 * on the current hub and on the viewer's permission to view contact requests.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using CommunityServer.Controls;

namespace CommunityServer.Hubs.Controls
{
    public class HubContactRequestData : ObjectDataBase
    {
        /// <summary>
        /// Cached request. It is resolved again on each DataSource read for as long as it is null.
        /// </summary>
        HubContactRequest _contactRequest;

        protected override HyperLink GetHyperLink()
        {
            HyperLink link = null;

            // When LinkTo is Nothing, no hub lookup happens and null is returned, so the control
            // stays visible but has no link.
            if (LinkTo != HubContactRequestLinkTo.Nothing)
            {
                HubContactRequest contactRequest = DataSource as HubContactRequest;
				CSContext context = HubControlUtility.Instance().GetCurrentCSContext(Page);
                Hub hub = HubControlUtility.Instance().GetCurrentHub(this);
                // Without a current hub the control is hidden entirely, before any check on
                // whether a request is present.
                if (hub == null)
                {
                    AutomatedVisible = false;
                    return null;
                }

                if (contactRequest != null)
                {
                    switch (LinkTo)
                    {
                        case HubContactRequestLinkTo.ViewContactRequest:
                            // Both link kinds share this permission check. IgnoreLinkPermissions
                            // skips it, and a failed check hides the control instead of rendering
                            // it without a link.
                            if (!IgnoreLinkPermissions && !Permissions.ValidatePermissions(hub, Permission.Hub_ViewContactRequests, context.User))
                            {
                                AutomatedVisible = false;
                                return null;
                            }

                            link = new HyperLink();
                            // The "#" target keeps the link itself inert. Navigation happens
                            // through the onclick handler, which opens this hub's view of the
                            // request, chosen by its Id, in a 500 by 300 modal.
                            link.NavigateUrl = "#";
                            link.Attributes["onclick"] = ModalHelper.BuildHandler(Page, HubUrls.Instance().ViewContactRequest(hub.ApplicationKey, contactRequest.Id), 500, 300, "null", true);
                            break;

                        case HubContactRequestLinkTo.MailTo:
                            if (!IgnoreLinkPermissions && !Permissions.ValidatePermissions(hub, Permission.Hub_ViewContactRequests, context.User))
                            {
                                AutomatedVisible = false;
                                return null;
                            }

							link = new HyperLink();
							// Opens the visitor's mail client addressed to the requester's stored
							// email address.
							link.NavigateUrl = string.Format("mailto:{0}", contactRequest.EmailAddress);
                            break;
                    }
                }
            }

            return link;
        }

        /// <summary>
        /// Gets or sets the object that contains the data for this content
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_contactRequest == null)
                    _contactRequest = HubControlUtility.Instance().GetCurrentHubContactRequest(this);

                return _contactRequest;
            }
            set
            {
                // Null fails the type test, so clearing the source throws.
                if (value is HubContactRequest)
                    _contactRequest = value as HubContactRequest;
                else
                    throw new InvalidCastException("DataSource must be a valid HubContactRequest object");
            }
        }

        /// <summary>
        /// Gets or sets the what this control should link to (Nothing, the Contact Request to View, or a MailTo link)
        /// </summary>
        public HubContactRequestLinkTo LinkTo
        {
            // An unset value defaults to Nothing, so no link is built.
            get { return (HubContactRequestLinkTo)(ViewState["LinkTo"] ?? HubContactRequestLinkTo.Nothing); }
            set { ViewState["LinkTo"] = value; }
        }
    }
}
