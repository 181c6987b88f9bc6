/*
 * Checks TRequest.GetSafePageText against a one-shot local HttpListener: the page text comes back
 * and the given referer is sent. A port with nothing listening yields null instead of an
 * exception.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Valbeto.Common.Components;
using Xunit;

namespace Tests.Valbeto
{
    public class RequestTests
    {
        private static int FreePort()
        {
            // Port 0 lets the OS choose a free port, which is released again so the HTTP listener
            // can bind it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void PageTextIsFetchedWithTheRefererGiven()
        {
            int port = FreePort();
            string prefix = "http://127.0.0.1:" + port + "/";
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                string referer = null;
                // The server thread answers exactly one request and records its Referer header.
                Thread server = new Thread(() =>
                {
                    HttpListenerContext ctx = listener.GetContext();
                    referer = ctx.Request.Headers["Referer"];
                    byte[] body = Encoding.UTF8.GetBytes("<html><title>Post</title>links to http://blog/post/1</html>");
                    ctx.Response.ContentType = "text/html; charset=utf-8";
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                });
                server.Start();

                string text = TRequest.GetSafePageText(prefix + "page", "http://blog/post/1");

                // Joining, for up to 5 seconds, makes the thread's referer write visible before
                // the asserts.
                server.Join(5000);
                Assert.Contains("http://blog/post/1", text);
                Assert.Equal("http://blog/post/1", referer);
            }
        }

        [Fact]
        public void UnreachablePageGivesNoText()
        {
            // Nothing listens on the port just freed, so the fetch fails and the method returns
            // null.
            Assert.Null(TRequest.GetSafePageText("http://127.0.0.1:" + FreePort() + "/", null));
        }
    }
}
