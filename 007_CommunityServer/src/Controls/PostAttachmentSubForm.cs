using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Sub form that is within a <see cref="CommunityServer.Controls.WrappedFormBase" />
    /// that encapsulates all the logic and controls necessary to display a Post form field
    /// for attaching a file.
    /// </summary>
    public abstract class PostAttachmentSubForm : WrappedSubFormBase
    {
        /// <summary>
        /// Hidden input field that gets populated by the results of the Upload file attachment form in a modal
        /// with the temporary file Id
        /// </summary>
        protected HtmlInputHidden ServerUploadTempInputHidden;

        /// <summary>
        /// Hidden input field that gets populated by the results of the Upload file attachment form in a modal
        /// with the original file name
        /// </summary>
        protected HtmlInputHidden ServerFilenameInputHidden;

        /// <summary>
        /// The modal that loads the Upload file attachment form
        /// </summary>
        protected Modal AddUpdateAttachmentModal;

        /// <summary>
        /// The button to remove an attached file
        /// </summary>
        protected IButton RemoveAttachmentButton;

        /// <summary>
        /// The label that shows the filename of a current attachment
        /// </summary>
        protected Label FilenameLabel;

        /// <summary>
        /// The Id of the modal that loads the Upload file attachment form
        /// </summary>
        public string AddUpdateAttachmentModalId
        {
            // The Id is looked up relative to this sub form in AttachChildControls; an empty value
            // makes that lookup fail and the form throw.
            get { return (string)ViewState["AddUpdateAttachmentModalId"] ?? string.Empty; }
            set { ViewState["AddUpdateAttachmentModalId"] = value; }
        }

        /// <summary>
        /// The Id of the label that shows the filename of a current attachment
        /// </summary>
        public string FilenameLabelId
        {
            get { return (string)ViewState["FilenameLabelId"] ?? string.Empty; }
            set { ViewState["FilenameLabelId"] = value; }
        }

        /// <summary>
        /// The Id of the button to remove an attached file
        /// </summary>
        public string RemoveAttachmentButtonId
        {
            get { return (string)ViewState["RemoveAttachmentButtonId"] ?? string.Empty; }
            set { ViewState["RemoveAttachmentButtonId"] = value; }
        }

        /// <summary>
        /// Must be a valid <see cref="CommunityServer.Components.Post" />
        /// </summary>        
        public override object DataSource
        {
            get
            {
                return base.DataSource;
            }
            set
            {
                // Null is accepted so the form can render for a new post that has no DataSource
                // yet; any other type is rejected here rather than failing later on a silent "as
                // Post" cast.
                if ((value is Post) || (value == null))
                {
                    base.DataSource = value;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid Post object");
                }
            }
        }

        /// <summary>
        /// Attaches and ensures the child common post controls
        /// </summary>
        protected override void AttachChildControls()
        {
            this.AddUpdateAttachmentModal = CSControlUtility.Instance().FindControl(this, this.AddUpdateAttachmentModalId) as Modal;
            this.FilenameLabel = CSControlUtility.Instance().FindControl(this, this.FilenameLabelId) as Label;
            this.RemoveAttachmentButton = CSControlUtility.Instance().FindButtonControl(this, this.RemoveAttachmentButtonId);

            // All three controls are required because DataBind writes to each of them without null
            // checks and the client script refers to their client IDs.
            if (this.AddUpdateAttachmentModal == null
                || this.FilenameLabel == null
                || this.RemoveAttachmentButton == null)
            {
                throw new InvalidOperationException("AddUpdateAttachmentModalId, FilenameLabelId, and RemoveAttachmentButtonId must be valid controls to render a PostAttachmentSubForm");
            }

            // The hidden fields are created in code so their names and IDs are fixed; the client
            // script and both ApplyChanges methods read them by these names.
            this.ServerUploadTempInputHidden = new HtmlInputHidden();
            this.ServerUploadTempInputHidden.Name = "ServerUploadTempId";
            this.ServerUploadTempInputHidden.ID = "ServerUploadTempId";
            this.Controls.Add(this.ServerUploadTempInputHidden);

            this.ServerFilenameInputHidden = new HtmlInputHidden();
            this.ServerFilenameInputHidden.Name = "ServerFilename";
            this.ServerFilenameInputHidden.ID = "ServerFilename";
            this.Controls.Add(this.ServerFilenameInputHidden);
        }

        /// <summary>
        /// Applies the changes to the DataSource before they are committed. This sets the ID and Filename of the
        /// temporary attachment to the post.
        /// </summary>
        /// <param name="activeObject">The passed in DataSource</param>
        public override void ApplyChangesBeforeCommit(object activeObject)
        {
            // Child controls must exist before the hidden field values are read; without this call
            // the fields would be null on a postback that skipped binding.
            this.EnsureChildControls();

            Section section = this.GetPropertyFromHostForm<Section>() ?? CSControlUtility.Instance().GetCurrentSection(this);
            CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
            Post post = activeObject as Post;

            // The same gate is used before and after commit, so a hidden or disabled sub form
            // never touches the post's attachment.
            if (this.Visible 
                && this.IsValid() 
                && section != null 
                && post != null
                && this.EnableSubForm(section, post))
            {
                // "Existing" marks an attachment already on the post at first load; any other
                // non-empty value is a temporary upload Guid, and new Guid throws if it is not in
                // Guid format.
                if (this.ServerUploadTempInputHidden.Value != "Existing" && !Globals.IsNullorEmpty(this.ServerUploadTempInputHidden.Value))
                {
                    // The temporary attachment is fetched by section and current user, so a Guid
                    // from another user's upload yields no attachment and the post is left
                    // unchanged.
                    PostAttachment attachment = PostAttachments.GetTemporaryPostAttachment(new Guid(this.ServerUploadTempInputHidden.Value), section.SectionID, context.User.UserID);
                    
                    if (attachment != null)
                    {
                        post.Attachment = attachment;
                        post.AttachmentFilename = attachment.FileName;
                        post.SetPostMedia(FileViewers.GetMediaType(attachment, FileViewType.PostAttachment), true);
                    }
                }
                else if (this.ServerUploadTempInputHidden.Value == "Existing" && post.HasAttachment)
                {
                    // The post's attachment object may not be loaded, so it is fetched by post ID
                    // to recompute the media type.
                    post.SetPostMedia(FileViewers.GetMediaType(post.Attachment ?? PostAttachments.GetPostAttachtment(post.PostID), FileViewType.PostAttachment), true);
                }
            }
        }

        /// <summary>
        /// Applies the changes to the DataSource after they are commited. This takes care of actually attaching
        /// the temporary file to the post.
        /// </summary>
        /// <param name="activeObject">The passed in DataSource</param>
        public override void ApplyChangesAfterCommit(object activeObject)
        {
            this.EnsureChildControls();

            Section section = this.GetPropertyFromHostForm<Section>() ?? CSControlUtility.Instance().GetCurrentSection(this);
            CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
            Post post = activeObject as Post;
            
            if (this.Visible 
                && this.IsValid() 
                && section != null 
                && post != null
                && this.EnableSubForm(section, post))
            {
                // Before commit only set the post fields; the actual attach happens here because
                // the post must have been saved first.
                if (this.ServerUploadTempInputHidden.Value != "Existing" && !Globals.IsNullorEmpty(this.ServerUploadTempInputHidden.Value))
                {
                    this.CommitAttachment(section, post, this.ServerFilenameInputHidden.Value, new Guid(this.ServerUploadTempInputHidden.Value));
                }
                else if (this.ServerUploadTempInputHidden.Value != "Existing")
                {
                    this.RemoveAttachment(section, post);
                }
            }
        }

        /// <summary>
        /// Binds the attachment data
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();

            Section section = this.GetPropertyFromHostForm<Section>() ?? CSControlUtility.Instance().GetCurrentSection(this);
            CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
            Post post = this.DataSource as Post;

            // The section or the subclass can disable the form, in which case it is hidden and no
            // script or modal URL is set up.
            if (section == null || !this.EnableSubForm(section, post))
            {
                this.AutomatedVisible = false;

                return;
            }

            // On first load the state comes from the post; on postback it comes from the hidden
            // fields so a pending upload or removal survives the round trip.
            if (!this.Page.IsPostBack)
            {
                if (post != null && post.HasAttachment)
                {
                    // The filename is encoded because it is written into the label as HTML.
                    this.FilenameLabel.Text = HttpUtility.HtmlEncode(post.AttachmentFilename);
                    this.ServerUploadTempInputHidden.Value = "Existing";
                    this.RemoveAttachmentButton.Attributes["style"] = "visiblity: visible;";
                }
                else
                {
                    this.RemoveAttachmentButton.Attributes["style"] = "visibility: hidden;";
                }
            }
            else
            {
                // A non-empty hidden value is either "Existing" or a pending upload Guid; both
                // show the remove button.
                if (!string.IsNullOrEmpty(this.ServerUploadTempInputHidden.Value))
                {
                    this.FilenameLabel.Text = HttpUtility.HtmlEncode(this.ServerFilenameInputHidden.Value);
                    this.RemoveAttachmentButton.Attributes["style"] = "visiblity: visible;";
                }
                else
                {
                    this.RemoveAttachmentButton.Attributes["style"] = "visibility: hidden;";
                }
            }

            this.AddUpdateAttachmentModal.Url = this.GetUploadAttachmentUrl(section, post);

            // Braces are doubled because the text passes through string.Format; placeholders 0 to
            // 3 are the two hidden fields, the label and the remove button.
            string script = "\r\n" +
                            "                <script type=\"text/javascript\">\r\n" +
                            "                // <![CDATA[\r\n" +
                            "                function getAttachmentData(result)\r\n" +
                            "\t            {{\r\n" +
                            "\t\t            if (result != null)\r\n" +
                            "\t\t            {{\r\n" +
                            "\t\t\t            document.getElementById('{0}').value = result[0];\r\n" +
                            "\t\t\t            document.getElementById('{1}').value = result[1];\r\n" +
                            "\t\t\t            document.getElementById('{2}').innerHTML = result[1];\r\n" +
                            "\t\t\t            document.getElementById('{3}').style.visibility = 'visible';\r\n" +
                            "\t\t            }}\r\n" +
                            "\t            }}\r\n" +
                            "            \t\r\n" +
                            "\t            function removeAttachment()\r\n" +
                            "\t            {{\r\n" +
                            "\t\t            document.getElementById('{0}').value = '';\r\n" +
                            "\t\t            document.getElementById('{1}').value = '';\r\n" +
                            "\t\t            document.getElementById('{2}').innerHTML = '';\r\n" +
                            "\t\t            document.getElementById('{3}').style.visibility = 'hidden';\r\n" +
                            "\t            }}\r\n" +
                            "                // ]]>\r\n" +
                            "                </script>";
            this.Controls.Add(new LiteralControl(string.Format(script, this.ServerUploadTempInputHidden.ClientID, this.ServerFilenameInputHidden.ClientID, this.FilenameLabel.ClientID, this.RemoveAttachmentButton.Control.ClientID)));
            // The modal calls getAttachmentData with an array holding the temporary Id then the
            // filename, matching result[0] and result[1] in the script.
            this.AddUpdateAttachmentModal.Callback = "getAttachmentData";
            // Returning false stops the button from posting back, so removal only clears the
            // fields until the form is submitted.
            this.RemoveAttachmentButton.Attributes["onclick"] = "removeAttachment(); return false;";
        }

        /// <summary>
        /// Determines if the sub form should actually be enabled
        /// </summary>
        /// <returns></returns>
        public override bool IsEnabled()
        {
            Section section = this.GetPropertyFromHostForm<Section>() ?? CSControlUtility.Instance().GetCurrentSection(this);
            Post post = this.DataSource as Post;

            // Without a section the subclass check cannot run, so the form counts as disabled.
            if (section == null)
            {
                return false;
            }

            return this.EnableSubForm(section, post);
        }

        /// <summary>
        /// Handles committing a new attachment
        /// </summary>
        /// <param name="section">Section</param>
        /// <param name="post">Post</param>
        /// <param name="filename">Filename</param>
        /// <param name="tempoaryAttachmentGuid">Guid</param>
        protected abstract void CommitAttachment(Section section, Post post, string filename, Guid tempoaryAttachmentGuid);

        /// <summary>
        /// Handles removing an existing attachment
        /// </summary>
        /// <param name="section">Section</param>
        /// <param name="post">Post</param>
        protected abstract void RemoveAttachment(Section section, Post post);

        /// <summary>
        /// Gets the url the modal should load to upload an attachment
        /// </summary>
        /// <param name="section">Section</param>
        /// <param name="post">Post</param>
        /// <returns>Url</returns>
        protected abstract string GetUploadAttachmentUrl(Section section, Post post);

        /// <summary>
        /// Determines if the sub form should be enabled
        /// </summary>
        /// <param name="section">Section</param>
        /// <param name="post">Post</param>
        /// <returns></returns>
        protected abstract bool EnableSubForm(Section section, Post post);
    }
}
