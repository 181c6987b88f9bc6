using System;
using System.Xml;
using CommunityServer.Components;

namespace CommunityServer.Spam
{
	/// <summary>
	/// The site's spam settings: the scores at which SpamRunner moderates and deletes a post, the selected
	/// rules (type names) and their settings. Read from the section CommunityServer/Spam
	/// (autoModerateScore, autoDeleteScore), then the values saved for the site.
	/// </summary>
	[Serializable]
	public class SpamConfiguration : ApplicationConfiguration
	{
		private static readonly Type thisType = typeof(SpamConfiguration);
		private int _autoModerateScore = 5;
		private int _autoDeleteScore = 10;

		public static SpamConfiguration Instance()
		{
			return Instance(true);
		}

		public static SpamConfiguration Instance(bool useCache)
		{
			return ApplicationConfiguration.Instance(thisType, useCache) as SpamConfiguration;
		}

		public int AutoModerateScore
		{
			get { return _autoModerateScore; }
			set { _autoModerateScore = value; }
		}

		public int AutoDeleteScore
		{
			get { return _autoDeleteScore; }
			set { _autoDeleteScore = value; }
		}

		public string[] Rules { get; set; }

		public RuleSetting[] RuleSettings { get; set; }

		protected override void Initialize(XmlNode node)
		{
			base.Initialize(node);
			if (node == null)
				return;
			XmlAttribute att = node.Attributes["autoModerateScore"];
			if (att != null)
				_autoModerateScore = int.Parse(att.Value);
			att = node.Attributes["autoDeleteScore"];
			if (att != null)
				_autoDeleteScore = int.Parse(att.Value);
		}

		protected override string ConfigSection
		{
			get { return "CommunityServer/Spam"; }
		}

		public override ApplicationType ApplicationType
		{
			get { return ApplicationType.Spam; }
		}
	}
}
