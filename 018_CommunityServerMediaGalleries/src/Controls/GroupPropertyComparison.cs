/*
 * Property comparison control whose data source is a media gallery group. While none is held, the
 * getter fetches the current group from MediaGalleryControlUtility and keeps the first non-null
 * result. The setter accepts only a Group whose ApplicationType is MediaGallery and throws
 * InvalidCastException for anything else, including null.
 */
using System;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	public class GroupPropertyComparison: PropertyComparisonBase
	{

		public override object DataSource
		{
			get
			{
				if (_dataSource == null)
				{
					_dataSource = MediaGalleryControlUtility.Instance().GetCurrentGroup(this);
				}
				return _dataSource;
			}
			set
			{
				if (value is Group)
				{
					Group group = (Group) value;
					if ((group).ApplicationType == ApplicationType.MediaGallery)
					{
						_dataSource = (Group)value;
					}
					else
						throw new InvalidCastException("DataSource must be a valid Group object with an ApplicationType of MediaGallery");
				}
				else
					throw new InvalidCastException("DataSource must be a valid Group object");
			}
		}
		private Group _dataSource;
	}
}
