/*
 * Compares property values of a section. The section defaults to the one in the page context, and
 * assigning any value that is not a Section throws InvalidCastException.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class SectionPropertyValueComparison : PropertyValueComparisonBase
	{
		
		private Section _dataSource;
		public override object DataSource
		{
			get
			{
				if (_dataSource == null)
				{
					_dataSource = CSControlUtility.Instance().GetCurrentSection(this);
				}
				return _dataSource;

			}
			set
			{
				if (value is Section)
				{
					_dataSource = (Section)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Section object");
				}
			}
		}
		 
	}
}
