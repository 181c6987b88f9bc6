/*
 * Exports a Community Server weblog, chosen by application key, as a BlogML document through the
 * writer methods of BlogMLWriterBase. InternalWriteBlog first emits the blog header with its
 * owners and two extended properties. It then writes the section's categories and each post or
 * article from one query, with that item's categories, comments, trackbacks, attachment and author
 * reference. Each WriteStart call is matched by a WriteEndElement, so the nesting of the elements
 * follows the order of the calls. Query page sizes are fixed in the constructor from the weblog's
 * stored counts, and the moderation and trackback settings are written as the BlogML enum names
 * that the reader parses back.
 */
using System;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using BlogML;

namespace CommunityServer.BlogML
{
    /// <summary>
    /// Writes BlogML from Community Server.
    /// </summary>
    public class Writer : global::BlogML.BlogMLWriterBase
    {
        /// <summary>
        /// Weblog loaded in the constructor; its section, counts, owners and settings drive every
        /// query and header value.
        /// </summary>
        private Weblog _Blog;
        /// <summary>
        /// The page sizes are computed once at construction, from the weblog's stored counts at
        /// that moment.
        /// </summary>
        private int _CommentPageSize;
        private int _PostPageSize;
        private int _TrackBackPageSize;
        /// <summary>
        /// Initializes a new instance of this class with the specified
        /// application key.
        /// </summary>
        /// <param name="ApplicationKey">
        /// A <see cref="System.String"/> that holds the application
        /// key of blog to load.
        /// </param>
        public Writer( string ApplicationKey )
        {
            _Blog = Weblogs.GetWeblog( ApplicationKey );
            //calculate pagesize for posts, comments and trackbacks
            _PostPageSize = 10 + 2 * ( _Blog.PostCount + _Blog.ArticleCount );
            // Uses the weblog-wide comment total although each query is filtered to one post; for
            // example, 20 comments give 50.
            _CommentPageSize = 10 + 2 * _Blog.CommentCount;
            _TrackBackPageSize = 10 + 2 * _Blog.TrackbackCount;
        }
        /// <summary>
        /// Writes the xml for the blog
        /// </summary>
        protected override void InternalWriteBlog()
        {
            // Order matters: the blog element opened in WriteBlogInfo stays open while categories
            // and posts are written inside it, and this final WriteEndElement closes it.
            WriteBlogInfo();
            WriteCategories();
            WritePosts();
            WriteEndElement();
        }
        #region Helper Methods

        // returning 1 = none
        //           2 = moderated
        //           3 = all
        private CommentModerationTypes GetCommentModerationProperty( CommentModerationType ModerationType )
        {
            // Produces the names the reader parses back: None becomes All, Moderate becomes
            // Moderated, Always becomes None, and anything else becomes All.
            switch( ModerationType )
            {
                case CommentModerationType.None:
                    return CommentModerationTypes.All;
                case CommentModerationType.Moderate:
                    return CommentModerationTypes.Moderated;
                case CommentModerationType.Always:
                    return CommentModerationTypes.None;
                default:
                    return CommentModerationTypes.All;
            }
        } //End GetCommentModerationProperty

        private string GetPostUrl( WeblogPost Post )
        {
            return Post.ViewPostURL;
        } //End GetPostUrl

        // 1 send
        // 2 don't send
        private SendTrackbackTypes GetSendTrackbackProperty( bool Send )
        {
            // Only false yields Default; the default branch cannot be reached with a bool.
            switch( Send )
            {
                case false:
                    return SendTrackbackTypes.Default;
                case true:
                    return SendTrackbackTypes.Auto;
                default:
                    return SendTrackbackTypes.Auto;
            }
        } //End GetSendTrackbackProperty

        private void WriteBlogAuthors()
        {
            // Write authors
            WriteStartAuthors();
            // An empty owner list stops the export with an exception after the authors element has
            // already been started.
            if( _Blog.OwnerArray.Length <= 0 )
            {
                throw new Exception( "Blog must have at least one owner!" );
            } //End if
            CommunityServer.Components.User a;
            foreach( string UserName in _Blog.OwnerArray )
            {
                // Each owner name is looked up as a user. The user ID written here is what post
                // author references point to, and an author counts as active when the user is not
                // banned.
                a = CommunityServer.Components.Users.FindUserByUsername( UserName );
                WriteAuthor( a.UserID.ToString(), a.Username, a.Email, a.DateCreated, a.LastLogin, !a.IsBanned );
            } //End foreach
            WriteEndElement();
        } //End WriteBlogAuthors

        // ensure all blog only properties are in the Write properties
        private void WriteBlogExtendedProperties()
        {
            base.WriteStartExtendedProperties();
            // Both values are written as enum member names, which matches the case-insensitive
            // Enum.Parse in the reader.
            WriteExtendedProperty( BlogMLBlogExtendedProperties.CommentModeration, GetCommentModerationProperty( _Blog.ModerationTypeDefault ).ToString() );
            WriteExtendedProperty( BlogMLBlogExtendedProperties.EnableSendingTrackbacks, GetSendTrackbackProperty( _Blog.EnableTrackbacksDefault ).ToString() );
            WriteEndElement();
        } //End WriteBlogExtendedProperties

        private void WriteBlogInfo()
        {
            // The blog element opened here is left open; InternalWriteBlog closes it after the
            // posts.
            WriteStartBlog( _Blog.Name, _Blog.Description, _Blog.Url );
            WriteBlogAuthors();
            WriteBlogExtendedProperties();
        } //End WriteBlogInfo

        private void WriteCategories()
        {
            System.Collections.Generic.List<CommunityServer.Components.PostCategory> Categories = CommunityServer.Components.PostCategories.GetCategories( _Blog.SectionID, true );
            // No categories element is written when the section has no categories.
            if( Categories.Count > 0 )
            {
                WriteStartCategories();
                CommunityServer.Components.PostCategory CatTemp;
                foreach( CommunityServer.Components.PostCategory Category in Categories )
                {
                    CatTemp = Category;
                    // DateCreated fills both the created and modified dates, and the parent ID is
                    // written as text.
                    WriteCategory( CatTemp.CategoryID.ToString(), CatTemp.Name, CatTemp.DateCreated, CatTemp.DateCreated, CatTemp.IsEnabled, CatTemp.Description, CatTemp.ParentID.ToString() );
                    CatTemp = null;
                }
                WriteEndElement();
            } //End if
        } //End WriteCategories

        private void WritePostAttachments( WeblogPost Post )
        {
            if( Post.HasAttachment )
            {
                WriteStartAttachments();
                // Remote attachments write the stored file name as both name and location, with
                // "none" when there is no content type.
                if( Post.Attachment.IsRemote )
                {
                    string Mime = "none";
                    if( !String.IsNullOrEmpty( Post.Attachment.ContentType ) )
                    {
                        Mime = Post.Attachment.ContentType;
                    } //End if
                    WriteAttachment( Post.Attachment.FileName, Mime, Post.Attachment.FileName );
                }
                else
                {
                    // Local attachments are read again from the data provider by post ID, and
                    // their content is streamed in.
                    PostAttachment Temp = CommunityServer.Components.CommonDataProvider.Instance().GetPostAttachment( Post.PostID );
                    WriteAttachment( Temp.FileName, Temp.ContentType, Temp.OpenReadStream() );
                } //End if
                WriteEndElement();
            } //End if
        } //End WritePostAttachments

        private void WritePostAuthors( WeblogPost Post )
        {
            WriteStartAuthors();
            // Only the post's AuthorID is referenced; it matches an author written by
            // WriteBlogAuthors only when that author is a blog owner.
            WriteAuthorReference( Post.AuthorID.ToString() );
            WriteEndElement();
        }

        private void WritePostCategories( WeblogPost Post )
        {
            if( Post.HasCategories )
            {
                string[] Category = Post.Categories;
                WriteStartCategories();
                CommunityServer.Components.PostCategory CatTemp;
                foreach( string PostCategory in Category )
                {
                    // Posts store category names, so each name is resolved within the section to
                    // get the ID that the reference needs.
                    CatTemp = CommunityServer.Components.PostCategories.GetCategory( PostCategory, _Blog.SectionID );
                    WriteCategoryReference( CatTemp.CategoryID.ToString() );
                } //End foreach
                WriteEndElement();
            } //End if
        } //End WritePostCategory

        private void WritePostComments( WeblogPost Post )
        {
            CommunityServer.Components.ThreadSet Threads = new ThreadSet();
            CommunityServer.Blogs.Components.BlogThreadQuery Query = new BlogThreadQuery();
            Query.SectionID = _Blog.SectionID;
            Query.PageSize = _CommentPageSize;
            Query.BlogPostType = BlogPostType.Comment;
            Query.ParentID = Post.PostID;
            // Comments are fetched per post by ParentID and comment type.
            Threads = WeblogPosts.GetBlogThreads( Query, false );
            if( Threads.Threads.Count > 0 )
            {
                WriteStartComments();
                foreach( Post Thread in Threads.Threads )
                {
                    Post PostTemp = Thread;
                    // These are the attributes the reader sets on the comments it imports.
                    string UserName = PostTemp.GetExtendedAttribute( "SubmittedUserName" );
                    string TitleUrl = PostTemp.GetExtendedAttribute( "TitleUrl" );
                    if( string.IsNullOrEmpty( UserName ) )
                    {
                        UserName = PostTemp.Username;
                    } //End if
                    if( string.IsNullOrEmpty( UserName ) )
                    {
                        UserName = "anonymous";
                    } //End if
                    if( string.IsNullOrEmpty( TitleUrl ) )
                    {
                        TitleUrl = "http://";
                    } //End if
                    // PostDate fills both the created and modified dates, and the email argument
                    // is null.
                    WriteComment( PostTemp.PostID.ToString(), PostTemp.Subject, PostTemp.PostDate, PostTemp.PostDate, PostTemp.IsApproved, UserName, null, TitleUrl, PostTemp.Body );
                    PostTemp = null;
                } //End foreach
                WriteEndElement();
            } // End if (Threads.Count > 0)
        } //End WritePostComments

        private void WritePosts()
        {
            CommunityServer.Components.ThreadSet Threads = new ThreadSet();
            CommunityServer.Blogs.Components.BlogThreadQuery Query = new BlogThreadQuery();
            Query.SectionID = _Blog.SectionID;
            Query.PageSize = _PostPageSize;
            Query.BlogPostType = BlogPostType.Post | BlogPostType.Article;
            Threads = WeblogPosts.GetBlogThreads( Query );
            // No posts element is written when the query returns nothing.
            if( Threads.Threads.Count > 0 )
            {
                WriteStartPosts();
                global::BlogML.BlogPostTypes type;
                WeblogPost PostCurrent;
                string PostUrl;
                foreach( WeblogPost PostExtracted in Threads.Threads )
                {
                    type = global::BlogML.BlogPostTypes.Normal;
                    // Each listed thread is reloaded as a full post before writing, while the
                    // excerpt check below still uses the listed thread.
                    PostCurrent = WeblogPosts.GetPost( PostExtracted.PostID, true, PostExtracted.IsApproved, false );
                    // Post maps to Normal and Article maps to ArticleAspx; any other type stays
                    // Normal.
                    if( PostCurrent.BlogPostType == BlogPostType.Post )
                    {
                        type = global::BlogML.BlogPostTypes.Normal;
                    }
                    else if( PostCurrent.BlogPostType == BlogPostType.Article )
                    {
                        type = global::BlogML.BlogPostTypes.ArticleAspx;
                    } //End if
                    PostUrl = GetPostUrl( PostCurrent );
                    // The overload that takes an excerpt is used only when the listed thread has
                    // one.
                    if( !PostExtracted.HasExcerpt )
                    {
                        WriteStartPost( PostCurrent.PostID.ToString(), PostCurrent.Subject, PostCurrent.PostDate, PostCurrent.PostDate, PostCurrent.IsApproved, PostCurrent.Body, PostUrl, ( uint )PostCurrent.Views, type, PostCurrent.Name );
                    }
                    else
                    {
                        WriteStartPost( PostCurrent.PostID.ToString(), PostCurrent.Subject, PostCurrent.PostDate, PostCurrent.PostDate, PostCurrent.IsApproved, PostCurrent.Body, PostUrl, ( uint )PostCurrent.Views, PostExtracted.Excerpt, type, PostCurrent.Name );
                    } //End if
                    // Child sections go inside the open post element in this order, and the
                    // WriteEndElement after the authors closes it.
                    WritePostCategories( PostCurrent );
                    WritePostComments( PostCurrent );
                    WritePostTrackBacks( PostCurrent );
                    WritePostAttachments( PostCurrent );
                    WritePostAuthors( PostCurrent );
                    WriteEndElement();
                } //End foreach		
                WriteEndElement();
            } //End if
        } //End WritePosts

        private void WritePostTrackBacks( WeblogPost Post )
        {
            CommunityServer.Components.ThreadSet Trackbacks = new ThreadSet();
            CommunityServer.Blogs.Components.BlogThreadQuery Query = new BlogThreadQuery();
            Query.SectionID = _Blog.SectionID;
            Query.PageSize = _TrackBackPageSize;
            Query.BlogPostType = BlogPostType.Trackback;
            Query.ParentID = Post.PostID;
            Trackbacks = WeblogPosts.GetBlogThreads( Query, false );
            if( Trackbacks.Threads.Count > 0 )
            {
                WriteStartTrackbacks();
                foreach( Post Thread in Trackbacks.Threads )
                {
                    Post PostTemp = Thread;
                    string TitleUrl = PostTemp.GetExtendedAttribute( "TitleUrl" );
                    if( string.IsNullOrEmpty( TitleUrl ) )
                    {
                        TitleUrl = PostTemp.GetExtendedAttribute( "TitleUrl" );
                    } //End if
                    if( string.IsNullOrEmpty( TitleUrl ) )
                    {
                        TitleUrl = "http://";
                    } //End if
                    // The subject becomes the trackback title, which the reader puts back into
                    // both body and subject.
                    WriteTrackback( PostTemp.PostID.ToString(), PostTemp.Subject.ToString(), PostTemp.PostDate, PostTemp.PostDate, PostTemp.IsApproved, TitleUrl );
                    PostTemp = null;
                } //End foreach
                WriteEndElement();
            } //End if
        } //End WritePostTrackBacks

        #endregion

    }
}
