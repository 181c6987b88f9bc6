/*
 * Provides a form that deletes one feedback item on a weblog post (a comment, personal comment or
 * trackback) through a child button named by DeleteButtonId. The post comes from DataSource, or
 * lazily from the page context. DataBind hides the form when no post is found or the user lacks
 * edit-post permission on the post's weblog, and can add a client-side confirm prompt. The click
 * handler rechecks validation and permission, deletes the post and then runs any configured
 * SuccessActions.
 */
using System;
using System.ComponentModel;
using System.Web.UI;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;


namespace CommunityServer.Blogs.Controls
{

	/// <summary>
	/// Displays a single <see cref="IButton"/> that deletes the current Weblog Post Feedback Item when clicked.
	/// </summary>
    /// <example>
    /// <code>
    /// &lt;ww:DeleteWeblogPostFeedbackForm runat="server" DeleteButtonId="deleteButton" &gt;
    ///     &lt;ww:SubmitButton runat="server" ID="deleteButton" CausesValidation="False" /&gt;
    /// &lt;/ww:DeleteWeblogPostFeedbackForm &gt;
    /// </code>
    /// </example>
	public class DeleteWeblogPostFeedbackForm : WrappedFormBase
	{
		/// <summary>
		/// Makes public leverage of the internally defined Button in <see cref="WrappedFormBase"/>.
		/// </summary>
		/// <value>The delete button.</value>
		public IButton DeleteButton;
        private Actions _successActions;
		private WeblogPost _weblogPost;

        /// <summary>
        /// Actions to execute on success
        /// </summary>
        [DefaultValue(null), Browsable(false), PersistenceMode(PersistenceMode.InnerProperty)]
        [Description("Defines the action to take after the form is processed successfully")]
        public virtual Actions SuccessActions
        {
            get { return this._successActions; }
            set
            {
                // The previous actions control is removed before the new one is added, so this
                // setter leaves at most one of them among the children.
                if (null != this._successActions)
                {
                    this.Controls.Remove(this._successActions);
                }

                this._successActions = value;

                if (null != this._successActions)
                {
                    this.Controls.Add(this._successActions);
                }
            }
        }


        public string DeleteButtonId
		{
			get
			{
				// Stored in ViewState so the value survives postbacks; an unset value reads as an
				// empty string, as do the confirmation properties below.
				return (string)(this.ViewState["DeleteButtonId"] ?? string.Empty);
			}
			set
			{
				this.ViewState["DeleteButtonId"] = value;
			}
		}

		public string ConfirmationResourceName
		{
			get
			{
				return (string)(this.ViewState["ConfirmationResourceName"] ?? string.Empty);
			}
			set
			{
				this.ViewState["ConfirmationResourceName"] = value;
			}
		}

		public string ConfirmationResourceFile
		{
			get
			{
				return (string)(this.ViewState["ConfirmationResourceFile"] ?? string.Empty);
			}
			set
			{
				this.ViewState["ConfirmationResourceFile"] = value;
			}
		}

		public string ConfirmationText
		{
			get
			{
				return (string)(this.ViewState["ConfirmationText"] ?? string.Empty);
			}
			set
			{
				this.ViewState["ConfirmationText"] = value;
			}
		}

		///<summary>
		/// Gets or sets the DataSource for the form.
		///</summary>
		///<value>The DataSource.</value>
		public override object DataSource
		{
			get
			{
				// The post is looked up once from the page context and cached; a null result is
				// looked up again on each read.
				if (null == this._weblogPost)
				{
					this._weblogPost = WeblogControlUtility.Instance().GetCurrentWeblogPostFeedback(this);
				}
				return this._weblogPost;
			}
			set
			{
				if (value is WeblogPost)
				{
					WeblogPost post = value as WeblogPost;

					// Only feedback types are accepted; a Post, Article or any other type throws.
					if (post.BlogPostType != BlogPostType.Comment && post.BlogPostType != BlogPostType.PersonalComment && post.BlogPostType != BlogPostType.Trackback)
					{
                        throw new InvalidCastException("DataSource must be a valid WeblogPost of type Comment, PersonalComment, or Trackback");
					}

					this._weblogPost = post;
				}
				else
				{
					// Null also lands here, since null is not a WeblogPost.
					throw new InvalidCastException("DataSource must be a valid WeblogPost object");
				}
			}
		}

		protected override void AttachChildControls()
		{
			this.DeleteButton = WeblogControlUtility.Instance().FindButtonControl(this, this.DeleteButtonId);
			if (null == this.DeleteButton)
			{
				throw new InvalidOperationException("DeleteButtonId must be a valid IButton control to render a DeleteWeblogPostFeedbackForm");
			}

			// DataBind and the click handler both use DeleteButton, so this must have run before
			// either.
			this.DeleteButton.Click += new EventHandler(this.DeleteButton_Click);
		}

        protected override void AddPropertyControls()
        {
            if (this.SuccessActions != null)
            {
                this.Controls.Add(this.SuccessActions);
            }

            base.AddPropertyControls();
        }

		public override void DataBind()
		{
			base.DataBind();

			WeblogPost post = this.DataSource as WeblogPost;
			if (null == post)
			{
				AutomatedVisible = false;
				return;
			}

			// Uses the weblog already attached to the post if there is one, otherwise loads it by
			// section id.
			Weblog weblog = post.Weblog ?? Weblogs.GetWeblog(post.SectionID);
			CSContext csContext = WeblogControlUtility.Instance().GetCurrentCSContext(this.Page);
			if (!CommunityServer.Components.Permissions.ValidatePermissions(weblog, Permission.Forum_EditPosts, csContext.User))
			{
				AutomatedVisible = false;
				return;
			}

			// A resource-named confirmation takes precedence over the literal ConfirmationText,
			// and with neither set no prompt is added. The text is JavaScript-encoded because it
			// sits inside a single-quoted string in the onclick script.
			if (!string.IsNullOrEmpty(this.ConfirmationResourceName))
			{
				this.DeleteButton.Attributes["onclick"] = "return confirm('" + CommunityServer.Components.JavaScript.Encode(CommunityServer.Components.ResourceManager.GetString(this.ConfirmationResourceName, this.ConfirmationResourceFile)) + "');";
			}
			else if (!string.IsNullOrEmpty(this.ConfirmationText))
			{
				this.DeleteButton.Attributes["onclick"] = "return confirm('" + CommunityServer.Components.JavaScript.Encode(this.ConfirmationText) + "');";
			}
		}

		private void DeleteButton_Click(object sender, EventArgs e)
		{
			// && binds tighter than ||, so this returns when the button validates and the page is
			// invalid, or whenever the form's own IsValid fails.
			if (this.DeleteButton.CausesValidation && !Page.IsValid || !this.IsValid())
			{
				return;
			}

			WeblogPost post = this.DataSource as WeblogPost;
			if (null == post)
			{
				AutomatedVisible = false;
				return;
			}

			Weblog weblog = post.Weblog ?? Weblogs.GetWeblog(post.SectionID);
			CSContext csContext = WeblogControlUtility.Instance().GetCurrentCSContext(this.Page);
			// Permission is checked again at click time rather than relying on the form having
			// been shown by DataBind.
			Permissions.AccessCheck(weblog, Permission.Forum_EditPosts, csContext.User);

            WeblogPosts.Delete(post, csContext.User.UserID);

            if (SuccessActions != null)
            {
                // SuccessActions receive the deleted post after the delete call returns.
                SuccessActions.Execute(this, post);
            }
        }
	}
}
