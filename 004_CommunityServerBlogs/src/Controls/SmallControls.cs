using System;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>A pager a list drives (AggregateList's PostsPager): the page shown, its size and the total.</summary>
	public interface IPagedControl
	{
		int PageIndex { get; set; }
		int PageSize { get; set; }
		int TotalRecords { get; set; }
		bool Visible { get; set; }
	}

	/// <summary>A link that downloads a post's attachment (its url; the file name as text when none is set).</summary>
	public class DownloadAttachmentLink : HyperLink
	{
		public PostAttachment DataSource { get; set; }

		public override void DataBind()
		{
			base.DataBind();
			if (DataSource == null)
			{
				Visible = false;
				return;
			}
			NavigateUrl = DataSource.Url;
			if (string.IsNullOrEmpty(Text))
				Text = DataSource.FriendlyFileName;
		}
	}

	/// <summary>A link to the comment form of a blog post (the post's comments page).</summary>
	public class PostReplyButton : HyperLink
	{
		public WeblogPost Post { get; set; }

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (Post != null)
				NavigateUrl = BlogUrls.Instance().PostComments(Post, Post.Weblog);
		}
	}

	/// <summary>
	/// A text box whose Enter key clicks the button ButtonId (a control of the same naming
	/// container), so each small form on a page submits with its own button.
	/// </summary>
	public class DefaultButtonTextBox : TextBox
	{
		public string ButtonId
		{
			get { return ViewState["ButtonId"] as string; }
			set { ViewState["ButtonId"] = value; }
		}

		protected override void AddAttributesToRender(System.Web.UI.HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);
			if (string.IsNullOrEmpty(ButtonId) || NamingContainer == null)
				return;
			System.Web.UI.Control button = NamingContainer.FindControl(ButtonId);
			if (button == null)
				return;
			writer.AddAttribute("onkeypress", string.Format(
				"if ((event.which || event.keyCode) == 13) {{ var b = document.getElementById('{0}'); if (b) b.click(); return false; }}",
				button.ClientID));
		}
	}
}
