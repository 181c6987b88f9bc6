/*
 * Runs the modal dialog that adds a gallery attachment, either as an uploaded file or as a remote
 * URL. Page_Load sets the validators from the gallery attachment settings and, on the first
 * request, picks which input to show from the user's upload and remote permissions, the query
 * string and a cookie. SetUI toggles the form sections. DescButton_Click rebuilds the choice from
 * those sections, checks the file name, stores a temporary PostAttachment under a new Guid, saves
 * a cookie for the next visit and closes the modal with a script array. EncodeScriptString escapes
 * the values placed in that array.
 */
using System;
using CommunityServer.ControlPanel.UI;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
using CommunityServer.Galleries;
using CommunityServer.Galleries.Components;
using CommunityServer.Components;
using Valbeto.Components;
using CommunityServer.Configuration;

namespace CommunityServer.ControlPanel.Galleries
{
    public class AttachmentPage : CommunityServer.ControlPanel.UI.BaseGalleryPage
    {
        protected CommunityServer.Controls.Style ControlPanelStyle;
        protected System.Web.UI.HtmlControls.HtmlInputFile AttachmentData;
        protected LinkButton DescButton;
        protected TextBox FriendlyName;
        protected TextBox FileName;
        protected HtmlInputHidden uploadType;
        protected RegularExpressionValidator FileNameValidator;
        protected RegularExpressionValidator AttachmentDataValidator;
        protected HtmlGenericControl uploadtypeQuestion;
        protected HtmlGenericControl FriendlyNameTag;
        protected HtmlGenericControl UploadTag;
        protected HtmlGenericControl RemoteTag;
        protected HtmlGenericControl ButtonTag;
        protected CommunityServer.Controls.Script Script1;
        protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel2;
        protected CommunityServer.ControlPanel.Controls.FormLabel FormLabel1;
        protected CommunityServer.ControlPanel.Controls.Content bcr;
        protected CommunityServer.ControlPanel.Controls.Container MPContainer;
        protected CommunityServer.ControlPanel.Controls.ResourceControl Resourcecontrol2;
        protected CommunityServer.ControlPanel.Controls.ResourceControl Resourcecontrol1;
        protected CommunityServer.ControlPanel.Controls.ResourceControl Resourcecontrol3;
        protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel3;

        void Page_Load(object sender, System.EventArgs e)
        {
            // Validator text and patterns are set on every request, postbacks included, so
            // validation on submit uses the configured pattern.
            FileNameValidator.Text = AttachmentDataValidator.Text = CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Photos_Attachment_UploadAttachment_InvlalidFileType");
            DescButton.Text = CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Photos_Attachment_Upload");

            AttachmentSettings settings = GalleryConfiguration.Instance().AttachmentSettings;
            AttachmentDataValidator.ValidationExpression = settings.ValidationPattern;
            FileNameValidator.ValidationExpression = settings.ValidationPattern;

            if (!Page.IsPostBack)
            {

                // Four outcomes: upload and remote both allowed lets the query string choose; only
                // upload shows upload; only remote shows remote; neither still falls back to the
                // upload form.
                if (Permissions.ValidatePermissions(CurrentGallery, Permission.Attachment_Upload, CurrentUser))
                {
                    if (Permissions.ValidatePermissions(CurrentGallery, Permission.Attachment_Remote, CurrentUser))
                    {
                        // If it has both remote and upload check for the cookie

                        HttpCookie attachmentCookie = Request.Cookies["UploadDetails"];

                        // The cookie is written by DescButton_Click, so a returning user gets the
                        // last friendly name and remote URL pre-filled.
                        if (attachmentCookie != null)
                        {
                            FriendlyName.Text = attachmentCookie.Values["FriendlyName"];
                            FileName.Text = attachmentCookie.Values["FileName"];
                        }

                        if (Request.QueryString["Upload"] != null)
                        {
                            SetUI(true, false, false);
                        }
                        else if (Request.QueryString["Remote"] != null)
                        {
                            SetUI(false, true, false);
                        }
                        else
                        {
                            // With neither Upload nor Remote in the query string, only the
                            // question section shows, so the user picks a type first.
                            SetUI(false, false, true);
                        }
                    }
                    else
                    {
                        SetUI(true, false, false);
                    }
                }
                else if (Permissions.ValidatePermissions(CurrentGallery, Permission.Attachment_Remote, CurrentUser))
                {
                    SetUI(false, true, false);
                }
                else
                {
                    SetUI(true, false, false);
                }

            }
        }

        #region OnInit
        protected override void OnInit(EventArgs e)
        {
            // InitializeComponent hooks Load before base.OnInit runs; the click handler is
            // attached afterwards.
            InitializeComponent();
            base.OnInit(e);
            this.DescButton.Click += new System.EventHandler(this.DescButton_Click);
        }

        private void InitializeComponent()
        {

            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        /// <summary>
        /// The question view hides the friendly name and submit button, so the form cannot be
        /// posted until a type is chosen. For example SetUI(false, true, false) shows the remote
        /// URL box, the friendly name and the button.
        /// </summary>
        protected void SetUI(bool showUpload, bool showRemote, bool showQuestion)
        {
            UploadTag.Visible = showUpload;
            RemoteTag.Visible = showRemote;
            uploadtypeQuestion.Visible = showQuestion;
            FriendlyNameTag.Visible = !showQuestion;
            ButtonTag.Visible = !showQuestion;

            CommunityServer.Controls.Head.AddTitle(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Photos_PostEdit_FileToUpload_Detail"), Context);
        }

        private void DescButton_Click(object sender, System.EventArgs e)
        {
            if (Page.IsValid)
            {
                // Upload versus remote comes from which section SetUI left visible when the form
                // was rendered, not from the posted data.
                bool upload = UploadTag.Visible;
                string fname = null;

                if (!upload)
                {
                    fname = FileName.Text;
                }
                else
                {
                    fname = AttachmentData.PostedFile.FileName;
                }

                // An empty URL or no chosen file ends the click with no attachment and no message.
                if (Globals.IsNullorEmpty(fname))
                {
                    return;
                }

                AttachmentSettings settings = GalleryConfiguration.Instance().AttachmentSettings;
                // The extension check applies only when ValidateExtensions is on, and gallery
                // administrators skip it; a rejected name also returns silently.
                if (settings.ValidateExtensions && !CSContext.Current.User.IsGalleryAdministrator && !settings.ValidationRegex.IsMatch(fname))
                {
                    return;
                }

                CommunityServer.Components.PostAttachment attachment = null;
                if (upload)
                {
                    attachment = new CommunityServer.Components.PostAttachment(AttachmentData.PostedFile);
                }
                else
                {
                    // The URL constructor may throw, for example when the address cannot be
                    // reached; the fallback then builds the attachment from the URL text alone and
                    // takes the content type from MimeMap by its extension.
                    try
                    {
                        /// Try and get the actual http headers from the URL
                        attachment = new CommunityServer.Components.PostAttachment(FileName.Text);
                    }
                    catch
                    {
                        attachment = new CommunityServer.Components.PostAttachment();
                        attachment.FileName = FileName.Text;
                        attachment.ContentType = MimeMap.GetMapping(FileName.Text);
                    }
                    // Remote attachments keep no content bytes; IsRemote below marks them as
                    // links.
                    attachment.Content = null;
                }

                attachment.SectionID = CurrentGallery.SectionID;
                attachment.DateCreated = DateTime.Now;
                attachment.IsRemote = !upload;
                // The friendly name is set only when one was typed; otherwise whatever the
                // PostAttachment constructor set stays in place.
                if (!Globals.IsNullorEmpty(FriendlyName.Text))
                {
                    attachment.FriendlyFileName = FriendlyName.Text;
                }



                Guid id = Guid.NewGuid();
                // The attachment is stored only as a temporary record keyed by this Guid, which is
                // handed to the caller in the array below.
                CommunityServer.Components.CommonDataProvider.Instance().AddTemporaryPostAttachment(id, attachment);

                string fields = "new Array(\"{0}\",\"{1}\",\"{2}\",{3})";
                // Produces a JavaScript array literal; the last element is a bare boolean. For
                // example an upload of photo.jpg gives new
                // Array("<guid>","photo.jpg","<friendly>",true), since upload.ToString().ToLower()
                // yields true or false.
                string fieldValues = String.Format(fields, id, EncodeScriptString(fname), EncodeScriptString(attachment.FriendlyFileName), upload.ToString().ToLower());

                HttpCookie attachmentCookie = new HttpCookie("UploadDetails");
                attachmentCookie.Values["FriendlyName"] = attachment.FriendlyFileName;

                // Only remote uses remember the URL; a local file path is not stored in the
                // cookie.
                if (!upload)
                {
                    attachmentCookie.Values["FileName"] = FileName.Text;
                }

                Response.Cookies.Add(attachmentCookie);

                // The array text is passed to Modal.ClosePage as the dialog's result.
                CommunityServer.Controls.Modal.ClosePage(Page, fieldValues);

            }
        }

        /// <summary>
        /// Backslashes are doubled before any of the later escapes add their own backslashes, so
        /// those are not doubled again. Double quotes are turned into @@@ first, which leaves no
        /// backslash to be doubled. For example a\b'c becomes a\\b\'c, and a line break becomes the
        /// two characters \n.
        /// </summary>
        private static string EncodeScriptString(string value)
        {
            return value.Replace("\"", "@@@")
                .Replace("\\", "\\\\")
                .Replace("'", "\\'")
                .Replace("<", "\\u003c")
                .Replace(">", "\\u003e")
                .Replace("\r", "\\r")
                .Replace("\n", "\\n")
                .Replace("\u2028", "\\u2028")
                .Replace("\u2029", "\\u2029");
        }
    }
}
