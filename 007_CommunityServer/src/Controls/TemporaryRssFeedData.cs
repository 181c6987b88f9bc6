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
	/// Renders information for an TemporaryRssFeed
	/// </summary>
	[
	AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal),
	AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal),
	PartialCaching(0)
	]
	public class TemporaryRssFeedData : ObjectDataBase
	{
		#region Rendering Methods

		/// <summary>
		/// Determines the HyperLink to use to link the text
		/// </summary>
		protected override HyperLink GetHyperLink()
		{
			HyperLink link = null;
			// No lookup of the feed is done when no link is wanted.
			if(LinkTo != TemporaryRssFeedLinkTo.Nothing)
			{
				TemporaryRssFeed data = this.DataSource as TemporaryRssFeed;
				if(data != null)
				{
					switch(LinkTo)
					{
						case TemporaryRssFeedLinkTo.Feed:
							link = new HyperLink();
							link.NavigateUrl = data.Url;
							break;
					}
				}
			}
			return link;
		}
		#endregion

		#region DataBinding
		private TemporaryRssFeed _rssFeed = null;

		/// <summary>
		/// The Rss Feed object to bind to
		/// </summary>
		public override object DataSource
		{
			get 
			{
				// Falls back to the feed in the current context and caches it; stays null when
				// there is none.
				if(_rssFeed == null) 
					_rssFeed = CSControlUtility.Instance().GetCurrentTemporaryRssFeed(this);
				return _rssFeed; 
			}
			set
			{
				if(value is TemporaryRssFeed)
					_rssFeed = value as TemporaryRssFeed;
				else
					throw new InvalidCastException("DataSource must be a valid TemporaryRssFeed object");
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// The link to render for this rss feed
		/// </summary>
		public TemporaryRssFeedLinkTo LinkTo
		{
			get { return (TemporaryRssFeedLinkTo)(ViewState["LinkTo"] ?? TemporaryRssFeedLinkTo.Nothing); }
			set { ViewState["LinkTo"] = value; }
		}
		#endregion
	}
}
