/*
 * Compares two named values from the current weblog theme configuration. `DataSource` is resolved
 * lazily from the current context unless a `ThemeConfigurationData` is assigned. `GetLeftValue`
 * and `GetRightValue` read the properties named by `ComparisonProperty1` and `ComparisonProperty2`
 * for the base class to compare during rendering.
 */
using System;
using System.Web;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Blogs.Components;

namespace CommunityServer.Blogs.Controls
{
	public class WeblogThemeConfigurationDataPropertyComparison : PropertyComparisonBase
	{
		private ThemeConfigurationData _dataSource;

		public override object DataSource {
			get { 
				// Resolved on each read while the field is still null.
				if(_dataSource == null)
				{
					// default the dataSource field
					_dataSource = WeblogControlUtility.Instance().GetCurrentCSContext(Page).GetCurrent<ThemeConfigurationData>(ApplicationType.Weblog);
				}

				return _dataSource; 
			}
			set {
                // Any other type, including null, throws rather than replacing the data source.
                if(value is ThemeConfigurationData)
                {
                    _dataSource = value as ThemeConfigurationData;
                }
                else
                {
                    throw new System.InvalidCastException("DataSource must be a valid ThemeConfigurationData object");
                }
			}
		}

		public override ConditionProcessEvent ProcessDuring
		{
			// The condition is evaluated during the render phase.
			get { return ConditionProcessEvent.Render; }
		}

		protected override object GetLeftValue()
		{
			ThemeConfigurationData ds = DataSource as ThemeConfigurationData;
			if(ds != null) {
				// A missing property yields the null default, and a missing data source also
				// yields null.
				return ds.GetObjectValue(this.ComparisonProperty1, null);
			}
			return null;
		}
		
		protected override object GetRightValue()
		{
			ThemeConfigurationData ds = DataSource as ThemeConfigurationData;
			if(ds != null) {
				return ds.GetObjectValue(this.ComparisonProperty2, null);
			}
			return null;
		}
	}
}
