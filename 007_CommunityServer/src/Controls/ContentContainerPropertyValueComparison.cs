/*
 * Supplies the left-hand value for a property comparison from a content container. The container
 * is either assigned or looked up from the current control context on first read. Three property
 * names get special handling here, and any other name goes to the base class.
 */
using System;
using System.Web.UI;

using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Compares a content container property
	/// </summary>
	public class ContentContainerPropertyValueComparison : PropertyValueComparisonBase
	{
        private IContentContainer _container;

		/// <summary>
		/// Gets the left property value.
		/// </summary>
		/// <returns></returns>
		protected override object GetLeftValue()
		{
			// With no property name or no container, the base lookup decides the value.
			if (!string.IsNullOrEmpty(ComparisonProperty) && DataSource != null)
			{
				IContentContainer container = DataSource as IContentContainer;
				// Lowercasing makes the match case-insensitive, so "Uri" and "URI" both hit the
				// "uri" case.
				switch (ComparisonProperty.ToLower())
				{
                    case "titlehtml":
                        return container.TitleHtml(PostTarget.SameWindow);

					case "uri":
						if (container.Uri != null)
							return container.Uri.ToString();

						// A missing Uri yields an empty string rather than null.
						return string.Empty;

					case "applicationtype":
						return container.ApplicationType;
				}

			}

			return base.GetLeftValue();
		}

		/// <summary>
		/// Gets or sets the data source object that supports the server control.
		/// </summary>
		public override object DataSource
		{
            get
            {
                // A null lookup result is not cached, so every later read retries it.
                if (_container == null)
                    _container = CSControlUtility.Instance().GetCurrentContentContainer(this);

                return _container;
            }
            set
            {
                // Null fails the type check, so assigning null throws instead of clearing the
                // container.
                if (value is IContentContainer)
                    _container = value as IContentContainer;
                else
                    throw new InvalidCastException("DataSource must be a valid IContentContainer object");
            }
		}
	}
}
