/*
 * Binds a control to the application data for one application type, looked up from the application
 * set on first read unless a CSApplicationData object is assigned directly. The type comes from
 * view state when set, otherwise from the current page context.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using System.Web.UI;

namespace CommunityServer.Controls
{
	public class ApplicationData : ObjectDataBase
	{
		private CSApplicationData _dataSource;

		protected override HyperLink GetHyperLink()
		{
			return null;
		}

		public override Object DataSource
		{
			get
			{
                // An Unknown application type skips the lookup, so the getter returns null until a
                // value is assigned.
                if (_dataSource == null
                    && ApplicationType != ApplicationType.Unknown)
				{
                    _dataSource = ApplicationSet.Applications[ApplicationType];
				}

				return _dataSource;
			}
			set
			{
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
