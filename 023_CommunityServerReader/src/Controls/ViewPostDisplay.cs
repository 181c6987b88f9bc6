/*
 * Renders one feed post, chosen by the FeedPostId query value, into six template literals, only on
 * first load and with no authorization check. Title, author and link are HTML-encoded, and the
 * description is the post's rendered body. The date, creator link and comments link are built as
 * HTML strings.
 */
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Reader.Components;
using CommunityServer.Components;
using System;
using System.Web;
using System.Web.UI;

namespace CommunityServer.Reader.Controls
{
	/// <summary>
  /// Displays the details of a single feed post.
	/// </summary>
	public class ViewPostDisplay : FeedReaderTemplatedWebControl
	{
		private Literal lTitle;
    private Literal lAuthor;
    private Literal lDescription;
    private Literal lPubDate;
    private Literal lCommentsUrl;
    private Literal lLink;

		public ViewPostDisplay() : base()
		{
		  
		}

		protected override void Authorize()
		{
      //do nothing, because we want to allow anonymous access
		}

	  protected override void AttachChildControls()
	  {
			lTitle =  (Literal)FindControl("lTitle");  
      lAuthor = (Literal)FindControl("lAuthor");
      lDescription = (Literal)FindControl("lDescription");
      lPubDate = (Literal)FindControl("lPubDate");
      lCommentsUrl = (Literal)FindControl("lCommentsUrl");
      lLink = (Literal)FindControl("lLink");
	  }



	  protected override void OnLoad(System.EventArgs e)
	  {
	    base.OnLoad (e);

	    if (!this.Page.IsPostBack)
	    {
	      DataBind();
	    }
	  }



	  public override void DataBind()
	  {
	    base.DataBind ();
      // Zero means "no post": a missing FeedPostId, or a value of 0, leaves every literal at its
      // template default.
      int postId = 0;
      if(this.Page.Request.QueryString["FeedPostId"] != null)
      {
        postId = Convert.ToInt32(this.Page.Request.QueryString["FeedPostId"]);
      }
	    if (postId != 0)
	    {
	      try
	      {
	        FeedPost post = FeedReaderDataProvider.Instance().GetPostFullDetails(postId);

          this.lTitle.Text = HttpUtility.HtmlEncode(post.Title);
          this.lAuthor.Text = HttpUtility.HtmlEncode(post.Author);
          this.lDescription.Text = ((IContent)post).RenderedBody(PostTarget.Default);
          this.lPubDate.Text = post.PubDate.ToString();
	        // The creator's name links to the feed's link, not the post's. A null or empty creator
	        // leaves just the date.
	        if ((post.Creator != null) && (post.Creator != "")) 
	        {
            lPubDate.Text += " by <a href=\"" + HttpUtility.HtmlAttributeEncode(post.FeedLink) + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(post.Creator) + "</a>";
	        }

	        // There are three cases. A blank or missing comments URL hides the literal. A known
	        // count gives text such as "3 comments". A count of int.MinValue is treated as no
	        // count and gives "View comments".
	        if ((post.CommentsUrl == null) || (post.CommentsUrl.Trim() == ""))
	          lCommentsUrl.Visible = false;
          else if (post.CommentCount != int.MinValue)
            lCommentsUrl.Text = "<a href=\"" + HttpUtility.HtmlAttributeEncode(post.CommentsUrl) + "\" target=\"_blank\">" + post.CommentCount + " comments</a>";
          else
          {
            lCommentsUrl.Text = "<a href=\"" + HttpUtility.HtmlAttributeEncode(post.CommentsUrl) + "\" target=\"_blank\">View comments</a>";
          }
	        
	        this.lLink.Text = HttpUtility.HtmlEncode(post.Link);
	      }
	      catch (Exception exc)
	      { 
	        // Any failure while loading or rendering is swallowed after its message is written to
	        // the console. Literals set before the failure keep their text.
	        System.Console.Write(exc.Message);
         }
	    }
	  }
	}
}
