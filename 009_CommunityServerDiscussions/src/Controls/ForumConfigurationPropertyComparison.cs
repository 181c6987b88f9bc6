using System;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
	/// A ForumsConfiguration property comparison control
	/// </summary>
	/// <exclude/>
	public class ForumConfigurationPropertyComparison : PropertyComparisonBase  
	{
		private ForumConfiguration _config = null;

		/// <summary>
		/// Gets or sets the data source
		/// </summary>
		public override object DataSource
		{
			get 
			{
				// Falls back lazily to the shared configuration when none was assigned.
				if (_config == null)
					_config = ForumConfiguration.Instance();
				return _config;
			}
			set
			{
				// Anything but a ForumConfiguration, including null, is rejected.
				if (value is ForumConfiguration)
					_config = value as ForumConfiguration;
				else
					throw new InvalidCastException("DataSource must be a valid ForumConfiguration object");
			}
		}
	}
}
