using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Controls
{

    /// <summary>
    /// This action redirects the user to the URL stored in the CSContext if present for navigation issues at the end of wizards and other processes
    /// </summary>

    public class GoToReferralUrlAction : ActionBase
    {
        /// <summary>
        /// Execute the action itself
        /// </summary>
        /// <param name="sender">The calling control that issues the event, typically the parent or button that the event is provided for</param>
        /// <param name="parameter">The event argument to execute the action with</param>

        public override void Execute(System.Web.UI.Control sender, object parameter)
        {
            // Nothing happens when there is no return URL. The caller's own flow then continues
            // without a redirect.
            CommunityServer.Components.CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
            if (!String.IsNullOrEmpty(csContext.ReturnUrl))
            {
                // Return URLs pointing at messages, logout, password change or forgotten-password
                // pages are never followed. Returning to them after a wizard would repeat a
                // one-off step.
                bool isBlackListedUrl = (csContext.ReturnUrl.IndexOf("MessageID") > -1)
                    || (csContext.ReturnUrl.IndexOf(Globals.GetSiteUrls().Logout) > -1)
                    || (csContext.ReturnUrl.IndexOf("ChangePassword") > -1)
                    || (csContext.ReturnUrl.IndexOf("EmailForgottenPassword") > -1);

                // The redirect happens only when the URL passes both the blacklist check and the
                // local-URL check.
                if (!isBlackListedUrl && IsLocalUrl(csContext.ReturnUrl))
                {
                    CSControlUtility.Instance().LeaveSecureConnection(csContext.ReturnUrl, this.Context);
                }
            }
        }

        private bool IsLocalUrl(string url)
        {
            // Any control character, such as a tab or newline inside the URL, rejects the URL
            // outright.
            string value = url.Trim();
            foreach (char c in value)
            {
                if (Char.IsControl(c))
                    return false;
            }

            Uri absolute;
            // An absolute URL counts as local only when it uses http or https and its host matches
            // this request's host, ignoring case.
            if (Uri.TryCreate(value, UriKind.Absolute, out absolute))
            {
                return (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps)
                    && String.Equals(absolute.Host, this.Context.Request.Url.Host, StringComparison.OrdinalIgnoreCase);
            }

            // A relative URL is rejected when it starts with a double slash or backslash mix,
            // because browsers read these as pointing to another host. A colon is checked against
            // the first '/', '?' or '#' to catch scheme-like prefixes.
            return !(value.StartsWith("//") || value.StartsWith("\\\\") || value.StartsWith("/\\") || value.StartsWith("\\/"))
                && value.IndexOf(':') < 0 || value.IndexOf(':') > value.IndexOfAny(new char[] { '/', '?', '#' }) && value.IndexOfAny(new char[] { '/', '?', '#' }) >= 0
                && !(value.StartsWith("//") || value.StartsWith("\\\\") || value.StartsWith("/\\") || value.StartsWith("\\/"));
        }
    }

}
