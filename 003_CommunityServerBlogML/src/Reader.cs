/*
 * Imports a BlogML document into an existing Community Server weblog, which is chosen by
 * application key. LoadBlog can first delete the weblog's categories and its posts, along with
 * their comments and trackbacks. It then deserializes the XML, applies the blog-level extended
 * properties, creates the categories and records a table from BlogML category ID to title. Next it
 * adds each post with its comments, trackbacks and first attachment. Counters kept on the instance
 * rise as children are added; they are folded into the weblog's totals and also returned as a
 * summary string. Categories must be read before posts, because each post's category references
 * are resolved through the table that step builds.
 */
using System;
using System.Collections;
using System.IO;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using BlogML;
using BlogML.Xml;

namespace CommunityServer.BlogML
{
    /// <summary>
    /// Summary description for BlogMLReader.
    /// </summary>
    public class Reader
    {
        /// <summary>
        /// Weblog resolved once in the constructor; every helper reads its SectionID and stored
        /// counts from it and writes imported settings, recent-post fields and totals back to it.
        /// </summary>
        private Weblog _Blog;
        // holds statistical info for a given import
        private int _BlogPostCount;
        /// <summary>
        /// Counts attachments actually added: at most one per imported post, since LoadAttachments
        /// reads only the first BlogML attachment. These counters start at zero for each Reader and
        /// are never reset, so a second LoadBlog on the same instance reports running totals.
        /// </summary>
        private int _BlogAttachmentCount;
        /// <summary>
        /// Counts comments added across all posts of this import; UpdateStats adds it to the
        /// weblog's CommentCount and LoadBlog reports it.
        /// </summary>
        private int _BlogCommentCount;
        /// <summary>
        /// Counts trackbacks added across all posts; UpdateStats adds it to the weblog's
        /// TrackbackCount.
        /// </summary>
        private int _BlogTrackBackCount;

        /// <summary>
        /// Initializes a new instance of this class with the specified
        /// application key.
        /// </summary>
        /// <param name="ApplicationKey">
        /// A <see cref="System.String"/> that contains the application
        /// key of the blog.
        /// </param>
        public Reader( string ApplicationKey )
        {
            // Every clear and import call made through this instance targets this weblog's
            // section.
            _Blog = Weblogs.GetWeblog( ApplicationKey );
        }
        /// <summary>
        /// Loads the blog from the given string containing an XML
        /// document.
        /// </summary>
        /// <param name="XML">
        /// A <see cref="System.String"/> that holds an XML document
        /// of type BlogML that will be loaded into this blog.
        /// </param>
        /// <param name="ClearOldItems">
        /// A <see cref="System.Boolean"/> determining if the content
        /// saved should clear the old content.
        /// </param>
        /// <returns>
        /// A <see cref="System.String"/> that contains an import statistic summary.
        /// </returns>
        public string LoadBlog( string XML, bool ClearOldItems )
        {
            // Clearing runs before the XML is parsed, so with ClearOldItems set the existing
            // content is deleted even when the document then fails to deserialize.
            if( ClearOldItems )
            {
                Clear();
            } //End if
            //Deserialize the incoming string and check for malformedness.
            BlogMLBlog XMLBlog = new BlogMLBlog();
            // Any deserialization failure is rethrown as a plain Exception whose message embeds
            // the full text of the inner exception, so callers see only the general type.
            try
            {
                XMLBlog = BlogMLSerializer.Deserialize( new System.IO.StringReader( XML ) );
            }
            catch( Exception e )
            {
                throw new Exception( "Couldn't load your BlogML file. Maybe it is wellformedness , Message:" + e.ToString() );
            } //End try
            // Extended properties are applied before anything else is created, and each one causes
            // a separate weblog update.
            LoadBlogProperties( XMLBlog );
            //Create any hash tables to store relationships.
            Hashtable CategoryHash = ReadCategories( XMLBlog );
            // Posts depend on CategoryHash to turn each BlogML category reference into a category
            // name, so this call must follow ReadCategories.
            LoadPosts( XMLBlog, CategoryHash );
            // Runs after every post has loaded, so the comment and trackback counters are final
            // when they are added to the weblog.
            UpdateStats( XMLBlog );
            // Example: two posts carrying three comments, no trackbacks and one attachment give
            // "Post:2 , Comment:3 , TrackBack:0 , Attachment:1".
            return string.Format( "Post:{0} , Comment:{1} , TrackBack:{2} , Attachment:{3}", this._BlogPostCount, this._BlogCommentCount, this._BlogTrackBackCount, this._BlogAttachmentCount );
        } //End LoadBlog
        #region Helper Methods
        /// <summary>
        /// Categories go first, then posts; each post is deleted only after its comments and
        /// trackbacks.
        /// </summary>
        private void Clear()
        {
            ClearCategories();
            ClearPosts();
        } //End Clear

        private void ClearCategories()
        {
            // Lists this section's categories, passing true as the writer's export also does, and
            // deletes each one by its ID and section.
            System.Collections.Generic.List<CommunityServer.Components.PostCategory> Categories = CommunityServer.Components.PostCategories.GetCategories( this._Blog.SectionID, true );
            foreach( CommunityServer.Components.PostCategory Category in Categories )
            {
                Category.IsEnabled = true;
                CommunityServer.Components.PostCategories.DeleteCategory( Category.CategoryID, Category.SectionID );
            } //End foreach
        } //End ClearCategories

        private void ClearPosts()
        {
            ThreadSet Threads = new ThreadSet();
            BlogThreadQuery Query = new BlogThreadQuery();
            Query.SectionID = _Blog.SectionID;
            // The page size comes from the weblog's stored post and article totals rather than a
            // live count, so the single query is sized from those counters.
            Query.PageSize = _Blog.PostCount + _Blog.ArticleCount;
            Query.BlogPostType = BlogPostType.Post | BlogPostType.Article;
            Threads = WeblogPosts.GetBlogThreads( Query );
            foreach( Post Thread in Threads.Threads )
            {
                WeblogPost Post = new WeblogPost();
                // Each listed thread is reloaded as a full WeblogPost before its children are
                // removed; the deletion is made under the current request user's ID.
                Post = WeblogPosts.GetPost( Thread.PostID, true, Thread.IsApproved, false );
                // Children are removed while their parent still exists, because both child queries
                // look them up by the parent's PostID.
                ClearPostComments( Post );
                ClearPostTrackBacks( Post );
                WeblogPosts.Delete( Post, CSContext.Current.User.UserID );
            } //End foreach
        } //End ClearPosts

        /// <summary>
        /// Recognises only the comment moderation and trackback sending keys; any other key leaves
        /// the weblog unchanged but still leads to an update.
        /// </summary>
        private void CheckAndGetProperty( Pair<string, string> ExtendedProperty )
        {
            if( ExtendedProperty.Key == BlogMLBlogExtendedProperties.CommentModeration )
            {
                // The value is parsed by enum name, so an unknown value throws from Enum.Parse and
                // stops the whole import.
                _Blog.ModerationTypeDefault = GetCommentModerationType( ExtendedProperty.Value );
            }
            else if( ExtendedProperty.Key == BlogMLBlogExtendedProperties.EnableSendingTrackbacks )
            {
                _Blog.EnableTrackbacksDefault = GetSendTrackbackType( ExtendedProperty.Value );
            } //End if
            // Runs once per extended property, whether or not the key matched.
            Weblogs.Update( _Blog );
        } //End CheckAndGetProperty

        private void ClearPostComments( WeblogPost Post )
        {
            ThreadSet Threads = new ThreadSet();
            BlogThreadQuery Query = new BlogThreadQuery();
            Query.SectionID = _Blog.SectionID;
            // Children are matched to the post by ParentID, while the page size is the weblog-wide
            // comment total rather than this post's own count.
            Query.PageSize = _Blog.CommentCount;
            Query.BlogPostType = BlogPostType.Post | BlogPostType.Article;
            Query.ParentID = Post.PostID;
            Threads = WeblogPosts.GetBlogThreads( Query );
            foreach( Post Thread in Threads.Threads )
            {
                WeblogPost PostTemp = WeblogPosts.GetPost( Thread.PostID, true, Thread.IsApproved, false );
                WeblogPosts.Delete( PostTemp, CSContext.Current.User.UserID );
            } //End foreach
        } //End ClearPostComments

        private void ClearPostTrackBacks( WeblogPost Post )
        {
            ThreadSet Threads = new ThreadSet();
            BlogThreadQuery Query = new BlogThreadQuery();
            Query.SectionID = _Blog.SectionID;
            // Trackbacks are selected by type and ParentID, and the page size is the weblog's
            // total trackback count.
            Query.PageSize = _Blog.TrackbackCount;
            Query.BlogPostType = BlogPostType.Trackback;
            Query.ParentID = Post.PostID;
            Threads = WeblogPosts.GetBlogThreads( Query );
            foreach( Post Thread in Threads.Threads )
            {
                WeblogPost PostTemp = WeblogPosts.GetPost( Thread.PostID, true, Thread.IsApproved, false );
                WeblogPosts.Delete( PostTemp, CSContext.Current.User.UserID );
            } //End foreach
        } //End ClearPostTrackBacks

        private CommentModerationType GetCommentModerationType( string strModerationType )
        {
            // Parsing ignores case, so "moderated" and "Moderated" both match; a name that is not
            // a CommentModerationTypes member throws ArgumentException.
            CommentModerationTypes enumResultType = ( CommentModerationTypes ) Enum.Parse( typeof( CommentModerationTypes ), strModerationType, true );
            // Mapping as written: None becomes Always, Moderated becomes Moderate, All becomes
            // Disabled, and any other parsed member becomes None.
            switch( enumResultType )
            {
                case CommentModerationTypes.None:
                    return CommentModerationType.Always;
                case CommentModerationTypes.Moderated:
                    return CommentModerationType.Moderate;
                case CommentModerationTypes.All:
                    return CommentModerationType.Disabled;
                default:
                    return CommentModerationType.None;
            }
        } //End GetCommentModerationType

        private bool GetSendTrackbackType( string strSendTrackbackType )
        {
            // Case-insensitive parse; only Default turns sending off, while Auto and any other
            // member turn it on.
            SendTrackbackTypes enumResultType = ( SendTrackbackTypes ) Enum.Parse( typeof( SendTrackbackTypes ), strSendTrackbackType, true );
            switch( enumResultType )
            {
                case SendTrackbackTypes.Auto:
                    return true;
                case SendTrackbackTypes.Default:
                    return false;
                default:
                    return true;
            }
        } //End GetSendTrackbackType

        private void LoadAttachments( Post NewPost, BlogMLPost Post )
        {
            // Only the first BlogML attachment is imported; any further attachments on the same
            // post are ignored.
            if( ( Post.Attachments ).Count > 0 )
            {
                CommonDataProvider Provider;
                Provider = CommunityServer.Components.CommonDataProvider.Instance();
                PostAttachment NewAttachment = new PostAttachment();

                // Embedded attachments carry their own bytes, so the length is set and the data is
                // stored from a MemoryStream over them. In both branches the BlogML URL becomes
                // the file name.
                if( Post.Attachments[ 0 ].Embedded )
                {
                    NewAttachment.Length = Post.Attachments[ 0 ].Data.Length;
                    NewAttachment.FileName = Post.Attachments[ 0 ].Url;
                    NewAttachment.IsRemote = false;
                    NewAttachment.ContentType = Post.Attachments[ 0 ].MimeType;
                    NewAttachment.SectionID = NewPost.SectionID;
                    PostAttachments.Add( NewPost, NewAttachment, ( Stream ) new MemoryStream( Post.Attachments[ 0 ].Data ) );

                }
                else
                {
                    // Remote attachments store only the URL as file name and are flagged remote;
                    // no length or stream is supplied.
                    NewAttachment.FileName = Post.Attachments[ 0 ].Url;
                    NewAttachment.IsRemote = true;
                    NewAttachment.ContentType = Post.Attachments[ 0 ].MimeType;
                    NewAttachment.SectionID = NewPost.SectionID;
                } //End if
                // The provider call runs for both remote and embedded attachments; for embedded
                // ones it follows the PostAttachments.Add above.
                Provider.AddPostAttachment( NewPost, NewAttachment );
                // Incremented once per post that has attachments, which matches the single
                // attachment read.
                _BlogAttachmentCount++;
            } //End if
        } //End LoadAttachments

        private void LoadBlogProperties( BlogMLBlog Blog )
        {
            BlogMLBlog.ExtendedPropertiesCollection PropertyCollection = Blog.ExtendedProperties;
            // Properties are applied in document order; if a key repeats, the last value wins,
            // because each call overwrites the weblog default.
            foreach( Pair<string, string> Property in PropertyCollection )
            {
                CheckAndGetProperty( Property );
            } //End foreach
        } //End LoadBlogProperties

        private void LoadComments( Post NewPost, BlogMLPost Post )
        {
            if( ( Post.Comments ).Count > 0 )
            {
                WeblogPost Comment;
                CommunityServer.Components.User u;
                foreach( BlogMLComment SingleComment in Post.Comments )
                {
                    Comment = new WeblogPost();
                    // The body takes the content's uncoded text, and PostType below marks it as
                    // HTML.
                    Comment.Body = SingleComment.Content.UncodedText;
                    Comment.BlogPostType = BlogPostType.Comment;
                    Comment.Subject = SingleComment.Title;
                    // The BlogML creation date fills the thread, user and post dates alike.
                    Comment.ThreadDate = SingleComment.DateCreated;
                    Comment.UserTime = SingleComment.DateCreated;
                    Comment.PostDate = SingleComment.DateCreated;
                    //THIS SHOULD BE USER TIMEZONE BUT ISN'T AVAILABLE SO USE PostDate
                    Comment.UserTime = SingleComment.DateCreated;
                    Comment.SectionID = _Blog.SectionID;
                    // Commenter name and URL are stored as extended attributes; the writer reads
                    // SubmittedUserName and TitleUrl back when it exports comments.
                    Comment.SetExtendedAttribute( "EverPublished", true.ToString() );
                    Comment.SetExtendedAttribute( "TitleUrl", SingleComment.UserUrl );
                    Comment.SetExtendedAttribute( "SubmittedUserName", SingleComment.UserName );
                    Comment.IsApproved = SingleComment.Approved;
                    // Parent and thread IDs are read from NewPost after LoadPosts has added it, so
                    // comments can only be loaded once their post exists.
                    Comment.ParentID = NewPost.PostID;
                    Comment.ThreadID = NewPost.ThreadID;
                    // Comments sit at level 2, below the level-1 post that LoadPosts creates.
                    Comment.PostLevel = 2;
                    Comment.PostType = PostContentType.HTML;
                    // Each comment is added under a fresh User object with a fixed ID and the name
                    // Anonymous, not under the commenter's account. The commenter's name survives
                    // only in SubmittedUserName.
                    u = new CommunityServer.Components.User();
                    u.UserID = 2101;
                    u.Username = "Anonymous";
                    WeblogPosts.Add( Comment, u );
                    _BlogCommentCount++;
                } //End foreach
            } //End if
        } //End LoadComments

        /// <summary>
        /// These locals track the last post added so the weblog's most-recent fields can be set
        /// after the loop. With no posts they keep their defaults: null, 0 and DateTime.MinValue.
        /// </summary>
        private void LoadPosts( BlogMLBlog Blog, Hashtable CategoryHash )
        {
            string Username = null;
            int UserID = 0;
            DateTime PostDate = new DateTime();
            string PostName = null;
            string PostTitle = null;
            WeblogPost Post;
            foreach( BlogMLPost SinglePost in Blog.Posts )
            {
                Post = new WeblogPost();
                Post.Body = SinglePost.Content.UncodedText;
                // Normal maps to Post and ArticleAspx maps to Article; any other BlogML type
                // leaves BlogPostType at the WeblogPost default.
                if( SinglePost.PostType == BlogPostTypes.Normal )
                {
                    Post.BlogPostType = BlogPostType.Post;
                }
                else if( SinglePost.PostType == BlogPostTypes.ArticleAspx )
                {
                    Post.BlogPostType = BlogPostType.Article;
                } //End if
                Post.Subject = SinglePost.Title;
                Post.ThreadDate = SinglePost.DateCreated;
                Post.UserTime = SinglePost.DateCreated;
                Post.PostDate = SinglePost.DateCreated;
                //THIS SHOULD BE USER TIMEZONE BUT ISN'T AVAILABLE SO USE POSTDATE
                Post.UserTime = SinglePost.DateCreated;
                Post.SectionID = _Blog.SectionID;
                Post.Views = ( int ) SinglePost.Views;
                // EverPublished mirrors the BlogML approved flag, while IsApproved below is set to
                // true for every imported post.
                Post.SetExtendedAttribute( "EverPublished", SinglePost.Approved.ToString() );
                Post.IndexInThread = 1;
                Post.IsApproved = true;
                Post.IsAggregated = true;
                Post.IsLocked = false;
                Post.IsAggregated = true;
                Post.IsCommunityAggregated = true;
                Post.PostLevel = 1;
                Post.PostType = PostContentType.HTML;
                if( ( SinglePost.Categories ).Count > 0 )
                {
                    string[] CategoryArray = new string[ ( SinglePost.Categories ).Count + 1 ];
                    int ControlMax = ( ( SinglePost.Categories ).Count - 1 );
                    // Each reference is looked up in the category table, which gives the category
                    // title. A reference missing from the table returns null, and ToString then
                    // throws NullReferenceException.
                    for( int ControlCount = 0 ; ControlCount <= ControlMax ; ControlCount++ )
                    {
                        // get the bugger
                        CategoryArray[ ControlCount ] = CategoryHash[ SinglePost.Categories[ ControlCount ].Ref ].ToString();
                    } //End for ControlCount
                    // Posts hold category names, and the writer later resolves them back to
                    // categories by name within the section.
                    Post.Categories = CategoryArray;
                } //End if
                // Must run before the children are loaded, because comments and trackbacks take
                // their ParentID and ThreadID from this post.
                WeblogPosts.Add( Post );
                // just always use the last one
                Username = Post.Username;
                UserID = Post.AuthorID;
                PostDate = Post.PostDate;
                PostName = Post.Name;
                PostTitle = Post.Subject;
                // load children of post
                LoadComments( Post, SinglePost );
                LoadTrackBacks( Post, SinglePost );
                LoadAttachments( Post, SinglePost );
                _BlogPostCount++;
            } //End foreach
            //assign the newest values for fast recalculation in new blog
            _Blog.MostRecentPostAuthor = Username;
            // The values come from the last post in document order. That post is the newest only
            // when the file lists its posts oldest first.
            _Blog.MostRecentPostAuthorID = UserID;
            _Blog.MostRecentPostDate = PostDate;
            _Blog.MostRecentPostName = PostName;
            _Blog.MostRecentPostSubject = PostTitle;
        } //End LoadPosts

        private void LoadTrackBacks( Post NewPost, BlogMLPost Post )
        {
            if( ( Post.Trackbacks ).Count > 0 )
            {
                WeblogPost Trackback;
                CommunityServer.Components.User u;
                foreach( BlogMLTrackback SingleTrackback in Post.Trackbacks )
                {
                    Trackback = new WeblogPost();
                    // The trackback's title fills both body and subject, and its URL is kept in
                    // TitleUrl, which the writer reads back on export.
                    Trackback.Body = SingleTrackback.Title;
                    Trackback.BlogPostType = BlogPostType.Trackback;
                    Trackback.Subject = SingleTrackback.Title;
                    Trackback.ThreadDate = SingleTrackback.DateCreated;
                    Trackback.UserTime = SingleTrackback.DateCreated;
                    Trackback.PostDate = SingleTrackback.DateCreated;
                    //THIS SHOULD BE USER TIMEZONE BUT ISN'T AVAILABLE SO USE PostDate
                    Trackback.UserTime = SingleTrackback.DateCreated;
                    Trackback.SectionID = _Blog.SectionID;
                    Trackback.SetExtendedAttribute( "EverPublished", true.ToString() );
                    Trackback.SetExtendedAttribute( "TitleUrl", SingleTrackback.Url );
                    // Every imported trackback gets the same fixed trackbackName value.
                    Trackback.SetExtendedAttribute( "trackbackName", "TrackBack" );
                    Trackback.IsApproved = SingleTrackback.Approved;
                    Trackback.ParentID = NewPost.PostID;
                    Trackback.ThreadID = NewPost.ThreadID;
                    Trackback.PostLevel = 2;
                    // Unlike comments, trackbacks are stored as plain text.
                    Trackback.PostType = PostContentType.Text;
                    // Trackbacks use the same fixed anonymous user as comments.
                    u = new CommunityServer.Components.User();
                    u.UserID = 2101;
                    u.Username = "Anonymous";
                    WeblogPosts.Add( Trackback, u );
                    _BlogTrackBackCount++;
                } //End foreach
            } //End if
        } //End LoadTrackbacks

        /// <summary>
        /// Creates each BlogML category in this section and builds the table that maps its BlogML
        /// ID to its title, which LoadPosts uses.
        /// </summary>
        private Hashtable ReadCategories( BlogMLBlog Blog )
        {
            Hashtable CategoryHashtable = new Hashtable();
            CommunityServer.Components.PostCategory NewCategory;
            foreach( BlogMLCategory SingleCategory in Blog.Categories )
            {
                NewCategory = new CommunityServer.Components.PostCategory();
                NewCategory.DateCreated = SingleCategory.DateCreated;
                NewCategory.Description = SingleCategory.Description;
                // The BlogML approved flag becomes the category's enabled flag.
                NewCategory.IsEnabled = SingleCategory.Approved;
                NewCategory.Name = SingleCategory.Title;
                // Every category is created with ParentID 0, so BlogML parent references are not
                // carried over.
                NewCategory.ParentID = 0;
                NewCategory.SectionID = _Blog.SectionID;
                try
                {
                    CommunityServer.Components.PostCategories.CreateCategory( NewCategory );
                }
                catch( Exception e )
                {
                    // A failed creation is rethrown as ArgumentException with the inner
                    // exception's text; categories created before the failure remain.
                    throw new ArgumentException( "Error when tried to add categories to database , Message:" + e.ToString() );
                } // End try
                // Hashtable.Add throws ArgumentException if two BlogML categories share an ID,
                // after the second one has already been created.
                CategoryHashtable.Add( SingleCategory.ID, SingleCategory.Title );
            } //End foreach
            return CategoryHashtable;
        } //End ReadCategories

        private void UpdateStats( BlogMLBlog Blog )
        {
            // PostCount grows by every item in the document, articles included, and ArticleCount
            // is left unchanged. Example: a weblog with 10 posts that imports 4 posts and 6
            // comments ends with PostCount 14 and CommentCount raised by 6.
            _Blog.PostCount += ( Blog.Posts ).Count;
            _Blog.CommentCount += _BlogCommentCount;
            _Blog.TrackbackCount += _BlogTrackBackCount;
        } //End UpdateStats
        #endregion
    }
}
