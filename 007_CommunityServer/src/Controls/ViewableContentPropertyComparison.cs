namespace CommunityServer.Controls
{
	using System;
	using System.Web.UI;
	using CommunityServer.Components;

	/// <summary>
	/// Utility for determining whether a property within the post object matches another value, either a string or another property
	/// Can be tied with the subclasses of PropertyComparisonBase to determine output
	/// 'date' is also a valid comparison property
	/// </summary>
	public class ViewableContentPropertyComparison : PropertyComparisonBase
	{
		private IViewableContent _content;

		/// <summary>
		/// Gets the left value
		/// </summary>
		/// <returns></returns>
		protected override object GetLeftValue()
		{
			if (!string.IsNullOrEmpty(ComparisonProperty1) && DataSource != null)
			{
				switch (ComparisonProperty1.ToLower())
				{
					case "contenthtml":
						return ((IViewableContent)DataSource).ContentHtml(PostTarget.ContentExcerpt);
					case "titlehtml":
						return ((IViewableContent)DataSource).TitleHtml(PostTarget.ContentExcerpt);
					case "uri":
						if (((IViewableContent)DataSource).Uri != null)
							return ((IViewableContent)DataSource).Uri.ToString();
						return string.Empty;
					case "date":
						return ((IViewableContent)DataSource).Date;
					case "applicationtype":
						return ((IViewableContent)DataSource).ApplicationType;
					default:
						break;
				}
			}

			return base.GetLeftValue();
		}

		/// <summary>
		/// Gets the right value
		/// </summary>
		/// <returns></returns>
		protected override object GetRightValue()
		{
			if (!string.IsNullOrEmpty(ComparisonProperty2) && DataSource != null)
			{
				switch (ComparisonProperty2.ToLower())
				{
					case "contenthtml":
						return ((IViewableContent)DataSource).ContentHtml(PostTarget.ContentExcerpt);
					case "titlehtml":
						return ((IViewableContent)DataSource).TitleHtml(PostTarget.ContentExcerpt);
					case "uri":
						if (((IViewableContent)DataSource).Uri != null)
							return ((IViewableContent)DataSource).Uri.ToString();
						return string.Empty;
					case "date":
						return ((IViewableContent)DataSource).Date;
					case "applicationtype":
						return ((IViewableContent)DataSource).ApplicationType;
					default:
						break;
				}
			}

			return base.GetRightValue();
		}

		/// <summary>
		/// The IViewableContent to consider.  If not explicitly provided, it defers to CSControlUtility.GetCurrentViewableContent(NamingContainer)
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_content == null)
					_content = CSControlUtility.Instance().GetCurrentViewableContent(this);

				return _content;
			}
			set
			{
				if (value is IViewableContent)
				{
					_content = value as IViewableContent;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid IViewableContent object");
				}
			}
		}
	}
}
