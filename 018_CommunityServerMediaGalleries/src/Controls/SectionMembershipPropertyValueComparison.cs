/*
 * Gives a property comparison control a SectionMembership as its data source, either assigned
 * directly or looked up on first read from the current page. UseAccessingUser is kept in ViewState
 * and passed to that lookup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Security;
using CommunityServer.Components;
using CommunityServer.Controls;
using System.Web.Profile;

namespace CommunityServer.MediaGalleries.Controls
{
	public class SectionMembershipPropertyValueComparison : PropertyValueComparisonBase
	{

		private CommunityServer.Components.SectionMembership _sectionMembership = null;

		public override object DataSource
		{
			get
			{
				// The lookup runs only while nothing is cached, so changing UseAccessingUser
				// afterwards has no effect.
				if (this._sectionMembership == null)
					this._sectionMembership = MediaGalleryControlUtility.Instance().GetCurrentSectionMembership(this, this.UseAccessingUser);
				return _sectionMembership;
			}
			set
			{
				if (value is CommunityServer.Components.SectionMembership)
					this._sectionMembership = (CommunityServer.Components.SectionMembership)value;
				else
					throw new InvalidCastException("DataSource must be a valid SectionMembership object");
			}
		}

		public bool UseAccessingUser
		{
			get
			{
				object accessingUser = ViewState["UseAccessingUser"];
				// Unset ViewState reads as false.
				return accessingUser != null && (bool)accessingUser;
			}
			set
			{
				ViewState["UseAccessingUser"] = value;
			}
		}
	}
}
