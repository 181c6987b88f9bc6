/*
 * Shows the newest aggregated blog posts in three tiers: the first PostsToDisplayFull posts with a
 * long plain-text excerpt, the next PostsToTruncate with a shorter one, and the rest as title,
 * author and age only. AttachChildControls builds and runs a first-page-only query sized by
 * PostsToDisplay and binds the "posts" repeater at once. The ItemDataBound handler then fills each
 * row, using the running postCount to pick the tier and to put each tier's section heading on its
 * first row.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Blogs.Components;


namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// A weblog aggregate view control
	/// </summary>
	public class AgedPosts : WeblogBaseTemplatedWebControl
	{
		int _postsToDisplay = 6;
		int _postsToDisplayFull = 1;
		int _fullLength = 1500;
		int _postsToTruncate = 2;
		int _truncateLength = 500;
		/// <summary>
		/// Zero-based index of the row being bound; it only grows, and the repeater is bound once
		/// per instance, in AttachChildControls.
		/// </summary>
		private int postCount;

		public AgedPosts()
		{
		}
		
		public int PostsToDisplay
		{
			get { return _postsToDisplay; }
			set { _postsToDisplay = value; }
		}
		public int PostsToDisplayFull
		{
			get { return _postsToDisplayFull; }
			set { _postsToDisplayFull = value; }
		}
		public int FullLength
		{
			get { return _fullLength; }
			set { _fullLength = value; }
		}
		public int PostsToTruncate
		{
			get { return _postsToTruncate; }
			set { _postsToTruncate = value; }
		}
		public int TruncateLength
		{
			get { return _truncateLength; }
			set { _truncateLength = value; }
		}


        string _applicationKey;

		Repeater posts;
		public string ApplicationKey
		{
			get { return _applicationKey; }
			set { _applicationKey = value; }
		}
        
		private string _fullSectionHeader;
		public string FullSectionHeader
		{
			get { return _fullSectionHeader; }
			set { _fullSectionHeader = value; }
		}
		private string _truncatedSectionHeader;
		public string TruncatedSectionHeader
		{
			get { return _truncatedSectionHeader; }
			set { _truncatedSectionHeader = value; }
		}
		private string _linkSectionHeader;
		public string LinkSectionHeader
		{
			get { return _linkSectionHeader; }
			set { _linkSectionHeader = value; }
		}
		protected override void AttachChildControls()
		{
			posts = this.FindControl("posts") as Repeater;
			if (posts != null)
				posts.ItemDataBound += new RepeaterItemEventHandler(posts_ItemDataBound);
            
			// The query is built and run before the repeater is checked, and when ApplicationKey
			// is set it narrows the posts to that weblog's section.
			BlogThreadQuery query = BlogThreadQuery.CreateNewAggregateQuery();
            
			query.BlogPostType = BlogPostType.Post;
            
			if(!Globals.IsNullorEmpty(ApplicationKey))
			{
				Weblog weblog = Weblogs.GetWeblog(ApplicationKey);
				query.SectionID = weblog.SectionID;
			}
			
			query.IncludeCategories = false;
			
			query.PageIndex = 0;
			query.PageSize = _postsToDisplay;
			query.FirstPageOnly = true;
			query.PostConfig = BlogPostConfig.IsAggregated | BlogPostConfig.IsCommunityAggregated;
			
			ThreadSet threads = WeblogPosts.GetBlogThreads(query, true, true);

	       	if (posts == null)
			{
				return;
			}	
			posts.DataSource = threads.Threads;
			posts.DataBind();			
		}

		private void posts_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			if(e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				WeblogPost post = e.Item.DataItem as WeblogPost;
				HyperLink titleLink = e.Item.FindControl("TitleLink") as HyperLink;
				if (titleLink != null)
				{
					titleLink.Text = post.Subject;
					titleLink.NavigateUrl = BlogUrls.Instance().Post(post);
					titleLink.ToolTip = post.Subject;
				}
                
				HyperLink user = e.Item.FindControl("User") as HyperLink;
				if (user != null)
				{
					user.Text = Users.GetUser(post.AuthorID, false).DisplayName;
					user.NavigateUrl = CommunityServer.Components.SiteUrls.Instance().UserProfile(post.AuthorID);
				}

				Literal posted = e.Item.FindControl("Posted") as Literal;
				if (posted != null)
				{
					posted.Text = Formatter.FormatAgoDate(post.PostDate);
				}
                
				e.Item.FindControl("SectionHeader");
				// Headings go on the first row of each tier. With the defaults (1 full, 2
				// truncated), row 0 gets FullSectionHeader, row 1 TruncatedSectionHeader and row 3
				// LinkSectionHeader; when both counts are zero the first two tests are skipped and
				// row 0 gets the link heading.
				if (this.postCount == 0 && this.PostsToDisplayFull > 0)
				{
					Literal title = e.Item.FindControl("SectionTitle") as Literal;
					if (title != null)
					{
						title.Text = this.FullSectionHeader;
					}
				}
		
				if (this.postCount == this.PostsToDisplayFull && this.PostsToTruncate > 0)
				{
					Literal title = e.Item.FindControl("SectionTitle") as Literal;
                    if (title != null)
					{
						title.Text = this.TruncatedSectionHeader;
					}
				}
		
				if (this.postCount == this.PostsToDisplayFull + this.PostsToTruncate)
				{
					Literal title = e.Item.FindControl("SectionTitle") as Literal;
                    if (title != null)
					{
						title.Text = this.LinkSectionHeader;
					}
				}

				Literal body = e.Item.FindControl("body") as Literal;
				HyperLink readmore =  e.Item.FindControl("ReadMore") as HyperLink;

				if (body != null)
				{
					// Rows at or past PostsToDisplayFull + PostsToTruncate get no body text, only
					// a hidden read-more link.
					if (this.postCount < this._postsToDisplayFull + this._postsToTruncate)
					{
						string bodyText = string.Empty;
						if (this.postCount < this._postsToDisplayFull)
						{
							bodyText = Formatter.RemoveHtml(post.FormattedBody, this._fullLength);
						}
						else
						{
							bodyText = Formatter.RemoveHtml(post.FormattedBody, this._truncateLength);
						}

						// A returned text shorter than the formatted body counts as cut: it gets
						// "..." and a visible read-more link to the post. For example, a
						// 2000-character body limited to 500 ends in the ellipsis, while a body
						// whose returned text is just as long shows no link.
						if (bodyText.Length < post.FormattedBody.Length)
						{
							bodyText += "...";
							readmore.Visible = true;
							readmore.NavigateUrl = BlogUrls.Instance().Post(post);
						}
						else
						{
							readmore.Visible = false;
						}

						body.Text = bodyText;
					}
					else
					{
						readmore.Visible = false;
					}
				}
				// Counted only for data rows, so header and separator items never shift the tiers.
				this.postCount++;
			}
		}
    }
}
