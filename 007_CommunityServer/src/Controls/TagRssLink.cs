using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Renders a link to the tag RSS page for the tags passed into the control.
	/// </summary>
	public class TagRssLink : PreTemplatedWrappedContentBase
	{
		private string[] _tags;

    /// <summary>
    /// Gets or sets the DataSource - which at runtime can be a <see cref="System.String"/> array.
    /// </summary>
    public override object DataSource
    {
      get
      {
        if (_tags == null)
        {
          _tags = CSControlUtility.Instance().GetCurrentCSContext(Page).Tags;
        }
        return _tags;
      }

      set
      {
        if (value is string[])
        {
          _tags = value as string[];
        }
        else
        {
          throw new InvalidCastException("DataSource must be a valid string array");
        }
      }
    }

    public override void DataBind()
    {
      // With no tags, the control hides itself and skips the base binding entirely.
      if (DataSource == null || ((string[])DataSource).Length == 0)
      {
        this.AutomatedVisible = false;
        return;
      }

      base.DataBind();
    }

    protected override Control GetContentTemplateWrapper()
    {
      HyperLink link = null;
      string[] tags = this.DataSource as string[];

      // A null return means no link wrapper is created.
      if (tags == null || tags.Length == 0)
        return link;

      string url = GetTagRssUrl(tags);

      if (!string.IsNullOrEmpty(url))
      {
        link = new HyperLink();
        link.NavigateUrl = url;
        // The feed is also advertised as RSS auto-discovery in the page head whenever a link is
        // produced.
        Head.AddRssAutoDiscovery(GetRssAutoDiscoveryTitle(tags), url, Context);
      }

      return link;
    }

    /// <summary>
    /// Gets the RSS auto discovery title for the specified tags.
    /// </summary>
    /// <param name="tags">The tags.</param>
    /// <returns>The title for the specified tags.</returns>
    protected virtual string GetRssAutoDiscoveryTitle(string[] tags)
    {
      // The Tag_Rss resource must contain a {0} placeholder, which receives the tags joined with
      // ", ".
      return string.Format(ResourceManager.GetString("Tag_Rss"), string.Join(", ", tags));
    }

    protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
    {
      control.Controls.Add(new LiteralControl(ResourceManager.GetString("Rss")));
    }

    /// <summary>
    /// Gets the tag RSS url for the specified tags.
    /// </summary>
    /// <param name="tags">Specified tags.</param>
    /// <returns>The tag RSS url for the specified tags.</returns>
    protected virtual string GetTagRssUrl(string[] tags)
    {
      // This logic had to be custom rather than using SiteUrls.Tag because
      // it needs to be able to handle multiple tags, AND it needs to know
      // if it should link through to the search RSS feed or not.
      CSApplicationData app = ApplicationSet.Applications[CSControlUtility.Instance().GetCurrentApplicationType(this)];

      // When the current application is registered, only its own tag feed is used. If it does not
      // support tags, there is no fallback to search RSS.
      if (app != null)
      {
        if (app.SupportsTags)
        {
          Uri link = app.GetTagsRssUri(tags, false, true);
          if (link != null)
            return link.ToString();
        }
        return null;
      }

      // The search RSS fallback requires all of the tags (LogicallyOrTags false) and sorts by
      // date.
      if (CSControlUtility.Instance().GetCurrentCSContext(Page).SiteSettings.EnableRssSearch)
      {
        SearchQuery query = new SearchQuery();
        query.Tags = tags;
        query.LogicallyOrTags = false;
        query.SortBy = SearchSort.Date;
        return Globals.GetSiteUrls().SearchRss(SearchProvider.Instance().SearchQueryString(query));
      }

      return null;

    }
	}
}
