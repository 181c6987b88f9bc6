/*
 * Shows one weblog contact request read-only. Page_Load reads the id query value and loads the
 * request. On first load only, it writes the subject, body, email address and creation date into
 * four literals, HTML-encoding the three text fields.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.ControlPanel.UI;

namespace CommunityServer.ControlPanel.Blogs
{
    public class FeedbackViewer : BaseBlogPage
    {
        protected System.Web.UI.WebControls.Literal TitleLiteral;
        protected System.Web.UI.WebControls.Literal BodyLiteral;
        protected System.Web.UI.WebControls.Literal AuthorLiteral;
        protected System.Web.UI.WebControls.Literal CreationDateLiteral;
        private WeblogContactRequest currentRequest;

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            this.Load += new System.EventHandler(this.Page_Load);
            base.OnInit(e);
        }
        #endregion

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Stays -1 when id is absent or not a number, because the parse failure is swallowed,
            // so no request is loaded.
            int id = -1;
            CSContext ctx = CSContext.Current;

            if (ctx.QueryString["id"] != null)
            {
                try
                {
                    id = int.Parse((this.Context.Request.QueryString["id"]));
                }
                catch { }
            }

            if (id > 0)
                currentRequest = WeblogContactRequests.GetWeblogContactRequest(id);

            // On postback the literals keep the text they were given in view state, so they are
            // filled only on the first request. An unknown id leaves them empty.
            if (!Page.IsPostBack && currentRequest != null)
            {
                TitleLiteral.Text = HttpUtility.HtmlEncode(currentRequest.Subject);
                BodyLiteral.Text = HttpUtility.HtmlEncode(currentRequest.Body);
                AuthorLiteral.Text = HttpUtility.HtmlEncode(currentRequest.EmailAddress);
                CreationDateLiteral.Text = currentRequest.CreationDate.ToString();
            }
        }
    }
}
