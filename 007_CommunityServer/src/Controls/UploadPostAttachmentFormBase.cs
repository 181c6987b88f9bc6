/*
 * Base form for attaching a file or a URL to a post. AttachChildControls must run first: it finds
 * each input by its configured ID, throws if a required one is missing, and wires the save
 * handler. DataBind shows only the inputs the current user may use in the section. On save, the
 * subclass's IsFileValid decides whether to accept the file. An accepted attachment is stored
 * temporarily under a new Guid, and a startup script passes its key and names to the parent
 * window's modal close call.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public abstract class UploadPostAttachmentFormBase : WrappedFormBase
    {
        #region Properties

        /// <summary>
        /// These are resolved in AttachChildControls; ErrorText is the only optional one, so the
        /// others are used without null checks.
        /// </summary>
        HtmlInputFile FileHtmlInputFile;
        TextBox UrlTextBox;
        RadioButton UploadFileRadioButton;
        RadioButton LinkToUrlRadioButton;
        IButton SaveButton;
        IText ErrorText;

        public string ErrorTextId { get { return ((string)ViewState["ErrorTextId"]) ?? string.Empty; } set { ViewState["ErrorTextId"] = value; } }
        public string FileHtmlInputFileId { get { return ((string)ViewState["FileHtmlInputFileId"]) ?? string.Empty; } set { ViewState["FileHtmlInputFileId"] = value; } }
        public string UrlTextBoxId { get { return ((string)ViewState["UrlTextBoxId"]) ?? string.Empty; } set { ViewState["UrlTextBoxId"] = value; } }
        public string UploadFileRadioButtonId { get { return ((string)ViewState["UploadFileRadioButtonId"]) ?? string.Empty; } set { ViewState["UploadFileRadioButtonId"] = value; } }
        public string LinkToUrlRadioButtonId { get { return ((string)ViewState["LinkToUrlRadioButtonId"]) ?? string.Empty; } set { ViewState["LinkToUrlRadioButtonId"] = value; } }
        public string SaveButtonId { get { return ((string)ViewState["SaveButtonId"]) ?? string.Empty; } set { ViewState["SaveButtonId"] = value; } }
        /// <summary>
        /// A comma-separated list of control IDs. They are hidden with the URL input when only
        /// local attachments are allowed, or when neither kind is. Each ID is trimmed and IDs that
        /// are not found are skipped, so "a, b" hides a and b.
        /// </summary>
        public string ControlIdsToHideWhenRemoteAttachmentsNotAllowed { get { return ((string)ViewState["ControlIdsToHideWhenRemoteAttachmentsNotAllowed"]) ?? string.Empty; } set { ViewState["ControlIdsToHideWhenRemoteAttachmentsNotAllowed"] = value; } }
        /// <summary>
        /// Same format; these are hidden when only remote attachments are allowed, or when neither
        /// kind is.
        /// </summary>
        public string ControlIdsToHideWhenLocalAttachmentsNotAllowed { get { return ((string)ViewState["ControlIdsToHideWhenLocalAttachmentsNotAllowed"]) ?? string.Empty; } set { ViewState["ControlIdsToHideWhenLocalAttachmentsNotAllowed"] = value; } }
        
        #endregion

        #region Event Handlers

        protected override void AttachChildControls()
        {
            FileHtmlInputFile = CSControlUtility.Instance().FindControl(this, FileHtmlInputFileId) as HtmlInputFile;
            UrlTextBox = CSControlUtility.Instance().FindControl(this, UrlTextBoxId) as TextBox;
            UploadFileRadioButton = CSControlUtility.Instance().FindControl(this, UploadFileRadioButtonId) as RadioButton;
            LinkToUrlRadioButton = CSControlUtility.Instance().FindControl(this, LinkToUrlRadioButtonId) as RadioButton;
            SaveButton = CSControlUtility.Instance().FindButtonControl(this, SaveButtonId);
            ErrorText = CSControlUtility.Instance().FindTextControl(this, ErrorTextId);

            if (FileHtmlInputFile == null || UrlTextBox == null || UploadFileRadioButton == null || LinkToUrlRadioButton == null || SaveButton == null)
                throw new InvalidOperationException("FileHtmlInputFileId, UrlTextBoxId, UploadFileRadioButtonId, LinkToUrlRadioButtonId, and SaveButtonId must be valid controls to render a UploadPostAttachmentFormBase");

            SaveButton.Click += new EventHandler(SaveButton_Click);
        }

        Section _section;
        /// <summary>
        /// Resolves the current section lazily on first read; setting anything but a Section,
        /// including null, throws InvalidCastException.
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_section == null)
                    _section = CSControlUtility.Instance().GetCurrentSection(this);

                return _section;
            }
            set
            {
                if (value is Section)
                    _section = value as Section;
                else
                    throw new InvalidCastException("DataSource must be a valid Section object");
            }
        }

        public virtual bool AllowRemoteAttachment
        {
            get
            {
                Section section = DataSource as Section;
                if (section == null)
                    return false;

                // Re-evaluated on every read against the current context's user, so DataBind and
                // the click handler each run a fresh permission check.
                return Permissions.ValidatePermissions(section, Permission.PostAttachment_AddRemote, CSControlUtility.Instance().GetCurrentCSContext(Page).User);
            }
        }

        public virtual bool AllowLocalAttachment
        {
            get
            {
                Section section = DataSource as Section;
                if (section == null)
                    return false;

                return Permissions.ValidatePermissions(section, Permission.PostAttachment_AddLocal, CSControlUtility.Instance().GetCurrentCSContext(Page).User);
            }
        }

        public override void DataBind()
        {
            base.DataBind();

            // Local only: the upload choice is forced and its radio hidden, since nothing is left
            // to choose. Remote only mirrors this with the link choice. Neither: the save button
            // and both inputs are hidden. Both allowed: all three branches are skipped and
            // everything stays visible.
            if (AllowLocalAttachment && !AllowRemoteAttachment)
            {
                UploadFileRadioButton.Checked = true;
                UploadFileRadioButton.Visible = false;
                UrlTextBox.Visible = false;

                if (!string.IsNullOrEmpty(ControlIdsToHideWhenRemoteAttachmentsNotAllowed))
                {
                    foreach (string controlId in ControlIdsToHideWhenRemoteAttachmentsNotAllowed.Split(','))
                    {
                        Control control = CSControlUtility.Instance().FindControl(this, controlId.Trim());
                        if (control != null)
                            control.Visible = false;
                    }
                }
            }
            else if (AllowRemoteAttachment && !AllowLocalAttachment)
            {
                LinkToUrlRadioButton.Checked = true;
                LinkToUrlRadioButton.Visible = false;
                FileHtmlInputFile.Visible = false;

                if (!string.IsNullOrEmpty(ControlIdsToHideWhenLocalAttachmentsNotAllowed))
                {
                    foreach (string controlId in ControlIdsToHideWhenLocalAttachmentsNotAllowed.Split(','))
                    {
                        Control control = CSControlUtility.Instance().FindControl(this, controlId.Trim());
                        if (control != null)
                            control.Visible = false;
                    }
                }
            }
            else if (!AllowLocalAttachment && !AllowRemoteAttachment)
            {
                SaveButton.Visible = false;
                UrlTextBox.Visible = false;
                FileHtmlInputFile.Visible = false;

                if (!string.IsNullOrEmpty(ControlIdsToHideWhenRemoteAttachmentsNotAllowed))
                {
                    foreach (string controlId in ControlIdsToHideWhenRemoteAttachmentsNotAllowed.Split(','))
                    {
                        Control control = CSControlUtility.Instance().FindControl(this, controlId.Trim());
                        if (control != null)
                            control.Visible = false;
                    }
                }
                if (!string.IsNullOrEmpty(ControlIdsToHideWhenLocalAttachmentsNotAllowed))
                {
                    foreach (string controlId in ControlIdsToHideWhenLocalAttachmentsNotAllowed.Split(','))
                    {
                        Control control = CSControlUtility.Instance().FindControl(this, controlId.Trim());
                        if (control != null)
                            control.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Implemented by subclasses. filename is the URL text or the posted file name, isRemote is
        /// true for a link, and contentLengthBytes is 0 for a link. A message set here replaces the
        /// default error text on failure.
        /// </summary>
        protected abstract bool IsFileValid(string filename, bool isRemote, int contentLengthBytes, ref string message);

        protected virtual void SaveButton_Click(object sender, EventArgs e)
        {
            Section section = DataSource as Section;
            if (section == null)
                return;

            string filename = string.Empty;

            // Link mode depends only on the link radio being checked; otherwise the posted file is
            // used.
            if (LinkToUrlRadioButton.Checked)
                filename = UrlTextBox.Text;
            else
                filename = FileHtmlInputFile.PostedFile.FileName;

            // No URL typed or no file chosen: returns without showing an error.
            if (string.IsNullOrEmpty(filename))
                return;

            string errorMessage = string.Empty;
            if (IsFileValid(filename, LinkToUrlRadioButton.Checked, LinkToUrlRadioButton.Checked ? 0 : FileHtmlInputFile.PostedFile.ContentLength, ref errorMessage))
            {
                PostAttachment attachment = null;
                if (LinkToUrlRadioButton.Checked)
                {
                    // Permissions are checked again at submit because DataBind only hides inputs,
                    // and a posted form can still select either mode.
                    if (!AllowRemoteAttachment)
                        PermissionBase.RedirectOrException(CSExceptionType.UnknownError);

                    attachment = new PostAttachment(UrlTextBox.Text);


                }
                else
                {
                    if (!AllowLocalAttachment)
                        PermissionBase.RedirectOrException(CSExceptionType.UnknownError);

                    attachment = new PostAttachment(FileHtmlInputFile.PostedFile);
                    attachment.FriendlyFileName = attachment.FileName;
                }
                attachment.DateCreated = DateTime.Now;
                attachment.IsRemote = LinkToUrlRadioButton.Checked;
                attachment.SectionID = section.SectionID;

                // A fresh key for each save; the same key goes into the script, so the parent page
                // receives it for this temporary attachment.
                Guid attachmentKey = Guid.NewGuid();

                // Only local uploads pass the posted stream; a link is stored with a null stream.
                PostAttachments.AddTemporary(attachmentKey, attachment, attachment.IsRemote ? null : FileHtmlInputFile.PostedFile.InputStream);

                string script = "<script type=\"text/javascript\">\n// <![CDATA[\nwindow.parent.Valbeto_Modal.Close(new Array(\"{0}\",\"{1}\",\"{2}\",{3}));\n// ]]>\n</script>";
                // Double quotes in the names are backslash-escaped so they stay inside the
                // script's string literals, e.g. a"b.txt becomes a\"b.txt. The bool is written as
                // lowercase true or false, a valid script literal.
                string startupScript = string.Format(script, attachmentKey, attachment.FileName.Replace("\"", "\\\""), attachment.FriendlyFileName.Replace("\"", "\\\""), attachment.IsRemote.ToString().ToLower());

                CSControlUtility.Instance().RegisterStartupScript(this, typeof(UploadPostAttachmentFormBase), "startup", startupScript, false);
            }
            else
            {
                // Shown only if an error text control was configured; when IsFileValid gave no
                // message, the localized generic error is used.
                if (ErrorText != null)
                    ErrorText.Text = Globals.IsNullorEmpty(errorMessage) ? ResourceManager.GetString("UploadAttachment_Error") : errorMessage;
            }
        }

        #endregion
    }
}
