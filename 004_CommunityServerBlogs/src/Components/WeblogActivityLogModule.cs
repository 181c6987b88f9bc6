using System;
using System.Xml;
using System.Text;
using CommunityServer.Components;
using CommunityServer.Messages;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// Create an activity log for new posts on a given blog that is marked as public and has anonymous access
	/// </summary>
	public class WeblogActivityLogModule : ICSModule
	{
		public void Init( CSApplication csa, XmlNode node )
		{
			csa.PostPostUpdate += new CSPostEventHandler( csa_PostPostUpdate );
			csa.PrePostUpdate += new CSPostEventHandler( csa_PrePostUpdate );
			csa.PostSectionUpdate += new CSSectionEventHandler( csa_PostSectionUpdate );
		}

		void csa_PrePostUpdate( IContent content, CSPostEventArgs e )
		{
			// Only an update of an existing weblog post or comment is handled here; creation is
			// logged in csa_PostPostUpdate.
			if( (e.ApplicationType != ApplicationType.Weblog) || (e.State != ObjectState.Update) )
				return;

			WeblogPost post = content as WeblogPost;

			// verify post should be an activity
			if( post == null || post.IsApproved == false || post.IsPostEnabled == false )
				return;

			// get old post data, verify it is being approved
			WeblogPost oldPost = WeblogPosts.GetPost( post.PostID, false, false, true );
			// Logging happens only when a post that was unapproved becomes approved, so re-saving
			// an approved post logs nothing again.
			if( oldPost == null || oldPost.IsApproved == true )
				return;

			// A post whose ParentID differs from its own PostID is treated as a comment.
			if( post.ParentID != post.PostID )
			{
				LogComment( post );
				return;
			}
			LogPost( post );
		}

		void csa_PostSectionUpdate( Section section, CSEventArgs e )
		{
			// only worried about weblog, other items we can ignore
			if( e.ApplicationType != ApplicationType.Weblog || e.State != ObjectState.Create )
				return;

			Weblog weblog = section as Weblog;

			// only worry about public weblogs
			if( weblog == null || ! Permissions.ValidatePermissions( weblog, Permission.View, Users.GetAnonymousUser( true ) ) )
				return;

			// is this the weblog for a particular hub
			if( weblog.Hub != null )
				return; //whole hub activity will get log the post

			ActivityMessage message = new ActivityMessage( ActivityMessageType.NewBlog );
			// With no owners message.Author stays unset, and the DisplayName read in the format
			// call below depends on it.
			if( weblog.OwnerArray != null && weblog.OwnerArray.Length > 0 )
				message.Author = Users.GetUser( weblog.OwnerArray[ 0 ] );
			message.DateCreated = System.DateTime.Now;
			message.Body = string.Format( ResourceManager.GetString( "ActivityMessage_NewBlog" ), message.Author.DisplayName, SiteUrls.Instance().UserProfile( message.Author.Username ), weblog.Name, weblog.Url );
			message.LogActivity();
		}

		void csa_PostPostUpdate( IContent content, CSPostEventArgs e )
		{
			// made post, comment, article, share public
			if( (e.ApplicationType != ApplicationType.Weblog) || (e.State != ObjectState.Create) )
				return;

			WeblogPost post = content as WeblogPost;

			// verify post should be an activity
			if( post == null || post.IsApproved == false || post.IsPostEnabled == false )
				return;

			Weblog weblog = post.Section as Weblog;

			// verify weblog is public
			if( weblog == null || ! Permissions.ValidatePermissions( weblog, Permission.View, Users.GetAnonymousUser( true ) ) )
				return;
			
			// At creation a ParentID above zero marks a comment, unlike the ParentID != PostID
			// test used for updates.
			if( post.ParentID > 0 )
			{
				LogComment( post );
				return;
			}
			LogPost( post );
		}

		private void LogComment( WeblogPost post )
		{
			ActivityMessage message = new ActivityMessage( ActivityMessageType.NewBlogComment );
			// assign author
			// assign a user object so that whole thread does not need to be looked up
			if( post.User != null )
				message.Author = post.User;
			else if( !string.IsNullOrEmpty( post.Username ) )
				message.Author = Users.GetUser( post.Username );
			else
				message.Author = Users.GetUser( post.AuthorID, true );

			string parentUserName = string.Empty;
			string parentDisplayName = string.Empty;

			// The section is loaded by ID when the post does not carry it.
			Weblog weblog = post.Section == null ? Weblogs.GetWeblog( post.SectionID ) : post.Section as Weblog;

			WeblogPost parent = WeblogPosts.GetPost( post.ParentID, false, true, true );
			if( parent != null )
			{
				User owner = Users.GetUser( parent.AuthorID, false );
				if( owner != null )
				{
					parentDisplayName = owner.DisplayName;
					parentUserName = SiteUrls.Instance().UserProfile( owner.Username );
				}
			}

			message.DateCreated = post.PostDate;
			// parent.Subject is read even when the parent lookup returned null; the owner fields
			// stay empty when the owner is not found.
			message.Body = string.Format( ResourceManager.GetString( "ActivityMessage_NewBlogComment" ), message.Author.DisplayName, SiteUrls.Instance().UserProfile( message.Author.Username ), parent.Subject, post.ViewPostURL, parentUserName, parentDisplayName);

			// weblogs are their own hubs
			if( weblog.Hub == null )
			{
				message.LogActivity();
				return;
			}
			message.LogActivity( weblog.Hub.SectionID );
		}

		private void LogPost( WeblogPost post )
		{
			ActivityMessage message = new ActivityMessage( ActivityMessageType.NewBlogPost );
			// assign author
			// assign a user object so that whole thread does not need to be looked up
			if( post.User != null )
				message.Author = post.User;
			else if( !string.IsNullOrEmpty( post.Username ) )
				message.Author = Users.GetUser( post.Username );
			else
				message.Author = Users.GetUser( post.AuthorID, true );

			Weblog weblog = post.Section == null ? Weblogs.GetWeblog( post.SectionID ) : post.Section as Weblog;

			message.DateCreated = post.PostDate;
			message.Body = string.Format( ResourceManager.GetString( "ActivityMessage_NewBlogPost" ), message.Author.DisplayName, SiteUrls.Instance().UserProfile( message.Author.Username ), post.Subject, post.ViewPostURL, weblog.Url, weblog.Name);

			// weblogs are their own hubs
			if( weblog.Hub == null )
			{
				message.LogActivity();
				return;
			}
			message.LogActivity( weblog.Hub.SectionID );
		}
	}

}
