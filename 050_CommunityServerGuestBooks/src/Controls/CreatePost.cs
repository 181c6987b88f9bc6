/*
 * Form control for adding a post to the current guestbook. AttachChildControls shows the form when
 * the user may reply and shows the message panel otherwise. When showing the form it sets
 * validator texts, turns off HTML mode in the editor, shows the redirect notice if the query asks
 * for it and wires the button. The click handler checks validity and permission again, builds a
 * GBPost for the current book and user, adds it, and redirects to the book.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.GuestBooks.Components;

namespace CommunityServer.GuestBooks.Controls 
{
	/// <summary>
	/// Form for adding a post to a guestbook
	/// </summary>
	public class CreatePost : BaseGuestBookControl 
	{
		private RequiredFieldValidator RequireTitle;
		private RequiredFieldValidator RequireMessage;
		private TextBox TitleBox = null;
		private Editor BodyBox = null;
		private Button PostButton = null;
		private Panel FormPanel = null;
		private Panel MessagePanel = null;
		private ResourceControl RedirectMessage = null;

		public CreatePost() {}

		protected bool AllowPost() 
		{
			// Posting in this form is gated by the Reply permission, not the Post permission.
			return Permissions.ValidatePermissions(CurrentBook, Permission.Reply, CurrentUser);
		}

		protected override void AttachChildControls() 
		{
			FormPanel = FindControl("FormPanel") as Panel;
			MessagePanel = FindControl("MessagePanel") as Panel;

			if (AllowPost()) 
			{
				FormPanel.Visible = true;
				MessagePanel.Controls.Clear();
				MessagePanel.Visible = false;

				RequireTitle = FindControl("RequireTitle") as RequiredFieldValidator;
				RequireTitle.ErrorMessage = ResourceManager.GetString("GuestBook_RequiredTitle");
				RequireMessage = FindControl("RequireMessage") as RequiredFieldValidator;
				RequireMessage.ErrorMessage = ResourceManager.GetString("GuestBook_RequiredMessage");

				TitleBox = FindControl("TitleBox") as TextBox;
				BodyBox = FindControl("BodyBox") as Editor;
				PostButton = FindControl("PostButton") as Button;
				RedirectMessage = FindControl("RedirectMessage") as ResourceControl;

				BodyBox.EnableHtmlModeEditing = false;

				// Any value of the "Redirect" query key, even an empty one, shows the notice.
				if (Context.Request.QueryString["Redirect"] != null)
					RedirectMessage.Visible = true;
				else
					RedirectMessage.Visible = false;

				PostButton.Text = ResourceManager.GetString("Post_Button");
				PostButton.Click += new EventHandler(PostButton_Click);
				return;
			}

			// When the user may not reply, the form's children are cleared, so the input controls
			// are not rendered.
			FormPanel.Visible = false;
			FormPanel.Controls.Clear();
			MessagePanel.Visible = true;
		}

		private void PostButton_Click(object sender, EventArgs e) 
		{
			// Permission is checked again at submit time instead of relying on the form that was
			// shown earlier.
			if (!Page.IsValid || !AllowPost())
				return;

			GBPost post = new GBPost();
			post.Subject = TitleBox.Text;
			post.Body = BodyBox.Text;
			post.Username = CurrentUser.Username;
			post.SectionID = CurrentBook.SectionID;

			GBPosts.AddPost(post, CurrentUser);

			// Redirecting after the add means a browser refresh reloads the book page instead of
			// submitting the form again.
			Context.Response.Redirect(GBUrls.Instance().Book(CurrentBook.ApplicationKey, true));
			Context.Response.End();
		}
	}
}
