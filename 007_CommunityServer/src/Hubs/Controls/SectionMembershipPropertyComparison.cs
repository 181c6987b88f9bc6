/*
 * Supplies the section membership that the base property comparison checks. It is looked up from
 * the page on first access, for the accessing user when UseAccessingUser is set, and assigning any
 * other type throws.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Hubs.Controls
{
	public class SectionMembershipPropertyComparison : PropertyComparisonBase
	{
		private SectionMembership _sectionMembership;

		public override object DataSource
		{
			get
			{
				if (_sectionMembership == null)
				{
					// The flag only matters for this first lookup; changing it later does not
					// refresh the cached membership.
					_sectionMembership = HubControlUtility.Instance().GetCurrentSectionMembership(this, this.UseAccessingUser);
				}
				return _sectionMembership;
			}

			set
			{
				if (value is SectionMembership)
					_sectionMembership = (SectionMembership)value;
				else
					throw new InvalidCastException("DataSource must be a valid SectionMembership object");
			}
		}


		public bool UseAccessingUser
		{
			get
			{
				object o = ViewState["UseAccessingUser"];
				// An unset flag reads as false.
				return (o != null && (bool)o);
			}
			set { ViewState["UseAccessingUser"] = value; }
		}

	}
}
