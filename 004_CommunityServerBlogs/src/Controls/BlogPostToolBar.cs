/*
 * Shows the reply, subscribe, rate and edit actions under a blog post according to the current
 * user's permissions. AttachChildControls finds the buttons and wires the rating event that shows
 * the "Message" panel. DataBind, which needs CurrentPost set first, decides each button's
 * visibility and hands it the post. OnPreRender then hides the separator next to each hidden
 * button.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
	public class BlogPostToolBar : WeblogThemedControl
	{
		private PostReplyButton replyButton;

		private BlogRatePost rateButton;

		private ITrackedThread threadSubButton;

		private HyperLink EditLink;

		private bool _displayCommentLink = true;

		private WeblogPost _currentPost;

		public BlogPostToolBar()
		{
		}
		
		protected override void AttachChildControls()
		{
			// A CommentPosted query-string key with any value shows the confirmation message.
			SetVisibilityIfExists("Message", Context.Request.QueryString["CommentPosted"] != null);

			replyButton = FindControl("ReplyButton") as PostReplyButton;			
			
			rateButton = FindControl("RatePost") as BlogRatePost;
			
			threadSubButton = FindControl("BlogThreadButton") as ITrackedThread;
			
			EditLink = FindControl("EditLink") as HyperLink;

            if (rateButton != null)
            {
                rateButton.RatingsChanged += new EventHandler(rateButton_RatingsChanged);
            }
		}

		public override void DataBind()
		{
			base.DataBind ();

            if(CurrentPost != null)
            {										
                // One comment-permission check drives both the reply and the subscription buttons.
                bool hasPermission = CurrentWeblog.EnableNewComments(CurrentPost, CurrentUser);
                    
				if (replyButton != null)
				{
					replyButton.Visible = hasPermission && DisplayCommentLink;
				}               
                 
                if (threadSubButton != null)
				{
					// Anonymous users never see subscription or rating, even with comment
					// permission.
					threadSubButton.Visible = hasPermission && !CurrentUser.IsAnonymous;
				} 
				
				if (rateButton != null)
				{
					rateButton.Visible = !CurrentUser.IsAnonymous && CurrentWeblog.ValidateRatings(CurrentPost);
				}
				
				// The subscription and reply buttons receive the post only when comments are
				// allowed; otherwise they are already hidden above.
				if (hasPermission)
				{
					if (threadSubButton != null)
					{
						threadSubButton.IsTracked = CurrentPost.GetIsTracked(CurrentUser.UserID);
                		threadSubButton.ThreadID = CurrentPost.ThreadID;
					}

					if (replyButton != null)
					{
						replyButton.Post = CurrentPost;
					}
				}

				
				if (rateButton != null)
				{
					rateButton.Post = CurrentPost;
				}
											
				if (EditLink != null)
				{
					// Editing is tied to the Post permission on the weblog; without it both the
					// link and the Sep3 separator are hidden.
					if(Permissions.ValidatePermissions(CurrentWeblog, Permission.Post, CurrentUser))
					{
						EditLink.NavigateUrl = BlogUrls.Instance().PostEditor(CurrentWeblog.ApplicationKey, CurrentPost.PostID);
						EditLink.Text = ResourceManager.GetString("Edit");
						EditLink.ToolTip = ResourceManager.GetString("Weblog_EntryList_Edit");
						EditLink.Visible = true;
					}
					else
					{
						EditLink.Visible = false;
						this.SetVisibilityIfExists("Sep3", false);
					}	
				}													
			}
			else
			{
				// With no post there is nothing to act on, so the toolbar drops its children and
				// renders nothing.
				Controls.Clear();
				Visible = false;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
            // Runs before base.OnPreRender so the separator changes apply to this render; Sep3 can
            // also be hidden here because of the subscription button.
            if(replyButton != null)
            {
                if (!replyButton.Visible)
                    SetVisibilityIfExists("Sep1", false);
            }
            
            if(this.threadSubButton != null)
            {
                if (!this.threadSubButton.Visible)
                    this.SetVisibilityIfExists("Sep3", false);
            }           
            
            if(rateButton != null)
            {
                if (!rateButton.Visible)
                    this.SetVisibilityIfExists("Sep2", false);
            }
                
			base.OnPreRender (e);
		}

		public WeblogPost CurrentPost
		{
			get { return _currentPost; }
			set { _currentPost = value; }
		}

		public bool DisplayCommentLink
		{
			get { return _displayCommentLink; }
			set { _displayCommentLink = value; }
		}

		private void rateButton_RatingsChanged(object sender, EventArgs e)
		{
			SetVisibilityIfExists("Message", true);				
		}
	}
}
