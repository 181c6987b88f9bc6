/*
 * Extends the aggregate blog list so each weblog row also shows the enabled roller feeds for that
 * weblog's section and one profile link per owner. A separator between the two lists appears only
 * when both have entries.
 */
namespace CommunityServer.RollerBlogs.Controls
{
	using System;
	using System.Data.SqlClient;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
    using CommunityServer.Blogs.Components;
	using CommunityServer.Controls;
	using CommunityServer.Components;
	using CommunityServer.Configuration;
	using CommunityServer.RollerBlogs.Components;

	public class AggregateRollerBlogList : CommunityServer.Blogs.Controls.AggregateBlogList
	{
        /// <summary>
        /// Binds up the inner weblog list with the data and displays the FeedLinkLists
        /// </summary>
		protected override void BlogList_ItemCreated(Object sender, RepeaterItemEventArgs e)
		{
            // The base handler runs first, so its own row setup is done before the extra lists are
            // bound.
            base.BlogList_ItemCreated(sender, e);

            switch (e.Item.ItemType)
            {
                case ListItemType.Item        :
                case ListItemType.AlternatingItem   :
                case ListItemType.SelectedItem:
                {
					Weblog weblog = (e.Item.DataItem as Weblog);

					FeedLinkList rollers = e.Item.FindControl("RollerList") as FeedLinkList;
					if(rollers != null)
					{
						rollers.DataSource = RollerBlogFeeds.GetEnabledFeedLinkSet(weblog.SectionID);
						rollers.DataBind();
						// Visibility is set from the bound list's count, so a section with no
						// enabled feeds hides the control.
						rollers.Visible = (rollers.DataSource.List.Count > 0);
					}

					FeedLinkList authors = e.Item.FindControl("AuthorList") as FeedLinkList;
					if(authors != null)
					{
						string[] arr = weblog.OwnerArray;
						FeedLinkSet fls = new FeedLinkSet();
						for (int i = 0; (i < arr.Length); ++i)
						{
							// Blank owner entries are skipped; an entry like " ann " is trimmed to
							// "ann", which is used for both the link text and the profile URL.
							if(arr[i].Trim() != string.Empty)
							fls.Add(new FeedLinkItem(arr[i].Trim(),
								String.Empty,
								SiteUrls.Instance().UserProfile(arr[i].Trim())));
						}

						authors.DataSource = fls;
						authors.DataBind();
						authors.Visible = (authors.DataSource.List.Count > 0);
					}

					Literal sep = e.Item.FindControl("AuthorSeperator") as Literal;
					if(sep != null)
					{
						// The separator is shown only when both lists were found and each holds at
						// least one link.
						sep.Visible = ((authors != null) && (rollers != null) && (authors.DataSource.List.Count > 0) && (rollers.DataSource.List.Count > 0));
					}
                  break;
                }
            }
 		}
	}
}
