/*
 * Reads UrlMappings.xml from App_Data and redirects the request to the mappedUrl of the first
 * UrlMapping whose url attribute is a prefix of the requested address. If the file is missing or
 * nothing matches, nothing is written.
 */
using System;
using System.Xml;
using System.IO;
using System.Web;

namespace TelleMex.SingleUserBlog.UI
{
    public class Redirector : IHttpHandler
    {
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            string filePath = context.Server.MapPath("~/App_Data/UrlMappings.xml");
            if (File.Exists(filePath))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);

                // This bare Control exists only so that ResolveUrl can expand a leading ~; for
                // example, ~/old in an application at /blog becomes /blog/old.
                System.Web.UI.Control control = new System.Web.UI.Control();

                string currentUrl = context.Request.RawUrl.ToLower();
                XmlNodeList nodes = doc.DocumentElement.SelectNodes("//UrlMapping");
                for (int i = 0; i < nodes.Count; i++)
                {
                    string url = control.ResolveUrl(nodes[i].Attributes["url"].Value).ToLower();

                    // Both sides are lowercased, so /Blog/Old/post.aspx matches /blog/old.
                    // Redirect(string) ends the response, so later entries are not checked once
                    // one matches.
                    if (currentUrl.StartsWith(url))
                    {
                        string newUrl = nodes[i].Attributes["mappedUrl"].Value;
                        context.Response.Redirect(newUrl);
                    }
                }
            }
        }

        private void Write(HttpContext context, string s)
        {
            context.Response.Write(context.Server.HtmlEncode(s) + "<br />");
        }
    }
}
