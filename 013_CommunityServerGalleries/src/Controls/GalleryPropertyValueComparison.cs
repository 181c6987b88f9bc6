/*
 * Gives the base property comparison a Gallery to read, falling back to the current gallery found
 * from the page. Assigning anything other than a Gallery throws.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{	
	public class GalleryPropertyValueComparison : PropertyValueComparisonBase
	{
		Gallery _gallery;

		public override object DataSource
		{
			get
			{
				if( _gallery == null )
				{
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
					throw new InvalidCastException( "DataSource must be a valid Gallery object" );
				}
			}
		}

	}
}
