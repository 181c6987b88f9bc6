using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// A property comparison control for IFavorableContent
	/// Provides the following additional properties:
	/// IsFavorite
	/// </summary>
	public class FavorableContentPropertyValueComparison : ViewableContentPropertyValueComparison
	{
		/// <summary>
		/// Gets the processed value of the left
		/// </summary>
		/// <returns>The left value</returns>
		protected override object GetLeftValue()
		{
			if (!string.IsNullOrEmpty(ComparisonProperty) && DataSource != null)
			{
				IFavorableContent favoritableContent = DataSource as IFavorableContent;
				// Property names match case-insensitively; any name other than isfavorite falls
				// back to the base comparison.
				switch (ComparisonProperty.ToLower())
				{
					case "isfavorite" :
						return favoritableContent.IsFavorite(CSControlUtility.Instance().GetCurrentCSContext(Page).User);
				}
			}

			return base.GetLeftValue();
		}


		IFavorableContent _content;
		/// <summary>
		/// Gets or sets the data being bound
		/// </summary>
		/// <value></value>
		public override object DataSource
		{
			get
			{
				// Resolved lazily from the current context on first read.
				if (_content == null) _content = CSControlUtility.Instance().GetCurrentFavorableContent(this);
				return _content;
			}
			set
			{
				if (value is IFavorableContent)
				{
					_content = value as IFavorableContent;
				}
				else
				{
					throw new System.InvalidCastException("DataSource must be a valid IFavorableContent object");
				}
			}
		}
	}
}
