/*
 * Supplies the forum whose properties PropertyComparisonBase compares. The forum is taken from the
 * control's context unless one is assigned, and assigning anything other than a Forum, including
 * null, throws InvalidCastException.
 */
using System;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	public class ForumPropertyComparison : PropertyComparisonBase
	{
		private Forum _dataSource;

		public override object DataSource
		{
			get 
			{ 
				if (_dataSource == null) 
					_dataSource = ForumControlUtility.Instance().GetCurrentForum(this);
				return _dataSource;
			}
			set 
			{
				if (value is Forum)
				{
					_dataSource = (Forum) value;
					return;
				}
				else
					throw new InvalidCastException("DataSource must be a valid Forum object");
			}
		}
	}
}
