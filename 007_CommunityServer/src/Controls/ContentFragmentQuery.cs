/*
 * Control that overrides paging and the theme name on a content-fragment query object, keeping its
 * settings in view state. ApplyQueryOverrides copies only the values that were actually set, and
 * it ignores queries of any other type.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;


using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class ContentFragmentQuery : QueryOverrideBase
	{
		public ContentFragmentQueryType QueryType
        {
            get
            {
                object o = ViewState["QueryType"];
                // With no explicit type, the query targets the section's theme configuration when
                // the current ThemeConfigurationData exists, and the site's otherwise.
                if (o == null)
                {
                    ThemeConfigurationData config = CSControlUtility.Instance().GetCurrentCSContext(this.Page).GetCurrent<ThemeConfigurationData>();
                    if (config == null || !config.Exists)
                        return(ContentFragmentQueryType.SiteThemeConfiguration);
                    else
                        return(ContentFragmentQueryType.SectionThemeConfiguration);
                }
                else
                    return (ContentFragmentQueryType)o;
            }
            set { ViewState["QueryType"] = value; }
        }

        public string ThemeName
        {
            get
            {
                return ViewState["ThemeName"] as string ?? String.Empty;
            }
            set 
            {
                ViewState["ThemeName"] = value;
            }
        }


		public override void ApplyQueryOverrides(object baseQuery)
		{
			CommunityServer.Components.ContentFragmentQuery q = baseQuery as CommunityServer.Components.ContentFragmentQuery;
			if (q != null)
			{
				if (this.HasPageIndex)
				{	q.PageIndex = this.PageIndex;	}
				if (this.HasPageSize)
				{	q.PageSize = this.PageSize;	}
                // Checks the raw view-state entry instead of ThemeName, because the getter turns
                // an unset value into an empty string. An unset name therefore leaves the query's
                // own name intact.
                if (ViewState["ThemeName"] != null)
                {
                    q.ThemeName = ThemeName;
                }
			}
		}
	}
}
