/*
 * Property comparison control whose data source is a forum Thread, taken from the surrounding
 * controls when none was set.
 */
using System;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Discussions.Controls
{

	/// <summary>
	/// Implements a PropertyComparisonBase that works with Thread objects
	/// </summary>
	public class ThreadPropertyComparison : PropertyComparisonBase
	{
		private Components.Thread _dataSource;

		public override object DataSource
		{
			get
			{
				// The looked-up thread is kept, so later reads reuse it. Setting anything other
				// than a Thread throws InvalidCastException.
				if (_dataSource == null)
					_dataSource = ForumControlUtility.Instance().GetCurrentThread(this);

				return _dataSource;
			}
			set
			{
				if (value is Components.Thread)
					_dataSource = (Components.Thread)value;
				else
					throw new InvalidCastException("DataSource must be a valid Thread object");
			}
		}
	}
}
