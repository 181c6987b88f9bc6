using System;
using System.Xml;
using CommunityServer.Components;

namespace CommunityServer.Reader.Components
{
	/// <summary>
	/// The feed reader's settings (communityserver.config section CommunityServer/Reader, plus the
	/// values saved for the site): whether the public roller of feeds is on, posts per page.
	/// </summary>
	[Serializable]
	public class ReaderConfiguration : ApplicationConfiguration
	{
		private static readonly Type thisType = typeof(ReaderConfiguration);
		private bool _rollerEnabled = false;
		private int _pageSize = 20;

		public static ReaderConfiguration Instance()
		{
			return Instance(true);
		}

		public static ReaderConfiguration Instance(bool useCache)
		{
			return ApplicationConfiguration.Instance(thisType, useCache) as ReaderConfiguration;
		}

		/// <summary>
		/// Whether the roller (the public page of the configured feeds' posts) is offered.
		/// </summary>
		public bool RollerEnabled
		{
			get { return _rollerEnabled; }
			set { _rollerEnabled = value; }
		}

		public int PageSize
		{
			get { return _pageSize; }
			set { _pageSize = value; }
		}

		/// <summary>
		/// The feed reader is for signed-in users while it is enabled.
		/// </summary>
		public static bool ValidateUser(User user)
		{
			return user != null && !user.IsAnonymous && Instance().Enabled;
		}

		protected override string ConfigSection
		{
			get { return "CommunityServer/Reader"; }
		}

		public override ApplicationType ApplicationType
		{
			get { return ApplicationType.FeedReader; }
		}

		protected override void Initialize(XmlNode node)
		{
			base.Initialize(node);
			if (node == null)
				return;
			XmlAttribute attr = node.Attributes["rollerEnabled"];
			if (attr != null)
				_rollerEnabled = bool.Parse(attr.Value);
			attr = node.Attributes["pageSize"];
			if (attr != null)
				_pageSize = int.Parse(attr.Value);
		}
	}
}
