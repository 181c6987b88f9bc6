/*
 * Shows an inline-editable text block backed by a stored Content record, found by id or by name.
 * The EditableContent setter replaces DataSource with a new Content built from the edited text.
 * The ContentChanged handler registered in OnInit saves whatever record DataSource holds: it
 * updates the record when it has a positive id and adds it otherwise. For anyone who is not an
 * administrator, ReadOnly is forced true, which blocks both the setter and the save.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer;
using CommunityServer.Components;
using Content = CommunityServer.Components.Content;

namespace CommunityServer.Controls
{
    public class PlainTextContentPart : InlineEditableContentBase
    {
        private Content _content;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            ContentChanged += new EventHandler(PlainTextContentPart_ContentChanged);
        }

        private void PlainTextContentPart_ContentChanged(object sender, EventArgs e)
        {
            Content content = DataSource as Content;
            if (content == null || ReadOnly)
                return;

            if (content.ID > 0)
                Contents.Update(content);
            else
                Contents.Add(content);
        }

        /// <summary>
        /// The control is hidden whenever no content record resolves, whatever Visible was set to.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return (DataSource == null) ? false : base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        public override bool ReadOnly
        {
            get
            {
                CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
                if (!context.User.IsAdministrator)
                    return true;

                return (bool)(ViewState["ReadOnly"] ?? false);
            }
            set
            {
                ViewState["ReadOnly"] = value;
            }
        }

        /// <summary>
        /// Existing content renders its body for the web. Otherwise the placeholder comes from the
        /// named resource when DefaultResourceName is set, and from DefaultText when it is not.
        /// </summary>
        protected override string EditableContent
        {
            get
            {
                Content content = DataSource as Content;
                if (content != null && content.Exists)
                    return content.RenderedBody(PostTarget.Web);

                return (DefaultResourceName.Length > 0) ? ResourceManager.GetString(DefaultResourceName, DefaultResourceFile) : DefaultText;
            }
            set
            {
                if (!ReadOnly)
                {
                    Content content = DataSource as Content;
                    if (content == null)
                        return;

                    // A blank name is replaced by the id, so id 12 gives the name "12". The edited
                    // text is passed for both body arguments, and the timestamp is the current
                    // local time.
                    string name = content.Name;
                    if (name.Length == 0)
                        name = content.ID.ToString();

                    DataSource = new Content(content.ID, name, content.Title ?? string.Empty, value, value, System.DateTime.Now, content.Hidden);
                }
            }
        }

        public string DefaultText
        {
            get
            {
                return (ViewState["DefaultText"] as string) ?? string.Empty;
            }
            set
            {
                ViewState["DefaultText"] = value;
            }
        }

        public string DefaultResourceName
        {
            get
            {
                return (ViewState["DefaultResourceName"] as string) ?? string.Empty;
            }
            set
            {
                ViewState["DefaultResourceName"] = value;
            }
        }

        public string DefaultResourceFile
        {
            get
            {
                return (ViewState["DefaultResourceFile"] as string) ?? string.Empty;
            }
            set
            {
                ViewState["DefaultResourceFile"] = value;
            }
        }

        public string ContentName
        {
            get
            {
                return (ViewState["ContentName"] as string) ?? string.Empty;
            }
            set
            {
                ViewState["ContentName"] = value;
            }
        }

        /// <summary>
        /// -1 means no id, so DataSource falls back to looking the content up by ContentName.
        /// </summary>
        public int ContentID
        {
            get
            {
                return (int)(ViewState["ContentID"] ?? -1);
            }
            set
            {
                ViewState["ContentID"] = value;
            }
        }

        public override object DataSource
        {
            get
            {
                // The id takes precedence over the name. A record that is not found leaves
                // _content null, so the lookup runs again on the next read.
                if (_content == null)
                {
                    if (ContentID > 0)
                        _content = Contents.GetContent(ContentID, true);
                    else if (!String.IsNullOrEmpty(ContentName))
                        _content = Contents.GetContent(ContentName);
                }

                return _content;
            }
            set
            {
                if (value is CommunityServer.Components.Content)
                    _content = value as Content;
                else
                    throw new InvalidCastException("DataSource must be a valid Content object");
            }
        }
    }
}
