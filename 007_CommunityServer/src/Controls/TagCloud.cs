/*
 * Builds the tag list for a cloud and the link behind each tag. The Application property resolves
 * which application's tags to use, and DataSource loads those tags once and caches them. GetTagUrl
 * combines the current filter with the clicked tag and builds the url that LinkTagsTo selects.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Tag cloud of an application (ApplicationType, or the current page's application), or of
	/// all applications (Unknown on a page without application); tags link to the application's
	/// tag browser or the site's (LinkTagsTo).
	/// </summary>
	public class TagCloud : BaseTagCloud
	{
		private List<ITag> _tags;

		public virtual ApplicationType ApplicationType
		{
			get { return (ApplicationType)(ViewState["ApplicationType"] ?? ApplicationType.Unknown); }
			set { ViewState["ApplicationType"] = value; }
		}

		public virtual TagCloudLinkTo LinkTagsTo
		{
			get { return (TagCloudLinkTo)(ViewState["LinkTagsTo"] ?? TagCloudLinkTo.ContextualTagBrowser); }
			set { ViewState["LinkTagsTo"] = value; }
		}

		private CSApplicationData Application
		{
			get
			{
				ApplicationType appType = ApplicationType;
				if (appType == ApplicationType.Unknown)
					appType = CSControlUtility.Instance().GetCurrentApplicationType(this);
				CSApplicationData app = ApplicationSet.Applications[appType];
				// Null for a missing application or for one without tag support. DataSource then
				// falls back to the tags of all applications, and GetTagUrl falls back to the site
				// tag browser.
				return (app != null && app.SupportsTags) ? app : null;
			}
		}

		public override object DataSource
		{
			get
			{
				if (_tags == null)
				{
					CSApplicationData app = Application;
					string[] filter = FilterTags;
					if (app != null)
						_tags = new List<ITag>(filter == null ? app.GetTags(true) : app.GetTags(filter, true));
					else
						_tags = new List<ITag>(filter == null ? AggregateTags.GetTags(true) : AggregateTags.GetTags(filter, true));
				}
				return _tags;
			}
			set
			{
				// Assigning null clears the cache, so the next read loads the tags again; any
				// other type throws.
				if (value is List<ITag>)
					_tags = (List<ITag>)value;
				else if (value == null)
					_tags = null;
				else
					throw new InvalidCastException("DataSource must be a valid List<ITag> object");
			}
		}

		protected override string GetTagUrl(string tagName)
		{
			// Clicking a tag narrows the current filter: with FilterTags {"a"}, tag "b" links to
			// {"a","b"}, while tag "a" stays {"a"}. Link targets other than the two named cases
			// give an empty url.
			string[] tags = FilterTags == null ? new string[] { tagName } : AppendTag(FilterTags, tagName);
			switch (LinkTagsTo)
			{
				case TagCloudLinkTo.ContextualTagBrowser:
					CSApplicationData app = Application;
					if (app != null)
					{
						Uri uri = app.GetTagBrowserUri(tags, true);
						if (uri != null)
							return uri.ToString();
					}
					return SiteUrls.Instance().TagsBrowser(tags);
				case TagCloudLinkTo.SiteTagBrowser:
					return SiteUrls.Instance().TagsBrowser(tags);
				default:
					return string.Empty;
			}
		}

		private static string[] AppendTag(string[] tags, string tag)
		{
			List<string> list = new List<string>(tags);
			if (!list.Contains(tag))
				list.Add(tag);
			return list.ToArray();
		}
	}
}
