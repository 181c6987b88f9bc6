using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI
{
	/// <summary>
	/// A page of the panel shown without a login (login, time-out, password hint pages): a whole HTML
	/// document with the page's style sheets and title, its form with an error line and the content
	/// the page class builds in RenderForm (SetHtml).
	/// </summary>
	public class BaseWebForm : Page
	{
		private HtmlForm form;
		private Label errorLabel;
		private PlaceHolder content;

		/// <summary>Addresses of the style sheets the page links.</summary>
		public ArrayList CssFiles = new ArrayList();

		/// <summary>The browser window's title.</summary>
		public string BrowserTitle = "";

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		/// <summary>The web application's address (its virtual path, without a trailing "/"); pages ask for it in their constructors.</summary>
		public string GetApplicationPath()
		{
			return System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/');
		}

		/// <summary>Builds the page's content (SetHtml); a page without own content shows none.</summary>
		public virtual void RenderForm() { }

		protected override void CreateChildControls()
		{
			form = new HtmlForm();
			form.ID = "mainform";
			errorLabel = new Label();
			errorLabel.CssClass = "error";
			errorLabel.Visible = false;
			content = new PlaceHolder();
			form.Controls.Add(errorLabel);
			form.Controls.Add(content);
			Controls.Add(form);
			RenderForm();
		}

		protected override void OnLoad(EventArgs e)
		{
			EnsureChildControls();
			base.OnLoad(e);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<html><head><title>" + HtmlUtil.Encode(BrowserTitle) + "</title>");
			foreach (string css in CssFiles)
				writer.Write("<link rel=\"stylesheet\" type=\"text/css\" href=\"" + HtmlUtil.Encode(css) + "\" />");
			writer.Write("</head><body>");
			base.Render(writer);
			writer.Write("</body></html>");
		}

		/// <summary>Shows the given content as the page's content.</summary>
		public void SetHtml(Html html)
		{
			EnsureChildControls();
			content.Controls.Clear();
			content.Controls.Add(html);
		}

		/// <summary>Shows a message on the error line of the page.</summary>
		public void SetErrorMessage(string message)
		{
			EnsureChildControls();
			errorLabel.Text = message;
			errorLabel.Visible = true;
		}

		/// <summary>Shows the page's message and what went wrong.</summary>
		public void SetErrorMessage(string message, Exception exception)
		{
			SetErrorMessage(new ErrorHandler(Severity.Error, message, exception).getMessage());
		}
	}
}
