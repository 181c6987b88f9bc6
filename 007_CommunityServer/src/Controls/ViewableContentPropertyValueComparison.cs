/*
 * Property value comparisons over content objects. By default they compare against the current
 * viewable content, or in the subclass the current taggable content. Both fetch their content on
 * first read. GetLeftValue maps a few property names, matched case-insensitively, to values
 * computed from the content. Any other name falls through to the base class lookup.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class ViewableContentPropertyValueComparison : PropertyValueComparisonBase
	{
		#region Members
		private IViewableContent _content = null;
		#endregion

		#region ViewableContentPropertyValueComparison Implementation
		protected override object GetLeftValue()
		{
			// The property name is lower-cased before matching, so "TitleHtml" and "titlehtml"
			// pick the same case.
			if(!string.IsNullOrEmpty(ComparisonProperty) && DataSource != null)
			{
				IViewableContent content = DataSource as IViewableContent;

				switch(ComparisonProperty.ToLower())
				{
					case "contenthtml":
						// HTML forms are produced for the window target.
						return content.ContentHtml(PostTarget.ToWindow);
					case "titlehtml":
						return content.TitleHtml(PostTarget.ToWindow);
					case "uri":
						Uri uri = content.Uri;
						// A null Uri compares as an empty string.
						if(uri != null)
							return uri.ToString();
						else
							return string.Empty;
					case "date":
						return content.Date;
					case "applicationtype":
						return content.ApplicationType;
				}
			}

			return base.GetLeftValue();
		}
		#endregion

		#region IPropertyComparison Members
		public override object DataSource
		{
			get
			{
				if(_content == null)
					_content = CSControlUtility.Instance().GetCurrentViewableContent(this);

				return _content;
			}
			set
			{
				// Only an IViewableContent is accepted; anything else, including null, throws.
				if(value is IViewableContent)
					_content = value as IViewableContent;
				else
					throw new InvalidCastException("DataSource must be a valid IViewableContent object");
			}
		}
		#endregion
	}

	/// <summary>
	/// Adds a "tags" comparison. It keeps its own content field, so its DataSource, which the base
	/// GetLeftValue also reads, returns the taggable content.
	/// </summary>
	public class TaggableContentPropertyValueComparison : ViewableContentPropertyValueComparison
	{
		#region Members
		private ITaggableContent _content = null;
		#endregion

		#region TaggableContentPropertyValueComparison Implementation
		protected override object GetLeftValue()
		{
			if (!string.IsNullOrEmpty(ComparisonProperty) && DataSource != null)
			{
				ITaggableContent content = DataSource as ITaggableContent;

				switch (ComparisonProperty.ToLower())
				{
					case "tags":
						{
							string[] tags = content.Tags;
							// Null or empty tags compare as an empty string; otherwise the tags
							// are joined, so ["a", "b"] becomes "a, b".
							if (tags == null || tags.Length == 0)
								return string.Empty;

							return string.Join(", ", tags);
						}
				}
			}

			// Names other than "tags" go on to the viewable-content cases.
			return base.GetLeftValue();
		}
		#endregion

		#region IPropertyComparison Members
		public override object DataSource
		{
			get
			{
				if (_content == null)
					_content = CSControlUtility.Instance().GetCurrentTaggableContent(this);

				return _content;
			}
			set
			{
				// Only an ITaggableContent is accepted; anything else, including null, throws.
				if (value is ITaggableContent)
					_content = value as ITaggableContent;
				else
					throw new InvalidCastException("DataSource must be a valid ITaggableContent object");
			}
		}
		#endregion
	}

}
