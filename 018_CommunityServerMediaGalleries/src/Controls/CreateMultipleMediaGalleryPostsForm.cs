/*
 * Drives a form that turns each file in a multiple-file upload into its own media gallery post.
 * AttachChildControls must run before submit: it resolves the upload control, submit button and
 * error controls from their configured ids, wires the click handler, and for most non-IE browsers
 * adds the user's name token to the upload URL. DataBind checks create permission and turns the
 * gallery's extension list into the upload's file filter. On submit, each file becomes a populated
 * post, runs the sub-forms, passes a file-count quota check, is stored as a temporary attachment,
 * passes a storage quota check and is then created. The success actions that run afterwards depend
 * on moderation.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;
using Valbeto.Glow;

namespace CommunityServer.MediaGalleries.Controls
{

    /// <summary>
    /// Renders a form that creates one MediaGalleryPost for each file 
    /// uploaded to the current media gallery.
    /// </summary>
    public class CreateMultipleMediaGalleryPostsForm : WrappedFormBase
    {

        MultipleFileUpload MultipleFileUpload;
        IButton SubmitButton;
        Control FileStorageQuotaExceededErrorMessageControl;
        Control FileCountQuotaExceededErrorMessageControl;
        Control NoFileErrorMessageControl;
        Actions _unmoderatedSuccessActions = null;
        Actions _moderatedSuccessActions = null;

        private MediaGallery _mediaGallery;

		[DefaultValue(null), Browsable(false), PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Defines the action to take after the form is processed successfully")]
		public virtual Actions UnmoderatedSuccessActions
		{
			get
			{
				return _unmoderatedSuccessActions;
			}
			// Removes the previous Actions from Controls before storing and adding the new one, so
			// a replaced instance doesn't stay in the control tree. Assigning null only removes
			// the old one.
			set
			{
				if(_unmoderatedSuccessActions != null)
					Controls.Remove(_unmoderatedSuccessActions);
				_unmoderatedSuccessActions = value;
				if(_unmoderatedSuccessActions != null)
					Controls.Add(_unmoderatedSuccessActions);
			}
		}

        /// <summary>
        /// Gets/sets the actions to take when the form is submitted successfully
        /// </summary>
		[DefaultValue(null), Browsable(false), PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Defines the action to take after the form is processed successfully")]
		public virtual Actions ModeratedSuccessActions
		{
			get
			{
				return _moderatedSuccessActions;
			}
			// Keeps Controls in step with this property in the same way as
			// UnmoderatedSuccessActions.
			set
			{
				if(_moderatedSuccessActions != null)
					Controls.Remove(_moderatedSuccessActions);

				_moderatedSuccessActions = value;

				if(_moderatedSuccessActions != null)
					Controls.Add(_moderatedSuccessActions);
			}
		}


        /// <summary>
        /// Gets/sets the id of the control that is made visible when no file was uploaded
        /// </summary>
        public string NoFileErrorMessageControlId
        {
            // An id that was never set reads as an empty string rather than null.
            get
            {
                return (string)(ViewState["NoFileErrorMessageControlId"] ?? string.Empty);
            }
            set
            {
                ViewState["NoFileErrorMessageControlId"] = value;
            }
        }

        public string FileStorageQuotaExceededErrorMessageControlId
        {
            get
            {
                return (string)(ViewState["FileStorageQuotaExceededErrorMessageControlId"] ?? string.Empty);
            }
            set
            {
                ViewState["FileStorageQuotaExceededErrorMessageControlId"] = value;
            }
        }

        public string FileCountQuotaExceededErrorMessageControlId
        {
            get
            {
                return (string)(ViewState["FileCountQuotaExceededErrorMessageControlId"] ?? string.Empty);
            }
            set
            {
                ViewState["FileCountQuotaExceededErrorMessageControlId"] = value;
            }
        }
        /// <summary>
        /// Gets/sets the sub-form/wrapper-form ids of forms that should be inside of the created form
        /// </summary>
        public string SubFormIds
        {
            get
            {
                return InternalSubFormIds;
            }
            set
            {
                InternalSubFormIds = value;
            }
        }

        /// <summary>
        /// Gets/sets the id of the control that submits the form
        /// </summary>
        public string SubmitButtonId
        {
            get
            {
                return (string)(ViewState["SubmitButtonId"] ?? string.Empty);
            }
            set
            {
                ViewState["SubmitButtonId"] = value;
            }
        }

        public string MultipleFileUploadId
        {
            get
            {
                return (string)(ViewState["MultipleFileUploadId"] ?? String.Empty);
            }
            set
            {
                ViewState["MultipleFileUploadId"] = value;
            }
        }

        public override object DataSource
        {
            // Resolves the current gallery on first read and caches it for later reads. Setting
            // null clears the cache so the next read looks the gallery up again. Setting any other
            // non-gallery type throws.
            get
            {

                if (this._mediaGallery == null)
                {
                    this._mediaGallery = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);
                }

                return this._mediaGallery;
            }
            set
            {
                if (value is MediaGallery)
                {
                    this._mediaGallery = value as MediaGallery;
                }
                else if (value == null)
                {
                    this._mediaGallery = null;
                }
                else
                    throw new InvalidCastException("DataSource must be a valid MediaGallery object");
            }
        }

        

        /// <summary>
        /// Puts both success action sets into Controls ahead of the property controls that the base
        /// class adds.
        /// </summary>
        protected override void AddPropertyControls()
        {
            if(this.UnmoderatedSuccessActions != null)
                Controls.Add(this.UnmoderatedSuccessActions);
            if(this.ModeratedSuccessActions != null)
                Controls.Add(this.ModeratedSuccessActions);

            base.AddPropertyControls();
        }

        #region Control Members

        protected override void AttachChildControls()
        {

            // All five controls are looked up by the ids held in ViewState.
            SubmitButton = MediaGalleryControlUtility.Instance().FindButtonControl(this, this.SubmitButtonId);
            NoFileErrorMessageControl = MediaGalleryControlUtility.Instance().FindControl(this, NoFileErrorMessageControlId);
            FileStorageQuotaExceededErrorMessageControl = MediaGalleryControlUtility.Instance().FindControl(this, FileStorageQuotaExceededErrorMessageControlId);
            FileCountQuotaExceededErrorMessageControl = MediaGalleryControlUtility.Instance().FindControl(this, FileCountQuotaExceededErrorMessageControlId);
            MultipleFileUpload = MediaGalleryControlUtility.Instance().FindControl(this, MultipleFileUploadId) as MultipleFileUpload;

            // Only the upload control and the submit button are required. The three error controls
            // may be missing, and every use of them checks for null.
            if (MultipleFileUpload == null || SubmitButton == null)
                throw new InvalidOperationException("MultipleFileUploadId and SubmitButtonId must be valid controls to render a CreateEditMediaGalleryPostForm");

            SubmitButton.Click += new EventHandler(SubmitButton_Click);
            
            // The condition is true for any browser not identified as IE, and also for Safari,
            // Opera or Gecko even when IE also matches.
            if(!Page.Request.Browser.IsBrowser("IE") || Page.Request.Browser.IsBrowser("Safari")
                || Page.Request.Browser.IsBrowser("Opera") || Page.Request.Browser.IsBrowser("Gecko"))
            {
                // Flash player fails to send cookies along with multipart/form-posts.
                CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);
                // Anonymous users get no token, so their upload URL is left unchanged. For
                // signed-in users the formatted result begins with "?", and Substring(1) drops it
                // so that only the query string is assigned.
                if(!context.User.IsAnonymous)
                {
                    MultipleFileUpload.UploadUrlQueryString =
                        SiteUrls.FormatUrlWithUserNameToken("?", context.User).Substring(1);
                }


            }
            // The no-file message is hidden on every attach, so it shows only after a submit with
            // no files makes it visible.
            if (NoFileErrorMessageControl != null)
                NoFileErrorMessageControl.Visible = false;
        }

        public override void DataBind()
        {
            base.DataBind();

            MediaGallery gallery = DataSource as MediaGallery;

            // Without a gallery, the whole form is hidden and no setup is done.
            if (gallery == null)
            {
                this.AutomatedVisible = false;
                return;
            }

            // Create permission is checked for the current user here and again on submit.
            Permissions.AccessCheck(gallery, Permission.Create, MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page).User);

            // For example, "jpg; png,,gif" splits into "jpg", " png", "" and "gif". The blank
            // piece is skipped, the others are trimmed, and the filter becomes
            // "*.jpg;*.png;*.gif". If every piece is blank, the existing filter is left unchanged.
            if (!string.IsNullOrEmpty(gallery.AllowedFileExtensions))
            {
                StringBuilder builder = new StringBuilder();
                foreach (string extension in gallery.AllowedFileExtensions.Split(';', ','))
                {
                    if (string.IsNullOrEmpty(extension.Trim()))
                        continue;

                    // A separator goes before every entry except the first.
                    if (builder.Length > 0)
                        builder.Append(";");

                    builder.Append("*.");
                    builder.Append(extension.Trim());
                }
                if (builder.Length > 0)
                    this.MultipleFileUpload.AllowedFileTypes = builder.ToString();
            }
        }

        #endregion

        #region Event Handlers

        void SubmitButton_Click(object sender, EventArgs e)
        {

            MediaGallery gallery = DataSource as MediaGallery;

            if (gallery == null)
            {
                this.AutomatedVisible = false;
                return;
            }

            CSContext csContext = MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);

            Permissions.AccessCheck(gallery, Permission.Create, csContext.User);

            // Stops when the page validators fail (checked only if the button causes validation)
            // or when this form's own IsValid check fails.
            if ((SubmitButton.CausesValidation && !Page.IsValid) || !IsValid())
            {
                return;
            }

            UploadedFile[] files = MultipleFileUpload.UploadedFiles;

            // With no files, the no-file message is shown and nothing is created.
            if (files.Length == 0)
            {
                if (NoFileErrorMessageControl != null)
                    NoFileErrorMessageControl.Visible = true;
                return;

            }

            // Files are handled in order, and each is committed before the next one starts. If a
            // quota check fails partway, the method returns at once: files already created stay
            // created, and ClearUploadedFiles and the success actions are skipped.
            foreach (UploadedFile file in files)
            {

                MediaGalleryPost post = PopulateMediaGalleryPost(file);

                // Sub-forms can change the post before the quota checks and the commit.
                ExecuteSubFormsBeforeCommit(post);

                // The file-count quota is checked per file, before anything is stored for that
                // file.
                if (!CommunityServer.MediaGalleries.Components.MediaGalleryPosts.ValidateFileCountQuota(gallery))
                {
                    if (FileCountQuotaExceededErrorMessageControl != null)
                        FileCountQuotaExceededErrorMessageControl.Visible = true;
                    return;
                }
                // A new guid keys the temporary attachment; CreateFile later uses the same guid to
                // attach the file to the post.
                Guid guid = System.Guid.NewGuid();

                PostAttachment attachment = new PostAttachment(file.FileName, file.ContentType, file.ContentLength);
                attachment.IsRemote = false;

                // The upload's input stream is disposed once it has been copied into temporary
                // storage.
                using (System.IO.Stream stream = file.InputStream)
                {
                    PostAttachments.AddTemporary(guid, attachment, stream);
                }

                // Re-reads the stored temporary attachment for this section and user; the storage
                // quota is checked against that record.
                attachment = PostAttachments.GetTemporaryPostAttachment(guid, gallery.SectionID, csContext.User.UserID);

                if (!CommunityServer.MediaGalleries.Components.MediaGalleryPosts.ValidateFileStorageQuota(gallery, attachment))   
                {
                    if (FileStorageQuotaExceededErrorMessageControl != null)
                        FileStorageQuotaExceededErrorMessageControl.Visible = true;
                    return;
                }

                MediaGalleryPosts.CreateFile(gallery.SectionID, post, guid);

                ExecuteSubFormsAfterCommit(post);
            }

            // The uploads are cleared only after every file has been created.
            MultipleFileUpload.ClearUploadedFiles();
            // Unmoderated actions run when the gallery isn't moderated and the user is
            // unmoderated, or when the user may approve posts. In every other case the moderated
            // actions run.
            if (!gallery.IsModerated && csContext.User.ModerationLevel == ModerationLevel.Unmoderated)
            {
                if ((UnmoderatedSuccessActions != null))
                    UnmoderatedSuccessActions.Execute(this, gallery);
            }
            else
            {
                if (!Permissions.ValidatePermissions(gallery, CommunityServer.Components.Permission.MediaGallery_ApprovePost, csContext.User))
                {
                    if (ModeratedSuccessActions != null)
                        ModeratedSuccessActions.Execute(this, gallery);
                }
                else
                {
                    if ((UnmoderatedSuccessActions != null))
                        UnmoderatedSuccessActions.Execute(this, gallery);
                }
            }
        }

        /// <summary>
        /// Populates the MediaGalleryPost (according to our fields and business rules).  
        /// Note that this method will not override values of any child controls
        /// </summary>
        /// <returns>MediaGalleryPost that resulted</returns>
        protected virtual MediaGalleryPost PopulateMediaGalleryPost(UploadedFile file)
        {

            // Assumes DataSource is a gallery, which SubmitButton_Click has already checked.
            MediaGallery gallery = DataSource as MediaGallery;

            MediaGalleryPost post = new MediaGalleryPost();
            
            CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);

            post.UserID = context.User.UserID;
            post.SectionID = gallery.SectionID;
            // DateTime.Now gives the server's local time.
            post.PostDate = DateTime.Now;
            post.PostMedia = PostMediaType.File;

            // The post is approved at once if the gallery isn't moderated, the user is
            // unmoderated, or the user may approve posts.
            post.IsApproved = !gallery.IsModerated || context.User.ModerationLevel == ModerationLevel.Unmoderated || Permissions.ValidatePermissions(gallery, CommunityServer.Components.Permission.MediaGallery_ApprovePost, context.User);

            // The subject is the file name and the body is empty; sub-forms run afterwards and can
            // change both.
            post.Subject = file.FileName;
            post.Body = string.Empty;
            post.PostType = PostContentType.HTML;

            return post;
        }

        #endregion

    }
}
