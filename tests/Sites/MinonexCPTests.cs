using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Tests.Sites
{
    /// <summary>
    /// The control panel site (035) started as the README starts it (web/MinonexCP/start.sh), its login
    /// screen filled in and sent. The provisioning engine that checks logins is not here.
    /// </summary>
    public class MinonexCPTests : IDisposable
    {
        const string Url = "http://127.0.0.1:8036/login/Login.aspx";
        static readonly string Site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "web", "MinonexCP"));
        readonly CookieContainer cookies = new CookieContainer();

        public MinonexCPTests() { Script("start.sh"); }

        public void Dispose() { Script("stop.sh"); }

        static void Script(string name)
        {
            ProcessStartInfo info = new ProcessStartInfo("bash", Path.Combine(Site, name));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process p = Process.Start(info))
            {
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, "MinonexCP/" + name + " failed");
            }
        }

        HttpWebResponse Ask(string url, string form)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 120000;
            request.CookieContainer = cookies;
            request.AllowAutoRedirect = false;
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] body = Encoding.ASCII.GetBytes(form);
                using (Stream s = request.GetRequestStream())
                    s.Write(body, 0, body.Length);
            }
            return (HttpWebResponse)request.GetResponse();
        }

        string Send(string form)
        {
            using (HttpWebResponse response = Ask(Url, form))
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                return reader.ReadToEnd();
            }
        }

        // Answers the engine calls of a login the way the engine (not here) does when it accepts a site's administrator.
        static void AnswerAsEngine(IAsyncResult call)
        {
            HttpListener engine = (HttpListener)call.AsyncState;
            try
            {
                HttpListenerContext context = engine.EndGetContext(call);
                engine.BeginGetContext(AnswerAsEngine, engine);
                string name = context.Request.Headers["SOAPAction"].Trim('"').Substring(global::Minonex.Client.ProvEngineSoap.NS.Length);
                string result = name == "VerifyLogin" ? "<role>Customer</role><OUID>5</OUID><user>admin</user>"
                    : name == "GetSiteInfo" ? "<Site><Name>example.test</Name></Site><Services />" : "<IsGracePeriod>false</IsGracePeriod>";
                byte[] answer = Encoding.UTF8.GetBytes("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><" + name
                    + "Response xmlns=\"" + global::Minonex.Client.ProvEngineSoap.NS + "\"><" + name + "Result>" + result + "</" + name + "Result></" + name
                    + "Response></soap:Body></soap:Envelope>");
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
            catch (Exception) { } // the test closed the listener (an exception here would end the test run)
        }

        [Fact]
        public void LoginScreenRefusesAWrongPassword()
        {
            string page = Send(null);
            string form = "";
            foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
                form += hidden.Groups[1].Value + "=" + HttpUtility.UrlEncode(hidden.Groups[2].Value) + "&";
            string box = Regex.Match(page, "name=\"(\\w+)\\$password\" id=\"\\w+\" />").Groups[1].Value;
            Assert.NotEqual("", box);
            form += HttpUtility.UrlEncode(box + "$username") + "=admin&" + HttpUtility.UrlEncode(box + "$password") + "=wrong&"
                + HttpUtility.UrlEncode(box + "$language") + "=en&" + HttpUtility.UrlEncode(box + "$login") + "=login";

            // The login asks the engine, which cannot be reached: the login screen comes back with the reason
            // on its error line, and no login ticket is given.
            string answer = Send(form);
            Assert.Contains("<span class=\"error\">Connection refused</span>", answer);
            Assert.Contains("$password", answer);
            foreach (Cookie cookie in cookies.GetCookies(new Uri(Url)))
                Assert.Equal("ASP.NET_SessionId", cookie.Name);
        }

        [Fact]
        public void AcceptedLoginOpensTheStartOfItsRole()
        {
            using (HttpListener engine = new HttpListener())
            {
                engine.Prefixes.Add("http://127.0.0.1:8035/");
                engine.Start();
                engine.BeginGetContext(AnswerAsEngine, engine);
                using (HttpWebResponse login = Ask(Url + "?username=admin&password=right", null))
                    Assert.Equal("/", new Uri(new Uri(Url), login.Headers["Location"]).AbsolutePath);
                // Global turns the login's ticket into its roles; the site's start page sends each role to its pages.
                using (HttpWebResponse start = Ask("http://127.0.0.1:8036/", null))
                    Assert.Equal("/siteadmin/", new Uri(new Uri(Url), start.Headers["Location"]).AbsolutePath);
                // The site administrator's start page works on the login's own site.
                using (HttpWebResponse home = Ask("http://127.0.0.1:8036/siteadmin/", null))
                using (StreamReader reader = new StreamReader(home.GetResponseStream()))
                    Assert.Contains("/siteadmin/logs/actionlog_list.aspx", reader.ReadToEnd());
            }
        }
    }
}
