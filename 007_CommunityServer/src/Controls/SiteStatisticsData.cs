/*
 * Data control over the site statistics object, which by default is the one in the current
 * context. It can wrap its value in a link to the most active, most read or most viewed post, to
 * the most active user or to the newest user. When the chosen target has no valid ID, the control
 * hides itself and builds no link.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using Globals = CommunityServer.Components.Globals;
using HyperLink = System.Web.UI.WebControls.HyperLink;

namespace CommunityServer.Controls
{
	public class SiteStatisticsData : ObjectDataBase
	{
		/// <summary>
		/// Taken from the current context on the first DataSource read unless a value was assigned.
		/// </summary>
		private CommunityServer.Components.SiteStatistics _dataSource;

		protected override HyperLink GetHyperLink()
		{
			CommunityServer.Components.SiteStatistics data = this.DataSource as CommunityServer.Components.SiteStatistics;

			// A missing data source, or one that is not a statistics object, gives no link.
			if(data == null)
				return null;

			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);

			HyperLink link = null;
			// Each case builds a link only when its ID is positive; an ID of zero or less sets
			// AutomatedVisible to false and the method returns null. LinkTo values not listed
			// here, including Nothing, leave link null without hiding the control.
			switch(this.LinkTo)
			{
				case SiteStatisticsLinkTo.MostActivePost:
					if(data.MostActivePostID > 0)
					{
						link = new HyperLink();
						link.NavigateUrl = CommunityServer.Components.SiteUrls.Instance().Post(data.MostActivePostID);
					}
					else
					{
						this.AutomatedVisible = false;
					}
					break;
				case SiteStatisticsLinkTo.MostActiveUserProfile:
					if(data.MostActiveUserID > 0)
					{
						link = new HyperLink();
						link.NavigateUrl = CommunityServer.Components.SiteUrls.Instance().UserProfile(data.MostActiveUserID);
					}
					else
					{
						this.AutomatedVisible = false;
					}					
					break;
				case SiteStatisticsLinkTo.MostReadPost:
					if(data.MostReadPostID > 0)
					{
						link = new HyperLink();
						link.NavigateUrl = CommunityServer.Components.SiteUrls.Instance().Post(data.MostReadPostID);
					}
					else
					{
						this.AutomatedVisible = false;
					}					
					break;
				case SiteStatisticsLinkTo.MostViewsPost:
					if(data.MostViewsPostID > 0)
					{
						link = new HyperLink();
						link.NavigateUrl = CommunityServer.Components.SiteUrls.Instance().Post(data.MostViewsPostID);
					}
					else
					{
						this.AutomatedVisible = false;
					}					
					break;
				case SiteStatisticsLinkTo.NewestUserProfile:
					if(data.NewestUserID > 0)
					{
						link = new HyperLink();
						link.NavigateUrl = CommunityServer.Components.SiteUrls.Instance().UserProfile(data.NewestUserID);
					}
					else
					{
						this.AutomatedVisible = false;
					}					
					break;
			}

			return link;
		}

		public override object DataSource
		{
			get
			{
				if(_dataSource == null)
				{
					_dataSource = CSControlUtility.Instance().GetCurrentCSContext(this.Page).Statistics;
				}

				return _dataSource;
			}
			set
			{
				// Any other type, null included, throws.
				if(value is CommunityServer.Components.SiteStatistics)
				{
					_dataSource = value as CommunityServer.Components.SiteStatistics;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid SiteStatistics object");
				}		
			}
		}

		/// <summary>
		/// Defines what object the link will point to
		/// </summary>
		public SiteStatisticsLinkTo LinkTo
		{
			// Defaults to Nothing when unset, which gives no link.
			get{return ((ViewState["LinkTo"] != null) ? (SiteStatisticsLinkTo)ViewState["LinkTo"] : SiteStatisticsLinkTo.Nothing);}		
			set{ViewState["LinkTo"] = value;}
		}
	}
}
