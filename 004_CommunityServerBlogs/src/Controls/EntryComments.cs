/*
 * Renders the replies (comments and trackbacks) to a blog post through the "Comments" repeater and
 * lets users with Post permission delete them. DataBind organizes the assigned PostSet, keeps its
 * thread starter as the parent for permalinks and binds the replies. ItemCreated fills each row
 * from its WeblogPost, and ItemCommand deletes the chosen comment and rebinds the remaining
 * replies. HideOnNoComments hides the control when there is no data or no reply.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

using CommunityServer.Blogs;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// Control for rendering comments for a blog entry
	/// </summary>
	public class EntryComments : WeblogThemedControl
	{
		/// <summary>
		/// Named anchor placed after each comment title so a link can jump to that comment; PostID
		/// 42 gives an anchor named 42.
		/// </summary>
		const string anchortag = "<a name=\"{0}\"></a>";
		
		Repeater Comments;
		private CommunityServer.Blogs.Components.WeblogPost parent;
		
		[DefaultValue(false)]
		public virtual bool HideOnNoComments
		{
			get
			{
				// Stored in ViewState so the setting survives postbacks; an unset value reads as
				// false.
				object hideOnNoComments = ViewState["HideOnNoComments"];
				return (hideOnNoComments != null && (bool)hideOnNoComments);
			}
			set
			{
				ViewState["HideOnNoComments"] = value;
			}
		}
		
		/// <summary>
		/// -1 means the anonymous user's ID has not been looked up yet.
		/// </summary>
		int _anonymousUserID = -1;
		
		public EntryComments()
		{
		}

	    private PostSet _dataSource;

		public PostSet DataSource
		{
			get
			{
                return _dataSource;
                
			}
			set
			{
				_dataSource = value;
			}
		}

		public override void DataBind()
		{
		    this.EnsureChildControls();

		    if ((DataSource != null) && (Comments != null))
		    {
		        // Organize must run before ThreadStarter and Replies are read, and the parent it
		        // yields is what lets ItemCreated fill rows.
		        DataSource.Organize();
		        parent = DataSource.ThreadStarter as WeblogPost;
		        Comments.DataSource = DataSource.Replies;
		        Comments.DataBind();

		        if ((DataSource.Replies.Count == 0) && this.HideOnNoComments)
		            Visible = false;
		    }
		    else if (this.HideOnNoComments)
		    {
		        Visible = false;
		    }
		}
		
		protected override void AttachChildControls()
		{
			Comments = FindControl("Comments") as Repeater;
			
			// Without a Comments repeater the control empties and hides itself, and DataBind then
			// only applies HideOnNoComments.
			if (Comments == null)
			{
			    Controls.Clear();
			    Visible = false;
			    return;
			}
			
			Comments.ItemCreated += new RepeaterItemEventHandler(Comments_ItemCreated);
            Comments.ItemCommand += new RepeaterCommandEventHandler(Comments_ItemCommand);
		}
		
		string Anchor(int ID)
		{
			return string.Format(anchortag, ID);
		}
		
		private bool IsAnonymousUserID(int userID)
		{
		    // The anonymous user is fetched at most once per control instance and then compared by
		    // ID.
		    if(_anonymousUserID == -1)
		    {
		        _anonymousUserID = Users.GetAnonymousUser(true).UserID;
		    }
		    return _anonymousUserID == userID;
		}
		
		private void Comments_ItemCreated(object sender, RepeaterItemEventArgs e)
		{
		    // Rows created before a parent is known stay empty.
		    if (parent == null)
		        return;

		    if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
		    {
		        WeblogPost post = e.Item.DataItem as WeblogPost;

		        if (post != null)
		        {
		            IText title = TextManager.Create(e.Item.FindControl("Title"));
                    if(title != null)
                    {
		                title.Text = string.Format("{0}{1}", post.Subject, Anchor(post.PostID));
                    }
              
		            HyperLink permaLink = (HyperLink)e.Item.FindControl("PermaLink");
		            if (permaLink != null)
		            {
		                permaLink.NavigateUrl = BlogUrls.Instance().Post(parent, CurrentWeblog, post);
		            }

		            HyperLink nameLink = (HyperLink)e.Item.FindControl("NameLink");
		            if (nameLink != null)
		            {
		                // A title URL goes through the site redirect when comment redirects are
		                // on, and anonymous authors' links get rel nofollow. Registered authors
		                // without a title URL link to their profile; anonymous ones without it get
		                // no link.
		                if (post.HasTitleUrl)
		                {
		                    if (WeblogConfig.EnableCommentRedirects)
		                    {
		                        nameLink.NavigateUrl = Globals.GetSiteUrls().Redirect(post.TitleUrl);
		                    }
		                    else
		                    {
		                        nameLink.NavigateUrl = post.TitleUrl;
		                    }
		                    if (IsAnonymousUserID(post.AuthorID))
		                    {
		                        nameLink.Attributes.Add("rel","nofollow");
		                    }
                        }
                        else if (!IsAnonymousUserID(post.AuthorID))
                        {
                            nameLink.NavigateUrl = Globals.GetSiteUrls().UserProfile(post.AuthorID);
                        }
                        
                        nameLink.Text = post.DisplayName;
                        
                        // Comments show the name as a tooltip; trackbacks show the word TrackBack.
                        if(post.BlogPostType == BlogPostType.Comment)
                        {
                            nameLink.ToolTip = nameLink.Text;
                        }
                        else if (post.BlogPostType == BlogPostType.Trackback)
                        {
                            nameLink.Attributes.Add("title", "TrackBack");
                        }
                    }

                    IText postDate = TextManager.Create(e.Item.FindControl("PostDate"));
					if(postDate != null)
						postDate.Text = post.PostDate.ToString(ThemeConfig.DateFormat);

					IText postText = TextManager.Create(e.Item.FindControl("PostText"));
					if(postText != null)
						postText.Text = post.RenderedBody(PostTarget.WebPage);
						
					IButton EditLink = ButtonManager.Create(e.Item.FindControl("EditLink"));
					if (EditLink != null)
					{
                        // The button deletes rather than edits: it is shown with a confirmation
                        // prompt only to users with Post permission and carries the PostID as its
                        // command argument for Comments_ItemCommand.
                        if(Permissions.ValidatePermissions(CurrentWeblog, Permission.Post, CurrentUser))
						{
						    EditLink.Text = ResourceManager.GetString("CommentListing_Delete", "FileGallery.xml");
							EditLink.CommandName = post.PostID.ToString();
							EditLink.Attributes.Add("onclick", "return confirm(\"Are you sure you want to delete this comment?\");");
							EditLink.Visible = true;
							EditLink.CommandArgument = post.PostID.ToString();
						}
						else
						{
						    EditLink.Visible = false;
						}
					}
				
					CommunityServer.Controls.UserAvatar a = e.Item.FindControl("Avatar") as CommunityServer.Controls.UserAvatar;
					if (a != null)
					{
						// Anonymous avatars are hidden unless the avatar control allows them; the
						// early return skips nothing because the avatar is the row's last step.
						if(IsAnonymousUserID(post.AuthorID) && !a.ShowAnonymousAvatar)
						{
						    //Hide anyonymous avatars
						    a.Visible = false;
						    return;
						}
					
						a.DataSource = Users.GetUser(post.AuthorID, false);
					}
				}
			}
		}
		
		private void Comments_ItemCommand(object source, RepeaterCommandEventArgs e)
		{
		    // Deletes the comment in the store first, then removes the same PostID from the
		    // in-memory replies so the rebound repeater stops showing it without reloading the
		    // set.
		    int postID = int.Parse(e.CommandArgument as string);
		    
            CommunityServer.Blogs.Components.WeblogPosts.Delete(
		        CurrentWeblog.SectionID, 
		        postID, 
		        BlogPostType.Comment,
		        CSContext.Current.User.UserID
		        );
		    
		    if (DataSource != null)
		    {
		        var datasource = DataSource.Replies;
		        
		        for(int x = 0; x < datasource.Count; x++)
		        {
		            WeblogPost p = datasource[x] as WeblogPost;
		            if(p.PostID == postID)
		            {
		                datasource.RemoveAt(x);
		                break;
		            }
		        }
		        
		        Comments.DataSource = datasource;
		        Comments.DataBind();
		    }
		}
	}
}
