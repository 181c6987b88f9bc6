/*
 * Backs a form that turns text typed into a URL-or-page box into an HTML link or into wiki link
 * markup. The child controls are found by their configured IDs, and the select button runs client
 * script instead of posting back. That script calls back to the server, where RaiseCallbackEvent
 * stores the requested action and GetCallbackResult then runs it. GetRenderHTML decides whether
 * the text is an external URL or a wiki page name and builds the matching markup, while
 * OnPreRender emits the client object that drives the callback.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Configuration;
using CommunityServer.Wikis.Components;
using Page = CommunityServer.Wikis.Components.Page;

namespace CommunityServer.Wikis.Controls
{
    public class InsertPageLinkForm : WrappedFormBase, ICallbackEventHandler
    {

        #region Private Properties

        private TextBox UrlPageTextBox = null;
        private TextBox LinkNameTextBox = null;
        private IButton SelectButton = null;

        /// <summary>
        /// Set by RaiseCallbackEvent and read in GetCallbackResult; ASP.NET calls these two in that
        /// order within one callback request.
        /// </summary>
        protected string CallbackArgument = string.Empty;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets ID of the Url\Page Input TextBox for the module.
        /// </summary>
        /// <value>The UrlPageTextBoxId.</value>
        public string UrlPageTextBoxId
        {
            get { return (string)ViewState["UrlPageTextBoxId"] ?? string.Empty; }
            set { ViewState["UrlPageTextBoxId"] = value; }
        }

        /// <summary>
        /// Gets or sets ID of the Link Name TextBox for the module.
        /// </summary>
        /// <value>The LinkNameTextBoxId.</value>
        public string LinkNameTextBoxId
        {
            get { return (string)ViewState["LinkNameTextBoxId"] ?? string.Empty; }
            set { ViewState["LinkNameTextBoxId"] = value; }
        }

        /// <summary>
        /// Gets or sets ID of the SelectButton control.
        /// </summary>
        /// <value>The SelectButtonId.</value>
        public string SelectButtonId
        {
            get { return (string)ViewState["SelectButtonId"] ?? string.Empty; }
            set { ViewState["SelectButtonId"] = value; }
        }

        /// <summary>
        /// Javascript function called after a link has been inserted.
        /// </summary>
        public virtual string LinkInsertedClientFunction
        {
            get { return (string)ViewState["LinkInsertedClientFunction"] ?? string.Empty; }
            set { ViewState["LinkInsertedClientFunction"] = value; }
        }

        #endregion

        #region Protected Methods

        protected override void AttachChildControls()
        {

            // The link-name box is optional. Only the URL/page box and the button are required,
            // and if either is missing the method throws.
            UrlPageTextBox = CSControlUtility.Instance().FindControl(this, UrlPageTextBoxId) as TextBox;
            LinkNameTextBox = CSControlUtility.Instance().FindControl(this, LinkNameTextBoxId) as TextBox;
            SelectButton = CSControlUtility.Instance().FindButtonControl(this, SelectButtonId);

            if (UrlPageTextBox == null || SelectButton == null)
                throw new InvalidOperationException("UrlPageTextBoxId and SelectButtonId must be valid controls to render an InsertPageLinkForm");

            // Returning false stops the button from posting the page back. The click is handled by
            // the client object that OnPreRender creates under this control's ClientID.
            SelectButton.Attributes.Add("onclick", string.Format("window.{0}.RenderUrl(); return false;", this.ClientID));
        }

        #endregion

        #region Public Methods

        public virtual string GetRenderHTML()
        {

            EnsureChildControls();

            // Ensure a url was entered
            if (UrlPageTextBox == null || string.IsNullOrEmpty(UrlPageTextBox.Text))
                return string.Empty;

            // Text that matches the regex is treated as an external URL; anything else is taken as
            // a page name in the current wiki.
            if (IsUrl(UrlPageTextBox.Text))
                return GetLinkUrl();
            else
                return GetPageLinkUrl();
        }

        private bool IsUrl(string possibleUrl)
        {
            System.Text.RegularExpressions.MatchCollection matches = CSRegex.SafeFeedbackRegex().Matches(possibleUrl);
            // A single match anywhere in the text is enough for it to count as a URL.
            return matches != null && matches.Count > 0;
        }

        private string GetPageLinkUrl()
        {
            Wiki wiki = WikiControlUtility.Instance().GetCurrentWiki(this);
            if (wiki == null)
                return string.Empty;

            // If LinkNameTextBox is absent or empty, the trimmed page name is also used as the
            // displayed title.
            string pagename = UrlPageTextBox.Text.Trim();
            string title = pagename.Trim();
            string existingLink = "<a class=\"ExistingPageLink\" href=\"{0}\" title=\"Click to view the page titled: {1}\">{1}</a>";

            if (LinkNameTextBox != null && !string.IsNullOrEmpty(LinkNameTextBox.Text))
            {
                title = LinkNameTextBox.Text;
            }

            // Looks up the page by its trimmed name. An existing page gets an anchor whose href
            // depends on whether the wiki has a hub, and whose encoded title serves as both
            // tooltip and link text. A missing page gets wiki link markup instead: [[name|title]]
            // in a hub wiki, otherwise [[key:name|title]]. For example, typing "Setup" with no
            // link name in a wiki keyed "docs" yields "[[docs:Setup|Setup]]".
            Page page = CommunityServer.Wikis.Components.Wikis.GetPage(wiki.ID, pagename);
            if (page != null)
            {
                string encodedTitle = HttpUtility.HtmlEncode(title);
                if (wiki.Hub == null)
                    return string.Format(existingLink, HttpUtility.HtmlAttributeEncode(WikiUrls.Instance().View(page)), encodedTitle);
                else
                    return string.Format(existingLink, HttpUtility.HtmlAttributeEncode(WikiUrls.Instance().HubView(page)), encodedTitle);
            }
            else
            {
                // wikiname:pagename|displayname
                if (wiki.Hub != null)
                    return string.Format("[[{0}|{1}]]", pagename, title);
                else
                    return string.Format("[[{0}:{1}|{2}]]", wiki.ApplicationKey, pagename, title);
            }
        }

        private string GetLinkUrl()
        {

            string builtLink = "<a href=\"{0}\">{1}</a>";

            // The href is attribute-encoded and the link text is HTML-encoded. With no link name,
            // the URL text itself is shown as the link text.
            string url = HttpUtility.HtmlAttributeEncode(UrlPageTextBox.Text);

            if (LinkNameTextBox == null || string.IsNullOrEmpty(LinkNameTextBox.Text))
            {
                return string.Format(builtLink, url, HttpUtility.HtmlEncode(UrlPageTextBox.Text));
            }
            else
            {
                return string.Format(builtLink, url, HttpUtility.HtmlEncode(LinkNameTextBox.Text));
            }
        }

        #endregion

        #region ICallbackEventHandler Members

        public string GetCallbackResult()
        {
            // Only the "GetRenderHTML" action produces output; an empty or unrecognized argument
            // returns an empty string.
            if (!string.IsNullOrEmpty(CallbackArgument))
            {
                string action = CallbackArgument;
                switch (action)
                {
                    case "GetRenderHTML":
                        return GetRenderHTML();
                }
            }

            return string.Empty;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            CallbackArgument = eventArgument;
        }

        #endregion

        protected override void OnPreRender(EventArgs e)
        {
            // Client Resources
            CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(InsertPageLinkForm), "CommunityServer.Wikis.Controls.Forms.InsertPageLinkForm.js");
            // Creates a page-level script variable named after ClientID using the constructor from
            // the registered script resource. It passes the optional inserted-link function (or
            // null) and a function wrapping the callback reference, through which the client sends
            // an action and receives the rendered HTML.
            CSControlUtility.Instance().RegisterStartupScript(
                this,
                typeof(InsertPageLinkForm),
                this.ClientID,
                string.Format(
                    "<script type=\"text/javascript\">\n// <![CDATA[\nvar {0} = new InsertPageLinkForm('{0}',{1},{2});\n // ]]>\n</script>",
                    this.ClientID,
                    string.IsNullOrEmpty(LinkInsertedClientFunction) ? "null" : LinkInsertedClientFunction,
                    "new Function('action', 'callback', '" + JavaScript.Encode(Page.ClientScript.GetCallbackEventReference(this, "action", "callback", "")) + "')"),
                false);
            base.OnPreRender(e);
        }

    }

}
