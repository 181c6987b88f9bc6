namespace CommunityServer.Hubs.Controls
{
    /// <summary>
    /// Which properties and actions can be rendered in a HubContactRequest control.
    /// </summary>

    public enum HubContactRequestLinkTo
    {
        /// <summary>
        /// The remaining text, primary text and icon will link to the Contact Request's editable view page.
        /// </summary>
        ViewContactRequest,
        /// <summary>
        /// The remaining text, primary text and icon will open a mailto: style link to the contact's preferred email address. If missing falls back on user account email/
        /// </summary>
        MailTo,
        /// <summary>
        /// No controls will link to anything.
        /// </summary>
        Nothing
    };


    /// <summary>
    /// Which properties and actions can be rendered in a Group related controls.
    /// </summary>

    public enum GroupLinkTo
    {
        /// <summary>
        /// The remaining text, primary text and icon will link to the Section's home page.
        /// </summary>
        GroupHome,
        /// <summary>
        /// No controls will link to anything.
        /// </summary>
        Nothing
    };

    /// <summary>
    /// Which properties and actions can be rendered in a HubConfiguration related controls.
    /// </summary>

    public enum HubLinkTo
    {
        /// <summary>
        /// The remaining text, primary text and icon will link to the Section's home page.
        /// </summary>
        HomePage,
        /// <summary>
        /// The remaining text, primary text and icon will link to the Hub's Edit page.
        /// </summary>
        Edit,
        /// <summary>
        /// The remaining text, primary text and icon will link to the Hub's Contact page.
        /// </summary>
        Contact,
        /// <summary>
        /// The remaining text, primary text and icon will link to the Hub's private contact request queue.
        /// </summary>
        ContactRequests,
        /// <summary>
        /// The remaining text, primary text and icon will link to the Hub's Edit Theme page.
        /// </summary>
        EditTheme,
        /// <summary>
        /// The remaining text, primary text and icon will link to the Hub's Member List page.
        /// </summary>
        MemberList,
        /// <summary>
        /// The remaining text, primary text and icon will link to the Hub's Page List page.
        /// </summary>
        PageList,
        /// <summary>
        /// The remaining text, primary text and icon will link to the Hub's Create Page page.
        /// </summary>
        CreatePage,
        /// <summary>
        /// The icon will link to the Hub's rss feed.
        /// </summary>
        Rss,

        /// <summary>
        /// The icon will link to the Hub's avatar editor
        /// </summary>
        EditAvatar,
        
        /// <summary>
        /// No controls will link to anything.
        /// </summary>
        Nothing
    };

    /// <summary>
    /// Which properties and actions can be rendered in a HubPage control.
    /// </summary>

    public enum HubPageLinkTo
    {
        /// <summary>
        /// The remaining text, primary text and icon will link to the Page's home page.
        /// </summary>
        ViewPage,
        /// <summary>
        /// The remaining text, primary text and icon will link to the Page's edit page.
        /// </summary>
        EditPage,
        /// <summary>
        /// The remaining text, primary text and icon will link to the Page's delete page.
        /// </summary>
        DeletePage,
        /// <summary>
        /// No controls will link to anything.
        /// </summary>
        Nothing
    };



    /// <summary>
    /// Which properties and actions can be rendered in a Section control.
    /// </summary>

    public enum SectionMembershipLinkTo
    {
        /// <summary>
        /// The text will link to the Section's edit page.
        /// </summary>
        Edit,
        /// <summary>
        /// No controls will link to anything.
        /// </summary>
        Nothing
    };

    /// <summary>
    /// Allows the query type that is interpreted by a custom control to be changed
    /// </summary>

    public enum SectionMembershipQueryType
    {
        /// <summary>
        /// Specifies that the query should use the context URQS section property
        /// </summary>
        Context,
        /// <summary>
        /// Specifies that the query should use the context URQS section property to get all users
        /// </summary>
        SectionMembers,
        /// <summary>
        /// Specifies that the factory should use the current users's membership in this site/section
        /// </summary>
        CurrentUserMembership,
        /// <summary>
        /// Specifies that the factory should use the accessing users's membership in this site/section
        /// </summary>
        AccessingUserMembership
    };
}
