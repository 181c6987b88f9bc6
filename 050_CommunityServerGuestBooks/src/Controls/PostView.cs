/*
 * Shows a paged list of a guestbook's posts, newest first. AttachChildControls finds the repeater
 * and pager, wires the row handlers, and records whether the user may remove posts, which requires
 * Post permission. DataBind fetches one page, sets the pager total and the starting number for
 * rows, and binds the repeater. The row handler fills in each row, and the command handler deletes
 * a post and then binds again.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.GuestBooks.Components;

namespace CommunityServer.GuestBooks.Controls 
{
	/// <summary>
	/// Paged list of the posts in a guestbook
	/// </summary>
	public class PostView : BaseGuestBookControl 
	{
		private Repeater PostList;
		private Pager PostPager;
		private bool IsAdmin = false;
		private int count = 0;

		public PostView() {}

		protected override void OnLoad(EventArgs e) 
		{
			base.OnLoad(e);

			// Binds only on the first request or when view state is off. On other postbacks, a
			// removal rebinds from the command handler.
			if (!Page.IsPostBack || !Page.EnableViewState)
				DataBind();
		}

		public override void DataBind() 
		{
			base.DataBind();

			int pageIndex = PostPager.PageIndex;
			// On the first request the "p" query value chooses the page, with the pager's own
			// index passed as the fallback.
			if (!Page.IsPostBack)
				pageIndex = Globals.SafeInt(Context.Request.QueryString["p"], pageIndex);

			PostSet posts = GBPosts.GetPosts(CurrentBook.SectionID, pageIndex, PostPager.PageSize, true);
			PostPager.TotalRecords = posts.TotalRecords;
			PostPager.PageSize = 20;
			// Row numbers continue across pages. For pager index 2, count starts at 40, so the
			// first row shows 41.
			count = PostPager.PageIndex * 20;

			PostList.DataSource = posts.Posts;
			PostList.DataBind();
		}

		protected override void AttachChildControls() 
		{
			PostList = FindControl("PostList") as Repeater;
			PostPager = FindControl("PostPager") as Pager;
			PostPager.CausesValidation = false;

			PostList.ItemDataBound += new RepeaterItemEventHandler(PostList_ItemDataBound);
			PostList.ItemCommand += new RepeaterCommandEventHandler(PostList_ItemCommand);

			IsAdmin = Permissions.ValidatePermissions(CurrentBook, Permission.Post, CurrentUser);
		}

		private void PostList_ItemDataBound(object sender, RepeaterItemEventArgs e) 
		{
			// Header, footer and separator rows have no post and are skipped.
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.SelectedItem) 
			{
				GBPost post = e.Item.DataItem as GBPost;
				if (post != null) 
				{
					count++;

					Literal subject = e.Item.FindControl("Subject") as Literal;
					Literal postBody = e.Item.FindControl("PostBody") as Literal;
					Literal postDate = e.Item.FindControl("PostDate") as Literal;
					HyperLink userLink = e.Item.FindControl("UserLink") as HyperLink;
					HyperLink permaLink = e.Item.FindControl("PermaLink") as HyperLink;
					LinkButton removeButton = e.Item.FindControl("removeButton") as LinkButton;

					// With count at 41 and subject "Hello", the text is "41. Hello".
					subject.Text = string.Format("{0}. {1}", count, post.Subject);
					postBody.Text = post.FormattedBody;
					postDate.Text = post.PostDate.ToString(CurrentUser.Profile.DateFormat);

					userLink.Text = post.Username;
					// The poster's name links to the poster's own guestbook, because Book converts
					// the username to an application key.
					userLink.NavigateUrl = GBUrls.Instance().Book(post.Username);
					userLink.ToolTip = ResourceManager.GetString("GuestBook_ViewMy");

					permaLink.Text = "#";
					// The permalink carries the pager's current page index, so it opens the page
					// the post is listed on.
					permaLink.NavigateUrl = GBUrls.Instance().PostList(CurrentBook.ApplicationKey, post.PostID, PostPager.PageIndex);

					// Only users with Post permission see the button. The delete is still checked
					// again in the command handler.
					removeButton.Visible = IsAdmin;
					removeButton.CommandName = post.PostID.ToString();
					// The browser asks for confirmation first, and returning false from the dialog
					// cancels the postback.
					removeButton.Attributes.Add("onclick", string.Format("return confirm(\"{0}\");", string.Format(ResourceManager.GetString("GuestBook_ConfirmDelete"), post.Subject)));
					removeButton.CommandArgument = post.PostID.ToString();
					removeButton.CausesValidation = false;
					removeButton.Text = ResourceManager.GetString("GuestBook_Remove");
				}
			}
		}

		private void PostList_ItemCommand(object source, RepeaterCommandEventArgs e) 
		{
			// Hiding the button does not stop a posted command, so permission is checked again
			// before any delete.
			if (!Permissions.ValidatePermissions(CurrentBook, Permission.Post, CurrentUser))
				return;

			// The argument is the post ID as text; int.Parse throws if it is not numeric.
			int postID = int.Parse(e.CommandArgument as string);
			GBPosts.DeletePost(CurrentBook.SectionID, postID);
			// Binds again so the list and the pager total reflect the removal.
			DataBind();
		}
	}
}
