/*
 * Shows the guestbook title, which links to the book, and its description, falling back to a
 * default text when the description is empty. It also sets the page title. Users with Post
 * permission on the book get an Edit link. Edit swaps in text boxes filled from the book, Update
 * saves through Books.UpdateBook and redirects to the book, and Cancel returns to the details
 * view. Each handler checks permission on its own.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.GuestBooks.Components;

namespace CommunityServer.GuestBooks.Controls 
{
	/// <summary>
	/// Shows the guestbook title and description and lets the owner edit them
	/// </summary>
	public class Header : BaseGuestBookControl 
	{
		private HyperLink Title;
		private Literal Description;
		private Panel DetailsPanel;
		private Panel EditPanel;
		private LinkButton EditDetails;
		private TextBox TitleBox;
		private TextBox DescBox;
		private Button UpdateButton;
		private Button CancelButton;

		public Header() {}

		protected override void AttachChildControls() 
		{
			DetailsPanel = FindControl("DetailsPanel") as Panel;
			EditPanel = FindControl("EditPanel") as Panel;

			Title = FindControl("Title") as HyperLink;
			Description = FindControl("Description") as Literal;

			EditDetails = FindControl("EditDetails") as LinkButton;
			// Post permission on the book is used as the right to edit it; the owner permission in
			// Book grants Post.
			EditDetails.Visible = Permissions.ValidatePermissions(CurrentBook, Permission.Post, CurrentUser);
			EditDetails.Text = ResourceManager.GetString("Edit");
			EditDetails.Click += new EventHandler(EditDetails_Click);

			TitleBox = FindControl("TitleBox") as TextBox;
			DescBox = FindControl("DescBox") as TextBox;
			UpdateButton = FindControl("UpdateButton") as Button;
			CancelButton = FindControl("CancelButton") as Button;

			UpdateButton.Click += new EventHandler(UpdateButton_Click);
			CancelButton.Click += new EventHandler(CancelButton_Click);
			UpdateButton.Text = ResourceManager.GetString("Update");
			CancelButton.Text = ResourceManager.GetString("Cancel");

			Title.Text = CurrentBook.Name;
			Title.NavigateUrl = GBUrls.Instance().Book(CurrentBook.ApplicationKey);
			// Only an exact empty string gets the default text. Any other value, null included, is
			// assigned as it is.
			Description.Text = CurrentBook.Description == string.Empty ? ResourceManager.GetString("GuestBook_DefaultDesc") : CurrentBook.Description;

			CommunityServer.Controls.Title.Set(CurrentBook.Name, Context);

			// The details view is the default state, and the Edit click handler switches panels
			// from here.
			DetailsPanel.Visible = true;
			EditPanel.Visible = false;
		}

		private void EditDetails_Click(object sender, EventArgs e) 
		{
			// Checked again here because hiding the link does not stop a posted click.
			if (Permissions.ValidatePermissions(CurrentBook, Permission.Post, CurrentUser)) 
			{
				DetailsPanel.Visible = false;
				EditPanel.Visible = true;
				TitleBox.Text = CurrentBook.Name;
				DescBox.Text = CurrentBook.Description;
			}
		}

		private void UpdateButton_Click(object sender, EventArgs e) 
		{
			if (Permissions.ValidatePermissions(CurrentBook, Permission.Post, CurrentUser)) 
			{
				// Raw box text is assigned here. UpdateBook then encodes the name, scrubs the
				// description and censors both if enabled before saving.
				CurrentBook.Name = TitleBox.Text;
				CurrentBook.Description = DescBox.Text;
				Books.UpdateBook(CurrentBook);
				// The redirect loads the page again, so the header shows the saved values.
				Context.Response.Redirect(GBUrls.Instance().Book(CurrentBook.ApplicationKey));
				Context.Response.End();
			}
		}

		private void CancelButton_Click(object sender, EventArgs e) 
		{
			DetailsPanel.Visible = true;
			EditPanel.Visible = false;
			// Rebinds after going back to the details view, without saving the box contents.
			DataBind();
		}
	}
}
