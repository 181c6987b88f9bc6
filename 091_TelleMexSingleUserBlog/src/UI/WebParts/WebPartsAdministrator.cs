/*
 * Instantiates a page from its virtual path, runs it with output discarded, and reads or deletes
 * its web parts from a PreLoad handler, once the page's WebPartManager exists.
 */
namespace TelleMex.SingleUserBlog.UI.WebParts
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls.WebParts;
	using System.Web.UI;
	using System.Web.Compilation;
	using System.IO;

	public static class WebPartsAdministrator
	{
		public static WebPartCollection GetWebParts(string path, HttpContext context)
		{
			Page page = (Page)BuildManager.CreateInstanceFromVirtualPath(path, typeof(Page));
			WebPartCollection webParts = null;

			page.PreLoad += delegate(object sender, EventArgs e)
			{
				WebPartManager webPartManager = WebPartManager.GetCurrentWebPartManager(page);
				webParts = webPartManager.WebParts;
			};

			ExecutePage(page, path, context);

			// This is null if the page failed before PreLoad, since ExecutePage swallows
			// exceptions.
			return webParts;
		}

		private static void ExecutePage(Page page, string path, HttpContext context)
		{
			string oldPath = context.Request.Path;

			// The path is rewritten so the page runs as if requested directly, then restored for
			// the calling request.
			context.RewritePath(path);

			try
			{
				// TextWriter.Null drops the rendered HTML. With false, the QueryString and Form
				// collections are cleared for the page.
				context.Server.Execute(page, System.IO.TextWriter.Null, false);
			}
			catch
			{
			}

			context.RewritePath(oldPath);
		}

		public static void DeleteWebPart(string path, string ID, HttpContext context)
		{
			Page page = (Page)BuildManager.CreateInstanceFromVirtualPath(path, typeof(Page));

			page.PreLoad += delegate(object sender, EventArgs e)
			  {
				  WebPartManager webPartManager = WebPartManager.GetCurrentWebPartManager(page);
				  WebPart webPart = webPartManager.WebParts[ID];

				  webPartManager.DeleteWebPart(webPart);
			  };

			ExecutePage(page, path, context);
		}
	}
}
