/*
 * Supplies the Hub that the base property-value comparison checks. It loads the current hub from
 * the page on first access and throws if any non-Hub value is assigned.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
	public class HubPropertyValueComparison : PropertyValueComparisonBase
	{
		private Hub _hub;

		public override object DataSource
		{
			get
			{
				if (_hub == null)
				{	_hub = HubControlUtility.Instance().GetCurrentHub(this); }
				return _hub;
			}

			set
			{
				if (value is Hub)
					_hub = value as Hub;
				else
					throw new InvalidCastException("DataSource must be a valid Hub object");
			}
		}

	}
}
