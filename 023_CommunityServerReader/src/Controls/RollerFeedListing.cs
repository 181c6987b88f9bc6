/*
 * Binds the template's rFeeds repeater to the roller feed list, only on the first load of the
 * page. Postbacks skip rebinding.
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
  /// Lists all the feeds configured to be presented.
	/// </summary>
	public class RollerFeedListing : RollerTemplatedWebControl
	{
		private Repeater rFeeds;
		public RollerFeedListing() : base()
		{
		  
		}

	  protected override void AttachChildControls()
		{
      // A template without rFeeds leaves this field null, and DataBind then dereferences it.
      rFeeds = (Repeater)FindControl("rFeeds");  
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
      // Feeds are looked up under the anonymous user's ID, so every visitor gets the same list
      // whoever is signed in.
      int anonymousUserId = Users.GetAnonymousUser().UserID;
	    rFeeds.DataSource = FeedReaderDataProvider.Instance().GetRollerFeeds(anonymousUserId);
	    rFeeds.DataBind();
	  }
	}
}
