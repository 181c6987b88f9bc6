using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.CP.Lib;

namespace Minonex.CP.common.widgets
{
	/// <summary>
	/// The status of an engine job a page started (its id "ueid" in the address, ISPAdminGlobals.RedirectToAsyncStatusPage):
	/// while the engine has not finished it the table says so and the page asks again every few seconds;
	/// once it is done the browser goes on to the page named "returnUrl" (to "failUrl", when given, if the job failed).
	/// </summary>
	public class AsyncStatusTable : WebControl
	{
		private const int RefreshSeconds = 5;

		public AsyncStatusTable() : base(HtmlTextWriterTag.Div)
		{
			CssClass = "async-status";
		}

		private static HttpRequest Request
		{
			get { return HttpContext.Current.Request; }
		}

		/// <summary>This status page's own address (with its job), for the page's history trail.</summary>
		public string HistoryURL
		{
			get { return Request.RawUrl; }
		}

		protected override void OnPreRender(System.EventArgs e)
		{
			string job = Request.QueryString["ueid"];
			string returnUrl = Request.QueryString["returnUrl"];
			string failUrl = Request.QueryString["failUrl"];
			bool done;
			try
			{
				done = job != null && ConnectionManager.CurrentProvEngine().CheckCompletion(job);
			}
			catch (Minonex.WVH.SDPException)
			{
				if (failUrl == null)
					throw;
				HttpContext.Current.Response.Redirect(failUrl, true);
				return;
			}
			if (done)
			{
				if (returnUrl != null)
					HttpContext.Current.Response.Redirect(returnUrl, true);
				Controls.Add(new LiteralControl(HtmlUtil.Encode(Minonex.Lib.UI.I18N.GlobalStrings.GetString("The task is done."))));
			}
			else
			{
				Controls.Add(new LiteralControl(HtmlUtil.Encode(Minonex.Lib.UI.I18N.GlobalStrings.GetString("The task is running..."))));
				LiteralControl refresh = new LiteralControl("<meta http-equiv=\"refresh\" content=\"" + RefreshSeconds + "\" />");
				if (Page.Header != null)
					Page.Header.Controls.Add(refresh);
				else
					Controls.Add(refresh);
			}
			base.OnPreRender(e);
		}
	}
}
