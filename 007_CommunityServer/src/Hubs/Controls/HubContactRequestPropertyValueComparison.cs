using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
	/// <summary>
	/// This control can be used to compare a property of the context <see cref="HubContactRequest"/> to a specific value
	/// </summary>

	public class HubContactRequestPropertyValueComparison : PropertyValueComparisonBase
	{
		/// <summary>
		/// Null until first read or assignment; the getter then resolves it from the current hub
		/// context.
		/// </summary>
		private HubContactRequest _contactRequest = null;

		/// <summary>
		/// Gets / sets the data source of the control
		/// </summary>

		public override object DataSource
		{
			get 
			{
				// Resolved lazily and cached, so later reads reuse the same request even if the
				// context changes.
				if (_contactRequest == null)
					_contactRequest = HubControlUtility.Instance().GetCurrentHubContactRequest(this);
				return _contactRequest;
			}
			set 
			{
                // Any value that is not a HubContactRequest throws, including null, so this setter
                // cannot reset the cached request.
                if (value is HubContactRequest)
                {
                    _contactRequest = value as HubContactRequest;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid HubContactRequest object");
                }
            }
		}
	}
}
