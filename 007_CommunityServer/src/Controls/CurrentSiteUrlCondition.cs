using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Controls
{
    /// <summary>
    /// True when the current rewritten URL name matches SiteUrlName, either as is or with its
    /// extension removed.
    /// </summary>
    public class CurrentSiteUrlCondition : ConditionBase
    {
        /// <summary>
        /// Gets a value indicating whether this condition is matched
        /// </summary>
        /// <value><c>true</c> if result; otherwise, <c>false</c>.</value>
        public override bool Result
        {
            get
            {
                var context = CSControlUtility.Instance().GetCurrentCSContext(Page);

                var rewrittenUrl = context.RewrittenUrlName;

                // A null name is treated as empty, so it matches only an empty SiteUrlName.
                if (rewrittenUrl == null)
                    rewrittenUrl = "";

                //this first bit removes any extensions that might be part of the url -- e.g. ".aspx"
                var urlWithoutExtension = rewrittenUrl;
                // Everything from the first '.' is cut off. For example "forums.aspx" becomes
                // "forums", and "a.b.aspx" becomes "a".
                if (urlWithoutExtension.Contains("."))
                    urlWithoutExtension = urlWithoutExtension.Substring(0, urlWithoutExtension.IndexOf("."));

                // The full name is also compared, so a SiteUrlName that contains a dot can still
                // match.
                return rewrittenUrl == SiteUrlName || urlWithoutExtension == SiteUrlName;
            }
        }

        /// <summary>
        /// Gets or sets the site URL name to compare against the current rewritten URL name.
        /// </summary>
        /// <value>The site URL name.</value>
        public string SiteUrlName
        {
            get { return (string)ViewState["SiteUrlName"] ?? string.Empty; }
            set { ViewState["SiteUrlName"] = value; }
        }
    }
}
