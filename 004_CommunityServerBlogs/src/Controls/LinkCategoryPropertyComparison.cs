using System;
using System.Web.UI;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;


namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// Displays content if criteria using the current <see cref="LinkCategory"/> returns <c>True</c> using the current <see cref="ComparisonStyle"/>.
	/// </summary>
	/// <remarks>
	/// <para>
	/// <see cref="LinkCategoryPropertyComparison"/> allows for flexible content display based on the properties of a <see cref="LinkCategory"/>.
	/// </para>
	/// <para>
	/// This class enables a developer to apply meaningful display logic on a per-LinkCategory basis.</para>
	/// </remarks>
	/// <example>
	/// <code>
	/// &lt;ww:LinkCategoryPropertyComparison ComparisonStyle="EqualTo" PropertyName="Name" PropertyValue="My Favorites" Text="These are some of My Favorite Links" runat="server"&gt;
	/// Here are my favorites.
	/// &lt;/ww:LinkCategoryPropertyComparison&gt;
	/// </code>
	/// </example>
	public class LinkCategoryPropertyComparison : PropertyComparisonBase
	{
		private LinkCategory _dataSource;

		/// <summary>
		///Gets or sets the data source for the component. Must be a valid <see cref="CommunityServer.Components.LinkCategory"/>.
		/// </summary>
		/// <value>The data source as a <see cref="CommunityServer.Components.LinkCategory"/>.</value>
		/// <remarks>
		/// If DataSource is not set, this component will automatically use it's Context-Implicit version of DataSource which is defined by the <see cref="WeblogControlUtility.GetCurrentLinkCategory"/>
		/// method.
		/// 
		/// If this component is implicitly required to have a <see cref="CommunityServer.Components.LinkCategory"/> as it's DataSource, but the current LinkCategory could not be located, the
		/// component will automatically make itself invisible.
		/// </remarks>
		public override object DataSource
		{
			get
			{
				// A null lookup result is not cached, so the context is queried on each read until
				// a category is found.
				if (null == this._dataSource)
				{
					this._dataSource = WeblogControlUtility.Instance().GetCurrentLinkCategory(this);
				}

				return this._dataSource;
			}

			set
			{
                // Null fails the type test and throws, so an explicit source cannot be cleared
                // back to the implicit one.
                if (value is LinkCategory)
				{
					this._dataSource = (LinkCategory)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid LinkCategory object");
				}
			}
		}
	}
}
