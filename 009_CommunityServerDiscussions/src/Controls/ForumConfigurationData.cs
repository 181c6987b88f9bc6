/*
 * Exposes the forum configuration as the data object of an ObjectDataBase control, using
 * ForumConfiguration.Instance() until another configuration is assigned.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	public class ForumConfigurationData : ObjectDataBase
	{
		private ForumConfiguration _config;

		protected override System.Web.UI.WebControls.HyperLink GetHyperLink()
		{
			return null;
		}

		public override object DataSource
		{
			get 
			{
				if (_config == null)
					_config = ForumConfiguration.Instance();
				return _config;
			}
			set 
			{
				// Assigning anything other than a ForumConfiguration, including null, throws
				// InvalidCastException.
				if (value is ForumConfiguration)
				{
					_config = value as ForumConfiguration;
					return;
				}
				else
					throw new InvalidCastException("DataSource must be a valid ForumConfiguration object");
			}
		}
	}
}
