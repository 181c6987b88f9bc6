/*
 * Supplies the gallery and gallery post that the base section permission condition checks. It
 * finds the current gallery from the page on first read unless one was assigned.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{
	public class GalleryPermissionCondition : SectionPermissionCondition
	{
		Gallery _gallery;

		public override Section DataSource
		{
			get
			{
				if( _gallery == null )
				{
					// A null lookup result is not cached, so the lookup runs again on the next
					// read.
					_gallery = GalleryControlUtility.Instance().GetCurrentGallery( this );
				}
				return _gallery;
			}
			set
			{
				if( value is Gallery )
				{
					_gallery = value as Gallery;
				}
				else
				{
					// Values that are not a Gallery, null included, throw here.
					throw new InvalidCastException( "DataSource must be a valid Gallery object" );
				}
			}
		}

		protected override Post GetCurrentPost()
		{
			return GalleryControlUtility.Instance().GetCurrentGalleryPost( this );
		}

	}
}
