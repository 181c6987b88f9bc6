/*
 * Static helpers for pages in the current HTTP request: the application path, the current page's
 * file name, and HTML-encoded display text with optional hyperlinks.
 */
namespace TelleMex.SingleUserBlog.UI
{
    using System;
    using System.Text.RegularExpressions;
    using System.Web;

    public class PageHelper
    {
        private PageHelper() { }
        /// <summary>
        /// Returns an empty string for an application at the site root, so that AppPath +
        /// "/Page.aspx" never produces a double slash. Otherwise it returns the virtual path, such
        /// as '/blog'.
        /// </summary>
        public static string AppPath
        {
            get { 
                if(HttpContext.Current.Request.ApplicationPath == "/")
                    return string.Empty;
                else
                    return HttpContext.Current.Request.ApplicationPath; 
            }
        }

        public static string GetPageName()
        {
            // Strips everything up to and including the last '/'; for example,
            // '/blog/Posts/Post.aspx' gives 'Post.aspx'.
            return HttpContext.Current.Request.FilePath.Remove(0, HttpContext.Current.Request.FilePath.LastIndexOf("/") + 1);
        }

        public static string DisplayText(object obj)
        {
            return DisplayText(obj, false);
        }

        public static string DisplayText(object obj, bool enableHyperlinks)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            else
            {
                // Encodes first so characters like '<' show as text, then turns
                // Environment.NewLine sequences into <br /> tags. Line breaks that differ from
                // Environment.NewLine are left as they are.
                string text = HttpContext.Current.Server.HtmlEncode(obj.ToString()).Replace(Environment.NewLine, "<br />");
                if(enableHyperlinks)
                    text = EnableUrls(text);
                return text;
            }
        }

        public static string MakeUrl(string textToDisplay, object url)
        {
            if (textToDisplay == string.Empty)
                return string.Empty;
            
            if (url == null || url.ToString().Length == 0)
                return textToDisplay;

            string urlStr = url.ToString();
            if (!urlStr.StartsWith("http://"))
                return textToDisplay;

            return String.Format("<a href=\"{0}\">{1}</a>",urlStr, textToDisplay);
        }

        public static string EnableUrls(string text)
        {
            // Inside the brackets, '&amp;' adds the characters &, a, m, p and ; to the class, so
            // HTML-encoded ampersands coming from DisplayText stay within a match.
            string regEx = @"(http|ftp|https):\/\/[\w]+(.[\w]+)([\w\-\.,@?^=%&amp;:/~\+#]*[\w\-\@?^=%&amp;/~\+#])";
            MatchCollection matches = 
                Regex.Matches(text, regEx, RegexOptions.IgnoreCase | RegexOptions.Compiled);

            foreach (Match match in matches)
            {
                text = 
                    text.Replace(match.ToString(), "<a target=\"_new\" href=\"" + match.ToString() + "\">" + match.ToString() + "</a>");
            }
            return text;
        }
    }
}
