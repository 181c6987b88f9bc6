/*
 * Drives the blog's XML-RPC handlers in process. A SimpleWorkerRequest subclass hands a posted
 * methodCall to the handler, and Post captures the output and parses the methodResponse. One test
 * checks the fault for an unknown user on metaWeblog.newPost. The other starts a local
 * HttpListener as the pingback source page and checks three things: a page linking a different
 * post is refused, the fetch carried the target URL as its Referer, and the refusal was logged
 * through the in-memory provider.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Xml;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using Tests.Core;
using Xunit;

namespace Tests.Blogs
{
	// The blog's XML-RPC endpoints as the site's handlers answer a posted methodCall.
	[Collection("CoreInfrastructure")]
	public class BlogEndpointTests
	{
		/// <summary>
		/// Gives the runtime a POST whose body is fully preloaded, so the handler reads the XML
		/// without any network stream.
		/// </summary>
		private sealed class PostRequest : SimpleWorkerRequest
		{
			private readonly byte[] _body;
			private readonly string _root;

			public PostRequest(string root, string body, TextWriter output)
				: base("/", root, "blogs/metablog.ashx", "", output)
			{
				_body = Encoding.UTF8.GetBytes(body);
				_root = root;
			}

			/// <summary>
			/// The leading slash is trimmed because Path.Combine would treat a rooted path as
			/// absolute and drop the site root.
			/// </summary>
			public override string MapPath(string virtualPath) { return Path.Combine(_root, virtualPath.TrimStart('/')); }

			public override string GetHttpVerbName() { return "POST"; }
			public override byte[] GetPreloadedEntityBody() { return _body; }
			public override bool IsEntireEntityBodyIsPreloaded() { return true; }

			public override string GetKnownRequestHeader(int index)
			{
				// The length is the UTF-8 byte count, not the string length, so bodies with
				// non-ASCII characters still declare the right size.
				if (index == HeaderContentLength)
					return _body.Length.ToString();
				return index == HeaderContentType ? "text/xml" : base.GetKnownRequestHeader(index);
			}
		}

		/// <summary>Posts the methodCall to the handler as the site does and reads the methodResponse.</summary>
		private static XmlDocument Post(CoreSite site, IHttpHandler handler, string methodCall, User user = null)
		{
			StringWriter output = new StringWriter();
			HttpContext context = new HttpContext(new PostRequest(site.Root, methodCall, output));
			// This is set before the handler runs, so code reading the static HttpContext.Current
			// sees this request.
			HttpContext.Current = context;
			if (user != null)
			{
				// A user is attached only when the test passes one; settings ID 1 gives the
				// request a site settings object.
				CSContext.Current.SiteSettings = new SiteSettings { SettingsID = 1 };
				CSContext.Current.User = user;
			}
			handler.ProcessRequest(context);
			// Flushing moves buffered response output into the StringWriter before it is read.
			context.Response.Flush();
			string text = output.ToString();
			XmlDocument doc = new XmlDocument();
			// Anything written before the XML declaration is skipped. With no declaration, IndexOf
			// returns -1, Substring throws and the test fails.
			doc.LoadXml(text.Substring(text.IndexOf("<?xml")));
			return doc;
		}

		private static string Fault(XmlDocument response, string member)
		{
			// This selects the named member of the fault struct. A response without a fault yields
			// a null node and a NullReferenceException.
			return response.SelectSingleNode("/methodResponse/fault/value/struct/member[name='" + member + "']/value").InnerText;
		}

		[Fact]
		public void MetaWeblogNewPostFromUnknownUserAnswersFault()
		{
			using (CoreSite site = new CoreSite())
			{
				// The five params follow metaWeblog.newPost: blog id, user name, password, post
				// struct and publish flag. No test providers are installed and no user is attached
				// here.
				XmlDocument response = Post(site, new MetaWeblog(),
					"<?xml version=\"1.0\"?><methodCall><methodName>metaWeblog.newPost</methodName><params>" +
					"<param><value><string>myblog</string></value></param>" +
					"<param><value><string>nobody</string></value></param>" +
					"<param><value><string>wrong</string></value></param>" +
					"<param><value><struct>" +
					"<member><name>title</name><value><string>Hello</string></value></member>" +
					"<member><name>description</name><value><string>&lt;p&gt;Body&lt;/p&gt;</string></value></member>" +
					"<member><name>dateCreated</name><value><dateTime.iso8601>20080101T10:00:00</dateTime.iso8601></value></member>" +
					"<member><name>categories</name><value><array><data><value>News</value></data></array></value></member>" +
					"</struct></value></param>" +
					"<param><value><boolean>1</boolean></value></param>" +
					"</params></methodCall>");

				Assert.Equal("0", Fault(response, "faultCode"));
				Assert.Equal("User does not exist", Fault(response, "faultString"));
			}
		}

		[Fact]
		public void PingbackFromAPageNotLinkingThePostIsRefused()
		{
			string referer = null;
			// This listener serves the pingback source page; its port is fixed, so it must be free
			// when the test runs.
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:8131/");
			listener.Start();
			ThreadPool.QueueUserWorkItem(delegate
			{
				HttpListenerContext request;
				// GetContext throws once the listener is closed, which ends the worker quietly if
				// no request arrived.
				try { request = listener.GetContext(); } catch (System.Exception) { return; }
				referer = request.Request.Headers["Referer"];
				// The page links post 13 rather than the targeted post 12, so the handler finds no
				// link to its target.
				byte[] page = Encoding.UTF8.GetBytes("<html><head><title>Elsewhere</title></head><body>" +
					"<a href=\"http://127.0.0.1/blogs/myblog/archive/2008/01/02/13.aspx\">another post</a></body></html>");
				request.Response.ContentType = "text/html";
				request.Response.OutputStream.Write(page, 0, page.Length);
				request.Response.Close();
			});
			using (CoreSite site = new CoreSite())
			{
				BlogTestData.Start(site);
				try
				{
					// Post 12, dated 2008-01-02 in section 3, is what the target URL
					// .../2008/01/02/12.aspx resolves to through the weblogpostId pattern that
					// BlogTestData.Start adds.
					BlogTestData.Posts[12] = new WeblogPost { PostID = 12, SectionID = 3, Section = BlogTestData.Blog, Subject = "Hello", UserTime = new System.DateTime(2008, 1, 2) };

					XmlDocument response = Post(site, new PingBack(),
						"<?xml version=\"1.0\"?><methodCall><methodName>pingback.ping</methodName><params>" +
						"<param><value><string>http://127.0.0.1:8131/elsewhere.html</string></value></param>" +
						"<param><value><string>http://127.0.0.1/blogs/myblog/archive/2008/01/02/12.aspx</string></value></param>" +
						"</params></methodCall>", new User { Username = "Anonymous" });

					// Fault code 17 marks the refusal, and the captured Referer shows the handler
					// sent the target URL with its fetch.
					Assert.Equal("17", Fault(response, "faultCode"));
					Assert.Equal("http://127.0.0.1/blogs/myblog/archive/2008/01/02/12.aspx", referer);
					// The first log entry was written through
					// CommonTestProvider.WriteEventLogEntry.
					Assert.Contains("couldn't find a relevant link", BlogTestData.Log[0].Message);
				}
				finally
				{
					// Clearing the per-process providers makes later tests load them from config
					// again. Closing the listener also releases a worker still blocked in
					// GetContext.
					BlogTestData.Use(null, null);
					listener.Close();
				}
			}
		}
	}
}
