using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Allows ads to be specified to be inserted before a given post at a given post index.
    /// </summary>

    public enum AdPlacementOptions
    {
        /// <summary>
        /// Places the ad at the first post
        /// </summary>
        PreSecond, 
        /// <summary>
        /// Places the ad at the first post, and last post
        /// </summary>

        PreSecondAndLast, 
        /// <summary>
        /// Inserts the ad as a seperator between posts
        /// </summary>
        Seperator, 
        /// <summary>
        /// Inserts the ad as a seperator between posts for odd/even posts, and is always at the first post
        /// </summary>
        AlternatingSeparator, 
        /// <summary>
        /// Inserts the ad just after the last post
        /// </summary>
        PreFooter, 
        /// <summary>
        /// Doesn't insert any ads
        /// </summary>
        None
    };

    /// <summary>
    /// Which properties and actions can be rendered in a ApiKey control.
    /// </summary>

    public enum ApiKeyLinkTo
    {
        /// <summary>
        /// Link to API Key's edit page.
        /// </summary>
        Edit,
        /// <summary>
        /// Don't link anywhere.
        /// </summary>
        Nothing
    };

    /// <summary>
    /// Which properties and actions can be rendered in a CSLink control.
    /// </summary>

    public enum CSLinkLinkTo
    {
        /// <summary>
        /// The text will be an href link.
        /// </summary>
        Link,
        /// <summary>
        /// Text will be in a span, not an anchor
        /// </summary>
        Nothing
    };


    /// <summary>
    /// Allows a numeric operator to be applied against two values.
    /// </summary>

    public enum ComparisonConditionOperator
    {
        /// <summary>
        /// Indicates Less Than (&lt;)
        /// </summary>
        LessThan, 
        /// <summary>
        /// Indicates Greater Than (&gt;)
        /// </summary>

        GreaterThan, 
        /// <summary>
        /// Indicates Less Than or Equal To (&lt;=)
        /// </summary>
        LessThanOrEqualTo, 
        /// <summary>
        /// Indicates Greater Than or Equal To (&gt;=)
        /// </summary>
        GreaterThanOrEqualTo, 
        /// <summary>
        /// Indicates Equal To (==)
        /// </summary>
        EqualTo, 
        /// <summary>
        /// Allows one value to be tested against another to determine if the value starts with the specified value
        /// </summary>
        StartsWith, 
        /// <summary>
        /// Allows one value to be tested against another to determine if the value ends with the specified value
        /// </summary>
        EndsWith, 
        /// <summary>
        /// Allows one value to be tested against another to determine if the value contains the texual value, but not case sensitive
        /// </summary>
        Contains, 
        /// <summary>
        /// Tests a boolean or anything to determine if its set
        /// </summary>
        IsSetOrTrue,
        /// <summary>
        /// Determines if a value (post body,etc) for example contains at least one character of printable text
        /// </summary>
        ContainsVisibleHtml,
        /// <summary>
        /// It is treated as always being false under this ConditionOperator
        /// </summary>
        None
    };

    /// <summary>
    /// Event to determine when to process a condition
    /// </summary>

    public enum ConditionProcessEvent
    {
        /// <summary>
        /// Process the condition based in control On_Load
        /// </summary>
        Load, 
        /// <summary>
        /// Process the condition based in control On_DataBind
        /// </summary>
        DataBind, 
        /// <summary>
        /// Process the condition based in control On_PreRender
        /// </summary>
        PreRender,
        /// <summary>
        /// Process the condition based in control On_Init
        /// </summary>
        Init,
        /// <summary>
        /// Process the condition when the control's view state has been loaded
        /// </summary>
        ViewStateLoad,
        // names the controls (007) use: same meanings as above; appended values are new
        PreLoad = Load,
        Render = PreRender
    };

    /// <summary>
    /// Allows boolean operations to be applied against various properties in a ConditionSet
    /// </summary>
    public enum ConditionsOperator
    {
        /// <summary>
        /// Indicates an Or operator (||)
        /// </summary>
        Or, 
        /// <summary>
        /// Indicates an And operator (&&)
        /// </summary>
        And, 
        /// <summary>
        /// Indicates that only one of the conditions can be true (x || y) && (x != y)
        /// </summary>
        ExclusiveOr, 
        /// <summary>
        /// Indicates that if the conditions are true, the result should be false. Not operator applies to the result or the set of conditions
        /// </summary>
        Not
    };

    /// <summary>
    /// Allows always, never, or auto detect off a configuration value
    /// </summary>
    public enum ConfigurationTriState
    {
        /// <summary>
        /// Always
        /// </summary>
        Always,
        /// <summary>
        /// Never
        /// </summary>
        Never,
        /// <summary>
        /// Automatically detect based on some downline parameters
        /// </summary>
        AutoDetect,
        // names the controls (007) use: same meanings as above; appended values are new
        True = Always
    };

    /// <summary>
    /// Which properties and actions can be rendered in a ContentContainer control.
    /// </summary>
    public enum ContentContainerLinkTo
    {
        /// <summary>
        /// The major properties can link to the content's permalink Url.
        /// </summary>
        View,
        /// <summary>
        /// No controls or properties will link to anything.
        /// </summary>
        Nothing
    };


    /// <summary>
    /// Which properties and actions can be rendered in a ContentFragment control.
    /// </summary>
    public enum ContentFragmentLinkTo
    {
        /// <summary>
        /// The primary (large) text will link to the permalink url.
        /// </summary>
        More,
        /// <summary>
        /// No controls or properties will link to any url.
        /// </summary>
        Nothing
    };


    /// <summary>
    /// How to encode the text.
    /// </summary>

    public enum ContentEncoding{
        /// <summary>
        /// The text is written out without encoding.
        /// </summary>
        None,
        /// <summary>
        /// HTML-encode the text.
        /// </summary>
        HTML,
        /// <summary>
        /// Encode the text for use inside a JavaScript string.
        /// </summary>
        JavaScript,
        /// <summary>
        /// URL-encode the text.
        /// </summary>
        URL
    }

    /// <summary>
    /// Allows the query type that is interpreted by a custom control to be changed
    /// </summary>

    public enum ContentFragmentQueryType
    {
        /// <summary>
        /// Specifies that the site theme configuration should be queried
        /// </summary>
        SiteThemeConfiguration,
        /// <summary>
        /// Specifies that the section theme configuration should be queried
        /// </summary>
        SectionThemeConfiguration,
        // names the controls (007) use: same meanings as above; appended values are new
        CurrentThemeConfiguration = 2
    };

    /// <summary>
    /// Which properties and actions can be rendered in a Content control.
    /// </summary>

    public enum ContentLinkTo
    {
        /// <summary>
        /// The major icon, date, and title properties link to the conent's edit page.
        /// </summary>
        EditContent,
        /// <summary>
        /// The major icon, date, and title properties link to the conent's permalink url.
        /// </summary>
        Content,
        /// <summary>
        /// No controls or properties will link to anything.
        /// </summary>
        Nothing
    };

    /// <summary>
    /// Delegate for custom actions executed on behalf of a control
    /// </summary>
    public delegate void CustomActionEventHandler(Control sender, object parameter);

    /// <summary>
    /// Delegate for custom query implementations returning results and the total result count
    /// </summary>
    public delegate IEnumerable CustomQueryImplementationHandler(object query, out int totalResults);

    /// <summary>
    /// Allows the query type that is interpreted by a custom control to be changed
    /// </summary>

    public enum FavorableContentQueryType
    {
        /// <summary>
        /// Specifies that the accessing users's bookmarked items should be queried
        /// </summary>
        AccessingUserFavorites,
        /// <summary>
        /// Specifies that the current users's bookmarked items should be queried
        /// </summary>
        CurrentUserFavorites
    }

    /// <summary>
    /// Allows the query type that is interpreted by a custom control to be changed
    /// </summary>

    public enum FriendshipQueryType
    {
        /// <summary>
        /// Specifies that all friendships (approved, pending, etc) for the current user should be returned
        /// </summary>
        AllStatusesForCurrentUser,
        /// <summary>
        /// Specifies that all friendships (approved, pending, etc) for the accessing user should be returned
        /// </summary>
        AllStatusesForAccessingUser,
        /// <summary>
        /// Specifies that all approved friendships (ie friends) for the current user should be returned
        /// </summary>
        ApprovedForCurrentUser,
        /// <summary>
        /// Specifies that all approved friendships (ie friends) for the accessing user should be returned
        /// </summary>
        ApprovedForAccessingUser,
        /// <summary>
        /// The friendship is pending approval from someone else
        /// </summary>
        PendingFromCurrentUser,
        /// <summary>
        /// The friendship is pending approval from someone else
        /// </summary>
        PendingFromAccessingUser,
        /// <summary>
        /// The friendship is pending approval for the current user
        /// </summary>
        PendingToCurrentUser,
        /// <summary>
        /// The friendship is pending approval for the owner of the collection
        /// </summary>
        PendingToAccessingUser,
        /// <summary>
        /// Specifies that friendships of all statuses should be returned
        /// </summary>
        AllStatuses,
        /// <summary>
        /// Specifies that approved friendships should be returned
        /// </summary>
        Approved,
        /// <summary>
        /// Specifies that pending friendships should be returned
        /// </summary>
        Pending
    };

    /// <summary>
    /// Simple Button with Text property and Visibility
    /// </summary>
    public interface IButton : IText, ITextControl
    {
        /// <summary>
        /// Event that will be fired when button is clicked
        /// </summary>
        event EventHandler Click;

        /// <summary>
        /// Event that will be fired when button is clicked
        /// </summary>

        event CommandEventHandler Command;

        /// <summary>
        /// Attributes collection for custom rendering
        /// </summary>
        AttributeCollection Attributes { get; }

        /// <summary>
        /// This is for easier wire up into Commands and whatnot.
        /// </summary>
        string CommandArgument { get; set; }

        /// <summary>
        /// This is for easier wire up into Commands and whatnot.
        /// </summary>

        string CommandName { get; set; }

        /// <summary>
        /// If this causes validation or not
        /// </summary>
        bool CausesValidation { get; set; }
    }

    /// <summary>
    /// Used in user configurable lists to extract the context query strings
    /// </summary>

    public interface IDataItemsContainer
    {
        /// <summary>
        /// Gets the data items
        /// </summary>
        object[] DataItems { get; }
    }
    
    /// <summary>
    /// Defines the possible types of modal windows
    /// </summary>
    public enum ModalType
    {
        /// <summary>
        /// Use a button to open the modal window
        /// </summary>
        Button,

        /// <summary>
        /// Use a text link to open the modal window
        /// </summary>
        Link,

        /// <summary>
        /// Use an image to open the modal window
        /// </summary>
        Image
    }

    /// <summary>
    /// Collection of common Modal window properties
    /// </summary>
    public interface IModalButton
    {
        /// <summary>
        /// Gets/sets the width of the modal
        /// </summary>
        int Width{get;set;}
        /// <summary>
        /// Gets/sets the height of the modal
        /// </summary>
        int Height{get;set;}

        /// <summary>
        /// Get/sets the url of the popup
        /// </summary>
        string Url {get;set;}

        /// <summary>
        /// Gets/sets the text rendered within the button
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Which resource file should be used to localize the text
        /// </summary>
        string ResourceFile { get; set; }

        /// <summary>
        /// Which resource within the resource file should be used to localize text
        /// </summary>
        string ResourceName{get;set;}
        
        /// <summary>
        /// Image rendered in the button
        /// </summary>
        string Image {get;set;}
        
        /// <summary>
        /// Optional callback function that gets executed when the popup window closes
        /// </summary>
        /// <remarks>A valid callback function should have this prototype:
        /// &lt;script&gt;
        /// function Callback(what, self) { }
        /// &lt;/script&gt;
        /// The "what" argument is either "stay" or "modified" and "self" represents the button</remarks>
        string Callback { get; set; }
        
        /// <summary>
        /// Any CSS class associated with the button
        /// </summary>
        string CssClass { get; set; }
    }
     
    /// <summary>
    /// Common members of a pager control
    /// </summary>

    public interface IPager
    {
        /// <summary>
        /// Gets / sets the page index
        /// </summary>
        int PageIndex { get; set; }

        /// <summary>
        /// Gets or sets total records for the last query
        /// </summary>

        int TotalRecords { get; set; }

        /// <summary>
        /// Gets / sets the page size
        /// </summary>

        int PageSize { get; set; }

        /// <summary>
        /// Gets / sets the pager visibility
        /// </summary>

        bool Visible { get; set; }

        /// <summary>
        /// Gets / sets the animation duration
        /// </summary>

        double Duration { get; set; }

        /// <summary>
        /// Gets the total page count
        /// </summary>

        int TotalPages { get; }

        /// <summary>
        /// Gets the current page (based on page index)
        /// </summary>

        int CurrentPage { get;}

        /// <summary>
        /// Bind the control
        /// </summary>

        void DataBind();

        /// <summary>
        /// Delegate handler for page changing events
        /// </summary>

        event PagerEventHandler OnPageIndexChanged;
    }

    /// <summary>
    /// Delegate for pager page change events
    /// </summary>
    public delegate void PagerEventHandler(IPager sender, PagerEventArgs e);

    /// <summary>
    /// Interface to group and control the common interface of the IndexPostLink and SimpleTextInfo controls
    /// </summary>

    public interface IText : ITextControl
    {
       	/// <summary>
        /// Gets / sets the visibility of a text component
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// If the control is not complex or limited to single props or text, relinquishes the control under the interface
        /// </summary>

        Control Control { get; }
    }

    /// <summary>
    /// An interface for implementing text editors within the system (ie a client side or server side HTML editor)
    /// </summary>

    public interface ITextEditor : ITextControl
    {
        /// <summary>
        /// Gets or sets the height of the editor area the user is able to enter text into
        /// </summary>

        System.Web.UI.WebControls.Unit Height {get;set;}

        /// <summary>
        /// Gets or sets the width of the editor area the user is able to enter text into
        /// </summary>

        System.Web.UI.WebControls.Unit Width {get;set;}

        /// <summary>
        /// Gets or sets the number of rows the editor area the user is able to enter text into (if no Height is specified)
        /// </summary>

        int Rows{get;set;}

        /// <summary>
        /// Gets or sets the number of columns the editor area the user is able to enter text into (if no Width is specified)
        /// </summary>

        int Columns{get;set;}

        /// <summary>
        /// Forces the editor to be in an Html vs. Design mode for editing. Not all editors support this meaning the editor will always be in Html mode
        /// </summary>
        bool EnableHtmlModeEditing { get; set; }

        /// <summary>
        /// If the text editor is does HTML directly
        /// </summary>

        bool IsRichTextCapable { get; }

        /// <summary>
        /// Returns an indicator if the text editor can be used on this client's browser
        /// </summary>
        /// <param name="browser">The browser object to use to determine if the editor is supported</param>
        /// <returns>A boolean, true if it is supported, false if not - will never be true for text based</returns>

        bool IsSupported(HttpBrowserCapabilities browser);

        /// <summary>
        /// Returns the Javascript code to get the content of the text editor.
        /// </summary>
        /// <returns>The HTML Editor object that is used to gather the entered content.</returns>

        string GetContentScript();

        /// <summary>
        /// Returns the Javascript code used to mark the current position in the text.
        /// </summary>
        /// <returns>A String containig the Bookmark script.</returns>

        string GetBookmarkScript();

        /// <summary>
        /// Returns the Javascript code used to insert the content variable into a text editor.
        /// </summary>
        /// <param name="contentVariableName">The name of the JS variable that should be inserted in the HTML editor's current position.</param>
        /// <returns>A String containing the Insert script.</returns>

        string GetContentInsertScript(string contentVariableName);

        /// <summary>
        /// Returns the Javascript code to insert text into a text editor.
        /// </summary>
        /// <param name="contentVariableName">The name of the JS variable that should be inserted.</param>
        /// <returns>A String containing the Update Script</returns>

        string GetContentUpdateScript(string contentVariableName);

        /// <summary>
        /// Returns the Javascript code to focus the cursor on the text editor
        /// </summary>
        /// <returns>A string containing the Focus Script</returns>
        string GetFocusScript();

        /// <summary>
        /// Allows configuration options to be passed to HTML editors in a universal way. For example, name=auto_focus and value=false would prevent the editor from gaining the focus on construction even if it wasn't the only field on the page.
        /// </summary>
        /// <param name="name">The name of the configuration option to be set.</param>
        /// <param name="value">The value of the configuration option to set.</param>

        void ApplyConfigurationOption(string name, string value);
    }

    /// <summary>
    /// Which properties and actions can be rendered in an IndexPostLink control.
    /// </summary>

    public enum IndexPostLinkTo
    {
        /// <summary>
        /// The post can link will go to the post's corresponding index page.
        /// </summary>
        Post,
        /// <summary>
        /// The post's application can link to the application's corresponding index page.
        /// </summary>
        Application,
        /// <summary>
        /// The post's user can link to the user's corresponding profile page.
        /// </summary>
        Author,
        /// <summary>
        /// The post's section can link to the section's corresponding index page.
        /// </summary>
        Section,
        /// <summary>
        /// No controls or properties will link to anything.
        /// </summary>
        Nothing
    };

    /// <summary>
    /// Allows the query type that is interpreted by a custom control to be changed
    /// </summary>

    public enum IndexPostQueryType
    {
        /// <summary>
        /// Specifies that the query should use the customized values
        /// </summary>
        Default,
        /// <summary>
        /// Specifies that the factory should use the current users's content
        /// </summary>
        ByCurrentUser,
        /// <summary>
        /// Specifies that the factory should use the ViewingUser's content
        /// </summary>
        ByAccessingUser,
        /// <summary>
        /// Specifies that the factory should use friends of the accessing user's content
        /// </summary>
        ByAccessingUsersFriends,
        /// <summary>
        /// Specifies that the factory should use friends of the current user's content
        /// </summary>
        ByCurrentUsersFriends,
        /// <summary>
        /// Specifies that the factory should create an artificial query using the content of the current page to produce similar/related items
        /// </summary>
        RelatedToCurrentPost
    };

    /// <summary>
    /// Delegate to update front end behaviour to load more content in asynchronously
    /// </summary>
    public delegate void LoadContentEventHandler(DelayedContentBase parent, string argument);

    /// <summary>
    /// Targets that a scrolling pager link can point to
    /// </summary>

    public enum ScrollingPagerLinkTo
    {
        /// <summary>
        /// Indicates the next item in the top level list.
        /// </summary>
        NextItem,

        /// <summary>
        /// Indicates the previous item in the top level list.
        /// </summary>
        PreviousItem,

        /// <summary>
        /// Indicates the next page in the top level list.
        /// </summary>
        NextPage,

        /// <summary>
        /// Indicates the previous page in the top level list.
        /// </summary>
        PreviousPage,

        /// <summary>
        /// Indicates the last item in the top level list.
        /// </summary>
        Last,

        /// <summary>
        /// Indicates the first item in the top level list.
        /// </summary>
        First,

        /// <summary>
        /// Indicates nothing
        /// </summary>
        Nothing
    };

    /// <summary>
    /// Which properties and actions can be rendered in a SiteSettings control.
    /// </summary>

    public enum SiteSettingsEditableProperty
    {
        /// <summary>
        /// The site name can be edited.
        /// </summary>
        SiteName,
        /// <summary>
        /// The site description can be edited.
        /// </summary>
        SiteDescription,
        /// <summary>
        /// No site property can be edited.
        /// </summary>
        None
    }

    /// <summary>
    /// Which properties and actions can be rendered in a SiteSettings control.
    /// </summary>

    public enum SiteSettingsLinkTo
    {
        /// <summary>
        /// The site's copyright text will link to the site's TOS if there is one.
        /// </summary>
        TermsOfService,
        /// <summary>
        /// No controls will link to anything.
        /// </summary>
        Nothing
    };

    /// <summary>
    /// Which properties and actions can be rendered in a SiteStatistics control.
    /// </summary>

    public enum SiteStatisticsLinkTo
    {
        /// <summary>
        /// The most active post will link to the post's view page.
        /// </summary>
        MostActivePost,
        /// <summary>
        /// The most active user will link to the user's profile page.
        /// </summary>
        MostActiveUserProfile,
        /// <summary>
        /// The most read post will link to the post's view page.
        /// </summary>
        MostReadPost,
        /// <summary>
        /// The content with the most hits will link to the content's permalink URL.
        /// </summary>
        MostViewsPost,
        /// <summary>
        /// The newest user will link to the user's profile URL.
        /// </summary>
        NewestUserProfile,
        /// <summary>
        /// No controls will link to anything.
        /// </summary>
        Nothing
    };

    /// <summary>
    /// Which properties and actions can be rendered in a TagCloud control.
    /// </summary>

    public enum TagCloudLinkTo
    {
        /// <summary>
        /// The tag name will link to the contextual Tag Browser with that tag and the CSContext's section index.
        /// </summary>
        ContextualTagBrowser,
        /// <summary>
        /// The tag name will link to the site's Tag Browser with that tag.
        /// </summary>
        SiteTagBrowser,
        /// <summary>
        /// No controls will link to anything.
        /// </summary>
        Nothing
    };

    /// <summary>
    /// Which properties and actions can be rendered in a Tag link.
    /// </summary>

    public enum TagLinkTo
    {
        /// <summary>
        /// The tag name will link to the site's Tag Browser with that tag.
        /// </summary>
        SiteTagBrowser,
        /// <summary>
        /// The tag name will link to the Section's Tag Browser with that tag and the context section.
        /// </summary>
        ContextualTagBrowser,
        /// <summary>
        /// The tag name will link to the site's RSS feed for that tag.
        /// </summary>
        SiteRss,
        /// <summary>
        /// The tag name will link to the Section's RSS feed for that tag and the context section.
        /// </summary>
        ContextualRss,
        /// <summary>
        /// No controls will link to anything.
        /// </summary>
        Nothing
    };

    /// <summary>
    /// Which properties and actions can be rendered in a TemporaryRssFeed control.
    /// </summary>

    public enum TemporaryRssFeedItemLinkTo
    {
        /// <summary>
        /// Each RSS Feed item will link to the item's ItemLink property.
        /// </summary>
        FeedItem,
        /// <summary>
        /// No controls or properties will link to any URL.
        /// </summary>
        Nothing
    };

    /// <summary>
    /// Which properties and actions can be rendered in a TemporaryRssFeed control.
    /// </summary>

    public enum TemporaryRssFeedLinkTo
    {
        /// <summary>
        /// The RSS Feed url will link to the RSS Feed XML.
        /// </summary>
        Feed,
        /// <summary>
        /// No controls or properties will link to any URL.
        /// </summary>
        Nothing
    };

    /// <summary>
    /// Allows the query type that is interpreted by a custom control to be changed
    /// </summary>

    public enum TemporaryRssFeedQueryType
    {
        /// <summary>
        /// Specifies that the factory should use the current users's RSS Feeds
        /// </summary>
        ForCurrentUser,
        /// <summary>
        /// Specifies that the factory should use the accessing users's RSS Feeds
        /// </summary>
        ForAccessingUser,
        /// <summary>
        /// Specifies that the factory use a custom list of RSS Feed URLs
        /// </summary>
        ForCustomFeedUrlList
    };

    /// <summary>
    /// Which properties and actions can be rendered in a UserFile control.
    /// </summary>

    public enum UserFileLinkTo
    {
        /// <summary>
        /// The attachment name will link to the attachment db's download/repository URL.
        /// </summary>
        Download,
        /// <summary>
        /// The attachment name will link to the attachment's view URL.
        /// </summary>
        View,	// the attachment name will link to the attachment's view URL
        /// <summary>
        /// The attachment name will link to the attachment's view URL of the next attachment on the user's page.
        /// </summary>
        ViewNextFile,	// the attachment name will link to the attachment's view URL of the next attachment on the user_s page
        /// <summary>
        /// The attachment name will link to the attachment's view URL of the prev attachment on theent's user's page.
        /// </summary>
        ViewPreviousFile,	// the attachment name will link to the attachment's view URL of the prev attachment on the user_s page
        /// <summary>
        /// No controls or properties will link to any URL.
        /// </summary>
        Nothing
    };

    /// <summary>
    /// Allows the query type that is interpreted by a custom control to be changed
    /// </summary>

    public enum UserFileQueryType
    {
        /// <summary>
        /// Specifies that the factory should use the accessing users's user files
        /// </summary>
        AccessingUserFiles,
        /// <summary>
        /// Specifies that the factory should use the current users's user files
        /// </summary>
        CurrentUserFiles,
        /// <summary>
        /// Specifies that the factory use a custom list of user file IDs
        /// </summary>
        CustomUserFiles
    };

    /// <summary>
    /// Which properties and actions can be rendered in a UserFolder control.
    /// </summary>

    public enum UserFolderLinkTo
    {
        /// <summary>
        /// The folder name will link to the attachment's view URL of the CSContext's parent folder.
        /// </summary>
        ViewParent,
        /// <summary>
        /// The attachment name will link to the attachment's view URL.
        /// </summary>
        View,
        /// <summary>
        /// The folder name will link to the UserFileIndex in Slideshow mode at the first URL of that folder.
        /// </summary>
        Slideshow,
        /// <summary>
        /// No controls or properties will link to any URL.
        /// </summary>
        Nothing
    };

    /// <summary>
    /// Allows the query type that is interpreted by a custom control to be changed
    /// </summary>

    public enum UserFolderQueryType
    {
        /// <summary>
        /// Specifies that the factory should use the accessing users's folders
        /// </summary>
        AccessingUserFolders,
        /// <summary>
        /// Specifies that the factory should use the current users's folders
        /// </summary>
        CurrentUserFolders,
        /// <summary>
        /// Specifies that the factory use a custom list of folders
        /// </summary>
        CustomUserFolders
    };

    /// <summary>
    /// Which properties and actions can be rendered in a User control.
    /// </summary>

    public enum UserLinkTo
    {
        /// <summary>
        /// The user name will link to the login page.
        /// </summary>
        Login,
        /// <summary>
        /// The user name will link to the current user's themed logout URL.
        /// </summary>
        Logout,
        /// <summary>
        /// The user name will link to the user's profile page.
        /// </summary>
        Profile,
        /// <summary>
        /// The user name will link to the user's editable profile page.
        /// </summary>
        EditProfile,
        /// <summary>
        /// The user name will link to the site (or section) search page.
        /// </summary>
        PostsSearch,
        /// <summary>
        /// The icon will link to the user messages post new composition page with the user as the recipient.
        /// </summary>
        SendConversationMessage,
        /// <summary>
        /// The icon will link to user messages page.
        /// </summary>
        UserConversations,
        /// <summary>
        /// The icon will link to the user's blog.
        /// </summary>
        WebLog,
        /// <summary>
        /// The icon will link to the user's photo gallery.
        /// </summary>
        WebGallery,
        /// <summary>
        /// The image or text will link to the user's personal website's address.
        /// </summary>
        WebAddress,
        /// <summary>
        /// The icon will link to the send email composition page to reach the user.
        /// </summary>
        SendEmail,
        /// <summary>
        /// The text will link to the site's FAQ.
        /// </summary>
        FAQ,
        /// <summary>
        /// No controls or properties will link to any URL.
        /// </summary>
        Nothing,
        /// <summary>
        /// The members from here on have no descriptions. Their numeric values follow declaration
        /// order after Nothing, so inserting a member before them shifts their values.
        /// </summary>
        PublicEmail,
        FriendRequest,
        Friends,
        Favorites,
        AddAnnouncement,
        AddComment,
        Announcements,
        AnnouncementsRss,
        Activities,
        ActivitiesRss,
        FriendsActivityRss,
        Comments,
        CommentsRss,
        UserFiles,
        ChangeAvatar,
        // name 009 uses (the user's home page: the profile)
        UserHome = Profile
    };

    /// <summary>
    /// Allows the query type that is interpreted by a custom control to be changed
    /// </summary>

    public enum UserLookUpType
    {
        /// <summary>
        /// Specifies that the current users's friends should be the list to look up in
        /// </summary>
        CurrentUserFriends,
        /// <summary>
        /// Specifies that the accessing users's friends should be the list to look up in
        /// </summary>
        AccessingUserFriends,
        /// <summary>
        /// Specifies that the accessing user's friends who can start conversations should e used
        /// </summary>
        AccessingUserFriendsCanStartConversation,
        /// <summary>
        /// Specifies that all users within the database should be used
        /// </summary>
        AllUsers
    };

    /// <summary>
    /// Which properties and actions can be rendered in a UserOnline control.
    /// </summary>

    public enum UserOnlineLinkTo
    {
        /// <summary>
        /// The user name will link to the user's profile page.
        /// </summary>
        Profile,
        /// <summary>
        /// The user name will link to the user's editable profile page.
        /// </summary>
        EditProfile,
        /// <summary>
        /// The user name will link to the site (or section) search page.
        /// </summary>
        PostsSearch,
        /// <summary>
        /// The icon will link to the user messages post new composition page with the user as the recipient.
        /// </summary>
        SendConversationMessage,
        /// <summary>
        /// The icon will link to the send email composition page to reach the user.
        /// </summary>
        SendEmail,
        /// <summary>
        /// The location name will link to the URL the user is visiting.
        /// </summary>
        CurrentLocation,
        /// <summary>
        /// No controls will link to anything.
        /// </summary>
        Nothing
    };

    /// <summary>
    /// Allows the query type that is interpreted by a custom control to be changed
    /// </summary>

    public enum UserQueryType
    {
        /// <summary>
        /// Specifies that the query should use the customized values
        /// </summary>
        Default,
        /// <summary>
        /// Specifies that the validation query allows wildcard
        /// </summary>
        Search,
        /// <summary>
        /// Specifies that the query should return active users to the system
        /// </summary>
        ActiveUsers,
        /// <summary>
        /// Specifies that the query should return moderators to the system
        /// </summary>
        ActiveModerators
    };

    /// <summary>
    /// Which properties and actions can be rendered in a UserRole control.
    /// </summary>

    public enum UserRoleLinkTo
    {
        /// <summary>
        /// Links the role name.
        /// </summary>
        Role,
        /// <summary>
        /// No controls or properties will link to any URL.
        /// </summary>
        Nothing
    };

    /// <summary>
    /// Which properties and actions can be rendered in a UsersOnline control.
    /// </summary>

    public enum UsersOnlineLinkTo
    {
        /// <summary>
        /// The user online count will link the WhoIsOnline page.
        /// </summary>
        WhoIsOnline,
        /// <summary>
        /// No controls will link to anything.
        /// </summary>
        Nothing
    };

    /// <summary>
    ///  Units to modify a particular value based on a specific interval
    /// </summary>
    public enum ValueAdjustmentUnit
    {
        /// <summary>
        /// Minutes
        /// </summary>
        Minute,
        /// <summary>
        /// Hours
        /// </summary>
        Hour,
        /// <summary>
        /// Days
        /// </summary>
        Day,
        /// <summary>
        /// Months (30 days each month)
        /// </summary>
        Month,
        /// <summary>
        /// Years (360 day year)
        /// </summary>
        Year,
        /// <summary>
        /// No Adjustment
        /// </summary>
        Default
    }


    /// <summary>
    /// Which properties and actions can be rendered in a ViewableContent control.
    /// </summary>

    public enum ViewableContentLinkTo
    {
        /// <summary>
        /// The major icon, date, and title properties link to the entries's permalink url.
        /// </summary>
        View,
        /// <summary>
        /// No controls will link to anything.
        /// </summary>
        Nothing
    };

    /// <summary>
    /// The HTML tag used to wrap a control
    /// </summary>
    public enum WrappedControlTag
    {
        /// <summary>
        /// The tag name is the lowercase member name, for example Blockquote gives blockquote.
        /// Unknown is placed last as the fallback.
        /// </summary>
        Acronym,
        B,
        Blockquote,
        Caption,
        Center,
        Dd,
        Div,
        Dl,
        Dt,
        Em,
        H1,
        H2,
        H3,
        H4,
        H5,
        H6,
        I,
        Li,
        Ol,
        Ul,
        P,
        Small,
        Span,
        Strike,
        Strong,
        Sub,
        Sup,
        U,
        Td,
        Th,
        Label,
        Fieldset,
        Legend,
        /// <summary>
        /// Used when no specific tag applies.
        /// </summary>
        Unknown,
        // the wikis (033) use it: no tag (033 PageMerger then renders its title in h2); not in WrappedControlTagHelper's table
        None,
        // the media galleries (018) use it: a list whose wrapper is not shown; not in WrappedControlTagHelper's table
        Hidden
    }

    /// <summary>
    /// Allows the presentation layer to know which controls should be displayed to the user when displaying yes/no rating controls
    /// </summary>

    public enum YesNoRatingUI
    {
        /// <summary>
        /// Display the current overall rating
        /// </summary>
        CurrentRating,
        /// <summary>
        /// Display the yes/no rating form
        /// </summary>
        RatingForm,
        /// <summary>
        /// Display the current rating and yes/no rating form
        /// </summary>
        CurrentRatingAndForm
    };
}
