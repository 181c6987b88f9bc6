/*
 * Shows data from a section membership and can wrap it in a link to the hub's edit-member page.
 * The membership comes from DataSource, which is loaded lazily from the current context unless it
 * has been set. LinkTo decides whether GetHyperLink builds a link, and a viewer who lacks
 * permission for that link hides the whole control.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;


namespace CommunityServer.Hubs.Controls
{
    #region SectionMembershipData

    public class SectionMembershipData : ObjectDataBase
    {
        private SectionMembership _sectionMembership;

        /// <summary>
        /// Returns null, meaning no link, when LinkTo is Nothing, when no membership is available,
        /// or when LinkTo is any value other than Edit.
        /// </summary>
        protected override HyperLink GetHyperLink()
        {
            HyperLink hyperlink = null;
            if (LinkTo != SectionMembershipLinkTo.Nothing)
            {
                SectionMembership applicationMembership = this.DataSource as SectionMembership;
                CSContext csContext = HubControlUtility.Instance().GetCurrentCSContext(Page);

                if (applicationMembership != null)
                {
                    switch (LinkTo)
                    {
                        case SectionMembershipLinkTo.Edit:
                            // Edit needs a Hub section and, unless IgnoreLinkPermissions is set,
                            // Section_Manage_Members for the accessing user. Otherwise the control
                            // hides itself and returns no link.
                            if (!(applicationMembership.Section is Hub) || (!IgnoreLinkPermissions && !Permissions.ValidatePermissions(applicationMembership.Section, Permission.Section_Manage_Members, csContext.User)))
                            {
                                AutomatedVisible = false;
                                return null;
                            }

                            hyperlink = new HyperLink();
                            // The URL is built from the section's ApplicationKey and the member's
                            // UserID.
                            hyperlink.NavigateUrl = HubUrls.Instance().EditMember(applicationMembership.Section.ApplicationKey, applicationMembership.UserID);
                            break;
                        default:
                            break;
                    }
                }
            }

            return hyperlink;
        }

        #region Properties

        /// <summary>
        /// The first read loads the membership using UseAccessingUser and caches it, so changing
        /// UseAccessingUser afterwards has no effect. The setter throws InvalidCastException for
        /// any value that is not a SectionMembership, null included.
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_sectionMembership == null)
                {
                    _sectionMembership = CSControlUtility.Instance().GetCurrentSectionMembership(this, UseAccessingUser);
                }
                return _sectionMembership;
            }
            set
            {
                if (value is SectionMembership)
                    _sectionMembership = (SectionMembership)value;
                else
                    throw new InvalidCastException("DataSource must be a valid SectionMembership object");
            }
        }

        public SectionMembershipLinkTo LinkTo
        {
            get
            {
                // An unset ViewState entry falls back to Nothing, so by default no link is built.
                return (SectionMembershipLinkTo)(ViewState["LinkTo"] ?? SectionMembershipLinkTo.Nothing);
            }
            set
            {
                ViewState["LinkTo"] = value;
            }
        }

        public bool UseAccessingUser
        {
            get
            {
                object useAccessingUser = ViewState["UseAccessingUser"];
                // An unset ViewState entry means false, and that value is passed when the
                // membership is looked up.
                return useAccessingUser == null ? false : (bool)useAccessingUser;
            }
            set
            {
                ViewState["UseAccessingUser"] = value;
            }
        }

        #endregion
    }

    #endregion
}
