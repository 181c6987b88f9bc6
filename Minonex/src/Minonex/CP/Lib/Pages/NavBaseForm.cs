using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;

namespace Minonex.CP.Lib.Pages
{
	/// <summary>
	/// Base of the panel's pages: the page builds its form, an error line and a content area, and the
	/// page class fills the content in RenderForm (SetHtml); HelpId names the help topic of the page.
	/// </summary>
	public class NavBaseForm : Page
	{
		private HtmlForm form;
		private Label errorLabel;
		private PlaceHolder content;
		private PlaceHolder toolbarArea;
		private Label pageName;

		public string HelpId;

		/// <summary>The page's form posts files (enctype multipart/form-data).</summary>
		public bool IsMultipart;

		/// <summary>Session key of a message kept for the next page shown (SetSessionErrorMessage).</summary>
		private const string SessionErrorKey = "errorMessage";

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		/// <summary>Builds the page's content (SetHtml); a page without own content shows none.</summary>
		public virtual void RenderForm() { }

		/// <summary>
		/// Pages that take arguments in their address read them here (into LoginLevelData or fields),
		/// before the page is built; the base page takes none.
		/// </summary>
		protected virtual void ReadQueryString()
		{
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			ReadQueryString();
		}

		protected override void CreateChildControls()
		{
			form = new HtmlForm();
			form.ID = "mainform";
			errorLabel = new Label();
			errorLabel.CssClass = "error";
			errorLabel.Visible = false;
			content = new PlaceHolder();
			toolbarArea = new PlaceHolder();
			pageName = new Label();
			pageName.CssClass = "pageName";
			form.Controls.Add(pageName);
			form.Controls.Add(toolbarArea);
			form.Controls.Add(errorLabel);
			form.Controls.Add(content);
			Controls.Add(form);
			// A message a previous page kept for this one (SetSessionErrorMessage, failed list sources).
			System.Web.SessionState.HttpSessionState session = Context == null ? null : Context.Session;
			if (session != null && session[SessionErrorKey] != null)
			{
				SetErrorMessage((string)session[SessionErrorKey]);
				session.Remove(SessionErrorKey);
			}
			RenderForm();
		}

		protected override void OnLoad(EventArgs e)
		{
			EnsureChildControls();
			base.OnLoad(e);
		}

		protected override void OnPreRender(EventArgs e)
		{
			EnsureChildControls();
			pageName.Text = HtmlUtil.Encode(Globals.PageNameValue);
			if (IsMultipart)
				form.Enctype = "multipart/form-data";
			base.OnPreRender(e);
		}

		/// <summary>Shows the toolbar of the object the page is about above the content.</summary>
		public void SetDiveInToolbar(WebControl toolbar)
		{
			EnsureChildControls();
			toolbarArea.Controls.Clear();
			toolbarArea.Controls.Add(toolbar);
		}

		/// <summary>Shows the given content as the page's content.</summary>
		public void SetHtml(Html html)
		{
			content.Controls.Clear();
			content.Controls.Add(html);
		}

		/// <summary>The provisioning engine of the session.</summary>
		protected Minonex.WVH.IProvEngineConn ProvEngine
		{
			get { return Minonex.CP.ConnectionManager.CurrentProvEngine(); }
		}

		/// <summary>Shows the page's message and what went wrong.</summary>
		public void SetErrorMessage(string message, Exception exception)
		{
			SetErrorMessage(new ErrorHandler(Severity.Error, message, exception).getMessage());
		}

		/// <summary>Keeps the message (and what went wrong) for the next page shown, e.g. after a redirect.</summary>
		public void SetSessionErrorMessage(string message, Exception exception)
		{
			Session[SessionErrorKey] = new ErrorHandler(Severity.Error, message, exception).getMessage();
		}

		/// <summary>Shows what went wrong.</summary>
		public void SetErrorMessage(Exception exception)
		{
			SetErrorMessage(new ErrorHandler(Severity.Error, "", exception).getMessage().Trim());
		}

		/// <summary>Shows a message on the error line of the page.</summary>
		public void SetErrorMessage(string message)
		{
			EnsureChildControls();
			errorLabel.Text = message;
			errorLabel.Visible = true;
		}
	}
}
