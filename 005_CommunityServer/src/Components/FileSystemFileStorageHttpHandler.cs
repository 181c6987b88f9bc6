/*
 * Serves files from the file-system store over HTTP. ProcessRequest splits the request path into
 * store key, folder path and file name, then gets the file from that store's provider. It answers
 * 304 when the client's If-Modified-Since or If-None-Match matches the file's last write time.
 * Otherwise it checks access, sets the content type, caching headers and disposition, and sends
 * the bytes. The ETag it sets is the last write time in ticks, and the If-None-Match check parses
 * that number back.
 */
using System;
using System.IO;
using System.Web;

namespace CommunityServer.Components
{
	/// <summary>
	/// Summary description for FileSystemFileStorageHttpHandler.
	/// </summary>
	public class FileSystemFileStorageHttpHandler : IHttpHandler
	{
		public FileSystemFileStorageHttpHandler()
		{
		}

		public bool IsReusable
		{
			// The handler keeps no per-request state, so one instance can serve many requests.
			get { return true; }
		}

		protected FileSystemFileStorageFile GetFileFromPath(string path)
		{
			// Example: /cs/cfs-filesystemfile.ashx/__key/photos/a/b/x.jpg becomes photos/a/b/x.jpg
			// after the six characters of "__key/" are skipped.
			int tokenPos = path.IndexOf("__key/"); // get past the CFS.ashx part
			if (tokenPos < 0)
			{
				return null;
			}

			path = path.Substring(tokenPos + 6);
			tokenPos = path.IndexOf("/"); // get past the file store part
			if (tokenPos < 0)
			{
				return null;
			}

			// The key is the text before the first slash (photos); the file name is the text after
			// the last slash (x.jpg).
			string fileStoreKey = path.Substring(0, tokenPos);
			tokenPos = path.LastIndexOf("/");
			if (tokenPos < 0)
			{
				return null;
			}

			string fileName = path.Substring(tokenPos + 1);

			// The folder is whatever lies between them. For photos/a/b/x.jpg: 16 minus key 6, name
			// 5 and two slashes leaves 3, so the folder is "a/b". For photos/x.jpg the result is
			// negative and the folder is empty.
			if(path.Length - (fileStoreKey.Length + fileName.Length + 2) <= 0)
				path = string.Empty;
			else
				path = path.Substring(fileStoreKey.Length + 1, path.Length - (fileStoreKey.Length + fileName.Length + 2));

			// Components are decoded only after the split points have been found.
			fileStoreKey = Globals.UrlDecodePathComponent(fileStoreKey);
			fileName = Globals.UrlDecodeFileComponent(fileName);
			path = Globals.UrlDecodePathComponent(path);

			if (!string.IsNullOrEmpty(fileStoreKey) && !string.IsNullOrEmpty(fileName))
			{
				// A key that names no provider, or a provider of another type, leads to null and a
				// 404.
				FileSystemFileStorageProvider provider = CentralizedFileStorageProvider.Instance(fileStoreKey) as FileSystemFileStorageProvider;
				if (provider != null)
				{
					return provider.GetFile(path, fileName) as FileSystemFileStorageFile;
				}
			}
			return null;
		}

		public void ProcessRequest(HttpContext context)
		{
			CSContext csContext = CSContext.Current;

			// Don't allow user token requests.
			csContext.AllowTokenRequests(false);
			
            FileSystemFileStorageFile requestedFile = GetFileFromPath(context.Request.Path);
			if (requestedFile == null)
			{
				context.Response.StatusCode = 404; // not found
				return;
			}

			// HTTP dates carry only whole seconds while file times have sub-second ticks, so an
			// exact comparison would rarely match; one second of slack is allowed.
			const int CachedFileDateCompareBufferSeconds = 1;

			DateTime lastWriteTime = new FileInfo(requestedFile.FullLocalPath).LastWriteTime;
			DateTime requestRequestedWithIfModifiedSince = DateTime.MinValue;
			// A missing or unparsable header leaves DateTime.MinValue, so the date comparison
			// below fails for ordinary file times.
			DateTime.TryParse(context.Request.Headers["If-Modified-Since"] ?? "", out requestRequestedWithIfModifiedSince);

			// Compares the date times from request and file system, allowing a buffer of one second.
			if (Math.Abs(lastWriteTime.ToUniversalTime().Subtract(requestRequestedWithIfModifiedSince.ToUniversalTime()).TotalSeconds) <= CachedFileDateCompareBufferSeconds) // we can send cache
			{
				context.Response.StatusCode = 304; // NotModified
				context.Response.Status = "304 Not Modified";
				return;
			}
			long lastModifiedHeader = 0;
			// The header is read as a plain tick count to match the ETag set below; a value that
			// does not parse as a number is skipped.
			if (long.TryParse(context.Request.Headers["If-None-Match"] ?? "", out lastModifiedHeader))
			{
				requestRequestedWithIfModifiedSince = new DateTime(lastModifiedHeader);
				// Requires exact tick equality, unlike the one-second slack above, because the
				// ETag carries full precision.
				if (lastWriteTime == requestRequestedWithIfModifiedSince)
				{
					context.Response.StatusCode = 304; // NotModified
					context.Response.Status = "304 Not Modified";
					return;
				}
			}

			if (!CentralizedFileStorageProvider.CurrentUserHasAccess(requestedFile.FileStoreKey, requestedFile.Path, requestedFile.FileName))
			{
				context.Response.StatusCode = 403; // forbidden
				return;
			}

			context.Response.ContentType = CommunityServer.Configuration.MimeTypeConfiguration.GetMimeType(requestedFile.FileName);

			context.Response.Cache.SetAllowResponseInBrowserHistory(true);
			context.Response.Cache.SetLastModified(lastWriteTime.ToUniversalTime());
			context.Response.Cache.SetETag(lastWriteTime.Ticks.ToString());
			// Files in stores that have an access validator are marked Private, so shared caches
			// do not keep them; files in other stores are marked Public.
			if (CentralizedFileStorageProvider.HasAccessValidator(requestedFile.FileStoreKey))
			{
				context.Response.Cache.SetCacheability(HttpCacheability.Private);
			}
			else
			{
				context.Response.Cache.SetCacheability(HttpCacheability.Public);
			}

			string contentDisposition;
			// PDFs and generic binary data are sent as downloads; all other types are shown
			// inline.
			if (context.Response.ContentType == "application/pdf" || context.Response.ContentType == "application/octet-stream")
				contentDisposition = "attachment";
			else
				contentDisposition = "inline";


			//***************** Fixing Bug 34014 for Netscape 4.X ********************************************
			if (context.Request.Browser.Browser.IndexOf("Netscape") != -1)
				context.Response.AddHeader("Content-disposition", contentDisposition + "; filename*0*=" + context.Server.UrlEncode(requestedFile.FileName).Replace("+", "%20"));
			else
				context.Response.AddHeader("Content-disposition", contentDisposition + "; filename=" + context.Server.UrlEncode(requestedFile.FileName).Replace("+", "%20"));
			//***************** End Fixing Bug 34014 ***********************************************************


			// This is a UNC path and a TransmitFile always fails (the file length is wrong).
			// Therefore, we need to do some kind of octet stream which is more expensive performance wise.
			if(requestedFile.FullLocalPath.StartsWith(@"\"))
			{
				// The length is the size captured when the file object was built.
				context.Response.AddHeader("Content-Length", requestedFile.ContentLength.ToString("0"));

				using (Stream fileStream = new FileStream(requestedFile.FullLocalPath, FileMode.Open, FileAccess.Read))
				{
					const int chunkSize = 64 * 1024; // 64K
					byte[] buffer = new byte[chunkSize];
					int length;
					// Copies 64 KB at a time and stops early if the client disconnects.
					while ((length = fileStream.Read(buffer, 0, buffer.Length)) > 0)
					{
						if(!context.Response.IsClientConnected)
							break;

						context.Response.OutputStream.Write(buffer, 0, length);
					}
					context.Response.OutputStream.Flush();
					context.Response.Flush();
					context.Response.Close();
					fileStream.Close();
				}
				
			}
			else
				context.Response.TransmitFile(requestedFile.FullLocalPath);
		}
	}
}
