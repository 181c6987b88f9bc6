/*
 * Compares property values of the CSApplicationData for one application type. The type comes from
 * ViewState or else from the current context, and the data is looked up in
 * ApplicationSet.Applications on first read.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class ApplicationPropertyValueComparison : PropertyValueComparisonBase
	{
		private CSApplicationData _dataSource;

		public override object DataSource
		{
			get
			{
				// With ApplicationType Unknown no lookup is made and null is returned; a value
				// that is found is cached for later reads.
				if (_dataSource == null && ApplicationType != ApplicationType.Unknown)
				{
					// Based on our settings, provide the current operational data source
					_dataSource = ApplicationSet.Applications[ApplicationType];
				}
				return _dataSource;
			}
			set
			{
				// A null assignment fails the type test too and throws.
				if (value is CSApplicationData)
					_dataSource = value as CSApplicationData;
				else
					throw new InvalidCastException("DataSource must be a valid CSApplicationData object");
			}
		}

		public virtual ApplicationType ApplicationType
		{
            get { return (ApplicationType)(ViewState["ApplicationType"] ?? CSControlUtility.Instance().GetCurrentApplicationType(this)); }
			set { ViewState["ApplicationType"] = value; }
		}
	}
}
