using System;
using System.Text;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Controls;
using Valbeto.DynamicConfiguration.Components;
using System.Web.UI;

namespace CommunityServer.Controls
{
	/// <summary>
	/// A Content Fragment that renders the contents of a Temporary RssFeed
	/// </summary>
	public class TemporaryRssFeedContentFragment : ConfigurableContentFragmentBase
	{
		/// <summary>
		/// Adds the content controls.
		/// </summary>
		/// <param name="control">The control.</param>
		public override void AddContentControls(Control control)
		{
			// The URL comes from the fragment's "feedUrl" property; without one no content is
			// added.
			Uri feedUrl = GetUrlValue("feedUrl", null);
			if (feedUrl != null && !string.IsNullOrEmpty(feedUrl.ToString()))
			{
				//do this to ensure rss feed is cached
				TemporaryRssFeeds.GetRssFeed(feedUrl.ToString(), 1800);
				// The fetch above passes the same URL and 1800 as AddTemporaryRssFeedItemContent,
				// so rendering can reuse the cached feed.
				DelayedContent dc = new DelayedContent();
				dc.ContentTemplate = new SingleBoundItemTemplate(BinderDummy, AddTemporaryRssFeedItemContent);
				dc.LoadImmediately = true;
				// Shows "Loading..." while the feed content is not loaded.
				dc.NotLoadedTemplate = new SingleBoundItemTemplate(BinderDummy, AddNotRenderedContent);
				control.Controls.Add(dc);
			}


		}

		/// <summary>
		/// Adds the temporary RSS feed item content.
		/// </summary>
		/// <param name="control">The control.</param>
		public void AddTemporaryRssFeedItemContent(Control control)
		{
			// Read again because this runs later as a template callback, not inside
			// AddContentControls.
			Uri feedUrl = GetUrlValue("feedUrl", null);
			if (feedUrl != null && !string.IsNullOrEmpty(feedUrl.ToString()))
			{
				TemporaryRssFeed feed = TemporaryRssFeeds.GetRssFeed(feedUrl.ToString(), 1800);
				control.Controls.Add(new LiteralControl("<ul"));
				// The class attribute is left out when the setting is empty; otherwise it is
				// attribute-encoded.
				string listCssClass = GetStringValue("listCssClass", "CommonSidebarList");
				if (!string.IsNullOrEmpty(listCssClass))
				{
					control.Controls.Add(new LiteralControl(" class=\"" + HttpUtility.HtmlAttributeEncode(listCssClass) + "\""));
				}
				control.Controls.Add(new LiteralControl(">"));
				// Caps the number of items, 10 when unset. For example, 3 with a 20-item feed
				// gives three entries; 0 or less gives an empty list.
				int itemsToShow = GetIntValue("itemsToShow", 10);

                foreach (TemporaryRssFeedItem item in feed.RssFeedItems)
                {
                    if (itemsToShow <= 0)
                    {
                        break;

                    }
					// Url and Title are encoded so feed text cannot break the markup.
					control.Controls.Add(new LiteralControl("<li><a href=\"" + HttpUtility.HtmlAttributeEncode(item.Url) + "\">" + HttpUtility.HtmlEncode(item.Title) + "</a></li>"));
					itemsToShow--;
				}
				control.Controls.Add(new LiteralControl("</ul>"));

			}
		}

		/// <summary>
		/// Placeholder content that is added until actual content can be rendered.
		/// </summary>
		/// <param name="control"></param>
		public void AddNotRenderedContent(Control control)
		{
			control.Controls.Add(new LiteralControl("Loading..."));
		}

		/// <summary>
		/// Binder function that is associated with AddNotRenderedContent to provide the SingleBoundItemTemplate that is uses.
		/// As there is no data binding for the no rendered content, nothing is run here.
		/// </summary>
		/// <param name="control"></param>
		/// <param name="itemContainer"></param>
		public void BinderDummy(Control control, IDataItemContainer itemContainer)
		{
		}

		/// <summary>
		/// Base function that brings up the option screen for the contentFragment
		/// </summary>
		/// <returns></returns>
		public override PropertyGroup[] GetPropertyGroups()
		{
			PropertyGroup group = new PropertyGroup("group1", ResourceManager.GetString("Options"), 1);
			PropertyGroup styleGroup = new PropertyGroup("group2", ResourceManager.GetString("Style"), 2);
			Property prop = new Property("title", ResourceManager.GetString("CF_Title"), PropertyType.Text, 1, FragmentName);
			group.Properties.Add(prop);
			// These property names must match the keys read through GetStringValue, GetUrlValue
			// and GetIntValue. The "10" default matches the 10 used when reading itemsToShow.
			prop = new Property("feedUrl", ResourceManager.GetString("CF_FeedUrl"), PropertyType.Url, 2, "");
			prop.DescriptionText = ResourceManager.GetString("CF_FeedUrl_Description");
			group.Properties.Add(prop);
			prop = new Property("itemsToShow", ResourceManager.GetString("CF_ItemsToShow"), PropertyType.Int, 3, "10");
			group.Properties.Add(prop);
			prop = new Property("listCssClass", ResourceManager.GetString("CF_ListCSS"), PropertyType.Text, 1, "CommonSidebarList");
			prop.DescriptionText = ResourceManager.GetString("CF_ListCSS_Description");
			styleGroup.Properties.Add(prop);

			return new PropertyGroup[] {group,styleGroup};
		}

		/// <summary>
		///  Base function for returning the Header string for the content fragment
		/// </summary>
		/// <param name="control"></param>
		/// <returns></returns>
		public override string GetFragmentHeader(Control control)
		{
			return GetStringValue("title", FragmentName);
		}

		/// <summary>
		/// Base function that returns the More URL string for the content fragment
		/// </summary>
		/// <param name="control"></param>
		/// <returns></returns>
		public override string GetFragmentMoreUrl(Control control)
		{
			Uri feedUrl = GetUrlValue("feedUrl", null);
			if (feedUrl != null && !string.IsNullOrEmpty(feedUrl.ToString()))
			{
				return feedUrl.ToString();
			}
			// Empty when no feed is configured.
			return string.Empty;

		}

		/// <summary>
		/// Gets the name of the fragment.
		/// </summary>
		/// <value>The name of the fragment.</value>
		public override string FragmentName
		{
			get
			{
				return ResourceManager.GetString("CF_RssFeed");
			}
		}

		/// <summary>
		/// Gets the description of the fragment.
		/// </summary>
		/// <value>The description of the fragment.</value>
		public override string FragmentDescription
		{
			get
			{
				return ResourceManager.GetString("CF_TempRssDesc");
			}
		}
	}
}
