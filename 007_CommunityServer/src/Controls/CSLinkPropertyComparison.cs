/*
 * Supplies the CSLink that the base property comparison checks. It takes the link from the
 * surrounding page context on first access and throws if any non-CSLink value is assigned.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class CSLinkPropertyComparison : PropertyComparisonBase
	{
		private CSLink _link;

		public override object DataSource
		{
			get
			{
				if (_link == null)
				{	_link = CSControlUtility.Instance().GetCurrent<CSLink>(this); }
				return _link;
			}

			set
			{
				if (value is CSLink)
					_link = value as CSLink;
				else
					throw new InvalidCastException("DataSource must be a valid CSLink object");
			}
		}

	}
}
