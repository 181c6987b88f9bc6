/*
 * Sub-form that attaches video details to a Post. It finds its text boxes and optional check box
 * by configured IDs, fills them from the Post on first display, and copies their values back onto
 * the Post before commit. The section comes from the host form or else the current context.
 * EnableSubForm gates binding, applying and IsEnabled on the user's permission in that section.
 * ApplyChangesBeforeCommit and IsEnabled call EnsureChildControls before touching the controls.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class PostVideoSubForm : WrappedSubFormBase
    {
        /// <summary>
        /// Optional: when this does not resolve to a CheckBox, the video fields are applied
        /// whenever a URL is entered.
        /// </summary>
        public string IncludeVideoCheckBoxId
        {
            get { return (string)ViewState["IncludeVideoCheckBoxId"] ?? string.Empty; }
            set { ViewState["IncludeVideoCheckBoxId"] = value; }
        }


        public string VideoUrlTextBoxId
        {
            get { return (string)ViewState["VideoUrlTextBoxId"] ?? string.Empty; }
            set { ViewState["VideoUrlTextBoxId"] = value; }
        }

        public string VideoImageUrlTextBoxId
        {
            get { return (string)ViewState["VideoImageUrlTextBoxId"] ?? string.Empty; }
            set { ViewState["VideoImageUrlTextBoxId"] = value; }
        }

        public string VideoDurationTextBoxId
        {
            get { return (string)ViewState["VideoDurationTextBoxId"] ?? string.Empty; }
            set { ViewState["VideoDurationTextBoxId"] = value; }
        }

        public string VideoHeightTextBoxId
        {
            get { return (string)ViewState["VideoHeightTextBoxId"] ?? string.Empty; }
            set { ViewState["VideoHeightTextBoxId"] = value; }
        }

        public string VideoWidthTextBoxId
        {
            get { return (string)ViewState["VideoWidthTextBoxId"] ?? string.Empty; }
            set { ViewState["VideoWidthTextBoxId"] = value; }
        }

        #region fields
        /// <summary>
        /// The URL and image boxes are required. The duration, height and width boxes may be null
        /// and are checked before each use.
        /// </summary>
        protected TextBox VideoUrlTextBox;

        protected TextBox VideoImageUrlTextBox;

        protected TextBox VideoDurationTextBox;

        protected TextBox VideoHeightTextBox;

        protected TextBox VideoWidthTextBox;

        protected CheckBox IncludeVideoCheckBox;
        #endregion

        #region Property Methods
        /// <summary>
        /// Gets or sets the data source that will be modified by this subform. This must be a valid Post object.
        /// </summary>
        public override object DataSource
        {
            get { return base.DataSource; }
            set
            {
                // Null is allowed here, unlike most data-source setters in these controls.
                // DataBind then shows no stored values.
                if (value is Post || value == null)
                    base.DataSource = value;
                else
                    throw new InvalidCastException("DataSource must be a valid Post object");
            }
        }
        #endregion

        /// <summary>
        /// Each ID is resolved relative to this sub-form. A missing or wrongly typed control
        /// becomes null through the as-casts, and only the URL and image boxes make that an error.
        /// </summary>
        protected override void AttachChildControls()
        {
            VideoUrlTextBox = CSControlUtility.Instance().FindControl(this, VideoUrlTextBoxId) as TextBox;
            VideoImageUrlTextBox = CSControlUtility.Instance().FindControl(this, VideoImageUrlTextBoxId) as TextBox;
            VideoDurationTextBox = CSControlUtility.Instance().FindControl(this, VideoDurationTextBoxId) as TextBox;
            VideoHeightTextBox = CSControlUtility.Instance().FindControl(this, VideoHeightTextBoxId) as TextBox;
            VideoWidthTextBox = CSControlUtility.Instance().FindControl(this, VideoWidthTextBoxId) as TextBox;
            IncludeVideoCheckBox = CSControlUtility.Instance().FindControl(this, IncludeVideoCheckBoxId) as CheckBox;

            if (VideoUrlTextBox == null || VideoImageUrlTextBox == null)
                throw new InvalidOperationException("VideoUrlTextBoxId and VideoImageUrlTextBoxId must be valid TextBox controls to render a PostVideoSubForm");
        }

        #region IBaseFormSubFormUtility Members
        /// <summary>
        /// Leaves the Post unchanged when there is no section or Post, the form is hidden or
        /// invalid, or EnableSubForm refuses.
        /// </summary>
        public override void ApplyChangesBeforeCommit(object activeObject)
        {
            EnsureChildControls();
            Section section = GetPropertyFromHostForm<Section>() ?? CSControlUtility.Instance().GetCurrentSection(this);
            Post post = activeObject as Post;
            if (section == null || post == null || !Visible || !IsValid() || !EnableSubForm(section, post))
                return;

            // Video data is written when the check box is absent or checked and the trimmed URL is
            // non-empty. Otherwise every video field is cleared. Example: a URL of only spaces
            // takes the clearing branch.
            if ((IncludeVideoCheckBox == null || IncludeVideoCheckBox.Checked) && VideoUrlTextBox.Text.Trim().Length > 0)
            {
                post.SetPostMedia(PostMediaType.Video, true);
                post.VideoUrl = VideoUrlTextBox.Text.Trim();
                post.VideoImageUrl = VideoImageUrlTextBox.Text.Trim();
                if (VideoDurationTextBox != null)
                    post.VideoDuration = VideoDurationTextBox.Text.Trim();
                // An empty height or width is stored as -1. A non-numeric value makes int.Parse
                // throw a FormatException.
                if (VideoHeightTextBox != null && VideoHeightTextBox.Text.Length > 0)
                    post.VideoHeight = int.Parse(VideoHeightTextBox.Text);
                else
                    post.VideoHeight = -1;
                if (VideoWidthTextBox != null && VideoWidthTextBox.Text.Length > 0)
                    post.VideoWidth = int.Parse(VideoWidthTextBox.Text);
                else
                    post.VideoWidth = -1;
            }
            else
            {
                // Empty strings and -1 are the no-value markers that DataBind treats as nothing to
                // show.
                post.VideoUrl = string.Empty;
                post.VideoImageUrl = string.Empty;
                post.VideoDuration = string.Empty;
                post.VideoHeight = -1;
                post.VideoWidth = -1;
            }
        }
        #endregion

        /// <summary>
        /// After base binding, hides the sub-form through AutomatedVisible when there is no section
        /// or EnableSubForm refuses. Fields are filled only on the initial request, so values typed
        /// before a postback are not overwritten.
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();
            Section section = GetPropertyFromHostForm<Section>() ?? CSControlUtility.Instance().GetCurrentSection(this);
            Post post = DataSource as Post;
            if (section == null || !EnableSubForm(section, post))
            {
                AutomatedVisible = false;
                return;
            }

            if (post != null && !Page.IsPostBack)
            {
                if (post.HasVideo)
                {
                    VideoUrlTextBox.Text = post.VideoUrl;
                    VideoImageUrlTextBox.Text = post.VideoImageUrl;
                    if (VideoDurationTextBox != null)
                        VideoDurationTextBox.Text = post.VideoDuration;
                    // Only positive sizes are shown, so a stored -1 leaves the box empty.
                    if (VideoHeightTextBox != null && post.VideoHeight > 0)
                        VideoHeightTextBox.Text = post.VideoHeight.ToString();
                    if (VideoWidthTextBox != null && post.VideoWidth > 0)
                        VideoWidthTextBox.Text = post.VideoWidth.ToString();
                }
               
                
                // Mirrors HasVideo, so a post without video unchecks the box.
                if (IncludeVideoCheckBox != null)
                    IncludeVideoCheckBox.Checked = post.HasVideo;

            }

        }

        /// <summary>
        /// Virtual so derived forms can change the rule. This version allows the form when the
        /// current user holds Attachments_Download in the section.
        /// </summary>
        protected virtual bool EnableSubForm(Section section, Post post)
        {
            return Permissions.ValidatePermissions(
                section,
                Permission.Attachments_Download,
                CSControlUtility.Instance().GetCurrentCSContext(Page).User);
        }

        /// <summary>
        /// False without a section, or when the include check box exists and is unchecked;
        /// otherwise EnableSubForm decides. EnsureChildControls must run before the check box is
        /// read.
        /// </summary>
        public override bool IsEnabled()
        {
            Section section = GetPropertyFromHostForm<Section>() ?? CSControlUtility.Instance().GetCurrentSection(this);
            Post post = DataSource as Post;

            if (section == null)
                return false;

            EnsureChildControls();

            if (IncludeVideoCheckBox != null && !IncludeVideoCheckBox.Checked)
                return false;

            return EnableSubForm(section, post);
        }
    }
}
