/*
 * Property comparison control over a section membership. While none is held, the getter fetches it
 * from MediaGalleryControlUtility, passing UseAccessingUser. The setter accepts only
 * SectionMembership and throws InvalidCastException otherwise.
 */
using System;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	public class SectionMembershipPropertyComparison : PropertyComparisonBase
	{

		public override object DataSource
		{
			get
			{
				if (_sectionMembership == null)
				{
					_sectionMembership = MediaGalleryControlUtility.Instance().GetCurrentSectionMembership(this, UseAccessingUser);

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
					throw new InvalidCastException("DataSource must be a valid SectionMembership object");
			}
		}
		private SectionMembership _sectionMembership = null;


		public bool UseAccessingUser
		{
			get
			{
				object o = ViewState["UseAccessingUser"];
				// False unless explicitly set true; it is read only during lookup, so changing it
				// after a membership is held has no effect.
				return (o != null && (bool)o);
			}
			set { ViewState["UseAccessingUser"] = value; }
		}
	}
}
