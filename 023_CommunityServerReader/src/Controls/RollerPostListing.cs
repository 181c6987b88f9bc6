/*
 * Shows one page of roller posts. On every load, postbacks included, DataBind reads the page size
 * from ReaderConfiguration and the page index from the request context. It fetches that page,
 * passes the total to an optional pager, binds the rPosts repeater, and then records the visitor's
 * location.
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
  /// Lists the posts of the feeds configured to be presented, page by page.
	/// </summary>
	public class RollerPostListing : RollerTemplatedWebControl
	{
		private Repeater rPosts;
		public RollerPostListing() : base()
		{
		  
		}

	  private IPager pager;
	  
	  protected override void AttachChildControls()
	{
      rPosts = (Repeater)FindControl("rPosts");  
      // The pager is optional: "as" yields null when the control is missing or is not an IPager,
      // and DataBind then skips it.
      pager = FindControl("Pager") as IPager;
	  }

	  private int PageSize;


	  protected override void OnLoad(System.EventArgs e)
	  {
	    base.OnLoad (e);

      DataBind();
			
	    UsersOnline.SetLocation("Syndicator");
	  }



	  public override void DataBind()
	  {
	    base.DataBind ();
      int anonymousUserId = Users.GetAnonymousUser().UserID;
      ReaderConfiguration config = ReaderConfiguration.Instance();

      PageSize = config.PageSize;

      int pageIndex = CSContext.Current.PageIndex;
      FeedPostSet posts;
      // For example, pageIndex 2 with PageSize 10 asks GetRollerPosts for that one slice.
      // TotalRecords still counts all posts.
      posts = FeedPosts.GetRollerPosts(pageIndex, PageSize);


	    if (pager != null)
	    {
	      pager.PageIndex = pageIndex;
	      pager.PageSize = PageSize;
	      pager.TotalRecords = posts.TotalRecords;
	    }
	    
	    rPosts.DataSource = posts;
	    rPosts.DataBind();
	  }
	}
}
