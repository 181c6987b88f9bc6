/*
 * Starts each web program with its own start.sh, asks it for one page over HTTP, stops it with
 * stop.sh, and then checks the page text. Serve wraps the whole cycle. While nginx answers 502 it
 * keeps retrying, and any other answer, error pages included, is returned as text. stop.sh runs in
 * a finally block, so a site is stopped even when its request fails. The tests differ only in site
 * folder, port, query and the text they expect, so a site that needs another setup gets it before
 * Serve is called.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Xunit;

namespace Tests.Sites
{
    /// <summary>
    /// Each web program started as the README starts it (web/SITE/start.sh: fastcgi-mono-server4
    /// behind nginx on 127.0.0.1), asked for a page, and stopped again.
    /// </summary>
    public class SiteStartTests
    {
        /// <summary>
        /// Resolves to the web folder three levels above the test binaries folder, the one that
        /// holds each site's start.sh and stop.sh.
        /// </summary>
        static readonly string Web = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "web"));

        /// <summary>
        /// Runs the site's script through bash and blocks until it exits. Standard output is read
        /// to the end before WaitForExit, so a script that prints a lot cannot stall on a full
        /// pipe. A non-zero exit fails the test.
        /// </summary>
        static void Script(string site, string name)
        {
            ProcessStartInfo info = new ProcessStartInfo("bash", Path.Combine(Web, site, name));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process p = Process.Start(info))
            {
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, site + "/" + name + " failed");
            }
        }

        static string Serve(string site, string url, string referer = null)
        {
            Script(site, "start.sh");
            try
            {
                // Tries up to 31 times, sleeping one second after each failed try. A WebException
                // that carries no response, such as a refused connection while nginx is still
                // starting, is retried the same way as a 502.
                for (int i = 0; ; i++)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.Timeout = 120000;
                    if (referer != null)
                        request.Referer = referer;
                    try
                    {
                        using (WebResponse response = request.GetResponse())
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                            return reader.ReadToEnd();
                    }
                    catch (WebException e)
                    {
                        // ASP.NET error pages, for example a 500 carrying a stack trace, arrive as
                        // a WebException with a response. Their body is returned as the page, and
                        // the community site test relies on that.
                        HttpWebResponse error = e.Response as HttpWebResponse;
                        // nginx answers 502 until the FastCGI server takes connections
                        if (error != null && error.StatusCode != HttpStatusCode.BadGateway)
                            using (StreamReader reader = new StreamReader(error.GetResponseStream()))
                                return reader.ReadToEnd();
                        if (i == 30)
                            throw;
                        System.Threading.Thread.Sleep(1000);
                    }
                }
            }
            finally
            {
                // Runs on success, on error and on the final rethrow alike, so the next test can
                // reuse the port.
                Script(site, "stop.sh");
            }
        }

        [Fact]
        public void SingleUserBlogShowsItsFrontPage()
        {
            Assert.Contains("Single User Blog", Serve("SingleUserBlog", "http://127.0.0.1:8091/Default.aspx"));
        }

        [Fact]
        public void CommunitySiteStartsThroughGlobalAndStopsAtItsDatabase()
        {
            // No database here: Global's Application_Start loads the SQL data provider (008), whose
            // first query fails to connect.
            string page = Serve("CommunityServer", "http://127.0.0.1:8081/");
            // The page is the error page, whose stack trace names the startup method, the provider
            // type and the SQL exception type.
            Assert.Contains("CommunityServer.Global.Application_Start", page);
            Assert.Contains("CommunityServer.Data.SqlCommonDataProvider", page);
            Assert.Contains("System.Data.SqlClient.SqlException", page);
        }

        [Fact]
        public void HostingWebServicesDescribeTheirOperations()
        {
            string wsdl = Serve("HostingWS", "http://127.0.0.1:8040/hostingws.asmx?wsdl");
            Assert.Contains("ExportSite", wsdl);
            Assert.Contains("UpdateLicense", wsdl);
        }

        [Fact]
        public void FileManagerListsTheSiteFolder()
        {
            // A fresh folder under the temp path holding one file and one subfolder, both of which
            // the listing must show.
            string root = Path.Combine(Path.GetTempPath(), "fmweb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "docs"));
            File.WriteAllText(Path.Combine(root, "index.html"), "hello");
            // FSTRoot carries the escaped folder path, and the root of the same site is sent as
            // the Referer.
            string page = Serve("FMWeb", "http://127.0.0.1:8086/FileManager.aspx?SID=test&FSTRoot=" + Uri.EscapeDataString(root) +
                "&ADPath=&w3svc=0&ftp=0&FileManagerAction=FOLDEROP", "http://127.0.0.1:8086/");
            Assert.Contains("index.html", page);
            Assert.Contains("docs", page);
        }
    }
}
