using System;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using Valbeto.MailGateway.Common.Components;
using CommunityServer.MailGateway.MailRoom;


namespace CommunityServer.MailGateway.MailRoom
{
    /// <summary>
    /// A MailingList associates a Forum or Blog with an email address,
    /// allowing email to be sent and recieved.
    /// </summary>
    public class MailingList
        : Section
    {        
        /// <summary>
        /// Set directly by code in this namespace as well as through IsMailingList; whether this
        /// section is mailed at all also decides whether its directory contact is kept or deleted.
        /// </summary>
        internal bool _isMailingList;
        /// <summary>
        /// Gets the value indicating whether this forum is a mailing list.
        /// </summary>
        /// <value>The value indicating whether this instance is a mailing list.</value>
        public bool IsMailingList
        {
            get { return _isMailingList; }
            set { _isMailingList = value; }
        }

        internal string _emailAddress = string.Empty;
        /// <summary>
        /// Local part only; the domain is added from site settings. The list table is keyed by this
        /// value, so it should be unique among active lists on a site.
        /// </summary>
        public string EmailAddress
        {
            get { return _emailAddress; }
            set { _emailAddress = value; }
        }

                        
        /// <summary>
        /// Gets a value indicating whether the mailing list is in passive mode.
        /// </summary>
        /// <value><c>true</c> if in passive mode; otherwise, <c>false</c>.</value>
        public bool PassiveMode
        {
            get
            {
                // Missing or unparsable attribute reads as false.
                return GetBool("PassiveMode", false);
            }
            set
            {
                SetExtendedAttribute("PassiveMode", value.ToString());
            }
        }

        /// <summary>
        /// The email recipient to be used in passive mode.
        /// </summary>
        public string PassiveModeAddress
        {
            get
            {
                return GetExtendedAttribute("PassiveModeRecipient");
            }
            set
            {
                SetExtendedAttribute("PassiveModeRecipient", value);
            }
        }

        /// <summary>
        /// Gets the name of the list.
        /// </summary>
        /// <value>The name of the list.</value>
        public string ListName
        {
            get
            {
                return GetExtendedAttribute("ListName");
            }
            set
            {
                SetExtendedAttribute("ListName", value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether to apply the list name to the email by default
        /// </summary>
        /// <value><c>true</c> if [enable list name]; otherwise, <c>false</c>.</value>
        public bool EnableListName
        {
            get
            {
                // Defaults to true when the attribute was never saved, so lists tag subjects
                // unless turned off.
                return GetBool("EnableListName", true);
            }
            set
            {
                SetExtendedAttribute("EnableListName", value.ToString());
            }
        }


        /// <summary>
        /// Gets or sets the welcome message.
        /// </summary>
        /// <value>The welcome message.</value>
        public string WelcomeMessage
        {
            get
            {
                return GetExtendedAttribute("WelcomeMessage");
            }
            set
            {
                SetExtendedAttribute("WelcomeMessage", value);
            }
        }

        /// <summary>
        /// Gets or sets the footer message.
        /// </summary>
        /// <value>The footer message.</value>
        public string FooterMessage
        {
            get
            {
                return GetExtendedAttribute("FooterMessage");
            }
            set
            {
                SetExtendedAttribute("FooterMessage", value);
            }
        }


        /// <summary>
        /// Generates the email address based on the current CSContext.User property
        /// </summary>
        /// <returns></returns>
        public string DetermineEmailAddress()
        {
            // A forum shares one address for every member; other sections give each member a
            // private address.
            if (ApplicationType == ApplicationType.Forum)
                return EmailAddress + "@" + CSContext.Current.SiteSettings.MailGatewayEmailDomain;

            // Needs a signed-in user in the current context; the call may create and store a new
            // private ID for that member.
            return MailingLists.GetListUserEmailID(this, CSContext.Current.User) + "@" + CSContext.Current.SiteSettings.MailGatewayEmailDomain;
        }

        /// <summary>
        /// Determines the email address.
        /// </summary>
        /// <param name="userID">The user ID.</param>
        /// <returns></returns>
        public string DetermineEmailAddress(int userID)
        {
            // Same rule as the overload above, but for a given user ID instead of the context
            // user.
            if (ApplicationType == ApplicationType.Forum)
                return EmailAddress + "@" + CSContext.Current.SiteSettings.MailGatewayEmailDomain;

            return MailingLists.GetListUserEmailID(SectionID, userID) + "@" + CSContext.Current.SiteSettings.MailGatewayEmailDomain;
        }

        /// <summary>
        /// Gets the default role permission for this section
        /// </summary>
        public override PermissionBase DefaultRolePermission
        {
            get
            {
                // Only forums and blogs are handled; any other section type gets null, so callers
                // must check.
                if (ApplicationType == ApplicationType.Forum)
                    return new ForumPermission();
                if (ApplicationType == ApplicationType.Blog)
                    return new WeblogPermission();

                // application not supported
                return null;
            }
        }

        /// <summary>
        /// used to filter and validate permissions for sections
        /// </summary>        
        public override AccessCheckDelegate AccessCheck
        {
            get
            {
                if (ApplicationType == ApplicationType.Forum)
                    return new AccessCheckDelegate(ForumPermission.AccessCheck);
                if (ApplicationType == ApplicationType.Blog)
                    return new AccessCheckDelegate(WeblogPermission.AccessCheck);

                // application type not supported
                return null;
            }
        }


        /// <summary>
        /// Gets the Url.  Does not support linking to specific mailing lists.
        /// </summary>
        /// <value>The URL.</value>
        public override string Url
        {
            // Always empty, because a mailing list has no page of its own to link to.
            get
            {
                return String.Empty;
            }
        }


        /// <summary>
        /// Security delegate for changing permissions
        /// </summary>
        public override ValidatePermissionsDelegate ValidatePermissions
        {
            get
            {
                if (ApplicationType == ApplicationType.Forum)
                    return new ValidatePermissionsDelegate(ForumPermission.Validate);
                if (ApplicationType == ApplicationType.Blog)
                    return new ValidatePermissionsDelegate(WeblogPermission.Validate);

                // application not supported
                return null;
            }
        }
    }
}
