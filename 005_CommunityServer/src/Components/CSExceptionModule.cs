using CommunityServer;
using CommunityServer.Components;
using System.Xml;
using System.Web;
using System.Web.UI.HtmlControls;

namespace CommunityServer.Components
{
    public class CSExceptionModule : ICSModule
	{
		/// <summary>
		/// Create a new instance of the CSExceptionModule.
		/// </summary>
		public CSExceptionModule()
		{
		}

		/// <summary>
		/// Called on CSApplication start.
		/// </summary>
		/// <param name="csa">The CSApplication object.</param>
		/// <param name="node">The XmlNode that represents the modules configuration element.</param>
		public void Init(CSApplication csa, XmlNode node)
		{
			csa.CSException += new CSExceptionHandler(csa_CSException);
		}

		/// <summary>
		/// This is an instance method bound in Init to the CSExceptionHandler
		/// to handle all CSExceptions that bubble off the stack trace unhandled.
		/// </summary>
		/// <param name="csEx"></param>
		/// <param name="e"></param>
		private void csa_CSException(CSException csEx, CSEventArgs e)
		{
			CSContext cntx = CSContext.Current;

			// UnknownError is left alone so an unclassified failure falls through to other
			// handlers; the redirect also needs a live web request, since background work has no
			// response to send.
			if (csEx.ExceptionType != CSExceptionType.UnknownError && cntx.IsWebRequest)
				RedirectToMessage(cntx.Context, csEx);
		}


        /// <summary>
        /// Redirects the browser to the message page with
        /// the exception type as a paramter
        /// </summary>
        /// <param name="context"></param>
        /// <param name="exception"></param>
		private static void RedirectToMessage(HttpContext context ,CSException exception)
		{
				// Modal requests go to the modal message page so the message shows inside the
				// dialog, not as a full page.
				if (CSContext.Current.IsModal)
				{
					// Passing true ends the response at once, so nothing after the redirect runs
					// for this request.
					context.Response.Redirect (Globals.GetSiteUrls().ModalMessage (exception.ExceptionType), true);

				}
				else
				{
					context.Response.Redirect (Globals.GetSiteUrls().Message (exception.ExceptionType), true);
				}
		}

    }
}
