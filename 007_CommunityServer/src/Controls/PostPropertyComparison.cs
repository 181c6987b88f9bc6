using System;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Represents a post property comparison.
	/// </summary>
	public class PostPropertyComparison : PropertyComparisonBase
	{
		private Post _dataSource;

		/// <summary>
		/// The datasource for this control
		/// </summary>
		public override object DataSource
		{
			get
			{
				// If no post was assigned, the current post is looked up once and cached.
				if (_dataSource == null)
				{
					_dataSource = CSControlUtility.Instance().GetCurrentPost(this);
				}

				return _dataSource;
			}
			set
			{
				if (value is Post)
				{
					_dataSource = (Post)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Post object");
				}
			}
		}
	}
}
