/*
 * Gallery-specific versions of shared controls. GroupData resolves its DataSource lazily from the
 * current gallery group, and rejects any value that is not a gallery Group.
 */
namespace CommunityServer.Galleries.Controls
{
	using System;
	using System.Web.UI;
	using CommunityServer.Components;
	using CommunityServer.Controls;

	public class PostCategoryPropertyValueComparison : CommunityServer.Controls.PostCategoryPropertyValueComparison
	{
		public PostCategoryPropertyValueComparison() : base()
		{

		}
	}

	public class GroupData : CommunityServer.Controls.GroupData
	{
		private Group _dataSource;

		#region Properties

		public override object DataSource
		{
			get
			{
				if(_dataSource == null)
					_dataSource = GalleryControlUtility.Instance().GetCurrentGroup(this);

				return _dataSource;
			}
			set
			{
				// Rejects a non-Group value, and a Group of another application type, with
				// InvalidCastException.
				if(value is Group)
				{
					Group g = (Group) value;

					if(g.ApplicationType == ApplicationType.Gallery)
						_dataSource = g;
					else
						throw new InvalidCastException("DataSource must be a valid Group object with an ApplicationType of Gallery");
				}
				else
					throw new InvalidCastException("DataSource must be a valid Group object" );
			}
		}

		#endregion
	}
}
