/*
 * Renders a delete action for a wiki page comment. AttachChildControls finds the delete button
 * named by DeleteButtonId and hooks its click. DataBind hides the form when there is no comment or
 * the user lacks delete permission, and adds an optional confirm prompt. The click handler deletes
 * the comment and runs SuccessActions. The comment comes from DataSource, either set explicitly or
 * resolved from the current request on first read.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.Glow;

namespace CommunityServer.Wikis.Controls
{
    /// <summary>
	/// Renders and verifies all input for a page comment to delete
	/// </summary>
	public class DeletePageCommentForm : WrappedFormBase
    {
        CommunityServer.Controls.IButton DeleteButton;
        PageComment _pageComment = null;
        Actions _successActions;

        #region Actions
        /// <summary>
        /// Gets or sets the SuccessActions for this Control. DO NOT USE THIS!!!! It is here to support Intellisense and the declarative coding requirements.  NOT intended for object model usage
        /// </summary>
        [Browsable(false),
        DefaultValue(null),
        PersistenceMode(PersistenceMode.InnerProperty),
        Description("Defines the action to take after the form is processed successfully")]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            // Replacing the actions removes the previous instance from Controls before adding the
            // new one.
            set
            {
                if (_successActions != null)
                    Controls.Remove(_successActions);

                _successActions = value;
                if (_successActions != null)
                    Controls.Add(_successActions);
            }
        }
        #endregion

        public string DeleteButtonId
        {
            get { return (string)ViewState["DeleteButtonId"] ?? String.Empty; }
            set { ViewState["DeleteButtonId"] = value; }
        }

        public string ConfirmationResourceName
        {
            get { return (string)ViewState["ConfirmationResourceName"] ?? String.Empty; }
            set { ViewState["ConfirmationResourceName"] = value; }
        }

        public string ConfirmationResourceFile
        {
            get { return (string)ViewState["ConfirmationResourceFile"] ?? String.Empty; }
            set { ViewState["ConfirmationResourceFile"] = value; }
        }

        public string ConfirmationText
        {
            get { return (string)ViewState["ConfirmationText"] ?? string.Empty; }
            set { ViewState["ConfirmationText"] = value; }
        }

        #region DataBound
        /// <summary>
        /// Gets or sets the data source to which to bind.
        /// </summary>
        /// <value>The data source.</value>
        public override object DataSource
        {
            get
            {
                // Resolved lazily from the current request and kept, so DataBind and the click
                // handler see the same comment.
                if (_pageComment == null)
                    _pageComment = CommunityServer.Wikis.Controls.WikiControlUtility.Instance().GetCurrentPageComment(this);
                return _pageComment;
            }
            set
            {
                // Only a PageComment is accepted; anything else, null included, throws.
                if (value is PageComment)
                    _pageComment = value as PageComment;
                else
                    throw new System.InvalidCastException("DataSource must be a valid PageComment object");
            }
        }
        #endregion

        protected override void AttachChildControls()
        {
            // An unknown or missing DeleteButtonId fails here rather than at render or click time.
            DeleteButton = WikiControlUtility.Instance().FindButtonControl(this, DeleteButtonId);
            if (DeleteButton == null)
                throw new InvalidOperationException("DeleteButtonId must be a valid IButton control to render a DeletePageCommentForm");

            DeleteButton.Click += new EventHandler(DeleteButton_Click);
        }

        protected override void AddPropertyControls()
        {
            if (SuccessActions != null)
                Controls.Add(SuccessActions);

            base.AddPropertyControls();
        }

        public override void DataBind()
        {
            base.DataBind();

            PageComment comment = DataSource as PageComment;
            if (comment == null)
            {
                this.AutomatedVisible = false;
                return;
            }

            CSContext context = WikiControlUtility.Instance().GetCurrentCSContext(Page);
            if (!WikiPermissions.Validate(comment.Page.Wiki, Permission.DeletePageComment, context.User))
            {
                this.AutomatedVisible = false;
                return;
            }

            // Relies on AttachChildControls having found DeleteButton. A resource name takes
            // precedence over ConfirmationText, and the message is JavaScript-encoded because it
            // sits inside a single-quoted string in the confirm call.
            if (!string.IsNullOrEmpty(ConfirmationResourceName))
                DeleteButton.Attributes["onclick"] = "return confirm('" + JavaScript.Encode(ResourceManager.GetString(ConfirmationResourceName, ConfirmationResourceFile)) + "');";
            else if (!string.IsNullOrEmpty(ConfirmationText))
                DeleteButton.Attributes["onclick"] = "return confirm('" + JavaScript.Encode(ConfirmationText) + "');";
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            // Page validation is checked only when the button causes validation; the form's own
            // IsValid is always checked.
            if ((DeleteButton.CausesValidation && !Page.IsValid) || !IsValid()) return;
            PageComment comment = DataSource as PageComment;

            if (comment == null)
            {
                this.AutomatedVisible = false;
                return;
            }

            CSContext context = WikiControlUtility.Instance().GetCurrentCSContext(Page);

            // Permission is checked again at click time, since DataBind's hiding only governs
            // rendering; the result isn't tested here, so any denial has to come from inside
            // AccessCheck.
            WikiPermissions.AccessCheck(comment.Page.Wiki, Permission.DeletePageComment, context.User);

            CommunityServer.Wikis.Components.Wikis.DeletePageComment(comment);

            // The actions receive the comment object that was just deleted.
            if (SuccessActions != null)
                SuccessActions.Execute(this, comment);
        }


    }
}
