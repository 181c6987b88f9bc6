/*
 * Modal editor for one blog text token, which holds a name, an optional link and a text, picked by
 * the TokenID query parameter. A missing or non-positive TokenID edits a new token. Page_Load
 * fills the boxes with the stored values HTML-decoded, and the save handler HTML-encodes the
 * entries, updates or adds the token, then closes the modal, passing "true".
 */
namespace CommunityServer.ControlPanel.Blogs
{
    using CommunityServer.Blogs.Components;
    using CommunityServer.Components;
    using CommunityServer.ControlPanel.Controls;
    using CommunityServer.ControlPanel.UI;
    using CommunityServer.Controls;
    using System;
    using System.Collections;
    using System.Data;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using ResourceLinkButton = CommunityServer.ControlPanel.Controls.ResourceLinkButton;

    public class TokenForm : BaseBlogPage
    {
        protected TextBox LinkBox;
        protected RequiredFieldValidator TextPartValidator;
        protected RegularExpressionValidator TextPartRegexValidator;
        protected RequiredFieldValidator TextValidator;
        protected TextBox TextPartBox;
        protected TextBox TextDescBox;
        protected ResourceLinkButton SaveButton;

        protected override void OnInit(EventArgs e)
        {
            ((LinkButton)this.SaveButton).Click += new EventHandler(this.SaveButton_Click);
            this.Load += new EventHandler(this.Page_Load);
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                // Validator messages and the box contents are set only on the first request.
                this.TextPartValidator.Text = CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Blog_TextParts_TextPartName_Required");
                this.TextPartRegexValidator.Text = CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Blog_TextParts_TextPartName_Validate");
                this.TextValidator.Text = CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Blog_TextParts_Text_Required");
                TextToken token = this.GetToken(this.TokenID);
                if (token == null)
                {
                    // A blank token lets the boxes be filled the same way as for an existing one.
                    token = new TextToken();
                }
                this.TextPartBox.Text = Globals.HtmlDecode(token.Token);
                this.LinkBox.Text = Globals.HtmlDecode(token.Link);
                this.TextDescBox.Text = Globals.HtmlDecode(token.Text);
            }
            // The page title is added on every request, postbacks included.
            Head.AddTitle(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Blog_TextParts_Editor_Title"), this.Context);
        }

        /// <summary>
        /// Gives -1 when the query string has no usable TokenID.
        /// </summary>
        protected int TokenID => CSContext.Current.GetIntFromQueryString("TokenID", -1);

        /// <summary>
        /// Returns null for an id of 0 or less. Otherwise it scans every token of the current blog
        /// and matches against this.TokenID, which both callers also pass in, returning null if
        /// none matches.
        /// </summary>
        protected TextToken GetToken(int tokenID)
        {
            if (tokenID > 0)
            {
                ArrayList tokens = TextTokens.GetTokens(CurrentWeblog.SectionID);
                foreach (TextToken token in tokens)
                {
                    if (token.TokenID == this.TokenID)
                    {
                        return token;
                    }
                }
            }
            return null;
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            if (this.Page.IsValid)
            {
                TextToken token = this.GetToken(this.TokenID);
                if (token == null)
                {
                    token = new TextToken();
                    // Only new tokens are tied to the current blog's section; existing tokens keep
                    // their section.
                    token.SectionID = CurrentWeblog.SectionID;
                }
                token.Token = Globals.EnsureHtmlEncoded(this.TextPartBox.Text);
                // An empty link is stored as null rather than as an encoded empty string.
                token.Link = Globals.IsNullorEmpty(this.LinkBox.Text) ? null : Globals.EnsureHtmlEncoded(this.LinkBox.Text);
                token.Text = Globals.EnsureHtmlEncoded(this.TextDescBox.Text);
                // A token loaded from the blog keeps its positive TokenID and is updated; any
                // other token is added.
                if (token.TokenID > 0)
                {
                    TextTokens.Update(token);
                }
                else
                {
                    TextTokens.Add(token);
                }
                // Closes the modal and passes "true" back to the opener.
                CommunityServer.Controls.Modal.ClosePage(this.Page, "true");
            }
        }

        public TokenForm()
        {
        }
    }
}
