/*
 * Adds forum-type filters to the generic section query control. Each Include flag is kept in
 * ViewState and reads as true until it is assigned. ApplyQueryOverrides first applies the base
 * overrides and then, only for a ForumSectionQuery, copies each flag that was explicitly assigned.
 * Flags that were never assigned leave the query's own values untouched.
 */
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	public class ForumQuery : CommunityServer.Controls.SectionQuery
    {
        public bool IncludeNormalForums
        {
            // An unset flag reads as true, but unset flags are never copied into the query, so
            // this default alone changes no query.
            get { return (ViewState["IncludeNormalForums"] == null ? true : (bool)ViewState["IncludeNormalForums"]); }
            set { ViewState["IncludeNormalForums"] = value; }
        }

        public bool IncludeLinkForums
        {
            get { return (ViewState["IncludeLinkForums"] == null ? true : (bool)ViewState["IncludeLinkForums"]); }
            set { ViewState["IncludeLinkForums"] = value; }
        }

        public bool IncludeKBForums
        {
            get { return (ViewState["IncludeKBForums"] == null ? true : (bool)ViewState["IncludeKBForums"]); }
            set { ViewState["IncludeKBForums"] = value; }
        }

        public bool IncludeFAQForums
        {
            get { return (ViewState["IncludeFAQForums"] == null ? true : (bool)ViewState["IncludeFAQForums"]); }
            set { ViewState["IncludeFAQForums"] = value; }
        }

        public bool IncludeNewsletterForums
        {
            get { return (ViewState["IncludeNewsletterForums"] == null ? true : (bool)ViewState["IncludeNewsletterForums"]); }
            set { ViewState["IncludeNewsletterForums"] = value; }
        }

        public bool IncludeDeletedForums
        {
            get { return (ViewState["IncludeDeletedForums"] == null ? true : (bool)ViewState["IncludeDeletedForums"]); }
            set { ViewState["IncludeDeletedForums"] = value; }
        }

        public bool IncludeReportingForums
        {
            get { return (ViewState["IncludeReportingForums"] == null ? true : (bool)ViewState["IncludeReportingForums"]); }
            set { ViewState["IncludeReportingForums"] = value; }
        }

        /// <summary>
		/// Apply the ForumQuery control properties to the ForumSectionQuery parameters
		/// </summary>
		/// <param name="query"></param>
		public override void ApplyQueryOverrides(object query)
		{
			// Base overrides apply to any query object. A query that is not a ForumSectionQuery
			// gets nothing further.
			base.ApplyQueryOverrides(query);

            ForumSectionQuery forumSectionQuery = query as ForumSectionQuery;
            if (forumSectionQuery != null)
            {
                // Testing ViewState rather than the property tells "never set" apart from "set to
                // true". For example, setting IncludeDeletedForums to false writes false into the
                // query, while leaving it unset keeps whatever the query already had.
                if (ViewState["IncludeNormalForums"] != null)
                    forumSectionQuery.IncludeNormalForums = this.IncludeNormalForums;

                if (ViewState["IncludeLinkForums"] != null)
                    forumSectionQuery.IncludeLinkForums = this.IncludeLinkForums;

                if (ViewState["IncludeKBForums"] != null)
                    forumSectionQuery.IncludeKBForums = this.IncludeKBForums;

                if (ViewState["IncludeFAQForums"] != null)
                    forumSectionQuery.IncludeFAQForums = this.IncludeFAQForums;

                if (ViewState["IncludeNewsletterForums"] != null)
                    forumSectionQuery.IncludeNewsletterForums = this.IncludeNewsletterForums;

                if (ViewState["IncludeDeletedForums"] != null)
                    forumSectionQuery.IncludeDeletedForums = this.IncludeDeletedForums;

                if (ViewState["IncludeReportingForums"] != null)
                    forumSectionQuery.IncludeReportingForums = this.IncludeReportingForums;

            }
		}
	}
}
