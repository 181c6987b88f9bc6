/*
 * Builds blog URLs by pairing a named URL key with arguments and handing both to FormatUrl, which
 * BlogUrls inherits from ApplicationUrls. The static constructor picks one shared default
 * instance: an instance created from the "BlogUrlsProvider" configuration entry if there is one,
 * otherwise a plain BlogUrls. Instance(Provider) caches one instance per provider name. Every URL
 * member is virtual, so a configured provider subclass can replace any of them. Several overloads
 * URL-encode tag names and join them with "/", fall back to "_default" keys when a group ID is
 * below 1, or choose among article, comment and dated post URLs.
 */
namespace CommunityServer.Blogs.Components 
{
    using System;
	using CommunityServer.Blogs.Controls;
    using Valbeto.Common.Components;
    using CommunityServer.Components;
    using CommunityServer.Configuration;
    using CommunityServer.Hubs.Components;
    using System.Text;
    using Valbeto.Common;
    using CommunityServer;
    using Provider = CommunityServer.Provider;

    public class BlogUrls : ApplicationUrls
    {
		/// <summary>
		/// Name of the provider entry looked up in configuration by the static constructor.
		/// </summary>
		public static readonly string BlogUrlsProviderName;

		/// <summary>
		/// Assigned once by the static constructor and returned by the parameterless Instance().
		/// </summary>
		private static BlogUrls _defaultInstance = null;

		public BlogUrls()
		{
		}

		/// <summary>
		/// The runtime runs this once, before the type is first used. Configuration must be
		/// readable by then, because an exception here leaves BlogUrls unusable through a
		/// TypeInitializationException.
		/// </summary>
		static BlogUrls()
		{
			BlogUrlsProviderName = "BlogUrlsProvider";

			_defaultInstance = null;
			CreateDefaultCommonProvider();
		}

		/// <summary>
		/// Gets an instance of BlogUrls based on the default provider specified in config
		/// </summary>
		/// <returns>BlogUrls instance</returns>
		public static BlogUrls Instance()
		{
			// Returns the instance chosen at type initialization. If the configured provider
			// creates an object that is not a BlogUrls, the "as" cast makes this null.
			return _defaultInstance;
		}

		/// <summary>
		/// Gets an instance of the BlogUrls implementation for the given provider.
		/// 
		/// The instance is cached for the provider.
		/// </summary>
		/// <param name="dataProvider"></param>
		/// <returns></returns>
		public static BlogUrls Instance(Provider dataProvider)
		{
			// The cache key is the provider name alone, so providers that share a name share one
			// instance.
			BlogUrls controller = CSCache.Get(dataProvider.Name) as BlogUrls;
			if (controller == null)
			{
				controller = DataProviders.Invoke(dataProvider) as BlogUrls;
				CSCache.Max(dataProvider.Name, controller);
			}
			return controller;
		}

		/// <summary>
		/// Used to create the default instance of this common provider
		/// </summary>
		private static void CreateDefaultCommonProvider()
		{
			// Providers are looked up by name. The explicit cast throws InvalidCastException if
			// the entry is not a Provider.
			Provider dataProvider = (Provider)CSConfiguration.GetConfig().Providers[BlogUrlsProviderName];
			if (dataProvider != null)
			{
				_defaultInstance = CreateInstance(dataProvider) as BlogUrls;
				return;
			}

			// With no configured provider, the base class is the default, so every URL comes from
			// the implementations in this class.
			_defaultInstance = new BlogUrls();
		}

		public virtual string Home
		{
			get
			{
				return FormatUrl("webloghome");
			}
		}

		public virtual string GroupHome( int GroupID )
		{
			return FormatUrl( "weblog_GroupHome", GroupID );
		}

		public virtual string GroupRss()
		{
			return FormatUrl( "blog_aggregate_Syndication_default" );
		}

		public virtual string GroupRss( int GroupID, BlogMirrorDisplayType type )
		{
			// The default aggregate feed is used only when both conditions hold. GroupID 0 with a
			// display type other than Full still goes to "blog_aggregate_Syndication", with 0 and
			// the type's name.
			if( GroupID < 1 && type == BlogMirrorDisplayType.Full )
			{
				return GroupRss();
			}

			// Enum.GetName passes the member name as a string, for example "Full". It gives null
			// for a value the enum does not define.
			return FormatUrl( "blog_aggregate_Syndication", GroupID, Enum.GetName( typeof( BlogMirrorDisplayType ), type ) );
		}

		public virtual string GroupRss( int GroupID, string[] tagNames, bool andTags )
		{
			// Each tag is encoded, then the tags are joined with "/": {"x","y"} becomes "x/y". An
			// empty array gives an empty string, and a null array throws in the foreach.
			StringBuilder tags = new StringBuilder();
			foreach( string tag in tagNames )
			{
				if( tags.Length > 0 )
				{
					tags.Append( "/" );
				}

				tags.Append( Globals.UrlEncodePathComponent( tag ) );
			}

			// Convert.ToInt32 turns the flag into 1 for true and 0 for false.
			return FormatUrl( "blog_aggregate_Syndication_tags", GroupID, tags.ToString(), Convert.ToInt32(andTags));
		}

		public virtual string GroupOpml()
		{
			return FormatUrl( "blog_aggregate_Opml_default" );
		}

		public virtual string GroupOpml( int GroupID )
		{
			// A GroupID of 0 or below has no group segment, so the default OPML key is used.
			if( GroupID < 1 )
			{
				return GroupOpml();
			}

			return FormatUrl( "blog_aggregate_Opml", GroupID );
		}

		public virtual string GroupBloggers()
		{
			return FormatUrl( "blog_aggregate_Bloggers_default" );
		}

		public virtual string GroupBloggers( int GroupID )
		{
			// As in GroupOpml, a GroupID below 1 selects the default bloggers key.
			if( GroupID < 1 )
			{
				return GroupBloggers();
			}
			return FormatUrl( "blog_aggregate_Bloggers", GroupID );
		}

		public virtual string GroupList( int GroupID )
		{
            return FormatUrl( "weblog_GroupList", GroupID );
        }
		
        public virtual string ShortLink( int postid )
		{
			return FormatUrl("blog_ShortLink", postid);
        }

        public virtual string HomePage( string applicationKey )
        {
            return FormatUrl( "weblogapplication", applicationKey );
        }

        public virtual string MetaBlog( string applicationKey )
        {
            return FormatUrl( "weblog_metablog", applicationKey );
        }

        public virtual string RSD( string applicationKey )
        {
            return FormatUrl( "weblogrsd", applicationKey );
        }

        public virtual string WLWManifest( string applicationKey )
        {
            return FormatUrl( "weblogwlwmanifest", applicationKey );
        }

        public virtual string Rss( string applicationKey )
        {
            return FormatUrl( "weblogIndividualRss", applicationKey );
        }

        public virtual string Rss( string applicationKey, int categoryID )
        {
            return FormatUrl( "weblogCategoryRss", applicationKey, categoryID );
        }

        public virtual string Rss( string applicationKey, string[] tagNames )
        {
            StringBuilder tags = new StringBuilder();
            foreach( string tag in tagNames )
            {
                if( tags.Length > 0 )
                {
                    tags.Append( "/" );
                }

                tags.Append( Globals.UrlEncodePathComponent( tag ) );
            }

            return FormatUrl( "weblogTagsRss", applicationKey, tags.ToString() );
        }

        public virtual string Rss( string applicationKey, string[] tagNames, bool andTags )
        {
            StringBuilder tags = new StringBuilder();
            foreach( string tag in tagNames )
            {
                if( tags.Length > 0 )
                {
                    tags.Append( "/" );
                }

                tags.Append( Globals.UrlEncodePathComponent( tag ) );
            }

            return FormatUrl( "weblogTagsRssAnd", applicationKey, tags.ToString(), Convert.ToInt32(andTags) );
        }

        public virtual string RssPrivate( string applicationKey )
        {
            return FormatUrl( "weblogIndividualPrivateRss", applicationKey );
        }

        public virtual string RssPost( string applicationKey, int postID )
        {
            return FormatUrl( "weblogPostRss", applicationKey, postID );
        }

        public virtual string Atom( string applicationKey )
        {
            return FormatUrl( "weblogIndividualAtom", applicationKey );
        }

        public virtual string AtomPrivate( string applicationKey )
        {
            return FormatUrl( "weblogIndividualPrivateAtom", applicationKey );
        }

        public virtual string RssComments( string applicationKey )
        {
            return FormatUrl( "weblogRssAllComments", applicationKey );
        }

        public virtual string RssComments( string applicationKey, int postID )
        {
            return FormatUrl( "weblogRssComments", applicationKey, postID );
        }

        public virtual string CommentAPI( string applicationKey, int postID )
        {
            return FormatUrl( "weblogCommentAPI", applicationKey, postID );
        }

        public virtual string MonthPage( string applicationKey, DateTime dt )
        {
            // The month is padded to two digits (3 becomes "03"). The year is passed as an
            // integer.
            return FormatUrl( "weblogmonth", applicationKey, dt.Year, dt.Month.ToString( "00" ) );
        }

        public virtual string DayPage( string applicationKey, DateTime dt )
        {
            // Unlike MonthPage and Post, month and day go in as plain integers, not as two-digit
            // strings.
            return FormatUrl( "weblogday", applicationKey, dt.Year, dt.Month, dt.Day );
        }

        public virtual string Post( WeblogPost post )
        {
            // Uses the post's own Weblog. The overload reads weblog members directly, so that
            // property must be set.
            return Post( post, post.Weblog );
        }

        public virtual string Post( WeblogPost post, Weblog weblog )
        {
            //if syndicating external links, link directly
            if(weblog.SyndicateExternalLinks && post.IsExternal)
            {
                // Returns the post's TitleUrl unchanged, without going through FormatUrl.
                return post.TitleUrl;
            }
            else if( post.BlogPostType == BlogPostType.Article )
            {
                // Articles get undated URLs. The encoded name is preferred, and the PostID is used
                // only when the post has no name.
                if( post.HasName )
                {
                    return FormatUrl( "weblogarticleName", weblog.ApplicationKey, Globals.UrlEncodeFileComponent( post.Name ) );
                }
                else
                {
                    return FormatUrl( "weblogarticleId", weblog.ApplicationKey, post.PostID );
                }
            }
            else if( post.BlogPostType == BlogPostType.Comment )
            {
                // A comment links to its parent's ID-based URL through ParentID. The date segments
                // come from the comment's own UserTime.
                return FormatUrl( "weblogpostId", weblog.ApplicationKey, post.UserTime.Year, post.UserTime.Month.ToString( "00" ), post.UserTime.Day.ToString( "00" ), post.ParentID );
            }
            else
            {
                // Any other post type gets a dated URL with year, two-digit month and two-digit
                // day, ending in the encoded name or else the PostID.
                if( post.HasName )
                {
                    return FormatUrl( "weblogpostName", weblog.ApplicationKey, post.UserTime.Year, post.UserTime.Month.ToString( "00" ), post.UserTime.Day.ToString( "00" ), Globals.UrlEncodeFileComponent( post.Name ) );
                }
                else
                {
                    return FormatUrl( "weblogpostId", weblog.ApplicationKey, post.UserTime.Year, post.UserTime.Month.ToString( "00" ), post.UserTime.Day.ToString( "00" ), post.PostID );
                }
            }
        }

        public virtual string Post( WeblogPost parent, Weblog weblog, WeblogPost child)
        {
            // Adds the child's ID as a fragment, for example "<post url>#42". The same applies to
            // the int overload below.
            return string.Format( "{0}#{1}", Post( parent, weblog ), child.PostID );
        }

        public virtual string Post( WeblogPost parent, Weblog weblog, int childPostID)
        {
            return string.Format( "{0}#{1}", Post( parent, weblog ), childPostID );
        }

        public virtual string PostComments( WeblogPost post, Weblog weblog )
        {
            // Passes the post URL, null and "comments" to
            // WeblogControlUtility.ApplyUrlModification. That method decides the final form.
            return WeblogControlUtility.Instance().ApplyUrlModification(Post(post, weblog), null, "comments");
        }

        public virtual string IndividualCategoryPage( string applicationKey, int categoryID )
        {
            return FormatUrl( "weblogpostcategory", applicationKey, categoryID );
        }

		public virtual string IndividualCategoryPage(Weblog w, string name)
		{
			// Looks the category up by name within this weblog's SectionID, with false as the
			// third argument, then reuses the ID-based overload.
			int i = PostCategories.GetCategory(name, w.SectionID, false).CategoryID;
			return IndividualCategoryPage(w.ApplicationKey, i);
		}

        public virtual string TagsHome()
        {
            return FormatUrl("weblogalltags");
        }

        public virtual string TagsBrowser( string[] tagNames )
        {
            // Same tag joining as in GroupRss: encode each tag, put "/" between them.
            StringBuilder tags = new StringBuilder();
            foreach( string tag in tagNames )
            {
                if( tags.Length > 0 )
                {
                    tags.Append( "/" );
                }

                tags.Append( Globals.UrlEncodePathComponent( tag ) );
            }

            return FormatUrl("weblogtags", tags.ToString());
        }

        public virtual string TagsHome( int groupID )
        {
            return FormatUrl( "webloggroupalltags", groupID );
        }

        public virtual string TagsBrowser( int groupID, string[] tagNames )
        {
            // Site-group variant of TagsBrowser. Tags are joined the same way, and the group ID
            // comes first.
            StringBuilder tags = new StringBuilder();
            foreach( string tag in tagNames )
            {
                if( tags.Length > 0 )
                {
                    tags.Append( "/" );
                }

                tags.Append( Globals.UrlEncodePathComponent( tag ) );
            }

            return FormatUrl( "webloggrouptags", groupID, tags.ToString() );
        }

        public virtual string TagsHome( string applicationKey )
        {
            return FormatUrl( "weblogpostalltags", applicationKey );
        }

        public virtual string TagsBrowser( string applicationKey, string[] tagNames )
        {
            // Weblog variant of TagsBrowser. The tag path goes after the application key.
            StringBuilder tags = new StringBuilder();
            foreach( string tag in tagNames )
            {
                if( tags.Length > 0 )
                {
                    tags.Append( "/" );
                }

                tags.Append( Globals.UrlEncodePathComponent( tag ) );
            }

            return FormatUrl( "weblogposttags", applicationKey, tags.ToString() );
        }

        public virtual string CommentPosted( WeblogPost post, Weblog weblog )
        {
            string url = Post( post, weblog );
            // Adds a query flag and a fragment to the post URL, for example "<post
            // url>?CommentPosted=true#commentmessage". The string is built here, not by FormatUrl.
            return string.Format("{0}?CommentPosted=true#commentmessage", url);
        }

        public virtual string CustomCSS( string applicationkey )
        {
			return FormatUrl("blog_customcss", applicationkey);
        }

        public virtual string EmailSubscriptions( string applicationkey )
        {
			return FormatUrl("weblogEmailSubscription", applicationkey);
        }

        public virtual string About( string applicationkey )
        {
			return FormatUrl("weblogabout", applicationkey);
        }

        public virtual string Archive( string applicationkey )
        {
			return FormatUrl("weblogarchive", applicationkey);
        }

        public virtual string LinkList( string applicationkey )
        {
			return FormatUrl("webloglinklist", applicationkey);
        }

        public virtual string ContactForm( string applicationkey )
        {
			return FormatUrl("weblogcontact", applicationkey);
        }

        public virtual string IndividualSearch( Weblog blog, string searchTerms, int pageID )
        {
            // The search terms are URL-encoded here. The full-query overload below passes its
            // string exactly as given.
            return FormatUrl("weblog_IndividualSearch", blog.ApplicationKey, CommunityServer.Components.Globals.UrlEncode(searchTerms), pageID );
        }

        public virtual string IndividualSearch( Weblog blog, string searchQueryString)
        {
            return FormatUrl("weblog_IndividualSearch_FullQuery", blog.ApplicationKey, searchQueryString );
        }

        public virtual string IndividualSearch( string applicationKey )
        {
            return FormatUrl("weblog_IndividualSearchPage", applicationKey);
        }

        public virtual string TrackbackPingUrl( string applicationKey, int postID )
        {
            return FormatUrl( "blog_TrackBack_Ping", applicationKey, postID );
        }

        public virtual string PingBackServiceUrl( string applicationKey)
        {
            return FormatUrl("blog_PingBackService", applicationKey );
        }

        public virtual string SubscriptionConfirmation( string applicationKey, string subscriptionId )
        {
            return FormatUrl("weblogsubscriptionconfirmation", applicationKey, subscriptionId );
        }

        public virtual string Unsubscribe( string applicationKey, string subscriptionId)
        {
            return FormatUrl("weblogunsubscribe", applicationKey, subscriptionId );
        }

        public virtual string UnsubscribeThread( string applicationKey, Guid userToken, string userName, int threadId)
        {
            // The token, user name and thread ID go to FormatUrl without being encoded here.
            return FormatUrl("weblogcommentunsubscribe", applicationKey, userToken, userName, threadId );
        }

        public virtual string UploadAttachment( int sectionID )
        {
            return FormatUrl("blog_uploadattachment", sectionID );
        }

        // Hub Pages

        public virtual string HubBlog( string hubApplicationKey )
        {
            return FormatUrl( "hub_blog", hubApplicationKey );
        }

        public virtual string HubEditPost( string hubApplicationKey, int postID )
        {
            return FormatUrl( "hub_blog_post_createedit", hubApplicationKey, postID );
        }

        public virtual string HubCreatePost( string hubApplicationKey )
        {
            // Uses the same key as HubEditPost, with -1 in place of a post ID.
            return FormatUrl("hub_blog_post_createedit", hubApplicationKey, -1 );
        }

        public virtual string HubPost( string hubApplicationKey, WeblogPost post )
        {
            if( post.HasName )
            {
                // The hub form of a dated post URL. There is no external, article or comment
                // branch, so every post takes the dated form.
                return FormatUrl( "hub_blog_postName", hubApplicationKey, post.UserTime.Year, post.UserTime.Month.ToString( "00" ), post.UserTime.Day.ToString( "00" ), Globals.UrlEncodeFileComponent( post.Name ) );
            }
            else
            {
                return FormatUrl( "hub_blog_postId", hubApplicationKey, post.UserTime.Year, post.UserTime.Month.ToString( "00" ), post.UserTime.Day.ToString( "00" ), post.PostID );
            }
        }

        public virtual string HubPost( string hubApplicationKey, int postID )
        {
            // Short hub post URL built from the post ID alone.
            return FormatUrl("hub_blog_postShortId", hubApplicationKey, postID );
        }

        public virtual string HubPost( string hubApplicationKey, WeblogPost parentPost, int childPostID)
        {
            // Adds the child post ID as a "#" fragment to the parent's hub URL.
            return string.Format( "{0}#{1}", HubPost( hubApplicationKey, parentPost ), childPostID );
        }

        public virtual string HubPostComments( string hubApplicationKey, WeblogPost post )
        {
            return WeblogControlUtility.Instance().ApplyUrlModification(HubPost(hubApplicationKey, post), null, "comments");
        }

        public virtual string HubDay( string hubApplicationKey, DateTime dt )
        {
            // The hub day URL pads month and day to two digits, unlike DayPage.
            return FormatUrl( "hub_blog_day", hubApplicationKey, dt.Year, dt.Month.ToString( "00" ), dt.Day.ToString( "00" ) );
        }

        public virtual string HubMonth( string hubApplicationKey, DateTime dt )
        {
            return FormatUrl( "hub_blog_month", hubApplicationKey, dt.Year, dt.Month.ToString( "00" ) );
        }

        public virtual string HubPostUploadAttachment( string hubApplicationKey )
        {
            return FormatUrl( "hub_blog_post_uploadattachment", hubApplicationKey );
        }

        public virtual string HubRss( string hubApplicationKey )
        {
            return FormatUrl( "hub_blog_rss", hubApplicationKey );
        }

        public virtual string HubAtom( string hubApplicationKey )
        {
            return FormatUrl( "hub_blog_atom", hubApplicationKey );
        }

        public virtual string HubRssComments( string hubApplicationKey )
        {
            return FormatUrl( "hub_blog_rss_comments_all", hubApplicationKey );
        }

        public virtual string HubRssComments( string hubApplicationKey, int postID )
        {
            return FormatUrl( "hub_blog_rss_comments", hubApplicationKey, postID );
        }

        // Control Panel Pages

        public virtual string ControlPanel_Blogs
        {
            get
            {
                // Control panel URLs take no arguments, so each is a property over a fixed key.
                return FormatUrl( "blog_ControlPanel_Home" );
            }
        }

        public virtual string ControlPanel_BlogsAdmin
        {
            get
            {
                return FormatUrl( "blog_ControlPanel_AdminBlogs" );
            }
        }

		public virtual string ControlPanel_BlogGroupsAdmin
		{
			get
			{
				return FormatUrl("blog_ControlPanel_AdminGroups");
			}
		}

        public virtual string ControlPanel_Blogs_Switch
        {
            get
            {
                return FormatUrl( "blog_ControlPanel_Switch" );
            }
        }

        public virtual string ControlPanel_Blogs_Switch_ReturnUrl( string url )
        {
            // The return URL goes to FormatUrl without being encoded here.
            return FormatUrl( "blog_ControlPanel_Switch_ReturnUrl", url );
        }

        public virtual string PostControlPanel( Weblog w )
        {
            // The control panel post list is keyed by the weblog's SectionID, not its application
            // key.
            return FormatUrl( "blog_ControlPanel_Posts", w.SectionID );
        }

		public virtual string ReferralToPost( string applicationKey, int postID )
		{
			return FormatUrl( "blog_referrals_to_post_appkey", applicationKey, postID );
		}

		public virtual string ReferralToPost( int sectionID, int postID )
        {
            return FormatUrl( "blog_referrals_to_post", sectionID, postID );
        }

        public virtual string AdminFeedback( int sectionID )
        {
            return FormatUrl( "blog_feedback", sectionID );
        }

        public virtual string AdminFeedbackAction( int sectionID, string action, int postid )
        {
            return FormatUrl( "blog_feedback_action", sectionID, action, postid );
        }

        public virtual string AdminFeedback( int sectionID, int postID )
        {
            return FormatUrl( "blog_feedback_post", sectionID, postID );
        }

        public virtual string AdminFeedback( int sectionID, BlogPostType postType )
        {
            // The post type is passed as its integer value. PostEditor does the same below.
            return FormatUrl( "blog_feedback_bpt", sectionID, (int) postType );
        }

        public virtual string AdminFeedbackEditor( string applicationKey )
        {
            return FormatUrl( "blogfeedbackeditor", applicationKey );
        }

        public virtual string PostEditor( string applicationKey )
        {
            return FormatUrl( "blog_posteditor_appkey", applicationKey );
        }

        public virtual string PostEditor( int sectionID )
        {
            return FormatUrl( "blog_posteditor", sectionID );
        }

        public virtual string PostEditor( int sectionID, BlogPostType bpt )
        {
            return FormatUrl( "blog_posteditor_bpt", sectionID, (int) bpt );
        }

        public virtual string PostEditor( string applicationKey, BlogPostType bpt )
        {
            return FormatUrl( "blog_posteditor_bpt_appkey", applicationKey, (int)bpt );
        }

        public virtual string PostEditor( string applicationKey, int postToEdit )
        {
            return FormatUrl( "blog_posteditor_postToEdit_appkey", applicationKey, postToEdit );
        }

        public virtual string PostEditor( int sectionID, int postToEdit )
        {
            return FormatUrl( "blog_posteditor_postToEdit", sectionID, postToEdit );
        }

        public virtual string AdminFiles( string applicationkey, string folder )
        {
            // The folder is encoded with Globals.UrlEncode before formatting.
            // AdminFilesBrowseModal does the same.
            return FormatUrl("blog_manage_files", applicationkey, Globals.UrlEncode(folder) );
        }
        public virtual string AdminFilesBrowseModal( string applicationkey, string folder )
        {
            return FormatUrl("blog_files_browseModal", applicationkey, Globals.UrlEncode(folder) );
        }

        // Config pages

        public virtual string ControlPanel_AboutSettings
        {
            get
            {
                return FormatUrl( "blog_ControlPanel_Options_About" );
            }
        }

        public virtual string ControlPanel_TitleDescSettings
        {
            get
            {
                return FormatUrl( "blog_ControlPanel_Options_TitleDesc" );
            }
        }

        public virtual string ControlPanel_ThemeConfiguration
        {
            get
            {
                return FormatUrl( "blog_ControlPanel_Options_ThemeConfiguration" );
            }
        }

        public virtual string ControlPanel_GeneralSettings
        {
            get
            {
                return FormatUrl( "blog_ControlPanel_Options_General" );
            }
        }

        public virtual string ControlPanel_DefaultPostSettings
        {
            get
            {
                return FormatUrl( "blog_ControlPanel_Options_DefaultPost" );
            }
        }

        public virtual string ControlPanel_AdvancedPostSettings
        {
            get
            {
                return FormatUrl( "blog_ControlPanel_Options_AdvancedPost" );
            }
        }

        public virtual string ControlPanel_SyndicationSettings
        {
            get
            {
                return FormatUrl( "blog_ControlPanel_Options_Syndication" );
            }
        }

        public virtual string ControlPanel_SpamPingXPostSettings
        {
            get
            {
                return FormatUrl( "blog_ControlPanel_Options_Remote" );
            }
        }
	}
}
