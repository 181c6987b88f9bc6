/*
 * Data control that binds to a media gallery Group and builds a hyperlink to either the group's
 * home page or its RSS feed, depending on LinkTo. When no group has been assigned, the DataSource
 * getter looks up the group for the current page on first access and keeps it.
 */
using System;
using System.Web.UI.WebControls;

using Valbeto.Glow;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	public class GroupData : ObjectDataBase
	{
		protected override HyperLink GetHyperLink()
		{
			HyperLink hyperLink = null;

			// Returns null when LinkTo is Nothing, when no Group is available, or for any LinkTo
			// value the switch does not handle.
			if (LinkTo != GroupLinkTo.Nothing)
			{
				Group group = DataSource as Group;
				if (group is not null)
				{
					switch (LinkTo)
					{
						case GroupLinkTo.GroupHome:
							hyperLink = new HyperLink();
							hyperLink.NavigateUrl = MediaGalleryUrls.Instance().ViewMediaGalleryGroup(group.GroupID);
							break;
						case GroupLinkTo.Rss:
							hyperLink = new HyperLink();
							hyperLink.NavigateUrl = MediaGalleryUrls.Instance().MediaGalleryGroupRss(group.GroupID);
							break;
					}
				}
			}

			return hyperLink;
		}

		private Group _dataSource = null;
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
				if (value is Group)
				{
					Group group = (Group)value;
					if (group.ApplicationType == ApplicationType.MediaGallery)
					{
						_dataSource = group;
					}
					else
						throw new InvalidCastException("DataSource must be a valid Group object with an ApplicationType of MediaGallery");
				}
				else
					throw new InvalidCastException("DataSource must be a valid Group object");
			}
		}

		public GroupLinkTo LinkTo
		{
			// Defaults to Nothing when ViewState holds no value, so no link is built unless LinkTo
			// is set.
			get { return (GroupLinkTo)(ViewState["LinkTo"] ?? GroupLinkTo.Nothing); }
			set { ViewState["LinkTo"] = value; }
		}
	}
}
