using System;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Renders aggregate UsersOnline
	/// </summary>
	[
	AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal),
	AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal),
	PartialCaching(0)
	]
	public class UsersOnlineData : ObjectDataBase
	{
		#region Rendering Methods

		/// <summary>
		/// Determines the HyperLink to use to link the text
		/// </summary>
		protected override HyperLink GetHyperLink()
		{
			// DataSource always returns a plain object, never UsersOnline, so this cast yields
			// null.
			UsersOnline data = this.DataSource as UsersOnline;
			if (data == null) return null;

			HyperLink link = null;
			switch (LinkTo)
			{
				case UsersOnlineLinkTo.WhoIsOnline:
					link = new HyperLink();
					link.NavigateUrl = SiteUrls.Instance().WhoIsOnline;
					break;
			}
			return link;
		}
		#endregion

		/// <summary>
		/// Gets the value for the given property
		/// </summary>
		/// <param name="property"></param>
		/// <returns></returns>
		protected override object GetPropertyValue(string property)
		{
			// Property names match case-insensitively; the counts are static values, and unknown
			// names return null.
			if(!string.IsNullOrEmpty(property))
			{
				switch(property.ToLower())
				{
					case "guestcount":
						return UsersOnline.GuestCount;

					case "membercount":
						return UsersOnline.MemberCount;
				}
			}
			return null;
		}

		#region DataBinding
		/// <summary>
		/// The UsersOnline object to bind to
		/// </summary>
		public override object DataSource
		{
			get 
			{
				// Returns a new non-null object on every read so the base always sees data; the
				// counts come from static members, not from this object.
				return new object(); 
			}
			set
			{
				// Assigning a data source always throws, whatever the value.
				throw new InvalidCastException("DataSource must be a valid UsersOnline object");
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// The link to render for this UsersOnline data
		/// </summary>
		public UsersOnlineLinkTo LinkTo
		{
			get { return (UsersOnlineLinkTo)(ViewState["LinkTo"] ?? UsersOnlineLinkTo.Nothing); }
			set { ViewState["LinkTo"] = value; }
		}
		#endregion
	}
}
