/*
 * Renders a delete form for one weblog post. The post comes from DataSource, which is either
 * assigned or looked up from the current request. DataBind hides the form from users who lack
 * Write permission on the post's weblog. The button named by DeleteButtonId deletes the post and
 * then runs SuccessActions with it.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Blogs.Components;
using CommunityServer.Controls;
using System.Web.UI;
using CommunityServer.Components;
using System.ComponentModel;

namespace CommunityServer.Blogs.Controls
{
	public class DeleteWeblogPostForm : WrappedFormBase
	{
		#region Private Properties
		/// <summary>
		/// Resolved in AttachChildControls; the click handler relies on it being set by then.
		/// </summary>
		private IButton DeleteButton = null;

		/// <summary>
		/// Success actions
		/// </summary>
		private Actions _successActions = null;

		private WeblogPost _weblogPost = null;

		#endregion

		[
		Browsable(false),
		DefaultValue(null),
		Description("Defines the actions to take when the weblog post is deleted successfully"),
		PersistenceMode(PersistenceMode.InnerProperty)
		]
		public virtual Actions SuccessActions
		{
			get
			{
				return _successActions;
			}
			// Replacing the Actions removes the old instance from Controls before adding the new
			// one, and assigning null only removes it.
			set
			{
				if (_successActions != null)
					Controls.Remove(_successActions);
				_successActions = value;

				if (_successActions != null)
					Controls.Add(_successActions);
			}
		}

		public string DeleteButtonId
		{
			get { return ViewState["DeleteButtonId"] as string ?? string.Empty; }
			set { ViewState["DeleteButtonId"] = value; }
		}

		public override object DataSource
		{
			get
			{
				// Looked up once from the current request and then cached; a post assigned through
				// the setter takes its place.
				if (_weblogPost == null)
					_weblogPost = WeblogControlUtility.Instance().GetCurrentWeblogPost(this);
				return _weblogPost;
			}
			set
			{
				// Null or any value that is not a WeblogPost throws, so the cached post can only
				// be replaced by a real post.
				if (value is WeblogPost)
					_weblogPost = (WeblogPost)value;
				else
					throw new InvalidCastException("DataSource must be a valid WeblogPost object");
			}
		}

		protected override void AddPropertyControls()
		{
			if (SuccessActions != null) Controls.Add(SuccessActions);
			base.AddPropertyControls();
		}

		protected override void AttachChildControls()
		{
			DeleteButton = WeblogControlUtility.Instance().FindButtonControl(this, DeleteButtonId);

			// The delete button is required, and without it the control cannot be used.
			if (DeleteButton == null)
				throw new InvalidOperationException("DeleteButtonId must be a valid IButton control to render a DeleteWeblogPostForm");

			DeleteButton.Click += new EventHandler(DeleteButton_Click);
		}

		public override void DataBind()
		{
			base.DataBind();

			WeblogPost post = DataSource as WeblogPost;

			if (post != null)
			{
				Weblog blog = post.Weblog;
				// Hidden when the post has no weblog or the current user lacks Write permission;
				// with no post at all, the visibility is left unchanged.
				if (blog == null || !Permissions.ValidatePermissions(blog, Permission.Write, WeblogControlUtility.Instance().GetCurrentCSContext(Page).User, post))
					AutomatedVisible = false;
			}
		}

		private void DeleteButton_Click(object sender, EventArgs e)
		{
			WeblogPost post = DataSource as WeblogPost;
			if (post == null)
				return;

			// The form's own validation must pass, and when the button causes validation, the page
			// validators must pass too.
			if (!IsValid() || (DeleteButton.CausesValidation && !Page.IsValid))
				return;

			CSContext context = WeblogControlUtility.Instance().GetCurrentCSContext(Page);

			// Permission is checked again here, against the post's section and before the delete,
			// because the click is handled apart from the visibility decided in DataBind.
			Permissions.AccessCheck(post.Section, Permission.Write, context.User, post);

			WeblogPosts.Delete(post, context.User.UserID);

			if (SuccessActions != null)
			{
				SuccessActions.Execute(this, post);
			}
		}
	}
}
