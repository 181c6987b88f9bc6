/*
 * A comparison control whose left-hand value is the ComparisonProperty value read from theme
 * configuration data. That data defaults to the current context's ThemeConfigurationData, and the
 * base class performs the comparison itself.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Configuration;
using Valbeto.DynamicConfiguration;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Represents a section theme configuration data property value comparison.
	/// </summary>
	public class SectionThemeConfigurationDataPropertyValueComparison : PropertyValueComparisonBase
	{
		private ThemeConfigurationData _dataSource;

		/// <summary>
		/// The datasource for this control
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_dataSource == null)
				{
					// Cached after the first lookup; a null result is looked up again on the next
					// read.
					_dataSource = CSControlUtility.Instance().GetCurrentCSContext(Page).GetCurrent<ThemeConfigurationData>();
				}

				return _dataSource;
			}
			set
			{
				// A null value fails the is-check as well and throws.
				if (value is ThemeConfigurationData)
				{
					_dataSource = value as ThemeConfigurationData;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid ThemeConfigurationData object");
				}
			}
		}
		
		/// <summary>
		/// Gets the left hand value.
		/// </summary>
		protected override object GetLeftValue()
		{
			ThemeConfigurationData configurationData = DataSource as ThemeConfigurationData;

			if (configurationData != null)
			{
				// The null default makes a property with no value compare as null, the same as
				// having no configuration data.
				return configurationData.GetObjectValue(this.ComparisonProperty, null);
			}
			else
			{
				return null;
			}
		}
	}
}
