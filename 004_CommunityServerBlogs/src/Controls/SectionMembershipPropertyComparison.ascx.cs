/*
 * Supplies a section membership to the base property comparison. It is either the assigned value
 * or one looked up from the page on the first read.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using Valbeto.Common;

namespace CommunityServer.Blogs.Controls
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
					// Looked up only once, so changing UseAccessingUser after the first read does
					// not refresh the cached membership.
					_sectionMembership = WeblogControlUtility.Instance().GetCurrentSectionMembership(this, UseAccessingUser);
				}
				return _sectionMembership;
			}
			set
			{
				if (value is SectionMembership)
				{
					_sectionMembership = (SectionMembership)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid SectionMembership object");
				}
			}
		}

		public bool UseAccessingUser
		{
			get
			{
				object o = ViewState["UseAccessingUser"];
				// Defaults to false when never set.
				return o != null ? (bool)o : false;
			}
			set
			{
				ViewState["UseAccessingUser"] = value;
			}
		}
	}
}
