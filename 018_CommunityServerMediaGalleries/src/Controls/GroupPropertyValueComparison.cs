using System;
using CommunityServer.Components;
using Valbeto.Glow;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{

	public class GroupPropertyValueComparison : PropertyValueComparisonBase
	{
		
		private Group _dataSource = null;
		/// <summary>
		/// Gets or Sets the current Group object.  If none is specified the implicit object for the current MediaGallery page request will be utilized.
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_dataSource is null)
					_dataSource = MediaGalleryControlUtility.Instance().GetCurrentGroup(this);

				return _dataSource;
			}
			set
			{
				// Any non-Group value, null included, throws, so the implicit group cannot be
				// restored through the setter.
				if (value is Group) 
				{
					Group comparison = (Group)value;
					// Groups from other application types are rejected so that comparisons run
					// only against media gallery groups.
					if (comparison.ApplicationType == ApplicationType.MediaGallery)
                    {
						_dataSource = comparison;
					}
					else
						throw new InvalidCastException("DataSource must be a valid Group object with an ApplicationType of MediaGallery");
				}
				else
					throw new InvalidCastException("DataSource must be a valid Group object");
			}
		}
	}
}
