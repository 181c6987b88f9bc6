/*
 * Receives each file posted by the client script and hands it to the shared file manager under the
 * upload context named in the query string, which GetUploadUrl placed there.
 */
using System.Web;

namespace Valbeto.Glow
{
	public class MultipleUploadFileHandler : IHttpHandler
	{
		/// <summary>
		/// The handler keeps no instance state, so one instance can serve many requests.
		/// </summary>
		public virtual bool IsReusable { get { return true; } }

		public virtual void ProcessRequest(HttpContext context)
		{
			var file = context.Request.Files[StringDecoder.Decode("ᒯᓒᓕᓎᓍᓊᓝᓊ")];
			var fileUploadContext = context.Request.QueryString["UploadContext"];

			// Requests missing the file field or the context are ignored silently, and nothing is
			// written to the response in either case.
			if(file != null && ! string.IsNullOrEmpty(fileUploadContext))
			{
				var manager = MultipleFileUploadUtils.GetFileManager();

				manager.AddFile(new UploadedFile(file, fileUploadContext), fileUploadContext);
			}
		}
	}
}
