using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Renders a tag cloud: the tags of DataSource (supplied by the inheriting control), the most
	/// used MaximumNumberOfTags of them in name order, each a link (GetTagUrl) styled by its use
	/// count with one of TagCssClasses (first class = most used).
	/// </summary>
	public abstract class BaseTagCloud : PreTemplatedWrappedContentBase
	{
		private string[] _filterTags;

		/// <summary>
		/// The url a tag links to; empty for no link.
		/// </summary>
		protected abstract string GetTagUrl(string tagName);

		#region Properties

		public virtual int MaximumNumberOfTags
		{
			get { return (int)(ViewState["MaximumNumberOfTags"] ?? 25); }
			set { ViewState["MaximumNumberOfTags"] = value; }
		}

		public virtual int MinimumRelatedItemsPerTag
		{
			get { return (int)(ViewState["MinimumRelatedItemsPerTag"] ?? 1); }
			set { ViewState["MinimumRelatedItemsPerTag"] = value; }
		}

		public virtual string TagCloudCssClass
		{
			get { return ViewState["TagCloudCssClass"] as string ?? "CommonTagCloud"; }
			set { ViewState["TagCloudCssClass"] = value; }
		}

		/// <summary>
		/// Comma separated CSS classes, from the most used tags to the least used.
		/// </summary>
		public virtual string TagCssClasses
		{
			get { return ViewState["TagCssClasses"] as string ?? "CommonTag6,CommonTag5,CommonTag4,CommonTag3,CommonTag2,CommonTag1"; }
			set { ViewState["TagCssClasses"] = value; }
		}

		public virtual bool ShowTagCounts
		{
			get { return (bool)(ViewState["ShowTagCounts"] ?? false); }
			set { ViewState["ShowTagCounts"] = value; }
		}

		public virtual bool EnableNoTagsMessage
		{
			get { return (bool)(ViewState["EnableNoTagsMessage"] ?? false); }
			set { ViewState["EnableNoTagsMessage"] = value; }
		}

		public virtual string NoTagsText
		{
			get { return ViewState["NoTagsText"] as string ?? string.Empty; }
			set { ViewState["NoTagsText"] = value; }
		}

		/// <summary>
		/// Whether the tags of the current request are ignored as a filter.
		/// </summary>
		public virtual bool IgnoreFilterTags
		{
			get { return (bool)(ViewState["IgnoreFilterTags"] ?? false); }
			set { ViewState["IgnoreFilterTags"] = value; }
		}

		/// <summary>
		/// Comma separated tags to filter by; when empty the current request's tags are used.
		/// </summary>
		public virtual string FilterByTags
		{
			get { return ViewState["FilterByTags"] as string ?? string.Empty; }
			set
			{
				ViewState["FilterByTags"] = value;
				_filterTags = null;
			}
		}

		/// <summary>
		/// The tags the cloud is filtered by (null: no filter).
		/// </summary>
		protected virtual string[] FilterTags
		{
			get
			{
				if (_filterTags == null)
				{
					if (!string.IsNullOrEmpty(FilterByTags))
					{
						List<string> tags = new List<string>();
						foreach (string tag in FilterByTags.Split(','))
							if (tag.Trim().Length > 0)
								tags.Add(tag.Trim());
						_filterTags = tags.ToArray();
					}
					else if (!IgnoreFilterTags)
					{
						string[] tags = CSControlUtility.Instance().GetCurrentTags(this);
						if (tags != null && tags.Length > 0)
							_filterTags = tags;
					}
				}
				return _filterTags;
			}
		}

		#endregion

		/// <summary>
		/// The tags to show: at least MinimumRelatedItemsPerTag uses, the MaximumNumberOfTags most
		/// used, in name order.
		/// </summary>
		protected virtual List<ITag> GetDisplayedTags()
		{
			List<ITag> tags = new List<ITag>();
			IEnumerable<ITag> source = DataSource as IEnumerable<ITag>;
			if (source == null)
				return tags;

			foreach (ITag tag in source)
				if (tag != null && tag.RelatedContentCount >= MinimumRelatedItemsPerTag)
					tags.Add(tag);

			if (MaximumNumberOfTags > 0 && tags.Count > MaximumNumberOfTags)
			{
				tags.Sort(delegate(ITag a, ITag b) { return b.RelatedContentCount.CompareTo(a.RelatedContentCount); });
				tags.RemoveRange(MaximumNumberOfTags, tags.Count - MaximumNumberOfTags);
			}

			tags.Sort(delegate(ITag a, ITag b) { return string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase); });
			return tags;
		}

		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			List<ITag> tags = GetDisplayedTags();
			if (tags.Count == 0)
			{
				if (EnableNoTagsMessage && !string.IsNullOrEmpty(NoTagsText))
					control.Controls.Add(new LiteralControl(NoTagsText));
				else
					AutomatedVisible = false;
				return;
			}

			string[] cssClasses = TagCssClasses.Split(',');
			int min = int.MaxValue, max = 0;
			foreach (ITag tag in tags)
			{
				min = Math.Min(min, tag.RelatedContentCount);
				max = Math.Max(max, tag.RelatedContentCount);
			}

			StringBuilder html = new StringBuilder();
			html.AppendFormat("<ul class=\"{0}\">", HttpUtility.HtmlAttributeEncode(TagCloudCssClass));
			foreach (ITag tag in tags)
			{
				// Spread the counts over the classes: the most used tag gets the first class.
				int index = 0;
				if (max > min && cssClasses.Length > 1)
					index = (int)Math.Round((double)(max - tag.RelatedContentCount) * (cssClasses.Length - 1) / (max - min));

				html.Append("<li>");
				string url = GetTagUrl(tag.Name);
				string name = HttpUtility.HtmlEncode(tag.Name);
				if (string.IsNullOrEmpty(url))
					html.AppendFormat("<span class=\"{0}\">{1}</span>", cssClasses[index].Trim(), name);
				else
					html.AppendFormat("<a href=\"{0}\" class=\"{1}\" rel=\"tag\">{2}</a>", HttpUtility.HtmlAttributeEncode(url), cssClasses[index].Trim(), name);
				if (ShowTagCounts)
					html.AppendFormat(" <span class=\"TagCount\">({0})</span>", tag.RelatedContentCount);
				html.Append("</li> ");
			}
			html.Append("</ul>");

			control.Controls.Add(new LiteralControl(html.ToString()));
		}
	}
}
