using System;
using CommunityServer.Components;
using CommunityServer.Controls;
using Valbeto.DynamicConfiguration.Components;
using System.Web.UI;
using System.Web;

namespace CommunityServer.Controls
{
	/// <summary>
	/// An IContent Control for use with Jump pages that provides a way to perform a comparison of one or more 
	/// testable expressions and properties specific to content that implements ITaggableContent interface.  
	/// </summary>
	public class TaggableContentPropertyComparison : ViewableContentPropertyComparison
	{

		/// <summary>
		/// Cached after the first lookup; a null result is looked up again on the next read.
		/// </summary>
		private ITaggableContent _content = null;
		/// <summary>
		/// Gets the left value to compare.
		/// </summary>
		/// <returns></returns>
		protected override object GetLeftValue()
		{
			// Only the name "tags" is handled here, in any letter case; any other name goes to the
			// base comparison.
			if (!string.IsNullOrEmpty(ComparisonProperty1) && DataSource != null)
			{
				ITaggableContent dataItem = DataSource as ITaggableContent;
				switch(ComparisonProperty1.ToLower())
				{
					case "tags":
						string[] tags = dataItem.Tags;
						if(tags == null || tags.Length == 0)
							return string.Empty;
						// Tags become one comma-separated string, e.g. {"a","b"} gives "a, b"; no
						// tags gives an empty string.
						return string.Join(", ",tags);
				}
			}
			return base.GetLeftValue();	
		}

		/// <summary>
		/// Gets the right value to compare.
		/// </summary>
		/// <returns></returns>
		protected override object GetRightValue()
		{
			if (!string.IsNullOrEmpty(ComparisonProperty2) && DataSource != null)
			{
				ITaggableContent dataItem = DataSource as ITaggableContent;
				switch(ComparisonProperty2.ToLower())
				{
					case "tags":
						string[] tags = dataItem.Tags;
						if(tags == null || tags.Length == 0)
							return string.Empty;
						return string.Join(", ",tags);
				}
			}
			return base.GetRightValue();

		}

		/// <summary>
		/// Gets or sets the data source for the control.  Supported 
		/// data source is <see cref="ITaggableContent"/>.
		/// </summary>
		public override object DataSource
		{
			get 
			{
				if(_content == null)
				{
					_content = CSControlUtility.Instance().GetCurrentTaggableContent(this);
				}
				return _content;
			}
			set
			{
				// Null is rejected too, because the type test fails for null.
				if(value is ITaggableContent)
				{
					this._content = value as ITaggableContent;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid ITaggableContent object");
				}
		
			}
		}

	}
}
