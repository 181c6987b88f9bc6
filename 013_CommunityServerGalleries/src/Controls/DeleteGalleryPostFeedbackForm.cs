/*
 * Renders a delete control for a comment or trackback post in a gallery. DataBind hides the form
 * when there is no post or the current user lacks CanOwn on the gallery; otherwise it attaches a
 * confirmation prompt to the button. Clicking the button re-checks validity and access, deletes
 * the post, then runs SuccessActions. AttachChildControls must run before DataBind or the click
 * handler, because both use the DeleteButton it resolves. The configuration strings are kept in
 * ViewState so they survive postbacks.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{
    public class DeleteGalleryPostFeedbackForm : WrappedFormBase
    {
        private Actions _successActions;

        [
        DefaultValue(null), Browsable(false),
        PersistenceMode(PersistenceMode.InnerProperty),
        Description("Defines the action to take after the form is processed successfully")
        ]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            // Removes the old Actions child before adding the new one, so reassigning
            // SuccessActions never leaves two instances in Controls.
            set
            {
                if (_successActions != null)
                    this.Controls.Remove(_successActions);

                _successActions = value;

                if (_successActions != null)
                    this.Controls.Add(_successActions);

            }
        }
        public IButton DeleteButton;
        public string DeleteButtonId
        {
            get
            {
                // A missing ViewState entry reads as an empty string, never null, so callers can
                // rely on IsNullOrEmpty checks.
                return (string)ViewState["DeleteButtonId"] ?? string.Empty;
            }
            set
            {
                ViewState["DeleteButtonId"] = value;
            }
        }
        public string ConfirmationResourceName
        {
            get
            {
                return (string)ViewState["ConfirmationResourceName"] ?? string.Empty;
            }
            set
            {
                ViewState["ConfirmationResourceName"] = value;
            }
        }
        public string ConfirmationResourceFile
        {
            get
            {
                return (string)ViewState["ConfirmationResourceFile"] ?? string.Empty;
            }
            set
            {
                ViewState["ConfirmationResourceFile"] = value;
            }
        }
        public string ConfirmationText
        {
            get
            {
                return (string)ViewState["ConfirmationText"] ?? string.Empty;
            }
            set
            {
                ViewState["ConfirmationText"] = value;
            }
        }

        private GalleryPost _galleryPost;
        /// <summary>
        /// Fetched lazily from the current context on first read and cached afterwards; a null
        /// lookup result is retried on every read.
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_galleryPost == null)
                {
                    _galleryPost = GalleryControlUtility.Instance().GetCurrentGalleryPostFeedback(this);
                }

                return _galleryPost;
            }
            set
            {
                // Only Comment or Trackback posts are accepted. Any other post type, or a value
                // that is not a GalleryPost (null included), throws InvalidCastException.
                if (value is GalleryPost)
                {
                    GalleryPost ccValue = value as GalleryPost;
                    if (ccValue.GalleryPostType != GalleryPostType.Comment && ccValue.GalleryPostType != GalleryPostType.Trackback)
                        throw new InvalidCastException("DataSource must be a valid GalleryPost of type Comment or Trackback");

                    _galleryPost = ccValue;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid GalleryPost object");
                }
            }
        }

        protected override void AttachChildControls()
        {
            // Fails hard when DeleteButtonId does not resolve, because DataBind and the click
            // handler use DeleteButton without a null check.
            DeleteButton = GalleryControlUtility.Instance().FindButtonControl(this, DeleteButtonId);
            if (DeleteButton == null)
                throw new InvalidOperationException("DeleteButtonId must be a valid IButton control to render a DeleteGalleryPostFeedbackForm");

            DeleteButton.Click += DeleteButton_Click;
        }

        protected override void AddPropertyControls()
        {
            if (SuccessActions != null)
                this.Controls.Add(SuccessActions);

            base.AddPropertyControls();
        }

        public override void DataBind()
        {
            base.DataBind();

            GalleryPost galleryPost = DataSource as GalleryPost;

            if (galleryPost == null)
            {
                AutomatedVisible = false;
                return;
            }

            // Falls back to loading the gallery by SectionID when the post does not carry its
            // gallery.
            Gallery gallery = galleryPost.Gallery ?? CommunityServer.Galleries.Galleries.GetGallery(galleryPost.SectionID);
            CSContext context = GalleryControlUtility.Instance().GetCurrentCSContext(this.Page);

            // Users without CanOwn get no form at all rather than a disabled one.
            if (!Permissions.ValidatePermissions(gallery, Permission.CanOwn, context.User))
            {
                AutomatedVisible = false;
                return;
            }

            // The resource-based prompt wins; ConfirmationText is used only when
            // ConfirmationResourceName is empty. If both are empty, no onclick is set and the post
            // is deleted without any prompt. The text is JavaScript-encoded before it is placed
            // inside the single-quoted literal.
            if (!string.IsNullOrEmpty(ConfirmationResourceName))
            {
                DeleteButton.Attributes["onclick"] = "return confirm('" + JavaScript.Encode(ResourceManager.GetString(ConfirmationResourceName, ConfirmationResourceFile)) + "');";
                return;
            }

            if (!string.IsNullOrEmpty(ConfirmationText))
            {
                DeleteButton.Attributes["onclick"] = "return confirm('" + JavaScript.Encode(ConfirmationText) + "');";
            }
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            // Page validation counts only when the button causes validation; the form's own
            // IsValid is always checked.
            if ((DeleteButton.CausesValidation && !this.Page.IsValid) || !IsValid())
                return;

            GalleryPost galleryPost = DataSource as GalleryPost;
            if (galleryPost == null)
                return;

            Gallery gallery = galleryPost.Gallery ?? CommunityServer.Galleries.Galleries.GetGallery(galleryPost.SectionID);
            CSContext context = GalleryControlUtility.Instance().GetCurrentCSContext(this.Page);

            // Repeats the CanOwn check at click time, since a postback reaches this handler
            // independently of the earlier DataBind.
            Permissions.AccessCheck(gallery, Permission.CanOwn, context.User);

            // Deletes by PostID; SuccessActions then receives the in-memory post object that was
            // just deleted.
            GalleryPosts.DeleteComment(galleryPost.PostID);

            if (SuccessActions != null)
            {
                SuccessActions.Execute(this, galleryPost);
            }
        }
    }
}
