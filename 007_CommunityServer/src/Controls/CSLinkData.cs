using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Shows a CSLink (a navigation or pager link) from the current data item, as a link to its
	/// url when LinkTo is Link.
	/// </summary>
	public class CSLinkData : ObjectDataBase
	{
		private CSLink _link;

		protected override HyperLink GetHyperLink()
		{
			CSLink link = DataSource as CSLink;
			if (link == null || LinkTo != CSLinkLinkTo.Link || string.IsNullOrEmpty(link.NavigateUrl))
				return null;

			HyperLink hyperLink = new HyperLink();
			hyperLink.NavigateUrl = link.NavigateUrl;
			if (!string.IsNullOrEmpty(link.Target))
				hyperLink.Target = link.Target;
			return hyperLink;
		}

		public override object DataSource
		{
			get
			{
				if (_link == null)
					_link = CSControlUtility.Instance().GetCurrent<CSLink>(this);
				return _link;
			}
			set
			{
				if (value is CSLink)
					_link = (CSLink)value;
				else
					throw new InvalidCastException("DataSource must be a valid CSLink object");
			}
		}

		public CSLinkLinkTo LinkTo
		{
			get { return (CSLinkLinkTo)(ViewState["LinkTo"] ?? CSLinkLinkTo.Nothing); }
			set { ViewState["LinkTo"] = value; }
		}
	}
}
