/*
 * Shows one property of a hub and, depending on LinkTo, wraps it in a link to one of the hub's
 * pages. DataSource supplies the hub and falls back to the current one. GetHyperLink picks the
 * target URL. When a target needs a site feature, a hub setting or a permission and that check
 * fails, it hides the whole control by clearing AutomatedVisible and returns no link.
 * GetPropertyValue maps the description aliases to the rendered description and passes every other
 * property name to the base class.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Controls
{
    /// <summary>
    /// The HubData control allows you to display a single property of this Hub, such as its Name or RenderedDescription, inside any web page.
    /// </summary>
    public class HubData : ObjectDataBase
    {
        private Hub _hub;

        /// <summary>
        /// Gets or sets the DataSource of the control. Rarely is this property set directly. By default (if not set manually), 
        /// the datasource is the current Hub for this control.
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_hub == null)
                {
                    // Looked up once and cached in _hub; an explicitly assigned Hub is kept
                    // instead.
                    _hub = HubControlUtility.Instance().GetCurrentHub(this);
                }

                return _hub;
            }

            set
            {
                if (value is Hub)
                {
                    _hub = value as Hub;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid Hub object");
                }
            }
        }

        /// <summary>
        /// Provides implementation logic for returned HyperLinks.
        /// </summary>
        /// <returns></returns>
        protected override HyperLink GetHyperLink()
        {
            HyperLink link = null;
            // With LinkTo left at Nothing, null is returned before any hub, configuration or
            // context lookup, and the property renders without a link.
            if (LinkTo == HubLinkTo.Nothing)
            {
                return link;
            }

            //See if this is an appropriate datasource
            Hub hub = DataSource as Hub;

            //setup the configuration
            HubConfiguration config = HubConfiguration.Instance();

            //check the current context for permissions
            CSContext context = HubControlUtility.Instance().GetCurrentCSContext(Page);

            // If no hub resolves, link stays null and the control is not hidden.
            if (hub != null)
            {
                switch (LinkTo)
                {
                    case HubLinkTo.HomePage:
                        link = new HyperLink();
                        link.NavigateUrl = HubUrls.Instance().HomePage(hub.ApplicationKey);
                        break;

                    case HubLinkTo.Contact:
                        // The contact link depends only on the hub's own setting; no permission is
                        // checked.
                        if (!hub.EnableContact)
                        {
                            AutomatedVisible = false;
                            return null;
                        }
                        link = new HyperLink();
                        link.NavigateUrl = HubUrls.Instance().Contact(hub.ApplicationKey);
                        break;

                    case HubLinkTo.ContactRequests:
                        // IgnoreLinkPermissions skips only the permission test, and viewing
                        // contact requests needs Administer rights on the hub.
                        if (!IgnoreLinkPermissions && !Permissions.ValidatePermissions(hub,  Permission.Administer, context.User))
                        {
                            AutomatedVisible = false;
                            return null;
                        }

                        link = new HyperLink();
                        link.NavigateUrl = HubUrls.Instance().ContactRequests(hub.ApplicationKey);
                        break;

                    case HubLinkTo.CreatePage:
                        // Both the site-wide and the per-hub pages switch must be on, and unless
                        // permissions are ignored the user also needs Moderate rights.
                        if (!config.EnablePages || !hub.EnablePages || (!IgnoreLinkPermissions && !Permissions.ValidatePermissions(hub, Permission.Moderate, context.User)))
                        {
                            AutomatedVisible = false;
                            return null;
                        }

                        link = new HyperLink();
                        link.NavigateUrl = HubUrls.Instance().CreatePage(hub.ApplicationKey);
                        break;

                    case HubLinkTo.Edit:
                        if (!IgnoreLinkPermissions && !Permissions.ValidatePermissions(hub, Permission.Administer, context.User))
                        {
                            AutomatedVisible = false;
                            return null;
                        }

                        link = new HyperLink();
                        link.NavigateUrl = HubUrls.Instance().EditHub(hub.ApplicationKey);
                        break;

                    case HubLinkTo.EditTheme:
                        if (!IgnoreLinkPermissions && !Permissions.ValidatePermissions(hub, Permission.Administer, context.User))
                        {
                            AutomatedVisible = false;
                            return null;
                        }
                        // Hidden only when both theme options are off; either one alone keeps the
                        // link.
                        if (!config.EnableThemes && !config.EnableThemeConfiguration)
                        {
                            AutomatedVisible = false;
                            return null;
                        }

                        link = new HyperLink();
                        link.NavigateUrl = HubUrls.Instance().EditTheme(hub.ApplicationKey);
                        break;

                    case HubLinkTo.MemberList:
                        // Hidden only when all three hold: permissions are not ignored, membership
                        // is closed and the user lacks Post rights, so an open hub shows its
                        // member list to anyone.
                        if (!IgnoreLinkPermissions && !hub.MembershipIsOpen && !Permissions.ValidatePermissions(hub, Permission.Post, context.User))
                        {
                            AutomatedVisible = false;
                            return null;
                        }

                        link = new HyperLink();
                        link.NavigateUrl = HubUrls.Instance().MemberList(hub.ApplicationKey);
                        break;

                    case HubLinkTo.PageList:
                        // Listing pages checks only the feature switches, not any permission.
                        if (!config.EnablePages || !hub.EnablePages)
                        {
                            AutomatedVisible = false;
                            return null;
                        }
                        link = new HyperLink();
                        link.NavigateUrl = HubUrls.Instance().PageList(hub.ApplicationKey);
                        break;

                    case HubLinkTo.Rss:
                        // A hub the anonymous user can read gets the plain feed URL. Otherwise a
                        // signed-in user on a site with secure syndication gets a URL carrying a
                        // user-name token. Everyone else gets a hidden control and a null link.
                        if(Permissions.ValidatePermissions(hub, Permission.Read, Users.GetAnonymousUser(true)))
                        {
                            link = new HyperLink();
                            link.NavigateUrl = HubUrls.Instance().Rss(hub.ApplicationKey);
                        }
                        else if (!context.User.IsAnonymous && context.SiteSettings.EnableSecureSyndication)
                        {
                            link = new HyperLink();
                            link.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(HubUrls.Instance().Rss(hub.ApplicationKey), context.User);
                        }
                        else
                        {
                            AutomatedVisible = false;
                        }
                        break;

                    case HubLinkTo.EditAvatar:
                        // Avatars must be enabled and at least one of selectable or uploaded
                        // avatars allowed; link is still null here, so this returns null.
                        if (!config.EnableAvatars || (!config.EnableSelectableAvatars && !config.EnableUploadedAvatars))
                        {
                            AutomatedVisible = false;
                            return link;
                        }

                        if (!IgnoreLinkPermissions && !Permissions.ValidatePermissions(hub, Permission.Administer, context.User))
                        {
                            AutomatedVisible = false;
                            return null;
                        }

                        string url = HubUrls.Instance().EditHubAvatar(hub.ApplicationKey);

                        link = new HyperLink();
                        // The link does not navigate; its onclick opens the avatar editor in a 560
                        // by 300 modal built by ModalHelper.
                        link.NavigateUrl = "#";
                        link.Attributes["onclick"] = ModalHelper.BuildHandler(Page, url, 560, 300, "null", true);
                        break;
                }
            }

            return link;
        }

        protected override object GetPropertyValue(string property)
        {
            if (!String.IsNullOrEmpty(property) && this.DataSource != null)
            {
                var hub = this.DataSource as Hub;
                // Matching ignores case, so "Description", "HTMLDescription" and
                // "FormattedDescription" all yield the description rendered for web output.
                switch (property.ToLower())
                {
                    case "formatteddescription":
                    case "description":
                    case "htmldescription":
                        return hub.RenderedDescription(PostTarget.Web);
                }
            }

            // Reached for empty or unrecognised names and when no hub resolves, leaving the lookup
            // to the base class.
            return base.GetPropertyValue(property);
        }

        /// <summary>
        /// Gets or sets the desired destination for the link being rendered.
        /// </summary>
        /// <value>The link destination.</value>
        public HubLinkTo LinkTo
        {
            get
            {
                HubLinkTo hubLinkTo = HubLinkTo.Nothing;
                // ViewState holds the boxed enum value; a missing entry means LinkTo was never
                // set.
                if(ViewState["LinkTo"] != null)
                {
                    hubLinkTo = (HubLinkTo) ViewState["LinkTo"];
                }
                return hubLinkTo;
            }
            set
            {
                ViewState["LinkTo"] = value;
            }
        }
    }
}
